/*
 * Exception types for the record storage. Each builds its message by formatting an ErrorMessages
 * resource string with a folder, file or directory name, or uses the fixed text when there is no
 * argument. The types derived from DifferentPublishException may also set publishVariant to
 * noReset or deleteAll in some of their constructors. Every type is marked Serializable and has
 * the protected (info, context) constructor, so it can be rebuilt when deserialized.
 */
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;
using Peldatro.DifferentPublishExceptions;

namespace Peldatro.RecordStorage
{
    /// <summary>
    /// Declared without an access modifier, so only code inside this assembly can refer to it by
    /// type.
    /// </summary>
    [Serializable]
    class UnableToDeleteFolderException : BaseApplicationException
    {
        /// <summary>
        /// The folder argument fills placeholder {0} of the resource text.
        /// </summary>
        public UnableToDeleteFolderException(string folder) :
        base(String.Format(ErrorMessages.UnableToDeleteFolderException, folder)) { }

        /// <summary>
        /// Keeps the underlying failure as InnerException, so its original cause and stack trace
        /// stay available.
        /// </summary>
        public UnableToDeleteFolderException(string folder, Exception inner) :
        base(String.Format(ErrorMessages.UnableToDeleteFolderException, folder), inner) { }

        #region Serialization Ctor
        protected UnableToDeleteFolderException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class RecLogNotFoundException : BaseApplicationException
    {
        /// <summary>
        /// Takes no arguments, so the message is always the fixed resource text.
        /// </summary>
        public RecLogNotFoundException() :
        base(ErrorMessages.RecLogNotFoundException) { }

        #region Serialization Ctor
        protected RecLogNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class FormatRecLogIsBrokenException : DifferentPublishException
    {
        public FormatRecLogIsBrokenException(string FileName) :
        base(String.Format(ErrorMessages.FormatRecLogIsBrokenException, FileName))
        {
            this.publishVariant = PublishVariants.noReset;
        }

        public FormatRecLogIsBrokenException(string FileName, Exception inner) :
        base(String.Format(ErrorMessages.FormatRecLogIsBrokenException, FileName), inner)
        {
            this.publishVariant = PublishVariants.noReset;
        }

        #region Serialization Ctor
        /// <summary>
        /// Every constructor of this type sets noReset, including this one. A deserialized instance
        /// therefore carries the same variant as a newly thrown one.
        /// </summary>
        protected FormatRecLogIsBrokenException(SerializationInfo info, StreamingContext context) : base(info, context) 
        {
            this.publishVariant = PublishVariants.noReset;
        }
        #endregion
    }

    [Serializable]
    public class FilesSchemaIsBrokenException : DifferentPublishException
    {
        /// <summary>
        /// Description is appended after a space even when it is empty. With DirName "X" and no
        /// description, the message is the formatted text followed by one trailing space.
        /// </summary>
        public FilesSchemaIsBrokenException(string DirName, string Description = "") :
        base(String.Format(ErrorMessages.FilesSchemaIsBrokenException, DirName) + " " + Description)
        {
            // Only this constructor sets deleteAll. The inner-exception and deserialization
            // constructors leave publishVariant as the base class sets it.
            this.publishVariant = PublishVariants.deleteAll;
        }

        public FilesSchemaIsBrokenException(string DirName, Exception inner, string Description = "") :
        base(String.Format(ErrorMessages.FilesSchemaIsBrokenException, DirName) + " " + Description, inner) { }

        #region Serialization Ctor
        protected FilesSchemaIsBrokenException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class LoadingOfChannelNamesFailedException : DifferentPublishException
    {
        /// <summary>
        /// With no inner exception, the message alone carries the failure.
        /// </summary>
        public LoadingOfChannelNamesFailedException() :
        base(ErrorMessages.LoadingOfChannelNamesFailedException) { }

        public LoadingOfChannelNamesFailedException(Exception inner) :
         base(ErrorMessages.LoadingOfChannelNamesFailedException, inner) { }

        #region Serialization Ctor
        protected LoadingOfChannelNamesFailedException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class NoDateDirsException : DifferentPublishException
    {
        public NoDateDirsException(string folder) :
        base(String.Format(ErrorMessages.NoDateDirsException, folder))
        {
            // Only the public constructor sets noReset. The deserialization constructor leaves the
            // base value.
            this.publishVariant = PublishVariants.noReset;
        }

        #region Serialization Ctor
        protected NoDateDirsException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class NoIPInDirNameException : DifferentPublishException
    {
        /// <summary>
        /// The message comes from the resource ErrorMessages.NoIP, whose name differs from the
        /// class name.
        /// </summary>
        public NoIPInDirNameException(string dirName) :
        base(String.Format(ErrorMessages.NoIP, dirName)) { }

        #region Serialization Ctor
        protected NoIPInDirNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }

    [Serializable]
    public class GetChannelNameException : DifferentPublishException
    {
        /// <summary>
        /// Here ex is required and becomes InnerException, and noReset is set.
        /// </summary>
        public GetChannelNameException(string dirName, Exception ex) :
        base(String.Format(ErrorMessages.GetChannelNameException, dirName), ex)
        {
            this.publishVariant = PublishVariants.noReset;
        }

        #region Serialization Ctor
        protected GetChannelNameException(SerializationInfo info, StreamingContext context) : base(info, context) { }
        #endregion
    }
}
