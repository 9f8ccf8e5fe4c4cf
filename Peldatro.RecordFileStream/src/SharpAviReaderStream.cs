using System;
using System.Reflection;
using log4net;
using VideoSource;

namespace Peldatro.RecordFileStream
{
	public class SharpAviReaderStream : ICheckDisposable, IDisposable
	{
		/// <summary>
		/// Номер потока относительно индексации в AVI-файле
		/// </summary>
		public int StreamSequenceNumber { get; private set; }
		public StrlCHUNK AviChunk { get; private set; } //strh+strf+IDIT
		protected SharpAviReader aviReader;

		//В двоичном представлении для работы с видео и аудио потоками, описывающими сжатыми кадрами в AVI-файле
		//их формат (FOURCC Для Video 007 Or For Videos And Audios 161) записан в кодированном виде, для удобства
		//вместо него пользуемся StreamFormat, который объявлен на основе AVIExtension.h. Для прочих потоков, как
		//например MIDI, этот параметр величина неопределенная.
		public virtual StreamFormat Format
		{
			get
			{
				if (AviChunk == null)
				{
					return StreamFormat.NONE;
				}
				return AviChunk.Format;
			}
		}
		/// <summary>
		/// Дополнительная информация о потоке, например, для видео в кодированном формате этот буфер содержит заголовки SPS, PPS
		/// или SPS+PPS+SEI или SPS+PPS+SEI+VPS
		/// </summary>
		public byte[] ExtraData
		{
			get
			{
				if (AviChunk == null)
				{
					return null;
				}
				return AviChunk.ExtraData;
			}
		}

		/// <summary>
		/// Длительность потока в миллисекундах
		/// </summary>
		public long Duration //msec
		{
			get
			{
				if (AviChunk.Rate <= 0)
				{
					return 0;
				}
				// Length*Scale/Rate is the length in seconds. For example, Length 250, Scale 1,
				// Rate 25 gives 10000 ms. A Rate of 0 or less returns 0 instead of dividing.
				return (long)(1000.0 * AviChunk.Length * AviChunk.Scale / AviChunk.Rate); 
			}
		}

		/// <summary>
		/// Количество семплов в одной секунде воспроизведения
		/// </summary>
		public virtual int SamplesPerSecond
		{
			get
			{
				if (AviChunk != null)
				{
					if (AviChunk.Scale <= 0)
					{
						return AviChunk.Rate;
					}
					// This is integer division. For example, Rate 30000, Scale 1001 gives 29, not
					// 29.97.
					return AviChunk.Rate / AviChunk.Scale;
				}
				return 0;
			}
		}
        protected int currentSamples = -1;
		public virtual int CurrentSamples
		{
            get { return this.currentSamples; }
 			set
			{
                // The check is repeated inside the lock because Dispose can run between the first
                // check and taking the lock.
                if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
				lock (this.DisposeLockObject)
				{
                    if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
					if (this.currentSamples != value) // Если передали другое положение, то переставляем указатель
					{
						this.currentSamples = value;
						if (this.AviChunk == null)
                            throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk"));
						// A sample outside 0..Length-1 has no time in the stream, so the current
						// time becomes DateTime.MaxValue.
						this.currentTime = this.currentSamples > -1 && this.currentSamples < this.AviChunk.Length ? this.SamplesToTime(this.currentSamples) : DateTime.MaxValue;
						// This may replace currentSamples and currentTime with the values of the
						// frame boundary actually reached.
						this.SetCurrentPositionBySample(this.currentSamples);
					}
				}
			}
		}

		/// <summary>
		/// Длительность сэмпла медиа потока в миллисекундах (например, для аудиопотока 250 мсек)
		/// Если за один кадр записано несколько сэмплов, то количество сэмплов за кадр можно высчитать по формуле:
		/// frameLength / ((samplesPerFrame * bitsPerSample) / 8)
		/// </summary>
		public virtual int FrameDuration //msec
		{
			get
			{
				return 0;
			}
		}
        protected DateTime currentTime = DateTime.MinValue;
		public DateTime CurrentTime // Текущее время в месте предполагаемого чтения
		{
			get
			{
				return this.currentTime;
			}
			set
			{
                if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
				lock(this.DisposeLockObject)
				{
                    if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
					if (this.currentTime != value)  // Если передали другое время, то переставляем указатель
					{
						this.currentTime = value;
						// The time is converted to a sample first, and then the position snaps to
						// a frame, so CurrentTime can differ from the value assigned.
						this.currentSamples = this.TimeToSamples(this.currentTime);
						this.SetCurrentPositionBySample(this.currentSamples);
					}
				}
			}
		}

