/******************************************************************************
* Основная реализация поддержки камер серии B
******************************************************************************/
using System;
using System.Reflection;

using Peldatro.Core;
using Peldatro.Log4net.Extensions;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.DifferentPublishExceptions;
using Peldatro.ApplicationEnviroment;
using Peldatro.NetworkDeviceInfo;
using Newtonsoft.Json;


using VideoSource;

using Peldatro.BSeries.SDK.Definitions;
using ScheduleElement = Peldatro.Camera.ScheduleElement;

namespace Peldatro.BSeries.SDK
{
   /// <summary> Реализация поддержки камер семейства B-Series </summary>
   public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
   {
      //===========================================================================
      // Предварительные методы трансляции
      //===========================================================================

      //===========================================================================
      private CamSchedule[] GetSchedule(ScheduleTypes type)
      {
         // Every device call, array index and extSchConf write below runs inside this try. A
         // failed config read, a schedule table shorter than eight entries, or an extSchConf array
         // shorter than the channel count therefore reaches the caller as a
         // CameraParamsReceptionException. A thread abort is caught separately without wrapping;
         // the runtime re-raises ThreadAbortException at the end of that catch unless
         // Thread.ResetAbort is called, so the abort still propagates. The unexpected-enum throw
         // at the end of the method sits outside the try and is never wrapped.
         try
         {
            // Each handled case follows the same pattern. It fetches one device structure and
            // converts each channel's two eight-entry time tables into a CamSchedule. It copies
            // side settings into the shared extSchConf object and returns the array. Only an
            // unhandled ScheduleTypes value leaves the switch, through the default branch.
            switch (type)
            {
               #region ScheduleTypes.RecordSchedule
               // Record case. Per channel it fills the schedule and extSchConf.KeepRecord; after
               // the loop it sets GenOverwrite and GenRecordLength. TimerVideoSchedule writes the
               // same two general fields, so if both schedule types are read, the values from
               // whichever was read last are the ones that remain in extSchConf.
               case ScheduleTypes.RecordSchedule:
                  {
                     // The value is replaced through the out parameter of the next call; this
                     // instance only gives the local a definite value beforehand.
                     EXTINFO_CONFIG extinfo = new EXTINFO_CONFIG();
                     // Reads the extended info block over the connection named by _conString with
                     // HHCMD_GET_EXTINFO. Its recordConfig member supplies the per-channel tables,
                     // KeepTime values, OverWrite and PackageTime used below. Only an exception
                     // from this call stops the method here.
                     DirectSDK.GetServerConfig(this._conString, HHCMD_NET.HHCMD_GET_EXTINFO, out extinfo);
                     // The channel count is the smaller of the structure's array length and the
                     // channel count the class holds. Example: 16 entries in ChRecordCfg with
                     // channelNum 4 gives 4 schedules, and entries 4 to 15 are ignored. With
                     // channelNum 0 the result is an empty array, but GenOverwrite and
                     // GenRecordLength are still updated after the loop.
                     int minChNum = Math.Min(extinfo.recordConfig.ChRecordCfg.Length, (int)this.channelNum);
                     // Slot i of the result corresponds to device channel i. On a normal return
                     // the loop has filled every slot, so no element is null.
                     Camera.CamSchedule[] schedules = new Camera.CamSchedule[minChNum];
                     for (int i = 0; i < minChNum; i++)
                     {
                        // The day lists are added to immediately without being created here, so a
                        // new CamSchedule must already expose non-null Everyday and Sunday to
                        // Saturday lists.
                        CamSchedule sh = new CamSchedule();
                        CH_RECORD_CONFIG ch;
                        // Both tSchTable1 and tSchTable2 of this entry are indexed 0 through 7
                        // below, so each needs at least eight entries. A shorter table throws
                        // IndexOutOfRangeException, which the catch wraps. In that case the
                        // KeepRecord values already written for earlier channels stay in
                        // extSchConf.
                        ch = extinfo.recordConfig.ChRecordCfg[i];
                        // Every CamSchedule built in this method, in all three cases, gets
                        // NSeriesMode set to false.
                        sh.NSeriesMode = false;
                        // Times are built by adding hours and then minutes to default(DateTime),
                        // which is 0001-01-01 00:00, so only the time of day carries meaning.
                        // Example: nBgnHour 8 and nBgnMinute 30 give 0001-01-01 08:30.
                        DateTime dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable1[1].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable1[1].nBgnMinute);
                        // The end time is computed independently, and nothing checks that it falls
                        // after the start. Example: nEndHour 24 and nEndMinute 0 give 0001-01-02
                        // 00:00, which is the next day with a time of day of 00:00. A start of
                        // 22:00 with an end of 06:15 yields an element whose end is earlier than
                        // its start.
                        DateTime dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable1[1].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable1[1].nEndMinute);
                        // Only a bDetectOpen value of exactly 1 marks the element as enabled. A
                        // value of 0, 2 or anything else gives false, and each branch assigns l
                        // explicitly.
                        bool l = false;
                        if (ch.tSchTable1[1].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        // Table index 1 is stored in Sunday. The full mapping in this method is:
                        // index 0 to Everyday, 1 to Sunday, 2 to Monday, 3 to Tuesday, 4 to
                        // Wednesday, 5 to Thursday, 6 to Friday and 7 to Saturday. Each day
                        // receives its tSchTable1 element first, so position 0 of a day list comes
                        // from tSchTable1 and position 1 from tSchTable2.
                        sh.Sunday.Add(new ScheduleElement(dt, dt1, l));

                        // dt must be restarted from default(DateTime) before the next period,
                        // because AddHours and AddMinutes add to the current value. Example:
                        // without the reset, a previous 08:30 plus a new nBgnHour 13 and
                        // nBgnMinute 0 would give 21:30 instead of 13:00.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable2[1].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable2[1].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable2[1].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable2[1].nEndMinute);
                        // l is cleared and then set again in both branches, so a flag from the
                        // previous element never carries over to this one.
                        l = false;
                        if (ch.tSchTable2[1].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        // Sunday now holds exactly two elements: [0] from tSchTable1[1] and [1]
                        // from tSchTable2[1]. Code that reads the list by position depends on this
                        // order.
                        sh.Sunday.Add(new ScheduleElement(dt, dt1, l));

                        // Index 0 is processed after Sunday here but goes to a different list.
                        // Only the order within a single list matters, so this does not change the
                        // result compared with the timer cases, which handle index 0 first.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable1[0].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable1[0].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable1[0].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable1[0].nEndMinute);
                        l = false;
                        if (ch.tSchTable1[0].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        // Everyday gets the first period from table index 0. Example: a start of
                        // 0:00 and an end of 23:59 give a span from 00:00 to 23:59 on the base
                        // date.
                        sh.Everyday.Add(new ScheduleElement(dt, dt1, l));

                        // Second Everyday period, from tSchTable2[0]. Like every other day,
                        // Everyday ends up with exactly two elements.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable2[0].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable2[0].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable2[0].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable2[0].nEndMinute);
                        l = false;
                        if (ch.tSchTable2[0].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Everyday.Add(new ScheduleElement(dt, dt1, l));

                        // Monday comes from table index 2. Minutes are not clamped: nBgnHour 7
                        // with nBgnMinute 90 gives 08:30, because AddMinutes carries the excess
                        // into the hour.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable1[2].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable1[2].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable1[2].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable1[2].nEndMinute);
                        l = false;
                        if (ch.tSchTable1[2].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Monday.Add(new ScheduleElement(dt, dt1, l));

                        // Second Monday period, from tSchTable2[2].
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable2[2].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable2[2].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable2[2].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable2[2].nEndMinute);
                        l = false;
                        if (ch.tSchTable2[2].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Monday.Add(new ScheduleElement(dt, dt1, l));

                        // Tuesday comes from table index 3. Hours are not clamped either: nBgnHour
                        // 25 gives 0001-01-02 01:00, so the time of day is 01:00 on the following
                        // day.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable1[3].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable1[3].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable1[3].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable1[3].nEndMinute);
                        l = false;
                        if (ch.tSchTable1[3].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Tuesday.Add(new ScheduleElement(dt, dt1, l));

                        // Second Tuesday period, from tSchTable2[3], with its own independent
                        // enable flag.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable2[3].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable2[3].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable2[3].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable2[3].nEndMinute);
                        l = false;
                        if (ch.tSchTable2[3].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Tuesday.Add(new ScheduleElement(dt, dt1, l));

                        // Wednesday comes from table index 4. Example: hours 12:00 to 13:30 with
                        // bDetectOpen 1 give an enabled element spanning 90 minutes.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable1[4].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable1[4].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable1[4].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable1[4].nEndMinute);
                        l = false;
                        if (ch.tSchTable1[4].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Wednesday.Add(new ScheduleElement(dt, dt1, l));

                        // Second Wednesday period, from tSchTable2[4].
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable2[4].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable2[4].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable2[4].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable2[4].nEndMinute);
                        l = false;
                        if (ch.tSchTable2[4].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Wednesday.Add(new ScheduleElement(dt, dt1, l));

                        // Thursday comes from table index 5. Example: start 9:45 and end 9:45 give
                        // an element whose start equals its end, and it is added as is.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable1[5].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable1[5].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable1[5].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable1[5].nEndMinute);
                        l = false;
                        if (ch.tSchTable1[5].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Thursday.Add(new ScheduleElement(dt, dt1, l));

                        // Second Thursday period, from tSchTable2[5].
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable2[5].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable2[5].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable2[5].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable2[5].nEndMinute);
                        l = false;
                        if (ch.tSchTable2[5].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Thursday.Add(new ScheduleElement(dt, dt1, l));

                        // Friday comes from table index 6. Example: bDetectOpen 0 with hours 18:00
                        // to 20:00 still adds the element, with its enabled flag set to false.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable1[6].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable1[6].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable1[6].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable1[6].nEndMinute);
                        l = false;
                        if (ch.tSchTable1[6].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Friday.Add(new ScheduleElement(dt, dt1, l));

                        // Second Friday period, from tSchTable2[6].
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable2[6].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable2[6].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable2[6].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable2[6].nEndMinute);
                        l = false;
                        if (ch.tSchTable2[6].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Friday.Add(new ScheduleElement(dt, dt1, l));

                        // Saturday comes from table index 7. This is the highest index read, which
                        // is why each table must have at least eight entries.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable1[7].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable1[7].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable1[7].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable1[7].nEndMinute);
                        l = false;
                        if (ch.tSchTable1[7].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Saturday.Add(new ScheduleElement(dt, dt1, l));

                        // Second Saturday period, from tSchTable2[7]. After this step every day
                        // list and Everyday each hold two elements.
                        dt = new DateTime();
                        dt = dt.AddHours(ch.tSchTable2[7].nBgnHour);
                        dt = dt.AddMinutes(ch.tSchTable2[7].nBgnMinute);
                        dt1 = new DateTime();
                        dt1 = dt1.AddHours(ch.tSchTable2[7].nEndHour);
                        dt1 = dt1.AddMinutes(ch.tSchTable2[7].nEndMinute);
                        l = false;
                        if (ch.tSchTable2[7].bDetectOpen == 1)
                        {
                           l = true;
                        }
                        else
                        {
                           l = false;
                        }
                        sh.Saturday.Add(new ScheduleElement(dt, dt1, l));

                        // KeepRecord must have at least minChNum entries, or this write throws and
                        // the catch wraps it. It runs before the schedule is stored in the result,
                        // but a throw discards the whole result array anyway. KeepTime is copied
                        // without conversion.
                        this.extSchConf.KeepRecord[i] = ch.KeepTime;

                        // The finished schedule goes into the slot matching its channel index.
                        schedules[i] = sh;
                     }
                     // This is a single setting for the whole record block, not per channel. Only
                     // a value of exactly 1 maps to true, and it is set even when no channels were
                     // read.
                     if (extinfo.recordConfig.OverWrite == 1)
                     {
                        extSchConf.GenOverwrite = true;
                     }
                     else
                     {
                        extSchConf.GenOverwrite = false;
                     }
                     // PackageTime is copied unchanged into GenRecordLength, with no unit
                     // conversion.
                     extSchConf.GenRecordLength = extinfo.recordConfig.PackageTime;

                     // The array length equals the capped channel count computed above, not
                     // necessarily channelNum.
                     return schedules;
                  }
               #endregion

               #region ScheduleTypes.TimerVideoSchedule
               // Timer video case. It uses the same two-table, eight-index layout from the
               // HHCMD_GET_RECORD_CONFIG structure and handles index 0 (Everyday) first. Per
               // channel it fills KeepTimer and the three storage flags; after the loop it sets
               // GenRecordLength, GenOverwrite, SecondChannel and CheckDisk.
               case ScheduleTypes.TimerVideoSchedule:
                  {
                     TIMER_RECORD_CONFIG configuration;
                     configuration = new TIMER_RECORD_CONFIG();
                     // The value assigned above is replaced through the out parameter; ChRecordCfg
                     // in this structure holds CH_TIMER_RECORD_CONFIG entries.
                     DirectSDK.GetServerConfig(this._conString, HHCMD_NET.HHCMD_GET_RECORD_CONFIG, out configuration);
                     // The count is capped the same way as in the record case. KeepTimer,
                     // RecordLocalStorage, RecordFTP and RecordEmail in extSchConf must each have
                     // at least chanNumber entries.
                     int chanNumber = Math.Min(configuration.ChRecordCfg.Length, (int)this.channelNum);
                     CamSchedule[] schedules = new CamSchedule[chanNumber];
                     for (int index = 0; index < chanNumber; index++)
                     {
                        CamSchedule result = new CamSchedule();
                        // Each entry needs tSchTable1 and tSchTable2 with at least eight elements,
                        // because indexes 0 to 7 are all read.
                        CH_TIMER_RECORD_CONFIG currentChannel = configuration.ChRecordCfg[index];
                        result.NSeriesMode = false;
                        // The time is built the same way as in the record case: default(DateTime)
                        // plus hours, then minutes. Example: nBgnHour 6 and nBgnMinute 5 give
                        // 06:05.
                        DateTime dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[0].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[0].nBgnMinute);
                        DateTime dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[0].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[0].nEndMinute);
                        bool isEnabled = false;
                        if (currentChannel.tSchTable1[0].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Everyday receives the index 0 periods first in this case. The
                        // day-to-index mapping matches the record case exactly.
                        result.Everyday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[0].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[0].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[0].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[0].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[0].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Everyday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[1].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[1].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[1].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[1].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[1].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Sunday is table index 1, and tSchTable1 is added before tSchTable2.
                        result.Sunday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[1].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[1].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[1].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[1].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[1].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Sunday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[2].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[2].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[2].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[2].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[2].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Monday is index 2, and its two elements come from tSchTable1[2] and
                        // tSchTable2[2], in that order.
                        result.Monday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[2].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[2].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[2].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[2].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[2].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Monday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[3].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[3].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[3].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[3].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[3].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Tuesday is index 3.
                        result.Tuesday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[3].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[3].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[3].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[3].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[3].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Tuesday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[4].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[4].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[4].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[4].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[4].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Wednesday is index 4.
                        result.Wednesday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[4].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[4].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[4].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[4].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[4].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Wednesday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[5].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[5].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[5].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[5].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[5].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Thursday is index 5.
                        result.Thursday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[5].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[5].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[5].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[5].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[5].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Thursday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[6].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[6].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[6].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[6].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[6].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Friday is index 6.
                        result.Friday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[6].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[6].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[6].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[6].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[6].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Friday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[7].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[7].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[7].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[7].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[7].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Saturday is index 7, the last table entry read.
                        result.Saturday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[7].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[7].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[7].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[7].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[7].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Saturday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        // KeepTimer is the timer counterpart of KeepRecord and is filled from this
                        // channel's KeepTime without conversion.
                        this.extSchConf.KeepTimer[index] = currentChannel.KeepTime;

                        // The schedule is stored before the flags are decoded. If a flag write
                        // throws, the catch wraps the exception and the array is never returned.
                        schedules[index] = result;
                        // RecordSvaeMode is a bit mask: bit value 1 maps to local storage, 2 to
                        // email and 4 to FTP. Example: 5 (binary 101) gives local true, email
                        // false and FTP true; 6 gives email and FTP. Other bits, such as 8, are
                        // ignored.
                        this.extSchConf.RecordLocalStorage[index] = (currentChannel.RecordSvaeMode & 1) == 1;
                        // Bit value 4 is tested here, which is the third bit rather than the
                        // second.
                        this.extSchConf.RecordFTP[index] = (currentChannel.RecordSvaeMode & 4) == 4;
                        // Bit value 2, the second bit, drives the email flag.
                        this.extSchConf.RecordEmail[index] = (currentChannel.RecordSvaeMode & 2) == 2;
                     }
                     // GenRecordLength is set before the overwrite flag here, but the two fields
                     // are independent, so the order does not matter. The value overwrites
                     // anything a previous record-schedule read stored.
                     extSchConf.GenRecordLength = configuration.PackageTime;
                     // Only a value of exactly 1 gives true. This is the same GenOverwrite field
                     // the record case writes.
                     if (configuration.OverWrite == 1)
                     {
                        extSchConf.GenOverwrite = true;
                     }
                     else
                     {
                        extSchConf.GenOverwrite = false;
                     }
                     // SecondChannel is true only when MainVEnc equals exactly 1; any other value
                     // clears it.
                     if (configuration.MainVEnc == 1)
                     {
                        this.extSchConf.SecondChannel = true;
                     }
                     else
                     {
                        this.extSchConf.SecondChannel = false;
                     }
                     // CheckDisk follows the same rule: exactly 1 gives true, and anything else
                     // gives false.
                     if (configuration.CheckDisk == 1)
                     {
                        this.extSchConf.CheckDisk = true;
                     }
                     else
                     {
                        this.extSchConf.CheckDisk = false;
                     }
                     // The array length is min(ChRecordCfg.Length, channelNum), and every slot is
                     // filled.
                     return schedules;
                  }
               #endregion

               #region ScheduleTypes.TimerSnapSchedule
               // Timer snapshot case. It reads HHCMD_GET_SHOOT_CONFIG and maps the tables the same
               // way. Per channel it fills KeepShoot, ShootInterval and three storage flags, and
               // after the loop it sets ShootOverwrite. It does not touch GenOverwrite or
               // GenRecordLength, so values from the record cases survive a snapshot read.
               case ScheduleTypes.TimerSnapSchedule:
                  {
                     TIMER_SHOOT_CONFIG configuration;
                     configuration = new TIMER_SHOOT_CONFIG();
                     // The structure comes back through the out parameter. Its ChShootCfg array
                     // drives the loop below.
                     DirectSDK.GetServerConfig(this._conString, HHCMD_NET.HHCMD_GET_SHOOT_CONFIG, out configuration);
                     // KeepShoot, ShootLocalStorage, ShootFTP, ShootEmail and ShootInterval in
                     // extSchConf must each have at least chanNumber entries, or the writes throw
                     // and are wrapped.
                     int chanNumber = Math.Min(configuration.ChShootCfg.Length, (int)this.channelNum);
                     CamSchedule[] schedules = new CamSchedule[chanNumber];
                     for (int index = 0; index < chanNumber; index++)
                     {
                        CamSchedule result = new CamSchedule();
                        // This entry needs eight-element tSchTable1 and tSchTable2 arrays like the
                        // other cases.
                        CH_TIMER_SHOOT_CONFIG currentChannel = configuration.ChShootCfg[index];
                        result.NSeriesMode = false;
                        DateTime dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[0].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[0].nBgnMinute);
                        DateTime dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[0].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[0].nEndMinute);
                        bool isEnabled = false;
                        if (currentChannel.tSchTable1[0].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Index 0 goes to Everyday first, exactly as in the timer video case.
                        result.Everyday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[0].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[0].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[0].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[0].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[0].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Everyday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[1].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[1].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[1].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[1].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[1].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Sunday is index 1.
                        result.Sunday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[1].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[1].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[1].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[1].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[1].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Sunday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[2].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[2].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[2].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[2].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[2].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Monday is index 2.
                        result.Monday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[2].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[2].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[2].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[2].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[2].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Monday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[3].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[3].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[3].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[3].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[3].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Tuesday is index 3.
                        result.Tuesday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[3].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[3].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[3].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[3].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[3].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Tuesday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[4].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[4].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[4].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[4].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[4].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Wednesday is index 4.
                        result.Wednesday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[4].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[4].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[4].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[4].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[4].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Wednesday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[5].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[5].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[5].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[5].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[5].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Thursday is index 5.
                        result.Thursday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[5].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[5].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[5].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[5].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[5].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Thursday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[6].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[6].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[6].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[6].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[6].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Friday is index 6.
                        result.Friday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[6].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[6].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[6].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[6].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[6].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Friday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable1[7].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable1[7].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable1[7].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable1[7].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable1[7].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        // Saturday is index 7.
                        result.Saturday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        dateTime = new DateTime();
                        dateTime = dateTime.AddHours(currentChannel.tSchTable2[7].nBgnHour);
                        dateTime = dateTime.AddMinutes(currentChannel.tSchTable2[7].nBgnMinute);
                        dateTime2 = new DateTime();
                        dateTime2 = dateTime2.AddHours(currentChannel.tSchTable2[7].nEndHour);
                        dateTime2 = dateTime2.AddMinutes(currentChannel.tSchTable2[7].nEndMinute);
                        isEnabled = false;
                        if (currentChannel.tSchTable2[7].bDetectOpen == 1)
                        {
                           isEnabled = true;
                        }
                        else
                        {
                           isEnabled = false;
                        }
                        result.Saturday.Add(new ScheduleElement(dateTime, dateTime2, isEnabled));

                        // KeepTime is copied unchanged into the snapshot-specific KeepShoot array.
                        this.extSchConf.KeepShoot[index] = currentChannel.KeepTime;

                        schedules[index] = result;
                        // ShootSaveMode uses the same bit layout as RecordSvaeMode: 1 for local
                        // storage, 2 for email and 4 for FTP. Example: 3 gives local and email
                        // true and FTP false.
                        this.extSchConf.ShootLocalStorage[index] = (currentChannel.ShootSaveMode & 1) == 1;
                        this.extSchConf.ShootFTP[index] = (currentChannel.ShootSaveMode & 4) == 4;
                        this.extSchConf.ShootEmail[index] = (currentChannel.ShootSaveMode & 2) == 2;
                        // ShootInterval is copied as the device reports it, with no scaling or
                        // range check.
                        this.extSchConf.ShootInterval[index] = currentChannel.ShootInterval;
                     }
                     // ShootOverwrite is separate from GenOverwrite. Only exactly 1 gives true,
                     // and it is set even when no channels were read.
                     if (configuration.OverWrite == 1)
                     {
                        this.extSchConf.ShootOverwrite = true;
                     }
                     else
                     {
                        this.extSchConf.ShootOverwrite = false;
                     }
                     // As in the other cases, every slot of the returned array is filled.
                     return schedules;
                  }
               #endregion
               // The default branch exits the switch without building anything, so control falls
               // through to the unexpected-enum throw after the try.
               default:
                  break;
            }
         }
         catch (System.Threading.ThreadAbortException) { }
         catch (Exception exc)
         {
            // The wrapper carries the connection string, the inner exception and a label such as
            // "GetSchedule(TimerSnapSchedule)" built from the method name and type. Settings
            // already written to extSchConf before the failure are not rolled back.
            throw new CameraParamsReceptionException(this._conString, MethodBase.GetCurrentMethod().Name + '(' + type.ToString() + ')', exc, "");
         }
         // This line is reached from the default branch. It sits outside the try, so the exception
         // is not wrapped in CameraParamsReceptionException.
         throw new EnumValueIsUnexpectedException<ScheduleTypes>(type);
      }

   }
}
