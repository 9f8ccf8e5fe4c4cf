using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.XPath;

using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.NetworkSettings;
using Peldatro.CameraStream;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Log4net.Extensions;
using Peldatro.MotionDetection;
using Peldatro.NSeries.CgiRequests;
using Peldatro.NSeries.Components;
using Peldatro.TemplateRepositor;
using Peldatro.WebSourceView;
using VideoSource;

namespace Peldatro.NSeries
{
    #region класс описывающий камеру устройства
    /// <summary>
    /// класс, описывающий камеру устройства Observer
    /// </summary>
    public partial class Camera : BaseCamera, ISerializable
    {
        /// <summary>
        /// Содержит список камер, поддерживающих Wi-Fi
        /// </summary>
        new public static string[] WiFiSupportedModels = { N120, N320, N520, N1250, "N1250(v2)", N1251, N13103, N13201, "N13100W", CD120 };

        static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        static readonly Regex uploadPercentageRegex = new Regex("0*[0-9][0-9]*", RegexOptions.Compiled);
        static readonly List<string> _CamModelList = new string[] { N1000, N1250, "N5010", "N6100", "N6130",
                                                                    "N7000", "N7100", "N7130", "13100", "13101",
                                                                    N13102, N13103, N13100, "N13101", N13200, N13201, "NF3005",
                                                                    CD100, CD120, CD121, CD600, N35110, N37210, N6601, N6602, N6603,
                                                                    N1001, N1251, N100, N120, N300, N320, N500, N520, N600, N630, "N1250(v2)", N1253, "N1000(v2)", N1003, "N13100W"}.ToList();

        #region массивы, описывающие группы идентичных устройств
        /// <summary>
        /// массив, содержащий модели камер, относящиеся к группе N1250
        /// </summary>
        public static readonly String[] N1250Group = { N1250, N1251 };
        /// <summary>
        /// массив, содержащий модели камер, относящиеся к группе N1000
        /// </summary>
        public static readonly String[] N1000Group = { N1000, N1001 };

        /// <summary>
        /// массив, содержащий модели камер, относящиеся к группе N6603
        /// </summary>
        public static readonly String[] N6603Group = { N6602, N6603 };

        /// <summary>
        /// массив, содержащий модели камер, относящиеся к группе N13100
        /// </summary>
        public static readonly String[] N13100Group = { N13100, "N13100W" };

        /// <summary>
        /// массив, содержащий модели камер, относящиеся к группе N35110
        /// </summary>
        public static readonly String[] N35110Group = { N35110 };

        /// <summary>
        /// массив, содержащий модели камер, относящиеся к группе N13102
        /// </summary>
        public static readonly String[] N13102Group = { N13102, N13103 };

        public static readonly String[] N37210Group = {N37210, N13200, N13201, "NF3005", CD100, CD120, CD121, CD600,
                                                       N100, N120, N300, N320, N500, N520, N600, N630};

        /// <summary>
        /// массив, содержащий модели камер, имеющих карту памяти
        /// </summary>
        public static readonly String[] ZenrorelGroup = { N1001, N6602, N1251, "NF3005", CD100, CD120, CD121, CD600 };
        #endregion

        static readonly Regex memoryCardResponseTemplate = new Regex(@"^(?<FreeSize>\d+)/(?<TotalSize>\d+) KB", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    }
    #endregion

    #region класс, содержащий состояние запроса на HTTP-сервер
    /// <summary>
    /// класс, содержащий состояние запроса на HTTP-сервер
    /// </summary>
    internal class RequestState
    {
        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RequestState"/>.
        /// </summary>
        public RequestState()
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RequestState"/> с заданным запросом.
        /// </summary>
        /// <param name="request">Запрос.</param>
        public RequestState(HttpWebRequest request)
        {
            this.request = request;
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="RequestState"/> с заданным запросом и опциями.
        /// </summary>
        /// <param name="request">Запрос.</param>
        /// <param name="options">Опции.</param>
        public RequestState(HttpWebRequest request, object options)
        {
            this.request = request;
            this.options = options;
        }

        /// <summary>
        /// Запрос.
        /// </summary>
        public HttpWebRequest request;

        /// <summary>
        /// Опции.
        /// </summary>
        public object options;
    }
    #endregion
}
