/*
 * Keeps the panels of one view built from a template, places them inside one main panel under a
 * parent control, and tracks which panel is selected. The list is constructed from a template or a
 * database row. BuildViewList then creates one panel per template slot and subscribes to its
 * events, and SetParent with CheckSize sizes the main panel to the parent. Panel events come back
 * out as the list's own events: single and double left clicks are told apart with a rectangle and
 * a timer, and swapping panels by drag and drop is written back to the CameraMonitorView table.
 * Show, Hide and the Clear methods reset selection, and SetAllViewsState switches video on all
 * panels on a background task.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.ComponentModel;
using System.Threading;
using Peldatro.ApplicationEnviroment;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Peldatro.CamManager;
using Peldatro.Player;

namespace Peldatro.ViewManager
{
    /// <summary>
    /// Список панелей вида
    /// </summary>
    public class ViewList
    {
        /// <summary>
        /// Set only by the constructors; BuildViewList reads the panel count, the panel
        /// descriptions and the name for exception messages from it.
        /// </summary>
        ViewTemplate template = null; //Шаблон для списка
        /// <summary>
        /// Assigned by SetParent; CheckSize copies its size onto mainPanel and the panels.
        /// </summary>
        Control parent = null; //Родительский элемент, не может отсутствовать
        /// <summary>
        /// Stays 0 unless the source row has a MonitorViewListID column; it is one of the keys
        /// View_DragDropPanels uses to find rows to swap.
        /// </summary>
        int monitorViewListID = 0;

        //Элементы управления
        Panel mainPanel = null; //Панель на котрую помещается список, создается при BuildViewList,
        //поэтому добавлять контролы, к ней до BuildViewList не стоит

        //служебные переменные
        //Примечание: Parrent.Visible анализировать в IsVisible нельзя, т.к. при переключении вида
        //Потомков со старого вида можно убрать (stop)
        bool isCurrent = false;//Список является активным полностью (без перехода между формами)
        /// <summary>
        /// Becomes true only after every panel of the template has been created; while true,
        /// another BuildViewList call throws.
        /// </summary>
        bool isBuilded = false;//Список создан
        /// <summary>
        /// Null until BuildViewList or the Views getter creates it. Right after a build, the index
        /// of each panel equals its PanelNum; drag and drop later swaps entries in place.
        /// </summary>
        List<IAMView> views; //Массив элементов(панели), в списке

        /// <summary>
        /// Raw selection. The SelectedView getter hides it unless its status is SelectedForShow,
        /// while SelectedCamera reads it directly.
        /// </summary>
        IAMView selectedView = null;//Текущая выбранная панелька
        /// <summary>
        /// Last state applied through the DisplayVideo setter or a SetAllViewsState task.
        /// </summary>
        bool displayVideo = false; //Видно ли видео на панельках в даном ViewList

        string monitorViewName = "";
        /// <summary>
        /// GetPlayer forwards to this monitor; with no monitor, no player is returned.
        /// </summary>
        Monitor parentContainer = null; //Monitor который содержит данный viewlist

        //для определения двойного клика. т.к. системных компонентов донельзя не хватает.
        Rectangle doubleClickRectangle = new Rectangle();
        /// <summary>
        /// Set by View_ViewClick when a left click is recognised as the second half of a double
        /// click; the delayed task of the earlier click reads it to suppress the single click.
        /// </summary>
        bool isDoubleClick;
        /// <summary>
        /// UTC time of the previous left click, compared with SystemInformation.DoubleClickTime.
        /// </summary>
        DateTime lastClick;
        /// <summary>
        /// Нажатие или перемещение курсора в панели вида
        /// </summary>
        event ViewActionHandler viewSelecting = null; //IAMView.Select()
        /// <summary>
        /// Двойной клик
        /// </summary>
        event ViewParametrizedActionHandler viewDoubleClick = null; //объект Player.IAMPlayer
        /// <summary>
        /// Изменена выбранная камера
        /// </summary>
        event SelectedCameraChangedHandler selectedCameraChanged = null;
        /// <summary>
        /// Создание плеера 
        /// </summary>
        event ViewParametrizedActionHandler playerCreated = null; //объект Player.IAMPlayer
        /// <summary>
        /// Для очистки плеера
        /// </summary>
        event ViewParametrizedActionHandler playerCleared = null;
        /// <summary>
        /// одиночный клик
        /// </summary>
        event ViewParametrizedActionHandler viewClick = null;
        /// <summary>
        /// Raised by the IsCurrent setter with this list as sender and null event args.
        /// </summary>
        event EventHandler isCurrentChanged = null;

        #region Properties

        /// <summary>
        /// Шаблон для списка
        /// </summary>
        public ViewTemplate Template
        {
            get
            {
                return template;
            }
        }
        /// <summary>
        /// Родительский элемент, не может отсутствовать
        /// </summary>
        public Control Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Список является активным полностью (без перехода между формами)
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return isCurrent;
            }
            set
            {
                // The event fires only on a real change, so assigning the same value again does
                // nothing.
                if (value != isCurrent)
                {
                    isCurrent = value;
                    OnIsCurrentChanged(this, null);
                }
            }
        }
        /// <summary>
        /// Список создан
        /// </summary>
        public bool IsBuilded
        {
            get
            {
                return isBuilded;
            }
        }
        /// <summary>
        /// Массив элементов(панели), в списке
        /// </summary>
        public List<IAMView> Views
        {
            get
            {
                // Creating the list lazily means callers never get null, but it also makes views
                // non-null before BuildViewList runs.
                if (views == null)
                {
                    views = new List<Peldatro.ViewManager.IAMView>();
                }
                return views;
            }
        }
        /// <summary>
        /// Виден ли список на форме
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // False before BuildViewList, because mainPanel is created there.
                return (this.mainPanel != null) && (this.mainPanel.Visible);
            }
        }

        /// <summary>
        /// Текущая выбранная панелька
        /// </summary>
        public IAMView SelectedView
        {
            get
            {
                // A panel that has since switched to another status, for example
                // SelectedForPlayback, is reported as no selection, though the field still holds
                // it.
                if ((selectedView != null) && (selectedView.Status != VideoPanelStatus.SelectedForShow)) return null;
                return selectedView;
            }
            private set
            {
                selectedView = value;
            }
        }

        /// <summary>
        /// Видно ли видео на панельках в даном ViewList
        /// </summary>
        public bool DisplayVideo
        {
            get
            {
                return displayVideo;
            }
            set
            {

                // With no panels yet the value is dropped and displayVideo keeps its old state.
                if (views != null)
                {
                    foreach (IAMView v in views)
                    {
                        v.DisplayVideo = value;
                    }
                    displayVideo = value;
                }
            }
        }

        /// <summary>
        /// Имя назначеное камере в ViewSetting
        /// </summary>
        public string MonitorViewName
        {
            get
            {
                return monitorViewName;
            }
            set
            {
                monitorViewName = value;
            }
        }

        /// <summary>
        /// Индификатор списка камер Monitor, закрепленный за viewlist
        /// </summary>
        public int MonitorViewListID
        {
            get
            {
                return monitorViewListID;
            }
            set
            {
                monitorViewListID = value;
            }
        }

        /// <summary>
        /// Точка входа в выбранную камеру вида для AutoSearchForm
        /// </summary>
        public Peldatro.Camera.IAMCamera SelectedCamera
        {
            get
            {
                // Uses the raw field, so a camera can be returned even when SelectedView gives
                // null.
                if(selectedView != null)
                {
                    if(selectedView.Connection != null)
                    {
                        return selectedView.Connection.Camera;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Родительский контейнер
        /// </summary>
        public Monitor ParentContainer
        {
            get
            {
                return parentContainer;
            }
            set
            {
                parentContainer = value;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Нажатие или перемещение курсора в панели вида
        /// </summary>
        public event ViewActionHandler ViewSelecting
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing before adding keeps a handler that is subscribed twice in the list only
                // once. Synchronized makes the accessor lock on this instance, and the other event
                // accessors below use the same pattern.
                viewSelecting -= value;
                viewSelecting += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                viewSelecting -= value;
            }
        } //IAMView.Select()
        /// <summary>
        /// Двойной клик
        /// </summary>
        public event ViewParametrizedActionHandler ViewDoubleClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                viewDoubleClick -= value;
                viewDoubleClick += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                viewDoubleClick -= value;
            }
        } //объект Player.IAMPlayer
        /// <summary>
        /// Изменена выбранная камера
        /// </summary>
        public event SelectedCameraChangedHandler SelectedCameraChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                selectedCameraChanged -= value;
                selectedCameraChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                selectedCameraChanged -= value;
            }
        }

        /// <summary>
        /// Создание плеера 
        /// </summary>
        public event ViewParametrizedActionHandler PlayerCreated
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                playerCreated -= value;
                playerCreated += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                playerCreated -= value;
            }
        }//объект Player.IAMPlayer
        /// <summary>
        /// очистка плеера
        /// </summary>
        public event ViewParametrizedActionHandler PlayerCleared
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                playerCleared -= value;
                playerCleared += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                playerCleared -= value;
            }
        }
        /// <summary>
        /// одиночный клик
        /// </summary>
        public event ViewParametrizedActionHandler ViewClick
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                viewClick -= value;
                viewClick += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                viewClick -= value;
            }
        }
        public event EventHandler IsCurrentChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                isCurrentChanged -= value;
                isCurrentChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                isCurrentChanged -= value;
            }
        }
        #endregion

        /// <summary>
        /// Конструктор, для создания на основе Template
        /// </summary>
        /// <param name="tpl"></param>
        public ViewList(ViewTemplate tpl)
        {
            template = tpl;
        }

        /// <summary>
        /// Конструктор, для создания на основе Row из БД
        /// </summary>
        /// <param name="info"></param>
        public ViewList(DataRow info)
        {
            try
            {
                // ViewTemplateID is required. Its value is looked up in ViewTemplateManager, and
                // an ID with no template raises TemplateCreateException carrying that ID as text.
                if (info.Table.Columns.Contains(@"ViewTemplateID"))
                {
                    template = ViewTemplateManager.instance.GetTemplateByID(Convert.ToInt32(info[@"ViewTemplateID"]));

                    if (template == null)
                    {
                        throw new TemplateCreateException(Convert.ToString(info[@"ViewTemplateID"]));
                    }

                }
                else
                {
                    throw new ViewListCreateException("Column ViewTemplateID is not found");
                }

                // Optional column; if it is missing, the list keeps ID 0.
                if (info.Table.Columns.Contains("MonitorViewListID"))
                {
                    monitorViewListID = Convert.ToInt32(info["MonitorViewListID"]);
                }

            }
            catch (ViewListCreateException e)
            {
                // A ViewListCreateException is passed on as is; any other failure, such as
                // Convert.ToInt32 on a DBNull value, is wrapped in a new ViewListCreateException.
                throw e;
            }
            catch (Exception ex)
            {
                throw new ViewListCreateException(ex);
            }
        }

        /// <summary>
        /// Задает состояние PlayerView, используется при открытии/закрытии панели поиска
        /// </summary>
        /// <param name="state"> в какое состояния переключить PlayerView</param>
        public Task SetAllViewsState(bool state, CancellationTokenSource tokenS, Task oldT = null)
        {
            // Cancellation is checked before the loop and again in each iteration, so panels
            // already being switched finish. displayVideo is stored whenever the loop has started,
            // even if later iterations were skipped by a cancel.
            Action action = () =>
            {
                if (tokenS.Token.IsCancellationRequested) return;
                // Panels are switched in parallel on pool threads; an exception from one panel is
                // published through ExceptionManager and does not stop the others.
                Parallel.ForEach(views, (view) =>
                {
                    try
                    {
                        if (tokenS.Token.IsCancellationRequested) return;
                        if (view.DisplayVideo != state)
                        {
                            view.DisplayVideo = state;
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionManager.Publish(e);
                    }//end catch
                });//end foreach
                displayVideo = state;

            };
            // With no predecessor the work starts at once as a long-running task, and tokenS is
            // not disposed on this path.
            if (oldT == null)
            {
                return Task.Factory.StartNew(() =>
                {
                    action.Invoke();
                }, TaskCreationOptions.LongRunning);
            }

            // Chained form: waits for oldT to finish, runs only if no cancel arrived while
            // waiting, then disposes tokenS, so the caller must not touch that source afterwards.
            return Task.Factory.StartNew(() =>
            {
                Task.WaitAll(new Task[] { oldT });
                if (!tokenS.Token.IsCancellationRequested)
                    action.Invoke();
                tokenS.Dispose();
            }, TaskCreationOptions.LongRunning);


        }

        /// <summary>
        /// Variant used when another list is about to be shown. It has no predecessor task and
        /// leaves disposing tokenS to the caller.
        /// </summary>
        public Task SetAllViewsState(bool state, CancellationTokenSource tokenS, List<IAMView> listToShowNext)
        {
            return Task.Factory.StartNew(() =>
            {
                if (tokenS.Token.IsCancellationRequested) return;
                Parallel.ForEach(views, (view) =>
                {
                    try
                    {
                        if (tokenS.Token.IsCancellationRequested) return;

                        if (view.DisplayVideo != state)
                        {
                            // Turning video off on a panel whose connection also appears in
                            // listToShowNext calls ListViewSwitch instead. Example: if panel 2
                            // shows connection A and the next list also shows A, panel 2 gets
                            // ListViewSwitch and the other panels get DisplayVideo = false.
                            if (!state && IsListContainView(listToShowNext, view))
                                view.ListViewSwitch();
                            else view.DisplayVideo = state;
                        }
                    }
                    catch (Exception e)
                    {
                        ExceptionManager.Publish(e);
                    }//end catch
                });//end foreach
                displayVideo = state;

            }, TaskCreationOptions.LongRunning);


        }

        /// <summary>
        /// Compares connections with ==. It is reached only when state is false, so listToShowNext
        /// is read only in that case.
        /// </summary>
        private bool IsListContainView(List<IAMView> list, IAMView view)
        {
            foreach (var v in list)
            {
                if (v.Connection == view.Connection)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Устанавливает нового родителя для списка
        /// </summary>
        /// <param name="parent"> Новый родитель</param>
        public void SetParent(Control parent)
        {
            // When the parent changes, mainPanel is added to the new parent only if panels exist.
            // Passing null only clears the reference and removes nothing from the previous parent.
            if (this.parent != parent)
            {
                //запоминаем родителя
                this.parent = parent;
                //назначаем его родителем, только если это не null и объект создан
                if (parent != null)
                {
                    if (views != null)
                    {
                        // Sizing first means mainPanel enters the new parent already at the
                        // parent's size.
                        CheckSize();
                        parent.Controls.Add(mainPanel);
                    }
                }
            }
            else//Если родители одинаковые 
            {
                // The same parent is passed again after the view area resized; this only re-checks
                // size.
                CheckSize();//это для случая когда осталось место в области видов и появись невидимая полоска
            }

        }

        /// <summary>
        /// Создание визуального списка
        /// </summary>
        public void BuildViewList(Type viewType)
        {
            if (template != null)
            {
                // A second build on the same list throws ViewListBuildException with the template
                // name.
                if (!isBuilded)
                {
                    try
                    {
                        //Создаем главную панель интерфейса
                        if (mainPanel == null)
                        {
                            // An existing mainPanel is reused, so controls added to it earlier
                            // stay in it.
                            mainPanel = new Panel();
                        }
                        if (views == null)
                        {
                            views = new List<IAMView>();
                        }
                        else
                        {
                            // Drops any panels held from the lazy Views getter before filling the
                            // list again.
                            views.Clear();
                        }
                        for (int c = 0; c < template.PanelNum; c++)
                        {
                            // viewType must implement IAMView and have a public parameterless
                            // constructor; otherwise the failure is caught below and rethrown as
                            // ViewListBuildException.
                            IAMView vf = (IAMView)Activator.CreateInstance(viewType);
                            vf.PanelNum = c;
                            // PanelDiscriptionList must hold at least PanelNum entries, or
                            // indexing fails and the build is aborted.
                            vf.Description = template.PanelDiscriptionList[c];//задаем ярлычок вида (для плагинов)
                            vf.Parent = this;
                            // Visual controls are added to mainPanel in panel-number order.
                            mainPanel.Controls.Add(vf.VisualControl);
                            SubscribeToPanelEvents(vf);

                            //для единственной вида всегда позволяем юстаровку
                            if (template.PanelNum == 1)
                                vf.AllowAdjustment = true;
                            // After the loop, views[c].PanelNum == c for every panel.
                            views.Add(vf);
                        }
                        isBuilded = true;
                    }
                    catch (Exception e)
                    {
                        // Panels created before the failure stay in views and in mainPanel.
                        isBuilded = false;
                        throw new ViewListBuildException(template.Name, e);
                    }
                }
                else
                {
                    throw new ViewListBuildException(template.Name);
                }
            }
            else
            {
                if (template != null)
                {
                    throw new ViewListBuildException(template.Name);
                }
                else
                {
                    throw new ViewListBuildException("Empty template");
                }
            }
        }//end BuildViewList(Type viewType)



        /// <summary>
        ///  Отобразить список
        /// </summary>
        public void Show()
        {
            // Does nothing before BuildViewList, since mainPanel does not exist yet.
            if (mainPanel != null)
            {
                // Layout is suspended while visibility and z-order change, so the panel is laid
                // out once.
                mainPanel.SuspendLayout();
                mainPanel.Visible = true;
                mainPanel.BringToFront();
                mainPanel.ResumeLayout();
                // Only show-selections are cleared; panels selected for playback keep their
                // status.
                foreach (IAMView v in views)
                {
                    if (v.Status == VideoPanelStatus.SelectedForShow)
                    {
                        v.Unselect();
                   }
                }
                selectedView = null;
            }
        }//end Show()

        /// <summary>
        ///  Скрыть список
        /// </summary>
        public void Hide()
        {
            // Mirrors Show: hides and sends mainPanel back, then drops show-selections.
            if (mainPanel != null)
            {
                mainPanel.SuspendLayout();
                mainPanel.Visible = false;
                mainPanel.SendToBack();
                mainPanel.ResumeLayout();
                foreach (IAMView v in views)
                {
                    if (v.Status == VideoPanelStatus.SelectedForShow)
                    {
                        v.Unselect();
                    }
                }
                selectedView = null;
            }
        }//end Hide()

        /// <summary>
        ///  установить свойства
        /// </summary>
        public void SetSettings(object settings)
        {
            // The same settings object is handed to every panel; before a build this does nothing.
            if (views != null)
            {
                foreach (IAMView v in views)
                {
                    v.SetSettings(settings);
                }
            }
        }

        /// <summary>
        /// Clicks are routed through View_ViewClick, which produces both ViewClick and
        /// ViewDoubleClick; DragDropPanels links a panel swap to the table update.
        /// </summary>
        void SubscribeToPanelEvents(IAMView panel)
        {
            if (panel != null)
            {
                panel.ViewSelecting += new ViewActionHandler(View_ViewSelecting);
                panel.ViewClick += new ViewParametrizedActionHandler(View_ViewClick);
                panel.SelectedCameraChanged += new SelectedCameraChangedHandler(View_SelectedCameraChanged);
                panel.PlayerCleared += new ViewParametrizedActionHandler(View_PlayerCleared);
                panel.DragDropPanels += new ViewDragDropHandler(View_DragDropPanels);
            }
        }//end SubscribeToPanelEvents(IAMView panel)

        #region Selecting functions
        /// <summary>
        /// Переключение выделения на панельку с номером
        /// </summary>
        /// <param name="panelNum"></param>
        public void SelectPanel(int panelNum)
        {
            // Goes through the SelectedView getter, so a panel selected for playback does not
            // count as already selected.
            if (SelectedView != null && SelectedView.PanelNum == panelNum) return;//если выделяем ту, которая выделена - делать нечего

            try
            {
                if (SelectedView == null)
                {
                    if (views.Count >= panelNum)
                    {
                        views[panelNum].Select();
                    }
                }
                else
                {
                    if (SelectedView.PanelNum != panelNum)
                    {
                        views[panelNum].Select();
                    }
                }
            }
            finally
            {
                // Runs even if Select threw, so the field points at the requested panel before the
                // exception propagates; an index outside views also throws here.
                this.selectedView = views[panelNum];
            }

        }//end SelctPanel(int panelNum)

        /// <summary>
        /// Вернет ссылки на все view с данными камерами
        /// </summary>
        /// <param name="camera"></param>
        /// <returns></returns>
        public List<IAMView> GetAllViewForCam(Peldatro.Camera.IAMCamera camera)
        {
            // Returns an empty list when no panel shows the camera or nothing is built; cameras
            // are compared with ==.
            List<IAMView> lst = new List<IAMView>();
            if (views != null)
            {
                foreach (IAMView v in views)
                {
                    if (v.Connection != null && v.Connection.Camera == camera)
                    {
                        lst.Add(v);
                    }
                }
            }
            return lst;
        }

        /// <summary>
        /// Возвращает соотвествие используемых плееров с подключениями (чтобы не задавать вопросы о сохранении объекта на выборе подключения)
        /// </summary>
        /// <returns></returns>
        public Hashtable GetUsedPlayerList()
        {
            // A connection shown by several panels with players is mapped to the player of the
            // first such panel.
            Hashtable htbl = new Hashtable();
            // Hashtable finds keys through Equals and GetHashCode of the connection.
            if (!(views == null))
            {
                foreach (IAMView view in views)
                {
                    if ((view.Connection != null) && (view.Player != null) && !htbl.ContainsKey(view.Connection))
                    {
                        htbl.Add(view.Connection, view.Player);
                    }
                }
            }
            return htbl;
        }

        /// <summary>
        /// Берет плеер у родительского контейнера
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public IAMPlayer GetPlayer(CamConnection connection)
        {
            // Every list in a monitor shares that monitor's players.
            if (parentContainer != null)
            {
                return parentContainer.GetPlayer(connection);
            }
            else return null;
        }
        /// <summary>
        /// Сброс выбранных панелек (завершение выполнения всех функций на выделенных панельках)
        /// </summary>
        public void ClearAllSelect()
        {
            if (views != null)
            {
                foreach (IAMView view in views)
                {
                    // Any status other than Unselected is cleared, which covers both show and
                    // playback selections.
                    if (view.Status != VideoPanelStatus.Unselected)
                    {
                        view.Unselect();
                    }
                }
                selectedView = null;
            }
        }//end ClearSelect()
        /// <summary>
        ///  Сброс выбранных панелек (очиста только выбранных для просмотра)
        /// </summary>
        public void ClearSelect()
        {
            if (views != null)
            {
                foreach (IAMView view in views)
                {
                    // Only show-selections are cleared, but selectedView is reset whatever it
                    // held.
                    if (view.Status == VideoPanelStatus.SelectedForShow)
                    {
                        view.Unselect();
                    }
                }
                selectedView = null;
            }

        }//end ClearSelect()

        /// <summary>
        /// Сброс выбранных панелек (сброс панелек выбранных для воспроизведения)
        /// </summary>
        public void ClearMultiSelect()
        {
            if (views != null)
            {
                foreach (IAMView view in views)
                {
                    // Only playback selections are cleared; selectedView is reset as in
                    // ClearSelect.
                    if (view.Status == VideoPanelStatus.SelectedForPlayback)
                    {
                        view.Unselect();
                    }
                }
                selectedView = null;
            }

        }//end ClearSelect()
        #endregion

        /// <summary>
        /// Проверяет размер панельки, и узнает можно ли ее изменить
        /// </summary>
        void CheckSize()
        {
            // Does nothing without a parent or before BuildViewList.
            if (parent != null && isBuilded)
            {
                // Panels are touched only when the size actually differs, so repeated calls are
                // cheap.
                if (mainPanel.Size != parent.Size)
                {
                    mainPanel.Size = parent.Size;
                    foreach (IAMView view in views)
                    {
                        // Adjustable panels recompute their own layout, called with null; the rest
                        // get the parent's size. Single-panel templates are always adjustable, as
                        // set in BuildViewList.
                        if (view.AllowAdjustment)
                        {
                            view.AdjustForNewResolution(null);
                        }
                        else
                        {
                            view.SetRealSize(parent.Size);
                        }
                    }
                }
            }
        }//end CheckSize()

        #region Connection


        /// <summary>
        /// Возвращает список подключений для работающих камер
        /// </summary>
        /// <returns></returns>
        public List<CamConnection> GetConnectionList()
        {
            List<CamConnection> lst = new List<CamConnection>();
            if (views != null)
            {
                foreach (IAMView view in views)
                {
                    // List.Contains uses Equals, so each connection appears once, in the order of
                    // its first panel.
                    if ((view.Connection != null) && (!lst.Contains(view.Connection)))
                    {
                        lst.Add(view.Connection);
                    }
                }
            }
            return lst;
        }//end GetConnectionList
        #endregion

        #region Event handlers

        private void View_ViewClick(IAMView sender, object Parameter)
        {
            // Parameter must be a MouseEventArgs; any other object makes this cast throw.
            MouseEventArgs eventArgs = (MouseEventArgs)Parameter;

            // Non-left buttons are raised at once as a click, with no double-click tracking and no
            // delay.
            if (eventArgs.Button != MouseButtons.Left)
            {
                OnViewClick(sender, Parameter);
                return;
            }

            isDoubleClick = false;
            // A second left click counts as a double click if it falls in the rectangle around the
            // previous click within DoubleClickTime ms. Example: with a 4x4 DoubleClickSize and a
            // previous click at (100,50), the rectangle is (98,48,4,4). Then (101,51) is inside
            // and (102,50) is not, since Contains excludes the right and bottom edges.
            if (doubleClickRectangle.Contains(eventArgs.Location))
            {
                if ((DateTime.UtcNow - lastClick).TotalMilliseconds < SystemInformation.DoubleClickTime)
                {
                    isDoubleClick = true;
                    OnViewDoubleClick(sender, Parameter);
                }
            }

            // The rectangle is recentred on every left click, including one that just completed a
            // double click.
            doubleClickRectangle = new Rectangle(eventArgs.X - (SystemInformation.DoubleClickSize.Width / 2), eventArgs.Y - (SystemInformation.DoubleClickSize.Height / 2), SystemInformation.DoubleClickSize.Width, SystemInformation.DoubleClickSize.Height);
            lastClick = DateTime.UtcNow;
            // Each left click starts a delayed task. After DoubleClickTime it raises ViewClick on
            // a pool thread unless a double click was flagged meanwhile. Example: with two quick
            // clicks, the second sets isDoubleClick before either task wakes, so only
            // ViewDoubleClick is raised.
            Task.Run(async () =>
            {
                await Task.Delay(SystemInformation.DoubleClickTime);
                if (!isDoubleClick)
                {
                    isDoubleClick = false;
                    OnViewClick(sender, Parameter);
                }
                return;
            });
        }

        /// <summary>
        /// Событие выбора панельки
        /// </summary>
        /// <param name="sender"></param>
        private void View_ViewSelecting(IAMView sender)
        {
            // The list event is raised before the other panels are unselected.
            OnViewSelecting(sender);//событие о выборе вида

            // Choosing playback keeps other playback selections, so several panels can be selected
            // for playback at once; only show-selections elsewhere are dropped.
            if (sender.Status == VideoPanelStatus.SelectedForPlayback)//если выбрано воспроизведение - сбросить остальные выбранные на просмотр
            {
                foreach (IAMView view in views)
                {
                    if ((sender != view) && (view.Status == VideoPanelStatus.SelectedForShow))
                    {
                        view.Unselect();
                    }
                }
                selectedView = null;
            }
            else//если выбран просмотр - сбросить все выбранные на воспроизведение или просмотр
            {
                // Choosing show clears every other selection of either kind, leaving the sender as
                // the only selected panel.
                foreach (IAMView view in views)
                {
                    if ((sender != view) && (view.Status != VideoPanelStatus.Unselected))
                    {
                        view.Unselect();
                    }
                }
                selectedView = sender;

            }
        }

        private void View_SelectedCameraChanged(Peldatro.Camera.IAMCamera oldCam, Peldatro.Camera.IAMCamera newCam, CancelEventArgs args)
        {
            // The same CancelEventArgs instance goes to subscribers, so a Cancel they set is seen
            // by the panel that raised the event.
            OnSelectedCameraChanged(oldCam, newCam, args);
        }

        private void View_PlayerCleared(IAMView sender, object Parameter)
        {
            OnPlayerCleared(sender, Parameter);
        }

        /// <summary>
        /// Swaps the two list entries; the PanelNum values of the panel objects are not changed
        /// here.
        /// </summary>
        private void View_DragDropPanels(int panelNum1, int panelNum2)
        {
            //запоминаем
            IAMView tmp = views[panelNum1];
            //меняем
            views[panelNum1] = views[panelNum2];
            views[panelNum2] = tmp;
            // Rows are keyed by list ID, panel number and the ViewManager's current group.
            int GroupID = ViewManager.instance.GetCurrentGroupID();

            // Both rows are fetched before either is changed, so updating the first row's PanelNum
            // cannot affect finding the second.
            DataRow panel1row = ViewManager.instance.GetTableRow("CameraMonitorView", "MonitorViewListID = " + monitorViewListID.ToString() + " and PanelNum = " + panelNum1.ToString() + " and GroupID = " + GroupID.ToString());
            DataRow panel2row = ViewManager.instance.GetTableRow("CameraMonitorView", "MonitorViewListID = " + monitorViewListID.ToString() + " and PanelNum = " + panelNum2.ToString() + " and GroupID = " + GroupID.ToString());
            bool needSync = false;
            // If both rows exist, their PanelNum values are exchanged in place. If only one
            // exists, it is copied into a new row with the other panel's number and the original
            // is deleted. Example: if panel 0 has a row and panel 3 has none, a copy gets PanelNum
            // 3 and the panel 0 row is removed.
            if (panel1row != null)
            {
                if (panel2row != null)
                {
                    panel1row["PanelNum"] = panelNum2;
                }
                else
                {
                    ViewManager.instance.AddTableRow("CameraMonitorView", delegate(DataRow row)
                    {
                        row.ItemArray = (object[])panel1row.ItemArray.Clone();
                        row["PanelNum"] = panelNum2;
                    });
                    ViewManager.instance.DeleteTableRow(panel1row);
                }
                needSync = true;
            }
            if (panel2row != null)
            {
                if (panel1row != null)
                {
                    panel2row["PanelNum"] = panelNum1;
                }
                else
                {
                    ViewManager.instance.AddTableRow("CameraMonitorView", delegate (DataRow row)
                    {
                        row.ItemArray = (object[])panel2row.ItemArray.Clone();
                        row["PanelNum"] = panelNum1;
                    });
                    ViewManager.instance.DeleteTableRow(panel2row);
                }
                needSync = true;
            }
            // Data is synced only if a row changed; swapping two panels that have no rows touches
            // nothing.
            if (needSync)
            {
                ViewManager.instance.SyncData(new string[] { "CameraMonitorView" });
            }
        }

        /// <summary>
        /// Like the other On methods, this calls the handlers on the caller's thread, which for
        /// delayed single clicks is a pool thread.
        /// </summary>
        void OnViewDoubleClick(IAMView sender, object Parameter)
        {
            if (viewDoubleClick != null)
            {
                viewDoubleClick(sender, Parameter);
            }
        }
        void OnViewClick(IAMView sender, object Parameter)
        {
            if (viewClick != null)
            {
                viewClick(sender, Parameter);
            }
        }
        void OnViewSelecting(IAMView sender)
        {
            if (viewSelecting != null)
            {
                viewSelecting(sender);
            }
        }

        void OnSelectedCameraChanged(Peldatro.Camera.IAMCamera oldCam, Peldatro.Camera.IAMCamera newCam, CancelEventArgs args)
        {
            if (selectedCameraChanged != null)
            {
                selectedCameraChanged(oldCam, newCam, args);
            }
        }
        /// <summary>
        /// Raises PlayerCreated; no panel event is routed here by SubscribeToPanelEvents.
        /// </summary>
        void OnPlayerCreated(IAMView sender, object Parameter)
        {
            if (playerCreated != null)
            {
                playerCreated(sender, Parameter);
            }
        }

        void OnPlayerCleared(IAMView sender, object Parameter)
        {
            if (playerCleared != null)
            {
                playerCleared(sender, Parameter);
            }
        }

        /// <summary>
        /// Изменилось свойство IsCurrent
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnIsCurrentChanged(object sender, EventArgs e)
        {
            // Reached only from the IsCurrent setter on a real change.
            if (isCurrentChanged != null)
            {
                isCurrentChanged(sender, e);
            }
        }
        #endregion

        /// <summary>
        /// Уничтожение виджетов которые содержит этот класс, и их плееров
        /// </summary>
        public void Dispose()
        {
            // Panels are disposed in parallel; the views list and mainPanel themselves are left as
            // they are.
            if (views != null)
            {
                Parallel.ForEach(views, (view) =>
                    {
                        //посылаем плеерам запрос о уничтожении
                        view.Dispose();
                    });
            }
        }
        /// <summary>
        /// Возвращает список панелек, которые показывают видео, другие очистяться!
        /// </summary>
        /// <returns></returns>
        public List<IAMView> GetVisibleViewsList() 
        {
            List<IAMView> lst = new List<IAMView>();
            // Uses the Views getter, so before a build it creates and returns an empty list; only
            // panels with DisplayVideo set are returned.
            foreach (IAMView view in this.Views)
            {
                if (view.DisplayVideo)
                {
                    lst.Add(view);
                }
            }
            return lst;
        }


    }//end class 
}
