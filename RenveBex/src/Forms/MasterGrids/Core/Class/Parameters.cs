using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Peldatro.AudioVideoFormats;
using RenveBex.Forms.MasterGrids.Core.Interface;
using RenveBex.Forms.MasterGrids.Core.Struct;

namespace RenveBex.Forms.MasterGrids.Core.Class
{
    /// <summary>
    /// Параметры сетки, общие для всех обработчиков формы. Группы и мониторы хранятся по индексу в списках формы.
    /// </summary>
    public class Parameters
    {
        public Parameters(IView view)
        {
            View = view;
        }

        public IView View { get; private set; }

        /// <summary>
        /// Ячейки [строка, столбец]; null, пока сетка не построена
        /// </summary>
        public Cell[,] DeviceInGrid;

        public int IdGroup = -1;
        public int IdMonitor = -1;
        public Dictionary<int, SGroup> Groups = new Dictionary<int, SGroup>();
        public Dictionary<int, SMonitor> Monitors = new Dictionary<int, SMonitor>();
        public List<SCamera> Devices = new List<SCamera>();

        /// <summary>
        /// Имя шаблона пользовательской сетки для выбранных группы и монитора
        /// </summary>
        public string GetDBPrefixs
        {
            get { return ConstantApp.PrefixDBUserGrid + IdGroup + "_" + IdMonitor; }
        }

        /// <summary>
        /// Разрешение выбранного монитора; ширина -1, если оно неизвестно
        /// </summary>
        public Size GetSelectedMonitorResolution
        {
            get
            {
                SMonitor monitor = Monitors.Values.FirstOrDefault(m => m.MonitorId == IdMonitor);
                return monitor.Name == null ? new Size(-1, -1) : new Size(monitor.Width, monitor.Height);
            }
        }

        public Size GetMonitorResolution(string representation)
        {
            var resolution = new VideoResolution(representation);
            return resolution.IsEmpty ? new Size(-1, -1) : (Size)resolution;
        }

        public float GetAspectRatio(int width, int height)
        {
            return (float)width / height;
        }

        /// <summary>
        /// Как у монитора: не широкий от 1.25 до 1.6
        /// </summary>
        public bool IsWide(int width, int height)
        {
            float ratio = GetAspectRatio(width, height);
            return ratio < 1.25 || ratio >= 1.6;
        }

        /// <summary>
        /// Устройство есть в выбранной группе
        /// </summary>
        public bool CheckDevice(int id)
        {
            return Devices.Any(d => d.ID == id && d.Groups.Any(g => g.ID == IdGroup));
        }

        public void CheckAllDeviceWithAdditionalFunction(Action<SCamera> action)
        {
            foreach (SCamera device in Devices.Where(d => CheckDevice(d.ID)))
            {
                action(device);
            }
        }
    }
}