		protected int currentIndexEntryNumber = -1;

		public virtual long CurrentFramePosition
		{
			get
			{
				if (this.currentIndexEntryNumber <= -1 ||
					this.aviReader == null ||
					this.aviReader.IndexEntries == null)
				{
					return -1;
				}
				// Index offsets are corrected by DataChunkCorrectionOffset to give a position in
				// the file.
				return this.aviReader.IndexEntries[currentIndexEntryNumber].chunkOffset + this.aviReader.DataChunkCorrectionOffset;
			}
			set
			{
                if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
				lock (this.DisposeLockObject)
				{
                    if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
					// Поколхозил, чтобы не пересчитывать время и позицию
					long currenFrameOffset = value - this.aviReader.DataChunkCorrectionOffset;
					if (this.aviReader != null && this.aviReader.IndexEntries != null)
					{
						// The index is rescanned from the start only when the requested offset is
						// not already the current frame's offset.
						if (this.currentIndexEntryNumber == -1 ||
							this.aviReader.IndexEntries[this.currentIndexEntryNumber].chunkOffset != currenFrameOffset)
						{
							string streamId = this.StreamIdToStrig();
							this.currentIndexEntryNumber = -1;
							this.currentSamples = 0;
							for (int i = 0; i < this.aviReader.IndexEntries.Count; i++)
							{
								if (this.aviReader.IndexEntries[i].id.StartsWith(streamId))
								{
									if (this.aviReader.IndexEntries[i].chunkOffset >= currenFrameOffset)
                                    {
                                        this.currentIndexEntryNumber = i;
                                        break;
                                    }
                                    // This adds the samples of every frame of this stream that
                                    // lies before the requested offset. If no frame is at or after
                                    // the offset, the index stays -1.
                                    this.currentSamples += this.GetSamplesPerFrame(null, this.aviReader.IndexEntries[i].chunkLength);
								}
							}
							this.currentTime = this.SamplesToTime(currentSamples);
						}
					}
				}

			}
		}

		public int CurrentFrameSize
		{
			get
			{
				if (this.currentIndexEntryNumber <= -1 ||
					this.aviReader == null ||
					this.aviReader.IndexEntries == null)
				{
					return -1;
				}
				return this.aviReader.IndexEntries[currentIndexEntryNumber].chunkLength;
			}
		}

		public virtual bool IsCurrentFrameKey
		{
			get
			{
				// In this format every frame counts as a key frame, whatever the index flags say.
				if (this.Format == StreamFormat.Format_Video_007)
				{
					return true;
				}
				if (this.currentIndexEntryNumber <= -1 ||
					this.aviReader == null ||
					this.aviReader.IndexEntries == null)
				{
					return false;
				}
				return ((this.aviReader.IndexEntries[currentIndexEntryNumber].flags & ChunkFlag.Key) == ChunkFlag.Key);
			}
		}

		private DateTime startTime = DateTime.MinValue; //обычно начало записи указывается в файле записи

		public DateTime StartTime
		{
			get
			{
				return this.startTime;
			}
			set
			{
                if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
				lock (this.DisposeLockObject)
				{
                    if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
					if (value != this.startTime)  // Если передали другое время, то переставляем указатель
					{
						this.startTime = value;
                        // The sample position is kept, and only its wall-clock time moves with the
                        // new start.
                        this.currentTime = this.SamplesToTime(this.currentSamples);
					}
				}
			}
		}

		public DateTime LastFrameTime
		{
			get
			{
				if (AviChunk == null) return DateTime.MinValue;
				// Sample Length is the point just past the last sample, so this is the stream's
				// end time.
				return SamplesToTime(AviChunk.Length);
			}
		}

		/// <summary>
		/// Is object disposed
		/// </summary>
		public bool IsDisposed { get; private set; }

		/// <summary>
		/// Object for lock
		/// </summary>
		public object DisposeLockObject { get; private set; }

		#region Constructors

