/*
 * Interprets one recorded frame of a B-series stream and keeps its bytes in unmanaged memory
 * inherited from RawFrame. FillHead runs first: it copies the header bytes in, marshals
 * HV_FRAME_HEAD and, when the buffer is long enough, an extended video or audio header, then maps
 * the raw timestamp through sorted lists kept on a FrameStreamMP6, raising that stream's running
 * maximum. Fill then takes the payload, strips prefixes, converts ADPCM audio through
 * G726DataParser and copies the result into the same block. FrameTime, WaveFormat and Type read
 * the fields these two calls leave behind.
 */
using System;
using System.Runtime.InteropServices;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.SDK.Definitions;
using Peldatro.BSeries.SDK.MediaStream;
using Peldatro.RecordFileStreamBase;

namespace Peldatro.BSeries {
	public class MP6Frame: RawFrame {
		public static System.Type FrameHeadType = typeof( HV_FRAME_HEAD );
		public HV_FRAME_HEAD frameHead = new HV_FRAME_HEAD();
		private FrameStream frameStream;
		private int frameHeadLength;
		private DateTime firstFrameTime = DateTime.MinValue;
		public uint firstVideoFrameTimestamp;
		public uint maxVideoFrameTimestamp;
		public uint firstAudioFrameTimestamp;
		public uint maxAudioFrameTimestamp;
		private int videoTimestampPerSec;
		private int audioTimestampPerSec;
		/// <summary>
		/// Largest accepted gap, in timestamp units, between a new mapped timestamp and its sorted
		/// predecessor in GetFrameTimestamp; a larger gap is replaced by a small step.
		/// </summary>
		protected static uint FRAME_TIMESTAMP_MAX_DIFFERENT = 2500;

		public static System.Type ExtVideoFrameHeadType = typeof( EXT_FRAME_VIDEO_HEAD );
		private EXT_FRAME_VIDEO_HEAD extVideoFrameHead = new EXT_FRAME_VIDEO_HEAD();
		public EXT_FRAME_VIDEO_HEAD ExtVideoFrameHead {
			get { return extVideoFrameHead; }
		}
		private int extVideoFrameHeadLength;

		public static System.Type ExtAudioFrameHeadType = typeof( EXT_FRAME_AUDIO_HEAD );
		private EXT_FRAME_AUDIO_HEAD extAudioFrameHead = new EXT_FRAME_AUDIO_HEAD();
		public EXT_FRAME_AUDIO_HEAD ExtAudioFrameHead {
			get { return extAudioFrameHead; }
		}
		private int extAudioFrameHeadLength;

		public override FrameType Type {
			get { return frameHead.streamFlag.ToFrameType(); }
		}
		/// <summary>
		/// With a flagged extended header the timestamp difference is taken as milliseconds;
		/// otherwise it is divided by the stream's ticks per second, so 4000 ticks at 8000 per
		/// second gives 500 ms. A rate of zero returns firstFrameTime instead of dividing by zero.
		/// The subtraction is unsigned; FillHead adds the running maximum to timestamps below the
		/// first one.
		/// </summary>
		public override DateTime FrameTime {
			get {
				if( Type == FrameType.Audio ) {
					if( extAudioFrameHead.CheckExtFlag() ) {
						return firstFrameTime.AddMilliseconds( (TimeStamp - firstAudioFrameTimestamp) );
					} else {
						if( audioTimestampPerSec != 0 ) {
							return firstFrameTime.AddMilliseconds( ((double) (TimeStamp - firstAudioFrameTimestamp) / audioTimestampPerSec) * 1000 );
						} else {
							return firstFrameTime;
						}
					}
				} else {
					if( extVideoFrameHead.CheckExtFlag() ) {
						return firstFrameTime.AddMilliseconds( (TimeStamp - firstVideoFrameTimestamp) );
					} else {
						if( videoTimestampPerSec != 0 ) {
							return firstFrameTime.AddMilliseconds( ((double) (TimeStamp - firstVideoFrameTimestamp) / videoTimestampPerSec) * 1000 );
						} else {
							return firstFrameTime;
						}
					}
				}
			}
		}

