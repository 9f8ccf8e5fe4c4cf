/*
 * Exception for an SDK call that returned an error. Its message is the localized
 * SDKFunctionCallException template filled with the function name, camera IP and error text, in
 * that order. Each public constructor also sets the inherited publishVariant, which controls how
 * the exception is published.
 */
using System.Runtime.Serialization;


namespace Peldatro.BSeries.CamSettings
{
    [System.Serializable]
    public class SDKFunctionCallException : Peldatro.DifferentPublishExceptions.DifferentPublishException
    {
        /// <summary>
        /// Defaults publishVariant to NoOut; the inner-exception constructor does the same.
        /// </summary>
        public SDKFunctionCallException(string functionName, string cameraIP, string errorMessage)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.SDKFunctionCallException, functionName, cameraIP, errorMessage)) {
                publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.NoOut;
        }

        /// <summary>
        /// Lets the caller choose the publish variant instead of the NoOut default.
        /// </summary>
        public SDKFunctionCallException(string functionName, string cameraIP, string errorMessage, Peldatro.DifferentPublishExceptions.PublishVariants pVariant)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.SDKFunctionCallException, functionName, cameraIP, errorMessage)) {
                publishVariant = pVariant;
        }

        public SDKFunctionCallException(string functionName, string cameraIP, string errorMessage, System.Exception inner)
            : base(string.Format(Peldatro.BSeries.CamSettings.ErrorMessages.SDKFunctionCallException, functionName, cameraIP, errorMessage), inner) {
                publishVariant = Peldatro.DifferentPublishExceptions.PublishVariants.NoOut;
        }

        /// <summary>
        /// publishVariant is not set here; whatever the base deserialization restores is kept.
        /// </summary>
        protected SDKFunctionCallException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}
