/*
 * Pairs an RFID key with its registration code. ToString gives "Key <key>, Code <code>", with null
 * parts shown as empty text.
 */
namespace VideoSource
{
    public class RfidKeyRegCodePair
    {
        public string Key { get; set; }
        public string RegCode { get; set; }

        public override string ToString()
        {
            return "Key " + Key + ", Code " + RegCode;
        }
    }

}
