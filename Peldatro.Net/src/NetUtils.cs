using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;

using System.IO;
using System.Net.Sockets;
using System.Threading;


namespace Peldatro.Net
{
    /// <summary>
    /// Класс для работы с сетью
    /// </summary>
    public class NetUtils
    {
        #region Fields

        #region private static readonly log4net.ILog log - log
        /// <summary>
        /// log
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger( typeof( NetUtils ) );
        #endregion private static readonly log4net.ILog log - log

        #region private static int errorGetUDPPortTriesCount
        /// <summary>
        /// счетчик попыток запроса UDP порта в течении времени минимального логгирования ошибок GetUDPPort
        /// </summary>
        private static int errorGetUDPPortTriesCount = 0;
        #endregion private static int errorGetUDPPortTriesCount

        #region private static DateTime lastUDPPortGetErrorsLogTime
        /// <summary>
        /// Время, в течении которого разрешено логгировать ошибки GetUDPPort
        /// </summary>
        private static DateTime lastUDPPortGetErrorsLogTime = DateTime.Now;
        #endregion private static DateTime lastUDPPortGetErrorsLogTime

        #region busyPorts
        /// <summary>
        /// Список занятых портов
        /// </summary>
        private static SortedDictionary<int, DateTime> busyPorts = new SortedDictionary<int, DateTime>();
        #endregion busyPorts

        #region busyPortListVIP
        /// <summary>
        /// Для доступа к busyPorts между процессами
        /// </summary>
        private static AutoResetEvent busyPortListFree = new AutoResetEvent( true );
        #endregion busyPortListVIP

        #endregion Fields


        #region Properties

