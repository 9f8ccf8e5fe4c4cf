/*
 * Builds a channel from device XML. It reads the channel number from the "ch" attribute and turns
 * each "stream" child of type 0 or 1 into a main or sub StreamItem16. It then converts the
 * matching record schedule into ScheduleInterval entries. The schedule is found by walking sibling
 * nodes from the first supplied element until one has the same "ch" value. Its "week" elements
 * each carry a day number and an "hr" list of hourly flags, and each run of consecutive "1" flags
 * becomes one interval.
 */
using Peldatro.MotionDetection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Peldatro.BDRSeries
{
    class ChannelItem16 : ChannelItem
    {
        public ChannelItem16(XElement root, IEnumerable<XElement> recordScheduleElements)
        {
            this.Number = Convert.ToInt32(root.Attribute("ch").Value);

            XNode streamNode = root.FirstNode;
            while (streamNode != null)
            {
                if (((XElement)streamNode).Name.ToString().ToLower() == "stream")
                {
                    // Type "0" gives the main stream and "1" the sub stream, and any other type
                    // value is skipped. The default names apply only when the stream XML carries
                    // no name of its own.
                    switch (((XElement)streamNode).Attribute("type").Value)
                    {
                        case "0":
                            this.AddStream(new StreamItem16((XElement)streamNode, "Main_Stream", true));
                            break;
                        case "1":
                            this.AddStream(new StreamItem16((XElement)streamNode, "Sub_Stream", false));
                            break;
                    }
                }
                streamNode = streamNode.NextNode;
            }
            recordSchedule = new List<ScheduleInterval>();
            XNode schedule;

            // Only the first element of the sequence is taken. The loop then follows its XML
            // siblings through NextNode, so items of the sequence that are not siblings of it are
            // never examined.
            XNode scheduleNode = recordScheduleElements.FirstOrDefault();
            while (scheduleNode != null)
            {
                if (Convert.ToInt32(((XElement)scheduleNode).Attribute("ch").Value) == this.Number)
                {
                    schedule = ((XElement)scheduleNode).DescendantNodes().Where(node => node.NodeType == System.Xml.XmlNodeType.Element &&
                    ((XElement)node).Name == "week").Cast<XElement>().FirstOrDefault();
                    // Starts from the first "week" descendant and moves through the siblings that
                    // follow it. Each one is read for a "day" attribute, which is cast directly to
                    // DayOfWeek, so 0 means Sunday.
                    while (schedule != null)
                    {
                        int day = Convert.ToInt32(((XElement)schedule).Attribute("day").Value);
                        XElement statuses = ((XElement)schedule).DescendantNodes().Where(node => node.NodeType == System.Xml.XmlNodeType.Element &&
                        ((XElement)node).Name == "hr").Cast<XElement>().FirstOrDefault();
                        if (statuses != null)
                        {
                            // Each space-separated token stands for one hour, and its index is the
                            // hour of day. Tokens other than "0" and "1" neither open nor close a
                            // run. Example: "0 1 1 0 1" yields 01:00-03:00, and after the loop it
                            // also yields 04:00-05:00.
                            string[] states = statuses.Value.Split(new char[] { ' ' });
                            DateTime start, finish;
                            // DateTime.MinValue marks that no run is open. A run's start is built
                            // on the current date with hour i, and finish grows by one hour for
                            // each further "1".
                            start = finish = DateTime.MinValue;
                            for (int i = 0; i < states.Length; ++i)
                            {
                                if (states[i] == "0")
                                {
                                    if (start != DateTime.MinValue)
                                    {
                                        this.recordSchedule.Add(new ScheduleInterval(new DayOfWeek[] { (DayOfWeek)day }, start, finish));
                                    }
                                    start = finish = DateTime.MinValue;
                                }
                                else if (states[i] == "1")
                                {
                                    if (start == DateTime.MinValue)
                                    {
                                        start = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, i, 0, 0);
                                        finish = start.AddHours(1);
                                    }
                                    else
                                    {
                                        finish = finish.AddHours(1);
                                    }
                                }
                            }
                            // Closes a run that is still open at the last token, such as one that
                            // includes hour 23.
                            if (start != DateTime.MinValue)
                            {
                                this.recordSchedule.Add(new ScheduleInterval(new DayOfWeek[] { (DayOfWeek)day }, start, finish));
                            }
                        }
                        schedule = schedule.NextNode;
                    }
                    // Only the first schedule element with this channel number is used.
                    break;
                }
                scheduleNode = scheduleNode.NextNode;
            }
        }
    }
}
