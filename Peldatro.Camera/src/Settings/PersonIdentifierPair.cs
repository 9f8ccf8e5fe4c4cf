/*
 * Pairs a custom person ID with an internal one. ToString renders "Custom (Internal)", for example
 * "12 (0)" when only the custom ID was given.
 */
namespace Peldatro.Camera.Settings
{
    public class PersonIdentifierPair
    {
        public int InternalID { get; set; }

        public int CustomID { get; set; }

        public PersonIdentifierPair()
        { }

        public PersonIdentifierPair(int customID)
        {
            CustomID = customID;
        }


        public override string ToString()
        {
            return string.Format("{0} ({1})", CustomID, InternalID);
        }
    }
}
