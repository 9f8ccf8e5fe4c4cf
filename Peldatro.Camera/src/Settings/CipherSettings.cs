using System;

namespace Peldatro.Camera.Settings
{
    public class CipherSettings : IEquatable<CipherSettings>
    {
        public string CipherValue { get; set; }

        public CipherType CipherType { get; set; }

        #region compare

        /// <summary>
        /// Строго типизированный метод для сравнения двух объектов на равенство.
        /// </summary>
        /// <param name="other">Объект для сравнения.</param>
        public bool Equals(CipherSettings other)
        {
            return !Equals(other, null)
                   && CipherValue == other.CipherValue
                   && CipherType == other.CipherType;
        }

        /// <summary>
        /// Метод, определющий равено ли значение переменной типа object с текущим объектом.
        /// </summary>
        /// <param name="other">Объект для сравнения.</param>
        /// <returns>Значение <c>true</c> если объекты равны иначе <c>false</c>.</returns>
        public override bool Equals(object other)
        {
            return other is CipherSettings && Equals((CipherSettings)other);
        }

        /// <summary>
        /// Метод получения Hash-кода объекта.
        /// </summary>
        /// <returns>Значение <c>int</c> - Hash-код объекта.</returns>
        public override int GetHashCode()
        {
            return 1;
        }

        public static bool operator ==(CipherSettings left, CipherSettings right)
        {
            if (Equals(left, null) || Equals(right, null))
            {
                return Equals(left, right);
            }

            return left.Equals(right);
        }

        public static bool operator !=(CipherSettings left, CipherSettings right)
        {
            return !(left == right);
        }
        #endregion
    }
}
