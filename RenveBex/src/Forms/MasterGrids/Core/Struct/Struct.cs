using System.Collections.Generic;
using System.Drawing;

namespace RenveBex.Forms.MasterGrids.Core.Struct
{
    /// <summary>
    /// Весь список камер
    /// </summary>
    public struct SCamera
    {
        /// <summary>
        /// Идентификатор, котрый прсваивается при составлении списка
        /// </summary>
        public int ID;

        /// <summary>
        /// Список мониторов установленных для этих камер
        /// </summary>
        public List<int> Monitors;

        /// <summary>
        /// Список групп в которых состоит эта камера
        /// </summary>
        public List<SBase> Groups;

        /// <summary>
        /// Имя
        /// </summary>
        public string Name;

        /// <summary>
        /// Модель
        /// </summary>
        public string Model;

        /// <summary>
        /// IP-адрес
        /// </summary>
        public string Ip;

        /// <summary>
        /// Порт
        /// </summary>
        public ushort Port;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Идентификатор, котрый прсваивается при составлении списка</param>
        /// <param name="name">Имя</param>
        /// <param name="model">Модель</param>
        /// <param name="ip">IP-адрес</param>
        /// <param name="port">Порт</param>
        public SCamera(int id, string name, string model, string ip, ushort port)
        {
            ID = id;
            Name = name;
            Model = model;
            Ip = ip;
            Port = port;

            // Lists are created here. The default struct constructor leaves them null.
            Monitors = new List<int>();
            Groups = new List<SBase>();
        }
    }

    /// <summary>
    /// Стандартный контейнер с двумя полями ID и Name (используется для группы)
    /// </summary>
    public struct SBase
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        public int ID;

        /// <summary>
        /// Имя
        /// </summary>
        public string Name;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Идентификатор</param>
        public SBase(int id)
        {
            ID = id;
            // Name is set to an empty string, not left null, when only an ID is given.
            Name = string.Empty;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <param name="name">Имя</param>
        public SBase(int id, string name)
        {
            ID = id;
            Name = name;
        }
    }

    /// <summary>
	/// Группа камер
	/// </summary>
	public struct SGroup
    {
        /// <summary>
        /// Контейнер
        /// </summary>
        public SBase Disposition;

        /// <summary>
        /// В данный момент выбран пользователем или нет
        /// </summary>
        public bool IsSelected;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Идентификатор</param>
        /// <param name="name">Имя</param>
        /// <param name="isSelected">В данный момент выбран пользователем или нет</param>
        public SGroup(int id, string name, bool isSelected)
        {
            // A group is stored as an SBase with a selection flag.
            Disposition = new SBase(id, name);
            IsSelected = isSelected;
        }
    }

    /// <summary>
    /// История просмотров
    /// </summary>
    public struct SHistory
    {
        /// <summary>
        /// Имя шаблона
        /// </summary>
        public string TemplateName;

	    /// <summary>
	    /// Идентификатор монитора
	    /// </summary>
        public int MonitorId;

        /// <summary>
        /// Список устройств которые сейчас на мониторе
        /// </summary>
        public List<Point> DevicePositions;

	    /// <summary>
	    /// Идентификатор элемента для Value, в списке для Key = MonitorId
	    /// </summary>
        public int MonitorViewListId;

        /// <summary>
        /// Конструктор
        /// </summary>
        public SHistory(string templateName, int monitorId, List<Point> devicePositions, int monitorViewListId)
        {
            TemplateName = templateName;
            MonitorId = monitorId;
            // Stores the caller's list reference. Struct copies share the same list.
            DevicePositions = devicePositions;
            MonitorViewListId = monitorViewListId;
        }
    }

    /// <summary>
    /// Параметры монитора
    /// </summary>
    public struct SMonitor
    {
        /// <summary>
        /// Идентификатор монитора
        /// </summary>
        public int MonitorId;

        /// <summary>
        /// Имя монитора
        /// </summary>
        public string Name;

        /// <summary>
        /// Ширина монитора
        /// </summary>
        public int Width;

        /// <summary>
        /// Высота монитора
        /// </summary>
        public int Height;

        /// <summary>
        /// Отображен монитор или нет
        /// </summary>
        public bool IsVisible;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="monitorId">Идентификатор монитора</param>
        /// <param name="name">Имя монитора</param>
        /// <param name="width">Ширина монитора</param>
        /// <param name="height">Высота монитора</param>
        /// <param name="isVisible">Отображен монитор или нет</param>
        public SMonitor(int monitorId, string name, int width, int height, bool isVisible)
        {
            MonitorId = monitorId;
            Name = name;
            Width = width;
            Height = height;
            IsVisible = isVisible;
        }
    }
}