		/// <summary>
		/// With firstAudioFrameTimestamp still 0 and a stream attached, the stream's own format
		/// object is returned; otherwise a new one is built from the extended audio header, or from
		/// defaults of 8000 Hz mono 2-bit ADPCM when no flagged extended header is present.
		/// </summary>
		public override WaveFormatEx WaveFormat {
			get {
				WaveFormatEx waveFmt = null;
				if( firstAudioFrameTimestamp == 0 && frameStream != null ) {
					waveFmt = frameStream.WaveFormat;
				} else {
					// defaults
					waveFmt = new WaveFormatEx();

					if( extAudioFrameHead.CheckExtFlag() ) {
						waveFmt.nSamplesPerSec = (int) extAudioFrameHead.szFrameInfo.nAudioSamples;
						waveFmt.nChannels = (short) extAudioFrameHead.szFrameInfo.nAudioChannels;
						switch( extAudioFrameHead.szFrameInfo.nAudioEncodeType ) {
							case HH_AUDIO_ENCODER.HH_AENC_G711A:
								waveFmt.wFormatTag = AudioFormatTag.WAVE_FORMAT_ALAW;
								waveFmt.wBitsPerSample = 8;
								break;
							case HH_AUDIO_ENCODER.HH_AENC_G711U:
								waveFmt.wFormatTag = AudioFormatTag.WAVE_FORMAT_MULAW;
								waveFmt.wBitsPerSample = 8;
								break;
							case HH_AUDIO_ENCODER.HH_AENC_AAC:
								waveFmt.wFormatTag = AudioFormatTag.WAVE_FORMAT_AAC;
								// AAC replaces the header's channel count with 2 and leaves
								// wBitsPerSample unset in this branch, so the byte-rate formula
								// below uses the value WaveFormatEx starts with.
								waveFmt.nChannels = 2;
								break;
							default:
								waveFmt.wFormatTag = AudioFormatTag.WAVE_FORMAT_ADPCM;
								waveFmt.wBitsPerSample = 2;
								break;
						}
					} else {
						waveFmt.nSamplesPerSec = 8000;
						waveFmt.nChannels = 1;
						waveFmt.wBitsPerSample = 2;
						waveFmt.wFormatTag = AudioFormatTag.WAVE_FORMAT_ADPCM;
					}
					// Integer arithmetic, left to right: 8000 Hz, 8 bits, 1 channel gives 8000
					// bytes per second; the 2-bit ADPCM default gives 8000*2/8*1 = 2000.
					waveFmt.nAvgBytesPerSec = waveFmt.nSamplesPerSec * (int) waveFmt.wBitsPerSample / 8 * waveFmt.nChannels;
					// Bytes per sample rounded up, times channels: 2-bit mono gives ceil(0.25)*1 =
					// 1.
					waveFmt.nBlockAlign = (short) (System.Math.Ceiling( (float) waveFmt.wBitsPerSample / 8 ) * waveFmt.nChannels);
				}
				return waveFmt;
			}
		}

		public MP6Frame() {
			frameHeadLength = Marshal.SizeOf( FrameHeadType );
			extVideoFrameHeadLength = Marshal.SizeOf( ExtVideoFrameHeadType );
			extAudioFrameHeadLength = Marshal.SizeOf( ExtAudioFrameHeadType );
		}

