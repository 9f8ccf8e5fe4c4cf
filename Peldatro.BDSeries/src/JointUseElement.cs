using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;
using Peldatro.Camera;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Peldatro.BDSeries
{
    /// <summary>
    /// Interaction logic for devices that share alarms.
    /// </summary>
    public class JointUseElement
    {
        bool jointOperationRunning = false;
        BDJointParameters parameters = null;

        /// <summary>
        /// Thread synhronization object (lock)
        /// </summary>
        public object SyncRoot { get; protected set; }

        /// <summary>
        /// Parameters of video streams associated with devices using the shared alarm listener.
        /// </summary>
        internal BDJointParameters Parameters
        {
            get
            {
                return parameters;
            }
            set
            {
                if ((value == null && parameters?.CountVideoStream == 0) || (value != null))
                    parameters = value;
            }
        }
        
        /// <summary>
        /// List of devices that use the provider
        /// </summary>
        List<Camera> elementList;

        /// <summary>
        /// Generates a notification about a message (alarm) received of the associated device.
        /// </summary>
        public event EventHandler<MessageEventArgs> ReceiveMessages
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                receiveMessages -= value;
                receiveMessages += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                receiveMessages -= value;
            }
        }
        EventHandler<MessageEventArgs> receiveMessages;

        void OnRegStateChanged(SourceEventArgs e)
        {
            EventHandler<SourceEventArgs> handlers = regStateDeviceChanged;
            if (handlers != null)
                foreach (EventHandler<SourceEventArgs> subscriber in handlers.GetInvocationList())
                {
                    try
                    {
                        subscriber.BeginInvoke(this, e, ar =>
                        {
                            try { subscriber.EndInvoke(ar); }
                            catch (Exception ex) { ExceptionManager.Publish(new Exception("RegStateDeviceChanged", ex)); }
                        }, null);
                    }
                    catch (Exception exception)
                    {
                        ExceptionManager.Publish(new Exception("RegStateDeviceChanged", exception));
                    }
                }
        }

        /// <summary>
        /// Generated when the registration status of the alarm listener registered by other (not this) device has been changed.
        /// </summary>
        public event EventHandler<SourceEventArgs> RegStateElementChanged
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                regStateDeviceChanged -= value;
                regStateDeviceChanged += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                regStateDeviceChanged -= value;
            }
        }
        EventHandler<SourceEventArgs> regStateDeviceChanged;


        /// <summary>
        /// Reconnect to the devices video stream using the alarm listener.
        /// </summary>
        public bool ReconnectVideoStream(Camera cam)
        {
            if (!jointOperationRunning)
            {
                jointOperationRunning = true;
                Task.Run(() =>
                {
                    Parallel.ForEach(elementList, (device) =>
                    {
                        if (device != cam && device.status != ConStatus.Disconnected)
                            device.ReconnectVideoStream(new TimeSpan(0, 0, 30));
                    });
                    jointOperationRunning = false;
                });

                return true;
            }

            return false;
        }

        /// <summary>
        /// Add a device to use this alarm listener. Error tolerant.
        /// </summary>
        /// <param name="source">A device that requires alarm listener receiving alarms.</param>
        public bool RegElement(Camera source)
        {
            if (!elementList.Exists(x => ReferenceEquals(x, source)))
            {
                elementList.Add(source);

                OnRegStateChanged(new SourceEventArgs(source, RegistrationState.Registration));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Remove a device from use this alarm listener. Error tolerant.
        /// </summary>
        /// <param name="source">Device.</param>
        public bool UnregElement(Object source)
        {
            int index = elementList.FindIndex(x => x == source);

            if (index != -1)
            {
                elementList.RemoveAt(index);

                OnRegStateChanged(new SourceEventArgs(source, RegistrationState.Unregistration));

                return true;
            }

            return false;
        }

        /// <summary>
        /// Pass the message (alarm) whose recipient is the device.
        /// </summary>
        /// <param name="source">Recipient.</param>
        /// <param name="parameter">Message.</param>
        public void SendMessage(Object source, Object parameter)
        {
            EventHandler<MessageEventArgs> handlers = receiveMessages;
            if (handlers != null)
            {
                MessageEventArgs e = new MessageEventArgs(source, parameter);

                Task.Run(() =>
                {
                    foreach (EventHandler<MessageEventArgs> subscriber in handlers.GetInvocationList())
                    {
                        try
                        {
                            subscriber(this, e);
                        }
                        catch (Exception exception)
                        {
                            ExceptionManager.Publish(new Exception("ReceiveMessages", exception));
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Number of registered elements
        /// </summary>
        public int CountElements { get { return elementList.Count; } }

        /// <summary>
        /// Interaction logic for devices that share alarms.
        /// </summary>
        public JointUseElement()
        {
            this.elementList = new List<Camera>();
            this.SyncRoot = new Object();
        }
    }

    /// <summary>
    /// Provides event data about the provider registration state.
    /// </summary>
    public class SourceEventArgs : EventArgs
    {
        /// <summary>
        /// A device of changed state.
        /// </summary>
        public Object Source
        {
            get;
            private set;
        }

        /// <summary>
        /// Registration status of the device.
        /// </summary>
        public RegistrationState State
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializing the class instance Class SourceEventArgs
        /// </summary>
        /// <param name="source">A device of changed state.</param>
        /// <param name="state">Registration status of the device.</param>
        public SourceEventArgs(Object source, RegistrationState state)
        {
            Source = source;
            State = state;
        }
    }

    /// <summary>
    /// Provides event data about the message (alarm) that passed to the device from the listener.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        /// Device, which the message (alarm) was sent for.
        /// </summary>
        public Object Source
        {
            get;
            private set;
        }

        /// <summary>
        /// Array of message parameters.
        /// </summary>
        public object[] Parameters
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializing the class instance Class MessageEventArgs
        /// </summary>
        /// <param name="source">Device, which the message (alarm) was sent for.</param>
        /// <param name="parameters">Array of message parameters.</param>
        public MessageEventArgs(Object source, params object[] parameters)
        {
            Source = source;
            Parameters = parameters;
        }
    }
}
