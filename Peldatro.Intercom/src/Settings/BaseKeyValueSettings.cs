/*
 * Provides the key/value storage cycle for settings classes. A subclass lists its keys and values
 * through FillHashtable and parses them back through FillFromHashtable, while this class moves
 * whole tables to and from ApplicationEnviroment under TableName. The saved field keeps the table
 * as last read or written, and IsWriteNeeded rebuilds the current table and compares it entry by
 * entry with that snapshot. Read or Write must run before IsWriteNeeded or the single-key Write,
 * because saved starts out null.
 */
using System;
using System.Collections;
using Peldatro.ApplicationEnviroment;

namespace Peldatro.Intercom.Settings
{
    /// <summary>
    /// Базовый класс для баз данных, поддерживающих простую структуру String Key - String Value
    /// </summary>
    public abstract class BaseKeyValueSettings : BaseSettings
    {
        /// <summary>
        /// Snapshot of the last stored table; Read and Write replace it whole, and Write(key,
        /// value) patches it per key.
        /// </summary>
        protected Hashtable saved;

        /// <summary>
        /// Заполняет класс данными из HashTable
        /// </summary>
        /// <param name="ht"></param>
        protected abstract void FillFromHashtable(Hashtable ht);

        /// <summary>
        /// Заполняет HashTable данными из класса
        /// </summary>
        /// <param name="ht"></param>
        /// <param name="addValues"></param>
        protected abstract void FillHashtable(ref Hashtable ht, bool addValues);

        /// <summary>
        /// Необходимо сохранение изменений в базе данных
        /// </summary>
        public override bool IsWriteNeeded
        {
            get
            {
                try
                {
                    Hashtable ht = new Hashtable();
                    FillHashtable(ref ht, true);
                    // Equal tables mean nothing changed since the last Read or Write; a null saved
                    // makes Compare throw, and the exception is wrapped here.
                    return !Compare(saved, ht);
                }
                catch (Exception ex)
                {
                    throw new Exception(String.Format(ErrorMessages.CheckWriteNeededException, GetType().Name), ex);
                }
            }
        }

        /// <summary>
        /// Установить значения по умолчанию
        /// </summary>
        public virtual void SetDefault()
        {
        }
        /// <summary>
        /// Сохранить класс в базу данных
        /// </summary>
        public override void Write()
        {
            try
            {
                Hashtable ht = new Hashtable();
                FillHashtable(ref ht, true);
                ApplicationEnviroment.ApplicationEnviroment.WriteAppSettings(ht, "", TableName);
                // The snapshot is replaced only after storage succeeds, so a failed write still
                // reports changes as pending.
                saved = ht;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ErrorMessages.WriteSettingsException, GetType().Name), ex);
            }
        }

        /// <summary>
        /// Устанавливает значение указанной переменной
        /// </summary>
        /// <param name="key"></param>
        /// <param name="value"></param>
        public virtual void Write(string key, object value)
        {
            try
            {
                ApplicationEnviroment.ApplicationEnviroment.WriteAppSettings(key, value, "", TableName);
                // Only keys already in the snapshot are updated, so a key outside the subclass's
                // list is stored but never tracked.
                if (saved.ContainsKey(key))
                    saved[key] = value;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ErrorMessages.WriteSettingsException, GetType().Name), ex);
            }
        }

        /// <summary>
        /// Считать класс из базы данных
        /// </summary>
        public override void Read()
        {
            try
            {
                Hashtable ht = new Hashtable();
                // false asks for key names only, and ReadAppSettings fills in the values.
                FillHashtable(ref ht, false);
                ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings(ref ht, "", TableName);
                // The raw stored entries become the snapshot before parsing, so defaults that
                // FillFromHashtable substitutes later show up as a needed write.
                saved = ht;
                FillFromHashtable(ht);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ErrorMessages.ReadSettingsException, GetType().Name), ex);
            }
        }

        /// <summary>
        /// Возвращает значение указанной переменной
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public virtual object Read(string key)
        {
            try
            {
                return ApplicationEnviroment.ApplicationEnviroment.ReadAppSettings(key, "", TableName);
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ErrorMessages.ReadSettingsException, GetType().Name), ex);
            }
        }
        #region Compare implementations

        private bool Compare(Hashtable ht1, Hashtable ht2)
        {
            try
            {
                // The comparison ignores order: the counts must match, and every key of ht1 must
                // be present in ht2 with an Equals-equal value. A null value in ht2 for a matching
                // key raises an exception, which is wrapped as CompareSettingsException.
                if (ht1.Count != ht2.Count)
                    return false;

                foreach (DictionaryEntry pair in ht1)
                {
                    if (!ht2.ContainsKey(pair.Key))
                        return false;

                    if (!ht2[pair.Key].Equals(pair.Value))
                        return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                throw new Exception(String.Format(ErrorMessages.CompareSettingsException, GetType().Name), ex);
            }
        }

        #endregion
    }
}
