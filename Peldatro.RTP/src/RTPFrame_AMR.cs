/*
 * Extracts the speech frames from a single octet-aligned AMR packet without CRC. The first payload
 * byte is skipped, the table-of-contents bytes after it are counted by their top bit, and each
 * entry's four-bit FT field selects a fixed frame size. Each frame is written as its TOC byte with
 * the top bit and low two bits cleared, followed by its data.
 */
using System;
using VideoSource;
using Peldatro.AudioVideoFormats;
using Peldatro.SDP;
using log4net;
using System.Linq;

namespace Peldatro.RTP
{
	public class RTPFrame_AMR : RTPFrame
	{
		private static readonly ILog log = LogManager.GetLogger(typeof(RTPFrame_AMR));

		private AmrSpecificParameters amrSpecificParameters;

		public RTPFrame_AMR(ConString connParams, object specificParameters) : base(connParams)
		{
			if (specificParameters == null)
			{
				throw new FormatSpecificParametersMissingException(connParams, StreamFormat.AMR);
			}

			// A non-null argument of another type leaves this field null, and the failure surfaces
			// when Check reads it.
			amrSpecificParameters = specificParameters as AmrSpecificParameters;
		}

		public override int GetFrameContent(ref byte[] content)
		{
			int returnDataLength = 0;

			try
			{
				// The queue is neither locked nor cleared here; the single packet stays queued.
				if (Check())
				{
					byte[] rtpPacketData = packetQueue.First().Value.Data;

					int cmrLength = 1;
					// Counts bytes from index 1 while the top bit is set, plus the entry that ends
					// the list: [x, 0xBC, 0x3C, ...] gives cmrLength 2, so frame data starts at
					// index 3.
					while (cmrLength < rtpPacketData.Length && (rtpPacketData[cmrLength] & 0x80) != 0)
					{
						cmrLength++;
					}

					int frameSize;
					int payloadStartPosition = 1;
					byte tocDate;
					int ftValue;

					int dataPos = payloadStartPosition + cmrLength;

					for (int i = 0; i < cmrLength; i++)
					{
						frameSize = 0;
						
						tocDate = rtpPacketData[payloadStartPosition + i];

						// 0xBC gives (0xBC >> 3) & 0x0F = 7, a 31-byte frame headed by 0xBC & 0x7C
						// = 0x3C.
						ftValue = (tocDate >> 3) & 0x0F;

						switch (ftValue)
						{
							case 0:
								frameSize = 12;
								break;
							case 1:
								frameSize = 13;
								break;
							case 2:
								frameSize = 15;
								break;
							case 3:
								frameSize = 17;
								break;
							case 4:
								frameSize = 19;
								break;
							case 5:
								frameSize = 20;
								break;
							case 6:
								frameSize = 26;
								break;
							case 7:
								frameSize = 31;
								break;
							case 8:
								// FT 8 outputs nothing and moves the data position five bytes on;
								// unlisted values are logged and output nothing.
								dataPos += 5;
								break;
							default:
								log.Error(string.Format("Неожиданное значение FT-битов ({0}) для формата AMR аудио от устройства {1}", ftValue, connParams.ip));
								break;
						}

						if (frameSize > 0)
						{
							if (content == null || content.Length < rtpPacketData.Length - 1)
							{
								content = new byte[rtpPacketData.Length - 1];
							}

							content[returnDataLength++] = (byte)(tocDate & 0x7c);

							Buffer.BlockCopy(rtpPacketData, dataPos, content, returnDataLength, frameSize);
							returnDataLength += frameSize;
							dataPos += frameSize;
						}
					}
				}
			}
			catch (System.Threading.ThreadAbortException)
			{
			}
			catch (Exception ex)
			{
				frameError.Add(new FrameDepacketizationException(connParams, StreamFormat.AMR, timestamp, ex));
			}

			return returnDataLength;
		}

		protected override bool Check()
		{
			bool returnVal = base.Check();

			if (returnVal)
			{
				// Beyond the base checks, only octet-aligned packets without CRC are accepted, and
				// the frame must hold exactly one packet.
				if (amrSpecificParameters.OctetAlign != 1)
				{
					log.Error(string.Format("Неожиданное значение octet_align ({0}) для формата AMR аудио от устройства {1}", amrSpecificParameters.OctetAlign, connParams.ip));
					returnVal = false;
				}
				else if (amrSpecificParameters.Crc != 0)
				{
					log.Error(string.Format("Неожиданное значение crc ({0}) для формата AMR аудио от устройства {1}", amrSpecificParameters.Crc, connParams.ip));
					returnVal = false;
				}
				else if (packetQueue.Count > 1)
				{
					log.Error(string.Format("Неожиданное количество пакетов ({0}) для формата AMR аудио от устройства {1}", packetQueue.Count, connParams.ip));
					returnVal = false;
				}
			}

			return returnVal;
		}
	}
}
