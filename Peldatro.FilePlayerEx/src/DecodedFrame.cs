using System;
using Peldatro.AudioVideoFormats;
using System.Runtime.InteropServices;
using VideoSource;

namespace Peldatro.FilePlayerEx
{
	/// <summary>
	/// Класс описания декодированного видео-кадра.
	/// </summary>
	public class DecodedFrame : IDisposable
	{
		/// <summary>
		/// Свойство, определяющее наличие аномалий при декодировании видео-кадра.
		/// </summary>
		public bool isExtraordinary = false;

		/// <summary>
		/// Свойство, определяющее дату и время видео-кадра.
		/// </summary>
		public DateTime frameTime = DateTime.MaxValue;

		/// <summary>
		/// Свойство, определяющее IP-адрес хоста видео-сервера, отправившего декодированный видео-кадр.
		/// </summary>
		public string ip = string.Empty;

		/// <summary>
		/// Свойство, определяющее номер видео-канала.
		/// </summary>
		public int channel = 0;

		/// <summary>
		/// Свойство, определяющее разрешение декодированного видео-кадра.
		/// </summary>
		public VideoResolution srcResolution = new VideoResolution();

		/// <summary>
		/// Свойство, определяющее разрешение контроля, куда отображать видео-кадр.
		/// </summary>
		public VideoResolution dstResolution = new VideoResolution();
		/// <summary>
		/// Has no initializer, so it is null until set, unlike srcResolution and dstResolution.
		/// </summary>
		public VideoResolution OverlayResolution { get; set; }

		/// <summary>
		/// Свойство, определяющее формат данных видеопотока.
		/// </summary>
		public CommonPixelFormat pixelFormat;

		/// <summary>
		/// Свойство, определяющее наименование устройства, от которого был получен декоированный видео-кадр.
		/// </summary>
		public string deviceName = string.Empty;

		/// <summary>
		/// Свойство, определяющее формат звуковой дорожки видео-кадра.
		/// </summary>
		public WaveFormatEx waveFormatEx;

		/// <summary>
		/// Up to three unmanaged planes, filled by the pointer overloads of Fill. IntPtr.Zero marks
		/// a plane that is not allocated. This object owns them, and Dispose or the finalizer frees
		/// them.
		/// </summary>
		private IntPtr[] content_ptr = new IntPtr[] { IntPtr.Zero, IntPtr.Zero, IntPtr.Zero };
		
		/// <summary>
		/// Holds the byte size allocated for each plane in content_ptr, not a line width. A plane
		/// is reallocated only when a frame needs more.
		/// </summary>
		private int[] max_linesize = new int[3];
		private int[] content_linesize = new int[3];

		/// <summary>
		/// Свойство, определяющее размер данных видео-кадра.
		/// </summary>
		private int dataSize;

		/// <summary>
		/// Свойство, определяющее содержимое видео-кадра.
		/// </summary>
		private byte[] content;

		/// <summary>
		/// Интерфейс доступа к указателям на содержимое видео-кадра.
		/// </summary>
		public IntPtr[] Content_Ptr { get { return content_ptr; } }

		/// <summary>
		/// Интерфейс доступа к ширинам строк в памяти каждого из плоскостей видео-кадра.
		/// </summary>
		public int[] Content_Linesize { get { return content_linesize; } }

		/// <summary>
		/// Интерфейс доступа к размеру данных видео-кадра.
		/// </summary>
		public int DataSize
		{
			get
			{
				return dataSize;
			}
			set
			{
				// Only grows the managed buffer and never shrinks it. Growing drops the old bytes
				// instead of copying them.
				if (value != dataSize)
				{
					if (content == null || content.Length < value)
						content = new byte[value];

					dataSize = value;
				}
			}
		}
		public byte[] Content { get { return content; } }

		public short StreamId { get; set; }

