/*
 * Mutable data holder for one RFID key. KeyCode defaults to an empty string, while KeyUID starts
 * null.
 */
namespace Peldatro.Camera.Settings
{
    public class RfidKeySettings
    {
        public string KeyCode { get; set; } = string.Empty;

        public string KeyUID { get; set; }

        public int ApartmentNumber { get; set; }

        public RfidKeyType KeyType { get; set; }

        public int Sector { get; set; }

        public int CipherIndex { get; set; }
    }
}
