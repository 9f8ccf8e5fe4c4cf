/*
 * Wraps a failure caused by incorrect authorization parameters, naming the camera Host, read from
 * conStr, which must not be null.
 */
using System;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.Camera
{
    public class IncorrectAuthorizationParams : BaseApplicationException
    {
        public IncorrectAuthorizationParams(ConString conStr, Exception inner) : base(string.Format(ErrorMessages.IncorrectAuthorizationParams, conStr.Host), inner)
        {
        }
    }
}
