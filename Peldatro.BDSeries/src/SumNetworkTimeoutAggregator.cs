/*
 * Wraps another timeout aggregator and adds a fixed number of milliseconds to every timeout it
 * reports, while passing the ping flag through unchanged. Setters write the given value straight
 * to the wrapped object, so a value read back includes the addition. For example, with the default
 * request summand of 5000, setting LocalRequestTimeout to 3000 and then reading it gives 8000.
 * Clones share the wrapped object, and equality compares the summed values rather than their
 * parts.
 */
using System;
using VideoSource;

namespace Peldatro.BDSeries
{
    /// <summary>Суммирует тайм-ауты подключения.</summary>
    [Serializable]
    public class SumNetworkTimeoutAggregator : INetworkTimeoutAggregator, IRequestTimeout, ICloneable, IHostAccessibleTimeout, IPingTimeout
    {
        /// <summary>Слагаемое тайм-аута ICMP-запроса.</summary>
        public int SummandICMPTimeout { get; set; }

        /// <summary>Слагаемое тайм-аута проверки доступности хоста.</summary>
        public int SummandHostAccessibleTimeout { get; set; }

        /// <summary>Слагаемое тайм-аута запроса.</summary>
        public int SummandRequestTimeout { get; set; }

        /// <summary>
        /// This is assigned only through SetNetworkTimeouts, which rejects null, so it is non-null
        /// after construction. Every getter and setter delegates to it.
        /// </summary>
        private INetworkTimeoutAggregator NetworkTimeouts;
        
        #region IPingTimeout

        /// <summary>Возвращает или задает признак разрешения посылать ICMP-запросы.</summary>
        public bool PingEnabled
        {
            get
            {
                return this.NetworkTimeouts.PingEnabled;
            }
            set
            {
                this.NetworkTimeouts.PingEnabled = value;
            }
        }

        /// <summary>Возвращает тайм-аут ICMP-запроса в миллисекундах.</summary>
        public int PingTimeout
        {
            get
            {
                // The ping summand defaults to 0, so by default this reads the same as the wrapped
                // value.
                return this.NetworkTimeouts.PingTimeout + SummandICMPTimeout;
            }
            set
            {
                this.NetworkTimeouts.PingTimeout = value;
            }
        }

        #endregion IPingTimeout

        #region IHostAccessibleTimeout

        /// <summary>Возвращает тайм-аут проверки доступности локального хоста в миллисекундах.</summary>
        public int LocalHostAccessibleTimeout
        {
            get
            {
                // The local and global host-accessible timeouts both add the same summand.
                return this.NetworkTimeouts.LocalHostAccessibleTimeout + SummandHostAccessibleTimeout;
            }
            set
            {
                this.NetworkTimeouts.LocalHostAccessibleTimeout = value;
            }
        }

        /// <summary>Возвращает или задает тайм-аут проверки доступности удаленного хоста (хоста вне локальной сети) в миллисекундах.</summary>
        public int GlobalHostAccessibleTimeout
        {
            get
            {
                return this.NetworkTimeouts.GlobalHostAccessibleTimeout + SummandHostAccessibleTimeout;
            }
            set
            {
                this.NetworkTimeouts.GlobalHostAccessibleTimeout = value;
            }
        }

        #endregion IHostAccessibleTimeout

        #region IRequestTimeout

        /// <summary>Возвращает или задает тайм-аут (в миллисекундах) выполнения запросов к WEB-серверу локальных устройств.</summary>
        public int LocalRequestTimeout
        {
            get
            {
                return this.NetworkTimeouts.LocalRequestTimeout + SummandRequestTimeout;
            }

            set
            {
                this.NetworkTimeouts.LocalRequestTimeout = value;
            }
        }

        /// <summary>Возвращает или задает тайм-аут (в миллисекундах) выполнения запросов к WEB-серверу вне локальной сети.</summary>
        public int GlobalRequestTimeout
        {
            get
            {
                // This shares SummandRequestTimeout with LocalRequestTimeout. For example, an
                // inner value of 10000 with the default summand reads as 15000.
                return this.NetworkTimeouts.GlobalRequestTimeout + SummandRequestTimeout;
            }

            set
            {
                this.NetworkTimeouts.GlobalRequestTimeout = value;
            }
        }

