/*
 * Builds, for one camera model and one stream, the table of video encoder settings a settings
 * screen can offer. It records which parameters can be changed, the allowed values for each and
 * the values to preselect. Distribute does all the work. It checks the TV system and stream index,
 * fills a new instance with common values, then overwrites them in one long model-by-model chain.
 * That chain also tests firmware version, TV system and, for the second stream, the main stream's
 * resolution. Allowed values are kept as semicolon-joined strings, limits as min/max pairs and
 * defaults as ints, all behind read-only properties. CreateVcsListForTVSystem calls Distribute
 * once for the main stream and then once for each main-stream resolution, and SetValue can later
 * replace only the resolution group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Peldatro.AudioVideoFormats;
using Peldatro.BSeries.TFR;
using VideoSource;

namespace Peldatro.BSeries.Support
{
	/// <summary>
	/// Класс с списком доступных для установки значений
	/// </summary>
	public sealed class VideoCodingStandart
	{
		#region Поля

		// Формат видео
		private int videoFormatDefault;

		// Разрешение потока
		private int resolutionDefault;

		// Алгоритм управления битрейтом
		private int rateControlDefault;

		// Качество видеопотока
		private int qualityDefault;

		// Битрейт потока
		private int bitrateDefault;

		// Число кадров в секунду
		private int framerateDefault;

		// Интервал ключевого кадра
		private int keyIntervalDefault;

		// Формат видео
		private string videoFormatAvailable;

		// Разрешение потока
		private string resolutionAvailable;

		// Алгоритм управления битрейтом
		private string rateControlAvailable;

		// Качество видеопотока
		private string qualityAvailable;

		// Отклонение битрейта
		private string deviationAvailable;

		// Минимальный битрейт
		private int bitrateMin;

		// Максимальный битрейт
		private int bitrateMax;

		// Минимальное значение кадров в секунду
		private int framerateMin;

		// Максимальное число кадров в секунду
		private int framerateMax;

		// Минимальное значение интервала I-кадров
		private int keyIntervalMin;

		// Максимальное значение интервала I-кадров
		private int keyIntervalMax;

		// Поддержка значения
		private bool videoFormatSupported;

		/// <summary>
		/// Written together with the other seven flags by SetSupportedValue, or set one by one
		/// inside Distribute. A new instance has it false, so resolution counts as not offered
		/// until a model branch turns it on.
		/// </summary>
		private bool resolutionSupported;

		/// <summary>
		/// Cleared directly only by the newest-firmware branches of DS03M(P), S03M and DS05M(P),
		/// and by the final catch-all. Those branches also narrow RateControlAvailable to CBR
		/// alone.
		/// </summary>
		private bool rateControlSupported;

		/// <summary>
		/// Several branches set this false without going through SetSupportedValue. In each case
		/// QualityAvailable is changed by its own separate assignment, so the flag and the list do
		/// not follow each other automatically.
		/// </summary>
		private bool qualitySupported;

		/// <summary>
		/// Stays true even in the final catch-all, which turns off every other flag. Only three
		/// model branches clear it, and each of them also empties DeviationAvailable.
		/// </summary>
		private bool deviationSupported;

		/// <summary>
		/// Turned off only by the catch-all branch. The bitrate limits themselves come from the
		/// common setup and no model branch changes them.
		/// </summary>
		private bool bitrateSupported;

		/// <summary>
		/// The matching limit FramerateMax is the value that branches change most often, to 20, 25
		/// or 30. This flag only changes in the catch-all branch.
		/// </summary>
		private bool framerateSupported;

		/// <summary>
		/// Like the bitrate flag, it is false only for models that reach the final catch-all
		/// branch. Key interval limits are 1..200 everywhere except B-9xx.
		/// </summary>
		private bool keyIntervalSupported;

		#endregion Поля

		#region Свойства

		/// <summary>
		/// Формат видео по умолчанию
		/// </summary>
		public int VideoFormatDefault
		{
			// Every SetDefaultValue call in Distribute passes 0 for the video format. Models that
			// never call it keep the field's zero, so after Distribute this always reads 0.
			get { return videoFormatDefault; }
		}

		/// <summary>
		/// Разрешение потока по умолчанию
		/// </summary>
		public int ResolutionDefault
		{
			// A plain number kept apart from the ResolutionAvailable string. SetDefaultValue and
			// SetValue write it, and nothing here checks it against the length of that list.
			get { return resolutionDefault; }
		}

		/// <summary>
		/// Алгоритм управления битрейтом по умолчанию
		/// </summary>
		public int RateControlDefault
		{
			// Most branches store (int)RateControl.CBR or (int)RateControl.VBR. The
			// B-1011/B-1012/B-1014 branch passes literal numbers instead of going through the
			// enum.
			get { return rateControlDefault; }
		}

		/// <summary>
		/// Качество видеопотока по умолчанию
		/// </summary>
		public int QualityDefault
		{
			// Stays a number even where QualityAvailable has been emptied. For example, the
			// newer-firmware path of the B236518RV group stores 0 while the list is string.Empty.
			get { return qualityDefault; }
		}

		/// <summary>
		/// Битрейт потока по умолчанию
		/// </summary>
		public int BitrateDefault
		{
			// No code ties this to BitrateMin/BitrateMax, but the defaults chosen in Distribute do
			// lie inside the limits set for the same model. For example, B-9xx defaults to 2048
			// under a 3744 ceiling.
			get { return bitrateDefault; }
		}

		/// <summary>
		/// Число кадров в секунду по умолчанию
		/// </summary>
		public int FramerateDefault
		{
			get { return framerateDefault; }
		}

		/// <summary>
		/// Интервал ключевого кадра по умолчанию
		/// </summary>
		public int KeyIntervalDefault
		{
			// Values passed range from 10 to 120. The common limit is 1..200, and 1..120 for
			// B-9xx.
			get { return keyIntervalDefault; }
		}

		/// <summary>
		/// Возвращает допустимые значения для формата видео
		/// </summary>
		public string VideoFormatAvailable
		{
			// Names are joined with ';', for example the H264 and MJPEG names, with the MPEG4 name
			// appended for some models. It stays empty for B-9xx, which returns before this list
			// is assigned.
			get { return videoFormatAvailable; }
		}

		/// <summary>
		/// Возвращает допустимые значения для параметра "Разрешение потока"
		/// </summary>
		public string ResolutionAvailable
		{
			// Each entry has the form widthxheight. CreateVcsListForTVSystem splits this string on
			// ';' to drive the second-stream calls. The TFR models list portrait sizes such as
			// 1080x1920.
			get { return resolutionAvailable; }
		}

		/// <summary>
		/// Возвращает допустимые значения для параметра "Алгоритм управления битрейтом"
		/// </summary>
		public string RateControlAvailable
		{
			// Either the CBR name alone or the CBR and VBR names joined by ';', built with the
			// RateControl GetName extension.
			get { return rateControlAvailable; }
		}

		/// <summary>
		/// Возвращает допустимые значения для параметра "Качество видеопотока"
		/// </summary>
		public string QualityAvailable
		{
			// One of three forms: the StreamQuality names joined by ';', the numbers 1 to 30 for
			// B-9xx, or string.Empty where a branch removes quality.
			get { return qualityAvailable; }
		}

		/// <summary>
		/// Возвращает допустимые значения для параметра "Отклонение битрейта"
		/// </summary>
		public string DeviationAvailable
		{
			// Built from the StreamDeviation names except for B-9xx, which copies its 1..30
			// quality list. Three firmware-specific branches empty it.
			get { return deviationAvailable; }
		}

		/// <summary>
		/// Возвращает минимальный битрейт
		/// </summary>
		public int BitrateMin
		{
			get { return bitrateMin; }
		}

		/// <summary>
		/// Возвращает максимальный битрейт
		/// </summary>
		public int BitrateMax
		{
			// Set to 3744 for B-9xx and 16384 for every other model. No model branch changes it
			// after the common setup.
			get { return bitrateMax; }
		}

		/// <summary>
		/// Возвращает минимальное число кадров в секунду
		/// </summary>
		public int FramerateMin
		{
			get { return framerateMin; }
		}

		/// <summary>
		/// Возвращает максимальное число кадров в секунду
		/// </summary>
		public int FramerateMax
		{
			// 30 appears only for NTSC in the older branches. 20 is used only for B5350RVZ(2) and
			// LTV-5CNB50-M2812-RU when their main stream is 2592x1944 or 2048x1536.
			get { return framerateMax; }
		}

		/// <summary>
		/// Возвращает минимальный интервал ключевого кадра в кадрах
		/// </summary>
		public int KeyIntervalMin
		{
			get { return keyIntervalMin; }
		}

		/// <summary>
		/// Возвращает максимальный интервал ключевого кадра в кадрах
		/// </summary>
		public int KeyIntervalMax
		{
			// 120 for B-9xx and 200 for every other model. This is the only key-interval limit
			// that differs between models.
			get { return keyIntervalMax; }
		}

		/// <summary>
		/// Параметр формат видео поддерживается
		/// </summary>
		public bool VideoFormatSupported
		{
			// False for B-9xx, BVA1306MPA, the final catch-all, and DS06A(P) on platform 0x19
			// below 3.1.0.0.1.25. The closing platform 17 rule can set it back to true for the
			// last three.
			get { return videoFormatSupported; }
		}

		/// <summary>
		/// Параметр разрешение потока поддерживается
		/// </summary>
		public bool ResolutionSupported
		{
			get { return resolutionSupported; }
		}

		/// <summary>
		/// Параметр алгоритм управления битрейтом поддерживается
		/// </summary>
		public bool RateControlSupported
		{
			get { return rateControlSupported; }
		}

		/// <summary>
		/// Параметр качество видеопотока поддерживается
		/// </summary>
		public bool QualitySupported
		{
			// Reads false for models matched by the h264Only/series test, unless a later
			// SetSupportedValue call in their branch or the closing rule says otherwise. It is
			// also false wherever a branch writes qualitySupported = false directly.
			get { return qualitySupported; }
		}

		/// <summary>
		/// Параметр отклонение битрейта поддерживается
		/// </summary>
		public bool DeviationSupported
		{
			// False only in the newest-firmware branches of DS03M(P), S03M and DS05M(P). Those
			// branches are the only places where DeviationAvailable is emptied.
			get { return deviationSupported; }
		}

		/// <summary>
		/// Параметр битрейт поддерживается
		/// </summary>
		public bool BitrateSupported
		{
			get { return bitrateSupported; }
		}

		/// <summary>
		/// Параметр число кадров в секунду поддерживается
		/// </summary>
		public bool FramerateSupported
		{
			get { return framerateSupported; }
		}

		/// <summary>
		/// Параметр интервал ключевого кадра поддерживается
		/// </summary>
		public bool KeyIntervalSupported
		{
			get { return keyIntervalSupported; }
		}

		#endregion Свойства

		#region Методы

		/// <summary>
		/// Argument order is videoFormat, resolution, rateControl, quality, bitrate, framerate,
		/// keyInterval. For example, (0, 1, CBR, 3, 512, 25, 50) gives bitrate 512, 25 fps and a
		/// key interval of 50. No defaults are set before the model chain, so a model that never
		/// calls this keeps all seven at 0.
		/// </summary>
		private void SetDefaultValue(int videoFormat, int resolution, int rateControl, int quality, int bitrate, int framerate, int keyInterval)
		{
			videoFormatDefault = videoFormat;
			resolutionDefault = resolution;
			rateControlDefault = rateControl;
			qualityDefault = quality;
			bitrateDefault = bitrate;
			framerateDefault = framerate;
			keyIntervalDefault = keyInterval;
		}

		/// <summary>
		/// Writes the five value strings and the three min/max pairs in one call. The last six
		/// parameters have the same names as the fields, which is why those assignments need the
		/// this. prefix.
		/// </summary>
		private void SetAvailableValue(string videoFormat, string resolution, string rateControl, string quality, string deviation, int bitrateMin, int bitrateMax, int framerateMin, int framerateMax, int keyIntervalMin, int keyIntervalMax)
		{
			videoFormatAvailable = videoFormat;
			resolutionAvailable = resolution;
			rateControlAvailable = rateControl;
			qualityAvailable = quality;
			deviationAvailable = deviation;
			this.bitrateMin = bitrateMin;
			this.bitrateMax = bitrateMax;
			this.framerateMin = framerateMin;
			this.framerateMax = framerateMax;
			this.keyIntervalMin = keyIntervalMin;
			this.keyIntervalMax = keyIntervalMax;
		}

		/// <summary>
		/// Argument order is videoFormat, resolution, rateControl, quality, deviation, bitrate,
		/// framerate, keyInterval. For example, (true, true, true, false, true, true, true, true)
		/// leaves only quality unsupported. Each call overwrites all eight flags, so a later call
		/// cancels any single-flag change made before it.
		/// </summary>
		private void SetSupportedValue(bool videoFormat, bool resolution, bool rateControl, bool quality, bool deviation, bool bitrate, bool framerate, bool keyInterval)
		{
			videoFormatSupported = videoFormat;
			resolutionSupported = resolution;
			rateControlSupported = rateControl;
			qualitySupported = quality;
			deviationSupported = deviation;
			bitrateSupported = bitrate;
			framerateSupported = framerate;
			keyIntervalSupported = keyInterval;
		}

		/// <summary>
		/// Replaces one parameter group on an existing instance and reports whether the name was
		/// recognized. Only "resolution" is handled, and its flag, list and default are written
		/// together. Any other name, including a different casing such as "Resolution", returns
		/// false and changes nothing.
		/// </summary>
		public bool SetValue(string parameter, bool support, string available, int @default)
		{
			// A null name is turned into "" so that it falls to the default case and returns
			// false. Without this, switching on null would still reach the default case, but the
			// coalescing keeps that path explicit.
			switch (parameter ?? "")
			{
				case "resolution":
					this.resolutionSupported = support;
					this.resolutionAvailable = available;
					this.resolutionDefault = @default;
					return true;
				default:
					return false;
			}
		}

		#endregion Методы

		#region Статические методы

		/// <summary>
		/// Регенерируем настройки для указанной модели камеры
		/// </summary>
		/// <param name="camModel">Модель камеры</param>
		/// <param name="tvSystem">Телевизионная система</param>
		/// <param name="profileIndex">Индекс профиля</param>
		/// <param name="mainStreamResolution">Разрешение основного потока</param>
		/// <param name="firmwareVersion">Версия прошивки камеры</param>
		/// <returns>Список значений для камеры</returns>
		public static VideoCodingStandart Distribute(string camModel, TVSystem tvSystem = TVSystem.PAL, uint profileIndex = 0, VideoResolution mainStreamResolution = null, BSeriesFirmwareVersion firmwareVersion = null)
		{
			// Only PAL, SECAM and NTSC are accepted because every tvSystem switch below has cases
			// for just these three. Any other value would match no case and leave frame-rate
			// ceilings and resolution lists unset.
			if (
				!(tvSystem == TVSystem.PAL || tvSystem == TVSystem.SECAM ||
				  tvSystem == TVSystem.NTSC))
				throw new NotSupportedException($"VideoCodingStandart.Distribute (tvSystem = {tvSystem}).");
			// Only two streams exist. Branches test profileIndex == 0 and send every other value
			// to second-stream settings, so without this check an index of 2 would silently
			// receive second-stream values.
			if (profileIndex > 1)
				throw new NotSupportedException(
					$"VideoCodingStandart.Distribute (profileIndex = {profileIndex}).");
			// Starts from the constructor's empty strings and zeroed numbers and flags. Any field
			// the chosen path does not touch keeps those values when the instance is returned.
			var videoCodingStandart = new VideoCodingStandart();

			// B-9xx takes a separate short path and returns early. It therefore skips the common
			// H264/MJPEG list, the enum-based quality and deviation lists, the common limits and
			// the closing platform 17 rule.
			if (camModel == "B-9xx")
			{
				// Turns off only the video format flag, which fits the fact that this path never
				// fills VideoFormatAvailable.
				videoCodingStandart.SetSupportedValue(false, true, true, true, true, true, true, true);
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName() + ";" +
				                                           VideoSource.RateControl.VBR.GetName();
				// Builds "1;2;...;30". For i from 1 to 29 the number is followed by ';', and 30 is
				// appended on its own, so the string has no trailing separator. += on the
				// constructor's empty string starts the text cleanly.
				var qualitySlotsCount = 30;
				for (var i = 1; i <= qualitySlotsCount; i++)
					if (i == qualitySlotsCount)
						videoCodingStandart.qualityAvailable += i;
					else
						videoCodingStandart.qualityAvailable += i + ";";
				// Deviation gets the same 1..30 string as quality, so on this model both
				// parameters share one set of values.
				videoCodingStandart.deviationAvailable = videoCodingStandart.qualityAvailable;
				// These limits differ from the common ones used for every other model: the bitrate
				// ceiling is 3744 instead of 16384 and the key-interval ceiling is 120 instead of
				// 200.
				videoCodingStandart.bitrateMin = 30;
				videoCodingStandart.bitrateMax = 3744;
				videoCodingStandart.framerateMin = 1;
				videoCodingStandart.keyIntervalMin = 1;
				videoCodingStandart.keyIntervalMax = 120;
				// Only the frame-rate ceiling and the resolution list depend on the TV system. The
				// NTSC case reuses the PAL defaults, including 25 fps under a 30 fps ceiling.
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						videoCodingStandart.resolutionAvailable = "704x576;704x288;352x288;176x144";
						// Defaults are quality 14 from the 1..30 list, bitrate 2048, 25 fps and a
						// key interval of 25, with rate control stored as (int)RateControl.CBR.
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 14, 2048, 25, 25);
						break;
					case TVSystem.NTSC:
						videoCodingStandart.framerateMax = 30;
						videoCodingStandart.resolutionAvailable = "704x480;704x240;352x240;176x120";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 14, 2048, 25, 25);
						break;
				}
				// Returning here means the closing platform 17 rule never applies to B-9xx,
				// whatever firmware is passed.
				return videoCodingStandart;
			}

			// A match against this list or the series tests below affects only the support flags.
			// It turns quality off and leaves every other flag on, and it does not itself limit
			// the format list.
			var h264Only = new[]
			{
				"DK103(P)",
				"AD103IPP", "AD209IP", "ADDI06P-3L", "B236518RVZ", "B2710RCVZ", "B2710RVZ", "B1114", "B-1018", "B2710",
				"B2710DMR",
				"B2710-4G",
				"B2710DV", "B2710DVZ", "B2250",
				"B5650",
				"B2710RZx", "B2710RZK", "B2710RZQ", "B28325DV",
				"B55-5H", "B57-30RW", "B4230", "B4230RVZ",
				"B4230RCVZ", "B4230RCVZ", "NK54140R2", "BV2720RZKE"
			};
			// && binds tighter than ||, so each firmware condition applies only to its own model
			// test. The intercom clause needs a non-null firmware at or above 3_1_0_0_3_18, and
			// the B85(54)-x-IP2 clause one at or above 3_1_0_1_4_18. A null firmware fails both
			// clauses instead of being treated as newest.
			if (h264Only.Contains(camModel) || camModel.IsB2720Series() || camModel.IsB1210Series() ||
			    camModel.IsB1510Series() || camModel.IsB2230Series() || camModel.IsB1710Series() ||
			    camModel.Is5350Series() || camModel.IsB553Series() || camModel.IsB9630Series() ||
			    camModel.IsTFRSeries() || camModel.IsB2520Series() || camModel.IsB2530Series() ||
			    camModel.IsB9630Series() || firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_18 && camModel.IsIntercom() ||
			    firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18 && camModel == "B85(54)-x-IP2")
			{
				// Every flag on except quality. Later branches can still turn more flags off, or
				// the closing rule can rewrite all eight.
				videoCodingStandart.SetSupportedValue(true, true, true, false, true, true, true, true);
			}
			else
			{
				// All eight flags on. Individual model branches below may later clear quality,
				// rate control or deviation.
				videoCodingStandart.SetSupportedValue(true, true, true, true, true, true, true, true);
			}
			// Every model that gets past the B-9xx exit starts with these two formats, and the
			// switch below may add a third.
			videoCodingStandart.videoFormatAvailable = Peldatro.AudioVideoFormats.StreamFormat.H264.GetName() + ";" +
			                                           Peldatro.AudioVideoFormats.StreamFormat.MJPEG.GetName();

			// Listed models get the MPEG4 name appended, so their list holds three names joined by
			// ';'. Models not listed keep two formats unless their own branch appends MPEG4. The
			// DKS..._rev5.3.1 branches do that, depending on firmware, and they are not in this
			// list, so the name is never added twice.
			switch (camModel)
			{
				case "B2230":
				case "B2230-LP":
				case "B2230RVZ":
				case "B2250":
				case "B2530B":
				case "B2530DMR":
				case "B2530DVZ":
				case "B2530RVZ":
				case "B2530RVZ(2)":
				case "B2530RZK":
				case "B2530RZQ":
				case "B2530RZQ-LP":
				case "B4230":
				case "B4230RVZ":
				case "B4230RCVZ":
				case "B55-3H":
				case "B55-5H":
				case "B5350RVZ(2)":
				case "B56-20R":
				case "B56-30R":
				case "B57-30RW":
				case "B5650":
				case "B85-20H":
				case "B85-20H2":
				case "B89L2-5230Z40":
				case "B96-30H":
				case "DKS15103E_rev5.3.3.0.1":
				case "DKS15123E_rev5.3.3.0.1":
				case "DKS15123E_rev5.3.3.0.2":
				case "DKS15133E_rev5.3.3.0.1":
				case "DKS15133E_rev5.3.3.0.2":
				case "DKS15103_rev5.3.7.0.1":
				case "DKS15123_rev5.3.7.0.1":
				case "DKS15123_rev5.3.7.0.2":
				case "DKS15133_rev5.3.7.0.1":
				case "DKS15133_rev5.3.7.0.2":
				case "DKS15103E_rev5.3.9.0.1":
				case "DKS15123E_rev5.3.9.0.1":
				case "DKS15123E_rev5.3.9.0.2":
				case "DKS15133E_rev5.3.9.0.1":
				case "DKS15133E_rev5.3.9.0.2":
				case "DKS15105_rev5.5.6.8.5":
				case "DKS15125_rev5.5.6.8.5":
				case "DKS15125_rev5.5.6.8.2":
				case "DKS15135_rev5.5.6.8.5":
				case "DKS15135_rev5.5.6.8.2":
				case "DKS20210_rev5.4.1.0.4":
				case "DKS20210E_rev5.4.3.0.4":
				case "DKS20210_rev5.4.7.0.4":
				case "DKS20210E_rev5.4.9.0.4":
				case "DKS20210-WIG_rev5.4.11.0.4":
				case "DKS20211_rev5.4.3.8.4":
				case "DKS20211_rev5.4.6.8.4":
				case "DKS20211_rev5.6.6.8.4":
				case "DKS977957_rev5.5.3.9.2":
				case "LTV-5CNB20-M2812-F-RU":
				case "LTV-5CNB50-M2812-RU":
				case "LTV-5CND20-M2812-RU":
				case "LTV-5CNM20-F28-RU":
				case "LTV-5CNS20-RU":
				case "LTV-5CNSD20-Z20-RU":
				case "LTV-5CNSD20-Z33-RU":
				case "TFR50-202":
				case "TFR50-202RB":
				case "TFR70-202":
				case "TFR70-202RB":
				case "TFR70-210":
				case "TFR70-210-W":
				case "TFR80-210T1":
				case "TFR80-210T1Q":
				case "TFR80-210":
				case "TFR80-210-W":
				case "B23510Z20":
				case "NK54140R2":
					videoCodingStandart.videoFormatAvailable +=
						";" + Peldatro.AudioVideoFormats.StreamFormat.MPEG4.GetName();
					break;
			}

			// The default is CBR plus VBR, except for DK103(P) and AD103IPP, which get CBR only.
			// Many branches below overwrite this string completely, and for those models the value
			// built here is discarded.
			videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
			if (!(camModel == "DK103(P)" || camModel == "AD103IPP"))
				videoCodingStandart.rateControlAvailable += ";" + VideoSource.RateControl.VBR.GetName();

			// The names come in the order Enum.GetValues returns the StreamQuality members. The
			// loop joins them with ';' and omits the separator after the last one, so three
			// members A, B and C would give "A;B;C".
			var arrayQuality = Enum.GetValues(typeof(StreamQuality));
			for (int i = 0, arrayQualityLength = arrayQuality.Length; i < arrayQualityLength; i++)
			{
				if (i == arrayQuality.Length - 1)
					videoCodingStandart.qualityAvailable += ((StreamQuality) arrayQuality.GetValue(i)).GetName();
				else
					videoCodingStandart.qualityAvailable +=
						((StreamQuality) arrayQuality.GetValue(i)).GetName() + ";";
			}
			// Clears the list but not the flag. Every model matched here is also in h264Only or
			// covered by the same B2720, intercom and B85 clauses above, so its quality flag has
			// already been set to false.
			var noQuality = new[] { "B-1018", "B1114", "B236518RVZ", "B2710", "B2710RCVZ", "B2710RVZ", "DK103(P)" };
			if (noQuality.Contains(camModel) || camModel.IsB2720Series() ||
			    firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_3_18 && camModel.IsIntercom() ||
			    firmwareVersion != null && firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18 && camModel == "B85(54)-x-IP2")
			{
				videoCodingStandart.qualityAvailable = string.Empty;
			}
			// Built the same way as the quality list from the StreamDeviation members. Unlike
			// quality, it is only emptied later by three firmware-specific branches.
			var arrayDeviation = Enum.GetValues(typeof(StreamDeviation));
			for (int i = 0, arrayDeviationLength = arrayDeviation.Length; i < arrayDeviationLength; i++)
			{
				if (i == arrayDeviation.Length - 1)
					videoCodingStandart.deviationAvailable +=
						((StreamDeviation) arrayDeviation.GetValue(i)).GetName();
				else
					videoCodingStandart.deviationAvailable +=
						((StreamDeviation)arrayDeviation.GetValue(i)).GetName() + ";";
			}
			// These are the limits for every model past B-9xx. Later branches change only
			// FramerateMax (to 20, 25 or 30) and never change the bitrate or key-interval limits.
			videoCodingStandart.bitrateMin = 30;
			videoCodingStandart.bitrateMax = 16384;
			videoCodingStandart.framerateMin = 1;
			videoCodingStandart.framerateMax = 25;
			videoCodingStandart.keyIntervalMin = 1;
			videoCodingStandart.keyIntervalMax = 200;

			// From here a single if/else-if chain picks the model, and the first matching test
			// wins. Each branch sets the resolution list and the defaults for the requested
			// stream; a model matching none of them falls to the catch-all at the end.
			if (camModel == "B130")
			{
				if (profileIndex == 0)
				{
					// The main stream offers only 1280x720. Its defaults are quality 1, bitrate
					// 4096, 25 fps and key interval 75, compared with 3, 512, 25 and 50 for the
					// second stream.
					videoCodingStandart.resolutionAvailable = "1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 4096, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "640x352";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B1210R" || camModel == "B1210DM" || camModel == "B1731DM")
			{
				// A null firmware counts as newest here. Unknown firmware therefore gets the
				// 1280x720-only main stream and the 960x576;640x360;320x184 second stream, with
				// bitrates 2100 and 512.
				if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18)
				{
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 2100, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "960x576;640x360;320x184";
						// On newer firmware the second stream's default resolution is 1 while the
						// main stream's is 0, and quality defaults to 0 on both streams.
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
					}
				}
				else
				{
					if (profileIndex == 0)
					{
						// Older firmware offers four main-stream sizes and, for the second stream,
						// sizes down to 160x92, with quality defaults 1 and 3.
						videoCodingStandart.resolutionAvailable = "1280x720;960x480;640x360;320x184";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 4096, 25, 75);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "640x360;320x184;160x92";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
					}
				}
			}
			else if (camModel == "B12C" || camModel == "B1731C")
			{
				// Same firmware split and newer-firmware values as the B1210R group. The older
				// firmware differs, with a 1280x720-only main stream at 1600 and a four-size
				// second stream at 384.
				if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18)
				{
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 2100, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "960x576;640x360;320x184";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
					}
				}
				else
				{
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "960x576;960x480;640x360;320x184";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 384, 25, 50);
					}
				}
			}
			else if (camModel == "B12CW" || camModel == "B1731CW")
			{
				// These variants have no firmware test, so every firmware gets the same values.
				// The main stream bitrate of 1536 is lower than the 2100 of the B12C
				// newer-firmware path.
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1536, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x576;640x360;320x184";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B12CR" || camModel == "B12CRW" || camModel == "B1731CR" || camModel == "B1731CRW")
			{
				// The second stream lists four sizes from 960x540 down to 320x176, with a default
				// resolution of 1 and bitrate 512.
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1536, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;640x360;480x268;320x176";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if ((camModel == "CD300") || (camModel == "CD310") || (camModel == "CD320") || (camModel == "CD330") ||
			         (camModel == "CD400") || (camModel == "CD630") || (camModel == "CD630-4G"))
			{
				// The seven CD models share one table. The main stream already offers sizes down
				// to 320x184, and the second stream goes down to 160x92.
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x720;960x480;640x360;320x184";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 1024, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "640x360;320x184;160x92";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B1720")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 4096, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B1510" || camModel == "B1510-4G" || camModel == "B1510DMR" || camModel == "B1510DR" ||
			         camModel == "B1510RV" || camModel == "B1510RCVZ")
			{
				// R2 is true for a null firmware or one at or above 3.1.0.1.5.18.75. For example,
				// with an older firmware R2 is false: the main default resolution becomes 1, and
				// the second stream gets 720x576;640x480;320x240 whatever the main resolution.
				var R2 = firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.1.5.18.75");
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0,
						R2 ? 0 : 1, (int) VideoSource.RateControl.CBR,
						1, 4096, 25,
						75);
				}
				else
				{
					if (R2)
					{
						// Only the second stream looks at the main stream here. A 1280x960 main
						// stream gets 4:3 sizes from 960x720 down to 320x240, while any other
						// value, including null, gets 16:9-style sizes from 960x540 down.
						if (mainStreamResolution != null && mainStreamResolution.Representation == @"1280x960")
						{
							videoCodingStandart.resolutionAvailable =
								"960x720;640x480;480x360;320x240";
						}
						else
						{
							videoCodingStandart.resolutionAvailable =
								"960x540;640x360;480x268;320x176";
						}
					}
					else
						videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					// Both R2 outcomes share these second-stream defaults; only the resolution
					// list depends on R2 and on the main stream.
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B1510DV")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					// Same main-stream list as the B1510 group, but the default resolution is
					// fixed at 1 and there is no firmware test.
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 1, 4096, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable =	"960x540;640x360;480x270;320x180";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B1710" || camModel == "B1710DR" || camModel == "B1710DV" || camModel == "B1710DM" ||
			         camModel == "B1710DMR" || camModel == "B1710RV")
			{
				if (profileIndex == 0)
				{
					// The main stream offers 1280x1024 or 1280x720 with default resolution 1, and
					// there is no firmware or TV-system test.
					videoCodingStandart.resolutionAvailable = "1280x1024;1280x720";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 1, 4096, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x360;320x184";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B2.920")
			{
				if (profileIndex == 0)
				{
					// Three main-stream sizes, with the default resolution set to 2.
					videoCodingStandart.resolutionAvailable = "1600x1200;1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.CBR, 1, 4096, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B2.970" || camModel == "B2.970F")
			{
				if (profileIndex == 0)
				{
					// Same defaults as B2.920 apart from a two-size main-stream list and a default
					// resolution of 1.
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 1, 4096, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B2.980F")
			{
				if (profileIndex == 0)
				{
					// The only model whose main-stream default bitrate is 8192, the highest
					// default in Distribute.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 8192, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B2230" || camModel == "B2230-LP" || camModel == "B2230RVZ" || camModel == "B2250")
			{
				if (profileIndex == 0)
				{
					// Full HD main stream at 6144. The second stream uses 960x528, 640x352 and
					// 480x256.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "NK54140R2")
			{
				if (profileIndex == 0)
				{
					// Like the B2230 group, but the second stream adds 704x576 and has a default
					// resolution of 1.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;704x576;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B236518RV" || camModel == "B2710DR" || camModel == "B2710DM" || camModel == "B2710R" ||
			         camModel == "B2710RV" || camModel == "B28325R2" || camModel == "BV2204DR")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					// A null firmware or one at or above 3.1.0.0.3.17 removes quality here and
					// uses bitrate 6144 with key interval 75. Older firmware keeps quality at
					// default 1 with bitrate 4608 and key interval 25. The resolution list set
					// just above is shared by both paths.
					if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.3.17"))
					{
						// В 17-й версии вырезали NTSC, добавили параметр поэтому задаем отдельно
						videoCodingStandart.qualitySupported = false;
						videoCodingStandart.qualityAvailable = string.Empty;
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 6144, 25, 75);
					}
					else
					{
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 4608, 25, 25);
					}
				}
				else
				{
					// The same firmware threshold as the main stream also decides the second
					// stream's size list: 16:9-style sizes on newer firmware, 960x528-style sizes
					// on older.
					if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.3.17"))
					{
						// В 17-й версии вырезали NTSC, добавили параметр поэтому задаем отдельно
						videoCodingStandart.qualitySupported = false;
						videoCodingStandart.qualityAvailable = string.Empty;
						videoCodingStandart.resolutionAvailable =
							"960x540;640x360;480x268;320x176";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable =
							"960x528;640x352;480x256";	//960×528,  640×352,  480×256,
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
					}
				}
			}
			else if (camModel == "B2710DMR")
			{
				if (profileIndex == 0)
				{
					// B2710DMR has no firmware split and always uses the older-style second-stream
					// list with quality default 3.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B2710" || camModel == "B2710-4G" || camModel == "B2710RCVZ")
			{
				if (profileIndex == 0)
				{
					// These three models add 320x184 to the second-stream list.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable =
						"960x528;640x352;480x256;320x184";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B236518RVZ" || camModel == "B2710RVZ")
			{
				if (profileIndex == 0)
				{
					// Quality defaults to 0 on both streams. These models are also in noQuality,
					// so their quality list has already been emptied.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B2710DV" || camModel == "B2710DVZ" || camModel == "B28325DV")
			{
				if (profileIndex == 0)
				{
					// The second stream uses 960x540-style sizes with 480x270 and 320x180, which
					// differ slightly from the 480x268/320x176 used by other models.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;640x360;480x270;320x180";	//960×540,  640×360,  480×270,  320×180
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B2720" || camModel == "B2720DV" || camModel == "B2720DVZ" || camModel == "B2720RV" ||
			         camModel == "B2720RVZ" || camModel == "B2710RZx" || camModel == "B2710RZK" || camModel == "B2720RZx")
			{
				if (profileIndex == 0)
				{
					// Key interval 50 on the main stream, where most Full HD models use 75.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 6144, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B4230")
			{
				if (profileIndex == 0)
				{
					// Four main-stream sizes from 2590x1520 down to 1920x1080, at bitrate 6144.
					videoCodingStandart.resolutionAvailable = "2590x1520;2560x1440;2240x1260;1920x1080";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					// Example: called with a 2590x1520 main stream, the second stream gets
					// 1280x750;960x560;640x376;480x280 with default resolution 2. Any other main
					// stream, or null, gets 1280x720-style sizes with default resolution 0.
					if (mainStreamResolution != null && mainStreamResolution.Representation == @"2590x1520")
					{
						videoCodingStandart.resolutionAvailable = "1280x750;960x560;640x376;480x280";
						videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "1280x720;960x540;640x360;480x268"; //1280x720,  960x540, 640x360,  480x268
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
					}
				}
			}
			else if (camModel == "B4230RVZ" || camModel == "B4230RCVZ")
			{
				if (profileIndex == 0)
				{
					// Same sizes as B4230 but a lower main bitrate of 4500 and key interval 50.
					// The second stream list does not depend on the main stream.
					videoCodingStandart.resolutionAvailable = "2590x1520;2560x1440;2240x1260;1920x1080";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 4500, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "1280x750;960x560;640x376;480x280";
					videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B55-3")
			{
				if (profileIndex == 0)
				{
					// The second stream goes down to 200x112, a size used elsewhere only by
					// B85-20.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "640x360;320x184;200x112";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B55-3H")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable ="960x540;640x360;320x184"; //960x540;640x360;320x184
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B55-5H")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B56-20R" || camModel == "B56-30R" || camModel == "B57-30RW" ||
			         camModel == "LTV-5CNSD20-Z20-RU" || camModel == "LTV-5CNSD20-Z33-RU")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable =
						"960x540;704x576;640x360;480x268"; //960x540, 704x576, 640x360,  480x268
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B5350RVZ(2)" || camModel == "LTV-5CNB50-M2812-RU")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable =
						"2592x1944;2592x1520;2048x1536;1920x1080";
					// The frame-rate ceiling drops to 20 only when a 2592x1944 or 2048x1536 main
					// stream is passed. CreateVcsListForTVSystem passes null for the main stream,
					// so its main-stream entry always gets 25.
					if (mainStreamResolution != null &&
					    (mainStreamResolution.Representation == "2592x1944" ||
					     mainStreamResolution.Representation == "2048x1536"))
					{
						videoCodingStandart.framerateMax = 20;
					}
					else
					{
						videoCodingStandart.framerateMax = 25;
					}
					// These models default to VBR on both streams, where most models use CBR.
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.VBR, 0, 6144, 25, 50);
				}
				else
				{
					// && binds tighter than ||, so each comparison is guarded by its own null
					// check. A null main stream falls to the 1280x720 list.
					if (mainStreamResolution != null && mainStreamResolution.Representation == "2592x1944" ||
					    mainStreamResolution != null && mainStreamResolution.Representation == "2048x1536")
					{
						videoCodingStandart.resolutionAvailable =
							"1280x960;720x576;640x480;480x360";
					}
					else
					{
						videoCodingStandart.resolutionAvailable =
							"1280x720;704x576;640x360;426x240"; //1280x720, 704x576, 640x360,  426x240
					}
					videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.VBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B5650")
			{
				if (profileIndex == 0)
				{
					// The main-stream key interval of 25 equals the 25 fps default.
					videoCodingStandart.resolutionAvailable = "2592x1920;2368x1776;2048x1536;1920x1080";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 4608, 25, 25);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "1280x720;960x720;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B96-30")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					// Main-stream key interval 60, a value used by no other branch.
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 60);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x416;640x368;320x192";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B96-30H")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;640x360;320x184";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B85-20")
			{
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "640x360;320x184;200x112";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}
			else if (camModel == "B85-20H")
			{
				// Quality is removed before the stream test, so it is gone on both streams, and
				// the quality defaults are 0.
				videoCodingStandart.qualitySupported = false;
				videoCodingStandart.qualityAvailable = string.Empty;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;640x360;320x184";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B23510Z20" || camModel == "B85-20H2" || camModel == "B89L2-5230Z40")
			{
				// Same treatment as B85-20H, with 480x268 and 320x176 added to the second stream.
				videoCodingStandart.qualitySupported = false;
				videoCodingStandart.qualityAvailable = string.Empty;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;640x360;480x268;320x176";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
				}
			}
			else if (camModel == "B2520DVZ" || camModel == "B2520RV" || camModel == "B2520RVZ"
			         || camModel == "B2520RZK" || camModel == "B2520RZQ" || camModel == "B2530B"
			         || camModel == "B2530DMR" || camModel == "B2530DVZ" || camModel == "B2530RVZ"
			         || camModel == "B2530RVZ(2)" || camModel == "B2530RZK" || camModel == "B2530RZQ"
			         || camModel == "B2530RZQ-LP" || camModel == "LTV-5CND20-M2812-RU" || camModel == "LTV-5CNM20-F28-RU"
			         || camModel == "LTV-5CNS20-RU")
			{
				// This large group removes quality and defaults to VBR: 4096 on the main stream
				// and 1024 on the second, both with key interval 50.
				videoCodingStandart.qualitySupported = false;
				videoCodingStandart.qualityAvailable = string.Empty;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.VBR, 0, 4096, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;640x360;480x268;320x176";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
				}
			}
			else if (camModel == "BV2720RZKE" )
			{
				videoCodingStandart.qualitySupported = false;
				videoCodingStandart.qualityAvailable = string.Empty;
				// Platform 0x19 firmware uses CBR with 6144/512. Any other platform, or a null
				// firmware, takes the VBR 4096/1024 path.
				if (firmwareVersion != null && firmwareVersion.Platform == 0x19)
				{
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 6144, 25, 75);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "960x540;640x360;480x268;320x176";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
					}
				}
				else
				{
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.VBR, 0, 4096, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "960x540;640x360;480x268;320x176";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
					}
				}
			}
			else if (camModel == "LTV-5CNB20-M2812-F-RU")
			{
				videoCodingStandart.qualitySupported = false;
				videoCodingStandart.qualityAvailable = string.Empty;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					// Key interval 120 on both streams, the highest default in Distribute.
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.VBR, 0, 6144, 25, 120);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.VBR, 0, 512, 25, 120);
				}
			}
			else if (camModel == "DS03M(P)")
			{
				// Three firmware tiers. A null firmware or one at or above 3_1_0_0_4_18 counts as
				// newest: only CBR, no quality, no deviation and a 25 fps ceiling even for NTSC.
				if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_4_18)
				{
					// В 18-й версии вырезали все возможные приколы, число кадров осталось
					// Начиная с DSN06PS настройки кодека вынесли из плеера, и указали не VBR
					videoCodingStandart.rateControlSupported = false;
					videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
					videoCodingStandart.qualitySupported = false;
					videoCodingStandart.qualityAvailable = string.Empty;
					videoCodingStandart.deviationSupported = false;
					videoCodingStandart.deviationAvailable = string.Empty;
					videoCodingStandart.framerateMax = 25;
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							{
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
								}
								break;
							}
						case TVSystem.NTSC:
							{
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
								}
								break;
							}
					}
				}
				else if (firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_1_18)
				{
					// В 18-й версии вырезали FPS, можно выбирать VBR т.к. блокируется числом кадров
					var sendingFrame = (firmwareVersion == BCamModels.FirmwareVersion3_1_0_0_1_18) ? 25 : 50;
					// sendingFrame becomes the key-interval default for both streams. It is 25
					// when the firmware equals 3_1_0_0_1_18 exactly, and 50 for any version above
					// that which is still below 3_1_0_0_4_18.
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							{
								videoCodingStandart.framerateMax = 25;
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, sendingFrame);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
									videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, sendingFrame);
								}
								break;
							}
						case TVSystem.NTSC:
							{
								videoCodingStandart.framerateMax = 30;
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, sendingFrame);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
									videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, sendingFrame);
								}
								break;
							}
					}
				}
				else
				{
					// The oldest tier gives the second stream four sizes, default resolution 2 and
					// key interval 10.
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							{
								videoCodingStandart.framerateMax = 25;
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 25);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "704x576;704x288;352x288;176x144";
									videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.CBR, 0, 348, 25, 10);
								}
								break;
							}
						case TVSystem.NTSC:
							{
								videoCodingStandart.framerateMax = 30;
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 25);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 10);
								}
								break;
							}
					}
				}
			}
			else if (camModel == "S03M")
			{
				// Four firmware tiers, with the newest tested first. A null firmware or one at or
				// above 3.1.5.0.7.18 restores CBR and VBR, removes quality, and gives the second
				// stream 12 fps with key interval 24.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.5.0.7.18"))
				{
					// - В 5.0.7.18 возможность выбора VBR сделали через флеш
					videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName() + ";" +
					                                           VideoSource.RateControl.VBR.GetName();
					videoCodingStandart.qualitySupported = false;
					videoCodingStandart.qualityAvailable = string.Empty;
					videoCodingStandart.framerateMax = 25;
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							{
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
								}
								break;
							}
						case TVSystem.NTSC:
							{
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
								}
								break;
							}
					}
				}
				else if (firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_4_18)
				{
					// - В 18-й версии вырезали все возможные приколы, число кадров осталось
					// - Начиная с DSN06PS настройки кодека вынесли из плеера, и указали не VBR
					videoCodingStandart.rateControlSupported = false;
					videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
					videoCodingStandart.qualitySupported = false;
					videoCodingStandart.qualityAvailable = string.Empty;
					videoCodingStandart.deviationSupported = false;
					videoCodingStandart.deviationAvailable = string.Empty;
					videoCodingStandart.framerateMax = 25;
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							{
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
								}
								break;
							}
						case TVSystem.NTSC:
							{
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
								}
								break;
							}
					}
				}
				else if (firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_1_18)
				{
					// - В 18-й версии вырезали FPS, можно выбирать VBR т.к. блокируется числом кадров
					var sendingFrame = (firmwareVersion == BCamModels.FirmwareVersion3_1_0_0_1_18) ? 25 : 50;
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							{
								videoCodingStandart.framerateMax = 25;
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, sendingFrame);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
									videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, sendingFrame);
								}
								break;
							}
						case TVSystem.NTSC:
							{
								videoCodingStandart.framerateMax = 30;
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, sendingFrame);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
									videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, sendingFrame);
								}
								break;
							}
					}
				}
				else
				{
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							{
								videoCodingStandart.framerateMax = 25;
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 25);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "704x576;704x288;352x288;176x144";
									videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.CBR, 0, 348, 25, 10);
								}
								break;
							}
						case TVSystem.NTSC:
							{
								videoCodingStandart.framerateMax = 30;
								if (profileIndex == 0)
								{
									videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 25);
								}
								else
								{
									videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
									videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 10);
								}
								break;
							}
					}
				}
			}
			else if (camModel == "DS05M(P)")
			{
				// В 18-й версии вырезали все возможные приколы, число кадров осталось
				// Начиная с DS06M настройки кодека вынесли из плеера, и указали не VBR
				if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_0_4_18)
				{

					// The newest tier keeps only the CBR name and the frame-rate ceiling of 25,
					// and removes quality and deviation.
					videoCodingStandart.rateControlSupported = false;
					videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
					videoCodingStandart.qualitySupported = false;
					videoCodingStandart.qualityAvailable = string.Empty;
					videoCodingStandart.deviationSupported = false;
					videoCodingStandart.deviationAvailable = string.Empty;
					videoCodingStandart.framerateMax = 25;
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x720";
						// 2100 only when the firmware equals 3_1_0_0_4_18 exactly. A null firmware
						// or any newer version gets 1600.
						var bitrate = (firmwareVersion == BCamModels.FirmwareVersion3_1_0_0_4_18) ? 2100 : 1600;
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, bitrate, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "640x360;320x184";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
					}
				}
				else
				{
					// Older firmware keeps every parameter. Only the frame-rate ceiling follows
					// the TV system, and both streams get key interval 25.
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							videoCodingStandart.framerateMax = 25;
							break;
						case TVSystem.NTSC:
							videoCodingStandart.framerateMax = 30;
							break;
					}
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 25);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "640x360;320x184";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 25);
					}
				}
			}
			else if (camModel == "DS06" || camModel == "AD103IPP")
			{
				// CBR only. For AD103IPP this repeats what the common rate-control step already
				// chose.
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						break;
					case TVSystem.NTSC:
						videoCodingStandart.framerateMax = 30;
						break;
				}
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x1024;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x360;320x184";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "S06P")
			{
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
				// The same 3.1.5.0.7.18 threshold adds VBR, caps NTSC at 25 fps and gives the
				// second stream 12 fps with key interval 24.
				if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.5.0.7.18"))
				{
					// - В 5.0.7.18 возможность выбора VBR сделали через флеш
					videoCodingStandart.rateControlAvailable += ";" + VideoSource.RateControl.VBR.GetName();
				}
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						break;
					case TVSystem.NTSC:
						if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.5.0.7.18"))
						{
							videoCodingStandart.framerateMax = 25;
						}
						else
						{
							videoCodingStandart.framerateMax = 30;
						}
						break;
				}
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x1024;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x360;320x184";
					if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.5.0.7.18"))
					{
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
					}
					else
					{
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
					}
				}
			}
			else if (camModel == "ADDI06P-3L" || camModel == "DSN23215P" || camModel == "DSN23215PS")
			{
				// Three models share a CBR-only table with a TV-system-dependent frame-rate
				// ceiling.
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						break;
					case TVSystem.NTSC:
						videoCodingStandart.framerateMax = 30;
						break;
				}
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "DS06M")
			{
				// A null firmware or one at or above 3.1.0.0.7.18 offers CBR and VBR and sets the
				// second stream to 12 fps with key interval 24. Older firmware is CBR only at 25
				// fps with key interval 50.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.7.18"))
				{
					// В 7.18 была возможность переключать FPS между 25 и 12
					videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName() + ";" +
					                                           VideoSource.RateControl.VBR.GetName();
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							videoCodingStandart.framerateMax = 25;
							break;
						case TVSystem.NTSC:
							videoCodingStandart.framerateMax = 30;
							break;
					}
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
					}
				}
				else
				{
					videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							videoCodingStandart.framerateMax = 25;
							break;
						case TVSystem.NTSC:
							videoCodingStandart.framerateMax = 30;
							break;
					}
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
					}
				}
			}
			else if (camModel == "DSN06PS")
			{
				// The second stream defaults to VBR here while the main stream stays on CBR.
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName() + ";" +
				                                           VideoSource.RateControl.VBR.GetName();
				videoCodingStandart.framerateMax = 25;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1024, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.VBR, 0, 348, 12, 24);
				}
			}
			else if (camModel == "DP303M")
			{
				// CBR only and a 25 fps ceiling for any TV system.
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
				videoCodingStandart.framerateMax = 25;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
				}
			}
			else if (camModel == "DS06A(P)")
			{
				// On platform 0x19 the video-format flag depends on firmware 3.1.0.0.1.25. Both
				// cases disable quality and fix the ceiling at 25 fps.
				if (firmwareVersion != null && firmwareVersion.Platform == 0x19)
				{
					// Платформа Plisetskaya 0x19 (c CBR без выключения работает)
					if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.1.25"))
					{
						videoCodingStandart.SetSupportedValue(true, true, true, false, true, true, true, true);
					}
					else
					{
						videoCodingStandart.SetSupportedValue(false, true, true, false, true, true, true, true);
					}
					videoCodingStandart.framerateMax = 25;
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
					}
				}
				else
				{
					// Off platform 0x19, a null firmware or one below 3.1.0.0.7.18 drops VBR.
					// Otherwise the common CBR and VBR list stays.
					if (firmwareVersion == null || firmwareVersion < new BSeriesFirmwareVersion("3.1.0.0.7.18"))
					{
						// - В 5.0.7.18 вырезали все возможные приколы (кроме I-кадров)
						videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
					}
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							videoCodingStandart.framerateMax = 25;
							break;
						case TVSystem.NTSC:
							videoCodingStandart.framerateMax = 30;
							break;
					}
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
						// This test treats a null firmware as old, so a null firmware gets 25 fps
						// with key interval 50, the same as firmware below 3.1.0.0.7.18.
						if (firmwareVersion != null &&
						    firmwareVersion >= new BSeriesFirmwareVersion("3.1.0.0.7.18"))
						{
							videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
						}
						else
						{
							videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
						}
					}
				}
			}
			else if (camModel == "DS07P-LP")
			{
				videoCodingStandart.framerateMax = 25;
				// Quality is removed through the flag only; the enum-based quality list built
				// earlier stays filled.
				videoCodingStandart.SetSupportedValue(true, true, true, false, true, true, true, true);
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName() + ";" + VideoSource.RateControl.VBR.GetName();
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.VBR, 0, 2048, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "704x576;640x360;480x268;320x176";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "DS85006MP")
			{
				// Same flag treatment as DS07P-LP. The second stream gets four sizes at bitrate
				// 1024.
				videoCodingStandart.SetSupportedValue(true, true, true, false, true, true, true, true);
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName() + ";" + VideoSource.RateControl.VBR.GetName();
				videoCodingStandart.framerateMax = 25;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 2048, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;720x576;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 1024, 25, 50);
				}
			}
			else if (camModel == "BVA1306MPA")
			{
				// Video format and quality are turned off, and the rest of the flags stay on.
				videoCodingStandart.SetSupportedValue(false, true, true, false, true, true, true, true);
				videoCodingStandart.framerateMax = 25;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
				}
			}
			else if (camModel == "S06M")
			{
				// Follows S06P's firmware rule for VBR, the NTSC ceiling and the second-stream
				// defaults, with the same threshold.
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();	// - Настройки кодека вынесли из плеера, и указали не VBR
				if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.5.0.7.18"))
				{
					// - В 5.0.7.18 возможность выбора VBR сделали через флеш
					videoCodingStandart.rateControlAvailable += ";" + VideoSource.RateControl.VBR.GetName();
				}
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						break;
					case TVSystem.NTSC:
						if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.5.0.7.18"))
						{
							videoCodingStandart.framerateMax = 25;
						}
						else
						{
							videoCodingStandart.framerateMax = 30;
						}
						break;
				}
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					if (firmwareVersion >= new BSeriesFirmwareVersion("3.1.5.0.7.18"))
					{
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 12, 24);
					}
					else
					{
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
					}
				}
			}
			else if (camModel == "S06A")
			{
				// Both TV system cases set 25, so NTSC gets no higher ceiling on this model.
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName();
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						break;
					case TVSystem.NTSC:
						videoCodingStandart.framerateMax = 25;
						break;
				}
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "S06N")
			{
				// The main stream defaults to 20 fps with key interval 40. The second stream uses
				// 12 fps with key interval 25.
				videoCodingStandart.rateControlAvailable = VideoSource.RateControl.CBR.GetName() + ";" +
				                                           VideoSource.RateControl.VBR.GetName();
				videoCodingStandart.framerateMax = 25;
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 1200, 20, 40);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 12, 25);
				}
			}
			else if (camModel == "DK103(P)" || camModel == "AD209IP")
			{
				// DK103(P) keeps the CBR-only list from the common step, while AD209IP keeps CBR
				// and VBR.
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						if (profileIndex == 0)
						{
							videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
						}
						else
						{
							videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
							videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
						}
						break;
					case TVSystem.NTSC:
						videoCodingStandart.framerateMax = 30;
						if (profileIndex == 0)
						{
							videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
						}
						else
						{
							videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
							videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
						}
						break;
				}
			}
			else if (camModel == "DK103M") // Типо DK103M1 только без радиомодуля (доп. лампочка)
			{
				// Есть 2 типа прошивок платформа 17 (Второй), платформа 13 (Berg)
				if (firmwareVersion != null && firmwareVersion.Platform == 17)
				{
					// Platform 17 firmware changes only the quality defaults, to 1 on the main
					// stream and 2 on the second. Every other value matches the other path.
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							videoCodingStandart.framerateMax = 25;
							if (profileIndex == 0)
							{
								videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
								videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 1600, 25, 50);
							}
							else
							{
								videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
								videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 2, 348, 25, 50);
							}
							break;
						case TVSystem.NTSC:
							videoCodingStandart.framerateMax = 30;
							if (profileIndex == 0)
							{
								videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
								videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 1600, 25, 50);
							}
							else
							{
								videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
								videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 2, 348, 25, 50);
							}
							break;
					}
				}
				else
				{
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							videoCodingStandart.framerateMax = 25;
							if (profileIndex == 0)
							{
								videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
								videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
							}
							else
							{
								videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
								videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
							}
							break;
						case TVSystem.NTSC:
							videoCodingStandart.framerateMax = 30;
							if (profileIndex == 0)
							{
								videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
								videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 50);
							}
							else
							{
								videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
								videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
							}
							break;
					}
				}
			}
			else if (camModel == "DKS15100" || camModel == "DKS15120" || camModel == "DKS15121" ||
			         camModel == "DKS15374" ||
			         camModel == "DKS1510x_rev2.2" || camModel == "DKS1512x_rev2.2" ||
			         camModel == "DKS1510x_rev2.2.1" ||
			         camModel == "DKS1512x_rev2.2.1" || camModel == "DKS1510x_rev3.2.1" ||
			         camModel == "DKS1512x_rev3.2.1" ||
			         camModel == "DKS15374_rev4.3.0" || camModel == "DKS85012x_rev1.1" ||
			         camModel == "DKS85010x_rev1.2" ||
			         camModel == "DKS85010x_rev2.2" || camModel == "DKS85012x_rev2.2" ||
			         camModel == "DKS85010x_rev2.2.1" ||
			         camModel == "DKS85012x_rev2.2.1" || camModel == "DKS850130_rev3.2.1" ||
			         camModel == "DKS850330_rev4.2.0" ||
			         camModel == "DKS850330_rev4.3.0" || camModel == "DKS910990_rev5.3.2" ||
			         camModel == "DKS978968_rev5.2.8.2.1") // - Недокументированные особенности
			{
				// В 18-й версии полностью вырезали VBR, выключили все кодеки кроме H264
				if (profileIndex == 0)
				{
					// Main stream VBR at 1024 with default resolution 1; second stream CBR at 348.
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "DKS15103_rev5.3.1.0.1" || camModel == "DKS15123_rev5.3.1.0.1" ||
			         camModel == "DKS15133_rev5.3.1.0.1")
			{
				// A null firmware or one at or above 3.5.0.0.2.25 appends MPEG4. The second stream
				// then adds 640x352 with default resolution 2.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.5.0.0.2.25"))
				{
					// В прошивке 25 актуализирован список того, что поддерживает каждый кодек
					videoCodingStandart.videoFormatAvailable  = videoCodingStandart.videoFormatAvailable + ";" + Peldatro.AudioVideoFormats.StreamFormat.MPEG4.GetName();
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "720x576;640x480;640x352;320x240";
						videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
					}
				}
				else
				{
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "720x576;640x480;320x240";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
					}
				}
			}
			else if (camModel == "DKS15104_rev5.2.6.8.1" || camModel == "DKS15124_rev5.2.6.8.1" ||
			         camModel == "DKS15134_rev5.2.6.8.1" ||
			         camModel == "DKS15103_rev5.2.7.0.1" || camModel == "DKS15123_rev5.2.7.0.1" ||
			         camModel == "DKS15133_rev5.2.7.0.1" ||
			         camModel == "DKS15103E_rev5.2.9.0.1" || camModel == "DKS15123E_rev5.2.9.0.1" ||
			         camModel == "DKS15133E_rev5.2.9.0.1" ||
			         camModel == "DKS15103E_rev5.3.3.0.1" || camModel == "DKS15123E_rev5.3.3.0.1" ||
			         camModel == "DKS15133E_rev5.3.3.0.1" ||
			         camModel == "DKS15103_rev5.3.7.0.1" || camModel == "DKS15123_rev5.3.7.0.1" ||
			         camModel == "DKS15133_rev5.3.7.0.1" ||
			         camModel == "DKS15103E_rev5.3.9.0.1" || camModel == "DKS15123E_rev5.3.9.0.1" ||
			         camModel == "DKS15133E_rev5.3.9.0.1" ||
			         camModel == "DKS15105_rev5.5.6.8.5" || camModel == "DKS15125_rev5.5.6.8.5" ||
			         camModel == "DKS15135_rev5.5.6.8.5")
			{
				// В 18-й версии полностью вырезали VBR, выключили все кодеки кроме H264
				if (profileIndex == 0)
				{
					// Several names here were also in the MPEG4 switch above, so they offer three
					// formats while the rest offer two.
					videoCodingStandart.resolutionAvailable = "1280x960;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "720x576;640x480;640x352;320x240";
					videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "DKS850230_rev3.2.1" || camModel == "DKS850430_rev4.2.0")
			{
				// В 18-й версии полностью вырезали VBR, выключили все кодеки кроме H264
				if (profileIndex == 0)
				{
					// Full HD main stream at VBR 1024, with 16:9-style sizes on the second stream.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;640x360;480x268;320x176";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "DKS15123_rev5.2.7.0.3" || camModel == "DKS15133_rev5.2.7.0.3" ||
			         camModel == "DKS15123E_rev5.2.9.0.3" || camModel == "DKS15133E_rev5.2.9.0.3" ||
			         camModel == "DKS15123E_rev5.3.3.0.2" || camModel == "DKS15133E_rev5.3.3.0.2" ||
			         camModel == "DKS15123_rev5.3.7.0.2" || camModel == "DKS15133_rev5.3.7.0.2" ||
			         camModel == "DKS15123E_rev5.3.9.0.2" || camModel == "DKS15133E_rev5.3.9.0.2" ||
			         camModel == "DKS850430_rev4.3.0" ||
			         camModel == "DKS15198_rev5.3.3.1.2" ||
			         camModel == "DKS961981_rev5.3.7.0.2" ||
			         camModel == "DKS15124_rev5.2.6.8.3" || camModel == "DKS15134_rev5.2.6.8.3" ||
			         camModel == "DKS15125_rev5.5.6.8.2" || camModel == "DKS15135_rev5.5.6.8.2" ||
			         camModel == "DKS977957_rev5.2.3.9.3" || camModel == "DKS977957_rev5.5.3.9.2")
			{
				// The largest DKS group shares one table: Full HD VBR main stream and
				// 960x528-style CBR second stream.
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "DKS15123_rev5.3.1.0.2" || camModel == "DKS15133_rev5.3.1.0.2")
			{
				// Only the format list depends on firmware. The resolution lists and defaults
				// match the group above for every firmware.
				if (firmwareVersion == null || firmwareVersion >= new BSeriesFirmwareVersion("3.5.0.0.2.25"))
				{
					// В прошивке 25 актуализирован список того, что поддерживает каждый кодек
					videoCodingStandart.videoFormatAvailable  = videoCodingStandart.videoFormatAvailable + ";" + Peldatro.AudioVideoFormats.StreamFormat.MPEG4.GetName();
				}
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.VBR, 0, 1024, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "DKS20210_rev5.4.1")
			{
				// This exact name does not match the longer rev5.4.1.0.4 names below, so it gets
				// its own table with a 960x528-style second stream.
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 4096, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x528;640x352;480x256";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "DKS20210_rev5.4.1.0.4" || camModel == "DKS20210E_rev5.4.3.0.4" ||
			         camModel == "DKS20210_rev5.4.7.0.4"
			         || camModel == "DKS20210E_rev5.4.9.0.4" || camModel == "DKS20210-WIG_rev5.4.11.0.4" ||
			         camModel == "DKS20211_rev5.4.3.8.4" ||
			         camModel == "DKS20211_rev5.4.6.8.4" || camModel == "DKS20211_rev5.6.6.8.4")
			{
				if (profileIndex == 0)
				{
					// The second stream uses sizes that are multiples of 16 tall, from 960x544 to
					// 480x272.
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 4096, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x544;720x400;640x360;480x272";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 50);
				}
			}
			else if (camModel == "B85(54)-x-IP2")
			{
				// Newer or null firmware ignores the TV system and keeps the common 25 fps
				// ceiling. Older firmware follows the oldest DS03M(P) table.
				if (firmwareVersion == null || firmwareVersion >= BCamModels.FirmwareVersion3_1_0_1_4_18)
				{
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "960x576;720x576";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 2048, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "704x576;352x288";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
					}
				}
				else
				{
					switch (tvSystem)
					{
						case TVSystem.PAL:
						case TVSystem.SECAM:
							videoCodingStandart.framerateMax = 25;
							if (profileIndex == 0)
							{
								videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
								videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 25);
							}
							else
							{
								videoCodingStandart.resolutionAvailable = "704x576;704x288;352x288;176x144";
								videoCodingStandart.SetDefaultValue(0, 2, (int) VideoSource.RateControl.CBR, 0, 348, 25, 10);
							}
							break;
						case TVSystem.NTSC:
							videoCodingStandart.framerateMax = 30;
							if (profileIndex == 0)
							{
								videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
								videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1600, 25, 25);
							}
							else
							{
								videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
								videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 348, 25, 10);
							}
							break;
					}
				}
			}
			else if (camModel == "B-10xx")
			{
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						if (profileIndex == 0)
						{
							// Both streams offer the same four sizes and differ only in quality
							// default (1 vs 3) and bitrate (2048 vs 512).
							videoCodingStandart.resolutionAvailable = "704x576;704x288;352x288;176x144";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 2048, 25, 50);
						}
						else
						{
							videoCodingStandart.resolutionAvailable = "704x576;704x288;352x288;176x144";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
						}
						break;
					case TVSystem.NTSC:
						videoCodingStandart.framerateMax = 30;
						if (profileIndex == 0)
						{
							videoCodingStandart.resolutionAvailable = "704x480;704x240;352x240;176x112";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 2048, 25, 50);
						}
						else
						{
							videoCodingStandart.resolutionAvailable = "704x480;704x240;352x240;176x112";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
						}
						break;
				}
			}
			else if (camModel == "B-1011" || camModel == "B-1012" || camModel == "B-1014")
			{
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						videoCodingStandart.framerateMax = 25;
						if (profileIndex == 0)
						{
							videoCodingStandart.resolutionAvailable = "704x576;704x288;352x288;176x144";
							// Rate control is passed as the literal numbers 1 and 3 rather than
							// through the RateControl enum. The second stream defaults to 1 fps
							// with bitrate 256.
							videoCodingStandart.SetDefaultValue(0,
								0,
								1, 1, 512, 15, 50);
						}
						else
						{
							videoCodingStandart.resolutionAvailable = "704x576;704x288;352x288;176x144";
							videoCodingStandart.SetDefaultValue(0,
								0,
								3, 1, 256, 1, 50);
						}
						break;
					case TVSystem.NTSC:
						videoCodingStandart.framerateMax = 30;
						if (profileIndex == 0)
						{
							videoCodingStandart.resolutionAvailable = "704x480;704x240;352x240;176x112";
							videoCodingStandart.SetDefaultValue(0,
								0,
								1, 1, 512, 15, 50);
						}
						else
						{
							videoCodingStandart.resolutionAvailable = "704x480;704x240;352x240;176x112";
							videoCodingStandart.SetDefaultValue(0,
								0,
								3, 1, 256, 1, 50);
						}
						break;
				}
			}
			else if (camModel == "B-1018" || camModel == "B1114")
			{
				// Only PAL and SECAM set anything. For NTSC the resolution list stays empty and
				// all defaults stay 0, while the ceiling keeps the common 25.
				if (tvSystem == TVSystem.PAL || tvSystem == TVSystem.SECAM)
				{
					videoCodingStandart.framerateMax = 25;
					if (profileIndex == 0)
					{
						videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
						videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 1024, 25, 50);
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
						videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 512, 25, 50);
					}
				}
			}
			else if (camModel == "B101S(P)" || camModel == "B102S" || camModel == "B850102S")
			{
				// B101S(P) gets 2048 on the main stream and 512 on the second. B102S and B850102S
				// get 1600 and 348.
				var arrayBitrate = camModel == "B101S(P)" ? 2048 : 1600;
				var arrayCbrBitrate = camModel == "B101S(P)" ? 512 : 348;
				// Only the quality flag is cleared; the list keeps the enum names. The frame-rate
				// ceiling is never changed here, so NTSC keeps 25.
				videoCodingStandart.qualitySupported = false;
				switch (tvSystem)
				{
					case TVSystem.PAL:
					case TVSystem.SECAM:
						if (profileIndex == 0)
						{
							videoCodingStandart.resolutionAvailable = "960x576;720x576;704x576";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, arrayBitrate,
								25, 50);
						}
						else
						{
							videoCodingStandart.resolutionAvailable = "704x576;352x288;176x144";
							videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, arrayCbrBitrate,
								25,
								50);
						}
						break;
					case TVSystem.NTSC:
						if (profileIndex == 0)
						{
							videoCodingStandart.resolutionAvailable = "960x480;720x480;704x480";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, arrayBitrate,
								25,
								50);
						}
						else
						{
							videoCodingStandart.resolutionAvailable = "640x480;320x240;160x112";
							videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, arrayCbrBitrate,
								25, 50);
						}
						break;
				}
			}
			else if (camModel == "TFR70-202" || camModel == "TFR70-202RB" || camModel == "TFR70-210" ||
			         camModel == "TFR70-210-W" ||
			         camModel == "TFR80-210T1" || camModel == "TFR80-210T1Q" || camModel == "TFR80-210" ||
			         camModel == "TFR80-210-W")
			{
				// Portrait sizes, with height greater than width. Main stream 4096 and second
				// stream 1024, with no firmware test.
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1080x1920;720x1280";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 4096, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "544x960;360x640";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 1024, 25, 50);
				}
			}
			else if (camModel == "TFR50-202")
			{
				if (profileIndex == 0)
				{
					if (firmwareVersion == null ||
					    firmwareVersion >= new TFRFirmwareVersion("TFR50-202 - 4.1.8.0"))
					{
						videoCodingStandart.resolutionAvailable = "1080x1920;720x1280;1024x600";
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "1080x1920;720x1280";
					}
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 4096, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "544x960;360x640";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 1024, 25, 50);
				}
			}
			else if (camModel == "TFR50-202RB")
			{
				if (profileIndex == 0)
				{
					// Same rule as TFR50-202, built from this model's own version string.
					if (firmwareVersion == null ||
					    firmwareVersion >= new TFRFirmwareVersion("TFR50-202RB - 4.1.8.0"))
					{
						videoCodingStandart.resolutionAvailable = "1080x1920;720x1280;1024x600";
					}
					else
					{
						videoCodingStandart.resolutionAvailable = "1080x1920;720x1280";
					}
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 0, 4096, 25, 50);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "544x960;360x640";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 0, 1024, 25, 50);
				}
			}
			else // По умолчанию все выкл.
			{
				// Unknown models get every flag off except deviation. Their resolution list stays
				// empty and their defaults stay 0, while the format, quality and deviation lists
				// keep their common values.
				videoCodingStandart.SetSupportedValue(false, false, false, false, true, false, false,
					false);
			}

			// Спец.условия
			if (firmwareVersion != null && firmwareVersion.Platform == 17 &&
			    firmwareVersion == BCamModels.FirmwareVersion3_1_0_0_3_17)
			{
				// Runs after the model chain, so platform 17 firmware equal to 3_1_0_0_3_17
				// replaces the flags, resolution list and defaults for any model, including
				// unknown ones. It does not empty the quality list.
				videoCodingStandart.SetSupportedValue(true, true, true, false, true, true, true, true);
				if (profileIndex == 0)
				{
					videoCodingStandart.resolutionAvailable = "1920x1080;1280x720";
					videoCodingStandart.SetDefaultValue(0, 0, (int) VideoSource.RateControl.CBR, 1, 6144, 25, 75);
				}
				else
				{
					videoCodingStandart.resolutionAvailable = "960x540;640x360;480x268;320x176";
					videoCodingStandart.SetDefaultValue(0, 1, (int) VideoSource.RateControl.CBR, 3, 512, 25, 50);
				}
			}

			// The returned instance is not cached; every call builds a new one.
			return videoCodingStandart;
		}

		/// <summary>
		/// Создает список значений VCS для телевизионной системы
		/// </summary>
		/// <param name="tvSystem">Телевизионная система</param>
		/// <param name="camModel">Модель камеры</param>
		/// <param name="firmwareVersion">Версия микрокода камеры</param>
		/// <param name="profileCount">Количество потоков</param>
		/// <returns>VCS</returns>
		public static List<VcsListItem> CreateVcsListForTVSystem(TVSystem tvSystem, string camModel, BSeriesFirmwareVersion firmwareVersion, int profileCount = 2)
		{
			// Only one or two streams are supported, which matches the profileIndex limit in
			// Distribute.
			if (profileCount < 1 || profileCount > 2)
				throw new ArgumentOutOfRangeException(nameof(profileCount));
			uint profileIndex = 0;
			var list = new List<VcsListItem>();
			// The main stream is requested with a null main-stream resolution. Branches that look
			// at it, such as B5350RVZ(2), therefore use their fallback values here.
			var vcs = Distribute(camModel, tvSystem, profileIndex, null, firmwareVersion);
			list.Add(new VcsListItem(vcs, (int)profileIndex));	// Настройки для 1 потока (высокое качество)
			if (profileCount > 1)
			{
				profileIndex = 1;
				// Each main-stream size produces one second-stream entry. For example, B4230 lists
				// four sizes, so the method returns five items. An empty list splits into one
				// empty entry, which is still passed on.
				var resolutions = vcs.ResolutionAvailable.Split(';');
				foreach (var resolution in resolutions)
				{
					var mainStreamResolution =
						new Peldatro.AudioVideoFormats.VideoResolution(resolution);
					// Настройки 2 потока для каждого доступного разрешения основного потока
					vcs = Distribute(camModel, tvSystem, profileIndex, mainStreamResolution, firmwareVersion);
					// The main-stream resolution is stored with the item so a caller can find the
					// second-stream table that matches the currently selected main size.
					list.Add(new VcsListItem(vcs, (int)profileIndex, mainStreamResolution));
				}
			}
			return list;
		}

		#endregion Статические методы

		/// <summary>
		/// Starting every list as string.Empty means that models which never fill a list return ""
		/// rather than null. It also lets CreateVcsListForTVSystem split ResolutionAvailable
		/// without a null check.
		/// </summary>
		public VideoCodingStandart()
		{
			this.videoFormatAvailable = string.Empty;
			this.resolutionAvailable = string.Empty;
			this.rateControlAvailable = string.Empty;
			this.qualityAvailable = string.Empty;
			this.deviationAvailable = string.Empty;
		}
	}
}