		//В метод заполнения видео-кадра из общего буфера была разработана и добавлена перегрузка метода Fill.
		public void Fill(IntPtr data, int lineSize, int dataSize)
		{
			// Plane 0 is reallocated only when the frame needs more bytes than its block holds.
			// Smaller frames reuse the block.
			if (max_linesize[0] < dataSize)
			{
				if (content_ptr[0] != IntPtr.Zero)
					Marshal.FreeHGlobal(content_ptr[0]);

				this.dataSize = dataSize;
				content_ptr[0] = Marshal.AllocHGlobal(dataSize);
				max_linesize[0] = dataSize;
			}

			ToolsClass.memcpy(content_ptr[0], data, dataSize);
			content_linesize[0] = lineSize;
		}

		/// <summary>
		/// Метод заполнения видео-кадра.
		/// </summary>
		/// <param name="data">Указатель на данные для заполнения.</param>
		/// <param name="lineSize">Массив ширин строк плоскостей видео-кадра.</param>
		/// <param name="videoHeight">Высоты видео-кадра.</param>
		public void Fill(IntPtr[] data, int[] lineSize, int videoHeight)
		{
			// Null arrays leave the previous planes untouched. Both arrays must hold at least
			// three entries.
			if (data == null || lineSize == null)
				return;

			for (int i = 0; i < content_ptr.Length; i++)
			{
				// Plane 0 spans the full height. The other two span half of it unless the pixel
				// format name contains "422". For example, line sizes 1920, 640 and 640 at height
				// 1080 in a non-422 format give 2,073,600, 345,600 and 345,600 bytes. Odd heights
				// round down.
				int size = lineSize[i] * (i == 0 || pixelFormat.ToString().Contains("422") ? videoHeight : videoHeight / 2);

				if (max_linesize[i] < size)
				{
					if (content_ptr[i] != IntPtr.Zero)
						Marshal.FreeHGlobal(content_ptr[i]);

					content_ptr[i] = Marshal.AllocHGlobal(size);
					max_linesize[i] = size;
				}

				// A plane with line size 0 keeps its pointer but copies nothing.
				if (size > 0)
					ToolsClass.memcpy(content_ptr[i], data[i], size);

				content_linesize[i] = lineSize[i];
			}
		}

		/// <summary>
		/// Метод заполнения видео-кадра.
		/// </summary>
		/// <param name="data">Данные для заполнения.</param>
		/// <param name="dataSize">Размер данных.</param>
		public void Fill(byte[] data, int dataSize, short streamId = 0)
		{
			// data must hold at least dataSize bytes, or BlockCopy throws. StreamId is overwritten
			// with 0 when it is not given.
			if (content == null || content.Length < dataSize)
				content = new byte[dataSize];

			this.dataSize = dataSize;
			Buffer.BlockCopy(data, 0, content, 0, this.dataSize);
			this.StreamId = streamId;
		}

		/// <summary>
		/// Очистка видео-кадра.
		/// </summary>
		public void Dispose()
		{
			// Dispose may be called twice, because freed pointers are reset to zero. Content
			// returns null afterwards.
			FreeUnmanagedResources();

			GC.SuppressFinalize(this);
			content = null;
		}

		/// <summary>
		/// Очистка неуправляемой памяти в видео-кадра.
		/// </summary>
		private void FreeUnmanagedResources()
		{
			for (int i = 0; i < content_ptr.Length; i++)
			{
				if (content_ptr[i] != IntPtr.Zero)
				{
					try
					{
						Marshal.FreeHGlobal(content_ptr[i]);
					}
					catch
					{
					}
					finally
					{
						// Reset even when freeing fails, so no block is freed twice.
						content_ptr[i] = IntPtr.Zero;
						content_linesize[i] = 0;
					}
				}
			}
		}

		// Финализатор класса DecodedFrame.
		~DecodedFrame()
		{
			// Frees the planes only if Dispose was not called, since Dispose suppresses
			// finalization.
			FreeUnmanagedResources();
		}
	}
}
