using Peldatro.RecordFileStreamBase;
using log4net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
namespace Peldatro.SharpAviExtension.FrameStreamAVI
{
	/// <summary>
	/// Реализация фабрики потоков выборок, заключённых внутри файлов видеозаписей.
	/// Основные параметры доступны после открытия файлов (операция может занять продолжительное время).
	/// </summary>
	public class FrameStreamCreator : IFrameStreamCreator
	{
		/// <summary>
		/// Список расширений файлов с видеозаписями, которые может обслуживать создаваемый класс <see cref="FrameStream"/>.<br/>
		/// Расширения для *.AVI файла: ".avi"
		/// </summary>
		public List<string> SupportedExtensions
		{
			get { return supportedExtensions; }
		}


		/// <summary>
		/// Entries must be lower case because CreateFrameStream lower-cases the file extension
		/// before the lookup.
		/// </summary>
		private List<string> supportedExtensions = new List<string>
		{
			".avi"  // *.AVI file
        };


		/// <summary>
		/// Создаёт новый (уже открытый) поток выборок, заключённых внутри файла видеозаписи.
		/// Вызов процедуры может занять продолжительное время.
		/// </summary>
		/// <param name="fileInfo">Ссылка на класс, содержащий информацию о файле.</param>
		/// <param name="registrationTime">Дата/время регистрации файла.</param>
		/// <exception cref="ExtensionNotSupportedException">Неподдерживаемое расширение.</exception>
		/// <exception cref="FrameStreamMetadataParsingException">Данные во всех дескрипторах не найдены.</exception>
		/// <returns>Созданный поток выборок.</returns>
		public FrameStream CreateFrameStream(FileInfo fileInfo, DateTime registrationTime)
		{
			// Only the lower-cased extension is compared, so ".AVI" and ".avi" are both accepted;
			// the list holds lower-case entries only.
			if (!supportedExtensions.Contains(fileInfo.Extension.ToLowerInvariant()))
			{
				throw new ExtensionNotSupportedException(GetType().FullName, fileInfo.Extension);
			}

			// The stream is returned already opened; parsing the whole index happens here, so the
			// call can be slow on large files.
			return new FrameStreamAVI(fileInfo, registrationTime);
		}


		/// <summary>
		/// log4net.ILog
		/// </summary>
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
	}
}
