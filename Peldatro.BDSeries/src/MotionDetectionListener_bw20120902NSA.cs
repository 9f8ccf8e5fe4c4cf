/*
 * Listens for motion and input-status events from a camera over a long-lived HTTP request.
 * WorkerThread builds an eventdata.cgi monitor URL naming one motion group per entry in thresholds
 * plus the IO group, then reads the response line by line. Each line goes through
 * ParseMotionDetection and ParseSensor, and the results drive the on, off and level handlers and
 * SensorDataProcess. The per-zone isRaised flags in thresholds and the shared isDetectionRaised
 * flag carry state from one line to the next, and isDetectionRaised is cleared whenever a
 * connection ends. Start calls GetMotionDetectionParams before handing over to the base Start.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Peldatro.CameraStream;
using Peldatro.WebSourceView;
using Microsoft.ApplicationBlocks.ExceptionManagement;

namespace Peldatro.BDSeries
{
   internal class MotionDetectionListener_bw20120902NSA:MotionDetectorListener
   {

      /// <summary>
      /// Captures everything between "IO:Status=" and the last following semicolon on the line,
      /// since .+ is greedy; ParseSensor accepts the capture only when it is exactly 14 characters.
      /// </summary>
      private static readonly Regex SensorValueRegex = new Regex("IO:Status=(.+);");


      /// <summary>
      /// Group 1 is the optional zone number, group 2 the level and group 3 the Triggered digit;
      /// the second branch, a bare zone name, fills only group 4. For example
      /// "Motion2:Level=40;Triggered=1" gives groups 2, 40 and 1, while "Motion3" alone matches the
      /// second branch with group 4 set to 3.
      /// </summary>
      private static readonly Regex MotionValueRegex = new Regex("Motion(\\d+){0,1}:Level=(\\d+);Triggered=(\\d)|Motion(\\d+){0,1}");


      public MotionDetectionListener_bw20120902NSA(Camera camera, ushort port):base(camera,port){}

      /// <summary>
      /// Does nothing while IsGetInProgress is true; otherwise GetMotionDetectionParams runs before
      /// base.Start.
      /// </summary>
      public override void Start()
      {
         if (!IsGetInProgress)
         {
            GetMotionDetectionParams();
            base.Start();
         }
      }

      /// <summary>
      /// Reconnects in a loop until stopEvent is set: each pass opens one monitor request and stays
      /// in the reader loop until the stream ends, stop is signaled or an exception is thrown, and
      /// the 10 ms wait of the outer loop is the only delay before the next attempt.
      /// </summary>
      public override void WorkerThread()
      {
         while (!stopEvent.WaitOne(10, true))
         {
            try
            {
               String ipString = connectionParameters.ip;
               String portString = connectionParameters.port.ToString();

               // Names one motion group per threshold: with three entries the text is
               // "Motion,Motion1,Motion2"; with none it stays empty and the group parameter
               // becomes ",IO,".
               String threshold = "";
               for (int i = 0; i < thresholds.Count; i++)
               {
                  if (i == 0)
                  {
                     threshold += "Motion";
                  }
                  else
                  {
                     threshold += ",Motion" + i;
                  }
               }

               String url = @"http://" + ipString + ":" + portString +
                            @"/cgi-bin/admin/eventdata.cgi?action=monitor&group=" + threshold + ",IO,&MotionParam=Triggered,Level";
               
               
               HttpWebRequest request = null;
               request = HttpSource.GetWebRequest(url, connectionParameters, true);
               WebResponse response = request.GetResponse();
               System.IO.Stream responseStream = response.GetResponseStream();
               // One packet serves every line of this connection, so fields set for an earlier
               // line, such as statusMotionAlarm, stay in it until overwritten.
               VideoSource.ALARM_MSG_NOTIFY packet = new VideoSource.ALARM_MSG_NOTIFY();
               bool isAnyMotionDetectionRaised = false;
               using (System.IO.StreamReader reader = new System.IO.StreamReader(responseStream, System.Text.Encoding.UTF8))
               {
                  while (!stopEvent.WaitOne(0, true))
                  {
                     // A null line means the stream has closed, so the loop ends and the outer
                     // loop reconnects.
                     string message = reader.ReadLine();
                     if (message == null)
                     {
                        break;
                     }

                     if (message != null)
                     {
                        MotionString motionDetection = ParseMotionDetection(message);
                        
                        byte[] sensorInfo = ParseSensor(message);
                        DateTime now = DateTime.Now;
                        // The timestamp is refreshed on every line, matched or not, before any
                        // handler sees the packet.
                        packet.alarmStatus.year = (byte)((now.Year)&0x0F);
                        packet.alarmStatus.month = (byte)(now.Month);
                        packet.alarmStatus.week = (byte)(now.DayOfWeek - 1);
                        packet.alarmStatus.day = (byte)(now.Day);
                        packet.alarmStatus.hour = (byte)(now.Hour);
                        packet.alarmStatus.minute = (byte)(now.Minute);
                        packet.alarmStatus.second = (byte)(now.Second);
                        // State None means the line did not match MotionValueRegex, so only the
                        // sensor check and the recount below apply to it.
                        if (motionDetection.state != MotionState.None)
                        {
                           if (motionDetection.state == MotionState.Active)
                           {
                              // The on notification fires only on a change from no raised zone to
                              // a raised zone. Further activations while any zone is raised only
                              // mark their own zone.
                              // A detector index past the zone list is ignored for state
                              // tracking, but it can still raise the notification.
                              if (thresholds.Count > motionDetection.detector)
                              {
                                 thresholds[motionDetection.detector].isRaised = true;
                              }

                              if (!isDetectionRaised)
                              {
                                 if (motionDetectionOnHandlers != null)
                                 {
                                    packet.alarmStatus.statusMotionAlarm = 1; //detect on                                    
                                    packet.alarmStatus.SensorAlarmRec = new byte[] {2};
                                    motionDetectionOnHandlers(this, packet);
                                 }
                              }
                           }
                           else if ((motionDetection.state == MotionState.Inactive || motionDetection.state == MotionState.Disable))
                           {
                              if (isDetectionRaised)
                              {
                                 if (thresholds.Count > motionDetection.detector)
                                 {
                                    thresholds[motionDetection.detector].isRaised = false;
                                 }

                                 if (motionDetectionOffHandlers != null)
                                 {
                                    packet.alarmStatus.statusMotionAlarm = 2; //detect off
                                    packet.alarmStatus.SensorAlarmRec = new byte[] {2};
                                    motionDetectionOffHandlers(this, packet);
                                 }
                              }
                           }
                           
                           // Every matched motion line, whatever its state, reports its level; a
                           // bare zone line reports 0.
                           MotionDetectorPacket packetMD = new MotionDetectorPacket();
                           packetMD.Level = motionDetection.level;
                           if (motionDetectorSignalGetHandlers != null)
                           {
                              motionDetectorSignalGetHandlers(this, packetMD);
                           }
                        }

                        // ParseSensor returns null unless the status text is 14 characters long,
                        // so other lines skip sensor processing.
                        if (sensorInfo != null)
                        {
                           SensorDataProcess(sensorInfo,packet);
                        }

                        // Recomputes the shared flag from all zones after each line, so the next
                        // line's on and off decisions see whether any zone is still raised; with
                        // no thresholds it stays false.
                        isAnyMotionDetectionRaised = false;
                        foreach (ThresholdDefinition t in thresholds)
                        {
                           if (t.isRaised)
                           {
                              isAnyMotionDetectionRaised = true;
                           }
                        }
                        isDetectionRaised = isAnyMotionDetectionRaised;

                     }
                  }
               }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
               // Any other failure, such as a connection or read error, is published and the outer
               // loop tries again after its 10 ms wait.
               ExceptionManager.Publish(new CameraMotionDetectionSignalReceivingException(connectionParameters, ex));
            }
            finally
            {
               // Clearing the flag on every exit from a connection lets the first active line of
               // the next connection fire the on notification again; the per-zone isRaised flags
               // are not cleared here.
               isDetectionRaised = false;
            }
         }
      }

      /// <summary>
      /// Each of the 14 characters becomes its character code through Convert.ToByte(char), so a
      /// status of "10000000000000" yields 49 followed by thirteen 48s.
      /// </summary>
      private byte[] ParseSensor(string motionDetectionString)
      {
         byte[] sensorInfo = null;
         Match match = SensorValueRegex.Match(motionDetectionString);
         // A failed match has length 0.
         if (match.Length != 0)
         {
            if (match.Groups[1].Length == 14)
            {
               string values = match.Groups[1].Value;
               sensorInfo = values.Select(b => Convert.ToByte(b)).ToArray();
            }
         }
         return sensorInfo;
      }

      private MotionString ParseMotionDetection(string motionDetectionString)
      {
         Match match = MotionValueRegex.Match(motionDetectionString);
         // Detector 0, level 0 and state None is what a non-matching line returns.
         MotionString motionDetection = new MotionString(0,0,MotionState.None);
         if (match.Length != 0)
         {
            int detectorIndex = 0;
            if(match.Groups[1].Length != 0)
            {
               detectorIndex = Convert.ToInt32(match.Groups[1].Value);
            }

            // Group 4 is set only by the bare-name branch, so at most one of groups 1 and 4
            // supplies the index, and a name without a number means zone 0.
            if(match.Groups[4].Length != 0)
            {
               detectorIndex = Convert.ToInt32(match.Groups[4].Value);
            }
            int detectionLevel = 0;
            if (match.Groups[2].Length != 0)
            {
                detectionLevel = Convert.ToInt32(match.Groups[2].Value);
            }

            MotionState detectiorState = MotionState.None;
            // No Triggered digit means the bare-name branch matched, which counts as Disable; a
            // digit other than 0 or 1 leaves the state None. For example
            // "Motion1:Level=35;Triggered=0" gives detector 1, level 35, Inactive.
            if ( match.Groups[3].Length == 0 )
            {
               detectiorState = MotionState.Disable;
            }
            else if (match.Groups[3].Value == "1")
            {
               detectiorState = MotionState.Active;
            }
            else if (match.Groups[3].Value == "0")
            {
               detectiorState = MotionState.Inactive;
            }
            motionDetection = new MotionString(detectorIndex, detectionLevel, detectiorState);
         }
         return motionDetection;
      }


      /// <summary>
      /// None marks an unmatched line; Disable marks a zone named without level data.
      /// </summary>
      public enum MotionState
      { 
         Inactive,
         Active,
         Disable,
         None
      }

      /// <summary>
      /// One parsed motion line: zone index, level and state.
      /// </summary>
      private struct MotionString
      {
         public int detector;
         public int level;
         public MotionState state;
         public MotionString(int detectorIndex, int detectionLevel, MotionState detectiorState)
         {
            detector = detectorIndex;
            level = detectionLevel;
            state = detectiorState;
         }
      }
   }
}
