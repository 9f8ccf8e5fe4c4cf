/*
 * Keeps an entity's property values in a lazily created dictionary keyed by property name, and
 * raises PropertyChanged when a stored value changes. Subclass properties call Get and Set with
 * either a string key or a lambda such as () => Name, whose member name becomes the key. Set
 * compares and writes under a lock on the dictionary, then raises the event after leaving the
 * lock. Get returns the stored value, or on first access stores and returns a default, by default
 * without raising. Identifier uses this so its first read creates a Guid that later reads return.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading;

namespace Peldatro
{
    public abstract class ChangableEntity : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Equals the property's own name, so change events for Identifier carry the name
        /// "Identifier".
        /// </summary>
        public const string IdentifierPropertyKey = "Identifier";

        protected const bool DefaultSetCheckEquality = true;

        protected const bool DefaultGetCheckEquality = false;

        protected const bool DefaultSetPropertyChangedRaising = true;

        protected const bool DefaultGetPropertyChangedRaising = false;

        private readonly object ValuesLock = new object();

        #endregion

        #region Properties

        public Guid Identifier
        {
            // Guid.NewGuid runs on every read, but only the first result is stored; later reads
            // return the stored Guid.
            get { return Get(IdentifierPropertyKey, Guid.NewGuid); }
            private set { Set(IdentifierPropertyKey, value); }
        }

        #endregion

        #region Methods

        protected ChangableEntity()
        { }

        #endregion

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged<T>(Expression<Func<T>> raiseProperty)
        {
            var propertyName = GetPropertyName(raiseProperty);
            RaisePropertyChanged(propertyName);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected void RaisePropertyChanged(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, propertyChangedEventArgs);
        }

        protected static string GetPropertyName<T>(Expression<Func<T>> raiseProperty)
        {
            // The lambda body must be a plain member access; a method call or other expression
            // makes this cast throw InvalidCastException.
            var member = (MemberExpression) raiseProperty.Body;
            return member.Member.Name;
        }

        #endregion // Implementation of the INotifyPropertyChanged interface

        #region Key-Value interface

        /// <summary>
        /// Volatile so the unlocked null check sees a dictionary fully created by another thread.
        /// </summary>
        private volatile IDictionary<string, object> _Values;
        protected IDictionary<string, object> Values
        {
            get
            {
                if (_Values == null)
                {
                    bool gotLock = false;
                    try
                    {
                        // The ref flag lets the finally block release the monitor only if Enter
                        // actually acquired it.
                        Monitor.Enter(ValuesLock, ref gotLock);
                        // Checked again inside the lock so that two threads passing the first
                        // check still create only one dictionary.
                        if (_Values == null)
                        {
                            _Values = new Dictionary<string, object>();
                        }
                    }
                    finally
                    {
                        if (gotLock) { Monitor.Exit(ValuesLock); }
                    }
                }

                return _Values;
            }
        }

        public IEnumerable<string> PropertyKeys { get { return Values.Keys; } }
        public IEnumerable<object> PropertyValues { get { return Values.Values; } }

        protected bool Set<T>(Expression<Func<T>> property,
                              T value,
                              bool checkEquality = DefaultSetCheckEquality)
        {
            var propertyName = GetPropertyName(property);
            return Set(propertyName, value, checkEquality);
        }

        protected bool Set<T>(string propertyName, T value, bool checkEquality = DefaultSetCheckEquality)
        {
            return Set(propertyName,
                       value,
                       checkEquality,
                       DefaultSetPropertyChangedRaising);
        }

        private bool Set<T>(string propertyName,
                            T value,
                            bool checkEquality,
                            bool raisePropertyChanged)
        {
            bool isValueChanged;
            lock (Values)
            {
                // Writes when equality checking is off, when the key is absent, or when
                // object.Equals finds the values differ. For example, setting 5 over a stored 5
                // with checking on writes nothing, raises nothing and returns false.
                isValueChanged = checkEquality == false || Values.ContainsKey(propertyName) == false
                                 || Equals(Values[propertyName], value) == false;

                if (isValueChanged)
                    Values[propertyName] = value;
            }

            if (isValueChanged == false)
            {
                return false;
            }

            // Handlers run after this lock is released.
            if (raisePropertyChanged)
                RaisePropertyChanged(propertyName);

            return true;
        }

        protected T Get<T>(Expression<Func<T>> property,
                           Func<T> initFunction,
                           bool raisePropertyChanged = DefaultGetPropertyChangedRaising)
        {
            var propertyName = GetPropertyName(property);
            // The init function is invoked before the key is looked up, so it runs even when a
            // value is already stored.
            return Get(propertyName, initFunction(), raisePropertyChanged);
        }

        protected T Get<T>(Expression<Func<T>> property,
                           T defaultValue = default(T),
                           bool raisePropertyChanged = DefaultGetPropertyChangedRaising)
        {
            var propertyName = GetPropertyName(property);
            return Get(propertyName, defaultValue, raisePropertyChanged);
        }

        protected T Get<T>(string propertyName,
                           Func<T> initFunction,
                           bool raisePropertyChanged = DefaultGetPropertyChangedRaising)
        {
            return Get(propertyName,
                       initFunction(),
                       raisePropertyChanged);
        }

        /// <summary>
        /// Lambda overloads and the Func overload all end here, so every read goes through this
        /// lookup.
        /// </summary>
        protected T Get<T>(string propertyName,
                           T defaultValue = default(T),
                           bool raisePropertyChanged = DefaultGetPropertyChangedRaising)
        {
            lock (Values)
            {
                if (Values.ContainsKey(propertyName))
                    return (T) Values[propertyName];

                // The inner Set locks Values again; this works because Monitor locks are reentrant
                // for the owning thread. Equality checking and raising are both turned off here.
                Set(propertyName,
                    defaultValue,
                    DefaultGetCheckEquality,
                    false);
            }

            // Runs only when the default was just stored; a read of an existing value returns
            // above without raising.
            if (raisePropertyChanged)
                RaisePropertyChanged(propertyName);
            return defaultValue;
        }

        #endregion
    }
}
