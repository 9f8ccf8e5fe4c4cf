/*
 * Maps an AutoCleanType to display text from Messages; AutoCleanException and
 * UnableToCleanForSpaceException call it to fill the clean type slot in their messages.
 */
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RecordStorage
{
    public class SmallHelpMethods
    {
        /// <summary>
        /// freeSpace, usedSpace and savingDays each pick their own Messages entry. Any other value
        /// matches no case, and the method returns the empty string it started with.
        /// </summary>
        public static string TransformAutoCleanType (AutoCleanType cleanType)
        {
            string result = "";
            switch (cleanType)
            {
                case AutoCleanType.freeSpace:
                    result = Messages.FreeSpaceClean;
                    break;

                case AutoCleanType.usedSpace:
                    result = Messages.UsedSpaceClean;
                    break;

                case AutoCleanType.savingDays:
                    result = Messages.SavingDaysClean;
                    break;

            }
            return result;
        }
    }
}
