/*
 * Holds event settings for four inputs, a motion source and a tamper source, plus five bool flags
 * named High, all as private fields behind properties that pass values through unchanged. Each
 * input and the motion source carry the same twelve settings: on flag, file name, suffix, max
 * number, output trigger, recording, record pre-time, frame interval and four PTZ values. Tamper
 * carries only the first six of these. No method here reads, checks or combines the values. Clone
 * builds a separate instance holding a copy of every field.
 */
namespace Peldatro.BDSeries
{
	using System;

	/// <summary>
	/// A new instance starts with every bool false, every number 0 and every string null, because
	/// no constructor or field initializer sets anything. The setters do not validate, so any value
	/// in the field's type range is stored as given. Clone is public, so callers can reach it
	/// without casting to ICloneable first, but its result is typed object.
	/// </summary>
	public class EventIOptions : ICloneable
	{
		/// <summary>
		/// Four per-input flags plus one output flag, exposed one-to-one as HighInput through
		/// HighInput4 and HighOutput. Nothing in this class links them to the input groups below.
		/// </summary>
		private bool highInput;
		private bool highInput2;
		private bool highInput3;
		private bool highInput4;
		/// <summary>
		/// Backs the property HighOutput, not a property named after the field, so search for
		/// HighOutput when tracing its uses.
		/// </summary>
		private bool highOut;

		/// <summary>
		/// First input group. Inputs 2 to 4 repeat this layout with suffixes 2, 3 and 4, and motion
		/// repeats it under the motion prefix. A field added to one group has no counterpart in the
		/// others until it is added there, and it needs its own property and a Clone entry.
		/// </summary>
		private bool inputOn;
		/// <summary>
		/// Left null until a caller sets it. Nothing here checks for null or empty strings, so
		/// readers must handle a null file name.
		/// </summary>
		private string inputFile;
		/// <summary>
		/// The byte fields in each group hold 0 to 255. A caller converting from int must cast, and
		/// an unchecked cast wraps: (byte)300 stores 44.
		/// </summary>
		private byte inputSuffix;
		/// <summary>
		/// The uint fields hold 0 to 4294967295 and cannot be negative.
		/// </summary>
		private uint inputMaxNumber;
		private bool inputOutTrigger;
		private bool inputRecording;
		private byte inputRecordPreTime;
		/// <summary>
		/// Unlike its byte neighbours, this field is a signed int, so a negative value is stored as
		/// given.
		/// </summary>
		private int inputRecordFrameInterval;
		private bool inputPTZEnabled;
		private byte inputPTZFunction;
		private byte inputPTZTime;
		private uint inputPTZLine;

		/// <summary>
		/// Second input group. Its layout matches the first group field for field.
		/// </summary>
		private bool inputOn2;
		private string inputFile2;
		private byte inputSuffix2;
		private uint inputMaxNumber2;
		private bool inputOutTrigger2;
		private bool inputRecording2;
		private byte inputRecordPreTime2;
		private int inputRecordFrameInterval2;
		private bool inputPTZEnabled2;
		private byte inputPTZFunction2;
		private byte inputPTZTime2;
		private uint inputPTZLine2;

		/// <summary>
		/// Third input group, with the same layout as the first.
		/// </summary>
		private bool inputOn3;
		private string inputFile3;
		private byte inputSuffix3;
		private uint inputMaxNumber3;
		private bool inputOutTrigger3;
		private bool inputRecording3;
		private byte inputRecordPreTime3;
		private int inputRecordFrameInterval3;
		private bool inputPTZEnabled3;
		private byte inputPTZFunction3;
		private byte inputPTZTime3;
		private uint inputPTZLine3;

		/// <summary>
		/// Fourth input group, with the same layout as the first.
		/// </summary>
		private bool inputOn4;
		private string inputFile4;
		private byte inputSuffix4;
		private uint inputMaxNumber4;
		private bool inputOutTrigger4;
		private bool inputRecording4;
		private byte inputRecordPreTime4;
		private int inputRecordFrameInterval4;
		private bool inputPTZEnabled4;
		private byte inputPTZFunction4;
		private byte inputPTZTime4;
		private uint inputPTZLine4;

