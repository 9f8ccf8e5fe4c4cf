using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;

using Peldatro.ApplicationEnviroment;
using Peldatro.Camera;
using Peldatro.CamManager;
using Peldatro.DifferentPublishExceptions;
using Peldatro.HotKeysManagement;
using Peldatro.JoystickManagement;
using RenveBex.Common;
using Peldatro.ViewManager;

using VideoSource;
using EventManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace RenveBex
{
    /// <summary>
    /// Класс MainApp является основным функциональным классом приложения. Обеспечивает взаимодействие между 
    /// всеми необходимыми компонентами и блоками приложения.    
    /// </summary>
    public class MainApp
    {
        MainForm mainform;
        IAMCamera CurrentSelectedCamera;

        public MainApp(MainForm mainFormApp)
        {
            mainform = mainFormApp;
        }

        /// <summary>
        /// Метод LoadSettings загружает основные настройки из файла БД, если он имеется, 
        /// или, если его нет, из источника по умолчанию.   
        /// </summary>
        public void LoadSettings(string DBName)
        {
            // Для PTZ-скорости
            mainform.PTZSpeed.Value = Settings.instance.PTZSpeed;
            
            // Настройки джойстика
            JoystickSettings.instance.LoadSettings(DBName);
            // добавление обработчика регистрации нажатия кнопки джойстика
            JoystickController.instance.JoystickButtonDown += new JoystickButtonEventHandler(instance_JoystickButtonDown);            
            // добавление обработчика регистрации отпускания кнопки джойстика
            JoystickController.instance.JoystickButtonUp += new JoystickButtonEventHandler(instance_JoystickButtonUp); 
            // добавление обработчика регистрации смещения рукоятки джойстика
            JoystickController.instance.JoystickMove += new JoystickMoveEventHandler(instance_JoystickMove);
            
            // Any failure while choosing audio devices is only written to the log, so startup
            // continues with whatever device AudioDeviceManager already has. A device is set only
            // when its ID in the settings is not empty.
            try
            {
                // если аудио-устройство для захвата задано в настройках
                if (!string.IsNullOrEmpty(Settings.instance.AudioCaptureDeviceID))
                {
                    AudioDeviceManager.SetCaptureDevice(Settings.instance.AudioCaptureDeviceID);
                }

                // если аудио-устройство для воспроизведения задано в настройках
                if (!string.IsNullOrEmpty(Settings.instance.AudioRenderDeviceID))
                {
                    AudioDeviceManager.SetRenderDevice(Settings.instance.AudioRenderDeviceID);
                }

                // Установка выбранного в настройках аудио-устройства
                ViewManager.instance.SetSelectedAudioRenderDevice(AudioDeviceManager.RenderDevice);
            }
            catch (Exception ex)
            {
                // LoadAudioDevicesListException is created with PublishVariants.Log, so the
                // failure is logged and startup goes on.
                ExceptionManager.Publish(new LoadAudioDevicesListException(ex, PublishVariants.Log), null);
            }

            // Отправка сообщения о том, что приложение запущено
            AppEvents.OnAppEvent(new Peldatro.ApplicationLog.Event(EventMessage.AppStarted, global::Peldatro.ApplicationLog.EventType.System, EventName.AppStart));

            // Отправка сообщения о смене локализации
            AppEvents.OnLanguageChanged(null);
            
            // Применение выбранных в конфигурации, настроек параметров
            AppEvents.OnAppSettingsChanged(Settings.instance);

            // Перевод менеджера соединений в EPTZ Joint Mode, необходимый для управления PTZ во всех камерах ВИДЕО МОДУЛЕЙ
            CamManager.UseEptzJointElementCacheForBD = true;

            // Загрузка настроек для пула
            CamConnectionPool.instance.LoadSettings(DBName);
            
            // Создание PTZ-контроллеров для камер в списке подключений пула
            foreach (IAMCamera camera in CamConnectionPool.instance.GetCameraList())
            {
                // PTZ controllers are created only after the pool has loaded, so they exist for
                // every camera in the pool's list.
                camera.PtzController = Program.PtzController(camera);
            }
        }

        /// <summary>
        /// Метод LoadFormSettings загружает настройки оформления и менеджера событий из файла БД, если он имеется, 
        /// или, если его нет, из источника по умолчанию.   
        /// </summary>
        public void LoadFormSettings(string DBName)
        {
            // Загрузка из базы настроек для оформления
            ViewManager.instance.LoadSettings(DBName);            
            // Задание формы для создания порта вывода
            ViewManager.instance.SetMainFormForMonitor(mainform, 0);

            // регистрация обработчика события смены выбранной камеры
            ViewManager.instance.SelectedCameraChanged += new SelectedCameraChangedHandler(instance_SelectedCameraChanged);
            // инициализация переменной хранения текущей выбранной камеры
            CurrentSelectedCamera = ViewManager.instance.SelectedCamera;   

            // Полноэкранный режим
            if (Settings.instance.FullscreenStart == true)
            {
                // Full screen is turned on only after SetMainFormForMonitor has given the view
                // manager the main form.
                ViewManager.instance.FullScreenModeSet(true);
            }
            
            // Установка источника данных для расписаний подключения
            EventManager.EventManager.Instance.SetDataSource(ViewManager.instance.GetAllSettings().Tables["CameraSignalAction"]);
            // Установка источника данных для действий ТС
            EventManager.EventManager.Instance.SetDataSource2(ViewManager.instance.GetAllSettings().Tables["CameraSignalAction2"]);
            // Загрузка настроек для менеджера событий
            EventManager.EventManager.Instance.LoadSettings();            
            // Запуск отсчёта времени для ожидания тревожного события
            EventManager.EventManager.Instance.StartMonitoring();
            
            // Проверка неиспользуемых подключений, которые должны автоматически подключиться по событиям
            CheckUnusedConnectionsWithEvents();  
        }

        /// <summary>
        /// Keeps CurrentSelectedCamera updated. When another camera is selected, what the joystick
        /// has started on the old one is stopped. When the selection is cleared (newCam is null), the
        /// old camera is kept, so joystick commands still go to the last camera. Nothing happens
        /// when no joystick was detected.
        /// </summary>
        void instance_SelectedCameraChanged(IAMCamera oldCam, IAMCamera newCam, CancelEventArgs args)
        {
            // если не удалось определить джойстик
            if (JoystickController.joystick == null)
                return;

            // Приостанавливаем отсчёт времени перед перемещением поворотной, чтобы не зайти внутрь обработчика 
            // события JoystickController.joystick.UpdateStatus() два раза одновременно, так как новая камера может 
            // оказаться той же камерой или другой, но на том же камерном сервере, PTZ-контроллер которой уже был захвачен, 
            // но ещё не освобождён, например, после PTZ-перемещения по спаренному физическому джойстику 
            // (кнопка cmdPhysicalJoysticksPairing главного окна)
            JoystickController.instance.joystickTimer.Stop();

            // Если выбранное устройство появилось
            if (newCam != null)
            {
                // The camera that the joystick moves, zooms or focuses is stopped and the states
                // cleared, so the next poll starts the new camera.
                if (newCam != CurrentSelectedCamera && CheckSubscriber())
                {
                    if (JoystickController.joystick.LeftRightState == JoystickMovingState.Left) CurrentSelectedCamera.ptzCtrl.StopLeft();
                    else if (JoystickController.joystick.LeftRightState == JoystickMovingState.Right) CurrentSelectedCamera.ptzCtrl.StopRight();
                    if (JoystickController.joystick.UpDownState == JoystickMovingState.Up) CurrentSelectedCamera.ptzCtrl.StopUp();
                    else if (JoystickController.joystick.UpDownState == JoystickMovingState.Down) CurrentSelectedCamera.ptzCtrl.StopDown();
                    if (JoystickController.joystick.ZoomState == JoystickZoomFocusState.ZoomPlus) CurrentSelectedCamera.ptzCtrl.StopZoomPlus();
                    else if (JoystickController.joystick.ZoomState == JoystickZoomFocusState.ZoomMinus) CurrentSelectedCamera.ptzCtrl.StopZoomMinus();
                    if (JoystickController.joystick.FocusState == JoystickZoomFocusState.FocusPlus) CurrentSelectedCamera.ptzCtrl.StopFocusPlus();
                    else if (JoystickController.joystick.FocusState == JoystickZoomFocusState.FocusMinus) CurrentSelectedCamera.ptzCtrl.StopFocusMinus();
                    JoystickController.joystick.LeftRightState = JoystickController.joystick.UpDownState = JoystickMovingState.None;
                    JoystickController.joystick.ZoomState = JoystickController.joystick.FocusState = JoystickZoomFocusState.None;
                }
                CurrentSelectedCamera = newCam; 
            }
            // Если выбранное устройство исчезло
            else
                CurrentSelectedCamera = oldCam;

            // Перезапускаем отсчёт тайм-аута джойстика
            JoystickController.instance.joystickTimer.Start();
        }

        #region Обработчики событий джойстика

        /// <summary>
        /// Turns a stick offset into pan and tilt commands. Each axis is tracked with a state
        /// (None, Left/Right, Up/Down) and the last speed sent. A command is sent only when the
        /// direction changes or the computed speed changes, so holding the stick steady sends no
        /// repeated commands. When the direction reverses, the old direction is stopped before the
        /// new one starts. An offset of zero stops whichever direction is active.
        /// </summary>
        void instance_JoystickMove(int offsetX, int offsetY)
        {
            // если отсутствует возможность управлять PTZ в камере
            if (CheckSubscriber() == false)
                return;

            // обновляем статус джойстика
            JoystickController.joystick.UpdateStatus();

            // если включена инверсия вертикальной оси - 
            // меняем полярность значения смещения оси в противоположную
            if ((JoystickSettings.instance.IsInversionV == true) && (offsetY != 0))
                offsetY = -offsetY;

            // вычисляем значение скорости перемещения в горизонтальной плоскости (влево-вправо);
            // при этом, значение максимальной скорости считывается из настроек джойстика
            int velocityX = VelocityIntervals.GetCurVelocityX((uint)Math.Abs(offsetX), (uint)JoystickController.joystick.MaxOffsetX,
                                                              (uint)JoystickSettings.instance.JoystickMaxVelocityH);

            // вычисляем значение скорости перемещения в вертикальной плоскости (вверх-вниз)
            // при этом, значение максимальной скорости считывается из настроек джойстика
            int velocityY = VelocityIntervals.GetCurVelocityY((uint)Math.Abs(offsetY), (uint)JoystickController.joystick.MaxOffsetY,
                                                              (uint)JoystickSettings.instance.JoystickMaxVelocityV);

            if (offsetX == 0) // если смещение по горизонтали отсутствует
            {
                // если камера движется налево, то необходимо её остановить
                if (JoystickController.joystick.LeftRightState == JoystickMovingState.Left)
                {                    
                    JoystickController.joystick.LeftRightState = JoystickMovingState.None;                                        
                    CurrentSelectedCamera.ptzCtrl.StopLeft();
                }
                    // иначе если камера движется направо, то также необходимо её остановить
                else if (JoystickController.joystick.LeftRightState == JoystickMovingState.Right)
                {
                    JoystickController.joystick.LeftRightState = JoystickMovingState.None;                                        
                    CurrentSelectedCamera.ptzCtrl.StopRight();
                }
            }
                // иначе если камера только начала двигаться стрелкой джойстика влево
            else if (offsetX < 0)
            {
                // если камера остановилась, то начинаем её перемещать налево с заданной скоростью
                if (JoystickController.joystick.LeftRightState == JoystickMovingState.None)
                {
                    JoystickController.joystick.LeftRightState = JoystickMovingState.Left;
                    JoystickController.joystick.LastVelocityX = velocityX;                    
                    CurrentSelectedCamera.ptzCtrl.Left(velocityX);
                }
                    // иначе в противном случае, если камера двигалась направо, то её, только что остановив, 
                    // необходимо заново двигать налево с заданной скоростью
                else if (JoystickController.joystick.LeftRightState == JoystickMovingState.Right)
                {
                    JoystickController.joystick.LeftRightState = JoystickMovingState.Left;
                    JoystickController.joystick.LastVelocityX = velocityX;                    
                    CurrentSelectedCamera.ptzCtrl.StopRight();
                    CurrentSelectedCamera.ptzCtrl.Left(velocityX);
                }
                    // иначе в противном случае, если предыдущая скорость не равна текущей, то
                    // переустанавливаем её
                else if (velocityX != JoystickController.joystick.LastVelocityX)
                {
                    JoystickController.joystick.LastVelocityX = velocityX;                    
                    CurrentSelectedCamera.ptzCtrl.Left(velocityX);
                }

                // иначе если камера только начала двигаться стрелкой джойстика вправо
            }
            else
            {
                // если камера остановилась, то начинаем её перемещать направо с заданной скоростью
                if (JoystickController.joystick.LeftRightState == JoystickMovingState.None)
                {
                    JoystickController.joystick.LeftRightState = JoystickMovingState.Right;
                    JoystickController.joystick.LastVelocityX = velocityX;                    
                    CurrentSelectedCamera.ptzCtrl.Right(velocityX);
                }
                    // иначе в противном случае, если камера двигалась налево, то её, только что остановив, 
                    // необходимо заново двигать направо с заданной скоростью
                else if (JoystickController.joystick.LeftRightState == JoystickMovingState.Left)
                {
                    JoystickController.joystick.LeftRightState = JoystickMovingState.Right;
                    JoystickController.joystick.LastVelocityX = velocityX;                    
                    CurrentSelectedCamera.ptzCtrl.StopLeft();
                    CurrentSelectedCamera.ptzCtrl.Right(velocityX);
                }
                    // иначе в противном случае, если предыдущая скорость не равна текущей, то
                    // переустанавливаем её
                else if (velocityX != JoystickController.joystick.LastVelocityX)
                {
                    JoystickController.joystick.LastVelocityX = velocityX;                    
                    CurrentSelectedCamera.ptzCtrl.Right(velocityX);
                }
            }

            if (offsetY == 0) // если смещение по вертикали отсутствует
            {
                // если камера движется вверх, то необходимо её остановить
                if (JoystickController.joystick.UpDownState == JoystickMovingState.Up)
                {
                    JoystickController.joystick.UpDownState = JoystickMovingState.None;                    
                    CurrentSelectedCamera.ptzCtrl.StopUp();
                }
                    // иначе если камера движется вниз, то также необходимо её остановить
                else if (JoystickController.joystick.UpDownState == JoystickMovingState.Down)
                {
                    JoystickController.joystick.UpDownState = JoystickMovingState.None;                    
                    CurrentSelectedCamera.ptzCtrl.StopDown();
                }
            }
                // иначе если камера только начала двигаться стрелкой джойстика вверх
            else if (offsetY < 0)
            {
                // если камера остановилась, то начинаем её перемещать вверх с заданной скоростью
                if (JoystickController.joystick.UpDownState == JoystickMovingState.None)
                {
                    JoystickController.joystick.UpDownState = JoystickMovingState.Up;
                    JoystickController.joystick.LastVelocityY = velocityY;                    
                    CurrentSelectedCamera.ptzCtrl.Up(velocityY);
                }
                    // иначе в противном случае, если камера двигалась вниз, то её, только что остановив, 
                    // необходимо заново двигать вверх с заданной скоростью
                else if (JoystickController.joystick.UpDownState == JoystickMovingState.Down)
                {
                    JoystickController.joystick.UpDownState = JoystickMovingState.Up;
                    JoystickController.joystick.LastVelocityY = velocityY;                    
                    CurrentSelectedCamera.ptzCtrl.StopDown();
                    CurrentSelectedCamera.ptzCtrl.Up(velocityY);
                }
                    // иначе в противном случае, если предыдущая скорость не равна текущей, то
                    // переустанавливаем её
                else if (velocityY != JoystickController.joystick.LastVelocityY)
                {
                    JoystickController.joystick.LastVelocityY = velocityY;                    
                    CurrentSelectedCamera.ptzCtrl.Up(velocityY);
                }

                // иначе если камера только начала двигаться стрелкой джойстика вниз
            }
            else if (offsetY > 0)
            {
                // если камера остановилась, то начинаем её перемещать вниз с заданной скоростью
                if (JoystickController.joystick.UpDownState == JoystickMovingState.None)
                {
                    JoystickController.joystick.UpDownState = JoystickMovingState.Down;
                    JoystickController.joystick.LastVelocityY = velocityY;                    
                    CurrentSelectedCamera.ptzCtrl.Down(velocityY);
                }
                    // иначе в противном случае, если камера двигалась вверх, то её, только что остановив, 
                    // необходимо заново двигать вниз с заданной скоростью
                else if (JoystickController.joystick.UpDownState == JoystickMovingState.Up)
                {
                    JoystickController.joystick.UpDownState = JoystickMovingState.Down;
                    JoystickController.joystick.LastVelocityY = velocityY;                    
                    CurrentSelectedCamera.ptzCtrl.StopUp();
                    CurrentSelectedCamera.ptzCtrl.Down(velocityY);
                }
                    // иначе в противном случае, если предыдущая скорость не равна текущей, то
                    // переустанавливаем её
                else if (velocityY != JoystickController.joystick.LastVelocityY)
                {
                    JoystickController.joystick.LastVelocityY = velocityY;                    
                    CurrentSelectedCamera.ptzCtrl.Down(velocityY);
                }
            }
        }

        /// <summary>
        /// Starts zoom or focus movement, or triggers lamp, wiper, washer or a preset save. Buttons
        /// are handled only while pan and tilt are both idle and buttons are enabled in the
        /// settings, so a button pressed while the stick is moving is ignored. Opposite zoom or
        /// focus directions replace each other: the opposite one is stopped, then this one starts.
        /// Pressing the direction that is already active does nothing.
        /// </summary>
        void instance_JoystickButtonDown(object sender, JoystickButtonEventArgs e)
        {
            // если отсутствует возможность управлять PTZ в камере
            if (CheckSubscriber() == false)
                return;
            
            // обновляем статус джойстика
            JoystickController.joystick.UpdateStatus();

            // если камера в данный момент является неподвижной и, кроме того,
            // поддерживается работа кнопок джойстика, то
            if (JoystickController.joystick.LeftRightState == JoystickMovingState.None &&
               JoystickController.joystick.UpDownState == JoystickMovingState.None &&
               JoystickSettings.instance.IsJoystickButtonsEnabled == true)
            {                    
                JoystickPressButtons buttonCode = e.ButtonCode; // код нажатой кнопки
               
                // если нажата клавиша "Приближение" 
                if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["ZoomPlus"]))
                {
                   if(JoystickController.joystick.ZoomState == JoystickZoomFocusState.ZoomMinus) 
                   {
                       JoystickController.joystick.ZoomState = JoystickZoomFocusState.ZoomPlus;
                       CurrentSelectedCamera.ptzCtrl.StopZoomMinus();
                       CurrentSelectedCamera.ptzCtrl.ZoomPlus();
                   }                                     
                   else if(JoystickController.joystick.ZoomState == JoystickZoomFocusState.None)
                   {
                       JoystickController.joystick.ZoomState = JoystickZoomFocusState.ZoomPlus;                       
                       CurrentSelectedCamera.ptzCtrl.ZoomPlus();
                   }
                }
                    // иначе если нажата клавиша "Удаление" 
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["ZoomMinus"]))
                {
                    if (JoystickController.joystick.ZoomState == JoystickZoomFocusState.ZoomPlus)
                    {
                        JoystickController.joystick.ZoomState = JoystickZoomFocusState.ZoomMinus;
                        CurrentSelectedCamera.ptzCtrl.StopZoomPlus();
                        CurrentSelectedCamera.ptzCtrl.ZoomMinus();
                    }
                    else if (JoystickController.joystick.ZoomState == JoystickZoomFocusState.None)
                    {
                        JoystickController.joystick.ZoomState = JoystickZoomFocusState.ZoomMinus;
                        CurrentSelectedCamera.ptzCtrl.ZoomMinus();
                    }
                }
                    // иначе если нажата клавиша "Фокус +" 
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["FocusPlus"]))
                {
                    if (JoystickController.joystick.FocusState == JoystickZoomFocusState.FocusMinus)
                    {
                        JoystickController.joystick.FocusState = JoystickZoomFocusState.FocusPlus;
                        CurrentSelectedCamera.ptzCtrl.StopFocusMinus();
                        CurrentSelectedCamera.ptzCtrl.FocusPlus();
                    }
                    else if (JoystickController.joystick.FocusState == JoystickZoomFocusState.None)
                    {
                        JoystickController.joystick.FocusState = JoystickZoomFocusState.FocusPlus;
                        CurrentSelectedCamera.ptzCtrl.FocusPlus();
                    }
                }
                    // иначе если нажата клавиша "Фокус -" 
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["FocusMinus"]))
                {
                    if (JoystickController.joystick.FocusState == JoystickZoomFocusState.FocusPlus)
                    {
                        JoystickController.joystick.FocusState = JoystickZoomFocusState.FocusMinus;
                        CurrentSelectedCamera.ptzCtrl.StopFocusPlus();
                        CurrentSelectedCamera.ptzCtrl.FocusMinus();
                    }
                    else if (JoystickController.joystick.FocusState == JoystickZoomFocusState.None)
                    {
                        JoystickController.joystick.FocusState = JoystickZoomFocusState.FocusMinus;
                        CurrentSelectedCamera.ptzCtrl.FocusMinus();
                    }
                }
                    // иначе если нажата клавиша включения/выключения прожектора
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Lamp"]))
                    mainform.btPTZlampOn_Joystick();

                    // иначе если нажата клавиша включения/выключения дворников
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Brush"]))
                    mainform.PTZBrushOn_Joystick();

                    // иначе если нажата клавиша 'Омыватель'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Washer"]))
                    mainform.StartWasher();

                    // иначе если нажата клавиша 'Сохранить шаблон 1'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 1]))
                    mainform.SetPreset(1);

                    // иначе если нажата клавиша 'Сохранить шаблон 2'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 2]))
                    mainform.SetPreset(2);

                    // иначе если нажата клавиша 'Сохранить шаблон 3'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 3]))
                    mainform.SetPreset(3);

                    // иначе если нажата клавиша 'Сохранить шаблон 4'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 4]))
                    mainform.SetPreset(4);

                    // иначе если нажата клавиша 'Сохранить шаблон 5'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 5]))
                    mainform.SetPreset(5);

                    // иначе если нажата клавиша 'Сохранить шаблон 6'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 6]))
                    mainform.SetPreset(6);

                    // иначе если нажата клавиша 'Сохранить шаблон 7'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 7]))
                    mainform.SetPreset(7);

                    // иначе если нажата клавиша 'Сохранить шаблон 8'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 8]))
                    mainform.SetPreset(8);

                    // иначе если нажата клавиша 'Сохранить шаблон 9'                
                else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["Preset" + 9]))
                    mainform.SetPreset(9);
            }
        }

        /// <summary>
        /// Stops zoom or focus when its button is released. This uses the same idle pan/tilt and
        /// buttons-enabled condition as a press, so a release that comes while the stick is moving
        /// is ignored and the zoom or focus state stays set.
        /// </summary>
        void instance_JoystickButtonUp(object sender, JoystickButtonEventArgs e)
        {
            // если отсутствует возможность управлять PTZ в камере
            if (CheckSubscriber() == false)
                return;

            // обновляем статус джойстика
            JoystickController.joystick.UpdateStatus();

            if (JoystickController.joystick.LeftRightState == JoystickMovingState.None &&
               JoystickController.joystick.UpDownState == JoystickMovingState.None &&
               JoystickSettings.instance.IsJoystickButtonsEnabled == true)
            {
                JoystickPressButtons buttonCode = e.ButtonCode; // код нажатой кнопки

                if (JoystickController.joystick.ZoomState != JoystickZoomFocusState.None)
                {
                    if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["ZoomPlus"]))
                    {
                        // Releasing ZoomPlus after ZoomMinus has taken over sends no stop and
                        // leaves the zoom state to ZoomMinus, whose release stops it.
                        if (JoystickController.joystick.ZoomState == JoystickZoomFocusState.ZoomPlus)
                        {
                            CurrentSelectedCamera.ptzCtrl.StopZoomPlus();
                            JoystickController.joystick.ZoomState = JoystickZoomFocusState.None;
                        }
                        // Returns after a zoom release, so one release never changes the focus
                        // state too.
                        return;
                    }

                    else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["ZoomMinus"]))
                    {
                        if (JoystickController.joystick.ZoomState == JoystickZoomFocusState.ZoomMinus)
                        {
                            CurrentSelectedCamera.ptzCtrl.StopZoomMinus();
                            JoystickController.joystick.ZoomState = JoystickZoomFocusState.None;
                        }
                        return;
                    }
                }

                if (JoystickController.joystick.FocusState != JoystickZoomFocusState.None)
                {
                    if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["FocusPlus"]))
                    {
                        if (JoystickController.joystick.FocusState == JoystickZoomFocusState.FocusPlus)
                        {
                            CurrentSelectedCamera.ptzCtrl.StopFocusPlus();
                            JoystickController.joystick.FocusState = JoystickZoomFocusState.None;
                        }
                    }

                    else if (buttonCode.Equals((JoystickPressButtons)JoystickSettings.instance.Buttons["FocusMinus"]))
                    {
                        if (JoystickController.joystick.FocusState == JoystickZoomFocusState.FocusMinus)
                        {
                            CurrentSelectedCamera.ptzCtrl.StopFocusMinus();
                            JoystickController.joystick.FocusState = JoystickZoomFocusState.None;
                        }
                    }
                }
            }
        }        

        #endregion

        /// <summary>
        /// Decides whether joystick input may reach the selected camera. With no selected camera it
        /// returns false and leaves the joystick state alone. If the camera has no PTZ controller,
        /// it resets all four joystick states to None and returns false, so a later camera does not
        /// inherit a half-finished move, zoom or focus and skip its start command. It returns true
        /// only when both the camera and its ptzCtrl exist.
        /// </summary>
        bool CheckSubscriber()
        {
            if (CurrentSelectedCamera != null)
            {
                if (CurrentSelectedCamera.ptzCtrl == null)
                {
                    if (JoystickController.joystick.LeftRightState != JoystickMovingState.None)
                    {
                        JoystickController.joystick.LeftRightState = JoystickMovingState.None;
                    }

                    if (JoystickController.joystick.UpDownState != JoystickMovingState.None)
                    {
                        JoystickController.joystick.UpDownState = JoystickMovingState.None;
                    }

                    if (JoystickController.joystick.ZoomState != JoystickZoomFocusState.None)
                    {
                        JoystickController.joystick.ZoomState = JoystickZoomFocusState.None;
                    }

                    if (JoystickController.joystick.FocusState != JoystickZoomFocusState.None)
                    {
                        JoystickController.joystick.FocusState = JoystickZoomFocusState.None;
                    }
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// CheckUnusedConnectionsWithEvents проверяет неиспользуемые подключения, которые должны автоматически подключиться по событиям
        /// </summary>
        public void CheckUnusedConnectionsWithEvents()
        {
            // Connections shown in the current static view are left out. Only displayed
            // connections that are disconnected and were not disconnected by the user are checked.
            List<CamConnection> curViewConList = ViewManager.instance.GetCurViewConnectionList(); // cтатичные вьюшки
            foreach (CamConnection con in ViewManager.instance.GetDisplayedConnectionList()
                                                                .Where(con => !curViewConList.Contains(con)
                                                                              && con.Status == ConStatus.Disconnected
                                                                              && !con.Camera.UserDisconnectedFlag))
            {
                IEnumerable<IEventAction> actions = EventManager.EventManager.Instance.GetActionsForCam(con.Camera);
                // A camera is connected only if the event manager has at least one action for it.
                // Picture capturing is turned on only when one of those actions is
                // EnableAlarmRecord.
                if (actions.Any())
                {
                    // подключиться к видеопотоку
                    con.ConnectWithVideoStream(con.DefaultConnectionTimeOut);
                    if (actions.Any(a => a.Type == SignalActionType.EnableAlarmRecord))
                        con.Camera.IsPictureCapturingOn = true;
                }
            }
        }

        /// <summary>
        /// Writes general, joystick and view settings to the same database, in that order.
        /// LoadSettings and LoadFormSettings read them back.
        /// </summary>
        public void SaveSettings(string DBName)
        {
            Settings.instance.SaveSettings(DBName);
            JoystickSettings.instance.SaveSettings(DBName);
            ViewManager.instance.SaveSettings(DBName);
        }

        /// <summary>
        /// Shuts the application down. Settings are saved to ConstantApp.SettingsDB, the view
        /// manager is disposed, and then the connection pool is disposed.
        /// </summary>
        public void StopAll()
        {
            try
            {
                // Settings are saved before anything is disposed, because ViewManager.SaveSettings
                // reads view state that would be gone once the view manager is disposed.
                SaveSettings(ConstantApp.SettingsDB);

                // The handler is attached immediately before Dispose so the main form is closed
                // only through the view manager's own Disposed notification. If Dispose throws
                // before raising it, the catch below publishes the error and the form stays open.
                ViewManager.instance.Disposed += new DisposeEventHandler(ViewManager_Disposed);
                ViewManager.instance.Dispose();
                CamConnectionPool.instance.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure during shutdown is published as ApplicationExitException and not
                // rethrown, so StopAll never throws to its caller.
                ExceptionManager.Publish(new ApplicationExitException(ex), null);
            }
        }

        /// <summary>
        /// Handler for the view manager's Disposed event, subscribed in StopAll just before
        /// Dispose. It unsubscribes itself first, so a second dispose notification cannot close the
        /// form again. The form is closed only after the view manager has finished disposing, so
        /// shutdown runs in this order: settings saved, views released, window closed.
        /// </summary>
        private void ViewManager_Disposed()
        {
            ViewManager.instance.Disposed -= new DisposeEventHandler(ViewManager_Disposed);
            // закрываем основную форму
            if (mainform != null)
                mainform.Close();
        }        
    }
}
