using System;

namespace Peldatro
{
    /// <summary>
    /// Элемент совместно используемый несколькими другими элементами.
    /// </summary>
    public interface IJointUseElement
    {
        /// <summary>
        /// ССылка на объект синхронизации.
        /// </summary>
        object SyncRoot { get; }

        /// <summary>
        /// Параметры совместно используемого элемента.
        /// </summary>
        object Parameters { get; set; }

        /// <summary>
        /// Количество зарегистрированных элементов.
        /// </summary>
        int CountElements { get; }

        /// <summary>
        /// Событие, уведомляющее о получении нового сообщения.
        /// </summary>
        event EventHandler<MessageEventArgs> ReceiveMessages;

        /// <summary>
        /// Событие, уведомляющее об изменении состояния регистрации элемента.
        /// </summary>
        event EventHandler<SourceEventArgs> RegStateElementChanged;

        /// <summary>
        /// Регистрирует элемент в спсике элементов.
        /// </summary>
        /// <param name="source">Ссылка на элемент.</param>
        /// <returns>Возвращает true, если элемент успешно зарегистрирован, и false - в противном случае.</returns>
        bool RegElement(object source);

        /// <summary>
        /// Удаляет регистрацию элемента в списке.
        /// </summary>
        /// <param name="source">Ссылка на элемент.</param>
        /// <returns>Возвращает true, если регистрация элемента успешно удалена, и false - в противном случае.</returns>
        bool UnregElement(object source);

        /// <summary>
        /// Посылает сообщения, которое получат все элементы кроме источника сообщения.
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameters">Отправляемые параметры.</param>
        void SendMessage(object source, params object[] parameters);

        /// <summary>
        /// Посылает одно сообщение, которое получат все элементы кроме источника сообщения.
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameter">Отправляемый параметр.</param>
        void SendMessage(object source, object parameter);

        /// <summary>
        /// Один асинхронный вызов метода SendMessage, с пользовательским параметром
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameters">Отправляемые параметры.</param>
        void SendMessageAsync(object source, params object[] parameters);

        /// <summary>
        /// Один асинхронный вызов метода SendMessage, с пользовательским параметром
        /// </summary>
        /// <param name="source">Ссылка на источник сообщения.</param>
        /// <param name="parameter">Отправляемый параметр.</param>
        void SendMessageAsync(object source, object parameter);
    }

    /// <summary>
    /// Поставщик элемента, совместно используемого несколькими другими элементами.
    /// </summary>
    public interface IJointUseElementProvider
    {
        /// <summary>
        /// Возвращает ссылку на совместно используемый элемент.
        /// </summary>
        /// <returns>Ссылка на совместно используемый элемент.</returns>
        IJointUseElement GetJointUseElement();

        /// <summary>
        /// Задает ссылку на совместно используемый элемент.
        /// </summary>
        /// <param name="value">Ссылка на совместно используемый элемент.</param>
        void SetJointUseElement(IJointUseElement value);
    }

    /// <summary>
    /// Состояние регистрации элемента.
    /// </summary>
    public enum RegistrationState
    {
        /// <summary>
        /// Элемент зарегистрирован.
        /// </summary>
        Registration,

        /// <summary>
        /// Регистрация элемента удалена.
        /// </summary>
        Unregistration
    };
}