		/// <summary>
		/// Motion group. It has all twelve settings of an input group, including the PTZ values.
		/// </summary>
		private bool motionOn;
		private string motionFile;
		private byte motionSuffix;
		private uint motionMaxNumber;
		private bool motionOutTrigger;
		private bool motionRecording;
		private byte motionRecordPreTime;
		private int motionRecordFrameInterval;
		private bool motionPTZEnabled;
		private byte motionPTZFunction;
		private byte motionPTZTime;
		private uint motionPTZLine;

		/// <summary>
		/// Tamper group. It has only six settings: there is no record pre-time, frame interval or
		/// PTZ field, and so no matching property or Clone entry.
		/// </summary>
		private bool tamperOn;
		private string tamperFile;
		private byte tamperSuffix;
		private uint tamperMaxNumber;
		private bool tamperOutTrigger;
		private bool tamperRecording;

		/// <summary>
		/// Every property below is a plain get/set pair over the field of the same position. Reads
		/// return exactly what was last written, and writes raise no notification.
		/// </summary>
		public bool HighInput
		{
			get { return this.highInput; }
			set { this.highInput = value; }
		}

		public bool HighInput2
		{
			get { return this.highInput2; }
			set { this.highInput2 = value; }
		}

		public bool HighInput3
		{
			get { return this.highInput3; }
			set { this.highInput3 = value; }
		}

		public bool HighInput4
		{
			get { return this.highInput4; }
			set { this.highInput4 = value; }
		}

		/// <summary>
		/// Exposes highOut under a name that differs from the field.
		/// </summary>
		public bool HighOutput
		{
			get { return this.highOut; }
			set { this.highOut = value; }
		}

		public bool InputOn
		{
			get { return this.inputOn; }
			set { this.inputOn = value; }
		}

		public string InputFile
		{
			get { return this.inputFile; }
			set { this.inputFile = value; }
		}

		public byte InputSuffix
		{
			get { return this.inputSuffix; }
			set { this.inputSuffix = value; }
		}

		/// <summary>
		/// The property is spelled InputMaxNubmer while its field is inputMaxNumber. The same
		/// property spelling recurs in InputMaxNubmer2 to 4, MotionMaxNubmer and TamperMaxNubmer,
		/// so look for the property name, not the field name, when finding callers.
		/// </summary>
		public uint InputMaxNubmer
		{
			get { return this.inputMaxNumber; }
			set { this.inputMaxNumber = value; }
		}

		public bool InputOutTrigger
		{
			get { return this.inputOutTrigger; }
			set { this.inputOutTrigger = value; }
		}

		public bool InputRecording
		{
			get { return this.inputRecording; }
			set { this.inputRecording = value; }
		}

		public byte InputRecordPreTime
		{
			get { return this.inputRecordPreTime; }
			set { this.inputRecordPreTime = value; }
		}

		/// <summary>
		/// Signed int, so a negative interval set here comes back unchanged.
		/// </summary>
		public int InputRecordFrameInterval
		{
			get { return this.inputRecordFrameInterval; }
			set { this.inputRecordFrameInterval = value; }
		}

		public bool InputPTZEnabled
		{
			get { return this.inputPTZEnabled; }
			set { this.inputPTZEnabled = value; }
		}

		public byte InputPTZFunction
		{
			get { return this.inputPTZFunction; }
			set { this.inputPTZFunction = value; }
		}

		public byte InputPTZTime
		{
			get { return this.inputPTZTime; }
			set { this.inputPTZTime = value; }
		}

		public uint InputPTZLine
		{
			get { return this.inputPTZLine; }
			set { this.inputPTZLine = value; }
		}

		/// <summary>
		/// Properties for input 2. They mirror the input 1 properties one for one.
		/// </summary>
		public bool InputOn2
		{
			get { return this.inputOn2; }
			set { this.inputOn2 = value; }
		}

