/*
 * Hosts a DirectShow filter graph inside a WinForms control, builds it from a custom frame source
 * filter, and pushes frames into it. CreateFrameGraph wires the source's video pin through an
 * optional decoder filter into the OSD grabber, renders the grabber and audio outputs, and routes
 * graph events to this control's window. SetDisplayControl then attaches the video window to a
 * parent control and keeps it scaled on resize. Start, Stop and Pause set the requested state that
 * SendFrame checks, and SendFrame marshals each frame onto this control's thread. ClearAll
 * releases every COM object; Dispose stops, detaches and then calls ClearAll.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DirectShowLib;

using Microsoft.ApplicationBlocks.ExceptionManagement;

using Peldatro.DirectShowFilterInterfaces;
using VideoSource;
using Peldatro.CameraStream;

namespace Peldatro.DirectShow
{
	public class VideoGraph : Control
	{
		#region Variable

		/// <summary>
		/// Checked at each checkpoint in CreateFrameGraph; once true, graph building returns at the
		/// next check, and the finally block still releases the temporary pins.
		/// </summary>
		private bool isNotUsed = false;
		public bool IsNotUsed
		{
			get
			{
				return isNotUsed;
			}
			set
			{
				isNotUsed = value;
			}
		}

		/// <summary>
		/// WM_APP + 1, passed to SetNotifyWindow so graph events arrive in WndProc as this message.
		/// </summary>
		protected const int WM_GRAPHNOTIFY = 0x8001;

		public delegate void ConnectedToParentControl(Control parent);
		public delegate void DisconnectedFromParentControl(Control parent);
		
		protected static object graphBuilderBlockObject = new object();
        public object syncObject = new object();

		private bool disposing = false;
        public bool Disposing
        {
            get
            {
                return disposing;
            }
        }

		protected StreamInfo streamInfo;
        protected AudioVideoStreamParameters audioVideoParameters;

		/// <summary>
		/// CLSID used with Type.GetTypeFromCLSID to create the frame source filter; creation fails
		/// if no COM class is registered under it.
		/// </summary>
		private Guid frameSourceFilterGuid = new Guid("389630BB-57CF-47b1-8ABA-B1F0911AA969");
		/// <summary>
		/// CLSID of the optional decoder filter; when it is missing or fails, the graph falls back
		/// to connecting the source directly to the OSD grabber.
		/// </summary>
		private Guid FFDShowFilterGuid = new Guid("04FE9017-F873-410E-871E-AB91661A4EF7");
        protected readonly Guid enhancedVideoRendererFilterGuid = new Guid("FA10746C-9B63-4B6C-BC49-FC300EA5F256");
        /// <summary>
        /// Chooses between the IVideoWindow path and the videoDisplayControl path in connect,
        /// resize and disconnect; CreateFrameGraph sets Windowed after rendering the grabber
        /// output.
        /// </summary>
        protected VideoRendererWindowMode videoRendererWindowMode = VideoRendererWindowMode.Windowed;

		protected volatile IVideoWindow videoWindow = null;
		protected IMediaControl mediaCtrl = null;
		/// <summary>
		/// Lazily queries the graph for IMediaControl and caches it; returns null while disposing
		/// or after ClearAll has nulled graphBuilder. A failed cast is swallowed and leaves
		/// mediaCtrl null, so the next read tries again.
		/// </summary>
		protected IMediaControl MediaControl
		{
			get 
			{
				if (disposing || graphBuilder == null) 
					return null;
				
				if (mediaCtrl == null)
				{
					try
					{
						mediaCtrl = (IMediaControl) graphBuilder;
					}
                    catch
                    { }
				}
				return mediaCtrl;
			}
		}
		protected IMediaEventEx mediaEvent = null;
		protected IGraphBuilder graphBuilder = null;
        protected IBaseFilter enhancedVideoRendererFilter = null;
        protected IMFVideoDisplayControl videoDisplayControl = null;
        protected IBasicAudio basicAudio = null;

		private ShowHideInvokeHandler showHideMethod = null;

		private IBaseFilter FFDShowFilter = null;

		private IBaseFilter frameSourceFilter = null;

        /// <summary>
        /// The state last requested by Start, Stop or Pause, not the graph's actual state;
        /// SendFrame drops frames unless this is Running.
        /// </summary>
        private FilterState setStatus = 0;
		/// <summary>
		/// Asks the graph for its state with a 0 ms timeout, so it does not wait for a pending
		/// transition. A missing MediaControl, or any failing HRESULT, is reported as Stopped.
		/// </summary>
		public FilterState CurGraphState
		{
			get
			{
				try
				{
					if (MediaControl!= null)
					{
						FilterState fs;
						int hr = MediaControl.GetState(0, out fs);
						DsError.ThrowExceptionForHR(hr);
						return fs;
					}
					else
					{
						return FilterState.Stopped;
					}
				}
				catch
				{
					return FilterState.Stopped;
				}
			}
		}

		private IFrameSourceSetting frameSource = null;

		private GrabberOSD grabberOSD = null;

		private ConnectedToParentControl connectedToParentControl = null;
		private DisconnectedFromParentControl disconnectedFromParentControl = null;
		protected Control parentControl = null;
        
		/// <summary>
		/// frameLength and frameType carry SendFrame's arguments to the parameterless overload that
		/// runs on the control's thread through Invoke.
		/// </summary>
		private int frameLength = 0;
        /// <summary>
        /// Size in bytes of the unmanaged framePtr buffer; SendFrame only ever grows it.
        /// </summary>
        private int frameMaxLength = 0;
        private char frameType;

        private SendFrameDelegate internalSendFrame;

		#region Audio

		public bool IsAudioEnabled { get { return !(basicAudio == null); } }

		/// <summary>
		/// IBasicAudio volume, from MinVolumeValue (-10000, silence) to MaxVolumeValue (0, full
		/// level) in hundredths of a decibel. Without audio, the getter returns MinVolumeValue and
		/// the setter does nothing.
		/// </summary>
		public int Volume 
		{ 
			get
			{
				int volume = MinVolumeValue; 
				if (basicAudio != null)
				    basicAudio.get_Volume(out volume);
				return volume;
			} 
			set
			{
				if (basicAudio != null)
					basicAudio.put_Volume(value);
			}
		}

		public int MaxVolumeValue { get { return 0; } }
		public int MinVolumeValue { get { return -10000; } }

		/// <summary>
		/// IBasicAudio balance; reads 0 and ignores writes when the graph exposes no audio
		/// interface.
		/// </summary>
		public int Balance
		{
			get
			{
				if (IsAudioEnabled)
				{
					int balance = 0;
					basicAudio.get_Balance(out balance);
					return balance;
				}
				return 0;
			}
			set
			{
				if (IsAudioEnabled)
					basicAudio.put_Balance(value);
			}
		}

		#endregion

		#region Grabber

        /// <summary>
        /// Displayed pixels of the scaled picture cut off on the left and top, set by
        /// Parent_SizeChanged when the aspect ratios differ; 0 otherwise.
        /// </summary>
        public uint pictureOffsetX = 0;
        public uint pictureOffsetY = 0;

		/// <summary>
		/// Null until CreateFrameGraph has created the grabber, and again after ClearAll; otherwise
		/// grabberOSD.GetPicture(false).
		/// </summary>
		public virtual Bitmap CapturedPictureWithoutTitle
		{
			get 
			{
				if (grabberOSD == null)
					return null;
				else
					return grabberOSD.GetPicture(false);
			}
		}
		/// <summary>
		/// Same as CapturedPictureWithoutTitle, but passes true to GetPicture.
		/// </summary>
		public virtual Bitmap NewestCapturedPictureWithoutTitle
		{
			get 
			{
				if (grabberOSD == null)
					return null; 
				else
					return grabberOSD.GetPicture(true);
			}
		}

        public long GrabbedFramesCount
        {
            get
            {
                if (grabberOSD == null)
                    return 0;
                return grabberOSD.GrabbedFramesCount;
            }
        }

        #endregion

        /// <summary>
        /// Unmanaged staging buffer for outgoing frames: allocated in CreateFrameGraph, regrown in
        /// SendFrame, freed in ClearAll.
        /// </summary>
        private IntPtr framePtr = IntPtr.Zero;

        #endregion

        #region Constructor

		/// <summary>
		/// Binds the delegates used to cross onto parent-control threads and creates the filter
		/// graph manager; failure to create the graph surfaces as GraphBuilderCreateException.
		/// </summary>
		public VideoGraph()
		{
            connectedToParentControl = new ConnectedToParentControl(this.ConnectedToParentControlMethod);
			disconnectedFromParentControl = new DisconnectedFromParentControl(this.DisconnectedFromParentControlMethod);
			showHideMethod = new ShowHideInvokeHandler(this.ShowHideInvoke);
			// Reading Handle forces this control's window handle to be created now, so Invoke,
			// BeginInvoke and SetNotifyWindow have a window to target.
			bool status = Handle != IntPtr.Zero;

			try
			{   
				graphBuilder = (IGraphBuilder) new FilterGraph();
			}
            catch (Exception e)
            {
                throw new GraphBuilderCreateException(e);
            }
        }

        #endregion

        #region Create graph

		#region Old version

		/// <summary>
		/// Older entry point: builds AudioVideoStreamParameters from streamInfo's resolution and
		/// frame rate (fps truncated to int), with 8-bit video and 1-channel, 8000 Hz, 8-bit u-law
		/// audio, then delegates to the full overload.
		/// </summary>
		public void CreateFrameGraph(IAMVideoOptions videoOptions, StreamInfo streamInfo, int compression)
		{
			AudioVideoStreamParameters audioVideoParameters = new AudioVideoStreamParameters(false);
			audioVideoParameters.videoCompression = compression;
			audioVideoParameters.videoHeight = streamInfo.Resolution.Height;
			audioVideoParameters.videoWidth = streamInfo.Resolution.Width;
            audioVideoParameters.videoBitCount = 8;
			audioVideoParameters.videoFrameRate = (int) streamInfo.Fps;
            audioVideoParameters.audioFormatTag = DirectShowConstants.AUDIO_ULAW_FORMATTAG;
            audioVideoParameters.audioChannels = 1;
            audioVideoParameters.audioSamplesPerSec = 8000;
            audioVideoParameters.audioBitsPerSample = 8;
            
			CreateFrameGraph(videoOptions, streamInfo, audioVideoParameters);
        }

		#endregion

		/// <summary>
		/// Builds the whole graph in a fixed order: source filter, its parameters, its pins, an
		/// optional decoder, the required OSD grabber, renderers, a filter count check,
		/// window/event wiring, the frame buffer and the clock. Any exception clears all state
		/// through ClearAll and is rethrown as GraphBuilderCreateException. Pin references are
		/// local and released in finally on every path.
		/// </summary>
		public void CreateFrameGraph(IAMVideoOptions videoOptions, StreamInfo streamInfo, AudioVideoStreamParameters audioVideoParameters)
		{
            this.streamInfo = streamInfo;
            this.audioVideoParameters = audioVideoParameters;

			int retVal = 0;
			
            IPin framePin = null;
            IPin frameOutAudioPin = null;
            IPin ffdInpin = null;
            IPin ffdOutpin = null;
            IPin grabberInpin = null;
            IPin grabberOutpin = null;
			try
			{
                // Each IsNotUsed check returns at that point and leaves whatever has been built so
                // far in the fields.
                if (IsNotUsed)
                    return;

                #region Create and add main filters to the graph

                #region Create and add frame source filter to the graph

                try
                {
                    Type frameSourceFilterType = Type.GetTypeFromCLSID(frameSourceFilterGuid);
					frameSourceFilter = (IBaseFilter)Activator.CreateInstance(frameSourceFilterType);
                }
                catch (Exception crFsEx)
                {
                    throw new SourceFilterCreateException(crFsEx);
                }
                if (frameSourceFilter == null)
                {
                    throw new SourceFilterCreateException();
                }

                if (IsNotUsed) return;

                #endregion

                #region Set frame source filter settings

                frameSource = frameSourceFilter as IFrameSourceSetting;
                if (frameSource == null)
                {
                    throw new SourceFilterParamsSettingException();
                }

                // The parameters struct is marshalled into unmanaged memory that is freed in the
                // finally below, so the filter can use the pointer only during SetStreamParams.
                IntPtr streamHeaderPtr = Marshal.AllocHGlobal(Marshal.SizeOf(audioVideoParameters));
                try
                {
                    Marshal.StructureToPtr(audioVideoParameters, streamHeaderPtr, false);
                    frameSource.SetStreamParams(streamHeaderPtr, audioVideoParameters.videoFrameRate);
                }
                catch (Exception fsSetEx)
                {
                    throw new SourceFilterParamsSettingException(fsSetEx);
                }
                finally
                {
                    if (streamHeaderPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(streamHeaderPtr);
                        streamHeaderPtr = IntPtr.Zero;
                    }
                }

                if (IsNotUsed) return;

                #endregion

                #region Get output pins from frame source filter

                try
                {
                    // Pins are found by name. The video pin is required, but a missing audio pin
                    // just leaves frameOutAudioPin null, and audio rendering is skipped later.
                    framePin = DsFindPin.ByName(frameSourceFilter, "Video Frames");
                    frameOutAudioPin = DsFindPin.ByName(frameSourceFilter, "Audio Frames");
                }
                catch (Exception fpEx)
                {
                    throw new SourceFilterOutPinGetException(fpEx);
                }
                if (framePin == null)
                {
                    throw new SourceFilterOutPinGetException();
                }

                if (IsNotUsed) return;

                #endregion

                #region Add frame source filter to the graph

                try
                {
                    retVal = graphBuilder.AddFilter(frameSourceFilter, "Peldatro Frame Source Filter");
                    DsError.ThrowExceptionForHR(retVal);
                }
                catch (Exception afEx)
                {
                    throw new AddSourceFilterToGraphException(afEx);
                }

                if (IsNotUsed) return;

                #endregion

                // Tracks whether the decoder is already in the graph, so the catch below removes
                // it before releasing it.
                bool ffdFilterAdded = false;
                #region Add FFDShow filter to the graph

                Type FFDShowFilterType;
                try
                {
                    FFDShowFilterType = Type.GetTypeFromCLSID(FFDShowFilterGuid);
                    FFDShowFilter = (IBaseFilter)Activator.CreateInstance(FFDShowFilterType);
                    retVal = graphBuilder.AddFilter(FFDShowFilter, "ffdshow Video Decoder");
                    DsError.ThrowExceptionForHR(retVal);
                    ffdFilterAdded = true;

                    ffdInpin = DsFindPin.ByDirection(FFDShowFilter, PinDirection.Input, 0);
                    ffdOutpin = DsFindPin.ByDirection(FFDShowFilter, PinDirection.Output, 0);
                    // With a missing decoder pin the filter is removed, and the grabber is
                    // connected to whichever decoder output pin reference remains, else to the
                    // source pin.
                    if ((ffdInpin == null) || (ffdOutpin == null))
                    {
                        // Only simple OSD support, without video conversion
                        graphBuilder.RemoveFilter(FFDShowFilter);
                    }
                    else
                    {
                        retVal = graphBuilder.Connect(framePin, ffdInpin);
                        DsError.ThrowExceptionForHR(retVal);
                    }
                }
                catch
                {
                    if (ffdFilterAdded)
                    {
                        graphBuilder.RemoveFilter(FFDShowFilter);
                    }
                    if (FFDShowFilter != null)
                    {
                        Marshal.ReleaseComObject(FFDShowFilter);
                        FFDShowFilter = null;
                    }
                    if (ffdInpin != null)
                    {
                        Marshal.ReleaseComObject(ffdInpin);
                        ffdInpin = null;
                    }
                    if (ffdOutpin != null)
                    {
                        Marshal.ReleaseComObject(ffdOutpin);
                        ffdOutpin = null;
                    }
                    // Ignore this exception. Use simple OSD support.
                }

                if (IsNotUsed) return;

                #endregion

                #region Add OSD filter to the graph

                try
				{
					// The OSD grabber is mandatory. Failing to create it, add it, find both of its
					// pins or connect its input fails the whole build as
					// OSDSupportEnabledException.
					grabberOSD = new GrabberOSD(videoOptions, streamInfo);
					if (grabberOSD.grabberFilter == null)
					{
						throw new GrabberOSDCreateException();
					}
					retVal = graphBuilder.AddFilter(grabberOSD.grabberFilter, "Peldatro OSD Filter");
					DsError.ThrowExceptionForHR(retVal);

					grabberInpin = DsFindPin.ByDirection(grabberOSD.grabberFilter, PinDirection.Input, 0);
					grabberOutpin = DsFindPin.ByDirection(grabberOSD.grabberFilter, PinDirection.Output, 0);
                    if ((grabberInpin == null) || (grabberOutpin == null))
                    {
                        throw new GrabberOSDGetPinException();
                    }
                    // Try connect with ffdshow
                    if (ffdOutpin != null)
                    {
                        retVal = graphBuilder.Connect(ffdOutpin, grabberInpin);
                    }
                    // Try connect with original stream
                    else
                    {
                        retVal = graphBuilder.Connect(framePin, grabberInpin);
                    }
                    DsError.ThrowExceptionForHR(retVal);
				}
                catch (Exception ogEx)
                {
                    throw new OSDSupportEnabledException(ogEx);
                }

                if (IsNotUsed) return;

                #endregion

                if (grabberOutpin != null)
                {
                    #region Add video render filter to the graph

                    try
                    {
                        // Render lets the graph builder choose and connect the downstream filters,
                        // including the video renderer, for the grabber output.
                        retVal = graphBuilder.Render(grabberOutpin);
						DsError.ThrowExceptionForHR(retVal);
                        videoRendererWindowMode = VideoRendererWindowMode.Windowed;
                    }
                    catch (Exception rfgEx)
                    {
                        throw new GraphBuildException(rfgEx);
                    }

                    #endregion
                }

                if (IsNotUsed) return;

                #region Add audio render filter to the graph

                // Audio is rendered only if the source exposes an "Audio Frames" pin; a render
                // failure then fails the whole build.
                if (frameOutAudioPin != null)
                {
					try
					{
						retVal = graphBuilder.Render(frameOutAudioPin);
						DsError.ThrowExceptionForHR(retVal);
					}
					catch (Exception aEx)
					{
						throw new AudioGraphBuildException(aEx);
					}
                }

                if (IsNotUsed) return;

                #endregion

                #region Check added filters
                // Only the count matters here, so each filter returned by GetFilterList is
                // released at once. Fewer than four filters in the graph is treated as incomplete.
                List<IBaseFilter> curFilterList = GetFilterList();
                foreach (IBaseFilter curFilter in curFilterList)
                {
                    Marshal.ReleaseComObject(curFilter);
                }
				if (curFilterList.Count < 4)
				{
					throw new IncompleteDirectShowGraphException(4);
				}

                #endregion

                #endregion
				
                // Needs the rendered graph, because the video window, event and audio interfaces
                // come from the filters that Render added.
                CreateWindowEventControl();

                if (IsNotUsed) return;

                // Initial buffer size is width*height*2 bytes, e.g. 640x480 gives 614400;
                // SendFrame enlarges it for larger frames.
                frameMaxLength = audioVideoParameters.videoWidth * audioVideoParameters.videoHeight * 2;
                framePtr = Marshal.AllocHGlobal(frameMaxLength);

                internalSendFrame = new SendFrameDelegate(SendFrame);
                
                IMediaFilter media = (IMediaFilter)graphBuilder;
				if (media != null)
				{
					// A null sync source makes the graph run without a reference clock, so
					// renderers present samples as they arrive instead of on timestamps.
					media.SetSyncSource(null);
                    Marshal.ReleaseComObject(media);
				}
			}
			catch(Exception ex)
			{
				// Releases everything built so far, including graphBuilder itself, so this
				// instance cannot build again after a failure.
				ClearAll();
				throw new GraphBuilderCreateException(ex);
			}
			finally
			{
				// Release all temp pins
                if (framePin != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(framePin);
                    }
                    finally
                    {
                        framePin = null;
                    }
                }
                if (frameOutAudioPin != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(frameOutAudioPin);
                    }
                    finally
                    {
                        frameOutAudioPin = null;
                    }
                }
                if (grabberInpin != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(grabberInpin);
                    }
                    finally
                    {
                        grabberInpin = null;
                    }
                }
                if (grabberOutpin != null)
                {
                    try
                    {
                        Marshal.ReleaseComObject(grabberOutpin);
                    }
                    finally
                    {
                        grabberOutpin = null;
                    }
                }
                if (ffdInpin != null)
                {
                    Marshal.ReleaseComObject(ffdInpin);
                    ffdInpin = null;
                }
                if (ffdOutpin != null)
                {
                    Marshal.ReleaseComObject(ffdOutpin);
                    ffdOutpin = null;
                }
			}
		}

        /// <summary>
        /// Pulls the video window, event and audio interfaces from the graph manager, sets the
        /// video window up as a hidden child, and routes graph events to this control's handle. For
        /// an enhanced renderer, if one is assigned, it also fetches IMFVideoDisplayControl.
        /// </summary>
        protected void CreateWindowEventControl()
        {
            int retVal = 0;

            #region Set video window and media event

            if (graphBuilder != null)
			{
				videoWindow = graphBuilder as IVideoWindow;
				if (videoWindow != null)
				{
                    
					try
					{
						// Style errors are ignored, but the window is always hidden here; it only
						// becomes visible once a parent is attached.
						retVal = videoWindow.put_WindowStyle(WindowStyle.Child | WindowStyle.ClipSiblings | WindowStyle.ClipChildren);
						DsError.ThrowExceptionForHR(retVal);
					}
					catch
					{ }
					finally
					{
						videoWindow.put_Visible(OABool.False);
					}
				}

				mediaEvent = graphBuilder as IMediaEventEx;
				if (mediaEvent != null)
				{
					// Graph events are posted as WM_GRAPHNOTIFY to this control's window and
					// handled in WndProc/OnGraphNotify.
					retVal = mediaEvent.SetNotifyWindow(this.Handle, WM_GRAPHNOTIFY, new IntPtr(0));
					DsError.ThrowExceptionForHR(retVal);
				}

                basicAudio = graphBuilder as IBasicAudio;
            }
            #endregion

            #region Set Enhanced Video Renderer

            if (enhancedVideoRendererFilter != null)
            {
                IMFGetService mfGetService = null;

                try
                {
                    mfGetService = (IMFGetService)enhancedVideoRendererFilter;
                    if (mfGetService != null)
                    {
                        object retObj = null;
                        // Asks the renderer for its display control interface through
                        // IMFGetService; on failure the service reference is released and the
                        // exception is rethrown.
                        retVal = mfGetService.GetService(new Guid("1092a86c-ab1a-459a-a336-831fbc4d11ff"), typeof(IMFVideoDisplayControl).GUID, out retObj);
                        DsError.ThrowExceptionForHR(retVal);

                        videoDisplayControl = (IMFVideoDisplayControl)retObj;
                    }
                }
                catch (Exception exc)
                {
                    if (mfGetService != null)
                    {
                        Marshal.ReleaseComObject(mfGetService);
                    }
                    throw exc;
                }
            }

            #endregion
        }

        #endregion

        #region Properties of window graph

        /// <summary>
        /// Detaches the current parent and attaches a new one, each on its own UI thread through
        /// Invoke. A null or disposed control only clears parentControl; the video window is left
        /// as it was.
        /// </summary>
        public virtual void SetDisplayControl(Control control)
        {
            #region Clear old ParentControl
			
			try
			{
                if ((parentControl != null) && !parentControl.Disposing && !parentControl.IsDisposed)
                {
                    parentControl.Invoke(disconnectedFromParentControl, new object[] { (Control)parentControl });
                }
			}
			catch(Exception e)
			{
                throw new ParentControlInvokeException("disconnect", e);
			}
	
			#endregion

            #region Set new ParentControl

			try
			{
                if ((control != null) && !control.Disposing && !control.IsDisposed)
                {
                    control.Invoke(connectedToParentControl, new object[] { control });
                }
                else
                {
                    parentControl = null;
                }
			}
			catch(Exception e)
			{
                throw new ParentControlInvokeException("connect", e);
			}

			#endregion
        }

        /// <summary>
        /// Handle-based variant that runs on the calling thread with no Invoke. Control.FromHandle
        /// resolves only handles of managed controls, so for any other handle nothing is attached
        /// and parentControl stays null.
        /// </summary>
        public virtual void SetDisplayControl(IntPtr controlHandle)
        {
            #region Clear old ParentControl
            
            try
            {
                if ((parentControl != null) && !parentControl.Disposing && !parentControl.IsDisposed)
                {
                    disconnectedFromParentControl.Invoke(parentControl);
                }
            }
            catch (Exception e)
            {
                throw new ParentControlInvokeException("disconnect", e);
            }

            #endregion

            #region Set new ParentControl

            try
            {
                parentControl = null;
                if (controlHandle != IntPtr.Zero)
                {
                    Control control = Control.FromHandle(controlHandle);
                    if ((control != null) && !control.Disposing && !control.IsDisposed)
                    {
                        ConnectedToParentControlMethod(control, controlHandle);
                    }
                }
            }
            catch (Exception e)
            {
                throw new ParentControlInvokeException("connect", e);
            }

            #endregion
        }

        protected virtual void ConnectedToParentControlMethod(Control parent)
        {
            ConnectedToParentControlMethod(parent, parent.Handle);
        }

        /// <summary>
        /// Attaches the video to parentHandle: IVideoWindow owner in windowed mode, otherwise the
        /// display control's window. It then sizes it at once, follows later SizeChanged events,
        /// drains input messages to the parent and shows the window. A null parent hides and
        /// detaches the windowed video. All failures surface as VideoWindowSetException.
        /// </summary>
        protected virtual void ConnectedToParentControlMethod(Control parent, IntPtr parentHandle)
        {
            try
            {
                if (parent != null)
                {
                    int retVal = 0;

                    if ((videoWindow != null) && (videoRendererWindowMode == VideoRendererWindowMode.Windowed))
                    {
                        retVal = videoWindow.put_Owner(parentHandle);
                        DsError.ThrowExceptionForHR(retVal);
                    }
                    else if (videoDisplayControl != null)
                    {
                        retVal = videoDisplayControl.SetVideoWindow(parentHandle);
                        DsError.ThrowExceptionForHR(retVal);

                        videoDisplayControl.SetRenderingPrefs(MFVideoRenderPrefs.DoNotRepaintOnStop);
                    }

                    // Called once directly so the video is positioned before the first resize
                    // event arrives.
                    Parent_SizeChanged(parent, null);
                    parent.SizeChanged += new EventHandler(Parent_SizeChanged);
                    
                    // Owner and position are set before the window is made visible, so it never
                    // shows as a top-level window.
                    if ((videoWindow != null) && (videoRendererWindowMode == VideoRendererWindowMode.Windowed))
                    {
                        retVal = videoWindow.put_MessageDrain(parentHandle);
                        DsError.ThrowExceptionForHR(retVal);

                        retVal = videoWindow.put_Visible(OABool.True);
                        DsError.ThrowExceptionForHR(retVal);
                    }   
                }
                else
                {
                    if ((videoWindow != null) && (videoRendererWindowMode == VideoRendererWindowMode.Windowed))
                    {
                        int retVal = videoWindow.put_Visible(OABool.False);
                        DsError.ThrowExceptionForHR(retVal);

                        retVal = videoWindow.put_Owner(IntPtr.Zero);
                        DsError.ThrowExceptionForHR(retVal);

                        retVal = videoWindow.put_MessageDrain(IntPtr.Zero);
                        DsError.ThrowExceptionForHR(retVal);
                    }
                }
                // Set only after every call succeeded, so a failed attach leaves the previous
                // value in place.
                parentControl = parent;
            }
            catch (Exception e)
            {
                throw new VideoWindowSetException(e);
            }
        }

		/// <summary>
		/// Fits the video to the parent's client area while keeping the aspect ratio. It uses the
		/// larger of the two scale factors, so the picture covers the whole area and the overflow
		/// is centred.
		/// </summary>
		protected virtual void Parent_SizeChanged(object sender, EventArgs e)
		{
			Control parent = (Control)sender;
            Rectangle newbounds = parent.ClientRectangle;

            Rectangle PreviousBounds = parent.Bounds;
            Rectangle PreviousClientRectangle = parent.ClientRectangle;

            double width = newbounds.Width;
            double height = newbounds.Height;

            // Example: a 640x480 video in an 800x500 client gives ratios 1.25 and about 1.04, so
            // scale is 1.25 and the picture becomes 800x600. pOffsetY is round(-100/2) = -50, the
            // window goes at y = -50, pictureOffsetY = 50, and the grabber gets OffsetY =
            // round(50/1.25) = 40 source pixels.
            if ((((float)width / audioVideoParameters.videoWidth) != ((float)height / audioVideoParameters.videoHeight)))
            {
                double scale = 0;
                if ((height / audioVideoParameters.videoHeight) < (width / audioVideoParameters.videoWidth))
                {
                    scale = (width / audioVideoParameters.videoWidth);
                }
                else
                {
                    scale = (height / audioVideoParameters.videoHeight);
                }

                width = scale * audioVideoParameters.videoWidth;
                height = scale * audioVideoParameters.videoHeight;

                int pOffsetX = (int)Math.Round((newbounds.Width - width) / 2, 0);
                int pOffsetY = (int)Math.Round((newbounds.Height - height) / 2, 0);

                newbounds = new Rectangle(newbounds.Left + pOffsetX, newbounds.Top + pOffsetY,
                    (int)Math.Round(width, 0),
                    (int)Math.Round(height, 0));

                // Only negative offsets, meaning cropped parts, are recorded; the grabber offsets
                // are converted back to source pixels by dividing by scale.
                pictureOffsetX = (uint) ((pOffsetX < 0) ? -pOffsetX : 0);
                pictureOffsetY = (uint) ((pOffsetY < 0) ? -pOffsetY : 0);
                if (grabberOSD != null)
                {
                    grabberOSD.OffsetX = (uint)Math.Round(pictureOffsetX / scale, 0);
                    grabberOSD.OffsetY = (uint)Math.Round(pictureOffsetY / scale, 0);
                }
            }
            else
            {
                if (grabberOSD != null)
                {
                    grabberOSD.OffsetX = 0;
                    grabberOSD.OffsetY = 0;
                }
            }

            int retVal = 0;
            if (videoRendererWindowMode == VideoRendererWindowMode.Windowed)
            {
                retVal = videoWindow.SetWindowPosition(
                    newbounds.Left,
                    newbounds.Top,
                    newbounds.Width,
                    newbounds.Height);
                DsError.ThrowExceptionForHR(retVal);
            }
            else if (videoDisplayControl != null)
            {
                // The whole source frame (normalized 0..1) is mapped to the computed destination
                // rectangle.
                MFVideoNormalizedRect normRect = new MFVideoNormalizedRect(0.0f, 0.0f, 1.0f, 1.0f);
                MFRECTL rect = new MFRECTL(newbounds.Left, newbounds.Top, newbounds.Right, newbounds.Bottom);
                retVal = videoDisplayControl.SetVideoPosition(normRect, rect);
                DsError.ThrowExceptionForHR(retVal);
            }
		}

		/// <summary>
		/// Unsubscribes from the parent's resize events and, in windowed mode, hides the video
		/// window and detaches it from the parent. The window calls are skipped once this control
		/// is disposing or disposed.
		/// </summary>
		private void DisconnectedFromParentControlMethod(Control parent)
		{
            if ((parent != null) && !parent.IsDisposed && !parent.Disposing)
            {
                // A new delegate instance still unsubscribes, because delegate equality compares
                // target and method.
                parent.SizeChanged -= new EventHandler(this.Parent_SizeChanged);
            }

			try
			{
				if ((videoWindow != null) && !IsDisposed && !Disposing && (videoRendererWindowMode == VideoRendererWindowMode.Windowed))
				{
                    int retVal = videoWindow.put_Visible(OABool.False);
					DsError.ThrowExceptionForHR(retVal);

					retVal = videoWindow.put_Owner(IntPtr.Zero);
					DsError.ThrowExceptionForHR(retVal);

					retVal = videoWindow.put_MessageDrain(IntPtr.Zero);
					DsError.ThrowExceptionForHR(retVal);
				}
			}
			catch(Exception e)
			{
                throw new Exception("Video window disconnect exception", e);
			}
		}

		#endregion

        #region Base work with graph

		/// <summary>
		/// Releases every COM reference and the frame buffer, in independent groups. Each group has
		/// its own try, so one failure does not stop the rest: errors are published,
		/// ThreadAbortException is swallowed, and the fields are nulled so the properties report
		/// "no graph".
		/// </summary>
		protected virtual void ClearAll()
		{
			#region Clear WindowEvent control

			try
			{
				if (videoWindow != null)
				{
					if (Marshal.IsComObject(videoWindow))
					{
						Marshal.ReleaseComObject(videoWindow);
					}
					videoWindow = null;
				}
				if (mediaCtrl != null)
				{
					if (Marshal.IsComObject(mediaCtrl))
					{
						Marshal.ReleaseComObject(mediaCtrl);
					}
                    mediaCtrl = null;
				}
				if (mediaEvent != null)
				{
					// The notify window is cleared before mediaEvent is released, so no more
					// WM_GRAPHNOTIFY messages arrive for a released interface.
					mediaEvent.SetNotifyWindow(IntPtr.Zero, WM_GRAPHNOTIFY, IntPtr.Zero);
					if (Marshal.IsComObject(mediaEvent))
					{
						Marshal.ReleaseComObject(mediaEvent);
					}
                    mediaEvent = null;
				}
			}			
            catch (System.Threading.ThreadAbortException)
            { }
			catch(System.Exception e)
			{
                ExceptionManager.Publish(new GraphObjectReleaseException("VideoWindow, MediaControl, MediaEvent", e));
			}

			#endregion

			#region Clear Graph

			try
			{
				if (graphBuilder != null)
				{
					Marshal.ReleaseComObject(graphBuilder);
                    graphBuilder = null;
				}
				if (frameSourceFilter != null)
				{
					Marshal.ReleaseComObject(frameSourceFilter);
                    frameSourceFilter = null;
				}
				frameSource = null;

			}			
			catch (System.Threading.ThreadAbortException)
			{ }
			catch(System.Exception e)
			{
                ExceptionManager.Publish(new GraphObjectReleaseException("GraphBuilder, FrameSourceFilter", e));
			}

			#endregion

            #region Clear FFDShow

            if (FFDShowFilter != null)
            {
                try
                {
                    Marshal.ReleaseComObject(FFDShowFilter);
                }
                catch (System.Threading.ThreadAbortException)
                { }
                catch (System.Exception e)
                {
                    ExceptionManager.Publish(new GraphObjectReleaseException("FFDShow filter", e));
                }
                finally
                {
                    FFDShowFilter = null;
                }
            }
            
            #endregion
			
			#region Clear GrabberOSD

			try
			{
				if (grabberOSD != null)
				{
					if (grabberOSD.grabberFilter != null)
					{
						Marshal.ReleaseComObject(grabberOSD.grabberFilter);
						grabberOSD.grabberFilter = null;
					}
					grabberOSD.Dispose();
					grabberOSD = null;
				}
			}			
            catch (System.Threading.ThreadAbortException)
            { }
            catch (System.Exception e)
            {
                ExceptionManager.Publish(new GraphObjectReleaseException("Grabber", e));
            }

			#endregion

			#region Clear Audio

			try
			{
				if (basicAudio != null)
				{
					Marshal.ReleaseComObject(basicAudio);
                    basicAudio = null;
				}
			}			
            catch (System.Threading.ThreadAbortException)
            { }
            catch (System.Exception ea)
            {
                ExceptionManager.Publish(new GraphObjectReleaseException("Audio", ea));
            }

			#endregion

			#region Clear buffer

            if (framePtr != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(framePtr);
                framePtr = IntPtr.Zero;
            }

            #endregion

            #region Clear Enhanced Video Renderer

            if (enhancedVideoRendererFilter != null)
            {
                try
                {
                    Marshal.ReleaseComObject(enhancedVideoRendererFilter);
                }
                catch (System.Threading.ThreadAbortException)
                { }
                catch (System.Exception e)
                {
                    ExceptionManager.Publish(new GraphObjectReleaseException("FFDShow filter", e));
                }
                finally
                {
                    enhancedVideoRendererFilter = null;
                }
            }
            if (videoDisplayControl != null)
            {
                Marshal.ReleaseComObject(videoDisplayControl);
                videoDisplayControl = null;
            }
            #endregion

            #region Other

			streamInfo = null;
			// Forces a collection so runtime callable wrappers that are no longer referenced get
			// finalized now.
			GC.Collect();  

			#endregion
		}

		/// <summary>
		/// Runs the graph on this control's thread through a synchronous Invoke; does nothing once
		/// the control is disposing or disposed.
		/// </summary>
		public virtual void Start()
		{
            if (!Disposing && !IsDisposed)
                Invoke(new InvokeDelegate(StartWithInvoke));
		}

        protected virtual void StartWithInvoke()
		{
            if (CurGraphState != FilterState.Running)
			{
                // The requested state is recorded before Run, so SendFrame accepts frames even if
                // Run then throws.
                setStatus = FilterState.Running;
				if (MediaControl != null)
				{
					int hr = MediaControl.Run();
					DsError.ThrowExceptionForHR(hr);
				}
			}
		}

		/// <summary>
		/// Runs on the caller's thread. Any exception from Stop, including when MediaControl is
		/// null, is swallowed, but setStatus is still set to Stopped.
		/// </summary>
		public virtual void Stop()
		{
            if (CurGraphState != FilterState.Stopped)
			{
                setStatus = FilterState.Stopped;

                try
                {
                    MediaControl.Stop();
                }
                catch
                {
                }
			}
		}

		/// <summary>
		/// Skipped while disposing; MediaControl is null-checked, and the HRESULT from Pause is not
		/// inspected.
		/// </summary>
		public virtual void Pause()
		{
            if (CurGraphState != FilterState.Paused)
			{
                if (!Disposing && !IsDisposed)
                {
                    setStatus = FilterState.Paused;
                    if (MediaControl != null)
                    {
                        MediaControl.Pause();
                    }
                }
			}
		}

		protected override void WndProc(ref Message m)
		{
			// Graph notifications are handled here and not passed to the base WndProc.
			if (m.Msg == WM_GRAPHNOTIFY)
			{
                OnGraphNotify();
				return;
			}
			base.WndProc(ref m);
		}

		private delegate void InvokeDelegate();

		/// <summary>
		/// Drains every queued graph event with a 0 ms timeout until GetEvent returns non-zero,
		/// which ends the loop once the queue is empty. Event parameters are freed at once because
		/// only the event code is used. Errors are published, and the result is always false.
		/// </summary>
		public bool OnGraphNotify()
		{
			if (disposing || (mediaEvent == null))
				return false;

			try
			{
				IntPtr p1, p2;
				EventCode ev;

                while ((mediaEvent != null)
                    && (mediaEvent.GetEvent(out ev, out p1, out p2, 0) == 0))
				{
					mediaEvent.FreeEventParams(ev, p1, p2);

					try
					{
						// Only completion is acted on; all other event codes are discarded.
						if (ev == EventCode.Complete)
						{
                            OnClipCompleted();
						}
					}
					catch (System.Exception ex)
					{
						ExceptionManager.Publish(ex);
					}
					// Release memory
					finally
					{
						if (System.Runtime.InteropServices.Marshal.IsComObject(ev))
						{
							System.Runtime.InteropServices.Marshal.ReleaseComObject(ev);
						}
					}
				}
			}
            catch (System.Exception e)
            {
                ExceptionManager.Publish(e);
            }
			return false;
		}

		/// <summary>
		/// Stops the graph before notifying handlers. A handler exception is wrapped as
		/// ClipCompleteProcessingException, which OnGraphNotify then publishes.
		/// </summary>
		protected virtual void OnClipCompleted()
		{
            Stop();
			if (clipCompletedHandlers != null)
			{
				try
				{
                    clipCompletedHandlers(this);
				}
                catch (System.Exception e)
                {
                    throw new ClipCompleteProcessingException(e);
                }
			}
		}

        /// <summary>
        /// Add removes the handler before adding it, so the same handler is registered once however
        /// often it is added; both accessors lock on this instance.
        /// </summary>
        public event ClipCompletedHandler ClipCompletedHandlers
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                clipCompletedHandlers -= value;
                clipCompletedHandlers += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                clipCompletedHandlers -= value;
            }
        }
        private ClipCompletedHandler clipCompletedHandlers;

        #endregion

        #region Send frame

        /// <summary>
        /// Drops the frame unless a source exists, the requested state is Running and the control
        /// is alive. Otherwise it copies the bytes into framePtr and calls the source filter on
        /// this control's thread. frame must hold at least frameLength bytes, because Marshal.Copy
        /// runs outside the try.
        /// </summary>
        public void SendFrame(byte[] frame, char frameType, int frameLength)
        {
            if ((frameSource == null) || (setStatus != FilterState.Running))
                return;
            if (Disposing || IsDisposed)
                return;

            this.frameLength = frameLength;
            // Grows the buffer to exactly the new length, e.g. a 700000-byte frame against 614400
            // reallocates to 700000. Smaller frames reuse the buffer.
            if (frameLength > frameMaxLength)
            {
                Marshal.FreeHGlobal(framePtr);
                frameMaxLength = frameLength;
                framePtr = Marshal.AllocHGlobal(frameMaxLength);
            }
            this.frameType = frameType;

            Marshal.Copy(frame, 0, framePtr, frameLength);

            try
            {
                // Invoke is synchronous, so framePtr, frameLength and frameType stay valid until
                // the filter call returns.
                if (InvokeRequired)
                    Invoke(internalSendFrame);
                else
                {
                    frameSource.SendFrame(framePtr, frameLength, frameType);
                }
            }
            catch (System.Threading.ThreadAbortException)
            { }
            catch (NextFilterParaliticIleusException)
            {
                throw new GraphParaliticIleusException();
            }
            catch (System.Exception e)
            {
                throw new Frame2GraphSendingException(e);
            }
        }

        private void SendFrame()
        {
            frameSource.SendFrame(framePtr, frameLength, frameType);
        }

        #endregion

        #region Additional methods

        /// <summary>
        /// Enumerates the graph's filters one at a time. The graph reference that QueryFilterInfo
        /// adds is released, and the returned filters are owned by the caller, who must release
        /// each one.
        /// </summary>
        protected List<IBaseFilter> GetFilterList()
        {
            List<IBaseFilter> filterList = new List<IBaseFilter>();

            IEnumFilters enumFilter = null;
            IBaseFilter[] filters = new IBaseFilter[1];

            graphBuilder.EnumFilters(out enumFilter);

            while (enumFilter.Next(1, filters, IntPtr.Zero) == 0)
            {
                FilterInfo filterInfo;
                filters[0].QueryFilterInfo(out filterInfo);
                if (filterInfo.pGraph != null)
                {
                    Marshal.ReleaseComObject(filterInfo.pGraph);
                }
                filterList.Add(filters[0]);
            }

            if (enumFilter != null && Marshal.IsComObject(enumFilter))
            {
                Marshal.ReleaseComObject(enumFilter);
            }
           
            return filterList;
        }

        /// <summary>
        /// Asynchronous: BeginInvoke queues the source-buffer clear on this control's thread and
        /// returns at once.
        /// </summary>
        public void ClearBuffer()
        {
            if (!Disposing && !IsDisposed)
                BeginInvoke(new ClearBufferDelegate(ClearSourceBuffer));
        }

        protected void ClearSourceBuffer()
        {
            if (frameSource != null)
            {
                frameSource.ClearBuffer();
            }
        }

        #endregion

        #region Show/Hide window

        private delegate void ShowHideInvokeHandler(bool visible);

        /// <summary>
        /// Shows the video only while a parent is attached, marshalling to this control's thread
        /// when needed.
        /// </summary>
        public void ShowWindow()
        {
            if (videoWindow != null)
            {
                if (parentControl != null)
                {
                    if (!InvokeRequired)
                        videoWindow.put_Visible(OABool.True);
                    else
                    {
                        if (!Disposing && !IsDisposed)
                            Invoke(showHideMethod, new object[] { true });
                    }
                }
            }
        }

        /// <summary>
        /// Unlike ShowWindow, hides the video whether or not a parent is attached.
        /// </summary>
        public void HideWindow()
        {
            if (videoWindow != null)
            {
                if (!InvokeRequired)
                    videoWindow.put_Visible(OABool.False);
                else
                {
                    if (!Disposing && !IsDisposed)
                        Invoke(showHideMethod, new object[] { false });
                }
            }
        }

        private void ShowHideInvoke(bool visible)
        {
            if (videoWindow == null)
                return;

            if (visible)
            {
                videoWindow.put_Visible(OABool.True);
            }
            else
            {
                videoWindow.put_Visible(OABool.False);
            }
        }

        #endregion

        #region IDisposable Members
        /// <summary>
        /// Hides Control.Dispose. It stops the graph, then sets disposing, so MediaControl returns
        /// null and OnGraphNotify ignores events; it detaches the parent, runs ClearAll and calls
        /// base.Dispose on this control's thread. Errors are published, and repeat calls do
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if (!disposing)
            {
                try
                {
                    Stop();
                    disposing = true;
                    if ((parentControl != null) && !parentControl.Disposing && !parentControl.IsDisposed)
                    {
                        DisconnectedFromParentControlMethod(parentControl);
                    }
                    ClearAll();
                    if (!InvokeRequired)
                        base.Dispose();
                    else
                    {
                        if (!IsDisposed) 
                            Invoke(new InvokeDelegate(BaseDispose));
                    }
                }
                catch (Exception ex)
                {
                    ExceptionManager.Publish(ex);
                }
            }
        }

        private void BaseDispose()
        {
            base.Dispose();
        }

        /// <summary>
        /// Control.Dispose() reaches here with disposing true and is routed to the public Dispose.
        /// Its base.Dispose() call re-enters here with this.disposing already true, so it falls
        /// through to base.Dispose(true).
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && !this.disposing)
                Dispose();
            else
                base.Dispose(disposing);
        }

        #endregion
    }
}