		/// <summary>
		/// A bufferLength of -1 means buffer holds exactly the main header. isDisposed is checked
		/// before and again inside the lock so a frame disposed while waiting is left untouched.
		/// frameStream is read at once, so it must be non-null.
		/// </summary>
		public void FillHead( byte[] buffer, FrameStream frameStream, long framePosition, int bufferLength = -1 ) {
			if( (bool)isDisposed ) return;
			lock( isDisposed ) {
				if( (bool)isDisposed ) return;
				firstFrameTime = frameStream.FirstFrameTime;
				resolution = frameStream.Resolution;
				videoFormat = frameStream.VideoFormat;
				audioFormat = frameStream.AudioFormat;
				videoEncodeType = frameStream.VideoEncodeType;
				audioEncodeType = frameStream.AudioEncodeType;
				ip = frameStream.IP;
				deviceName = frameStream.DeviceName;
				channel = frameStream.Channel;
				this.frameStream = frameStream;
				StreamPosition = framePosition;
				if( bufferLength == -1 ) {
					bufferLength = frameHeadLength;
				}
				// frame_length_max acts as a high-water mark: the unmanaged block only grows, and
				// a too-small block is freed before a larger one is allocated just below.
				if( frame_length_max < bufferLength ) {
					frame_length_max = bufferLength;
					if( contentPtr != IntPtr.Zero ) {
						Marshal.FreeHGlobal( contentPtr );
						contentPtr = IntPtr.Zero;
						contentPtrLength = 0;
					}
				}
				if( contentPtr == IntPtr.Zero ) {
					contentPtr = Marshal.AllocHGlobal( (int) frame_length_max );
					contentPtrLength = frame_length_max;
				}
				// Header bytes go into unmanaged memory first and are marshaled from there, so
				// frameHead mirrors the start of contentPtr.
				Marshal.Copy( buffer, 0, contentPtr, bufferLength );
				frameHead = (HV_FRAME_HEAD) Marshal.PtrToStructure( contentPtr, FrameHeadType );
				TimeStamp = frameHead.nTimestamp;
				// An extended header directly follows the main one; it is read only when the
				// buffer holds all of its bytes, and only the kind matching IsVideo. A flagged
				// extended header overrides TimeStamp.
				if( bufferLength > frameHeadLength ) {
					IntPtr extPtr = contentPtr + frameHeadLength;
					if( IsVideo && bufferLength >= ((frameHeadLength) + extVideoFrameHeadLength) ) {
						extVideoFrameHead = (EXT_FRAME_VIDEO_HEAD) Marshal.PtrToStructure( extPtr, ExtVideoFrameHeadType );
						if( extVideoFrameHead.CheckExtFlag() ) {
							if( videoEncodeType == 0 ) {
								videoEncodeType = (ushort) extVideoFrameHead.szFrameInfo.nVideoEncodeType;
							}
							// Дополнительный заголовок видеофрейма содержит данные, подмененяющие значения из основного заголовка видеофрейма
							TimeStamp = extVideoFrameHead.nTimestamp;
						}
					} else if( (!IsVideo && bufferLength >= ((frameHeadLength) + extAudioFrameHeadLength)) ) {
						extAudioFrameHead = (EXT_FRAME_AUDIO_HEAD) Marshal.PtrToStructure( extPtr, ExtAudioFrameHeadType );
						if( extAudioFrameHead.CheckExtFlag() ) {
							// Дополнительный заголовок аудиофрейма содержит данные, подмененяющие значения из основного заголовка аудиофрейма
							TimeStamp = extAudioFrameHead.nTimestamp;
						}
					}
				}

				if( frameStream != null && frameStream is FrameStreamMP6 ) {
					FrameStreamMP6 frameStreamMP6 = (FrameStreamMP6) frameStream;
					// In a MYAV file a FRAME_FLAG_VIA frame is relabelled FRAME_FLAG_VI, which
					// changes Type; StructureToPtr writes the change back so contentPtr and
					// frameHead agree.
					if( frameStreamMP6.fileMagicFlag == "MYAV" && frameHead.streamFlag == FRAME_TYPE.FRAME_FLAG_VIA ) {
						//  Перезапись поток, чтобы вести обращение к аудио
						frameHead.streamFlag = FRAME_TYPE.FRAME_FLAG_VI;
						Marshal.StructureToPtr( frameHead, contentPtr, true );
					}
					// Audio and video take the same steps on separate lists: map the timestamp,
					// raise the stream's shared maximum, read the first mapped value, and add the
					// maximum to a timestamp below it. Example: first 1000, maximum 65000, mapped
					// 200 gives 65200.
					if( IsAudio ) {
						audioTimestampPerSec = frameStreamMP6.AudioTimestampPerSec;
						TimeStamp = GetFrameTimestamp( frameStreamMP6.AudioFramesTimestamps, TimeStamp );
						if( TimeStamp > frameStreamMP6.maxAudioFrameTimestamp ) {
							frameStreamMP6.maxAudioFrameTimestamp = TimeStamp;
						}
						// Values[0] is the mapped value of the smallest raw key; the list is
						// non-empty because GetFrameTimestamp has just found or inserted a key.
						firstAudioFrameTimestamp = frameStreamMP6.AudioFramesTimestamps.Values[0];
						maxAudioFrameTimestamp = frameStreamMP6.maxAudioFrameTimestamp;
						if( TimeStamp < firstAudioFrameTimestamp ) {
							TimeStamp += maxAudioFrameTimestamp;
						}
					} else if( IsVideo ) {
						videoTimestampPerSec = frameStreamMP6.VideoTimestampPerSec;
						TimeStamp = GetFrameTimestamp( frameStreamMP6.VideoFramesTimestamps, TimeStamp );
						if( TimeStamp > frameStreamMP6.maxVideoFrameTimestamp ) {
							frameStreamMP6.maxVideoFrameTimestamp = TimeStamp;
						}
						firstVideoFrameTimestamp = frameStreamMP6.VideoFramesTimestamps.Values[0];
						maxVideoFrameTimestamp = frameStreamMP6.maxVideoFrameTimestamp;
						if( TimeStamp < firstVideoFrameTimestamp ) {
							TimeStamp += maxVideoFrameTimestamp;
						}
					}
				}
				// Frames whose marker fields are not 0 and 1 stop here, so length and the buffer
				// size are not updated for them.
				if( frameHead.zeroFlag != 0 || frameHead.oneFlag != 1 ) {
					// Кадр неправильный
					return;
				}

				// Full frame size is payload bytes plus main header; the block is grown to fit it
				// as above, and a new block gets the header bytes copied in again.
				length = (int) frameHead.nByteNum + frameHeadLength;
				if( frame_length_max < length ) {
					frame_length_max = length;
					if( contentPtr != IntPtr.Zero ) {
						Marshal.FreeHGlobal( contentPtr );
						contentPtr = IntPtr.Zero;
						contentPtrLength = 0;
					}
				}
				if( contentPtr == IntPtr.Zero ) {
					contentPtr = Marshal.AllocHGlobal( (int) frame_length_max );
					contentPtrLength = frame_length_max;
					Marshal.Copy( buffer, 0, contentPtr, bufferLength );
				}
			}
		}

