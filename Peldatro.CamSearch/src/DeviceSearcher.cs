using System;
using System.Threading;
using System.Net;
using System.Net.NetworkInformation;
using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.NetworkDeviceInfo;
using Peldatro.Net;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Поисковик устройств. Асинхронно по таймауту вылавливает устройства и выдает их данные с помощью события.
    /// </summary>
    public class DeviceSearcher : IDisposable, IDeviceSearcher
    {
        /// <summary>
        /// Модель устройства, опознавать которое не нужно
        /// </summary>
        public const string UnknownModel = "unknown";

        public delegate void DeviceFoundDelegate(DeviceSearcher searcher, DeviceInfo deviceInfo);
        public delegate void DeviceSearchCompleteDelegate(DeviceSearcher searcher);

        protected DeviceFoundDelegate deviceFoundCallback = null;
        protected DeviceSearchCompleteDelegate deviceSearchCompleteCallback = null;
        protected readonly object syncObject = new object();
        protected readonly object syncSubnetsObject = new object();

        protected IPAddress[] subnets;                                  //подсети, в которых необходимо осуществлять поиск

        protected bool isSubnetFilteringDisabled = false;               //если нам нужно выключить проверку доступности устройства в подсетях

        protected IDeviceAddingPolicy deviceAddingPolicy;               //политика добавления устройства в список

        /// <summary>
        /// Идентификтор сессии поиска. Необходим для отслеживани времени и количества перезапросов устройств.
        /// </summary>
        protected string searchSessionId = "";

        protected CancellationTokenSource disposeTokenSource = null;


        #region Публичное поведение

        /// <summary>
        /// Both callbacks may be null; OnDeviceFound and CompletedDeviceSearch then skip the call.
        /// A null adding policy lets every device that passes the subnet check through.
        /// </summary>
        public DeviceSearcher(
            DeviceFoundDelegate deviceFoundCallback,
            DeviceSearchCompleteDelegate deviceSearchCompleteCallback,
            IPAddress[] subnets = null,
            bool isSubnetFilteringDisabled = false,
            IDeviceAddingPolicy deviceAddingPolicy = null)
        {
            this.deviceFoundCallback = deviceFoundCallback;
            this.deviceSearchCompleteCallback = deviceSearchCompleteCallback;
            this.subnets = subnets;
            this.isSubnetFilteringDisabled = isSubnetFilteringDisabled;
            this.deviceAddingPolicy = deviceAddingPolicy;
            disposeTokenSource = new CancellationTokenSource();
        }

        public virtual void UpdateSubnets(IPAddress[] newSubnets, bool isSubnetFilteringDisabled = false)
        {
            this.isSubnetFilteringDisabled = isSubnetFilteringDisabled;

            lock (syncSubnetsObject)
            {
                // The array is swapped under syncSubnetsObject, so IsValidInterfaceIP never reads
                // subnets while they are being replaced.
                this.subnets = newSubnets;
            }
        }

        public virtual void Search(uint searchTimeOut)
        {
            //обновляем идетификатор сессии
            searchSessionId = Guid.NewGuid().ToString();
        }

        #endregion


        #region Поведение

        /// <summary>
        /// Вызов события выявления устройства
        /// </summary>
        /// <param name="deviceInfo"></param>
        protected void OnDeviceFound(DeviceInfo deviceInfo)
        {
            // The id is stamped before filtering, so devices rejected below still carry the
            // current session id.
            deviceInfo.SearchSessionId = searchSessionId;

            // The filters run only when a found-callback is set. The subnet check comes first, so
            // the adding policy sees only in-subnet devices, or all devices when filtering is
            // disabled.
            if (deviceFoundCallback != null)
            {
                //Если фильтрация доступна и IP адрес не в диапазоне проверяемых подсетей - не вызываем обработчик события
                if (!isSubnetFilteringDisabled && !IsValidInterfaceIP(deviceInfo.IPAddress))
                    return;

                //Если определена политика добавления устройства и добавление содержимого deviceInfo в список не разрешено - не вызываем обработчик события
                if (deviceAddingPolicy != null && !deviceAddingPolicy.CanAdd(deviceInfo))
                    return;

                //вызываем обработчик события 
                try
                {
                    deviceFoundCallback(this, deviceInfo);
                }
                catch (Exception ex)
                {
                    // Handler failures are published, not rethrown, so an exception in the handler
                    // never leaves OnDeviceFound.
                    ExceptionManager.Publish(new DeviceFoundCallbackException(ex));
                }
            }
        }

        /// <summary>
        /// Выявляет входит ли заданный ip адрес в список проверяемых подсетей
        /// </summary>
        /// <param name="ip"></param>
        /// <returns></returns>
        protected bool IsValidInterfaceIP(string ip)
        {
            lock (syncSubnetsObject)
            {
                return NetUtils.IsValidInterfaceIP(ip, subnets);
            }
        }

        /// <summary>
        /// Вызов события завершения процесса выявления устройств
        /// </summary>
        protected virtual void CompletedDeviceSearch()
        {
            // The delegate is read once into a local, so the null check and the call use the same
            // delegate.
            var callback = deviceSearchCompleteCallback;

            if (callback == null)
                return;

            try
            {
                callback(this);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new CompletedDeviceSearchCallbackException(ex));
            }
        }

        #endregion


        #region IDisposable Members

        /// <summary>
        /// Вызывается при закрытии окон, удаляет все ресурсы.
        /// не стал декорировать шаблонным кодом, так как он всегда закрывает с диспозом
        /// </summary>
        public virtual void Dispose()
        {
            // After the first Dispose the source is null, so repeated calls return here.
            if (disposeTokenSource == null)
                return;

            // The token is cancelled outside the lock, followed by a fixed 500 ms pause before the
            // source is disposed.
            disposeTokenSource.Cancel();
            System.Threading.Thread.Sleep(500);

            lock (syncObject)
            {
                // This is re-checked under the lock, so two concurrent Dispose calls dispose the
                // source only once.
                if (disposeTokenSource == null)
                    return;

                try
                {
                    this.disposeTokenSource.Dispose();
                }
                catch (Exception)
                {
                }
                finally
                {
                    // The field is cleared even if Dispose throws, so later calls take the early
                    // return.
                    this.disposeTokenSource = null;
                }
            }
        }

        #endregion
    }
}