		public string InputFile2
		{
			get { return this.inputFile2; }
			set { this.inputFile2 = value; }
		}

		public byte InputSuffix2
		{
			get { return this.inputSuffix2; }
			set { this.inputSuffix2 = value; }
		}

		public uint InputMaxNubmer2
		{
			get { return this.inputMaxNumber2; }
			set { this.inputMaxNumber2 = value; }
		}

		public bool InputOutTrigger2
		{
			get { return this.inputOutTrigger2; }
			set { this.inputOutTrigger2 = value; }
		}

		public bool InputRecording2
		{
			get { return this.inputRecording2; }
			set { this.inputRecording2 = value; }
		}

		public byte InputRecordPreTime2
		{
			get { return this.inputRecordPreTime2; }
			set { this.inputRecordPreTime2 = value; }
		}

		public int InputRecordFrameInterval2
		{
			get { return this.inputRecordFrameInterval2; }
			set { this.inputRecordFrameInterval2 = value; }
		}

		public bool InputPTZEnabled2
		{
			get { return this.inputPTZEnabled2; }
			set { this.inputPTZEnabled2 = value; }
		}

		public byte InputPTZFunction2
		{
			get { return this.inputPTZFunction2; }
			set { this.inputPTZFunction2 = value; }
		}

		public byte InputPTZTime2
		{
			get { return this.inputPTZTime2; }
			set { this.inputPTZTime2 = value; }
		}

		public uint InputPTZLine2
		{
			get { return this.inputPTZLine2; }
			set { this.inputPTZLine2 = value; }
		}

		public bool InputOn3
		{
			get { return this.inputOn3; }
			set { this.inputOn3 = value; }
		}

		public string InputFile3
		{
			get { return this.inputFile3; }
			set { this.inputFile3 = value; }
		}

		public byte InputSuffix3
		{
			get { return this.inputSuffix3; }
			set { this.inputSuffix3 = value; }
		}

		public uint InputMaxNubmer3
		{
			get { return this.inputMaxNumber3; }
			set { this.inputMaxNumber3 = value; }
		}

		public bool InputOutTrigger3
		{
			get { return this.inputOutTrigger3; }
			set { this.inputOutTrigger3 = value; }
		}

		public bool InputRecording3
		{
			get { return this.inputRecording3; }
			set { this.inputRecording3 = value; }
		}

		public byte InputRecordPreTime3
		{
			get { return this.inputRecordPreTime3; }
			set { this.inputRecordPreTime3 = value; }
		}

		public int InputRecordFrameInterval3
		{
			get { return this.inputRecordFrameInterval3; }
			set { this.inputRecordFrameInterval3 = value; }
		}

		public bool InputPTZEnabled3
		{
			get { return this.inputPTZEnabled3; }
			set { this.inputPTZEnabled3 = value; }
		}

		public byte InputPTZFunction3
		{
			get { return this.inputPTZFunction3; }
			set { this.inputPTZFunction3 = value; }
		}

		public byte InputPTZTime3
		{
			get { return this.inputPTZTime3; }
			set { this.inputPTZTime3 = value; }
		}

		public uint InputPTZLine3
		{
			get { return this.inputPTZLine3; }
			set { this.inputPTZLine3 = value; }
		}

		public bool InputOn4
		{
			get { return this.inputOn4; }
			set { this.inputOn4 = value; }
		}

		public string InputFile4
		{
			get { return this.inputFile4; }
			set { this.inputFile4 = value; }
		}

		public byte InputSuffix4
		{
			get { return this.inputSuffix4; }
			set { this.inputSuffix4 = value; }
		}

		public uint InputMaxNubmer4
		{
			get { return this.inputMaxNumber4; }
			set { this.inputMaxNumber4 = value; }
		}

		public bool InputOutTrigger4
		{
			get { return this.inputOutTrigger4; }
			set { this.inputOutTrigger4 = value; }
		}

		public bool InputRecording4
		{
			get { return this.inputRecording4; }
			set { this.inputRecording4 = value; }
		}