		/// <summary>
		/// Maps raw timestamps through a SortedList of raw to mapped values. A known key returns
		/// its stored value. A new key maps to itself; if that is more than
		/// FRAME_TIMESTAMP_MAX_DIFFERENT above the predecessor's mapped value, it becomes the
		/// predecessor plus a step: the raw gap if under the limit, else the gap between the first
		/// two keys, or 1 at index 1. Example: keys 100 and 140, new key 9000 gives 140 + 40 = 180.
		/// Both callers pass TimeStamp as rawTimestamp.
		/// </summary>
		private uint GetFrameTimestamp( System.Collections.Generic.SortedList<uint, uint> framesTimestamps, uint rawTimestamp ) {
			int index = framesTimestamps.IndexOfKey( rawTimestamp );
			if( index == -1 ) {
				framesTimestamps.Add( rawTimestamp, rawTimestamp );
				index = framesTimestamps.IndexOfKey( TimeStamp );
				if( index > 0 && (framesTimestamps.Values[index] - framesTimestamps.Values[index - 1]) > FRAME_TIMESTAMP_MAX_DIFFERENT ) {
					uint diffNew = (framesTimestamps.Keys[index] - framesTimestamps.Keys[index - 1]);
					if( diffNew >= FRAME_TIMESTAMP_MAX_DIFFERENT ) {
						diffNew = (index > 1) ? (framesTimestamps.Keys[1] - framesTimestamps.Keys[0]) : 1;
					}
					framesTimestamps[TimeStamp] = framesTimestamps.Values[index - 1] + diffNew;
				}
			}
			return framesTimestamps.Values[index];
		}
		/// <summary>
		/// Must run after FillHead, since it reads nByteNum and the extended-header flags FillHead
		/// stored. length starts at nByteNum and shrinks by each prefix stripped.
		/// </summary>
		public void Fill( byte[] content ) {
			if( (bool)isDisposed ) return;
			lock( isDisposed ) {
				if( (bool)isDisposed ) return;
				int contentOffset = 0;
				length = (int) frameHead.nByteNum;
				// Если у видео-/аудиофрейма есть доп. заголовок, то удаляем его из данных фрейма
				if( IsVideo && extVideoFrameHead.CheckExtFlag() && length >= extVideoFrameHeadLength ) {
					contentOffset += extVideoFrameHeadLength;
					length -= extVideoFrameHeadLength;
				} else if( IsAudio && extAudioFrameHead.CheckExtFlag() && length >= extAudioFrameHeadLength ) {
					contentOffset += extAudioFrameHeadLength;
					length -= extAudioFrameHeadLength;
				}
				// Если видеокадр имеет формат данных H264, тогда удаление сигнатуры FFD8 из кадра
				if( IsVideo && VideoFormat == StreamFormat.H264 && length >= 4 && content[contentOffset] == 0xFF && content[contentOffset + 1] == 0xD8 && content[contentOffset + 2] == 0xFF && content[contentOffset + 3] == 0xD8 ) {
					contentOffset += 2;
					length -= 2;
				}
				// преобразует WAVE - данные в G.726
				if( IsAudio && AudioFormat == StreamFormat.ADPCM ) {
					G726DataParser g726Parser = new G726DataParser( new ArraySegment<byte>( content, contentOffset, length ) );
					length = g726Parser.DataBytesCount;
					byte[] convertedData = new byte[length];
					int i = 0;
					while( g726Parser.MoveNext() ) {
						convertedData[i++] = g726Parser.Current;
					}
					content = convertedData;
					contentOffset = 0;
				}
				if( contentPtr == IntPtr.Zero || contentPtrLength < length ) {
					if( frame_length_max < length ) {
						frame_length_max = length;
					}
					if( contentPtr != IntPtr.Zero ) {
						Marshal.FreeHGlobal( contentPtr );
						contentPtr = IntPtr.Zero;
						contentPtrLength = 0;
					}
					contentPtr = Marshal.AllocHGlobal( (int) frame_length_max );
					contentPtrLength = frame_length_max;
				}
				// Writes from the start of the block, replacing the header bytes FillHead left
				// there with payload.
				Marshal.Copy( content, contentOffset, contentPtr, length );
			}
		}
		
