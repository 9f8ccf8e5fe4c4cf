/*
 * Reads and writes a camera's event and system settings over HTTP. It calls the camera's param.cgi
 * and date.cgi endpoints through HttpSource.GetCameraResponse, using the shared connection
 * settings and NetworkTimeouts. GetEventConfig sends one list request and maps the returned root.*
 * keys into an EventIOptions. SetEventConfig turns an EventIOptions back into up to three update
 * requests, and both methods choose their input and event slots by whether CamModel equals BD75_5.
 * GetSysConfig reads the firmware version and host name into the sysOptions field, which serves as
 * a cache: GetSysConfig(bool) clears it and SetSysConfig does not touch it. Failures other than
 * thread aborts are rethrown as CameraParamsReceptionException when reading and
 * CameraParamsSetException when writing.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Net;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Xml.Serialization;
using System.Net.Http;

using VideoSource;
using log4net;
using Microsoft.Extensions.Logging.Abstractions;
using Peldatro.Log4net.Extensions;
using Peldatro.WebSourceView;
using Peldatro.CameraStream;
using Peldatro.Player;
using Peldatro.Camera;
using Peldatro.DifferentPublishExceptions;
using Peldatro.MotionDetection;

namespace Peldatro.BDSeries
{
    public partial class Camera : 
        Peldatro.Camera.BaseCamera,
        IJointUseElementProvider,
        System.Runtime.Serialization.ISerializable
        
    {
        /// <summary>
        /// Fetches the Input, Output and Event groups in one request and copies each expected key
        /// into a new EventIOptions. A key that is absent leaves its option at the default value.
        /// For most keys the missing option name is also appended to nErrorParam. Pre-time,
        /// best-effort interval, the PTZ action entries and every tamper key are skipped silently
        /// when absent. A parse or transport failure aborts the whole read, so the caller gets
        /// either the mapped object or an exception, never a half-filled result.
        /// </summary>
        EventIOptions GetEventConfig()
        {
            // Collects, comma-separated, the names of options whose keys were not in the response.
            // For example, if the HighInput and InputOn keys are missing, it ends up as
            // "HighInput, InputOn".
            string nErrorParam = "";
            EventIOptions tOptions = new EventIOptions();
            try
            {
                // Every lookup below uses keys of the form root.<group>.<item> from the Input,
                // Output and Event groups. If a group is removed from this query string, all of
                // its keys will look missing.
                CameraResponse tResponse = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list&group=Input&group=Output&group=Event",
                                    _conString, NetworkTimeouts);

                // The trigger level maps to a bool. Only the exact string "open" gives true; any
                // other text, such as "closed", gives false.
                if (tResponse.BodyLines.ContainsKey("root.input.i0.trig"))
                {
                    if ((string)tResponse.BodyLines["root.input.i0.trig"] == "open")
                    {
                        tOptions.HighInput = true;
                    }
                    else
                    {
                        tOptions.HighInput = false;
                    }
                }
                else
                {
                    // Adds the first name with no separator and each later one after ", ", so the
                    // list never starts with a comma.
                    nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "HighInput";
                }

                // Other models are read for output o0 here and later for events e1 and e2. BD75_5
                // is read for inputs i1–i3 here and later for events e3–e5. SetEventConfig repeats
                // the same split.
                if (CamModel != BD75_5)
                {
                    // If the output trigger key is missing, nothing is added to nErrorParam,
                    // unlike the input triggers around it.
                    if (tResponse.BodyLines.ContainsKey("root.output.o0.trig"))
                    {
                        if ((string)tResponse.BodyLines["root.output.o0.trig"] == "open")
                        {
                            tOptions.HighOutput = true;
                        }
                        else
                        {
                            tOptions.HighOutput = false;
                        }
                    }
                }
                else
                {
                    // Вход 1
                    if (tResponse.BodyLines.ContainsKey("root.input.i1.trig"))
                    {
                        // Input i1 fills HighInput2, so option numbers run one ahead of the
                        // camera's input indices: i1→2, i2→3, i3→4.
                        if ((string)tResponse.BodyLines["root.input.i1.trig"] == "open")
                        {
                            tOptions.HighInput2 = true;
                        }
                        else
                        {
                            tOptions.HighInput2 = false;
                        }
                    }
                    else
                    {
                        // Each of the three extra inputs reports its own name when missing, so the
                        // list shows exactly which ones were absent.
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "HighInput2";
                    }

                    // Вход 2
                    if (tResponse.BodyLines.ContainsKey("root.input.i2.trig"))
                    {
                        if ((string)tResponse.BodyLines["root.input.i2.trig"] == "open")
                        {
                            tOptions.HighInput3 = true;
                        }
                        else
                        {
                            tOptions.HighInput3 = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "HighInput3";
                    }

                    // Вход 3
                    if (tResponse.BodyLines.ContainsKey("root.input.i3.trig"))
                    {
                        if ((string)tResponse.BodyLines["root.input.i3.trig"] == "open")
                        {
                            tOptions.HighInput4 = true;
                        }
                        else
                        {
                            tOptions.HighInput4 = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "HighInput4";
                    }
                }

                // Срабатывание. Во входе 1
                if (tResponse.BodyLines.ContainsKey("root.event.e0.enabled"))
                {
                    // Event e0 is the one paired with input i0 in both reading and writing. Its
                    // enabled flag counts as on only when it equals cYes exactly, so any other
                    // text reads as off.
                    if ((string)tResponse.BodyLines["root.event.e0.enabled"] == cYes)
                    {
                        tOptions.InputOn = true;
                    }
                    else
                    {
                        tOptions.InputOn = false;
                    }
                }
                else
                {
                    nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputOn";
                }

                // Выход
                if (tResponse.BodyLines.ContainsKey("root.event.e0.actions.a0.enabled"))
                {
                    // For every event read here, action a0 maps to the ...OutTrigger option and
                    // action a6 to the ...Recording option and the record-timing options.
                    if ((string)tResponse.BodyLines["root.event.e0.actions.a0.enabled"] == cYes)
                    {
                        tOptions.InputOutTrigger = true;
                    }
                    else
                    {
                        tOptions.InputOutTrigger = false;
                    }
                }
                else
                {
                    nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputOutTrigger";
                }

                // Запись на диск
                if (tResponse.BodyLines.ContainsKey("root.event.e0.actions.a6.enabled"))
                {
                    // Unlike the event's own enabled flag, a missing a6 flag is not added to
                    // nErrorParam.
                    if ((string)tResponse.BodyLines["root.event.e0.actions.a6.enabled"] == cYes)
                    {
                        tOptions.InputRecording = true;
                    }
                    else
                    {
                        tOptions.InputRecording = false;
                    }
                }

                // Имя файла
                if (tResponse.BodyLines.ContainsKey("root.event.e0.filename"))
                {
                    // The file name is copied exactly as the camera returned it. It is not decoded
                    // here, even though SetEventConfig escapes it when writing.
                    tOptions.InputFile = (string)tResponse.BodyLines["root.event.e0.filename"];
                }
                else
                {
                    nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputFile";
                }

                // Суффикс
                if (tResponse.BodyLines.ContainsKey("root.event.e0.suffix"))
                {
                    // Convert.ToByte accepts only whole numbers from 0 to 255. A value such as
                    // "300" throws OverflowException and text throws FormatException. The catch
                    // below wraps either one, and every option read so far is discarded with it.
                    tOptions.InputSuffix = Convert.ToByte((string)tResponse.BodyLines["root.event.e0.suffix"]);
                }
                else
                {
                    nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputSuffix";
                }

                // Максимальное количество файлов
                if (tResponse.BodyLines.ContainsKey("root.event.e0.maxsequencenumber"))
                {
                    // Parsed as an unsigned 32-bit value, so a negative reply such as "-1" throws
                    // OverflowException and ends the whole read.
                    tOptions.InputMaxNubmer = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e0.maxsequencenumber"]);
                }
                else
                {
                    nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputMaxNumber";
                }

                // Запись период записи
                if (tResponse.BodyLines.ContainsKey("root.event.e0.actions.a6.pretime"))
                {
                    // The pre-time is stored as a byte, so a value above 255 aborts the read the
                    // same way a bad suffix does.
                    tOptions.InputRecordPreTime = Convert.ToByte((string)tResponse.BodyLines["root.event.e0.actions.a6.pretime"]);
                }
                // Устанавливать кадры через
                if (tResponse.BodyLines.ContainsKey("root.event.e0.actions.a6.besteffortinterval"))
                {
                    // The best-effort interval is parsed as a signed Int32, so unlike the
                    // byte-sized pre-time it accepts negative numbers.
                    tOptions.InputRecordFrameInterval = Convert.ToInt32((string)tResponse.BodyLines["root.event.e0.actions.a6.besteffortinterval"]);
                }

                // ПТЗ
                if (tResponse.BodyLines.ContainsKey("root.event.e0.actions.a5.enabled"))
                {
                    if ((string)tResponse.BodyLines["root.event.e0.actions.a5.enabled"] == cYes)
                    {
                        tOptions.InputPTZEnabled = true;
                    }
                    else
                    {
                        tOptions.InputPTZEnabled = false;
                    }
                }
                // Действие
                if (tResponse.BodyLines.ContainsKey("root.event.e0.actions.a5.function") &&
                    (string)tResponse.BodyLines["root.event.e0.actions.a5.function"] != "")
                {
                    // The non-empty check is needed because Convert.ToByte throws FormatException
                    // on "". With the check, an empty function keeps its default instead of
                    // failing the whole read.
                    tOptions.InputPTZFunction = Convert.ToByte((string)tResponse.BodyLines["root.event.e0.actions.a5.function"]);
                }
                // Линия 
                if (tResponse.BodyLines.ContainsKey("root.event.e0.actions.a5.functionline") &&
                    (string)tResponse.BodyLines["root.event.e0.actions.a5.functionline"] != "")
                {
                    // The function line uses the same non-empty guard, but is parsed as UInt32, so
                    // any non-negative 32-bit value fits.
                    tOptions.InputPTZLine = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e0.actions.a5.functionline"]);
                }
                // Время задержки
                if (tResponse.BodyLines.ContainsKey("root.event.e0.actions.a5.dwelltime") &&
                    (string)tResponse.BodyLines["root.event.e0.actions.a5.dwelltime"] != "")
                {
                    // The dwell time is a byte under the same guard; a non-empty value above 255
                    // still aborts the read.
                    tOptions.InputPTZTime = Convert.ToByte((string)tResponse.BodyLines["root.event.e0.actions.a5.dwelltime"]);
                }

                // Second model split. Other models read event e1 into the Motion* options and
                // event e2 into the Tamper* options. BD75_5 reads events e3, e4 and e5 into the
                // input options numbered 2, 3 and 4.
                if (CamModel != BD75_5)
                {
                    // Срабатывание. Детектор движения
                    if (tResponse.BodyLines.ContainsKey("root.event.e1.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e1.enabled"] == cYes)
                        {
                            tOptions.MotionOn = true;
                        }
                        else
                        {
                            tOptions.MotionOn = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "MotionOn";
                    }

                    // Выход
                    if (tResponse.BodyLines.ContainsKey("root.event.e1.actions.a0.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e1.actions.a0.enabled"] == cYes)
                        {
                            tOptions.MotionOutTrigger = true;
                        }
                        else
                        {
                            tOptions.MotionOutTrigger = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "MotionOutTrigger";
                    }

                    // Запись на диск
                    if (tResponse.BodyLines.ContainsKey("root.event.e1.actions.a6.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e1.actions.a6.enabled"] == cYes)
                        {
                            tOptions.MotionRecording = true;
                        }
                        else
                        {
                            tOptions.MotionRecording = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "MotionRecording";
                    }

                    // Имя файла
                    if (tResponse.BodyLines.ContainsKey("root.event.e1.filename"))
                    {
                        tOptions.MotionFile = (string)tResponse.BodyLines["root.event.e1.filename"];
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "MotionFile";
                    }

                    // Суффикс
                    if (tResponse.BodyLines.ContainsKey("root.event.e1.suffix"))
                    {
                        // Same byte range rule as the e0 suffix: one out-of-range value fails the
                        // entire call.
                        tOptions.MotionSuffix = Convert.ToByte((string)tResponse.BodyLines["root.event.e1.suffix"]);
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "MotionSuffix";
                    }

                    // Максимальное количество файлов
                    if (tResponse.BodyLines.ContainsKey("root.event.e1.maxsequencenumber"))
                    {
                        tOptions.MotionMaxNubmer = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e1.maxsequencenumber"]);
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "MotionMaxNumber";
                    }

                    // Запись период записи
                    if (tResponse.BodyLines.ContainsKey("root.event.e1.actions.a6.pretime"))
                    {
                        tOptions.MotionRecordPreTime = Convert.ToByte((string)tResponse.BodyLines["root.event.e1.actions.a6.pretime"]);
                    }
                    // Устанавливать кадры через
                    if (tResponse.BodyLines.ContainsKey("root.event.e1.actions.a6.besteffortinterval"))
                    {
                        tOptions.MotionRecordFrameInterval = Convert.ToInt32((string)tResponse.BodyLines["root.event.e1.actions.a6.besteffortinterval"]);
                    }

                    // Срабатывание. Детектор закрытия объектива
                    if (tResponse.BodyLines.ContainsKey("root.event.e2.enabled"))
                    {
                        // No e2 key is added to nErrorParam when missing, so an absent tamper
                        // section leaves all Tamper* options at their defaults without any trace.
                        if ((string)tResponse.BodyLines["root.event.e2.enabled"] == cYes)
                        {
                            tOptions.TamperOn = true;
                        }
                        else
                        {
                            tOptions.TamperOn = false;
                        }
                    }

                    // Выход
                    if (tResponse.BodyLines.ContainsKey("root.event.e2.actions.a0.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e2.actions.a0.enabled"] == cYes)
                        {
                            tOptions.TamperOutTrigger = true;
                        }
                        else
                        {
                            tOptions.TamperOutTrigger = false;
                        }
                    }

                    // Запись на диск
                    if (tResponse.BodyLines.ContainsKey("root.event.e2.actions.a6.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e2.actions.a6.enabled"] == cYes)
                        {
                            tOptions.TamperRecording = true;
                        }
                        else
                        {
                            tOptions.TamperRecording = false;
                        }
                    }

                    // Имя файла
                    if (tResponse.BodyLines.ContainsKey("root.event.e2.filename"))
                    {
                        tOptions.TamperFile = (string)tResponse.BodyLines["root.event.e2.filename"];
                    }

                    // Суффикс
                    if (tResponse.BodyLines.ContainsKey("root.event.e2.suffix"))
                    {
                        tOptions.TamperSuffix = Convert.ToByte((string)tResponse.BodyLines["root.event.e2.suffix"]);
                    }

                    // Максимальное количество файлов
                    if (tResponse.BodyLines.ContainsKey("root.event.e2.maxsequencenumber"))
                    {
                        // The tamper file count is parsed as UInt32, like the other maximum
                        // sequence numbers.
                        tOptions.TamperMaxNubmer = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e2.maxsequencenumber"]);
                    }
                }
                else
                {
                    // Срабатывание. Во входе 2
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.enabled"))
                    {
                        // Events e3 to e5 use the same key layout as e0, including PTZ action a5,
                        // and fill the options suffixed 2, 3 and 4.
                        if ((string)tResponse.BodyLines["root.event.e3.enabled"] == cYes)
                        {
                            tOptions.InputOn2 = true;
                        }
                        else
                        {
                            tOptions.InputOn2 = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputOn2";
                    }

                    // Выход
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.actions.a0.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e3.actions.a0.enabled"] == cYes)
                        {
                            tOptions.InputOutTrigger2 = true;
                        }
                        else
                        {
                            tOptions.InputOutTrigger2 = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputOutTrigger2";
                    }

                    // Запись на диск
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.actions.a6.enabled"))
                    {
                        // Sets the flag straight from the comparison; the result is the same as
                        // the if/else form used elsewhere, true only for cYes.
                        tOptions.InputRecording2 = (string)tResponse.BodyLines["root.event.e3.actions.a6.enabled"] == cYes;
                    }

                    // Имя файла
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.filename"))
                    {
                        tOptions.InputFile2 = (string)tResponse.BodyLines["root.event.e3.filename"];
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputFile2";
                    }

                    // Суффикс
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.suffix"))
                    {
                        tOptions.InputSuffix2 = Convert.ToByte((string)tResponse.BodyLines["root.event.e3.suffix"]);
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputSuffix2";
                    }

                    // Максимальное количество файлов
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.maxsequencenumber"))
                    {
                        tOptions.InputMaxNubmer2 = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e3.maxsequencenumber"]);
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputMaxNumber2";
                    }

                    // Запись период записи
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.actions.a6.pretime"))
                    {
                        tOptions.InputRecordPreTime2 = Convert.ToByte((string)tResponse.BodyLines["root.event.e3.actions.a6.pretime"]);
                    }
                    // Устанавливать кадры через
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.actions.a6.besteffortinterval"))
                    {
                        tOptions.InputRecordFrameInterval2 = Convert.ToInt32((string)tResponse.BodyLines["root.event.e3.actions.a6.besteffortinterval"]);
                    }

                    // ПТЗ
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.actions.a5.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e3.actions.a5.enabled"] == cYes)
                        {
                            tOptions.InputPTZEnabled2 = true;
                        }
                        else
                        {
                            tOptions.InputPTZEnabled2 = false;
                        }
                    }
                    // Действие
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.actions.a5.function") &&
                        (string)tResponse.BodyLines["root.event.e3.actions.a5.function"] != "")
                    {
                        // The non-empty guard again keeps an empty function value from throwing.
                        tOptions.InputPTZFunction2 = Convert.ToByte((string)tResponse.BodyLines["root.event.e3.actions.a5.function"]);
                    }
                    // Линия 
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.actions.a5.functionline") &&
                        (string)tResponse.BodyLines["root.event.e3.actions.a5.functionline"] != "")
                    {
                        tOptions.InputPTZLine2 = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e3.actions.a5.functionline"]);
                    }
                    // Время задержки
                    if (tResponse.BodyLines.ContainsKey("root.event.e3.actions.a5.dwelltime") &&
                        (string)tResponse.BodyLines["root.event.e3.actions.a5.dwelltime"] != "")
                    {
                        tOptions.InputPTZTime2 = Convert.ToByte((string)tResponse.BodyLines["root.event.e3.actions.a5.dwelltime"]);
                    }

                    // Срабатывание. Во входе 3
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e4.enabled"] == cYes)
                        {
                            tOptions.InputOn3 = true;
                        }
                        else
                        {
                            tOptions.InputOn3 = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputOn3";
                    }

                    // Выход
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.actions.a0.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e4.actions.a0.enabled"] == cYes)
                        {
                            tOptions.InputOutTrigger3 = true;
                        }
                        else
                        {
                            tOptions.InputOutTrigger3 = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputOutTrigger3";
                    }

                    // Запись на диск
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.actions.a6.enabled"))
                    {
                        // The recording flag for e4 is optional, and a missing key is not
                        // reported.
                        tOptions.InputRecording3 = (string)tResponse.BodyLines["root.event.e4.actions.a6.enabled"] == cYes;
                    }

                    // Имя файла
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.filename"))
                    {
                        tOptions.InputFile3 = (string)tResponse.BodyLines["root.event.e4.filename"];
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputFile3";
                    }

                    // Суффикс
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.suffix"))
                    {
                        tOptions.InputSuffix3 = Convert.ToByte((string)tResponse.BodyLines["root.event.e4.suffix"]);
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputSuffix3";
                    }

                    // Максимальное количество файлов
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.maxsequencenumber"))
                    {
                        tOptions.InputMaxNubmer3 = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e4.maxsequencenumber"]);
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputMaxNumber3";
                    }
                    // Запись период записи
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.actions.a6.pretime"))
                    {
                        tOptions.InputRecordPreTime3 = Convert.ToByte((string)tResponse.BodyLines["root.event.e4.actions.a6.pretime"]);
                    }
                    // Устанавливать кадры через
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.actions.a6.besteffortinterval"))
                    {
                        tOptions.InputRecordFrameInterval3 = Convert.ToInt32((string)tResponse.BodyLines["root.event.e4.actions.a6.besteffortinterval"]);
                    }

                    // ПТЗ
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.actions.a5.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e4.actions.a5.enabled"] == cYes)
                        {
                            tOptions.InputPTZEnabled3 = true;
                        }
                        else
                        {
                            tOptions.InputPTZEnabled3 = false;
                        }
                    }
                    // Действие
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.actions.a5.function") &&
                        (string)tResponse.BodyLines["root.event.e4.actions.a5.function"] != "")
                    {
                        tOptions.InputPTZFunction3 = Convert.ToByte((string)tResponse.BodyLines["root.event.e4.actions.a5.function"]);
                    }
                    // Линия 
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.actions.a5.functionline") &&
                        (string)tResponse.BodyLines["root.event.e4.actions.a5.functionline"] != "")
                    {
                        tOptions.InputPTZLine3 = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e4.actions.a5.functionline"]);
                    }
                    // Время задержки
                    if (tResponse.BodyLines.ContainsKey("root.event.e4.actions.a5.dwelltime") &&
                        (string)tResponse.BodyLines["root.event.e4.actions.a5.dwelltime"] != "")
                    {
                        tOptions.InputPTZTime3 = Convert.ToByte((string)tResponse.BodyLines["root.event.e4.actions.a5.dwelltime"]);
                    }

                    // Срабатывание. Во входе 4
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e5.enabled"] == cYes)
                        {
                            tOptions.InputOn4 = true;
                        }
                        else
                        {
                            tOptions.InputOn4 = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputOn4";
                    }

                    // Выход
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.actions.a0.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e5.actions.a0.enabled"] == cYes)
                        {
                            tOptions.InputOutTrigger4 = true;
                        }
                        else
                        {
                            tOptions.InputOutTrigger4 = false;
                        }
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputOutTrigger5";
                    }

                    // Запись на диск
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.actions.a6.enabled"))
                    {
                        // The recording flag for e5 is optional, like those for e3 and e4.
                        tOptions.InputRecording4 = (string)tResponse.BodyLines["root.event.e5.actions.a6.enabled"] == cYes;
                    }

                    // Имя файла
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.filename"))
                    {
                        tOptions.InputFile4 = (string)tResponse.BodyLines["root.event.e5.filename"];
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputFile4";
                    }

                    // Суффикс
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.suffix"))
                    {
                        tOptions.InputSuffix4 = Convert.ToByte((string)tResponse.BodyLines["root.event.e5.suffix"]);
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputSuffix4";
                    }

                    // Максимальное количество файлов
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.maxsequencenumber"))
                    {
                        // The result is stored in InputMaxNubmer4 under that spelling, matching
                        // the field names used for the other events.
                        tOptions.InputMaxNubmer4 = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e5.maxsequencenumber"]);
                    }
                    else
                    {
                        nErrorParam += (nErrorParam.Length == 0 ? "" : ", ") + "InputMaxNumber4";
                    }
                    // Запись период записи
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.actions.a6.pretime"))
                    {
                        tOptions.InputRecordPreTime4 = Convert.ToByte((string)tResponse.BodyLines["root.event.e5.actions.a6.pretime"]);
                    }
                    // Устанавливать кадры через
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.actions.a6.besteffortinterval"))
                    {
                        tOptions.InputRecordFrameInterval4 = Convert.ToInt32((string)tResponse.BodyLines["root.event.e5.actions.a6.besteffortinterval"]);
                    }

                    // ПТЗ
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.actions.a5.enabled"))
                    {
                        if ((string)tResponse.BodyLines["root.event.e5.actions.a5.enabled"] == cYes)
                        {
                            tOptions.InputPTZEnabled4 = true;
                        }
                        else
                        {
                            tOptions.InputPTZEnabled4 = false;
                        }
                    }
                    // Действие
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.actions.a5.function") &&
                        (string)tResponse.BodyLines["root.event.e5.actions.a5.function"] != "")
                    {
                        tOptions.InputPTZFunction4 = Convert.ToByte((string)tResponse.BodyLines["root.event.e5.actions.a5.function"]);
                    }
                    // Линия 
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.actions.a5.functionline") &&
                        (string)tResponse.BodyLines["root.event.e5.actions.a5.functionline"] != "")
                    {
                        tOptions.InputPTZLine4 = Convert.ToUInt32((string)tResponse.BodyLines["root.event.e5.actions.a5.functionline"]);
                    }
                    // Время задержки
                    if (tResponse.BodyLines.ContainsKey("root.event.e5.actions.a5.dwelltime") &&
                        (string)tResponse.BodyLines["root.event.e5.actions.a5.dwelltime"] != "")
                    {
                        tOptions.InputPTZTime4 = Convert.ToByte((string)tResponse.BodyLines["root.event.e5.actions.a5.dwelltime"]);
                    }
                }
            }
            catch (ThreadAbortException tEx)
            {
                // A thread abort is passed on as is rather than wrapped, so callers see the abort
                // and not a parameter error.
                throw tEx;
            }
            catch (Exception tEx)
            {
                // Every other failure is wrapped with the connection string and the method name.
                // This covers transport errors from GetCameraResponse and parse errors from the
                // Convert calls.
                throw new CameraParamsReceptionException(_conString, "GetEventConfig", tEx);
            }
            // Reached only when the whole response was mapped without an exception.
            return tOptions;
        }

        /// <summary>
        /// Writes the options back in sequential update requests. The first carries the main event
        /// flags and file settings, the second the pre-times and best-effort intervals, and the
        /// third, sent only for BD75_5, the PTZ actions. Each request goes out only after the
        /// previous call returns. If a later one throws, the settings in the earlier requests have
        /// already been sent to the camera.
        /// </summary>
        public HHERR_CODE SetEventConfig(EventIOptions options)
        {
            try
            {
                StringBuilder vRequest = new StringBuilder();
                // The mapping is the inverse of GetEventConfig: trigger levels become "open" or
                // "closed" and enabled flags become cYes or cNo. File names pass through
                // Uri.EscapeDataString, with null sent as an empty value, so spaces or an & in a
                // name stay inside their own parameter.
                vRequest.Append("/cgi-bin/admin/param.cgi?action=update" + 
                                "&Input.I0.Trig=" + (options.HighInput ? "open" : "closed") +
                                "&Event.E0.Enabled=" + (options.InputOn ? cYes : cNo) + "&Event.E0.Actions.A0.Enabled=" + (options.InputOutTrigger ? cYes : cNo) +
                                "&Event.E0.Actions.A6.Enabled=" + (options.InputRecording ? cYes : cNo) + "&Event.E0.FileName=" +
                                Uri.EscapeDataString(options.InputFile ?? string.Empty) + "&Event.E0.Suffix=" + options.InputSuffix.ToString() +
                                "&Event.E0.MaxSequenceNumber=" + options.InputMaxNubmer.ToString());

                // Same model split as the read. Other models add event e1; BD75_5 adds inputs
                // i1–i3 and events e3–e5.
                if (CamModel != BD75_5)
                {
                    vRequest.Append("&Event.E1.Enabled=" + (options.MotionOn ? cYes : cNo) + "&Event.E1.Actions.A0.Enabled=" +
                                                (options.MotionOutTrigger ? cYes : cNo) + "&Event.E1.Actions.A6.Enabled=" + (options.MotionRecording ? cYes : cNo) +
                                                "&Event.E1.FileName=" + Uri.EscapeDataString(options.MotionFile ?? string.Empty) + "&Event.E1.Suffix=" + options.MotionSuffix.ToString() +
                                                "&Event.E1.MaxSequenceNumber=" + options.MotionMaxNubmer.ToString());
                }
                else
                {
                    // The trigger levels for i1–i3 come from HighInput2–4, following the same
                    // one-ahead numbering GetEventConfig uses.
                    vRequest.Append("&Input.I1.Trig=" + (options.HighInput2 ? "open" : "closed") +
                                    "&Input.I2.Trig=" + (options.HighInput3 ? "open" : "closed") + "&Input.I3.Trig=" + (options.HighInput4 ? "open" : "closed") +
                                    "&Event.E3.Enabled=" + (options.InputOn2 ? cYes : cNo) + "&Event.E3.Actions.A0.Enabled=" +
                                    (options.InputOutTrigger2 ? cYes : cNo) + "&Event.E3.Actions.A6.Enabled=" + (options.InputRecording2 ? cYes : cNo) +
                                    "&Event.E3.FileName=" + Uri.EscapeDataString(options.InputFile2 ?? string.Empty) + "&Event.E3.Suffix=" + options.InputSuffix2.ToString() +
                                    "&Event.E3.MaxSequenceNumber=" + options.InputMaxNubmer2.ToString() + "&Event.E4.Enabled=" +
                                    (options.InputOn3 ? cYes : cNo) + "&Event.E4.Actions.A0.Enabled=" + (options.InputOutTrigger3 ? cYes : cNo) +
                                    "&Event.E4.Actions.A6.Enabled=" + (options.InputRecording3 ? cYes : cNo) + "&Event.E4.FileName=" +
                                    Uri.EscapeDataString(options.InputFile3 ?? string.Empty) + "&Event.E4.Suffix=" + options.InputSuffix3.ToString() +
                                    "&Event.E4.MaxSequenceNumber=" + options.InputMaxNubmer3.ToString() + "&Event.E5.Enabled=" +
                                    (options.InputOn4 ? cYes : cNo) + "&Event.E5.Actions.A0.Enabled=" + (options.InputOutTrigger4 ? cYes : cNo) +
                                    "&Event.E5.Actions.A6.Enabled=" + (options.InputRecording4 ? cYes : cNo) + "&Event.E5.FileName=" +
                                    Uri.EscapeDataString(options.InputFile4 ?? string.Empty) + "&Event.E5.Suffix=" + options.InputSuffix4.ToString() +
                                    "&Event.E5.MaxSequenceNumber=" + options.InputMaxNubmer4.ToString());
                }

                // The returned response is not read, so only an exception from this call stops the
                // method before the second request.
                HttpSource.GetCameraResponse(vRequest.ToString(), _conString, NetworkTimeouts);
                // The builder is emptied and reused for the second request.
                vRequest.Clear();
                vRequest.Append("http://" + _conString.ip + (_conString.port > 0 ? ":" + _conString.port.ToString() : "") +
                                "/cgi-bin/admin/param.cgi?action=update" + "&Event.E0.Actions.A6.PreTime=" +
                                options.InputRecordPreTime.ToString() + "&Event.E0.Actions.A6.BestEffortInterval=" +
                                options.InputRecordFrameInterval.ToString());

                // The timing values follow the same split: e1 for other models, e3–e5 for BD75_5.
                if (CamModel != BD75_5)
                {
                    vRequest.Append("&Event.E1.Actions.A6.PreTime=" + options.MotionRecordPreTime.ToString() +
                                    "&Event.E1.Actions.A6.BestEffortInterval=" + options.MotionRecordFrameInterval.ToString());
                }
                else
                {
                    // Pre-time and interval for the extra inputs come from the options numbered 2
                    // to 4, paired with events e3, e4 and e5 in that order.
                    vRequest.Append("&Event.E3.Actions.A6.PreTime=" + options.InputRecordPreTime2.ToString() +
                                    "&Event.E3.Actions.A6.BestEffortInterval=" +
                                    options.InputRecordFrameInterval2.ToString() + "&Event.E4.Actions.A6.PreTime=" +
                                    options.InputRecordPreTime3.ToString() + "&Event.E4.Actions.A6.BestEffortInterval=" +
                                    options.InputRecordFrameInterval3.ToString() + "&Event.E5.Actions.A6.PreTime=" +
                                    options.InputRecordPreTime4.ToString() + "&Event.E5.Actions.A6.BestEffortInterval=" +
                                    options.InputRecordFrameInterval4.ToString());
                }

                HttpSource.GetCameraResponse(vRequest.ToString(), _conString, NetworkTimeouts);

                // PTZ actions are written only for BD75_5. They cover events e0, e3, e4 and e5 in
                // a single request.
                if (CamModel == BD75_5)
                {
                    HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=update" + "&Event.E0.Actions.A5.Enabled=" +
                                                 (options.InputPTZEnabled ? cYes : cNo) + "&Event.E0.Actions.A5.Function=" +
                                                 options.InputPTZFunction.ToString() + "&Event.E0.Actions.A5.FunctionLine=" +
                                                 options.InputPTZLine.ToString() + "&Event.E0.Actions.A5.DwellTime=" +
                                                 options.InputPTZTime.ToString() + "&Event.E3.Actions.A5.Enabled=" +
                                                 (options.InputPTZEnabled2 ? cYes : cNo) + "&Event.E3.Actions.A5.Function=" +
                                                 options.InputPTZFunction2.ToString() + "&Event.E3.Actions.A5.FunctionLine=" +
                                                 options.InputPTZLine2.ToString() + "&Event.E3.Actions.A5.DwellTime=" +
                                                 options.InputPTZTime2.ToString() + "&Event.E4.Actions.A5.Enabled=" +
                                                 (options.InputPTZEnabled3 ? cYes : cNo) + "&Event.E4.Actions.A5.Function=" +
                                                 options.InputPTZFunction3.ToString() + "&Event.E4.Actions.A5.FunctionLine=" +
                                                 options.InputPTZLine3.ToString() + "&Event.E4.Actions.A5.DwellTime=" +
                                                 options.InputPTZTime3.ToString() + "&Event.E5.Actions.A5.Enabled=" +
                                                 (options.InputPTZEnabled4 ? cYes : cNo) + "&Event.E5.Actions.A5.Function=" +
                                                 options.InputPTZFunction4.ToString() + "&Event.E5.Actions.A5.FunctionLine=" +
                                                 options.InputPTZLine4.ToString() + "&Event.E5.Actions.A5.DwellTime=" +
                                                 options.InputPTZTime4.ToString(), _conString, NetworkTimeouts);
                }
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception tEx)
            {
                // Any failure in building or sending the requests is wrapped with conString and
                // the method name. That includes a null options argument being dereferenced while
                // the query is built.
                throw new CameraParamsSetException(conString, "SetEventConfig", tEx);
            }

            // Success is the only code returned; every failure is reported by exception instead.
            return HHERR_CODE.HHERR_NOERROR;
        }

        /// <summary>
        /// Clears the cached sysOptions so the parameterless overload fetches from the camera
        /// again. The flag is never read, so true and false behave the same.
        /// </summary>
        public IAMSysOptions GetSysConfig(bool flag)
        {
            sysOptions = null;
            return this.GetSysConfig();
        }

        /// <summary>
        /// Получение системой информации с камеры
        /// </summary>
        /// <returns>Информация с камеры</returns>
        public override IAMSysOptions GetSysConfig()
        {
            try
            {
                // A cached result is reused only when its version is not empty. If an earlier
                // fetch found no firmware version, SysVer was left empty, so each later call asks
                // the camera again.
                if (sysOptions != null && sysOptions.SysVer != "")
                {
                    return sysOptions;
                }

                // One request fetches both the host name and the firmware properties.
                CameraResponse vResponse = HttpSource.GetCameraResponse("/cgi-bin/admin/param.cgi?action=list&group=Network.HostName&group=Properties.Firmware",
                                    _conString, NetworkTimeouts);

                string vParamName = "root.properties.firmware.version";
                if (vResponse.BodyLines.ContainsKey(vParamName))
                {
                    // A new object is created only when the version key is present, and it
                    // replaces any earlier cached one.
                    sysOptions = new SysOptions();
                    sysOptions.SysVer = (string)vResponse.BodyLines[vParamName];
                    vParamName = "root.properties.firmware.buildnumber";
                    if (vResponse.BodyLines.ContainsKey(vParamName))
                    {
                        // The build number is appended after the version. For example, version
                        // 5.40 with build number 3 gives "5.40 build 3".
                        sysOptions.SysVer += String.Format(" build {0}", vResponse.BodyLines[vParamName]);
                    }
                }

                // If no version key was found, an existing sysOptions object is kept; otherwise a
                // new one is made with an empty SysVer. Either way the host name can still be
                // stored, and the empty version keeps this result from counting as cached.
                sysOptions = sysOptions ?? new SysOptions { SysVer = "" };
                vParamName = "root.network.hostname";
                if (vResponse.BodyLines.ContainsKey(vParamName))
                {
                    // If the hostname key is missing, SysName keeps whatever value the object
                    // already held.
                    sysOptions.SysName = (string)vResponse.BodyLines[vParamName];
                }

                // Each fetch from the camera copies the host name into NetworkSettings.CameraName.
                // A cache hit returns earlier and skips this step.
                NetworkSettings.CameraName = sysOptions.SysName;
                return sysOptions;
            }
            catch (ThreadAbortException)
            {
                // A thread abort makes this method return null instead of throwing an exception of
                // its own.
                return null;
            }
            catch (Exception tEx)
            {
                // Any other failure, including a response without some expected key, is reported
                // with the tag "SysConfig" and the connection string.
                throw new CameraParamsReceptionException(_conString, "SysConfig", tEx);
            }
        }

        /// <summary>
        /// Устанавливает новую конфигурацию системы
        /// </summary>
        /// <param name="options">Устанавливаемая конфигурация системы</param>
        public override void SetSysConfig(IAMSysOptions options)
        {
            // Only the host name is written, through date.cgi rather than param.cgi. The cached
            // sysOptions is not updated, so GetSysConfig() can keep returning the earlier name
            // until GetSysConfig(bool) clears the cache.
            try
            {
                // A null SysName is sent as an empty value. The name is escaped so that spaces or
                // an & stay inside the one parameter.
                CameraResponse vResponse = HttpSource.GetCameraResponse("/cgi-bin/date.cgi?system_hostname=" + Uri.EscapeDataString(options.SysName ?? string.Empty), _conString, NetworkTimeouts);
                // Any status other than 200 OK counts as a failure, and in that case none of the
                // local names below is changed.
                if (vResponse.ResponseCode != HttpStatusCode.OK)
                {
                    throw new CameraParamsSetException(conString, "Network.HostName");
                }
                // Local state is updated only after the camera accepted the name.
                // NetworkSettings.CameraName is set first, then DeviceName, and the change
                // notification is sent after both.
                NetworkSettings.CameraName = options.SysName;

                DeviceName = options.SysName;

                SendCameraSettingsChanged(options);
            }
            catch (ThreadAbortException)
            {
            }
            catch (CameraParamsSetException)
            {
                // Exceptions that are already CameraParamsSetException, such as the status failure
                // above, are rethrown unchanged so they are not wrapped twice.
                throw;
            }
            catch (Exception tEx)
            {
                // Any other failure is wrapped under the parameter name "Network.HostName". This
                // includes a null options argument, which throws when SysName is read.
                throw new CameraParamsSetException(conString, "Network.HostName", tEx);
            }
        }
    }
}
