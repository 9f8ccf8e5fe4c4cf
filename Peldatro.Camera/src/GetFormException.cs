/*
 * Wraps a failure to get a settings form for a category from a camera, naming the category through
 * its ToString and naming the camera by its HttpHost.
 */
using System;
using Peldatro.DifferentPublishExceptions;
using VideoSource;


namespace Peldatro.Camera
{
	public class GetFormException : DifferentPublishException
	{
		public GetFormException(ConString conStr, SettingsCategory category, Exception inner) : base(string.Format(ErrorMessages.GetFormException, category.ToString(), conStr.HttpHost), inner)
		{
		}
	}
}