		public override Object Clone() {
			if( (bool)isDisposed ) return null;
			lock( isDisposed ) {
				if( (bool)isDisposed ) return null;
				MP6Frame destFrame = new MP6Frame();
				CopyTo( destFrame );
				return destFrame;
			}
		}

		/// <summary>
		/// Adds this class's header structs, timing fields and stream reference to the base copy;
		/// the FrameStream is shared by both frames. Nothing extra is copied when destFrame is
		/// another RawFrame type.
		/// </summary>
		public override void CopyTo( RawFrame destFrame ) {
			base.CopyTo( destFrame );
			if( destFrame is MP6Frame ) {
				( (MP6Frame) destFrame ).frameHead = frameHead;
				( (MP6Frame) destFrame ).extVideoFrameHead = extVideoFrameHead;
				( (MP6Frame) destFrame ).extAudioFrameHead = extAudioFrameHead;
				( (MP6Frame) destFrame ).firstFrameTime = firstFrameTime;
				( (MP6Frame) destFrame ).firstVideoFrameTimestamp = firstVideoFrameTimestamp;
				( (MP6Frame) destFrame ).videoTimestampPerSec = videoTimestampPerSec;
				( (MP6Frame) destFrame ).firstAudioFrameTimestamp = firstAudioFrameTimestamp;
				( (MP6Frame) destFrame ).audioTimestampPerSec = audioTimestampPerSec;
				( (MP6Frame) destFrame ).TimeStamp = TimeStamp;
				( (MP6Frame) destFrame ).frameStream = frameStream;
			}
		}
	}
}