        /// <summary>Возвращает тайм-аут проверки доступности хоста по IP адресу.</summary>
        /// <param name="ipAddress">IP адрес хоста.</param>
        public int GetHostAccessibleTimeoutByIP(string ipAddress)
        {
            // The per-IP lookup is delegated to the wrapped object, and only the summand is added
            // here.
            return this.NetworkTimeouts.GetHostAccessibleTimeoutByIP(ipAddress) + SummandHostAccessibleTimeout;
        }

        /// <summary>Возвращает тайм-аут запроса к WEB-серверу по IP адресу.</summary>
        /// <param name="ipAddress">IP адрес хоста.</param>
        public int GetRequestTimeoutByIP(string ipAddress)
        {
            return this.NetworkTimeouts.GetRequestTimeoutByIP(ipAddress) + SummandRequestTimeout;
        }

        #endregion IRequestTimeout

        /// <summary>Задает настройки тайм-аутов.</summary>
        /// <param name="value">Интерфейс <see cref="INetworkTimeoutAggregator"/>.</param>
        /// <exception cref="ArgumentNullException">value не задано.</exception>
        public void SetNetworkTimeouts(INetworkTimeoutAggregator value)
        {
            // The constructor also calls this method, so passing null there throws as well.
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }

            // This replaces the wrapped object but keeps the summands, so every reported timeout
            // at once reflects the new inner values plus the same additions.
            this.NetworkTimeouts = value;
        }

        public SumNetworkTimeoutAggregator(INetworkTimeoutAggregator networkTimeouts)
        {
            SetNetworkTimeouts(networkTimeouts);

            // By default no extra time is added for ping and host checks, and 5000 ms is added for
            // web requests.
            SummandICMPTimeout = 0;
            SummandHostAccessibleTimeout = 0;
            SummandRequestTimeout = 5000;
        }

        public object Clone()
        {
            // The clone wraps the same NetworkTimeouts instance, so a setter called on either the
            // clone or the original changes what both report. Only the summands are independent.
            return new SumNetworkTimeoutAggregator(this.NetworkTimeouts)
            {
                SummandICMPTimeout = this.SummandICMPTimeout,
                SummandHostAccessibleTimeout = this.SummandHostAccessibleTimeout,
                SummandRequestTimeout = this.SummandRequestTimeout
            };
        }

        public static bool operator ==(SumNetworkTimeoutAggregator x, SumNetworkTimeoutAggregator y)
        {
            // Two null references are equal and a null is never equal to a non-null; in all other
            // cases Equals decides.
            if (object.ReferenceEquals(x, null))
            {
                return object.ReferenceEquals(y, null);
            }

            return x.Equals(y);
        }

        public static bool operator !=(SumNetworkTimeoutAggregator x, SumNetworkTimeoutAggregator y)
        {
            return !(x == y);
        }

        public override bool Equals(object obj)
        {
            var other = obj as SumNetworkTimeoutAggregator;
            // Only effective values are compared, so instances with different inner values and
            // summands are equal when the sums match. For example, inner 1000 plus 5000 equals
            // inner 3000 plus 3000. The per-IP results and the summands themselves are not
            // compared.
            return !object.ReferenceEquals(other, null)
                && other.PingEnabled == PingEnabled && other.PingTimeout == PingTimeout
                && other.LocalHostAccessibleTimeout == LocalHostAccessibleTimeout
                && other.GlobalHostAccessibleTimeout == GlobalHostAccessibleTimeout
                && other.LocalRequestTimeout == LocalRequestTimeout
                && other.GlobalRequestTimeout == GlobalRequestTimeout;
        }

        public override int GetHashCode()
        {
            // This XORs the same six values that Equals compares, so equal instances get equal
            // hashes. The hash changes whenever the wrapped object's values or a summand change.
            return (PingEnabled.GetHashCode() ^ PingTimeout.GetHashCode()
                ^ LocalHostAccessibleTimeout.GetHashCode() ^ GlobalHostAccessibleTimeout.GetHashCode()
                ^ LocalRequestTimeout.GetHashCode() ^ GlobalRequestTimeout.GetHashCode());
        }
    }
}
