/*
 * Drives one native player instance through the ExecPlayer calls: binding a window, feeding
 * frames, pausing, resuming, capturing a still and tearing down. The instance is identified by an
 * id taken from the InitPlayerSDK pool. SetPlayWndInvoke must run first, because it initializes
 * the native player on a window and opens the stream; until it sets _isInit, Resume only refreshes
 * the image. The flags _channelOpened and _streamPaused record whether the native stream is open
 * and running or paused, and Pause, Resume and Dispose read them to choose which native calls to
 * make. Start and Stop only change the status field, which PlayFrame checks to drop frames while
 * paused.
 */
using System;
using Peldatro.Player;
using Peldatro.BSeries.PlayerSDK;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Windows.Forms;
using Peldatro.CameraStream;
using VideoSource;
using System.Runtime.ExceptionServices;
using System.Drawing;
using System.IO;

namespace b900Player
{
    public class b900Player : BasePlayer
    {
        #region Variables and properties
        /// <summary>
        /// Returns IntPtr.Zero until SetPlayWndInvoke has bound a parent control.
        /// </summary>
        public override IntPtr ParentWindowHandle
        {
            get
            {
                if (parentControl != null)
                {
                    return parentControl.Handle;
                }
                return IntPtr.Zero;
            }
        }

        /// <summary>
        /// Pool id that every native call receives cast to ushort; it goes back to the pool in
        /// Dispose.
        /// </summary>
        private int _playerId;
        public int PlayerID
        {
            get { return _playerId; }
        }

