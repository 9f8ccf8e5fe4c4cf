/*
 * Parses TFR firmware strings into numeric levels and compares them. OnParseString keeps the text
 * after the last '-', splits it on '.', and stores each piece as a uint, clearing the prefix and
 * suffix. Parse exceptions are published and reported as false. TryParse builds an instance and
 * reports its IsParseSuccess.
 */
using System;
using System.Linq;

using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.BSeries.TFR
{
    [Serializable]
    public class TFRFirmwareVersion : BSeriesFirmwareVersion
    {
        public override uint Platform
        {
            // The platform is fixed at 0 for this type.
            get { return 0; }
        }

        public TFRFirmwareVersion(string firmwareVersionString) 
            : base(firmwareVersionString)
        { }

        protected override bool OnParseString(string firmwareVersionString)
        {
            try
            {
                // Null or empty input throws inside the try, so it is published and the method
                // returns false.
                if (string.IsNullOrEmpty(firmwareVersionString))
                {
                    throw new System.ArgumentException("firmwareVersionString");
                }
                else
                {
                    // Example: "ABC-1.2.10" keeps "1.2.10" and yields Levels {1, 2, 10}; a string
                    // with no '-' is used whole.
                    var firmVersStr = firmwareVersionString.Split(new char[] { '-' }).ToList().Last().Trim();
                    this.Prefix = "";
                    this.Suffix = "";
                    this.Levels = firmVersStr.Split(new char[] { '.' }).Select(i =>
                    {
                        uint m = 0;
                        // A piece that is not a number becomes 0 instead of failing, so "1.x.3"
                        // yields {1, 0, 3}.
                        uint.TryParse(i, out m);
                        return m;
                    }).ToArray();
                    return true;
                }
            }
            catch (Exception e)
            {
                ExceptionManager.Publish(
                    new FirmwareVersionParseException(
                        firmwareVersionString, this.GetType(),
                        e, PublishVariants.WriteMessage));
                return false;
            }
        }

        /// <summary>
        /// Сравнивает текущую прошивку с другой прошивкой
        /// </summary>
        /// <param name="other">Прошивка для сравнения</param>
        public override int CompareTo(FirmwareVersion other)
        {
            // Versions that are not comparable throw rather than return an order. The same
            // instance returns 0 without comparing levels.
            if (!this.IsComparable(other))
            {
                throw new Camera.FirmwareIsNotComparableException(this, other, PublishVariants.WriteMessage);
            }
            else if (ReferenceEquals(this, other))
            {
                return 0;
            }
            else
            {
                return this.LevelsCompareTo(other);
            }
        }

        /// <summary>
        /// Возвращает True, если успешно сконвертирована из строки в текущую версию прошивки
        /// </summary>
        /// <param name="firmwareVersionString">Строка с версии прошивки</param>
        /// <param name="firmware">Текующая версия прошивки</param>
        public static bool TryParse(string firmwareVersionString, out TFRFirmwareVersion firmware)
        {
            firmware = new TFRFirmwareVersion(firmwareVersionString);
            return firmware.IsParseSuccess;
        }
    }
}
