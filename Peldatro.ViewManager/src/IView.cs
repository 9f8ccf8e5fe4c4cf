using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.Player;
using Peldatro.Core;

namespace Peldatro.ViewManager
{
    public enum VideoPanelStatus
    {
        SelectedForShow,
        SelectedForPlayback,
        Unselected,
    };

    public delegate void ViewActionHandler(IAMView sender);
    public delegate void ViewParametrizedActionHandler(IAMView sender, object Parameter);
    public delegate void ViewDragDropHandler(int panelNum1, int panelNum2);

    /// <summary>
    /// Интерфейс элемента отображения в таблице
    /// </summary>
    public interface IAMView
    {
        /// <summary>
        /// Получить контрол, являющийся визуальным представлением
        /// </summary>
        Control VisualControl { get; }

        /// <summary>
        /// Описание размера панели в процентах относительно Client панеля, 
        /// содержащего ViewList
        /// </summary>
        PanelDescription Description { get; set; }

        /// <summary>
        /// Состояние панели, отображает - выделена или нет, а так же выделение при FastPlayback
        /// </summary>
        VideoPanelStatus Status { get; }

        /// <summary>
        /// Камера, выведенная на панель, также проверяет корректность соединения с камерой
        /// если соединение не не корректное, устанавливает попытку соединения
        /// </summary>
        CamConnection Connection { get; set; }

        /// <summary>
        /// Идентификатор панели в таблице
        /// </summary>
        int PanelNum { get; set; }

        /// <summary>
        /// Задает или получает возможность использования панели для вывода видео
        /// </summary>
        bool DisplayVideo { get; set; }

        /// <summary>
        /// Задает или получает Player для работы с видео потоком
        /// </summary>
        IAMPlayer Player { get; set; }

        /// <summary>
        /// Задает или получает возможность активировать Mouse Right Button
        /// и запуск внутренних диалогов настроек, в зависимости от текущего Ticket_а
        /// </summary>
        bool AllowAdjustment { get; set; }

        /// <summary>
        /// Задает или получает саму таблицу (view.Parent = null - убирает из таблицы)
        /// </summary>
        ViewList Parent { get; set; }

        /// <summary>
        /// Переключить режим отображения панели
        /// </summary>
        void ListViewSwitch();

        /// <summary>
        /// срабатывает перед выбором камеры, возможность послать запрос на выбор определенной камеры
        /// </summary>
        event ViewActionHandler ViewSelecting;

        /// <summary>
        /// Двойной клик мышью на панели
        /// </summary>
        event ViewParametrizedActionHandler ViewDoubleClick;

        /// <summary>
        /// Один клик мышью на панели
        /// </summary>
        event ViewParametrizedActionHandler ViewClick;

        /// <summary>
        /// Плеер создан, для панеля можно использовать плеер, при удалении этого события
        /// для панели недоступно использования плеера
        /// </summary>
        event ViewParametrizedActionHandler PlayerCreated;

        /// <summary>
        /// Плеер очищен, для панели недоступно использования плеера
        /// </summary>
        event ViewParametrizedActionHandler PlayerCleared; 
        
        /// <summary>
        /// срабатывает после выбора камеры, информация о камере, прошедшей проверку на сервере
        /// </summary>
        event SelectedCameraChangedHandler SelectedCameraChanged;

        /// <summary>
        /// срабатывает после выбора камеры, информация о перетаскивании панелей для обмена ими местами
        /// </summary>
        event ViewDragDropHandler DragDropPanels;

        /// <summary>
        /// Вызывается непосредственно перед тем, как Control.Dispose метода вызывается
        /// </summary>
        event DisposeEventHandler Disposed;

        /// <summary>
        /// Подогнать до заданного размера, используется при переключении режима отображения панелей
        /// при переключении в полноэкранный режим
        /// </summary>
        /// <param name="parentSize">размер Client-a родителя</param>
        void SetRealSize(Size parentSize);

        /// <summary>
        /// Подогнать панели под новое разрешение программы, вызывается, если смена разрешения 
        /// вызывает изменение размера панелей
        /// </summary>
        void AdjustForNewResolution(VideoResolution vRez = null);
        
        /// <summary>
        /// Задать настройки панели
        /// </summary>
        /// <param name="Settings">объект настроек, индивидуален для каждой реализации</param>
        void SetSettings(object Settings);

        /// <summary>
        /// Выделить панель на таблице
        /// </summary>
        void Select();

        /// <summary>
        /// Убрать панель из выделения
        /// </summary>
        void Unselect();

        /// <summary>
        /// Освободить ресурсы панели (см. Control.Dispose())
        /// </summary>
        void Dispose();
    }
}
