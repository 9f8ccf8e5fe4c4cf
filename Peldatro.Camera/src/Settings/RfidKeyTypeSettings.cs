/*
 * Immutable pairing of an RFID key type with the length of its code string. ToString shows only
 * the type.
 */
namespace Peldatro.Camera.Settings
{
    public class RfidKeyTypeSettings
    {
        public RfidKeyType Type { get; }

        public int CodeStringLength { get; }

        public RfidKeyTypeSettings(RfidKeyType type, int codeStringLength)
        {
            Type = type;
            CodeStringLength = codeStringLength;
        }

        public override string ToString()
        {
            return Type.ToString();
        }
    }
}