		public byte InputRecordPreTime4
		{
			get { return this.inputRecordPreTime4; }
			set { this.inputRecordPreTime4 = value; }
		}

		public int InputRecordFrameInterval4
		{
			get { return this.inputRecordFrameInterval4; }
			set { this.inputRecordFrameInterval4 = value; }
		}

		public bool InputPTZEnabled4
		{
			get { return this.inputPTZEnabled4; }
			set { this.inputPTZEnabled4 = value; }
		}

		public byte InputPTZFunction4
		{
			get { return this.inputPTZFunction4; }
			set { this.inputPTZFunction4 = value; }
		}

		public byte InputPTZTime4
		{
			get { return this.inputPTZTime4; }
			set { this.inputPTZTime4 = value; }
		}

		public uint InputPTZLine4
		{
			get { return this.inputPTZLine4; }
			set { this.inputPTZLine4 = value; }
		}

		/// <summary>
		/// Properties for the motion group. They mirror the input properties, including the Nubmer
		/// spelling.
		/// </summary>
		public bool MotionOn
		{
			get { return this.motionOn; }
			set { this.motionOn = value; }
		}

		public string MotionFile
		{
			get { return this.motionFile; }
			set { this.motionFile = value; }
		}

		public byte MotionSuffix
		{
			get { return this.motionSuffix; }
			set { this.motionSuffix = value; }
		}

		public uint MotionMaxNubmer
		{
			get { return this.motionMaxNumber; }
			set { this.motionMaxNumber = value; }
		}

		public bool MotionOutTrigger
		{
			get { return this.motionOutTrigger; }
			set { this.motionOutTrigger = value; }
		}

		public bool MotionRecording
		{
			get { return this.motionRecording; }
			set { this.motionRecording = value; }
		}

		public byte MotionRecordPreTime
		{
			get { return this.motionRecordPreTime; }
			set { this.motionRecordPreTime = value; }
		}

		public int MotionRecordFrameInterval
		{
			get { return this.motionRecordFrameInterval; }
			set { this.motionRecordFrameInterval = value; }
		}

		public bool MotionPTZEnabled
		{
			get { return this.motionPTZEnabled; }
			set { this.motionPTZEnabled = value; }
		}

		public byte MotionPTZFunction
		{
			get { return this.motionPTZFunction; }
			set { this.motionPTZFunction = value; }
		}

		public byte MotionPTZTime
		{
			get { return this.motionPTZTime; }
			set { this.motionPTZTime = value; }
		}

		public uint MotionPTZLine
		{
			get { return this.motionPTZLine; }
			set { this.motionPTZLine = value; }
		}

		/// <summary>
		/// Properties for tamper. There are six of them, matching its six fields.
		/// </summary>
		public bool TamperOn
		{
			get { return this.tamperOn; }
			set { this.tamperOn = value; }
		}

		public string TamperFile
		{
			get { return this.tamperFile; }
			set { this.tamperFile = value; }
		}

		public byte TamperSuffix
		{
			get { return this.tamperSuffix; }
			set { this.tamperSuffix = value; }
		}

		public uint TamperMaxNubmer
		{
			get { return this.tamperMaxNumber; }
			set { this.tamperMaxNumber = value; }
		}

		public bool TamperOutTrigger
		{
			get { return this.tamperOutTrigger; }
			set { this.tamperOutTrigger = value; }
		}

		public bool TamperRecording
		{
			get { return this.tamperRecording; }
			set { this.tamperRecording = value; }
		}


        #region ICloneable member