		static private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		public SharpAviReaderStream(SharpAviReader aviReader, StrlCHUNK aviChunk)
			: this(aviReader, aviChunk, 0)
		{
		}
		public SharpAviReaderStream(SharpAviReader aviReader, StrlCHUNK aviChunk, 
										  int streamSequenceNumber)
			: base()
		{
			if (aviReader == null) { throw new ArgumentNullException("aviReader"); }

			if (aviChunk == null) { throw new ArgumentNullException("aviChunk"); }

			try
			{
				// The lock object is created first because Dispose locks on it, including the
				// Dispose in the catch below.
				this.DisposeLockObject = new object();
				this.aviReader = aviReader;
				this.AviChunk = aviChunk;
				this.StreamSequenceNumber = streamSequenceNumber;
				this.RepairHeaders();
				this.InitCurrentPosition();
			}
			catch
			{
				// Errors from Dispose are swallowed so that the original constructor exception is
				// the one rethrown.
				try { this.Dispose(); }
				catch { }
				throw;
			}
		}

		#endregion


		//Поколхозил, так как формат заголовков для MPEG-4 и потоков вида "MJPG" корявый: вместо 4 первых
		//символов формата с кодом DIB (Device Independent Bitmaps, возможно, тип компрессии видео потока - таблица цветов)
		//стоят какие-то левые символы. Дело в том, что это реально так - действительно корявый формат,
		//а не в проблемах ExtractStreamFormat.ExtractStreamFormat(BitmapInfoHeader).
		protected virtual void RepairHeaders() { }

		protected string StreamIdToStrig()
		{
			// Chunk ids in an AVI index begin with the two-digit stream number, so stream 3
			// matches ids starting with "03".
			return this.StreamSequenceNumber.ToString().PadLeft(2, '0');
		}

		public virtual void InitCurrentPosition()
		{
			string streamId = this.StreamIdToStrig();
			this.currentIndexEntryNumber = -1;
			if (this.aviReader.IndexEntries != null)
			{
				for (int i = 0; i < this.aviReader.IndexEntries.Count; i++)
				{
					if (this.aviReader.IndexEntries[i].id.StartsWith(streamId))
					{
						this.currentIndexEntryNumber = i;
						break;
					}
				}
			}
			this.currentSamples = 0;
			// The position starts at sample 0 and at the first index entry of this stream. If the
			// stream has no entries, the index stays -1.
			this.currentTime = this.SamplesToTime(this.currentSamples);
		}

		/// <summary>
		/// Возвращает количество семплов, которое содержит кадр
		/// </summary>
        public virtual int GetSamplesPerFrame(byte[] frameBuffer, int frameLength)
		{
			return 0;
		}

		public virtual DateTime SamplesToTime(int sample)
		{
			int milliseconds = 0;
			try
			{
				milliseconds = this.SamplesToMilliseconds(sample);
				// AddMilliseconds throws past the DateTime range. That error, and any other, is
				// rethrown with the millisecond value attached.
				return StartTime.AddMilliseconds(milliseconds);
			}
			catch (Exception ex)
			{
				throw new DateTimeMillisecondsIsOutOfRange(milliseconds, ex);
			}
		}