        private bool visible = true;
        public override bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
            }
        }

        /// <summary>
        /// Set once SetPlayWndInvoke has initialized the native player on a window and never
        /// cleared, so later window changes only move the display.
        /// </summary>
        private bool _isInit;
        /// <summary>
        /// True while the native stream is open and running; Pause clears it and Resume or
        /// SetPlayWndInvoke sets it again.
        /// </summary>
        private bool _channelOpened;
        /// <summary>
        /// True only between a native pause and the following resume, so Dispose still stops and
        /// closes a stream that Pause left paused.
        /// </summary>
        private bool _streamPaused;

        /// <summary>
        /// Latches true at the first frame whose header streamFlag equals FRAME_FLAG_VI; earlier
        /// frames still reach the decoder but are not counted as displayed.
        /// </summary>
        private bool isIntraFrameSended;
        #endregion

        #region Constructors

        public b900Player()
        {
            // The id is reserved here, but the native player for it is created only later, in
            // SetPlayWndInvoke.
            _playerId = InitPlayerSDK.Instance.GetPlayerID();
            _status = PlayerStatus.Stop;
        }

        public b900Player(IAMVideoOptions opt, StreamInfo streamInfo)
        {
            _playerId = InitPlayerSDK.Instance.GetPlayerID();
            _status = PlayerStatus.Stop;
        }
        #endregion

        public override bool IsAudioOn
        {
            get
            {
                return base.IsAudioOn;
            }

            set
            {
                // The native SetAudio call is made only when the value actually changes, and it
                // passes the value just stored in the base.
                if (this.IsAudioOn != value)
                {
                    base.IsAudioOn = value;
                    ExecPlayer.HH5PLAYER_SetAudio((ushort)_playerId, this.IsAudioOn);
                }
            }
        }

        #region BasePlayer implementation
        /// <summary>
        /// No native call is made; Start only sets the status that PlayFrame, Pause and Resume
        /// check.
        /// </summary>
        public override void Start()
        {
            _status = PlayerStatus.Play;
        }

        /// <summary>
        /// The attribute lets this method catch access violations raised inside native calls, which
        /// are rethrown as plain exceptions naming the method; any other failure is published as a
        /// b900PlayerDisposeException.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        public override void Dispose()
        {
            try
            {
                // Stop and close are called while the stream is open, including while it is
                // paused.
                if (_channelOpened || _streamPaused)
                {
                    ExecPlayer.HH5PLAYER_StopStream((ushort)_playerId);
                    ExecPlayer.HH5PLAYER_CloseStream((ushort)_playerId);
                }
                // Buffers are cleared and the player released whether or not a stream was ever
                // opened.
                ExecPlayer.HH5PLAYER_ClearAllBuffer((ushort)_playerId);
                ExecPlayer.HH5PLAYER_ReleasePlayer((ushort)_playerId);
            }
            catch (AccessViolationException e)
            {
                throw new Exception("AccessViolationException on Dispose \r\n" + e.Message);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish
                (
                    new b900PlayerDisposeException(ex)
                );
            }
            finally
            {
                // Runs even when an access violation is rethrown, so the base cleanup always
                // happens. The id is returned to the pool only after the native player is torn down.
                InitPlayerSDK.Instance.ReleasePlayerID(_playerId);
                base.Dispose();
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public override void PlayFrame(object frameData)
        {
            try
            {
                // Frames that arrive while paused are dropped before reaching the decoder; any
                // other status, including Stop, is switched back to Play and the frame is fed.
                if (_status == PlayerStatus.Pause)
                    return;
                _status = PlayerStatus.Play;
                var frame = (b900Frame)frameData;

                // The header is read directly from the frame's unmanaged buffer, so ContentPtr
                // must point at data that starts with an HV_FRAME_HEAD.
                HV_FRAME_HEAD fH = (HV_FRAME_HEAD)System.Runtime.InteropServices.Marshal.PtrToStructure(frame.ContentPtr, typeof(HV_FRAME_HEAD));
                // Example: a frame with another flag, then one flagged FRAME_FLAG_VI, then another
                // gives counts 0, 1, 2, because after the latch every frame counts.
                if (isIntraFrameSended || (fH.streamFlag == constant.FRAME_FLAG_VI))
                {
                    isIntraFrameSended = true;
                    displayedFramesCount++;
                }

                // Every frame that passed the pause check is fed here, whether it was counted or
                // not.
                ExecPlayer.HH5PLAYER_PutDecStreamDataEx((ushort)_playerId, frame.ContentPtr, frame.Length, frame.videoType, frame.pHHAV_INFO);
            }
            catch (AccessViolationException e)
            {
                throw new Exception("AccessViolationException on PlayFrame \r\n" + e.Message);
            }
            catch
            {
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public override void Pause()
        {
            try
            {
                // From Stop or an existing Pause only the status changes, so a second Pause makes
                // no native call.
                if (_status == PlayerStatus.Stop || (_status == PlayerStatus.Pause))
                {
                    _status = PlayerStatus.Pause;
                    return;
                }
                // The native pause is issued only on an open, running stream; it leaves
                // _channelOpened false and _streamPaused true, the pair that Resume and Dispose
                // look for.
                if (_channelOpened)
                {
                    ExecPlayer.HH5PLAYER_Pause((ushort)_playerId);
                    _channelOpened = false;
                    _streamPaused = true;
                }

                _status = PlayerStatus.Pause;
            }
            catch (AccessViolationException e)
            {
                throw new Exception("AccessViolationException on Pause \r\n" + e.Message);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish
                (
                    new b900PlayerChangeStateException("pause", ex)
                );
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public override void Resume()
        {
            try
            {
                // While already playing, or before SetPlayWndInvoke has initialized the player,
                // Resume only redraws the current image and leaves the status unchanged.
                if ((_status == PlayerStatus.Play) || !_isInit)
                {
                    ExecPlayer.HH5PLAYER_UpDateImage((ushort)_playerId);
                    return;
                }

                // A stream paused natively is resumed and its buffers cleared before the flags are
                // set back to open and not paused; from Stop with an open stream, only the redraw
                // and status change happen.
                if (!_channelOpened)
                {
                    ExecPlayer.HH5PLAYER_Resume((ushort)_playerId);
                    ExecPlayer.HH5PLAYER_ClearAllBuffer((ushort)_playerId);
                    _channelOpened = true;
                    _streamPaused = false;
                }
                ExecPlayer.HH5PLAYER_UpDateImage((ushort)_playerId);
                _status = PlayerStatus.Play;
            }
            catch (AccessViolationException e)
            {
                throw new Exception("AccessViolationException on Resume \r\n" + e.Message);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish
                (
                    new b900PlayerChangeStateException("resume", ex)
                );
            }
        }

        /// <summary>
        /// The native stream stays open; PlayFrame turns this status back to Play on the next frame
        /// it receives.
        /// </summary>
        public override void Stop()
        {
            _status = PlayerStatus.Stop;
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void SetPlayWndInvoke(IntPtr handle)
        {
            try
            {
                base.SetPlayWndInvoke(handle);

                // rc holds the result of the last native call made, and only that result decides
                // whether parentControl is read again at the end.
                Int32 rc = 0;

                //player has already been initialized
                if (
                    (parentControl != null)
                    &&
                    (!parentControl.IsDisposed)
                    &&
                    (!parentControl.Disposing)
                    &&
                    handle == parentControl.Handle
                    &&
                    this._isInit
                    )
                {
                    // The same live window as before, with the player already initialized, needs
                    // nothing redone.
                    return;
                }

                // The first call that gets here initializes the player on the window and opens the
                // stream; if the handle belongs to no control in this process, Control.FromHandle
                // returns null and initialization waits for a later call.
                if (!_isInit)
                {
                    parentControl = Control.FromHandle(handle);
                    if (parentControl != null)
                    {
                        rc = ExecPlayer.HH5PLAYER_InitPlayer((ushort)_playerId, handle);

                        if (!_channelOpened)
                        {
                            rc = ExecPlayer.HH5PLAYER_OpenStream((ushort)_playerId);
                        }
                        _channelOpened = true;
                        _isInit = true;
                    }
                }
                // This runs on every call that gets this far, so a later call with a new handle
                // moves the display to that window without initializing again.
                rc = ExecPlayer.HH5PLAYER_SetDisplayhWnd((ushort)_playerId, handle);
                _status = PlayerStatus.Play;
                // The stream is opened here whenever it is not marked open at this point, for
                // example on a first call whose handle had no control.
                if (!_channelOpened)
                {
                    rc = ExecPlayer.HH5PLAYER_OpenStream((ushort)_playerId);
                    _channelOpened = true;
                }
                // Example: if the last native call returned 0, parentControl is read again from
                // the handle; a nonzero result keeps whatever the init branch set.
                if (rc == 0)
                {
                    //task is ok
                    parentControl = Control.FromHandle(handle);
                }

            }
            catch (AccessViolationException e)
            {
                throw new Exception("AccessViolationException on SetPlayWndInvoke \r\n" + e.Message);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish
                (
                    new b900PlayerPlayWndSetException(ex)
                );
            }
        }

        [HandleProcessCorruptedStateExceptions]
        public override Bitmap GetPicture()
        {
            Bitmap bitmap = null;
            Int32 length = 0;
            IntPtr dataOfImagePtr = IntPtr.Zero;
            try
            {
                // The native capture returns a pointer and a byte length for an encoded image; the
                // bytes are copied into a managed array so that Image.FromStream can decode them.
                HHERR_CODE result = wrapperPlayer.HH5PLAYER_CaptureOnePicture(
                    (UInt16)_playerId,
                    out dataOfImagePtr,
                    out length);

                // A failed capture or a zero length leaves bitmap null, so callers must handle a
                // null result.
                if (result == HHERR_CODE.HHERR_NOERROR && length > 0)
                { 
                    var dataOfImage = new byte[length];
                    System.Runtime.InteropServices.Marshal.Copy(dataOfImagePtr, dataOfImage, 0, dataOfImage.Length);
                    using (MemoryStream ms = new MemoryStream(dataOfImage, 0, dataOfImage.Length))
                    {
                        // The decoded image is copied into a bitmap that does not depend on the
                        // stream, so the stream can be disposed here.
                        using (Image img = Image.FromStream(ms))
                        {
                            bitmap = new Bitmap(img);
                        }
                    }

                } 
            }

            catch (AccessViolationException e)
            {
                throw new Exception("AccessViolationException on GetPicture \r\n" + e.Message);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return bitmap;
        }

        #endregion
    }
}
