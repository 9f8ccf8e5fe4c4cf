using System;

namespace Peldatro
{
    /// <summary>
    /// Базовый класс для реализации паттерна Singleton
    /// </summary>
    /// <typeparam name="T">Определяет тип поля instance</typeparam>
    public class Singleton<T> where T : class, new()
    {
        /// <summary>
        /// Holds the one shared object; it is created lazily by Instance and cleared by
        /// ReleaseInstance, and every read and write happens under lockInstance.
        /// </summary>
        protected static T instance;

        /// <summary>
        /// Возвращает объекта типа T 
        /// </summary>
        public static T Instance
        {
            get
            {
                lock (lockInstance)
                {
                    // The creation delegate runs inside the lock, so two threads asking at once
                    // get the same object and the delegate runs at most once until the next
                    // release.
                    if (instance == null)
                    {
                        instance = createInstanceMethod();
                    }
                    return Singleton<T>.instance;
                }
            }
        }

        protected static CreateInstance<T> defaultCreateInstanceMethod = delegate { return new T(); };
        protected static CreateInstance<T> createInstanceMethod = defaultCreateInstanceMethod;
        /// <summary>
        /// One lock object is shared by Instance, SetCreateInstanceMethod and ReleaseInstance, so
        /// swapping the factory and dropping the current object happen as one step.
        /// </summary>
        protected static object lockInstance = new object();

        /// <summary>
        /// Задаёт способ создания объекта типа <see cref="Singleton&lt;T&gt;.instance"/> по умолчанию.
        /// </summary>
        public static void SetDefaultCreateInstanceMethod()
        {
            SetCreateInstanceMethod(defaultCreateInstanceMethod);
        }

        /// <summary>
        /// Задаёт способ создания объекта типа <see cref="Singleton&lt;T&gt;.instance"/> используя делегат <paramref name="method"/>.
        /// </summary>
        /// <param name="method">Делегат, возвращающий типизированный объект. </param>
        public static void SetCreateInstanceMethod(CreateInstance<T> method)
        {
            lock (lockInstance)
            {
                createInstanceMethod = method;
                // The current object is released after the delegate is swapped, so the next
                // Instance call is built by the new delegate instead of returning an object made
                // by the old one.
                ReleaseInstance();
            }
        }

        /// <summary>
        /// Если объект типа <see cref="Singleton&lt;T&gt;.instance"/> присоединён, то освобождает его.
        /// </summary>
        public static void ReleaseInstance()
        {
            lock (lockInstance)
            {
                if (instance == null)
                    return;

                try
                {
                    if (instance is IDisposable)
                    {
                        ((IDisposable)instance).Dispose();
                    }
                }
                finally
                {
                    // The field is cleared in finally, so a Dispose that throws still leaves no
                    // half-released object behind for the next Instance call.
                    instance = null;
                }
            }
        }
    }
}
