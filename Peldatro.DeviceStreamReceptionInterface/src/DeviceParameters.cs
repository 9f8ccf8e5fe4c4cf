using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using VideoSource;

namespace Peldatro.DeviceStreamReceptionInterface
{
    /// <summary>	
    /// Описывает параметры устройства
    /// </summary>
    /// <remarks>
    /// Класс поддерживает перечисление. Обход будет по парам KeyValuePair
    /// </remarks>
    [Serializable]
    public class DeviceParameters : IEnumerable<KeyValuePair<string, object>>
    {
        /// <summary>	
        /// Имя параметра, содержащего MAC адрес устройства
        /// </summary>
        private static string deviceMacParameterName = DeviceSettingsParameter.DeviceMacAddress.ParamName();

        /// <summary>	
        /// Тип запрошенного действия
        /// </summary>
        private RequestType _requestType;

        /// <summary>	
        /// Данные подключения к устройству
        /// </summary>
        private ConString _conString;

        /// <summary>	
        /// Тип устройства
        /// </summary>
        private CamType _сameraType = CamType.Unknown;

        /// <summary>	
        /// Параметры подключения
        /// </summary>
        /// <remarks>
        /// Имя каждого параметра переводится в нижний регистр
        /// </remarks>
        private Dictionary<string, object> _parameters;

        /// <summary>	
        /// Исключение, вызванное при обработке запроса на чтение/запись параметров
        /// </summary>
        private Exception _exception;

        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        private ulong _sessionId = 0;

        /// <summary>
        /// Тип устройства
        /// </summary>
        public CamType DeviceType
        {
            get { return _сameraType; }
        }

        /// <summary>
        /// MAC адрес устройства
        /// </summary>
        public byte[] DeviceMacAddress
        {
            get
            {
                try
                {
                    return _parameters != null && _parameters.ContainsKey(deviceMacParameterName)
                        ? (byte[]) _parameters[deviceMacParameterName]
                        : null;
                }
                catch
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Имена всех параметров
        /// </summary>
        public Dictionary<string, object>.KeyCollection Keys
        {
            get { return _parameters == null ? null : _parameters.Keys; }
        }

        /// <summary>
        /// Тип действия
        /// </summary>
        public RequestType RequestType
        {
            get { return _requestType; }
            set { _requestType = value; }
        }

        /// <summary>
        /// Данные подключения устройству
        /// </summary>
        public ConString ConString
        {
            get { return _conString; }
            set { _conString = value; }
        }

        /// <summary>
        /// Тип устройства
        /// </summary>
        public CamType CameraType
        {
            get
            {
                return _сameraType;
            }
            set
            {
                _сameraType = value;
            }
        }

        /// <summary>
        /// Идентификатор сессии
        /// </summary>
        public ulong SessionID
        {
            get { return _sessionId; }
            set { _sessionId = value; }
        }
            
        /// <summary>
        /// Доступ к параметрам по имени
        /// </summary>
        /// <param name="parameterName">Имя параметра</param>
        /// <returns>Значение параметра</returns>
        public object this[string parameterName]
        {
            get
            {
                return _parameters.ContainsKey(parameterName.ToLower()) ? _parameters[parameterName.ToLower()] : null;
            }
            set
            {
                if (!_parameters.ContainsKey(parameterName.ToLower()))
                {
                    _parameters.Add(parameterName.ToLower(), value);
                }
                else
                {
                    _parameters[parameterName.ToLower()] = value;
                }
            }
        }

        /// <summary>
        /// Исключение полученное от сервиса
        /// </summary>
        public Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }

        /// <summary>
        /// Код ошибки HTTP-сервера (только для GET).
        /// </summary>
        public System.Net.HttpStatusCode HttpStatusCode
        {
            get { return _httpStatusCode; }
            set { _httpStatusCode = value; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public DeviceParameters()
            : this(RequestType.GET, null, null)
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="requestType">Тип действия</param>
        /// <param name="conString">Данные подключения устройству</param>
        /// <param name="parameters">Параметры подключения</param>
        public DeviceParameters(RequestType requestType, ConString conString, Dictionary<string, object> parameters)
            : this(requestType, conString, CamType.Unknown, parameters)
        { }

        private System.Net.HttpStatusCode _httpStatusCode = System.Net.HttpStatusCode.OK;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="requestType">Тип действия</param>
        /// <param name="conString">Данные подключения устройству</param>
        /// <param name="camType">Тип устройства</param>
        /// <param name="parameters">Параметры подключения</param>
        public DeviceParameters(RequestType requestType, ConString conString, CamType camType,
                                Dictionary<string, object> parameters)
        {
            _requestType = requestType;
            _conString = conString;
            _сameraType = camType;
            _parameters = new Dictionary<string, object>();
            if (parameters != null)
            {
                foreach (var p in parameters)
                {
                    _parameters.Add(p.Key.ToLower(), p.Value);
                }
            }
        }

        /// <summary>
        /// Метод представляет объект в виде массива byte
        /// </summary>
        /// <returns>Массив byte</returns>
        public byte[] ToByteArray()
        {
            try
            {
                using (MemoryStream _memStream = new MemoryStream())
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    binaryFormatter.Serialize(_memStream, this);
                    return _memStream.ToArray();
                }
            }
            catch (Exception ex)
            {
                throw new ObjectToByteArrayFormatException(ex);
            }
        }

        /// <summary>
        /// Метод десериализует объект из переданного массива байт
        /// </summary>
        /// <param name="serializedDeviceParameters">Сериализованный объект</param>
        /// <returns></returns>
        public static DeviceParameters Parse(byte[] serializedDeviceParameters)
        {
            try
            {
                using (MemoryStream _memStream = new MemoryStream(serializedDeviceParameters))
                {
                    BinaryFormatter binaryFormatter = new BinaryFormatter();
                    return (DeviceParameters)binaryFormatter.Deserialize(_memStream);
                }
            }
            catch (Exception ex)
            {
                throw new DeserializationException(ex);
            }
        }

        /// <summary>
        /// Метод возвращает перечислитель по парам
        /// </summary>
        /// <returns></returns>
        public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
        {
            return _parameters.GetEnumerator();
        }

        /// <summary>
        /// Метод возвращает перечислитель по парам
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
