using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Drawing;

namespace Peldatro.ViewManager.UserGrid.Core
{
    public class UserGridPanel
    {
        private int _viewTemplateID;
        private int _groupId;
        private int _monitorId;
        private int _width;
        private int _height;
        private List<UserGridData> _data;

        public UserGridPanel(int viewTemplateID, int groupId, int monitorId, int width, int height, List<UserGridData> data)
        {
            _viewTemplateID = viewTemplateID;
            _groupId = groupId;
            _monitorId = monitorId;
            _width = width;
            _height = height;
            _data = new List<UserGridData>(data);
        }

        public UserGridPanel(int viewTemplateID, int groupId, int monitorId, int width, int height, byte[] data)
        {
            _viewTemplateID = viewTemplateID;
            _groupId = groupId;
            _monitorId = monitorId;
            _width = width;
            _height = height;
            DataFromArray(data);
        }

        /// <summary>
        /// Заполняет данными из массива data
        /// </summary>
        public void DataFromArray(byte[] data)
        {
            MemoryStream mem = new MemoryStream(data);
            BinaryFormatter bFormatter = new BinaryFormatter();
            bFormatter.Binder = new UserGridDataBinder();

            _data = new List<UserGridData>();
            _data = (List<UserGridData>)bFormatter.Deserialize(mem);
            mem.Close();
        }

        /// <summary>
        /// Возвращает сериализованные данные в виде байтового массива
        /// </summary>
        public byte[] DataToArray
        {
            get
            {
                MemoryStream memStream = new MemoryStream();
                BinaryFormatter bFormatter = new BinaryFormatter();
                bFormatter.Serialize(memStream, _data);
                byte[] bData = memStream.ToArray();
                memStream.Close();
                return bData;
            }
        }

        /// <summary>
        /// Получить id ViewTemplate
        /// </summary>
        public int GetViewTemplateID
        {
            get { return _viewTemplateID; }
        }

        /// <summary>
        /// Получить id группы камер, к которой привязана пользовательская сетка
        /// </summary>
        public int GetGroupID
        {
            get { return _groupId; }
        }

        public int GetMonitorID
        {
            get { return _monitorId; }
        }

        /// <summary>
        /// Получить ширину сетки
        /// </summary>
        public int GetWidth
        {
            get { return _width; }
        }

        /// <summary>
        /// Получить высоту сетки
        /// </summary>
        public int GetHeight
        {
            get { return _height; }
        }

        /// <summary>
        /// Получить список с информацией о положении панелей
        /// </summary>
        public List<UserGridData> GetData
        {
            get { return _data; }
        }

        private sealed class UserGridDataBinder : SerializationBinder
        {
            private static readonly Type[] AllowedTypes =
            {
                typeof(List<UserGridData>), typeof(UserGridData), typeof(UserGridData[]),
                typeof(List<Point>), typeof(Point), typeof(Point[])
            };

            public override Type BindToType(string assemblyName, string typeName)
            {
                string name = StripVersionInfo(typeName);
                Type type = AllowedTypes.FirstOrDefault(t => StripVersionInfo(t.FullName) == name);
                if (type == null)
                    throw new SerializationException("Unexpected type: " + typeName);
                return type;
            }

            private static string StripVersionInfo(string name)
            {
                return Regex.Replace(name, @",\s*(Version|Culture|PublicKeyToken)=[^,\]]*", "");
            }
        }
    }

    /// <summary>
    /// Класс для хранения информации о положении панелей
    /// </summary>
    [Serializable]
    public class UserGridData
    {
        /// <summary>
        /// Задает позицию панели
        /// </summary>
        public Point Position;
        /// <summary>
        /// Задает ширину и высоту панели
        /// </summary>
        public Point Size;
        /// <summary>
        /// Индексы секторов таблицы, включенные в данную панель
        /// </summary>
        public List<Point> IncludeIndexes;
        /// <summary>
        /// Задает видимость панели.
        /// Invisible панели нельзя выбирать, если вся таблица состоит только из этих панелей,
        /// то их можно переключать между собой при помощи автовыбора камер
        /// </summary>
        public bool IsVisible;
        /// <summary>
        /// HashCode подключения для данной панели
        /// </summary>
        public int DeviceId;

        public UserGridData()
        {
        }

        public UserGridData(Point position, Point size, List<Point> includeIndexes, bool isVisible, int deviceId)
        {
            Position = new Point(position.X, position.Y);
            Size = new Point(size.X, size.Y);
            IncludeIndexes = new List<Point>(includeIndexes);
            IsVisible = isVisible;
            DeviceId = deviceId;
        }
    }
}
