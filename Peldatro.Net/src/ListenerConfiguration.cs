using System;
using System.Collections.Generic;
using System.Net;
using Peldatro.Net.PortListening;

namespace Peldatro.Net {

    /// <summary>
    /// Конфигурация
    /// приёмника-прослушивателя порта
    /// </summary>
    public class ListenerConfiguration : IListenerConfiguration {

        #region Номер порта входящих сообщений


        /// <summary>
        /// Номер порта входящих сообщений
        /// </summary>
        public int ListeningPort { get; protected set; }

        #endregion


        /// <summary>
        /// IP-адреса интерфейсов, с которых ожидается получение запросов
        /// </summary>
        public IEnumerable<IPAddress> ListeningIPAddresses { get { return listeningIPAdresses; } }

        /// <summary>
        /// IP-адреса интерфейсов, с которых ожидается получение запросов
        /// </summary>
        protected List<IPAddress> listeningIPAdresses;

        /// <summary>
        /// Мнемоническое название прослушивателя
        /// </summary>
        public string ListenerName { get; protected set; }

        /// <summary>
        /// Размер локального буфера приёма данных
        /// </summary>
        public int ReceiveBufferSize { get; protected set; }


        public ListenerConfiguration() { }

        public ListenerConfiguration(int listeningPort, List<IPAddress> listeningIPAddresses = null, string listenerName = "", int receiveBufferSize = 0) {
            ListeningPort = listeningPort;

            if (0 < (listeningIPAddresses?.Count ?? 0)) {
                this.listeningIPAdresses = new List<IPAddress>(listeningIPAddresses);
            }

            ListenerName = listenerName;
            ReceiveBufferSize = receiveBufferSize;
        }


        /// <summary>
        /// Добавить новый запрашивающий IP-адрес интерфейса
        /// </summary>
        /// <param name="listeningIPAddress">Запрашивающий IP-адрес интерфейса</param>
        protected void AddListeningIPAddress(IPAddress listeningIPAddress) {
            if (listeningIPAdresses == null) {
                listeningIPAdresses = new List<IPAddress>();
            }

            if (!listeningIPAdresses.Contains(listeningIPAddress)) {
                listeningIPAdresses.Add(listeningIPAddress);
            }
        }


    }
}
