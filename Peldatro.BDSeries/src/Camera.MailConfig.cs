/*
 * Reads and writes a camera's SMTP mail-server settings and its mail-related event actions through
 * the camera's param.cgi HTTP interface. GetMailConfig sends one list request for the SMTP and
 * Event groups. It maps keys from the returned BodyLines into a MailOptions and collects labels
 * for absent keys in a comma-separated list, which becomes an exception once parsing ends.
 * SetMailConfig goes the other way: it builds one update query string from a MailOptions and sends
 * it through the same HttpSource call, with the same connection string and NetworkTimeouts. Both
 * methods branch on whether CamModel is BD75_5: other models use event e1 for motion, while BD75_5
 * uses events e3, e4 and e5 for three extra inputs.
 */
using System;
using System.Linq;
using Peldatro.WebSourceView;

namespace Peldatro.BDSeries
{
    public partial class Camera : Peldatro.Camera.BaseCamera, IJointUseElementProvider, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// Returns a MailOptions filled from the camera. It throws CameraParamsReceptionException
        /// when the request or a value conversion fails, or when any key tracked in notGotValue is
        /// absent. Fields whose keys are absent but not tracked keep whatever value a new
        /// MailOptions has.
        /// </summary>
        public MailOptions GetMailConfig()
        {
            MailOptions ret = new MailOptions();
            // Collects labels of absent keys, joined by ", ". For example, missing fromemail and
            // then mailserver1port gives "FromEmail, MailPort". It is only checked after the try
            // block, so one missing key does not stop the remaining keys from being read.
            string notGotValue = "";
            try
            {
                // A single request fetches both the SMTP and Event parameter groups, and every
                // later lookup reads from resp.BodyLines, so a key outside these two groups is
                // never found here. A failure of the request itself goes to the catch below.
                CameraResponse resp = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list&group=SMTP&group=Event", _conString, NetworkTimeouts);
                // Event e0 counts as an input alarm only if the event and both its a2 and a4
                // actions are enabled. If any of the three keys is absent, InputAlarm keeps its
                // default and nothing is added to notGotValue.
                if (resp.BodyLines.ContainsKey("root.event.e0.enabled") && resp.BodyLines.ContainsKey("root.event.e0.actions.a2.enabled") && resp.BodyLines.ContainsKey("root.event.e0.actions.a4.enabled"))
                {
                    // Any value other than cYes, including an empty one, gives false. For example,
                    // enabled and a2 at cYes with a4 at cNo yields InputAlarm false.
                    if ((string)resp.BodyLines["root.event.e0.enabled"] == cYes && (string)resp.BodyLines["root.event.e0.actions.a2.enabled"] == cYes && (string)resp.BodyLines["root.event.e0.actions.a4.enabled"] == cYes)
                        ret.InputAlarm = true;
                    else
                        ret.InputAlarm = false;
                }
                // On models other than BD75_5, e0's a4 frame and best-effort values are read here;
                // BD75_5 reads the same e0 keys later in its own branch, so both paths fill these
                // fields. Absence of these keys is not recorded.
                if (this.CamModel != Peldatro.BDSeries.Camera.BD75_5)
                {
                    // An empty preframe is skipped because Convert.ToByte throws FormatException
                    // on an empty string. A number above 255 throws OverflowException, and both
                    // exceptions end up wrapped by the catch below.
                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.preframe") && (string)resp.BodyLines["root.event.e0.actions.a4.preframe"] != "")
                        ret.InputPreFrame = Convert.ToByte((string)resp.BodyLines["root.event.e0.actions.a4.preframe"]);
                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.postframe") && (string)resp.BodyLines["root.event.e0.actions.a4.postframe"] != "")
                        ret.InputPostFrame = Convert.ToByte((string)resp.BodyLines["root.event.e0.actions.a4.postframe"]);
                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.includebesteffort"))
                        ret.InputBestEffort = (string)resp.BodyLines["root.event.e0.actions.a4.includebesteffort"] == cYes;
                    // Unlike preframe and postframe, duration and interval have no empty-string
                    // guard, so an empty value here throws and ends the whole read through the
                    // catch.
                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.besteffortduration"))
                        ret.InputEffortDuration = Convert.ToInt32((string)resp.BodyLines["root.event.e0.actions.a4.besteffortduration"]);
                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.besteffortinterval"))
                        ret.InputEffortInterval = Convert.ToByte((string)resp.BodyLines["root.event.e0.actions.a4.besteffortinterval"]);
                }
                // On models other than BD75_5, motion detection is event e1. BD75_5 instead uses
                // events e3, e4 and e5, mapped to InputAlarm2 through InputAlarm4. Unlike e0, a
                // missing key in these groups is recorded in notGotValue.
                if (this.CamModel != Peldatro.BDSeries.Camera.BD75_5)
                {
                    if (resp.BodyLines.ContainsKey("root.event.e1.enabled") && resp.BodyLines.ContainsKey("root.event.e1.actions.a2.enabled") && resp.BodyLines.ContainsKey("root.event.e1.actions.a4.enabled"))
                    {
                        if ((string)resp.BodyLines["root.event.e1.enabled"] == cYes && (string)resp.BodyLines["root.event.e1.actions.a2.enabled"] == cYes && (string)resp.BodyLines["root.event.e1.actions.a4.enabled"] == cYes)
                            ret.MotionAlarm = true;
                        else
                            ret.MotionAlarm = false;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MotionAlarm";

                }
                else
                {

                    // Uses the same three-part enabled test as e0, repeated for e3, e4 and e5,
                    // each with its own alarm field and label.
                    if (resp.BodyLines.ContainsKey("root.event.e3.enabled") && resp.BodyLines.ContainsKey("root.event.e3.actions.a2.enabled") && resp.BodyLines.ContainsKey("root.event.e3.actions.a4.enabled"))
                    {
                        if ((string)resp.BodyLines["root.event.e3.enabled"] == cYes && (string)resp.BodyLines["root.event.e3.actions.a2.enabled"] == cYes && (string)resp.BodyLines["root.event.e3.actions.a4.enabled"] == cYes)
                            ret.InputAlarm2 = true;
                        else
                            ret.InputAlarm2 = false;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputAlarm2";

                    if (resp.BodyLines.ContainsKey("root.event.e4.enabled") && resp.BodyLines.ContainsKey("root.event.e4.actions.a2.enabled") && resp.BodyLines.ContainsKey("root.event.e4.actions.a4.enabled"))
                    {
                        if ((string)resp.BodyLines["root.event.e4.enabled"] == cYes && (string)resp.BodyLines["root.event.e4.actions.a2.enabled"] == cYes && (string)resp.BodyLines["root.event.e4.actions.a4.enabled"] == cYes)
                            ret.InputAlarm3 = true;
                        else
                            ret.InputAlarm3 = false;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputAlarm3";

                    if (resp.BodyLines.ContainsKey("root.event.e5.enabled") && resp.BodyLines.ContainsKey("root.event.e5.actions.a2.enabled") && resp.BodyLines.ContainsKey("root.event.e5.actions.a4.enabled"))
                    {
                        if ((string)resp.BodyLines["root.event.e5.enabled"] == cYes && (string)resp.BodyLines["root.event.e5.actions.a2.enabled"] == cYes && (string)resp.BodyLines["root.event.e5.actions.a4.enabled"] == cYes)
                            ret.InputAlarm4 = true;
                        else
                            ret.InputAlarm4 = false;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputAlarm4";

                }

                // Reads the first server's sender, host, port, recipient and account settings;
                // each missing key adds its own label.
                if (resp.BodyLines.ContainsKey("root.smtp.fromemail"))
                    ret.FromMailAddress = (string)resp.BodyLines["root.smtp.fromemail"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "FromEmail";
                if (resp.BodyLines.ContainsKey("root.smtp.mailserver1"))
                    ret.MailServer = (string)resp.BodyLines["root.smtp.mailserver1"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MailServer";
                // The port goes through Convert.ToUInt16, so empty or non-numeric text, or a value
                // outside 0 to 65535, throws. That error is reported through the catch, not
                // through notGotValue.
                if (resp.BodyLines.ContainsKey("root.smtp.mailserver1port"))
                    ret.MailPort = Convert.ToUInt16((string)resp.BodyLines["root.smtp.mailserver1port"]);
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MailPort";
                if (resp.BodyLines.ContainsKey("root.smtp.mailserver1.emailto"))
                    ret.ToMailAddress = (string)resp.BodyLines["root.smtp.mailserver1.emailto"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "ToEmail";
                // Login and password are copied as returned, without conversion, so an empty value
                // is accepted.
                if (resp.BodyLines.ContainsKey("root.smtp.authentication.a1.username"))
                    ret.MailLogin = (string)resp.BodyLines["root.smtp.authentication.a1.username"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "Login";
                if (resp.BodyLines.ContainsKey("root.smtp.authentication.a1.password"))
                    ret.MailPwd = (string)resp.BodyLines["root.smtp.authentication.a1.password"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "Password";


                // The second server mirrors the first, using mailserver2 keys and authentication
                // entry a2. Its missing keys add the same labels as the first server's, so with
                // both ports absent the message contains "MailPort, MailPort".
                if (resp.BodyLines.ContainsKey("root.smtp.mailserver2"))
                    ret.MailServer2 = (string)resp.BodyLines["root.smtp.mailserver2"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MailServer";
                if (resp.BodyLines.ContainsKey("root.smtp.mailserver2port"))
                    ret.MailPort2 = Convert.ToUInt16((string)resp.BodyLines["root.smtp.mailserver2port"]);
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MailPort";
                if (resp.BodyLines.ContainsKey("root.smtp.mailserver2.emailto"))
                    ret.ToMailAddress2 = (string)resp.BodyLines["root.smtp.mailserver2.emailto"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "ToEmail";
                if (resp.BodyLines.ContainsKey("root.smtp.authentication.a2.username"))
                    ret.MailLogin2 = (string)resp.BodyLines["root.smtp.authentication.a2.username"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "Login";
                if (resp.BodyLines.ContainsKey("root.smtp.authentication.a2.password"))
                    ret.MailPwd2 = (string)resp.BodyLines["root.smtp.authentication.a2.password"];
                else
                    notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "Password";



                // Event e0's mail target is 1 only when both a2 and a4 emailto are "E0". Any other
                // pair, such as "E0" and "E1", gives 2. If either key is absent, FirstInputServer
                // keeps its default and nothing is recorded.
                if (resp.BodyLines.ContainsKey("root.event.e0.actions.a2.emailto") && resp.BodyLines.ContainsKey("root.event.e0.actions.a4.emailto"))
                {
                    if ((string)resp.BodyLines["root.event.e0.actions.a2.emailto"] == "E0" && (string)resp.BodyLines["root.event.e0.actions.a4.emailto"] == "E0")
                        ret.FirstInputServer = 1;
                    else
                        ret.FirstInputServer = 2;
                }
                // The emailto2 keys are read by the same rule into SecondInputServer;
                // SetMailConfig writes no emailto2 parameter.
                if (resp.BodyLines.ContainsKey("root.event.e0.actions.a2.emailto2") && resp.BodyLines.ContainsKey("root.event.e0.actions.a4.emailto2"))
                {
                    if ((string)resp.BodyLines["root.event.e0.actions.a2.emailto2"] == "E0" && (string)resp.BodyLines["root.event.e0.actions.a4.emailto2"] == "E0")
                        ret.SecondInputServer = 1;
                    else
                        ret.SecondInputServer = 2;
                }

                // Models other than BD75_5 read e1's mail targets and a4 recording settings into
                // the Motion fields. BD75_5 reads the e3 to e5 equivalents into the numbered Input
                // fields instead.
                if (this.CamModel != Peldatro.BDSeries.Camera.BD75_5)
                {
                    if (resp.BodyLines.ContainsKey("root.event.e1.actions.a2.emailto") && resp.BodyLines.ContainsKey("root.event.e1.actions.a4.emailto"))
                    {
                        if ((string)resp.BodyLines["root.event.e1.actions.a2.emailto"] == "E0" && (string)resp.BodyLines["root.event.e1.actions.a4.emailto"] == "E0")
                            ret.FirstMotionServer = 1;
                        else
                            ret.FirstMotionServer = 2;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "FirstMotionServer";
                    // Absence of the e1 emailto2 keys is not recorded, unlike the keys for the
                    // first motion server.
                    if (resp.BodyLines.ContainsKey("root.event.e1.actions.a2.emailto2") && resp.BodyLines.ContainsKey("root.event.e1.actions.a4.emailto2"))
                    {
                        if ((string)resp.BodyLines["root.event.e1.actions.a2.emailto2"] == "E0" && (string)resp.BodyLines["root.event.e1.actions.a4.emailto2"] == "E0")
                            ret.SecondMotionServer = 1;
                        else
                            ret.SecondMotionServer = 2;
                    }
                    // This if/else pair has no braces: the inner else sets false, and the outer
                    // else runs only when the key is absent and records MotionBestEffort.
                    if (resp.BodyLines.ContainsKey("root.event.e1.actions.a4.includebesteffort"))
                        if ((string)resp.BodyLines["root.event.e1.actions.a4.includebesteffort"] == cYes)
                            ret.MotionBestEffort = true;
                        else
                            ret.MotionBestEffort = false;
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MotionBestEffort";


                    // A present but empty preframe leaves MotionPreFrame unchanged and is not
                    // reported; only an absent key adds a label.
                    if (resp.BodyLines.ContainsKey("root.event.e1.actions.a4.preframe"))
                    {
                        if ((string)resp.BodyLines["root.event.e1.actions.a4.preframe"] != "")
                            ret.MotionPreFrame = Convert.ToByte((string)resp.BodyLines["root.event.e1.actions.a4.preframe"]);
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MotionPreFrame";

                    if (resp.BodyLines.ContainsKey("root.event.e1.actions.a4.postframe"))
                    {
                        if ((string)resp.BodyLines["root.event.e1.actions.a4.postframe"] != "")
                            ret.MotionPostFrame = Convert.ToByte((string)resp.BodyLines["root.event.e1.actions.a4.postframe"]);
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MotionPostFrame";

                    if (resp.BodyLines.ContainsKey("root.event.e1.actions.a4.besteffortduration"))
                        ret.MotionEffortDuration = Convert.ToInt32((string)resp.BodyLines["root.event.e1.actions.a4.besteffortduration"]);
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MotionEffortDuration";

                    // Interval goes through Convert.ToByte, so it must be 0 to 255, while duration
                    // uses Convert.ToInt32 and accepts the full int range.
                    if (resp.BodyLines.ContainsKey("root.event.e1.actions.a4.besteffortinterval"))
                        ret.MotionEffortInterval = Convert.ToByte((string)resp.BodyLines["root.event.e1.actions.a4.besteffortinterval"]);
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "MotionEffortInterval";
                }
                else
                {
                    // Each of e3, e4 and e5 gets only a first mail target, using the same
                    // "E0"-pair rule as e0; there is no second-target lookup for them.
                    if (resp.BodyLines.ContainsKey("root.event.e3.actions.a2.emailto") && resp.BodyLines.ContainsKey("root.event.e3.actions.a4.emailto"))
                    {
                        if ((string)resp.BodyLines["root.event.e3.actions.a2.emailto"] == "E0" && (string)resp.BodyLines["root.event.e3.actions.a4.emailto"] == "E0")
                            ret.FirstInputServer2 = 1;
                        else
                            ret.FirstInputServer2 = 2;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "FirstInputServer2";

                    if (resp.BodyLines.ContainsKey("root.event.e4.actions.a2.emailto") && resp.BodyLines.ContainsKey("root.event.e4.actions.a4.emailto"))
                    {
                        if ((string)resp.BodyLines["root.event.e4.actions.a2.emailto"] == "E0" && (string)resp.BodyLines["root.event.e4.actions.a4.emailto"] == "E0")
                            ret.FirstInputServer3 = 1;
                        else
                            ret.FirstInputServer3 = 2;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "FirstInputServer3";

                    if (resp.BodyLines.ContainsKey("root.event.e5.actions.a2.emailto") && resp.BodyLines.ContainsKey("root.event.e5.actions.a4.emailto"))
                    {
                        if ((string)resp.BodyLines["root.event.e5.actions.a2.emailto"] == "E0" && (string)resp.BodyLines["root.event.e5.actions.a4.emailto"] == "E0")
                            ret.FirstInputServer4 = 1;
                        else
                            ret.FirstInputServer4 = 2;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "FirstInputServer4";

                    // BD75_5 still reads e0's best-effort and frame settings, matching the branch
                    // for other models, and again records nothing when they are absent.
                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.includebesteffort"))
                    {
                        if ((string)resp.BodyLines["root.event.e0.actions.a4.includebesteffort"] == cYes)
                            ret.InputBestEffort = true;
                        else
                            ret.InputBestEffort = false;
                    }

                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.preframe") && (string)resp.BodyLines["root.event.e0.actions.a4.preframe"] != "")
                        ret.InputPreFrame = Convert.ToByte((string)resp.BodyLines["root.event.e0.actions.a4.preframe"]);

                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.postframe") && (string)resp.BodyLines["root.event.e0.actions.a4.postframe"] != "")
                        ret.InputPostFrame = Convert.ToByte((string)resp.BodyLines["root.event.e0.actions.a4.postframe"]);

                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.besteffortduration"))
                        ret.InputEffortDuration = Convert.ToInt32((string)resp.BodyLines["root.event.e0.actions.a4.besteffortduration"]);

                    if (resp.BodyLines.ContainsKey("root.event.e0.actions.a4.besteffortinterval"))
                        ret.InputEffortInterval = Convert.ToByte((string)resp.BodyLines["root.event.e0.actions.a4.besteffortinterval"]);

                    // Events e3, e4 and e5 each repeat e1's a4 pattern: includebesteffort is
                    // compared with cYes, preframe and postframe are skipped when empty, duration
                    // and interval are converted with no guard, and every absent key is recorded.
                    if (resp.BodyLines.ContainsKey("root.event.e3.actions.a4.includebesteffort"))
                    {
                        if ((string)resp.BodyLines["root.event.e3.actions.a4.includebesteffort"] == cYes)
                            ret.InputBestEffort2 = true;
                        else
                            ret.InputBestEffort2 = false;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputBestEffort2";

                    if (resp.BodyLines.ContainsKey("root.event.e3.actions.a4.preframe"))
                    {
                        if ((string)resp.BodyLines["root.event.e3.actions.a4.preframe"] != "")
                            ret.InputPreFrame2 = Convert.ToByte((string)resp.BodyLines["root.event.e3.actions.a4.preframe"]);
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputPreFrame2";

                    if (resp.BodyLines.ContainsKey("root.event.e3.actions.a4.postframe"))
                    {
                        if ((string)resp.BodyLines["root.event.e3.actions.a4.postframe"] != "")
                            ret.InputPostFrame2 = Convert.ToByte((string)resp.BodyLines["root.event.e3.actions.a4.postframe"]);
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputPostFrame2";

                    if (resp.BodyLines.ContainsKey("root.event.e3.actions.a4.besteffortduration"))
                        ret.InputEffortDuration2 = Convert.ToInt32((string)resp.BodyLines["root.event.e3.actions.a4.besteffortduration"]);
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputEffortDuration2";

                    if (resp.BodyLines.ContainsKey("root.event.e3.actions.a4.besteffortinterval"))
                        ret.InputEffortInterval2 = Convert.ToByte((string)resp.BodyLines["root.event.e3.actions.a4.besteffortinterval"]);
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputEffortInterval2";

                    if (resp.BodyLines.ContainsKey("root.event.e4.actions.a4.includebesteffort"))
                    {
                        if ((string)resp.BodyLines["root.event.e4.actions.a4.includebesteffort"] == cYes)
                            ret.InputBestEffort3 = true;
                        else
                            ret.InputBestEffort3 = false;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputBestEffort3";

                    if (resp.BodyLines.ContainsKey("root.event.e4.actions.a4.preframe"))
                    {
                        if ((string)resp.BodyLines["root.event.e4.actions.a4.preframe"] != "")
                            ret.InputPreFrame3 = Convert.ToByte((string)resp.BodyLines["root.event.e4.actions.a4.preframe"]);
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputPreFrame3";

                    if (resp.BodyLines.ContainsKey("root.event.e4.actions.a4.postframe"))
                    {
                        if ((string)resp.BodyLines["root.event.e4.actions.a4.postframe"] != "")
                            ret.InputPostFrame3 = Convert.ToByte((string)resp.BodyLines["root.event.e4.actions.a4.postframe"]);
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputPostFrame3";

                    if (resp.BodyLines.ContainsKey("root.event.e4.actions.a4.besteffortduration"))
                        ret.InputEffortDuration3 = Convert.ToInt32((string)resp.BodyLines["root.event.e4.actions.a4.besteffortduration"]);
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputEffortDuration3";

                    if (resp.BodyLines.ContainsKey("root.event.e4.actions.a4.besteffortinterval"))
                        ret.InputEffortInterval3 = Convert.ToByte((string)resp.BodyLines["root.event.e4.actions.a4.besteffortinterval"]);
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputEffortInterval3";

                    if (resp.BodyLines.ContainsKey("root.event.e5.actions.a4.includebesteffort"))
                    {
                        if ((string)resp.BodyLines["root.event.e5.actions.a4.includebesteffort"] == cYes)
                            ret.InputBestEffort4 = true;
                        else
                            ret.InputBestEffort4 = false;
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputBestEffort4";

                    if (resp.BodyLines.ContainsKey("root.event.e5.actions.a4.preframe"))
                    {
                        if ((string)resp.BodyLines["root.event.e5.actions.a4.preframe"] != "")
                            ret.InputPreFrame4 = Convert.ToByte((string)resp.BodyLines["root.event.e5.actions.a4.preframe"]);
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputPreFrame4";

                    if (resp.BodyLines.ContainsKey("root.event.e5.actions.a4.postframe"))
                    {
                        if ((string)resp.BodyLines["root.event.e5.actions.a4.postframe"] != "")
                            ret.InputPostFrame4 = Convert.ToByte((string)resp.BodyLines["root.event.e5.actions.a4.postframe"]);
                    }
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputPostFrame4";

                    if (resp.BodyLines.ContainsKey("root.event.e5.actions.a4.besteffortduration"))
                        ret.InputEffortDuration4 = Convert.ToInt32((string)resp.BodyLines["root.event.e5.actions.a4.besteffortduration"]);
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputEffortDuration4";

                    if (resp.BodyLines.ContainsKey("root.event.e5.actions.a4.besteffortinterval"))
                        ret.InputEffortInterval4 = Convert.ToByte((string)resp.BodyLines["root.event.e5.actions.a4.besteffortinterval"]);
                    else
                        notGotValue += (notGotValue.Length == 0 ? "" : ", ") + "InputEffortInterval4";
                }

            }
            catch (Exception ex)
            {
                // Any failure inside the try, including a FormatException or OverflowException
                // from a conversion, is wrapped with the label GetSMTPConfig. A
                // ThreadAbortException is excluded from this wrapping.
                if (!(ex is System.Threading.ThreadAbortException))
                    throw new Peldatro.Camera.CameraParamsReceptionException(_conString, "GetSMTPConfig", ex);

            }
            // This check sits outside the try, so its exception is not wrapped again by the catch.
            // Whenever any label was collected, the partly filled ret is discarded, even though
            // every present key has already been applied.
            if (notGotValue.Length > 0)
                throw new Peldatro.Camera.CameraParamsReceptionException(_conString, notGotValue);

            // Reached only when the request and every conversion succeeded and no tracked key was
            // missing.
            return ret;
        }

        #region Методы установки всех опций

        /// <summary>
        /// Writes every relevant field of options to the camera in one update request. Which event
        /// groups are written depends on CamModel, matching how GetMailConfig reads them. It
        /// returns HHERR_NOERROR whenever the request does not throw; the response is not examined.
        /// </summary>
        public VideoSource.HHERR_CODE SetMailConfig(MailOptions options)
        {
            System.Text.StringBuilder strBuilder = new System.Text.StringBuilder();
            // Parameter names below are written in mixed case and without the root prefix, while
            // GetMailConfig looks up the same settings in lower case under root.
            strBuilder.Append("/cgi-bin/admin/param.cgi?action=update");
            // String values pass through Uri.EscapeDataString, so characters such as & and =
            // cannot split the query; a password a&b is sent as a%26b. The ?? "" is needed because
            // EscapeDataString throws on null. Numbers and cYes/cNo are appended unescaped. A
            // server number of 1 writes E0 and any other value writes E1. InputAlarm drives
            // Enabled on the event and both actions together, mirroring the read rules.
            strBuilder.Append(
                  "&SMTP.FromEmail=" + Uri.EscapeDataString(options.FromMailAddress ?? "")
                + "&SMTP.MailServer1=" + Uri.EscapeDataString(options.MailServer ?? "")
                + "&SMTP.MailServer1port=" + options.MailPort.ToString()
                + "&SMTP.MailServer1.EmailTo=" + Uri.EscapeDataString(options.ToMailAddress ?? "")
                + "&SMTP.Authentication.A1.UserName=" + Uri.EscapeDataString(options.MailLogin ?? "")
                + "&SMTP.Authentication.A1.Password=" + Uri.EscapeDataString(options.MailPwd ?? "")
                + "&SMTP.MailServer2=" + Uri.EscapeDataString(options.MailServer2 ?? "")
                + "&SMTP.MailServer2port=" + options.MailPort2.ToString()
                + "&SMTP.MailServer2.EmailTo=" + Uri.EscapeDataString(options.ToMailAddress2 ?? "")
                + "&SMTP.Authentication.A2.UserName=" + Uri.EscapeDataString(options.MailLogin2 ?? "")
                + "&SMTP.Authentication.A2.Password=" + Uri.EscapeDataString(options.MailPwd2 ?? "")
                + "&Event.E0.Actions.A4.PreFrame=" + options.InputPreFrame.ToString()
                + "&Event.E0.Actions.A4.PostFrame=" + options.InputPostFrame.ToString()
                + "&Event.E0.Actions.A4.BestEffortDuration=" + options.InputEffortDuration.ToString()
                + "&Event.E0.Actions.A4.BestEffortInterval=" + options.InputEffortInterval.ToString()
                + "&Event.E0.Actions.A4.IncludeBestEffort=" + (options.InputBestEffort ? cYes : cNo)
                + "&Event.E0.Actions.A2.EmailTo=" + (options.FirstInputServer == 1 ? "E0" : "E1")
                + "&Event.E0.Actions.A4.EmailTo=" + (options.FirstInputServer == 1 ? "E0" : "E1")
                + "&Event.E0.Enabled=" + (options.InputAlarm ? cYes : cNo)
                + "&Event.E0.Actions.A2.Enabled=" + (options.InputAlarm ? cYes : cNo)
                + "&Event.E0.Actions.A4.Enabled=" + (options.InputAlarm ? cYes : cNo));
            // Models other than BD75_5 get the e1 motion settings and BD75_5 gets e3 to e5
            // instead, so the set of fields in options that the model does not use is ignored.
            if (this.CamModel != Peldatro.BDSeries.Camera.BD75_5)
            {
                strBuilder.Append(
                    "&Event.E1.Actions.A4.PreFrame=" + options.MotionPreFrame.ToString()
                    + "&Event.E1.Actions.A4.PostFrame=" + options.MotionPostFrame.ToString()
                    + "&Event.E1.Actions.A4.BestEffortDuration=" + options.MotionEffortDuration.ToString()
                    + "&Event.E1.Actions.A4.BestEffortInterval=" + options.MotionEffortInterval.ToString()
                    + "&Event.E1.Actions.A4.IncludeBestEffort=" + (options.MotionBestEffort ? cYes : cNo)
                    + "&Event.E1.Actions.A2.EmailTo=" + (options.FirstMotionServer == 1 ? "E0" : "E1")
                    + "&Event.E1.Actions.A4.EmailTo=" + (options.FirstMotionServer == 1 ? "E0" : "E1")
                    + "&Event.E1.Enabled=" + (options.MotionAlarm ? cYes : cNo)
                    + "&Event.E1.Actions.A2.Enabled=" + (options.MotionAlarm ? cYes : cNo)
                    + "&Event.E1.Actions.A4.Enabled=" + (options.MotionAlarm ? cYes : cNo));
            }
            else
            {
                // Each of e3, e4 and e5 gets its frame counts and best-effort values. It also gets
                // one EmailTo target shared by its a2 and a4 actions, and one alarm flag that sets
                // Enabled on the event and both actions.
                strBuilder.Append(
                    "&Event.E3.Actions.A4.PreFrame=" + options.InputPreFrame2.ToString()
                    + "&Event.E3.Actions.A4.PostFrame=" + options.InputPostFrame2.ToString()
                    + "&Event.E3.Actions.A4.BestEffortDuration=" + options.InputEffortDuration2.ToString()
                    + "&Event.E3.Actions.A4.BestEffortInterval=" + options.InputEffortInterval2.ToString()
                    + "&Event.E3.Actions.A4.IncludeBestEffort=" + (options.InputBestEffort2 ? cYes : cNo)
                    + "&Event.E4.Actions.A4.PreFrame=" + options.InputPreFrame3.ToString()
                    + "&Event.E4.Actions.A4.PostFrame=" + options.InputPostFrame3.ToString()
                    + "&Event.E4.Actions.A4.BestEffortDuration=" + options.InputEffortDuration3.ToString()
                    + "&Event.E4.Actions.A4.BestEffortInterval=" + options.InputEffortInterval3.ToString()
                    + "&Event.E4.Actions.A4.IncludeBestEffort=" + (options.InputBestEffort3 ? cYes : cNo)
                    + "&Event.E5.Actions.A4.PreFrame=" + options.InputPreFrame4.ToString()
                    + "&Event.E5.Actions.A4.PostFrame=" + options.InputPostFrame4.ToString()
                    + "&Event.E5.Actions.A4.BestEffortDuration=" + options.InputEffortDuration4.ToString()
                    + "&Event.E5.Actions.A4.BestEffortInterval=" + options.InputEffortInterval4.ToString()
                    + "&Event.E5.Actions.A4.IncludeBestEffort=" + (options.InputBestEffort4 ? cYes : cNo)
                    + "&Event.E3.Actions.A2.EmailTo=" + (options.FirstInputServer2 == 1 ? "E0" : "E1")
                    + "&Event.E3.Actions.A4.EmailTo=" + (options.FirstInputServer2 == 1 ? "E0" : "E1")
                    + "&Event.E3.Enabled=" + (options.InputAlarm2 ? cYes : cNo)
                    + "&Event.E3.Actions.A2.Enabled=" + (options.InputAlarm2 ? cYes : cNo)
                    + "&Event.E3.Actions.A4.Enabled=" + (options.InputAlarm2 ? cYes : cNo)
                    + "&Event.E4.Actions.A2.EmailTo=" + (options.FirstInputServer3 == 1 ? "E0" : "E1")
                    + "&Event.E4.Actions.A4.EmailTo=" + (options.FirstInputServer3 == 1 ? "E0" : "E1")
                    + "&Event.E4.Enabled=" + (options.InputAlarm3 ? cYes : cNo)
                    + "&Event.E4.Actions.A2.Enabled=" + (options.InputAlarm3 ? cYes : cNo)
                    + "&Event.E4.Actions.A4.Enabled=" + (options.InputAlarm3 ? cYes : cNo)
                    + "&Event.E5.Actions.A2.EmailTo=" + (options.FirstInputServer4 == 1 ? "E0" : "E1")
                    + "&Event.E5.Actions.A4.EmailTo=" + (options.FirstInputServer4 == 1 ? "E0" : "E1")
                    + "&Event.E5.Enabled=" + (options.InputAlarm4 ? cYes : cNo)
                    + "&Event.E5.Actions.A2.Enabled=" + (options.InputAlarm4 ? cYes : cNo)
                    + "&Event.E5.Actions.A4.Enabled=" + (options.InputAlarm4 ? cYes : cNo));
            }
            // Only the request is inside the try, so an exception raised while building the query,
            // for example from a null options, propagates unwrapped.
            try
            {
                // The response is discarded; reaching the next statement only means HttpSource did
                // not throw.
                HttpSource.GetCameraResponse(strBuilder.ToString(), _conString, this.NetworkTimeouts);
            }
            catch (System.Threading.ThreadAbortException)
            {
                // A thread abort during the request is reported as success and is not wrapped.
                return VideoSource.HHERR_CODE.HHERR_NOERROR;
            }
            catch (Exception ex)
            {
                // Any other failure from the request is wrapped with the operation name
                // SetMailConfig.
                throw new Peldatro.Camera.CameraParamsSetException(this.conString, "SetMailConfig", ex);
            }
            return VideoSource.HHERR_CODE.HHERR_NOERROR;
        }
        #endregion
    }
}
