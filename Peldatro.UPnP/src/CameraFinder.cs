/*
 * Discovers UPnP devices of the digital security camera type. It keeps those whose model number is
 * in a given list. When the list is null, it keeps every device, or only those with our
 * manufacturer URL. The async path attaches DeviceAdded and SearchCompleted to a shared
 * DeviceFinder. It also arms a one-shot timer that ends the search if the finder never reports
 * completion. The synchronous overloads either query once or start an async find and block on
 * stopEvents. Matches are gathered in cameras, which each SyncFind call replaces, and are pushed
 * to CameraAdded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using UPNPLib;

using VideoSource;


namespace Peldatro.UPnP
{
    public class CameraFinder: IUPnPCameraFinder, IDisposable
    {
      /// <summary>
      /// When true and no model list is given, only devices whose manufacturer URL equals
      /// ourManufacturerURL pass the filter.
      /// </summary>
      private bool isOnlyOur;
      
      /// <summary>
      /// Null until a SyncFind call creates it; while null, DeviceAdded only raises CameraAdded.
      /// </summary>
      private ArrayList cameras;
      
      /// <summary>UPnP device finder 
      ///</summary>
      private DeviceFinder deviceFinder;
      
      private bool isDisposed;
      
      /// <summary>
      /// Run by SearchCompleted after the finder is released and before CameraSearchCompleted is
      /// raised.
      /// </summary>
      private Action endFindEvent;
      /// <summary>
      /// Whoever swaps this to null first (the timer, finder completion or Dispose) owns the
      /// cleanup, so completion work runs at most once per search.
      /// </summary>
      private System.Threading.Timer asyncSearchTimer;
      public bool IsDisposed { get { return isDisposed; } }
      
      /// <summary>The device type to find.
      ///</summary>
      private string deviceType = "urn:schemas-upnp-org:device:DigitalSecurityCamera:1";
      
      /// <summary>The UPnP device modelNumbers to find.
      ///</summary>
      private List<string> modelNumbers = new List<string>();
      /// <summary>UPnP manufacturer url.
      ///</summary>
      private string ourManufacturerURL = "http://www.vendor.example/";
      
      public event CameraAddedEventHandler CameraAdded;
      public event CameraSearchCompletedEventHandler CameraSearchCompleted;
      
      /// <summary>Events to find device.
      ///</summary>
      public AutoResetEvent[] stopEvents = new AutoResetEvent[1];
      
      /// <summary>Creates a new Camera finder
      ///</summary>
      public CameraFinder() {}

      #region Async search
      /// <summary>Start asynchronous searching for devices</summary>
      public void AsyncFind(List<string> modelNumbers, bool isOnlyOur, uint oneSearchTimeOut, Action endFindEvent)
        {
            this.modelNumbers = modelNumbers;
            this.isOnlyOur = isOnlyOur;
            this.endFindEvent = endFindEvent;

            // When a finder from an earlier search is reused, its handlers are removed first so
            // that adding them below does not attach them twice.
            if (deviceFinder != null)
            {
                deviceFinder.DeviceAdded -= DeviceAdded;
                deviceFinder.SearchCompleted -= SearchCompleted;
            }
            else
                 deviceFinder = new DeviceFinder(deviceType);
            deviceFinder.DeviceAdded += DeviceAdded;
            deviceFinder.SearchCompleted += SearchCompleted;
            // Without a CameraAdded subscriber, no timer is armed and no search starts, so
            // endFindEvent is never called for this request.
            if (CameraAdded != null)
            {
                // Replaces any pending timer. With period Infinite it fires once: a value of 5000
                // calls SearchCompleted five seconds later, unless the finder finished first.
                System.Threading.Timer oldTimer = Interlocked.Exchange(ref asyncSearchTimer,
                    new System.Threading.Timer(state => SearchCompleted(), null, oneSearchTimeOut, Timeout.Infinite));
                if (oldTimer != null)
                    oldTimer.Dispose();
                deviceFinder.AsyncStart();
            }
        }
      #endregion

      #region Sync search
      /// <summary>Start synchronous searching for devices</summary>
      /// <returns>The list of found cameras</returns>
      public ArrayList SyncFind(string modelNumber)
      {
          // This list is never null, so only devices whose model number equals modelNumber are
          // kept, and isOnlyOur plays no part.
          this.modelNumbers = new List<string> { modelNumber };
          cameras = new ArrayList();
          DeviceFinder df = new DeviceFinder();
          // The finder is built with its default type, but FindByType searches for the type passed
          // here.
          IUPnPDevices devices = df.SyncFind(deviceType);

          foreach (UPnPDevice device in devices)
          {
              if ((this.modelNumbers != null && this.modelNumbers.Contains(device.ModelNumber))
                || (this.modelNumbers == null && (isOnlyOur == false || device.ManufacturerURL == ourManufacturerURL)))
                  cameras.Add(new UPnPDeviceInfo(device.Description, device.FriendlyName, device.ManufacturerName, device.ManufacturerURL, device.ModelName, device.ModelNumber, device.ModelURL, device.PresentationURL, device.SerialNumber, device.UniqueDeviceName));
          }
          df.Dispose();
          return cameras;
      }
      #endregion

      #region Sync search
      /// <summary>Start searching for devices and wait until the search completes or the timeout expires</summary>
      /// <returns>The list of found cameras</returns>
      public ArrayList SyncFind(List<string> modelNumbers, int oneSearchTimeOut)
      {
          this.modelNumbers = modelNumbers;

          DeviceFinder finder = new DeviceFinder(deviceType);
          finder.DeviceAdded += DeviceAdded;
          // Reads stopEvents[0] when the finder completes, so it sets the event created below.
          finder.SearchCompleted += () => stopEvents[0].Set();
          cameras = new ArrayList();

          // A fresh unsignaled event on every call. The finder's completion sets it, which ends
          // the wait below.
          stopEvents[0] = new AutoResetEvent(false);
          finder.AsyncStart();

          WaitHandle[] waitObjects = stopEvents;
          // Returns on completion or after oneSearchTimeOut milliseconds, whichever comes first.
          // The cameras list then holds whatever DeviceAdded collected by that point.
          WaitHandle.WaitAll(waitObjects, oneSearchTimeOut, false);

          // Cancels the async find started above.
          finder.Dispose();
          return cameras;
      }
      #endregion

      #region Event handlers
      /// <summary>Event handles when the device is detected</summary>
      private void DeviceAdded(UPNPLib.UPnPDevice device)
      {
          // Filter by model numbers or by our manufacturer
          if ((modelNumbers != null && modelNumbers.Contains(device.ModelNumber))
                || (modelNumbers == null && (isOnlyOur == false || device.ManufacturerURL == ourManufacturerURL)))
          {
              UPnPDeviceInfo camera = new UPnPDeviceInfo(device.Description, device.FriendlyName, device.ManufacturerName, device.ManufacturerURL, device.ModelName, device.ModelNumber, device.ModelURL, device.PresentationURL, device.SerialNumber, device.UniqueDeviceName);
              // The series is always reset to Unknown here.
              camera.Series = CamType.Unknown;
              if (cameras != null)
                  cameras.Add(camera);
              if (CameraAdded != null)
                  try
                  {
                      CameraAdded(camera);
                  }
                  catch (CallbackExecException CallbackExecEx)
                  {
                      // Subscriber exceptions reach the caller as CallbackExecException: one
                      // already of that type is rethrown, and any other is wrapped.
                      throw CallbackExecEx;
                  }
                  catch (Exception ex)
                  {
                      throw new CallbackExecException(ex);
                  }
          }
      }
      /// <summary>Обработает событие при завершении поиска</summary>
      private void SearchCompleted()
      {
          // The handle is set before the timer check, so a blocked SyncFind wakes even when no
          // async timer exists.
          if (stopEvents[0] != null)
              stopEvents[0].Set();

          System.Threading.Timer timer = Interlocked.Exchange(ref asyncSearchTimer, null);
          // A missing timer means another caller or Dispose already took it, so this caller stops
          // here and the events fire once.
          if (timer == null)
              return;
          timer.Dispose();

          if (deviceFinder != null)
          {
              try
              {
                  // Errors from cancelling are ignored, and the field is cleared either way so
                  // that the next AsyncFind builds a new finder.
                  deviceFinder.Dispose();
              }
              catch { }
              finally
              {
                  deviceFinder = null;
              }
          }
          Action endFind = endFindEvent;
          if (endFind != null)
              endFind();
          if (CameraSearchCompleted != null)
              try
              {
                  CameraSearchCompleted();
              }
              catch (CallbackExecException CallbackExecEx)
              {
                  // Same wrapping rule as in DeviceAdded, applied to completion subscribers.
                  throw CallbackExecEx;
              }
              catch (Exception ex)
              {
                  throw new CallbackExecException(ex);
              }
      }
      #endregion

      #region IDisposable Members
      public void Dispose()
        {
            // Stops the timer before it can fire SearchCompleted; the finder is cancelled but
            // stays in the field.
            this.isDisposed = true;
            System.Threading.Timer timer = Interlocked.Exchange(ref asyncSearchTimer, null);
            if (timer != null)
                timer.Dispose();
            // Stop UPnP device finder 
            if (deviceFinder != null)
                deviceFinder.Dispose();
        }
      #endregion
    }
}
