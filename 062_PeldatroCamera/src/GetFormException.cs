using System;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	public class GetFormException : DifferentPublishException
	{
		public GetFormException(ConString conStr, SettingsCategory caregory, Exception inner) : base(string.Format(ErrorMessages.GetFormException, caregory.ToString(), conStr.HttpHost), inner)
		{
		}
	}
}
