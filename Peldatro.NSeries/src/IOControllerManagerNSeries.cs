using log4net;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using VideoSource;

using Peldatro.Camera;
using Peldatro.Camera.Components;
using Peldatro.Log4net.Extensions;
using Peldatro.NSeries.CgiRequests;

namespace Peldatro.NSeries
{
    #region класс, реализующий компонент работы со входами/выходами устройства Observer
    /// <summary>
    /// класс, реализующий компонент работы со входами/выходами устройства Observer
    /// </summary>
    public class IOControllerManagerNSeries : IOControllerManagerBase
    {
        /// <summary>
        /// Экземпляр объекта типа <see cref="Camera"/>, к которому привязан объект типа <see cref="IOControllerManagerNSeries"/>.
        /// </summary>
        private Camera nCamera;

        /// <summary>
        /// Количество ножек вывода тревожного выхода. Устанавливается при вызове метода <see cref="GetIOControllerSettings(CancellationToken)"/>
        /// и <see cref="GetIOControllerSettingsAsync(CancellationToken)"/>.
        /// </summary>
        int numberOfOutputs = -1;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="IOControllerManagerNSeries"/>.
        /// </summary>
        /// <param name="camera">Камера.</param>
        public IOControllerManagerNSeries(Camera camera)
            : base(camera)
        {
            nCamera = camera;
        }

        /// <inheritdoc/>
        public async override Task<IEnumerable<IOControllerSettings>> GetIOControllerSettingsAsync(CancellationToken token = default(CancellationToken))
        {
            OutputParamRequest burner = new OutputParamRequest(nCamera);
            IOControllerSettings iocs = await burner.GetIOControllerSettingsAsync(token).ConfigureAwait(false);
            numberOfOutputs = iocs.Outputs.Count();
            return new[] {iocs}; 
        }

        /// <inheritdoc/>
        public override IEnumerable<IOControllerSettings> GetIOControllerSettings(CancellationToken token = default(CancellationToken))
        {
            OutputParamRequest burner = new OutputParamRequest(nCamera);
            IOControllerSettings iocs = burner.GetIOControllerSettings(token);
            numberOfOutputs = iocs.Outputs.Count();
            return new[] { iocs };
        }


        #region методы изменения состояния IO контроллера устройства
        /// <summary>
        /// Не выполняет никаких действий; возвращает завершенную задачу.
        /// </summary>
        /// <param name="controllerSettings">Настройки IO контроллера</param>
        /// <param name="token">Токен операции.</param>
        public override Task SetIOControllerSettingsAsync(IOControllerSettings controllerSettings, CancellationToken token = default(CancellationToken))
        {
            return Task.FromResult(String.Empty);
        }

        /// <summary>
        /// Не выполняет никаких действий.
        /// </summary>
        /// <param name="controllerSettings">Настройки IO контроллера</param>
        /// <param name="token">Токен операции.</param>
        public override void SetIOControllerSettings(IOControllerSettings controllerSettings, CancellationToken token = default(CancellationToken))
        {
        }
        
        /// <summary>
        /// Изменяет состояние триггера (реле) у всех (так как у NSeries они всегда работают синхронно) тревожных выходов устройства асинхронно.
        /// </summary>
        /// <param name="status">Состояние триггера.</param>
        /// <param name="outputIndex">Индекс изменяемой ножки вывода тревожного выхода (0 для всех типов камер).</param>
        /// <param name="controllerIndex">Индекс тревожного выхода в массиве тревожных выходов (0 для всех типов камер).</param>
        /// <param name="token">Токен операции.</param>
        /// <exception cref="PermissionRestrictionException">Невозможно выполнить операцию из-за недостаточных прав пользователя</exception>
        /// <exception cref="OperationCanceledException">Текущая операция была отменена.</exception>
        protected async override Task ChangeTriggerStateAsync(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default(CancellationToken))
        {
            UserSecurityLevelType usl = camera.SecurityLevel;
            if (usl == UserSecurityLevelType.Unknown)
                usl = camera.GetUserSecurityLevel();

            if (usl != UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(camera.conString, usl);

            if (numberOfOutputs == -1)
                await GetIOControllerSettingsAsync(token).ConfigureAwait(false);

            if (numberOfOutputs < 1)
                return;

            OutputParamRequest burner = new OutputParamRequest(nCamera);
            await burner.SetOutputPinStateAsync(status).ConfigureAwait(false);
        }

        /// <summary>
        /// Изменяет состояние триггера (реле) у всех (так как у NSeries они всегда работают синхронно) тревожных выходов устройства синхронно.
        /// </summary>
        /// <param name="status">Состояние триггера.</param>
        /// <param name="outputIndex">Индекс изменяемой ножки вывода тревожного выхода (0 для всех типов камер).</param>
        /// <param name="controllerIndex">Индекс тревожного выхода в массиве тревожных выходов (0 для всех типов камер).</param>
        /// <param name="token">Токен операции.</param>
        /// <exception cref="PermissionRestrictionException">Невозможно выполнить операцию из-за недостаточных прав пользователя</exception>
        /// <exception cref="OperationCanceledException">Текущая операция была отменена.</exception>
        protected override void ChangeTriggerState(bool status = true, int outputIndex = 0, int controllerIndex = 0, CancellationToken token = default(CancellationToken))
        {
            UserSecurityLevelType usl = camera.SecurityLevel;
            if (usl == UserSecurityLevelType.Unknown)
                usl = camera.GetUserSecurityLevel();

            if (usl != UserSecurityLevelType.Administrator)
                throw new PermissionRestrictionException(camera.conString, usl);

            if (numberOfOutputs == -1)
                GetIOControllerSettings(token);

            if (numberOfOutputs < 1)
                return;

            OutputParamRequest burner = new OutputParamRequest(nCamera);
            burner.SetOutputPinState(status);
        }
        #endregion
    }
    #endregion

}
