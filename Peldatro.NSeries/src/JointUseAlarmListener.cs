/*
 * Shares one motion alarm listener and one sensor alarm listener among several users by counting
 * connections for each. The constructor subscribes to each listener's CausedCommand and starts its
 * count at one, and each Get call adds a connection and returns the shared instance. A Stop
 * command lowers the matching count and is cancelled while connections remain. Dispose detaches
 * and disposes both listeners, after which the Get methods return null.
 */
using System;
using System.ComponentModel;

using Peldatro.MotionDetection;

namespace Peldatro.NSeries
{
    public class JointUseAlarmListener<M, S> : IDisposable
        where M : AlarmListener
        where S : AlarmListener
    {
        #region Свойства

        /// <summary>
        /// Признак того, что <see cref="JointUseAlarmListener{M, S}"/> уничтожается.
        /// </summary>
        public virtual bool IsDisposing
        {
            get { return isDisposing; }
        }

        #endregion


        #region Внутренние данные

        /// <summary>
        /// Set only at the end of Dispose; it guards both Get methods and repeated Dispose calls.
        /// </summary>
        private bool isDisposing;
        /// <summary>
        /// Starts at one for the constructor, grows with each GetMotionAlarmListener call and
        /// shrinks with each Stop.
        /// </summary>
        private int numberMotionOfConnections;
        private int numberSensorOfConnections;
        private M motionAlarmListener;
        private S sensorAlarmListener;

        #endregion


        #region Обработчики событий

        private void motionAlarmListener_CausedCommand(object sender,
            CommandStatus status, CancelEventArgs e)
        {
            // Example: one Get raises the count from one to two, so the first Stop lowers it to
            // one and is cancelled, and the second Stop lowers it to zero and passes. Other
            // statuses keep the count but are cancelled by the same test.
            if (status == CommandStatus.Stop) --numberMotionOfConnections;
            e.Cancel = (numberMotionOfConnections > 0);
        }

        private void sensorAlarmListener_CausedCommand(object sender,
            CommandStatus status, CancelEventArgs e)
        {
            if (status == CommandStatus.Stop) --numberSensorOfConnections;
            e.Cancel = (numberSensorOfConnections > 0);
        }

        #endregion


        #region Методы

        /// <summary>
        /// Получает общий экземпляр слушателя тревог движения и увеличивает число его подключений.
        /// </summary>
        /// <returns>Экземпляр <typeparamref name="M"/>.</returns>
        public M GetMotionAlarmListener()
        {
            // After Dispose the field is null, so no connection is counted.
            if (isDisposing) return null;
            ++numberMotionOfConnections;
            return motionAlarmListener;
        }

        /// <summary>
        /// Получает общий экземпляр слушателя тревог датчиков и увеличивает число его подключений.
        /// </summary>
        /// <returns>Экземпляр <typeparamref name="S"/>.</returns>
        public S GetSensorAlarmListener()
        {
            if (isDisposing) return null;
            ++numberSensorOfConnections;
            return sensorAlarmListener;
        }

        /// <summary>
        /// Освобождает все ресурсы, используемые текущим <see cref="JointUseAlarmListener{M, S}"/>.
        /// </summary>
        public void Dispose()
        {
            // Both listener fields are null after the first call, so this return keeps a second
            // call from dereferencing them.
            if (isDisposing) return;

            numberMotionOfConnections = 0;
            // Detaching before Dispose means a command raised during disposal is neither counted
            // nor cancelled here.
            motionAlarmListener.CausedCommand -= new CommandListenerCausedHandler(
                motionAlarmListener_CausedCommand);
            motionAlarmListener.Dispose();
            motionAlarmListener = null;

            numberSensorOfConnections = 0;
            sensorAlarmListener.CausedCommand -= new CommandListenerCausedHandler(
                sensorAlarmListener_CausedCommand);
            sensorAlarmListener.Dispose();
            sensorAlarmListener = null;

            isDisposing = true;
        }

        #endregion


        #region Конструкторы и Деструктор

        /// <summary>
        /// Both arguments must be non-null, because each is subscribed at once.
        /// </summary>
        public JointUseAlarmListener(M motionAlarmListener, S sensorAlarmListener)
        {
            this.motionAlarmListener = motionAlarmListener;
            this.motionAlarmListener.CausedCommand += new CommandListenerCausedHandler(
                motionAlarmListener_CausedCommand);
            numberMotionOfConnections = 1;

            this.sensorAlarmListener = sensorAlarmListener;
            this.sensorAlarmListener.CausedCommand += new CommandListenerCausedHandler(
                sensorAlarmListener_CausedCommand);
            numberSensorOfConnections = 1;
        }

        #endregion
    }
}
