/*
 * Builds AVI file writers: a file is accepted only when its lowercased extension appears in
 * SupportedExtensions, and any other extension raises ExtensionNotSupportedException.
 */
using Peldatro.RecordFileStreamBase;
using log4net;
using SharpAvi;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Peldatro.SharpAviExtension
{
    /// <summary>
    /// Класс <see cref="IFileWriterCreator"/> для avi-файлов.
    /// </summary>
    public class AviFileWriterCreator : IFileWriterCreator
    {
        /// <summary>
        /// Поддерживаемые расширения файлов новым сервисом. 
        /// </summary>
        public List<string> SupportedExtensions { get; } = new List<string> { ".avi" };
        /// <inheritdoc cref="IFileWriterCreator.CreateFileWriter(System.IO.FileInfo)"/>
        public IFileWriter CreateFileWriter(System.IO.FileInfo fileInfo)
        {
            // ToLower makes the check ignore case, so "CLIP.AVI" passes because ".AVI" becomes
            // ".avi". Entries added to the mutable SupportedExtensions list must be lowercase, or
            // they can never match.
            if (!SupportedExtensions.Contains(fileInfo.Extension.ToLower()))
                throw new ExtensionNotSupportedException(GetType().FullName, fileInfo.Extension);

            return new AviFileWriter(fileInfo.FullName);
        }
    }
}
