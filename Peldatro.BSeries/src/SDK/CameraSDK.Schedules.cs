/*
 * Builds three kinds of device schedule configuration from CamSchedule objects and writes each
 * kind back to the device: continuous recording, timer video recording and timed snapshots. Each
 * branch reads the device's current structure with DirectSDK.GetServerConfig and edits two
 * time-window tables per channel. It then adds per-channel values and general flags taken from the
 * extSchConf field and sends the structure back with DirectSDK.SetServerConfig. In every table,
 * slot 0 holds the Everyday windows and slots 1 to 7 hold Sunday through Saturday. Exceptions
 * raised inside the branches are wrapped as CameraParamsSetException, and a ScheduleTypes value
 * with no branch ends in EnumValueIsUnexpectedException.
 */
using System;
using System.Reflection;
using System.Threading;
using Peldatro.Camera;
using Peldatro.Net;
using Peldatro.BSeries.SDK.Definitions;
namespace Peldatro.BSeries.SDK
{
    public partial class CameraSDK : BSeriesBaseCamera, ITransmittedParameters
    {
        #region private part

        /// <summary>
        /// Takes one CamSchedule per channel in conf, indexed from 0 to ChannelNum - 1, and a
        /// ScheduleTypes value that picks which device structure is rewritten. Every branch does a
        /// read, modify, write sequence: fetch, patch the tables for all channels, then send.
        /// Fields this method never touches keep the values the device reported. On success it
        /// returns the enum's default value. The return value of SetServerConfig is not inspected,
        /// so a device-side result does not reach the caller through this return.
        /// </summary>
        VideoSource.HHERR_CODE SetSchedule(CamSchedule[] conf, ScheduleTypes type)
        {
            // The rights check sits before the try block, so whatever CheckSecurityLevel throws
            // reaches the caller as it is and is not wrapped in CameraParamsSetException. No
            // device read or write happens before this check passes.
            CheckSecurityLevel(x => x == UserSecurityLevelType.Administrator, true);
            try
            {
                // Only three values have branches, and each branch returns on success. Any other
                // ScheduleTypes value leaves the switch without matching, falls out of the try
                // block and reaches the EnumValueIsUnexpectedException at the end of the method.
                switch (type)
                {
                    // Continuous recording branch. It patches the recordConfig part of the
                    // extended-info structure and changes nothing else in that structure.
                    case ScheduleTypes.RecordSchedule:
                        {
                            EXTINFO_CONFIG config = new EXTINFO_CONFIG();
                            // The whole extended-info structure is fetched first, so the later
                            // SetServerConfig call sends back every unrelated field with the
                            // device's own values. Skipping this read would send a freshly
                            // constructed structure, which would overwrite all those fields with
                            // defaults. The channel argument is _conString.channel, while the loop
                            // below still walks every index up to ChannelNum.
                            DirectSDK.GetServerConfig(_conString, HHCMD_NET.HHCMD_GET_EXTINFO, _conString.channel, out config);

                            // Runs once per channel. conf, the device's ChRecordCfg array and
                            // extSchConf.KeepRecord must each hold at least ChannelNum entries. A
                            // shorter array throws IndexOutOfRangeException in the middle of the
                            // loop, which the general catch wraps, and in that case nothing is
                            // sent to the device.
                            for (int c = 0; c < ChannelNum; c++)
                            {
                                // A null entry in conf causes a NullReferenceException at the
                                // first day-list access below, and that exception is also wrapped
                                // by the general catch.
                                CamSchedule channelSchedule = conf[c];

                                CH_RECORD_CONFIG configOfChannel;
                                // All table edits for channel c go through configOfChannel's
                                // tSchTable1 and tSchTable2 arrays. Index i in both arrays refers
                                // to the same day slot, and table 1 takes the first window of that
                                // day while table 2 takes the second.
                                configOfChannel = config.recordConfig.ChRecordCfg[c];
                                // The number of windows in a day list decides what happens to that
                                // day's slot. Exactly two windows are written, one window goes to
                                // table 1 with table 2 switched off, zero switch both slots off,
                                // and more than two leave the slot exactly as the
                                // device reported it. Slot 0 belongs to Everyday.
                                int tableShcedCount = channelSchedule.Everyday.Count;
                                // Trace for count 0: table 1 slot 0 is disabled, the count becomes
                                // 1, and the next test then disables table 2 slot 0 as well. Trace
                                // for count 1: table 2 slot 0 is disabled here, and table 1 slot 0
                                // takes the single window in the loop after the day blocks.
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[0].bDetectOpen = 0;
                                        // Raising the count from 0 to 1 makes the following ==1
                                        // test true, so a day with no windows disables both tables
                                        // through one path. It also keeps the later ==2 test
                                        // false, so nothing further is written for this slot.
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[0].bDetectOpen = 0;
                                    }
                                }
                                // Here only a day with exactly two windows gets both tables. With
                                // three or more windows neither test matches, and both slots keep
                                // the device's current values for hours, minutes and enable flag.
                                if (tableShcedCount == 2)
                                {
                                    // Only hour and minute are sent, so seconds are dropped: a
                                    // start of 08:30:45 becomes nBgnHour 8 and nBgnMinute 30.
                                    // Convert.ToByte throws OverflowException for values outside 0
                                    // to 255, and that exception is wrapped by the general catch.
                                    configOfChannel.tSchTable1[0].nBgnHour = Convert.ToByte(channelSchedule.Everyday[0].Start.Hour);
                                    configOfChannel.tSchTable1[0].nBgnMinute = Convert.ToByte(channelSchedule.Everyday[0].Start.Minute);
                                    configOfChannel.tSchTable1[0].nEndHour = Convert.ToByte(channelSchedule.Everyday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[0].nEndMinute = Convert.ToByte(channelSchedule.Everyday[0].Finish.Minute);
                                    // The Active flag is stored as a byte flag, 1 for an active
                                    // window and 0 for an inactive one. An inactive window keeps
                                    // its written times but is sent switched off.
                                    if (channelSchedule.Everyday[0].Active)
                                        configOfChannel.tSchTable1[0].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[0].bDetectOpen = 0;

                                    // The second Everyday window goes into table 2 at the same
                                    // slot 0, using the same hour, minute and flag conversion as
                                    // the first window.
                                    configOfChannel.tSchTable2[0].nBgnHour = Convert.ToByte(channelSchedule.Everyday[1].Start.Hour);
                                    configOfChannel.tSchTable2[0].nBgnMinute = Convert.ToByte(channelSchedule.Everyday[1].Start.Minute);
                                    configOfChannel.tSchTable2[0].nEndHour = Convert.ToByte(channelSchedule.Everyday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[0].nEndMinute = Convert.ToByte(channelSchedule.Everyday[1].Finish.Minute);
                                    if (channelSchedule.Everyday[1].Active)
                                        configOfChannel.tSchTable2[0].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[0].bDetectOpen = 0;
                                }

                                // Sunday maps to slot 1. The handling is the same as for Everyday:
                                // zero windows disable both tables, one window disables only table
                                // 2, two windows are written, and more than two leave the slot
                                // unchanged.
                                tableShcedCount = channelSchedule.Sunday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[1].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[1].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    // The first Sunday window is written to table 1 slot 1. Its
                                    // Start supplies nBgnHour and nBgnMinute, and its Finish
                                    // supplies nEndHour and nEndMinute.
                                    configOfChannel.tSchTable1[1].nBgnHour = Convert.ToByte(channelSchedule.Sunday[0].Start.Hour);
                                    configOfChannel.tSchTable1[1].nBgnMinute = Convert.ToByte(channelSchedule.Sunday[0].Start.Minute);
                                    configOfChannel.tSchTable1[1].nEndHour = Convert.ToByte(channelSchedule.Sunday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[1].nEndMinute = Convert.ToByte(channelSchedule.Sunday[0].Finish.Minute);
                                    if (channelSchedule.Sunday[0].Active)
                                        configOfChannel.tSchTable1[1].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[1].bDetectOpen = 0;

                                    // The second Sunday window is written to table 2 slot 1, so
                                    // the pair at index 1 describes all of Sunday for this
                                    // channel.
                                    configOfChannel.tSchTable2[1].nBgnHour = Convert.ToByte(channelSchedule.Sunday[1].Start.Hour);
                                    configOfChannel.tSchTable2[1].nBgnMinute = Convert.ToByte(channelSchedule.Sunday[1].Start.Minute);
                                    configOfChannel.tSchTable2[1].nEndHour = Convert.ToByte(channelSchedule.Sunday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[1].nEndMinute = Convert.ToByte(channelSchedule.Sunday[1].Finish.Minute);
                                    if (channelSchedule.Sunday[1].Active)
                                        configOfChannel.tSchTable2[1].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[1].bDetectOpen = 0;
                                }


                                // Monday maps to slot 2. The zero, one, two and more-than-two
                                // rules are the same as for the slots above.
                                tableShcedCount = channelSchedule.Monday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[2].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[2].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    // A Monday window of 22:00 to 23:59 is sent as nBgnHour 22,
                                    // nBgnMinute 0, nEndHour 23 and nEndMinute 59. Nothing here
                                    // compares the end with the start.
                                    configOfChannel.tSchTable1[2].nBgnHour = Convert.ToByte(channelSchedule.Monday[0].Start.Hour);
                                    configOfChannel.tSchTable1[2].nBgnMinute = Convert.ToByte(channelSchedule.Monday[0].Start.Minute);
                                    configOfChannel.tSchTable1[2].nEndHour = Convert.ToByte(channelSchedule.Monday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[2].nEndMinute = Convert.ToByte(channelSchedule.Monday[0].Finish.Minute);
                                    if (channelSchedule.Monday[0].Active)
                                        configOfChannel.tSchTable1[2].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[2].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[2].nBgnHour = Convert.ToByte(channelSchedule.Monday[1].Start.Hour);
                                    configOfChannel.tSchTable2[2].nBgnMinute = Convert.ToByte(channelSchedule.Monday[1].Start.Minute);
                                    configOfChannel.tSchTable2[2].nEndHour = Convert.ToByte(channelSchedule.Monday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[2].nEndMinute = Convert.ToByte(channelSchedule.Monday[1].Finish.Minute);
                                    if (channelSchedule.Monday[1].Active)
                                        configOfChannel.tSchTable2[2].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[2].bDetectOpen = 0;
                                }


                                // Tuesday maps to slot 3, following the same count rules.
                                tableShcedCount = channelSchedule.Tuesday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[3].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[3].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[3].nBgnHour = Convert.ToByte(channelSchedule.Tuesday[0].Start.Hour);
                                    configOfChannel.tSchTable1[3].nBgnMinute = Convert.ToByte(channelSchedule.Tuesday[0].Start.Minute);
                                    configOfChannel.tSchTable1[3].nEndHour = Convert.ToByte(channelSchedule.Tuesday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[3].nEndMinute = Convert.ToByte(channelSchedule.Tuesday[0].Finish.Minute);
                                    if (channelSchedule.Tuesday[0].Active)
                                        configOfChannel.tSchTable1[3].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[3].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[3].nBgnHour = Convert.ToByte(channelSchedule.Tuesday[1].Start.Hour);
                                    configOfChannel.tSchTable2[3].nBgnMinute = Convert.ToByte(channelSchedule.Tuesday[1].Start.Minute);
                                    configOfChannel.tSchTable2[3].nEndHour = Convert.ToByte(channelSchedule.Tuesday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[3].nEndMinute = Convert.ToByte(channelSchedule.Tuesday[1].Finish.Minute);
                                    if (channelSchedule.Tuesday[1].Active)
                                        configOfChannel.tSchTable2[3].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[3].bDetectOpen = 0;
                                }


                                // Wednesday maps to slot 4, following the same count rules.
                                tableShcedCount = channelSchedule.Wednesday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[4].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[4].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[4].nBgnHour = Convert.ToByte(channelSchedule.Wednesday[0].Start.Hour);
                                    configOfChannel.tSchTable1[4].nBgnMinute = Convert.ToByte(channelSchedule.Wednesday[0].Start.Minute);
                                    configOfChannel.tSchTable1[4].nEndHour = Convert.ToByte(channelSchedule.Wednesday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[4].nEndMinute = Convert.ToByte(channelSchedule.Wednesday[0].Finish.Minute);
                                    if (channelSchedule.Wednesday[0].Active)
                                        configOfChannel.tSchTable1[4].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[4].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[4].nBgnHour = Convert.ToByte(channelSchedule.Wednesday[1].Start.Hour);
                                    configOfChannel.tSchTable2[4].nBgnMinute = Convert.ToByte(channelSchedule.Wednesday[1].Start.Minute);
                                    configOfChannel.tSchTable2[4].nEndHour = Convert.ToByte(channelSchedule.Wednesday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[4].nEndMinute = Convert.ToByte(channelSchedule.Wednesday[1].Finish.Minute);
                                    if (channelSchedule.Wednesday[1].Active)
                                        configOfChannel.tSchTable2[4].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[4].bDetectOpen = 0;
                                }


                                // Thursday maps to slot 5, following the same count rules.
                                tableShcedCount = channelSchedule.Thursday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[5].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[5].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[5].nBgnHour = Convert.ToByte(channelSchedule.Thursday[0].Start.Hour);
                                    configOfChannel.tSchTable1[5].nBgnMinute = Convert.ToByte(channelSchedule.Thursday[0].Start.Minute);
                                    configOfChannel.tSchTable1[5].nEndHour = Convert.ToByte(channelSchedule.Thursday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[5].nEndMinute = Convert.ToByte(channelSchedule.Thursday[0].Finish.Minute);
                                    if (channelSchedule.Thursday[0].Active)
                                        configOfChannel.tSchTable1[5].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[5].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[5].nBgnHour = Convert.ToByte(channelSchedule.Thursday[1].Start.Hour);
                                    configOfChannel.tSchTable2[5].nBgnMinute = Convert.ToByte(channelSchedule.Thursday[1].Start.Minute);
                                    configOfChannel.tSchTable2[5].nEndHour = Convert.ToByte(channelSchedule.Thursday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[5].nEndMinute = Convert.ToByte(channelSchedule.Thursday[1].Finish.Minute);
                                    if (channelSchedule.Thursday[1].Active)
                                        configOfChannel.tSchTable2[5].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[5].bDetectOpen = 0;
                                }


                                // Friday maps to slot 6, following the same count rules.
                                tableShcedCount = channelSchedule.Friday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[6].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[6].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[6].nBgnHour = Convert.ToByte(channelSchedule.Friday[0].Start.Hour);
                                    configOfChannel.tSchTable1[6].nBgnMinute = Convert.ToByte(channelSchedule.Friday[0].Start.Minute);
                                    configOfChannel.tSchTable1[6].nEndHour = Convert.ToByte(channelSchedule.Friday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[6].nEndMinute = Convert.ToByte(channelSchedule.Friday[0].Finish.Minute);
                                    if (channelSchedule.Friday[0].Active)
                                        configOfChannel.tSchTable1[6].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[6].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[6].nBgnHour = Convert.ToByte(channelSchedule.Friday[1].Start.Hour);
                                    configOfChannel.tSchTable2[6].nBgnMinute = Convert.ToByte(channelSchedule.Friday[1].Start.Minute);
                                    configOfChannel.tSchTable2[6].nEndHour = Convert.ToByte(channelSchedule.Friday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[6].nEndMinute = Convert.ToByte(channelSchedule.Friday[1].Finish.Minute);
                                    if (channelSchedule.Friday[1].Active)
                                        configOfChannel.tSchTable2[6].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[6].bDetectOpen = 0;
                                }


                                // Saturday maps to slot 7, the last slot. The tables must
                                // therefore hold at least eight entries per channel, or
                                // IndexOutOfRangeException is thrown and wrapped.
                                tableShcedCount = channelSchedule.Saturday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[7].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[7].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[7].nBgnHour = Convert.ToByte(channelSchedule.Saturday[0].Start.Hour);
                                    configOfChannel.tSchTable1[7].nBgnMinute = Convert.ToByte(channelSchedule.Saturday[0].Start.Minute);
                                    configOfChannel.tSchTable1[7].nEndHour = Convert.ToByte(channelSchedule.Saturday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[7].nEndMinute = Convert.ToByte(channelSchedule.Saturday[0].Finish.Minute);
                                    if (channelSchedule.Saturday[0].Active)
                                        configOfChannel.tSchTable1[7].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[7].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[7].nBgnHour = Convert.ToByte(channelSchedule.Saturday[1].Start.Hour);
                                    configOfChannel.tSchTable2[7].nBgnMinute = Convert.ToByte(channelSchedule.Saturday[1].Start.Minute);
                                    configOfChannel.tSchTable2[7].nEndHour = Convert.ToByte(channelSchedule.Saturday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[7].nEndMinute = Convert.ToByte(channelSchedule.Saturday[1].Finish.Minute);
                                    if (channelSchedule.Saturday[1].Active)
                                        configOfChannel.tSchTable2[7].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[7].bDetectOpen = 0;
                                }

                                // A day with a single window writes it to table 1 at that day's
                                // slot, using the same hour, minute and flag conversion.
                                var days = new[] { channelSchedule.Everyday, channelSchedule.Sunday, channelSchedule.Monday, channelSchedule.Tuesday, channelSchedule.Wednesday, channelSchedule.Thursday, channelSchedule.Friday, channelSchedule.Saturday };
                                for (int d = 0; d < days.Length; d++)
                                {
                                    if (days[d].Count == 1)
                                    {
                                        configOfChannel.tSchTable1[d].nBgnHour = Convert.ToByte(days[d][0].Start.Hour);
                                        configOfChannel.tSchTable1[d].nBgnMinute = Convert.ToByte(days[d][0].Start.Minute);
                                        configOfChannel.tSchTable1[d].nEndHour = Convert.ToByte(days[d][0].Finish.Hour);
                                        configOfChannel.tSchTable1[d].nEndMinute = Convert.ToByte(days[d][0].Finish.Minute);
                                        if (days[d][0].Active)
                                            configOfChannel.tSchTable1[d].bDetectOpen = 1;
                                        else
                                            configOfChannel.tSchTable1[d].bDetectOpen = 0;
                                    }
                                }

                                // Retention for channel c comes from extSchConf.KeepRecord at the
                                // same index c. It is assigned on the channel entry inside config
                                // itself rather than through configOfChannel.
                                config.recordConfig.ChRecordCfg[c].KeepTime = extSchConf.KeepRecord[c];

                            }

                            // writeConfig is the structure that is sent. The general settings
                            // below are applied to it once, after all channels are done, because
                            // they belong to recordConfig as a whole rather than to any channel.
                            EXTINFO_CONFIG writeConfig = config;
                            // The file length for continuous recording comes from
                            // extSchConf.GenRecordLength. The timer video branch uses the same
                            // value, so the two structures receive the same package time.
                            writeConfig.recordConfig.PackageTime = extSchConf.GenRecordLength;

                            // The GenOverwrite boolean is turned into the device's 1 or 0 flag.
                            // The timer video branch reads the same source, while the snapshot
                            // branch uses its own ShootOverwrite value.
                            if (extSchConf.GenOverwrite)
                                writeConfig.recordConfig.OverWrite = 1;
                            else
                                writeConfig.recordConfig.OverWrite = 0;

                            // Sends the complete patched extended-info structure in one call. Any
                            // exception it throws is wrapped by the general catch, and no partial
                            // write is done per channel.
                            DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_EXTINFO, writeConfig);
                            // Reached only after the write call returns, and the return value is
                            // the same for every successful branch.
                            return default(VideoSource.HHERR_CODE);
                        }

                    // Timer video branch. It follows the same read, patch and write order as
                    // continuous recording but uses the record-config commands and the per-channel
                    // TIMER structures, and it adds storage-target, disk-check and encoder flags.
                    case ScheduleTypes.TimerVideoSchedule:
                        {
                            TIMER_RECORD_CONFIG timRecordConfig = new TIMER_RECORD_CONFIG();
                            // Fetches the current timer recording configuration, so fields left
                            // alone below are sent back with the device's own values. As in the
                            // branch above, the channel passed is _conString.channel.
                            DirectSDK.GetServerConfig<TIMER_RECORD_CONFIG>(_conString, HHCMD_NET.HHCMD_GET_RECORD_CONFIG, _conString.channel, out timRecordConfig);
                            // Requires conf, the device's ChRecordCfg array and the extSchConf
                            // arrays KeepTimer, RecordLocalStorage, RecordFTP and RecordEmail to
                            // cover every index below ChannelNum. A short array throws, the
                            // exception is wrapped, and nothing is written.
                            for (int c = 0; c < ChannelNum; c++)
                            {
                                CamSchedule channelSchedule = conf[c];

                                CH_TIMER_RECORD_CONFIG configOfChannel;
                                // The tables are edited through configOfChannel, using the same
                                // eight-slot layout: slot 0 for Everyday and slots 1 to 7 for
                                // Sunday through Saturday.
                                configOfChannel = timRecordConfig.ChRecordCfg[c];
                                // The Everyday count uses the same rule as in the recording
                                // branch: 0 disables both tables at slot 0, 1 disables only table
                                // 2, 2 writes both windows, and more than 2 leaves slot 0
                                // untouched.
                                int tableShcedCount = channelSchedule.Everyday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[0].bDetectOpen = 0;
                                        // The increment sends a zero-window day into the ==1 test
                                        // so that table 2 is also disabled. It cannot reach the
                                        // ==2 test, because the count is at most 1 at this point.
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[0].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    // Hours and minutes are narrowed with Convert.ToByte and
                                    // seconds are dropped. For example, 18:05:30 becomes nBgnHour
                                    // 18 and nBgnMinute 5.
                                    configOfChannel.tSchTable1[0].nBgnHour = Convert.ToByte(channelSchedule.Everyday[0].Start.Hour);
                                    configOfChannel.tSchTable1[0].nBgnMinute = Convert.ToByte(channelSchedule.Everyday[0].Start.Minute);
                                    configOfChannel.tSchTable1[0].nEndHour = Convert.ToByte(channelSchedule.Everyday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[0].nEndMinute = Convert.ToByte(channelSchedule.Everyday[0].Finish.Minute);
                                    if (channelSchedule.Everyday[0].Active)
                                        configOfChannel.tSchTable1[0].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[0].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[0].nBgnHour = Convert.ToByte(channelSchedule.Everyday[1].Start.Hour);
                                    configOfChannel.tSchTable2[0].nBgnMinute = Convert.ToByte(channelSchedule.Everyday[1].Start.Minute);
                                    configOfChannel.tSchTable2[0].nEndHour = Convert.ToByte(channelSchedule.Everyday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[0].nEndMinute = Convert.ToByte(channelSchedule.Everyday[1].Finish.Minute);
                                    if (channelSchedule.Everyday[1].Active)
                                        configOfChannel.tSchTable2[0].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[0].bDetectOpen = 0;
                                }

                                // Sunday, slot 1. For a one-window Sunday, table 2 slot 1 is switched
                                // off here and table 1 slot 1 is written after the day blocks.
                                tableShcedCount = channelSchedule.Sunday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[1].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[1].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[1].nBgnHour = Convert.ToByte(channelSchedule.Sunday[0].Start.Hour);
                                    configOfChannel.tSchTable1[1].nBgnMinute = Convert.ToByte(channelSchedule.Sunday[0].Start.Minute);
                                    configOfChannel.tSchTable1[1].nEndHour = Convert.ToByte(channelSchedule.Sunday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[1].nEndMinute = Convert.ToByte(channelSchedule.Sunday[0].Finish.Minute);
                                    if (channelSchedule.Sunday[0].Active)
                                        configOfChannel.tSchTable1[1].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[1].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[1].nBgnHour = Convert.ToByte(channelSchedule.Sunday[1].Start.Hour);
                                    configOfChannel.tSchTable2[1].nBgnMinute = Convert.ToByte(channelSchedule.Sunday[1].Start.Minute);
                                    configOfChannel.tSchTable2[1].nEndHour = Convert.ToByte(channelSchedule.Sunday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[1].nEndMinute = Convert.ToByte(channelSchedule.Sunday[1].Finish.Minute);
                                    if (channelSchedule.Sunday[1].Active)
                                        configOfChannel.tSchTable2[1].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[1].bDetectOpen = 0;
                                }


                                // Monday, slot 2, with the same count handling.
                                tableShcedCount = channelSchedule.Monday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[2].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[2].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[2].nBgnHour = Convert.ToByte(channelSchedule.Monday[0].Start.Hour);
                                    configOfChannel.tSchTable1[2].nBgnMinute = Convert.ToByte(channelSchedule.Monday[0].Start.Minute);
                                    configOfChannel.tSchTable1[2].nEndHour = Convert.ToByte(channelSchedule.Monday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[2].nEndMinute = Convert.ToByte(channelSchedule.Monday[0].Finish.Minute);
                                    if (channelSchedule.Monday[0].Active)
                                        configOfChannel.tSchTable1[2].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[2].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[2].nBgnHour = Convert.ToByte(channelSchedule.Monday[1].Start.Hour);
                                    configOfChannel.tSchTable2[2].nBgnMinute = Convert.ToByte(channelSchedule.Monday[1].Start.Minute);
                                    configOfChannel.tSchTable2[2].nEndHour = Convert.ToByte(channelSchedule.Monday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[2].nEndMinute = Convert.ToByte(channelSchedule.Monday[1].Finish.Minute);
                                    if (channelSchedule.Monday[1].Active)
                                        configOfChannel.tSchTable2[2].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[2].bDetectOpen = 0;
                                }


                                // Tuesday, slot 3, with the same count handling.
                                tableShcedCount = channelSchedule.Tuesday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[3].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[3].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[3].nBgnHour = Convert.ToByte(channelSchedule.Tuesday[0].Start.Hour);
                                    configOfChannel.tSchTable1[3].nBgnMinute = Convert.ToByte(channelSchedule.Tuesday[0].Start.Minute);
                                    configOfChannel.tSchTable1[3].nEndHour = Convert.ToByte(channelSchedule.Tuesday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[3].nEndMinute = Convert.ToByte(channelSchedule.Tuesday[0].Finish.Minute);
                                    if (channelSchedule.Tuesday[0].Active)
                                        configOfChannel.tSchTable1[3].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[3].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[3].nBgnHour = Convert.ToByte(channelSchedule.Tuesday[1].Start.Hour);
                                    configOfChannel.tSchTable2[3].nBgnMinute = Convert.ToByte(channelSchedule.Tuesday[1].Start.Minute);
                                    configOfChannel.tSchTable2[3].nEndHour = Convert.ToByte(channelSchedule.Tuesday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[3].nEndMinute = Convert.ToByte(channelSchedule.Tuesday[1].Finish.Minute);
                                    if (channelSchedule.Tuesday[1].Active)
                                        configOfChannel.tSchTable2[3].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[3].bDetectOpen = 0;
                                }


                                // Wednesday, slot 4, with the same count handling.
                                tableShcedCount = channelSchedule.Wednesday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[4].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[4].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[4].nBgnHour = Convert.ToByte(channelSchedule.Wednesday[0].Start.Hour);
                                    configOfChannel.tSchTable1[4].nBgnMinute = Convert.ToByte(channelSchedule.Wednesday[0].Start.Minute);
                                    configOfChannel.tSchTable1[4].nEndHour = Convert.ToByte(channelSchedule.Wednesday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[4].nEndMinute = Convert.ToByte(channelSchedule.Wednesday[0].Finish.Minute);
                                    if (channelSchedule.Wednesday[0].Active)
                                        configOfChannel.tSchTable1[4].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[4].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[4].nBgnHour = Convert.ToByte(channelSchedule.Wednesday[1].Start.Hour);
                                    configOfChannel.tSchTable2[4].nBgnMinute = Convert.ToByte(channelSchedule.Wednesday[1].Start.Minute);
                                    configOfChannel.tSchTable2[4].nEndHour = Convert.ToByte(channelSchedule.Wednesday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[4].nEndMinute = Convert.ToByte(channelSchedule.Wednesday[1].Finish.Minute);
                                    if (channelSchedule.Wednesday[1].Active)
                                        configOfChannel.tSchTable2[4].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[4].bDetectOpen = 0;
                                }


                                // Thursday, slot 5, with the same count handling.
                                tableShcedCount = channelSchedule.Thursday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[5].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[5].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[5].nBgnHour = Convert.ToByte(channelSchedule.Thursday[0].Start.Hour);
                                    configOfChannel.tSchTable1[5].nBgnMinute = Convert.ToByte(channelSchedule.Thursday[0].Start.Minute);
                                    configOfChannel.tSchTable1[5].nEndHour = Convert.ToByte(channelSchedule.Thursday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[5].nEndMinute = Convert.ToByte(channelSchedule.Thursday[0].Finish.Minute);
                                    if (channelSchedule.Thursday[0].Active)
                                        configOfChannel.tSchTable1[5].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[5].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[5].nBgnHour = Convert.ToByte(channelSchedule.Thursday[1].Start.Hour);
                                    configOfChannel.tSchTable2[5].nBgnMinute = Convert.ToByte(channelSchedule.Thursday[1].Start.Minute);
                                    configOfChannel.tSchTable2[5].nEndHour = Convert.ToByte(channelSchedule.Thursday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[5].nEndMinute = Convert.ToByte(channelSchedule.Thursday[1].Finish.Minute);
                                    if (channelSchedule.Thursday[1].Active)
                                        configOfChannel.tSchTable2[5].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[5].bDetectOpen = 0;
                                }


                                // Friday, slot 6, with the same count handling.
                                tableShcedCount = channelSchedule.Friday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[6].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[6].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[6].nBgnHour = Convert.ToByte(channelSchedule.Friday[0].Start.Hour);
                                    configOfChannel.tSchTable1[6].nBgnMinute = Convert.ToByte(channelSchedule.Friday[0].Start.Minute);
                                    configOfChannel.tSchTable1[6].nEndHour = Convert.ToByte(channelSchedule.Friday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[6].nEndMinute = Convert.ToByte(channelSchedule.Friday[0].Finish.Minute);
                                    if (channelSchedule.Friday[0].Active)
                                        configOfChannel.tSchTable1[6].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[6].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[6].nBgnHour = Convert.ToByte(channelSchedule.Friday[1].Start.Hour);
                                    configOfChannel.tSchTable2[6].nBgnMinute = Convert.ToByte(channelSchedule.Friday[1].Start.Minute);
                                    configOfChannel.tSchTable2[6].nEndHour = Convert.ToByte(channelSchedule.Friday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[6].nEndMinute = Convert.ToByte(channelSchedule.Friday[1].Finish.Minute);
                                    if (channelSchedule.Friday[1].Active)
                                        configOfChannel.tSchTable2[6].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[6].bDetectOpen = 0;
                                }


                                // Saturday, slot 7. The timer tables must therefore also have at
                                // least eight entries.
                                tableShcedCount = channelSchedule.Saturday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[7].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[7].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[7].nBgnHour = Convert.ToByte(channelSchedule.Saturday[0].Start.Hour);
                                    configOfChannel.tSchTable1[7].nBgnMinute = Convert.ToByte(channelSchedule.Saturday[0].Start.Minute);
                                    configOfChannel.tSchTable1[7].nEndHour = Convert.ToByte(channelSchedule.Saturday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[7].nEndMinute = Convert.ToByte(channelSchedule.Saturday[0].Finish.Minute);
                                    if (channelSchedule.Saturday[0].Active)
                                        configOfChannel.tSchTable1[7].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[7].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[7].nBgnHour = Convert.ToByte(channelSchedule.Saturday[1].Start.Hour);
                                    configOfChannel.tSchTable2[7].nBgnMinute = Convert.ToByte(channelSchedule.Saturday[1].Start.Minute);
                                    configOfChannel.tSchTable2[7].nEndHour = Convert.ToByte(channelSchedule.Saturday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[7].nEndMinute = Convert.ToByte(channelSchedule.Saturday[1].Finish.Minute);
                                    if (channelSchedule.Saturday[1].Active)
                                        configOfChannel.tSchTable2[7].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[7].bDetectOpen = 0;
                                }

                                // A day with a single window writes it to table 1 at that day's
                                // slot, using the same hour, minute and flag conversion.
                                var days = new[] { channelSchedule.Everyday, channelSchedule.Sunday, channelSchedule.Monday, channelSchedule.Tuesday, channelSchedule.Wednesday, channelSchedule.Thursday, channelSchedule.Friday, channelSchedule.Saturday };
                                for (int d = 0; d < days.Length; d++)
                                {
                                    if (days[d].Count == 1)
                                    {
                                        configOfChannel.tSchTable1[d].nBgnHour = Convert.ToByte(days[d][0].Start.Hour);
                                        configOfChannel.tSchTable1[d].nBgnMinute = Convert.ToByte(days[d][0].Start.Minute);
                                        configOfChannel.tSchTable1[d].nEndHour = Convert.ToByte(days[d][0].Finish.Hour);
                                        configOfChannel.tSchTable1[d].nEndMinute = Convert.ToByte(days[d][0].Finish.Minute);
                                        if (days[d][0].Active)
                                            configOfChannel.tSchTable1[d].bDetectOpen = 1;
                                        else
                                            configOfChannel.tSchTable1[d].bDetectOpen = 0;
                                    }
                                }

                                // Timer video retention for channel c comes from
                                // extSchConf.KeepTimer at the same index c, and it is written on
                                // the array entry in timRecordConfig.
                                timRecordConfig.ChRecordCfg[c].KeepTime = extSchConf.KeepTimer[c];
                                // The save mode is a bit sum: local storage adds 1, email adds 2
                                // and FTP adds 4. Local storage plus FTP gives 5, all three give
                                // 7, and none gives 0. The bits are distinct, so each combination
                                // yields a different value between 0 and 7, which fits the ushort
                                // cast.
                                timRecordConfig.ChRecordCfg[c].RecordSvaeMode = (ushort)((extSchConf.RecordLocalStorage[c] != false ? 1 : 0) + (extSchConf.RecordFTP[c] != false ? 4 : 0) + (extSchConf.RecordEmail[c] != false ? 2 : 0));
                            }

                        // writeConfig carries the general settings below and is the structure sent
                        // to the device.
                        TIMER_RECORD_CONFIG writeConfig = timRecordConfig;
                            // Timer video file length is taken from the same GenRecordLength used
                            // for continuous recording.
                            writeConfig.PackageTime = extSchConf.GenRecordLength;

                            // Overwrite for timer video follows GenOverwrite and is sent as the
                            // byte value 1 or 0.
                            if (extSchConf.GenOverwrite)
                                writeConfig.OverWrite = 1;
                            else
                                writeConfig.OverWrite = 0;

                            // The CheckDisk boolean becomes the device's CheckDisk flag, 1 or 0.
                            // It is written only in this branch.
                            if (extSchConf.CheckDisk)
                                writeConfig.CheckDisk = 1;
                            else
                                writeConfig.CheckDisk = 0;

                            // SecondChannel is written into MainVEnc as 1 when true and 0 when
                            // false. This flag is written only in the timer video branch.
                            if (extSchConf.SecondChannel)
                                writeConfig.MainVEnc = 1;
                            else
                                writeConfig.MainVEnc = 0;

                            // Sends the patched timer recording structure with the record-config
                            // set command. A failure surfaces as an exception and is wrapped by
                            // the general catch.
                            DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_RECORD_CONFIG, writeConfig);
                            // Returned only after the write call completes without throwing.
                            return default(VideoSource.HHERR_CODE);
                        }

                    // Timed snapshot branch. It patches the shoot configuration, sets per-channel
                    // retention, interval and save targets, and uses ShootOverwrite as the only
                    // general flag.
                    case ScheduleTypes.TimerSnapSchedule:
                        {
                            TIMER_SHOOT_CONFIG shootConfig = new TIMER_SHOOT_CONFIG();
                            // Reads the device's current shoot configuration first, so that fields
                            // not set below are preserved when the structure is written back.
                            DirectSDK.GetServerConfig<TIMER_SHOOT_CONFIG>(_conString, HHCMD_NET.HHCMD_GET_SHOOT_CONFIG, _conString.channel, out shootConfig);
                            // Requires conf, ChShootCfg and the extSchConf arrays KeepShoot,
                            // ShootInterval, ShootLocalStorage, ShootFTP and ShootEmail to have at
                            // least ChannelNum entries.
                            for (int c = 0; c < ChannelNum; c++)
                            {
                                CamSchedule channelSchedule = conf[c];

                                CH_TIMER_SHOOT_CONFIG configOfChannel;
                                // Snapshot windows are edited in this channel's tSchTable1 and
                                // tSchTable2, using the same eight-slot day layout as the
                                // recording structures.
                                configOfChannel = shootConfig.ChShootCfg[c];
                                // The count rules for Everyday at slot 0 match the other two
                                // branches: 0 turns both slots off, 1 turns off table 2 only, 2
                                // writes both windows, and 3 or more changes nothing.
                                int tableShcedCount = channelSchedule.Everyday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[0].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[0].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    // Only hour and minute of each window are sent. For example,
                                    // 07:15 becomes nBgnHour 7 and nBgnMinute 15.
                                    configOfChannel.tSchTable1[0].nBgnHour = Convert.ToByte(channelSchedule.Everyday[0].Start.Hour);
                                    configOfChannel.tSchTable1[0].nBgnMinute = Convert.ToByte(channelSchedule.Everyday[0].Start.Minute);
                                    configOfChannel.tSchTable1[0].nEndHour = Convert.ToByte(channelSchedule.Everyday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[0].nEndMinute = Convert.ToByte(channelSchedule.Everyday[0].Finish.Minute);
                                    if (channelSchedule.Everyday[0].Active)
                                        configOfChannel.tSchTable1[0].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[0].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[0].nBgnHour = Convert.ToByte(channelSchedule.Everyday[1].Start.Hour);
                                    configOfChannel.tSchTable2[0].nBgnMinute = Convert.ToByte(channelSchedule.Everyday[1].Start.Minute);
                                    configOfChannel.tSchTable2[0].nEndHour = Convert.ToByte(channelSchedule.Everyday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[0].nEndMinute = Convert.ToByte(channelSchedule.Everyday[1].Finish.Minute);
                                    if (channelSchedule.Everyday[1].Active)
                                        configOfChannel.tSchTable2[0].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[0].bDetectOpen = 0;
                                }

                                // Sunday, slot 1, with the same count handling.
                                tableShcedCount = channelSchedule.Sunday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[1].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[1].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[1].nBgnHour = Convert.ToByte(channelSchedule.Sunday[0].Start.Hour);
                                    configOfChannel.tSchTable1[1].nBgnMinute = Convert.ToByte(channelSchedule.Sunday[0].Start.Minute);
                                    configOfChannel.tSchTable1[1].nEndHour = Convert.ToByte(channelSchedule.Sunday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[1].nEndMinute = Convert.ToByte(channelSchedule.Sunday[0].Finish.Minute);
                                    if (channelSchedule.Sunday[0].Active)
                                        configOfChannel.tSchTable1[1].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[1].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[1].nBgnHour = Convert.ToByte(channelSchedule.Sunday[1].Start.Hour);
                                    configOfChannel.tSchTable2[1].nBgnMinute = Convert.ToByte(channelSchedule.Sunday[1].Start.Minute);
                                    configOfChannel.tSchTable2[1].nEndHour = Convert.ToByte(channelSchedule.Sunday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[1].nEndMinute = Convert.ToByte(channelSchedule.Sunday[1].Finish.Minute);
                                    if (channelSchedule.Sunday[1].Active)
                                        configOfChannel.tSchTable2[1].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[1].bDetectOpen = 0;
                                }


                                // Monday, slot 2, with the same count handling.
                                tableShcedCount = channelSchedule.Monday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[2].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[2].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[2].nBgnHour = Convert.ToByte(channelSchedule.Monday[0].Start.Hour);
                                    configOfChannel.tSchTable1[2].nBgnMinute = Convert.ToByte(channelSchedule.Monday[0].Start.Minute);
                                    configOfChannel.tSchTable1[2].nEndHour = Convert.ToByte(channelSchedule.Monday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[2].nEndMinute = Convert.ToByte(channelSchedule.Monday[0].Finish.Minute);
                                    if (channelSchedule.Monday[0].Active)
                                        configOfChannel.tSchTable1[2].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[2].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[2].nBgnHour = Convert.ToByte(channelSchedule.Monday[1].Start.Hour);
                                    configOfChannel.tSchTable2[2].nBgnMinute = Convert.ToByte(channelSchedule.Monday[1].Start.Minute);
                                    configOfChannel.tSchTable2[2].nEndHour = Convert.ToByte(channelSchedule.Monday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[2].nEndMinute = Convert.ToByte(channelSchedule.Monday[1].Finish.Minute);
                                    if (channelSchedule.Monday[1].Active)
                                        configOfChannel.tSchTable2[2].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[2].bDetectOpen = 0;
                                }


                                // Tuesday, slot 3, with the same count handling.
                                tableShcedCount = channelSchedule.Tuesday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[3].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[3].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[3].nBgnHour = Convert.ToByte(channelSchedule.Tuesday[0].Start.Hour);
                                    configOfChannel.tSchTable1[3].nBgnMinute = Convert.ToByte(channelSchedule.Tuesday[0].Start.Minute);
                                    configOfChannel.tSchTable1[3].nEndHour = Convert.ToByte(channelSchedule.Tuesday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[3].nEndMinute = Convert.ToByte(channelSchedule.Tuesday[0].Finish.Minute);
                                    if (channelSchedule.Tuesday[0].Active)
                                        configOfChannel.tSchTable1[3].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[3].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[3].nBgnHour = Convert.ToByte(channelSchedule.Tuesday[1].Start.Hour);
                                    configOfChannel.tSchTable2[3].nBgnMinute = Convert.ToByte(channelSchedule.Tuesday[1].Start.Minute);
                                    configOfChannel.tSchTable2[3].nEndHour = Convert.ToByte(channelSchedule.Tuesday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[3].nEndMinute = Convert.ToByte(channelSchedule.Tuesday[1].Finish.Minute);
                                    if (channelSchedule.Tuesday[1].Active)
                                        configOfChannel.tSchTable2[3].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[3].bDetectOpen = 0;
                                }


                                // Wednesday, slot 4, with the same count handling.
                                tableShcedCount = channelSchedule.Wednesday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[4].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[4].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[4].nBgnHour = Convert.ToByte(channelSchedule.Wednesday[0].Start.Hour);
                                    configOfChannel.tSchTable1[4].nBgnMinute = Convert.ToByte(channelSchedule.Wednesday[0].Start.Minute);
                                    configOfChannel.tSchTable1[4].nEndHour = Convert.ToByte(channelSchedule.Wednesday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[4].nEndMinute = Convert.ToByte(channelSchedule.Wednesday[0].Finish.Minute);
                                    if (channelSchedule.Wednesday[0].Active)
                                        configOfChannel.tSchTable1[4].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[4].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[4].nBgnHour = Convert.ToByte(channelSchedule.Wednesday[1].Start.Hour);
                                    configOfChannel.tSchTable2[4].nBgnMinute = Convert.ToByte(channelSchedule.Wednesday[1].Start.Minute);
                                    configOfChannel.tSchTable2[4].nEndHour = Convert.ToByte(channelSchedule.Wednesday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[4].nEndMinute = Convert.ToByte(channelSchedule.Wednesday[1].Finish.Minute);
                                    if (channelSchedule.Wednesday[1].Active)
                                        configOfChannel.tSchTable2[4].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[4].bDetectOpen = 0;
                                }


                                // Thursday, slot 5, with the same count handling.
                                tableShcedCount = channelSchedule.Thursday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[5].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[5].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[5].nBgnHour = Convert.ToByte(channelSchedule.Thursday[0].Start.Hour);
                                    configOfChannel.tSchTable1[5].nBgnMinute = Convert.ToByte(channelSchedule.Thursday[0].Start.Minute);
                                    configOfChannel.tSchTable1[5].nEndHour = Convert.ToByte(channelSchedule.Thursday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[5].nEndMinute = Convert.ToByte(channelSchedule.Thursday[0].Finish.Minute);
                                    if (channelSchedule.Thursday[0].Active)
                                        configOfChannel.tSchTable1[5].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[5].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[5].nBgnHour = Convert.ToByte(channelSchedule.Thursday[1].Start.Hour);
                                    configOfChannel.tSchTable2[5].nBgnMinute = Convert.ToByte(channelSchedule.Thursday[1].Start.Minute);
                                    configOfChannel.tSchTable2[5].nEndHour = Convert.ToByte(channelSchedule.Thursday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[5].nEndMinute = Convert.ToByte(channelSchedule.Thursday[1].Finish.Minute);
                                    if (channelSchedule.Thursday[1].Active)
                                        configOfChannel.tSchTable2[5].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[5].bDetectOpen = 0;
                                }


                                // Friday, slot 6, with the same count handling.
                                tableShcedCount = channelSchedule.Friday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[6].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[6].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[6].nBgnHour = Convert.ToByte(channelSchedule.Friday[0].Start.Hour);
                                    configOfChannel.tSchTable1[6].nBgnMinute = Convert.ToByte(channelSchedule.Friday[0].Start.Minute);
                                    configOfChannel.tSchTable1[6].nEndHour = Convert.ToByte(channelSchedule.Friday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[6].nEndMinute = Convert.ToByte(channelSchedule.Friday[0].Finish.Minute);
                                    if (channelSchedule.Friday[0].Active)
                                        configOfChannel.tSchTable1[6].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[6].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[6].nBgnHour = Convert.ToByte(channelSchedule.Friday[1].Start.Hour);
                                    configOfChannel.tSchTable2[6].nBgnMinute = Convert.ToByte(channelSchedule.Friday[1].Start.Minute);
                                    configOfChannel.tSchTable2[6].nEndHour = Convert.ToByte(channelSchedule.Friday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[6].nEndMinute = Convert.ToByte(channelSchedule.Friday[1].Finish.Minute);
                                    if (channelSchedule.Friday[1].Active)
                                        configOfChannel.tSchTable2[6].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[6].bDetectOpen = 0;
                                }


                                // Saturday, slot 7, the highest slot that is written.
                                tableShcedCount = channelSchedule.Saturday.Count;
                                if (tableShcedCount == 0 || tableShcedCount == 1)
                                {
                                    if (tableShcedCount == 0)
                                    {
                                        configOfChannel.tSchTable1[7].bDetectOpen = 0;
                                        tableShcedCount++;
                                    }
                                    if (tableShcedCount == 1)
                                    {
                                        configOfChannel.tSchTable2[7].bDetectOpen = 0;
                                    }
                                }
                                if (tableShcedCount == 2)
                                {
                                    configOfChannel.tSchTable1[7].nBgnHour = Convert.ToByte(channelSchedule.Saturday[0].Start.Hour);
                                    configOfChannel.tSchTable1[7].nBgnMinute = Convert.ToByte(channelSchedule.Saturday[0].Start.Minute);
                                    configOfChannel.tSchTable1[7].nEndHour = Convert.ToByte(channelSchedule.Saturday[0].Finish.Hour);
                                    configOfChannel.tSchTable1[7].nEndMinute = Convert.ToByte(channelSchedule.Saturday[0].Finish.Minute);
                                    if (channelSchedule.Saturday[0].Active)
                                        configOfChannel.tSchTable1[7].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable1[7].bDetectOpen = 0;

                                    configOfChannel.tSchTable2[7].nBgnHour = Convert.ToByte(channelSchedule.Saturday[1].Start.Hour);
                                    configOfChannel.tSchTable2[7].nBgnMinute = Convert.ToByte(channelSchedule.Saturday[1].Start.Minute);
                                    configOfChannel.tSchTable2[7].nEndHour = Convert.ToByte(channelSchedule.Saturday[1].Finish.Hour);
                                    configOfChannel.tSchTable2[7].nEndMinute = Convert.ToByte(channelSchedule.Saturday[1].Finish.Minute);
                                    if (channelSchedule.Saturday[1].Active)
                                        configOfChannel.tSchTable2[7].bDetectOpen = 1;
                                    else
                                        configOfChannel.tSchTable2[7].bDetectOpen = 0;
                                }

                                // A day with a single window writes it to table 1 at that day's
                                // slot, using the same hour, minute and flag conversion.
                                var days = new[] { channelSchedule.Everyday, channelSchedule.Sunday, channelSchedule.Monday, channelSchedule.Tuesday, channelSchedule.Wednesday, channelSchedule.Thursday, channelSchedule.Friday, channelSchedule.Saturday };
                                for (int d = 0; d < days.Length; d++)
                                {
                                    if (days[d].Count == 1)
                                    {
                                        configOfChannel.tSchTable1[d].nBgnHour = Convert.ToByte(days[d][0].Start.Hour);
                                        configOfChannel.tSchTable1[d].nBgnMinute = Convert.ToByte(days[d][0].Start.Minute);
                                        configOfChannel.tSchTable1[d].nEndHour = Convert.ToByte(days[d][0].Finish.Hour);
                                        configOfChannel.tSchTable1[d].nEndMinute = Convert.ToByte(days[d][0].Finish.Minute);
                                        if (days[d][0].Active)
                                            configOfChannel.tSchTable1[d].bDetectOpen = 1;
                                        else
                                            configOfChannel.tSchTable1[d].bDetectOpen = 0;
                                    }
                                }

                                // Snapshot retention for channel c comes from extSchConf.KeepShoot
                                // at the same index c.
                                shootConfig.ChShootCfg[c].KeepTime = extSchConf.KeepShoot[c];
                                // The per-channel shot interval is copied unchanged from
                                // extSchConf.ShootInterval. No range check is made here.
                                shootConfig.ChShootCfg[c].ShootInterval = extSchConf.ShootInterval[c];
                                // Uses the same bit sum as the timer video save mode, with local
                                // storage 1, email 2 and FTP 4, but casts to short. Email only
                                // gives 2, and email plus FTP gives 6.
                                shootConfig.ChShootCfg[c].ShootSaveMode = (short)((extSchConf.ShootLocalStorage[c] != false ? 1 : 0) + (extSchConf.ShootFTP[c] != false ? 4 : 0) + (extSchConf.ShootEmail[c] != false ? 2 : 0));
                            }

                            // writeConfig receives the overwrite flag and is what the device gets.
                            // Unlike the other branches, no package time, disk check or encoder
                            // flag is set here.
                            TIMER_SHOOT_CONFIG writeConfig = shootConfig;

                            // Overwrite for snapshots follows ShootOverwrite, not GenOverwrite, so
                            // snapshot and recording overwrite can be set differently.
                            if (extSchConf.ShootOverwrite)
                                writeConfig.OverWrite = 1;
                            else
                                writeConfig.OverWrite = 0;

                            // Sends the patched shoot configuration with the shoot-config set
                            // command. A thrown exception is wrapped by the general catch.
                            DirectSDK.SetServerConfig(_conString, HHCMD_NET.HHCMD_SET_SHOOT_CONFIG, writeConfig);
                            // Returned only after the snapshot write completes without an
                            // exception.
                            return default(VideoSource.HHERR_CODE);
                        }

                }
            }
            catch (ThreadAbortException) { } // Если нужно отменить выполнение программы, то это исключение не логгируется.
            catch (Exception ex)
            {
                // Any exception from the branches, such as overflow, index, null or device errors,
                // is wrapped with the connection and a label built from the method name and the
                // schedule type. For TimerSnapSchedule the label is
                // "SetSchedule(TimerSnapSchedule)". The original exception is kept as the inner
                // exception.
                throw new CameraParamsSetException(_conString, MethodBase.GetCurrentMethod().Name + "(" + type.ToString () + ")", ex);
            }
            // Reached only when type matched no case. After the empty ThreadAbortException catch,
            // the .NET Framework raises the abort again at the end of that catch block unless it
            // is reset, so an aborted thread does not get here.
            throw new EnumValueIsUnexpectedException<ScheduleTypes>(type);
        }

        #endregion private part
    }
}
