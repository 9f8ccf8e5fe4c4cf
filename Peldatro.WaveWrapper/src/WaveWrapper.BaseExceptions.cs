/*
 * Defines the exceptions thrown by audio playback and capture. Each constructor takes its message
 * from the ErrorMessages resource entry of the same name, so the text is localized and shared, and
 * it can wrap the underlying cause. The protected SerializationInfo constructors let these
 * [Serializable] types be rebuilt after serialization.
 */
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;


namespace Peldatro.WaveWrapper
{
    /// <summary>
    /// Can be raised with or without an inner exception; both forms carry the same resource
    /// message.
    /// </summary>
    [Serializable]
    public class AudioInputDevicesNotFoundException : BaseApplicationException
    {
        public AudioInputDevicesNotFoundException() : base(ErrorMessages.AudioInputDevicesNotFoundException)
        {
        }

        public AudioInputDevicesNotFoundException(Exception inner) : base(ErrorMessages.AudioInputDevicesNotFoundException, inner)
        {
        }

        /// <summary>
        /// Needed to deserialize a [Serializable] exception; it restores state through the base
        /// class and adds no fields of its own.
        /// </summary>
        protected AudioInputDevicesNotFoundException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Only an inner-exception constructor exists, so this error always wraps the cause of the
    /// processing failure.
    /// </summary>
    [Serializable]
    public class ProcessCapturedSoundBufferException : BaseApplicationException
    {
        public ProcessCapturedSoundBufferException(Exception inner) : base(ErrorMessages.ProcessCapturedSoundBufferException, inner)
        {
        }

        protected ProcessCapturedSoundBufferException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Like the device-not-found error, it has both a parameterless form and a wrapping form with
    /// one shared message.
    /// </summary>
    [Serializable]
    public class SoundCapturerInitException : BaseApplicationException
    {
        public SoundCapturerInitException() : base(ErrorMessages.SoundCapturerInitException)
        {
        }

        public SoundCapturerInitException(Exception inner) : base(ErrorMessages.SoundCapturerInitException, inner)
        {
        }

        protected SoundCapturerInitException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// DirectSoundPlayer's constructor throws this, wrapping whatever failed while it opened the
    /// device or created the buffers.
    /// </summary>
    [Serializable]
    public class SoundPlayerInitException : BaseApplicationException
    {
        public SoundPlayerInitException(Exception inner) : base(ErrorMessages.SoundPlayerInitException, inner)
        {
        }

        protected SoundPlayerInitException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение сброса проигрывателя.
    /// </summary>
    [Serializable]
    public class SoundPlayerResetException : BaseApplicationException
    {
        /// <summary>
        /// Thrown by DirectSoundPlayer.Reset for any buffer reset failure other than a lost buffer.
        /// </summary>
        public SoundPlayerResetException(Exception inner) : base(ErrorMessages.SoundPlayerResetException, inner)
        {
        }

        protected SoundPlayerResetException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Исключение воспроизведения звука.
    /// </summary>
    [Serializable]
    public class SoundPlayerPlayException : BaseApplicationException
    {
        /// <summary>
        /// Конструктор.
        /// </summary>
        public SoundPlayerPlayException(Exception inner) : base(ErrorMessages.SoundPlayerPlayException, inner)
        {
        }

        /// <summary>
        /// Serialization counterpart of the wrapper that DirectSoundPlayer.PlayFrame throws for any
        /// failure other than a thread abort or a lost buffer.
        /// </summary>
        protected SoundPlayerPlayException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }

    /// <summary>
    /// Derives from DifferentPublishException rather than BaseApplicationException, unlike the
    /// other types here, and offers both the parameterless and the wrapping forms.
    /// </summary>
    [Serializable]
    public class CannotBindAudioDirectRenderToZerroHandlerException : DifferentPublishException
    {
        public CannotBindAudioDirectRenderToZerroHandlerException() : base(ErrorMessages.CannotBindAudioDirectRenderToZerroHandlerException)
        {
        }

        public CannotBindAudioDirectRenderToZerroHandlerException(Exception inner) : base(ErrorMessages.CannotBindAudioDirectRenderToZerroHandlerException, inner)
        {
        }

        protected CannotBindAudioDirectRenderToZerroHandlerException(
          SerializationInfo info,
          StreamingContext context) : base(info, context)
        {
        }
    }
}
