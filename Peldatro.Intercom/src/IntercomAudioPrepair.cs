/*
 * Reads an audio file, decides whether it has to be converted, and converts it frame by frame into
 * PCMU frames held in memory. The result can then be normalized in volume, cut to a byte range,
 * saved as a file, or exported as raw bytes or decoded 16-bit samples. Both reading methods open
 * the file through SourceStream and fall back to FrameStreamFFmpeg when the container type is
 * unknown. Every read failure leaves as a ReadAudioFileException. PrepairFile fills
 * _outAudioFrames and _outStreamInfo, which SetVolume, Save, SaveFragment and the GetPreparedAudio
 * methods read. SelectFragment must succeed before SaveFragment. CancelPreparation sets a flag
 * that PrepairFile checks between frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using Peldatro.CameraStream;
using Peldatro.FFmpegWrapper;
using Peldatro.RecordFileStream;
using Peldatro.RecordFileStreamBase;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries;

namespace Peldatro.Intercom
{
    public class IntercomAudioPrepair : IDisposable
    {
        /// <summary>
        /// Set by CancelPreparation and cleared at the start of each PrepairFile.
        /// </summary>
        private bool _cancelled;
        /// <summary>
        /// Filled by PrepairFile. _outStreamInfo is also the format that Save and SaveFragment hand
        /// to the writer.
        /// </summary>
        private StreamInfo _inStreamInfo,
                           _outStreamInfo;
        /// <summary>
        /// Converted frames in file order. Dispose sets it to null.
        /// </summary>
        private List<RawFrame> _outAudioFrames;
        /// <summary>
        /// _outAudioByteNum is the sum of the prepared frame lengths. _inAudioByteNum is the source
        /// stream's TotalBytes. Both feed the size line of FormatConversionInfo.
        /// </summary>
        private int _outAudioByteNum, 
                    _inAudioByteNum;
        private long _inDuration;

        /// <summary>
        /// Stays true if CheckPreparationNeeded throws, because it is only cleared after the file
        /// has been read.
        /// </summary>
        public bool IsPreparationNeeded { get; private set; }
        public bool IsFilePrepared { get; private set; }
        public int BytesPerSample { get; private set; }
        /// <summary>
        /// Example: 8 bits at 8000 Hz gives 1 * 8000 / 1000 = 8 bytes per ms. The channel count is
        /// not part of the formula.
        /// </summary>
        public int BytesPerMillisec { get; private set; }
        public string[] FormatConversionInfo { get; private set; }
        public int TotalBytes { get { return _outAudioByteNum; } }
        /// <summary>
        /// Defaults to 102400. A source whose TotalBytes reaches this value is marked as needing
        /// preparation.
        /// </summary>
        public int MaxUploadSize { get; set; }
        /// <summary>
        /// Holds the path as written, including any ".wav" that SaveFragment appended.
        /// </summary>
        public string LastSavedFragment { get; private set; }

        public bool PreparationCancelled
        {
            get { return _cancelled; }
        }

        public IntercomAudioPrepair()
        {
            MaxUploadSize = 102400;
            BytesPerSample = 0;
            BytesPerMillisec = 0;
            _outAudioFrames = new List<RawFrame>();
            LastSavedFragment = null;

            IsFilePrepared = false;
            _cancelled = false;
        }

        /// <summary>
        /// Casing PrepairFile to stop
        /// </summary>
        public void CancelPreparation()
        {
            // Only sets the flag. PrepairFile returns false at its next check.
            _cancelled = true;
        }

        /// <summary>
        /// Gathers the stream's format details when a stream exists and disposes it, so callers can
        /// simply throw the result.
        /// </summary>
        private static ReadAudioFileException CreateReadException(string source, FrameStream stream, Exception ex)
        {
            if (stream == null) { return new ReadAudioFileException(source, null, default(StreamFormat), 0, ex); }
            ReadAudioFileException error = new ReadAudioFileException(source, stream.WaveFormat, stream.AudioFormat, stream.TotalBytes, ex);
            stream.Dispose();
            return error;
        }

        /// <summary>
        /// R端fen ob Audio-Datei konvertiert werden muss.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="desiredChannels"></param>
        /// <param name="desiredBitsPerSample"></param>
        /// <param name="desiredSamplesPerSec"></param>
        /// <returns>R端ckgabe true: Datei muss konvertiert werden</returns>
        public bool CheckPreparationNeeded(string fileName, int desiredChannels, int desiredBitsPerSample, int desiredSamplesPerSec)
        {
            // Starts as true so that a failure before the comparison leaves the file marked as
            // needing work.
            IsPreparationNeeded = true;
            FrameStream stream = null;
            try
            {
                // Any other FrameStreamException is rethrown below and caught by the inner
                // handler, so it also leaves as a ReadAudioFileException.
                stream = SourceStream.CreateFrameStream(new FileInfo(fileName), DateTime.Now, false, false, false, false);
                stream.Open();
                _inDuration = stream.Duration;
            }
            catch (FrameStreamException fsex)
            {
                try
                {
                    if (fsex.InnerException != null && (fsex.InnerException as UnknownContainerTypeException) != null)
                    {
                        stream = new FrameStreamFFmpeg(fileName);
                        stream.Open();
                        _inDuration = stream.Duration;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    // The stream may still be null here if creating it failed; the error is then
                    // reported without stream details.
                    throw CreateReadException("IntercomAudioPrepair.CheckPreparationNeeded", stream, ex);
                }
            }
            catch (Exception ex)
            {
                throw CreateReadException("IntercomAudioPrepair.CheckPreparationNeeded", stream, ex);
            }
            // A stream without a WaveFormat has no usable audio. This is reported as a read error.
            if (stream.WaveFormat == null)
            {
                ReadAudioFileException error = new ReadAudioFileException("IntercomAudioPrepair.CheckPreparationNeeded", stream.WaveFormat, stream.AudioFormat, stream.TotalBytes);
                stream.Dispose();
                throw error;
            }
            IsPreparationNeeded = false;

            // No conversion is needed only when the source is already PCMU with exactly the wanted
            // channels, bits and rate, and is smaller than MaxUploadSize. Example: a PCMU mono
            // 8-bit 8000 Hz file of 50000 bytes, with 1/8/8000 wanted, gives false. The same file
            // at 120000 bytes gives true.
            if (stream.AudioFormat != Peldatro.AudioVideoFormats.StreamFormat.PCMU ||
                stream.WaveFormat.nChannels != desiredChannels ||
                stream.WaveFormat.wBitsPerSample != desiredBitsPerSample ||
                stream.WaveFormat.nSamplesPerSec != desiredSamplesPerSec ||
                stream.TotalBytes >= MaxUploadSize)
            {
                IsPreparationNeeded = true;
            }

            // The stream is disposed here on the normal path. The exception paths above dispose
            // it before throwing.
            stream.Dispose();
            stream = null;
            return IsPreparationNeeded;
        }

        /// <summary>
        /// Builds five display lines: format, channels, sample rate, bit rate and size, each shown
        /// as input -&gt; output.
        /// </summary>
        private void CreateFormatConversionInfo()
        {
            string bitrateIn, channelsIn, channelsOut;
            if (FormatConversionInfo == null)
            {
                // The array is created once and overwritten by later preparations.
                FormatConversionInfo = new string[5];
            }
            // incoming stream info
            int bitrate = _inStreamInfo.AudioBitsPerSample * _inStreamInfo.AudioSamplesPerSec / 1000;
            // Integer kbit/s, for example 16 * 44100 / 1000 = 705. A product of 0 is shown as
            // Variable.
            bitrateIn = (bitrate == 0) ? "Variable" : bitrate.ToString() + " kBit/sec";
            switch (_inStreamInfo.AudioChannels)
            {
                case 1:
                    channelsIn = "1 (mono)";
                    break;
                case 2:
                    channelsIn = "2 (stereo)";
                    break;
                default:
                    channelsIn = _inStreamInfo.AudioChannels.ToString();
                    break;
            }
            // outcoming stream info
            channelsOut = "";
            switch (_outStreamInfo.AudioChannels)
            {
                case 1:
                    channelsOut = "1 (mono)";
                    break;
                case 2:
                    channelsOut = "2 (stereo)";
                    break;
                default:
                    // For channel counts other than 1 or 2, this prints the output channel count.
                    channelsOut = _outStreamInfo.AudioChannels.ToString();
                    break;
            }
            FormatConversionInfo[0] = " " + _inStreamInfo.AudioFormat + " -> " + _outStreamInfo.AudioFormat;
            FormatConversionInfo[1] = " " + channelsIn + " -> " + channelsOut;
            FormatConversionInfo[2] = " " + _inStreamInfo.AudioSamplesPerSec + " -> " + _outStreamInfo.AudioSamplesPerSec;
            FormatConversionInfo[3] = " " + bitrateIn + " -> " + (_outStreamInfo.AudioBitsPerSample * _outStreamInfo.AudioSamplesPerSec / 1000) + " kBit/sec";
            // Integer division truncates, so 1500 bytes shows as 1 kB.
            FormatConversionInfo[4] = " " + _inAudioByteNum / 1024 + " kB -> " + _outAudioByteNum / 1024 + " kB";
        }
        /// <summary>
        /// Liest und konvertiert das Audiofile.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="desiredChannels"></param>
        /// <param name="desiredBitsPerSample"></param>
        /// <param name="desiredSamplesPerSec"></param>
        /// <returns>Erfolgreiche konvertierung</returns>
        public bool PrepairFile(string fileName, int desiredChannels, int desiredBitsPerSample, int desiredSamplesPerSec)
        {
            // Resets all per-file state, so frames from an earlier preparation are dropped even if
            // this call fails. BytesPerSample is 1 for 8 bits and 2 for 16 bits.
            RawFrame inFrame = null;
            bool getNextFrame = false;
            BytesPerSample = desiredBitsPerSample / 8;
            BytesPerMillisec = BytesPerSample * desiredSamplesPerSec / 1000;

            _outAudioFrames.Clear();
            _outAudioByteNum = 0;
            IsFilePrepared = false;
            _cancelled = false;
            FrameStream stream = null;
            try
            {
                stream = SourceStream.CreateFrameStream(new FileInfo(fileName), DateTime.Now, false, false, false, false);
                stream.Open();
                _inDuration = stream.Duration;
            }
            catch (FrameStreamException fsex)
            {
                try
                {
                    if (fsex.InnerException != null && (fsex.InnerException as UnknownContainerTypeException) != null)
                    {
                        stream = new FrameStreamFFmpeg(fileName);
                        stream.Open();
                        _inDuration = stream.Duration;
                    }
                    else
                    {
                        throw;
                    }
                }
                catch (Exception ex)
                {
                    throw CreateReadException("IntercomAudioPrepair.PrepairFile", stream, ex);
                }
            }
            catch (Exception ex)
            {
                throw CreateReadException("IntercomAudioPrepair.PrepairFile", stream, ex);
            }
            // Cancellation is checked after opening and before the conversion pipe is built.
            if (_cancelled) { stream.Dispose(); return false; }
            if (stream.WaveFormat == null)
            {
                ReadAudioFileException error = new ReadAudioFileException("IntercomAudioPrepair.PrepairFile", stream.WaveFormat, stream.AudioFormat, stream.TotalBytes);
                stream.Dispose();
                throw error;
            }
            PrepareAudioPipe pipe = null;
            try
            {
                // source format
                _inStreamInfo = new StreamInfo();
                if (stream is FrameStreamMP6)
                {
                    _inStreamInfo.AudioFormat = ((stream as FrameStreamMP6).AudioFormat);
                }
                else
                {
                    _inStreamInfo.AudioFormat = stream.AudioFormat;
                }
                _inStreamInfo.AudioBitsPerSample = (int)stream.WaveFormat.wBitsPerSample;
                _inStreamInfo.AudioChannels = (int)stream.WaveFormat.nChannels;
                _inStreamInfo.AudioSamplesPerSec = stream.WaveFormat.nSamplesPerSec;
                _inAudioByteNum = (int)stream.TotalBytes;
                _outAudioByteNum = 0;
                // The first audio frame is read before the pipe exists, so that MP4 codec extra
                // data can go into the input stream info.
                inFrame = stream.GetFrameBlank();
                getNextFrame = stream.GetFirstFrame(inFrame, FrameType.Audio);
                if (inFrame is MP4Frame)
                {
                    _inStreamInfo.AudioCodecExtraData = inFrame.AudioCodecExtraData;
                }
                // desired format
                _outStreamInfo = new StreamInfo();
                // Output is always PCMU. AudioBitrate is bits times rate, for example 8 * 8000 =
                // 64000.
                _outStreamInfo.AudioFormat = Peldatro.AudioVideoFormats.StreamFormat.PCMU;
                _outStreamInfo.AudioBitrate = (uint)(desiredBitsPerSample * desiredSamplesPerSec);
                _outStreamInfo.AudioBitsPerSample = desiredBitsPerSample;
                _outStreamInfo.AudioChannels = desiredChannels;
                _outStreamInfo.AudioSamplesPerSec = desiredSamplesPerSec;
                pipe = new PrepareAudioPipe(new PrepareAudioPipeParameters(_inStreamInfo, _outStreamInfo) { inStreamInfo = _inStreamInfo, outStreamInfo = _outStreamInfo });
            }
            catch (Exception ex)
            {
                stream.Dispose();
                throw new AudioPipeInitException("IntercomAudioPrepair.PrepairFile", _inStreamInfo, _outStreamInfo, ex);
            }
            try
            {
                while (getNextFrame)
                {
                    // The return runs the finally, which disposes the stream and pipe. Frames
                    // gathered so far stay in the list, and IsFilePrepared stays false.
                    if (_cancelled) { return false; }
                    if (inFrame is MP4Frame)
                    {
                        // For MP4 frames, the managed Content is copied each time into a fresh
                        // unmanaged buffer, and the previous buffer is freed first. The finally
                        // frees the last one.
                        if (inFrame.ContentPtr != IntPtr.Zero) { Marshal.FreeHGlobal(inFrame.ContentPtr); inFrame.ContentPtr = IntPtr.Zero; }
                        if (inFrame.Content != null) { inFrame.ContentPtr = Marshal.AllocHGlobal(inFrame.Frame_Length); }
                        Marshal.Copy(inFrame.Content, 0, inFrame.ContentPtr, inFrame.Frame_Length);
                    }
                    // One input frame can produce zero, one or several encoded frames. Each row of
                    // Frames holds a start offset into Content and a length.
                    if (pipe.PrepareFrame(inFrame.Frame_Ptr, inFrame.Frame_Length) && pipe.EncodedFrames != null)
                    {
                        byte[] preparedFrame = pipe.EncodedFrames.Content;
                        // Example: a row {320, 160} gives start 320 and stop 480, so 160 bytes are
                        // copied into a new frame.
                        for (int i = 0; i < pipe.EncodedFrames.FramesCount; i++)
                        {
                            int start = pipe.EncodedFrames.Frames[i, 0];
                            int stop = start + pipe.EncodedFrames.Frames[i, 1];
                            RawFrame outputFrame = new RawFrame();
                            int length = stop - start;
                            // A non-positive length yields an empty frame, which adds nothing to
                            // the byte count.
                            outputFrame.Content = new byte[length > 0 ? length : 0];
                            outputFrame.Length = outputFrame.Content.Length;
                            Buffer.BlockCopy(preparedFrame, start, outputFrame.Content, 0, outputFrame.Content.Length);
                            outputFrame.Type = FrameType.Audio;
                            // Every output frame from one input frame carries that input frame's
                            // time values.
                            outputFrame.FrameTime = inFrame.FrameTime;
                            outputFrame.TimeStamp = inFrame.TimeStamp;
                            _outAudioFrames.Add(outputFrame);
                            _outAudioByteNum += outputFrame.Length;
                        }

                    }
                    // goto next frame
                    getNextFrame = stream.GetNextFrame(inFrame, FrameType.Audio);
                }
                // format-conversion-summary
                CreateFormatConversionInfo();
                // True only if the conversion produced at least one byte.
                IsFilePrepared = (_outAudioByteNum > 0);
            }
            catch (Exception ex)
            {
                throw new ConvertAudioFileException("IntercomAudioPrepair.PrepairFile", _inStreamInfo, _outStreamInfo, ex);
            }
            finally
            {
                // Cleanup errors are wrapped as AudioPipeDeInitException and replace any exception
                // already leaving the try.
                try
                {
                    if (inFrame is MP4Frame && inFrame.ContentPtr != IntPtr.Zero) { Marshal.FreeHGlobal(inFrame.ContentPtr); inFrame.ContentPtr = IntPtr.Zero; }
                    stream.Dispose();
                    stream = null;
                    pipe.Dispose();
                    pipe = null;
                }
                catch (Exception ex)
                {
                    throw new AudioPipeDeInitException("IntercomAudioPrepair.PrepairFile", _inStreamInfo, _outStreamInfo, ex);
                }
            }
            return _outAudioByteNum > 0;
        }

        public void SetVolume(double pct)
        {
            // Values outside 0..100 and an empty or disposed frame list leave the audio unchanged.
            if (pct < 0 || pct > 100) { return; }
            if (_outAudioFrames == null) { return; }
            if (_outAudioFrames.Count == 0) { return; }
            try
            {
                short maxVal = 0;
                List<short[]> frames500ms = new List<short[]>(_outAudioFrames.Count);
                foreach (var outAudioFrame in _outAudioFrames)
                {
                    // Content is read as 16-bit samples. An odd length rounds up, and the last
                    // sample then gets only the frame's final byte. The array has at least one
                    // element.
                    short[] frame500ms = new short[(int) Math.Max(Math.Ceiling(outAudioFrame.Length/2d), 1)];
                    Buffer.BlockCopy(outAudioFrame.Content, 0, frame500ms, 0, outAudioFrame.Length);
                    frames500ms.Add(frame500ms);
                    for (int j = 0; j < frame500ms.Length; j++)
                    {
                        // Only positive samples set the peak. Negative samples are scaled by the
                        // same factor and only limited to the 16-bit range.
                        if (maxVal < frame500ms[j]) { maxVal = frame500ms[j]; }
                    }
                }
                // maxVal zwischen -32768 und 32767
                double userVolume = pct*/*short*/32767/100;
                double maxCoeff = userVolume/maxVal;
                // Peaks below 256 are treated as too quiet to scale, and the data stays as it is.
                if (maxVal < 256) { return; }
                for (int i = 0; i < _outAudioFrames.Count; i++)
                {
                    for (int j = 0; j < frames500ms[i].Length; j++)
                    {
                        double scaled = frames500ms[i][j] * maxCoeff;
                        if (scaled < short.MinValue) { scaled = short.MinValue; }
                        frames500ms[i][j] = (short)scaled;
                        // Positive samples are capped at the target peak.
                        if (frames500ms[i][j] > userVolume) { frames500ms[i][j] = (short)userVolume; }
                    }
                    // Writes back into the same Content arrays, so the change is in place and a
                    // later call scales the already scaled data.
                    Buffer.BlockCopy(frames500ms[i], 0, _outAudioFrames[i].Content, 0, _outAudioFrames[i].Length);
                }
            }
            catch (Exception ex)
            {
                throw new AudioVolumeCorrectionException("IntercomAudioPrepair.SetVolume", ex);
            }
        }

        /// <summary>
        /// Audiodatei speichern (wav)
        /// </summary>
        /// <returns></returns>
        public bool Save(string file)
        {
            // Writes every prepared frame with the output format. ".wav" is appended when the name
            // has no extension. Returns true or throws AudioFragmentSaveException.
            try
            {
                if (String.IsNullOrEmpty(Path.GetExtension(file))) { file += ".wav"; }
                FFmpegFileWriter writer = new FFmpegFileWriter(file, new AudioVideoParameters(_outStreamInfo));
                foreach (RawFrame audioFrame in _outAudioFrames)
                {
                    writer.WriteAudioFrame(audioFrame);
                }
                writer.CloseFile();
                writer.Dispose();
            }
            catch (Exception ex)
            {
                throw new AudioFragmentSaveException("IntercomAudioPrepair.Save", ex);
            }
            return true;
        }

        /// <summary>
        /// Audiofragment speichern (wav)
        /// </summary>
        /// <returns></returns>
        public bool SaveFragment(string file)
        {
            // Writes only the bytes from _selectedStartIdx up to, but not including,
            // _selectedStopIdx, counted over the concatenated frames. accByte is the offset where
            // the current frame starts.
            try
            {
                if (String.IsNullOrEmpty(Path.GetExtension(file))) { file += ".wav"; }
                FFmpegFileWriter writer = new FFmpegFileWriter(file, new AudioVideoParameters(_outStreamInfo));

                int accByte = 0;
                foreach (RawFrame audioFrame in _outAudioFrames)
                {
                    // This is the frame that straddles the start: only the part from the start
                    // index up to the frame end or the stop index is written.
                    if (accByte + audioFrame.Length > _selectedStartIdx && accByte < _selectedStartIdx)
                    {   // needs crop (first frame)
                        // Example with 1000-byte frames, start 1500 and stop 3200: frame 0 is
                        // skipped; frame 1 has copyStart 500 and copyLength min(1000, 2200) - 500
                        // = 500; frame 2 is written whole; frame 3 gets 200 bytes and the loop
                        // ends.
                        int copyStart = _selectedStartIdx - accByte;
                        int copyLength = Math.Min(audioFrame.Length, _selectedStopIdx - accByte) - copyStart;
                        byte[] copiedFrame = new byte[copyLength];
                        Buffer.BlockCopy(audioFrame.Content, copyStart, copiedFrame, 0, copyLength);
                        RawFrame newAudioFrame = new RawFrame();
                        newAudioFrame.Content = copiedFrame;
                        newAudioFrame.Length = copyLength;
                        newAudioFrame.TimeStamp = audioFrame.TimeStamp;
                        writer.WriteAudioFrame(newAudioFrame);
                    }
                    else if (accByte + audioFrame.Length > _selectedStopIdx && accByte < _selectedStopIdx)
                    {   // needs crop (last frame)
                        // Copies from the frame start up to the stop offset, then breaks because
                        // nothing later can be inside the range.
                        int copyLength = _selectedStopIdx - accByte;
                        byte[] copiedFrame = new byte[copyLength];
                        Buffer.BlockCopy(audioFrame.Content, 0, copiedFrame, 0, copyLength);
                        RawFrame newAudioFrame = new RawFrame();
                        newAudioFrame.Content = copiedFrame;
                        newAudioFrame.Length = copyLength;
                        newAudioFrame.TimeStamp = audioFrame.TimeStamp;
                        writer.WriteAudioFrame(newAudioFrame);
                        break;
                    }
                    else
                    {   // includes complete frame
                        // Whole frames are written only when they start inside the range. A start
                        // on an exact frame boundary lands here rather than in the crop branch.
                        if (accByte >= _selectedStartIdx && accByte < _selectedStopIdx)
                            writer.WriteAudioFrame(audioFrame);
                    }
                    accByte += audioFrame.Length;
                }

                writer.CloseFile();
                writer.Dispose();
                LastSavedFragment = file;
            }
            catch (Exception ex)
            {
                throw new AudioFragmentSaveException("IntercomAudioPrepair.SaveFragment", ex);
            }
            return true;
        }

        /// <summary>
        /// Concatenates the prepared frames into one array sized by _outAudioByteNum. Frames
        /// without content are skipped.
        /// </summary>
        public byte[] GetPreparedAudio_byte()
        {
            int accByte = 0;
            byte[] audio = new byte[_outAudioByteNum];
            foreach (RawFrame audioFrame in _outAudioFrames)
            {
                if (audioFrame.Content != null && audioFrame.Length > 0)
                {
                    Buffer.BlockCopy(audioFrame.Content, 0, audio, accByte, audioFrame.Length);
                    accByte += audioFrame.Length;
                }
            }
            return audio;
        }

        public Int16[] GetPreparedAudio_short()
        {
            int accSample = 0;
            // The prepared audio is µ-law, one byte a sample; the caller gets it decoded to 16 bits.
            Int16[] audio = new Int16[_outAudioByteNum];
            foreach (RawFrame audioFrame in _outAudioFrames)
            {
                if (audioFrame.Content != null && audioFrame.Length > 0)
                {
                    for (int i = 0; i < audioFrame.Length; i++)
                        audio[accSample++] = NAudio.Codecs.MuLawDecoder.MuLawToLinearSample(audioFrame.Content[i]);
                }
            }
            return audio;
        }


        /// <summary>
        /// Returns a new two-element array on each call. It is {-1, -1} until SelectFragment
        /// succeeds.
        /// </summary>
        public int[] FragmentSelectionPos
        {
            get { return new int[] { _selectedStartIdx, _selectedStopIdx }; }
        }
        private int _selectedStartIdx = -1, _selectedStopIdx = -1;
        /// <summary>
        /// Ausschneiden eines Fragments
        /// </summary>
        /// <param name="startIdx">Startposition</param>
        /// <param name="stopIdx">Endposition</param>
        /// <param name="idxOnByte">Indizes in Bytes sind ansonsten in Millisekunden</param>
        /// <returns>Auschneiden erfolgreich</returns>
        public bool SelectFragment(int startIdx, int stopIdx, bool idxOnByte)
        {
            // Rejects negative indices and empty or reversed ranges, and keeps the previous
            // selection in that case. Both branches store the indices as given, and SaveFragment
            // treats them as byte offsets, with stop exclusive.
            if (startIdx < 0 || stopIdx < 0)
                return false;
            if (startIdx >= stopIdx) { return false; }
            if (idxOnByte)
            {
                _selectedStartIdx = startIdx;
                _selectedStopIdx = stopIdx;
            }
            else
            {
                // The wave view gives sample positions; a prepared µ-law sample is one byte.
                _selectedStartIdx = startIdx;
                _selectedStopIdx = stopIdx;
            }
            return true;
        }

        public void Dispose()
        {
            // After this, SetVolume returns early because the list is null.
            if (_outAudioFrames != null)
            {
                _outAudioFrames.Clear();
                _outAudioFrames = null;
            }
        }
    }
}