		/// <summary>
		/// Builds the copy with an object initializer that writes the private fields directly,
		/// which is allowed because the code runs inside the same class. All 71 fields (5 flags,
		/// 4×12 input, 12 motion, 6 tamper) are listed. Value fields are copied, and string fields
		/// share the same reference. Because .NET strings are immutable, a later setter call on
		/// either object replaces only that object's reference. A field left out of this list would
		/// come back as false, 0 or null in the copy. Callers must cast the returned object to
		/// EventIOptions.
		/// </summary>
		public object Clone()
			=> new EventIOptions()
			{
				highInput = this.highInput,
				highInput2 = this.highInput2,
				highInput3 = this.highInput3,
				highInput4 = this.highInput4,
				highOut = this.highOut,

				inputFile = this.inputFile,
				inputMaxNumber = this.inputMaxNumber,
				inputOn = this.inputOn,
				inputOutTrigger = this.inputOutTrigger,
				inputRecording = this.inputRecording,
				inputSuffix = this.inputSuffix,
				inputRecordPreTime = this.inputRecordPreTime,
				inputRecordFrameInterval = this.inputRecordFrameInterval,
				inputPTZEnabled = this.inputPTZEnabled,
				inputPTZFunction = this.inputPTZFunction,
				inputPTZTime = this.inputPTZTime,
				inputPTZLine = this.inputPTZLine,

				inputFile2 = this.inputFile2,
				inputMaxNumber2 = this.inputMaxNumber2,
				inputOn2 = this.inputOn2,
				inputOutTrigger2 = this.inputOutTrigger2,
				inputRecording2 = this.inputRecording2,
				inputSuffix2 = this.inputSuffix2,
				inputRecordPreTime2 = this.inputRecordPreTime2,
				inputRecordFrameInterval2 = this.inputRecordFrameInterval2,
				inputPTZEnabled2 = this.inputPTZEnabled2,
				inputPTZFunction2 = this.inputPTZFunction2,
				inputPTZTime2 = this.inputPTZTime2,
				inputPTZLine2 = this.inputPTZLine2,

				inputFile3 = this.inputFile3,
				inputMaxNumber3 = this.inputMaxNumber3,
				inputOn3 = this.inputOn3,
				inputOutTrigger3 = this.inputOutTrigger3,
				inputRecording3 = this.inputRecording3,
				inputSuffix3 = this.inputSuffix3,
				inputRecordPreTime3 = this.inputRecordPreTime3,
				inputRecordFrameInterval3 = this.inputRecordFrameInterval3,
				inputPTZEnabled3 = this.inputPTZEnabled3,
				inputPTZFunction3 = this.inputPTZFunction3,
				inputPTZTime3 = this.inputPTZTime3,
				inputPTZLine3 = this.inputPTZLine3,

				inputFile4 = this.inputFile4,
				inputMaxNumber4 = this.inputMaxNumber4,
				inputOn4 = this.inputOn4,
				inputOutTrigger4 = this.inputOutTrigger4,
				inputRecording4 = this.inputRecording4,
				inputSuffix4 = this.inputSuffix4,
				inputRecordPreTime4 = this.inputRecordPreTime4,
				inputRecordFrameInterval4 = this.inputRecordFrameInterval4,
				inputPTZEnabled4 = this.inputPTZEnabled4,
				inputPTZFunction4 = this.inputPTZFunction4,
				inputPTZTime4 = this.inputPTZTime4,
				inputPTZLine4 = this.inputPTZLine4,

				motionFile = this.motionFile,
				motionMaxNumber = this.motionMaxNumber,
				motionOn = this.motionOn,
				motionOutTrigger = this.motionOutTrigger,
				motionRecording = this.motionRecording,
				motionSuffix = this.motionSuffix,
				motionRecordPreTime = this.motionRecordPreTime,
				motionRecordFrameInterval = this.motionRecordFrameInterval,
				motionPTZEnabled = this.motionPTZEnabled,
				motionPTZFunction = this.motionPTZFunction,
				motionPTZTime = this.motionPTZTime,
				motionPTZLine = this.motionPTZLine,

				tamperFile = this.tamperFile,
				tamperMaxNumber = this.tamperMaxNumber,
				tamperOn = this.tamperOn,
				tamperOutTrigger = this.tamperOutTrigger,
				tamperRecording = this.tamperRecording,
				tamperSuffix = this.tamperSuffix
			};
		#endregion
	}
}
