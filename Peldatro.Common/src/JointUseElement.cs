using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Peldatro
{
    /// <summary>
    /// Элемент, который может совместно использоваться несколькими другими элементами.
    /// </summary>
    public class JointUseElementEmpty : IJointUseElement
    {
        #region Свойства

        /// <summary>
        /// ССылка на объект синхронизации.
        /// </summary>
        public object SyncRoot { get; protected set; }

        /// <summary>
        /// Параметры совместно используемого элемента.
        /// </summary>
        public object Parameters { get; set; }

        /// <summary>
        /// Количество зарегистрированных элементов.
        /// </summary>
        public int CountElements { get { return 0; } }

        #endregion

        #region Инициализация

        /// <summary>
        /// Конструктор с параметрами по умолчанию.
        /// </summary>
        public JointUseElementEmpty()
        {
            // Only SyncRoot is real here; this variant accepts subscriptions and messages but
            // discards them, reports zero elements and refuses every registration.
            SyncRoot = new object();
        }

        #endregion

        /// <summary>
        /// Событие, уведомляющее о получении нового сообщения.
        /// </summary>
        public event EventHandler<MessageEventArgs> ReceiveMessages
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Событие, уведомляющее об изменении состояния регистрации элемента.
        /// </summary>
        public event EventHandler<SourceEventArgs> RegStateElementChanged
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Регистрирует элемент в спсике элементов.
        /// </summary>
        /// <param name="source">Ссылка на элемент.</param>
        /// <returns>Возвращает true, если элемент успешно зарегистрирован, и false - в противном случае.</returns>
        public bool RegElement(object source)
        {
            return false;
        }

        /// <summary>
        /// Удаляет регистрацию элемента в списке.
        /// </summary>
        /// <param name="source">Ссылка на элемент.</param>
        /// <returns>Возвращает true, если регистрация элемента успешно удалена, и false - в противном случае.</returns>
        public bool UnregElement(object source)
        {
            return false;
        }

        /// <summary>
        /// Посылает сообщения, которое получат все элементы кроме источника сообщения.
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameters">Отправляемые параметры.</param>
        public void SendMessage(object source, params object[] parameters)
        {

        }

        /// <summary>
        /// Посылает одно сообщение, которое получат все элементы кроме источника сообщения.
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameter">Отправляемый параметр.</param>
        public void SendMessage(object source, object parameter)
        {
        }


        /// <summary>
        /// Один асинхронный вызов метода SendMessage, с пользовательским параметром
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameters">Отправляемые параметры.</param>
        public void SendMessageAsync(object source, params object[] parameters)
        {

        }

        /// <summary>
        /// Один асинхронный вызов метода SendMessage, с пользовательским параметром
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameter">Отправляемый параметр.</param>
        public void SendMessageAsync(object source, object parameter)
        {
        }
    }

    /// <summary>
    /// Элемент, который может совместно использоваться несколькими другими элементами.
    /// </summary>
    public class JointUseElement : IJointUseElement
    {
        #region Поля

        private List<object> elementList;

        private EventHandler<MessageEventArgs> receiveMessages;
        private EventHandler<SourceEventArgs> regStateDeviceChanged;

        #endregion

        #region Свойства

        /// <summary>
        /// ССылка на объект синхронизации.
        /// </summary>
        public object SyncRoot { get; protected set; }

        /// <summary>
        /// Параметры совместно используемого элемента.
        /// </summary>
        public object Parameters { get; set; }

        /// <summary>
        /// Количество зарегистрированных элементов.
        /// </summary>
        public int CountElements { get { return elementList.Count; } }

        #endregion

        #region Инициализация

        /// <summary>
        /// Конструктор с параметрами по умолчанию.
        /// </summary>
        public JointUseElement()
        {
            // The list is read and changed without a lock; callers that register or unregister
            // from several threads are expected to lock on SyncRoot.
            elementList = new List<object>();
            SyncRoot = new object();
        }

        #endregion

        /// <summary>
        /// Событие, уведомляющее о получении нового сообщения.
        /// </summary>
        public event EventHandler<MessageEventArgs> ReceiveMessages
        {
            // Synchronized locks on this instance, so concurrent add and remove calls cannot lose
            // a handler while the multicast delegate is rebuilt.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Removing before adding keeps each handler subscribed at most once: subscribing
                // the same delegate twice still leaves a single entry, so it is invoked once per
                // message.
                receiveMessages -= value;
                receiveMessages += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                receiveMessages -= value;
            }
        }

        private void OnReceiveMessages(MessageEventArgs e)
        {
            // Copying the field first means a concurrent unsubscribe cannot null it between the
            // check and the call.
            EventHandler<MessageEventArgs> eventHandler = receiveMessages;
            if (null != eventHandler)
            {
                // Each subscriber is called separately so an exception in one is published and the
                // rest still receive the message; delivery is synchronous on the caller's thread.
                eventHandler.GetInvocationList().ForAll(
                subscriber =>
                {
                    try
                    {
                        ((EventHandler<MessageEventArgs>)subscriber)(this, e);
                    }
                    catch (Exception exception)
                    {
                        ExceptionManager.Publish(new Exception("ReceiveMessages", exception));
                    }
                });
            }
        }

        /// <summary>
        /// Событие, уведомляющее об изменении состояния регистрации элемента.
        /// </summary>
        public event EventHandler<SourceEventArgs> RegStateElementChanged
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                // Same de-duplication as ReceiveMessages: a handler added twice stays registered
                // once.
                regStateDeviceChanged -= value;
                regStateDeviceChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                regStateDeviceChanged -= value;
            }
        }

        private void OnRegStateChanged(SourceEventArgs e)
        {
            EventHandler<SourceEventArgs> eventHandler = regStateDeviceChanged;
            if (null != eventHandler)
            {
                eventHandler.GetInvocationList().ForAll(
                subscriber =>
                {
                    // Unlike messages, registration notices are delivered on thread-pool threads
                    // through BeginInvoke, so they may arrive after RegElement returns and in any
                    // order relative to each other.
                    try
                    {
                        ((EventHandler<SourceEventArgs>)subscriber).BeginInvoke(this, e,
                            ar =>
                            {
                                try
                                {
                                    ((EventHandler<SourceEventArgs>)subscriber).EndInvoke(ar);
                                }
                                catch (Exception endException)
                                {
                                    ExceptionManager.Publish(new Exception("RegStateDeviceChanged", endException));
                                }
                            }, null);
                    }
                    catch (Exception exception)
                    {
                        ExceptionManager.Publish(new Exception("RegStateDeviceChanged", exception));
                    }
                });
            }
        }

        /// <summary>
        /// Регистрирует элемент в спсике элементов.
        /// </summary>
        /// <param name="source">Ссылка на элемент.</param>
        /// <returns>Возвращает true, если элемент успешно зарегистрирован, и false - в противном случае.</returns>
        public bool RegElement(object source)
        {
            // Membership is by reference, so two equal but distinct objects can both be
            // registered, and registering the same object again returns false and raises no event.
            if (!elementList.Exists(x => ReferenceEquals(x, source)))
            {
                elementList.Add(source);
                OnRegStateChanged(new SourceEventArgs(source, RegistrationState.Registration));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Удаляет регистрацию элемента в списке.
        /// </summary>
        /// <param name="source">Ссылка на элемент.</param>
        /// <returns>Возвращает true, если регистрация элемента успешно удалена, и false - в противном случае.</returns>
        public bool UnregElement(object source)
        {
            // FindIndex with ReferenceEquals removes only the exact instance that was registered;
            // unregistering an unknown object returns false and raises no event.
            int index = elementList.FindIndex(x => ReferenceEquals(x, source));
            if (index != -1)
            {
                elementList.RemoveAt(index);
                OnRegStateChanged(new SourceEventArgs(source, RegistrationState.Unregistration));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Посылает сообщения, которое получат все элементы кроме источника сообщения.
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameters">Отправляемые параметры.</param>
        public void SendMessage(object source, params object[] parameters)
        {
            // Every ReceiveMessages subscriber is invoked, including the source; receivers must
            // compare MessageEventArgs.Source themselves to skip their own messages.
            OnReceiveMessages(new MessageEventArgs(source, parameters));
        }

        /// <summary>
        /// Посылает одно сообщение, которое получат все элементы кроме источника сообщения.
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameter">Отправляемый параметр.</param>
        public void SendMessage(object source, object parameter)
        {
            // The single object becomes a one-element Parameters array, unless it is itself an
            // object[], which the params parameter takes as the array.
            OnReceiveMessages(new MessageEventArgs(source, parameter));
        }

        /// <summary>
        /// Один асинхронный вызов метода SendMessage, с пользовательским параметром
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameters">Отправляемые параметры.</param>
        public void SendMessageAsync(object source, params object[] parameters)
        {
            // Returns immediately; the message is sent later on a thread-pool thread, so ordering
            // between separate async sends is not guaranteed.
            ThreadPool.QueueUserWorkItem(
                   x =>
                   {
                       try
                       {
                           SendMessage(source, parameters);
                       }
                       catch (Exception exception)
                       {
                           // Exceptions here cannot reach the caller, so they are published
                           // instead of crashing the pool thread.
                           ExceptionManager.Publish(new Exception("SendMessageAsync1", exception));
                       }
                   });
        }

        /// <summary>
        /// Один асинхронный вызов метода SendMessage, с пользовательским параметром
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameter">Отправляемый параметр.</param>
        public void SendMessageAsync(object source, object parameter)
        {
            ThreadPool.QueueUserWorkItem(
                   x =>
                   {
                       try
                       {
                           SendMessage(source, parameter);
                       }
                       catch (Exception exception)
                       {
                           ExceptionManager.Publish(new Exception("SendMessageAsync2", exception));
                       }
                   });
        }

    }

    /// <summary>
    /// Аргументы события, изменения состояния источника.
    /// </summary>
    public class SourceEventArgs : EventArgs
    {
        /// <summary>
        ///  Возвращает источник.
        /// </summary>
        public object Source { get; private set; }

        /// <summary>
        ///  Возвращает состояние регистрации источника.
        /// </summary>
        public RegistrationState State { get; private set; }

        /// <summary>
        ///  Конструктор с параметрами
        /// </summary>
        /// <param name="source">Источник.</param>
        /// <param name="state">Состояние регистрации источника.</param>
        public SourceEventArgs(object source, RegistrationState state)
        {
            Source = source;
            State = state;
        }
    }

    /// <summary>
    /// Аргументы события, получения сообщения.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        /// <summary>
        ///  Возвращает источник.
        /// </summary>
        public object Source { get; private set; }

        /// <summary>
        ///  Возвращает параметры сообщения.
        /// </summary>
        public object[] Parameters { get; private set; }

        /// <summary>
        ///  Конструктор с параметрами
        /// </summary>
        /// <param name="source">Источник.</param>
        /// <param name="parameters">Параметры сообщения.</param>
        public MessageEventArgs(object source, params object[] parameters)
        {
            Source = source;
            Parameters = parameters;
        }
    }
}