		/// <summary>
		/// Переводит из количества Семплов в Миллисекунды с учетом параметров Scale и Rate, задающих скорость и точность
		/// отсчетов в семплах.
		/// </summary>
		protected virtual int SamplesToMilliseconds(int samples)
		{
            if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
			lock (this.DisposeLockObject)
			{
                if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
                if (this.AviChunk == null) { throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk")); }
				int milliseconds = 0;
				// Samples before the stream's Start are clamped, so any earlier sample maps to the
				// time of Start.
				if (samples < AviChunk.Start)
				{
					samples = AviChunk.Start;
				}

				if (AviChunk.Rate <= 0 || AviChunk.Scale <= 0)
				{
					// This is the fallback when Rate or Scale is not positive. If SamplesPerSecond
					// is 0, every sample maps to 0 ms instead of dividing by zero.
					milliseconds = this.SamplesPerSecond != 0 ? (int)(samples * 1000f / this.SamplesPerSecond) : 0;
				}
				else if ((AviChunk.Rate / AviChunk.Scale) < 1000)
				{
					// Below 1000 samples per second, the result is truncated. For example, 3
					// samples at Rate 25, Scale 1 gives 120 ms.
					milliseconds = (int)(((float)samples * AviChunk.Scale * 1000)/
							         (float)AviChunk.Rate);
				}
				else
				{
					// Adding Rate-1 before dividing pushes a partial millisecond up to the next
					// whole one. For example, samples=1, Scale=1, Rate=44100 gives 45099/44100 ≈
					// 1.02, so 1 ms instead of 0. The sum is a float, so an exact multiple such as
					// 441 samples gives 10.99998, which truncates to 10.
					milliseconds = (int)(((float)samples * AviChunk.Scale * 1000 +
									   (AviChunk.Rate-1)) / AviChunk.Rate);
				}
				return milliseconds;
			}
		}

		protected virtual int TimeToSamples(DateTime time)
		{
			// The fraction of a millisecond is dropped. A time before StartTime gives negative
			// milliseconds.
			int milliseconds = (int)(time - this.StartTime).TotalMilliseconds;
			return this.MillisecondsToSamples(milliseconds);
		}

		protected virtual int MillisecondsToSamples(int milliseconds)
		{
            if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
			lock (this.DisposeLockObject)
			{
                if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
                if (this.AviChunk == null) { throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk")); }
				//Rate/Scale Equals samples per second
				return (int)((long)milliseconds * AviChunk.Rate / 1000.0 / ((AviChunk.Scale <= 0) ? 1 : AviChunk.Scale));
			}
		}

		/// <summary>
		/// Проверяет позицию, лежит ли она в диапазоне приаилегающем к позиции данного потока.
		/// Пересечение потоков не проверяется.
		/// </summary>
		public bool ContainsPosition(long position)
		{
            if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
			lock (this.DisposeLockObject)
			{
                if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
				string streamId = this.StreamIdToStrig();
				long streamOffset = position - this.aviReader.DataChunkCorrectionOffset;
				if (this.aviReader == null)
                    throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader"));
				if (this.aviReader.IndexEntries == null)
					throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader.IndexEntries"));
				// The index is searched in order. The first entry of this stream at or after the
				// offset counts only if it starts exactly at that offset.
				AVIINDEXENTRY entry = this.aviReader.IndexEntries.Find(e => e.id.StartsWith(streamId) &&
																			!(e.chunkOffset < streamOffset));
				bool contains = entry != null && entry.chunkOffset == streamOffset;
				return contains;
			}
		}
		/// <summary>
		/// В структуре AVI файла есть запись, содержащая индексы кадров. Данный метод продвигает указатель
		/// по этому индексу, суммируя семплы пропущенных кадров данного потока, до первого кадра, к которому
		/// накоплено не меньше settableSample семплов, и обновляет текущее положение и время.
		/// </summary>
		/// <param name="settableSample">Искомый семпл</param>
		protected void SetCurrentPositionBySample(int settableSample)
		{
            if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
			lock (this.DisposeLockObject)
			{
                if (this.IsDisposed) { throw new ObjectDisposedException(MethodInfo.GetCurrentMethod().DeclaringType.Name); }
				string streamId = this.StreamIdToStrig();
				this.currentIndexEntryNumber = -1;
				int summar = 0;

				if (this.aviReader == null)
                    throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "aviReader"));
				for (int i = 0; i < this.aviReader.IndexEntries.Count; i++)
				{
					if (this.aviReader.IndexEntries[i].id.StartsWith(streamId))
					{
						// This stops at the first frame of this stream whose preceding frames
						// already hold at least the target. The position therefore snaps up to a
						// frame boundary. For example, with 1024 samples per frame, a target of
						// 3000 lands on the fourth frame with currentSamples 3072. If the target
						// is past the end, the index stays -1 and summar is the stream total.
						if (summar >= settableSample)
						{
							currentIndexEntryNumber = i;
							break;
						}
						 // With the base GetSamplesPerFrame this adds 0, so only a type that
						 // returns per-frame counts moves past the first frame.
						 summar += this.GetSamplesPerFrame(null, this.aviReader.IndexEntries[i].chunkLength);
					}
				}

				if (this.currentSamples != summar)  // Если передали другое положение, то переставляем указатель
				{
					this.currentSamples = summar;
					if (this.AviChunk == null)
                        throw new NullReferenceException(string.Format(ErrorMessages.NullReferenceExceptionMessage, "AviChunk"));
					this.currentTime = this.currentSamples > -1 && this.currentSamples < this.AviChunk.Length ? this.SamplesToTime(this.currentSamples) : DateTime.MaxValue;
				}
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			if (!this.IsDisposed)
			{
				lock (this.DisposeLockObject)
				{
					// Once the reader and chunk are cleared, Format reports Format_Unknown and
					// ExtraData returns null.
					this.IsDisposed = true;
					this.aviReader = null;
					this.AviChunk = null;
				}
			}
		}

		#endregion
	}
}