        /// <summary>
        /// Возвращает количество записей в списке занятых портов
        /// </summary>
        public static int BusyPortsCount
        {
            get
            {
                return busyPorts.Count;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ищет сетевой интерфейс для заданного IP адреса
        /// </summary>
        /// <param name="address">IP-адрес интереса</param>
        /// <returns>Сетевой интерфейс, id которого соответствует IP адресу сетевого интерфейса</returns>
        public static NetworkInterface GetNetworkInterface( IPAddress address )
        {
            try
            {
                return GetNetworkInterface( NetworkInterface.GetAllNetworkInterfaces(), address );
            }
            catch ( GetNetworkInterfaceException )
            {
                throw;
            }
            catch ( Exception ex )
            {
                throw new GetNetworkInterfaceException( address, ex );
            }
        }

        /// <summary>
        /// Ищет сетевой интерфейс для заданного IP адреса
        /// </summary>
        /// <param name="interfaces">Сетевые интерфейсы</param>
        /// <param name="address">IP-адрес интереса</param>
        /// <returns>Сетевой интерфейс, id которого соответствует IP адресу сетевого интерфейса</returns>
        public static NetworkInterface GetNetworkInterface( IEnumerable<NetworkInterface> interfaces, IPAddress address )
        {
            try
            {
                foreach ( NetworkInterface netInterface in interfaces )
                {
                    if ( netInterface.Supports( NetworkInterfaceComponent.IPv4 ) )
                    {
                        foreach ( UnicastIPAddressInformation uip in netInterface.GetIPProperties().UnicastAddresses )
                        {
                            if ( uip.Address.ToString() == address.ToString() )
                            {
                                return netInterface;
                            }
                        }
                    }
                }
                return null;
            }
            catch ( Exception ex )
            {
                throw new GetNetworkInterfaceException( address, ex );
            }
        }

        /// <summary>
        /// Проверяет принадлежит ли IP указанной сети
        /// </summary>
        /// <param name="ip">IP адрес</param>
        /// <param name="subnets">Подсети</param>
        /// <returns>True - если является членом сети</returns>
        public static bool IsValidInterfaceIP( string ip, IPAddress[] subnets )
        {
            if ( subnets == null || subnets.Length == 0 )
            {
                return true;
            }
            if ( string.IsNullOrEmpty( ip ) )
            {
                return false;
            }
            int dotIndex = ip.LastIndexOf( "." );
            if ( dotIndex < 0 )
            {
                return false;
            }
            string subIP = ip.Substring( 0, dotIndex );
            foreach ( IPAddress netAddress in subnets )
            {
                string temp = netAddress.ToString();
                int tempDotIndex = temp.LastIndexOf( "." );
                if ( tempDotIndex >= 0 && subIP == temp.Substring( 0, tempDotIndex ) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ищет инверсионный свободный порт (UDP) в заданном диапазоне
        /// </summary>
        /// <param name="startPort">начальный порт</param>
        /// <param name="stopPort">конечный порт</param>
        /// <returns>найденный порт</returns>
        public static int GetFreePorts( int startPort , int stopPort )
        {
            if ( !busyPortListFree.WaitOne( 20000, false ) )
            {
                throw new GetFreePortTimeoutException( busyPorts.Count );
            }
            try
            {
                return GetNearbyFreePorts( startPort, stopPort , 1 );
            }
            catch ( Exception ex )
            {
                throw new GetFreePortException( ex );
            }
            finally
            {
                // всегда отпускаем общую секцию
                busyPortListFree.Set();
            }
        }


        /// <summary>
        /// Ищет инверсионный свободный порт (UDP) в заданном диапазоне
        /// </summary>
        /// <param name="startPort">начальный порт</param>
        /// <param name="stopPort">конечный порт</param>
        /// <param name="count">Кол-во портов следующих друг за другом</param>
        /// <param name="firstPortMultiple">Делимость первого порта на заданно число</param>
        /// <returns>найденный порт</returns>
        public static int GetFreePorts( int startPort, int stopPort , int count, int firstPortMultiple = 1 )
        {
            if ( !busyPortListFree.WaitOne( 20000, false ) )
            {
                throw new GetFreePortTimeoutException( busyPorts.Count );
            }
            try
            {
                return GetNearbyFreePorts( startPort, stopPort, count, firstPortMultiple );
            }
            catch ( Exception ex )
            {
                throw new GetFreePortException( ex );
            }
            finally
            {
                // всегда отпускаем общую секцию
                busyPortListFree.Set();
            }
        }

        /// <summary>
        /// Возвращает первый свободный порт из заданного диапазона
        /// </summary>
        /// <param name="startPort">Начальный порт диапазона</param>
        /// <param name="stopPort">Конечный порт диапазона</param>
        /// <param name="count">Количество портов идущих друг за другом</param>
        /// <param name="firstPortMultiple">Оставлять делимость первого порта на заданное число</param>
        /// <returns>порт</returns>
        private static int GetNearbyFreePorts( int startPort, int stopPort, int count, int firstPortMultiple = 1 )
        {
            int startSearchPort = Math.Max( startPort, 0 );
            int stopSearchPort = Math.Min( stopPort, 65535 );
            //номера найденных свободных портов поделенных на firstPortMultiple
            firstPortMultiple = Math.Max( firstPortMultiple, 1 );
            if ( firstPortMultiple > 1 )
            {
                startSearchPort = (int)Math.Ceiling( (double)startSearchPort / firstPortMultiple ) * firstPortMultiple;
            }
            bool found = false;
            // цикл пока не найдем нужное количество свободных портов
            while ( startSearchPort < stopSearchPort )
            {
                // проверим что порт не относится к занятым
                if ( busyPorts.ContainsKey( startSearchPort ) )
                {                    
                    startSearchPort += firstPortMultiple;
                    continue;
                }
                
                int isFreeTst = 0;

                for(int i = startSearchPort; i < ( startSearchPort + count ); i++)
                {
                    if(i > stopSearchPort)
                    {
                        throw new NotFreePortException();
                    }
                    if ( NetUtils.IsUDPPortFree( i ) )
                    {
                        isFreeTst++;
                    }
                    else
                    {
                        errorGetUDPPortTriesCount++;
                        startSearchPort = i = i + 1;
                        if ( firstPortMultiple > 1 )
                        {
                            startSearchPort = (int)Math.Ceiling( (double)startSearchPort / firstPortMultiple ) * firstPortMultiple;                            
                        }
                        break;
                    }

                }
                if ( isFreeTst == count )
                {
                    //выбранный диапазон портов - завершаем
                    for(int i = startSearchPort; i < ( startSearchPort + count ); i++)
                    {
                        busyPorts.Add( i, DateTime.Now );
                    }
                    found = true;
                    break;
                }
            }
            if ( !found )
            {
                throw new NotFreePortException();
            }

            // Ошибки получения UDP порта могут появляться каждый раз и часто.
            //Много логгирования - спам.
            //В случае каждой ошибки в логах, нужной информации не увидишь, поэтому
            //узнаем только, сколько ошибок произошло, как часто это происходит
            if ( errorGetUDPPortTriesCount > 0 )
            {
                if ( ( DateTime.Now - lastUDPPortGetErrorsLogTime ).TotalMinutes >= 5 )
                {
                    if ( log.IsDebugEnabled )
                    {
                        log.Debug( string.Format( LogMessages.Log_GetUdpPortErrorStatistic, errorGetUDPPortTriesCount, ( startSearchPort + count ) ) );
                    }
                    lastUDPPortGetErrorsLogTime = DateTime.Now;
                    errorGetUDPPortTriesCount = 0;
                }
            }
            return startSearchPort;

        }

        /// <summary>
        /// Проверяет свободен ли указанный UDP порт
        /// </summary>
        /// <param name="port">Проверяемый порт</param>
        /// <returns>True - если свободен</returns>
        private static bool IsUDPPortFree( int port )
        {
            bool result = true;
            // проверим что порт не относится к занятым
            if ( busyPorts.ContainsKey( port ) )
            {
                result = false;
                return result;
            }
            UdpClient udpPort = null;
            try
            {
                
                //пробуем занять UDP порт     
                udpPort = new UdpClient( port );
            }
            catch ( ThreadAbortException )
            {
                throw;
            }
            catch
            {
                result = false;
                
            }
            finally
            {
                if ( udpPort != null )
                {
                    udpPort.Close();
                }
            }
            return result;
        }


        /// <summary>
        /// Назначает указанный порт как занятый
        /// </summary>
        /// <param name="port">port</param>
        /// <returns>True - данный порт никем не занят</returns>
        public static bool CapturePort( int port)
        {
             // Ждем освобождения общего ресурса
            if ( !busyPortListFree.WaitOne( 20000, false ) )
            {
                // не освобожден
                return false;
            }
            try
            {
                if ( busyPorts.ContainsKey( port ) )
                {
                    return false;
                }
                busyPorts.Add( port, DateTime.Now );
            }
            finally
            {
                // всегда отпускаем общую секцию
                busyPortListFree.Set();
            }
            
            return true;
        }


        /// <summary>
        /// Освобождает указанный порт
        /// </summary>
        /// <param name="port">Освобождаемы порт</param>
        public static void ReleasePort( int port )
        {
             if ( busyPortListFree.WaitOne( 20000, false ) )
             {
                 try
                 {
                     // проверим что порт не относится к занятым
                     if ( busyPorts.ContainsKey( port ) )
                     {
                         busyPorts.Remove( port );
                     }
                     else
                     {
                         // If i see this error in the log, I'll find out how it was possible that this port was free
                         if ( log.IsDebugEnabled )
                         {
                             log.Debug( string.Format( LogMessages.Log_ReleaseNonBusyPort, port, busyPorts.Count ) );
                         }
                     }
                 }
                 finally
                 {
                     busyPortListFree.Set();
                 }
             }
             else
             {
                 // Основной процесс завис по TimeOut - высылаем эксэпшн и работаем дальше
                 Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish( new ReleasePortTimeoutException( busyPorts.Count ) );
             }
        }

        /// <summary>
        /// Освобождает указанные порты
        /// </summary>
        /// <param name="ports">Освобождаемы порты</param>
        public static void ReleasePorts( IEnumerable<int> ports )
        {
            // Ждем освобождения общего ресурса
            if ( busyPortListFree.WaitOne( 20000, false ) )
            {
                try { 
                    foreach(int port in ports)
                    {
                        if ( port > 0 )
                        {
                            busyPorts.Remove( port );
                        }
                    }   
                }
                finally
                {
                    // всегда отпускаем общую секцию
                    busyPortListFree.Set();
                }
            }
            else
            {
                // Основной процесс завис по TimeOut - высылаем эксэпшн и работаем дальше
                Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish( new ReleasePortTimeoutException( busyPorts.Count ) );
            }
        }


        /// <summary>
        /// Вычисляет IP адрес из интернета, на котором находится этот компьютер
        /// </summary>
        /// <returns>IP - адрес</returns>
        public static string GetMyIP()
        {
            string result = "";
            HttpWebRequest request = null;
            try
            {
                // Создаем запрос
                request = (HttpWebRequest)WebRequest.Create( "http://www.trackip.net/ip" );
                request.ProtocolVersion = HttpVersion.Version11;
                request.Method = "GET";
                request.Proxy = new WebProxy();
                // Отправляем запрос и ждем ответ
                using ( HttpWebResponse response = (HttpWebResponse)request.GetResponse() )
                {                    
                    // Проверяем статус выполнения запроса
                    if ( response.StatusCode == HttpStatusCode.OK )
                    {
                        using ( Stream stream = response.GetResponseStream() )
                        {
                            using ( StreamReader sr = new StreamReader( stream, Encoding.ASCII ) )
                            {
                                result = sr.ReadToEnd();
                            }
                        }
                    }
                    else
                    {                        
                        string responseBody = "";
                        using ( Stream stream = response.GetResponseStream() )
                        {
                            using ( StreamReader sr = new StreamReader( stream, Encoding.ASCII ) )
                            {
                                responseBody = sr.ReadToEnd();
                            }
                        }
                        throw new InvalidStatusCodeRequestMyIPException( response.StatusCode, responseBody );
                    }
                }
                return result;
            }
            catch ( Exception ex )
            {
                if ( request != null )
                {
                    request.Abort();
                }
                throw new GetMyIPException( ex );
            }
        }
        #endregion Methods
    }
}
