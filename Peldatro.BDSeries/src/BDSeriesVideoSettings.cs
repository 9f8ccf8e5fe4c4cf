/*
 * Holds the video page options for one camera family and builds each option lazily from XML
 * lookups keyed by firmware and model. Every getter that creates an option adds it to
 * settingsToManage, so HasChanges, AcceptChanges, RejectChanges and ResetToDefault act on the
 * options created so far. Exposure is the hub: it loads the mapping tables that feed the gain,
 * shutter and iris options, and Shutter and ShutterGain pick one of two options by whether
 * exposure is in a manual mode. ExposureParser packs the mode and its dependent value into one
 * camera string and unpacks it again. Most getters pass firmWare to the lookups, so Init or the
 * copy constructor must set it first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Peldatro;
using Peldatro.AudioVideoFormats;
using Peldatro.Camera;
using Peldatro.Camera.Settings;
using Peldatro.Log4net.Extensions;

namespace Peldatro.BDSeries
{
	/// <summary>
	/// Marked serializable so the binary formatter can store the settings; the empty constructor
	/// below exists for the same reason.
	/// </summary>
	[Serializable]
	public class BDSeriesVideoSettings : BaseVideoSettings
	{
		#region Fields

		/// <summary>
		/// Set by Init or the copy constructor; passed to XML lookups and read by IsNSX.
		/// </summary>
		private BDFirmwareVersion firmWare;

		/// <summary>
		/// Stays null until IsEptzSupported is read while a model is known; after that it holds the
		/// cached XML answer.
		/// </summary>
		private bool? isEptzSupported;

		/// <summary>
		/// Параметры, которыми можно управлять на вкладке "Настройки видео"
		/// </summary>
		private List<OptionClass> settingsToManage = new List<OptionClass>();

		#region Exposure
		/// <summary>
		/// Exposure mode strings compared against Exposure.Value; manual and manualpreset are the
		/// two that count as manual mode in IsExposureInManualMode.
		/// </summary>
		public const string manual = "manual";
		public const string manualpreset = "manualpreset";
		public const string irispriority = "irispriority";
		public const string fixedshutter = "fixedshutter";
		public const string shutterpriority = "shutterpriority";
		public const string piris = "piris";

		/// <summary>
		/// Таблицы соответствия величин на странице и возможных для их задания значений
		/// </summary>
		private List<MappingTable> mapTables;

		/// <summary>
		/// Шаг усиления
		/// </summary>
		private MappedStringOption maxShutterGain;

		/// <summary>
		/// Второй слайдер для Усиление затвора
		/// </summary>
		private MappedStringOption manualPresetGain;

		/// <summary>
		/// Признак того, что значения MinShutterSpeed приходят с камеры в строковом виде (например, "1_1000").
		/// </summary>
		private bool minShutterSpeedIsString;

		/// <summary>
		/// Максимальная выдержка
		/// </summary>
		private MappedIntOption minShutterSpeed;

		/// <summary>
		/// Фиксированная выдержка
		/// </summary>
		private MappedIntOption manualPresetShutter;

		/// <summary>
		/// Backing field for ManualPresetIris, created on its first read.
		/// </summary>
		private MappedIntOption manualPresetIris;
		#endregion

		#region Rotation
		/// <summary>
		/// Rotation items taken out of the range while filtering is needed, kept here so they can
		/// be put back.
		/// </summary>
		private List<OptionRangeItem<string>> rotationDeletedMods = new List<OptionRangeItem<string>>();
		#endregion

		#region Exposure

		/// <summary>
		/// Splits a leading run of letters from the digits after it, e.g. "fixedshutter200" gives
		/// name "fixedshutter" and value "200".
		/// </summary>
		Regex separator = new Regex("(?<name>[a-zA-Z]*)(?<value>[0-9]*)");

		/// <summary>
		/// Used when the value has an underscore: the greedy .* runs to the last '_', e.g.
		/// "shutterpriority1_1000" gives name "shutterpriority" and value "1000".
		/// </summary>
		Regex separator1 = new Regex("(?<name>[a-zA-Z]*).*_(?<value>[0-9]*)");

		#endregion

		#region FunctionIR
		/// <summary>
		/// IR modes removed while IrActionByAlarm is true, kept so they can be restored.
		/// </summary>
		List<OptionRangeItem<string>> irDeletedMods = new List<OptionRangeItem<string>>();
		#endregion

		#endregion

		#region ctors
		public BDSeriesVideoSettings()
		{
			// Для System.Runtime.Serialization.Formatters.Binary.BinaryFormatter нужен пустой конструктор.
			// Если он не задан, то десериализация будет пытаться вызвать 
			// System.Runtime.Serialization.FormatterServices.GetUninitializedObject (Здесь конструктор тоже не будет вызван)
		}

		/// <summary>
		/// Copies only values. Each property read on this copy builds its option through the
		/// getters, so firmWare and ProfileType are copied first: the getters query XML with
		/// firmWare, and PortraitMode is only non-null for HtmlProfiles.
		/// </summary>
		public BDSeriesVideoSettings(BDSeriesVideoSettings original)
			: base(original)
		{
			ProfileType = original.ProfileType;
			this.firmWare = original.firmWare;
			this.tvSystem = original.tvSystem;
			this.TVSystemStr = original.TVSystemStr;
			this.Rotation.Value = original.Rotation.Value;
			if (original.PortraitMode != null)
				this.PortraitMode.Value = original.PortraitMode.Value;
			// Exposure is set before ShutterGain, Shutter and ManualPresetIris because those
			// getters choose their option from Exposure.Value, so each value lands in the same
			// option it came from.
			this.Exposure.Value = original.Exposure.Value;
			this.ShutterGain.Value = original.ShutterGain.Value;
			this.Shutter.Value = original.Shutter.Value;
			this.ManualPresetIris.Value = original.ManualPresetIris.Value;
			this.WhiteBalance.Value = original.WhiteBalance.Value;
			this.WBRedGain.Value = original.WBRedGain.Value;
			this.WBBlueGain.Value = original.WBBlueGain.Value;
			if (original.EPTZ != null)
				this.EPTZ.Value = original.EPTZ.Value;
			// FLCorrection is null when EPTZ is unsupported, hence the check.
			if (original.FLCorrection != null)
				this.FLCorrection.Value = original.FLCorrection.Value;
			this.FunctionIR.Value = original.FunctionIR.Value;
			this.FunctionICR.Value = original.FunctionICR.Value;
			this.FunctionWDR.Value = original.FunctionWDR.Value;
			this.TwoDNR.Value = original.TwoDNR.Value;
			this.ThreeDNR.Value = original.ThreeDNR.Value;
			this.BLC.Value = original.BLC.Value;
		}
		#endregion

		#region Properties
		/// <summary>
		/// True for the suffixes "NSX" and "NSXp"; for those, exposure modes and tables are looked
		/// up per TVSystemStr.
		/// </summary>
		private bool IsNSX
		{
			get { return firmWare.Suffix == "NSX" || firmWare.Suffix == "NSXp"; }
		}

		/// <summary>
		/// Воозможность менять параметры устройства.
		/// </summary>
		public override bool HasChanges
		{
			get
			{
				// Only options already created by a getter are in the list, so an option that has
				// never been read can't count as changed.
				return settingsToManage.Any(s => s.IsValueChanged);
			}
		}

		/// <summary>
		/// Если True, то камера поддерживает очистку стеклоочистителя.
		/// </summary>
		public bool IsWasherSupported { get; internal set; }

		/// <summary>
		/// Параметр синхронизации с устройством
		/// </summary>
		public ProfileManagement ProfileType { get; set; }
		#endregion

		#region MappedPageValues

		#region Rotation
		public override UpdatedRangeStringOption Rotation
		{
			get
			{
				if (rotation == null)
				{
					string[] ids = null;
					// Built once, with ids[0] as the id. The first delegate filters the range; the
					// second makes rotation visible only when portrait mode is absent or off.
					rotation = new UpdatedRangeStringOption(
						XmlParser.Instance.RetriveOptionFromXml(firmWare, model, XmlRequests.Rotation, null,
																		out ids), ids[0],
										   () =>
										   {

											   // The XML gives condition names and values; a match
											   // on any one condition sets need.
											   Dictionary<string, string> conditions = new Dictionary<string, string>();
											   if (XmlParser.Instance.GetBoolean(firmWare, model, XmlRequests.NeedFilterRotationMods, out conditions))
											   {
												   bool need = false;
												   foreach (var key in conditions.Keys)
													   switch (key)
													   {
														   case "tvShort":
															   need |= TVSystemStr.Contains(conditions[key]);
															   break;

														   case "resolution":
															   need |= Profiles.EditingProfiles.Any(p => p.Resolution.Representation == conditions[key]);
															   break;

														   case "size":
															   // The value is "width,height", e.g. "1920,1080"
															   // matches when any editing profile is at least 1920
															   // wide and 1080 high.
															   string[] temp = conditions[key].Split(',');
															   need |= Profiles.EditingProfiles.Any(p => p.Resolution.Width >= Convert.ToInt32(temp[0]) && p.Resolution.Height >= Convert.ToInt32(temp[1]));
															   break;
													   }

												   // Reads the field, not the property, so this filter
												   // never creates the fisheye option itself.
												   if (flCorrection != null)
													   need |= FLCorrection.Value == FisheyeCorrection.PanoramicAndOnWall;

												   // Items containing "clockwise" are removed once and
												   // saved; when need turns false they are appended
												   // back, so they return at the end of the range.
												   if (need && rotationDeletedMods.Count == 0)
												   {
													   rotationDeletedMods = rotation.Range.Where(item => item.Option.Contains("clockwise")).ToList();
													   rotationDeletedMods.ForEach(item => rotation.Range.Remove(item));

												   }
												   else if (!need && rotationDeletedMods.Count > 0)
												   {
													   rotationDeletedMods.ForEach(item => rotation.Range.Add(item));
													   rotationDeletedMods.Clear();
												   }
											   }

										   },
										   () => { return portraitMode == null || !portraitMode.Value; }
										  );

					// Running the filter right away makes the first range match the current
					// profiles.
					rotation.Update();
					settingsToManage.Add(rotation);
					
				}
				return this.rotation;
			}
		}
		#endregion

		#region PortraitMode
		public override BooleanOption PortraitMode
		{
			get
			{
				//In all BD series devices portrait mode is html-like.
				if (portraitMode == null && ProfileType == ProfileManagement.HtmlProfiles)
				{
					// Maps true and false to "1" and "0"; the delegate returns true only when no
					// enabled profile uses H264. Other profile types get no portrait option and
					// this getter returns null.
					portraitMode = new BooleanOption("1", "0", () => { return !Profiles.EditingProfiles.Any(p => p.IsEnable && p.VideoFormat == StreamFormat.H264); }, false);
					settingsToManage.Add(portraitMode);
					// Rotation's visibility delegate reads portraitMode, so every change here has
					// to recheck it.
					portraitMode.PropertyChanged += (sender, e) => { Rotation.CheckVisibility(); };
				}
				return this.portraitMode;
			}
		}
		#endregion

		#region Exposure
		public override UpdatedRangeStringOption Exposure
		{
			get
			{
				string[] ids = null;
				if (exposure == null)
				{

					// For NSX firmware the mode list depends on TVSystemStr; other firmware
					// ignores it.
					exposure = new UpdatedRangeStringOption(XmlParser.Instance.RetriveOptionFromXml(firmWare, model,
								XmlRequests.ExposureMods, IsNSX ? TVSystemStr : null, out ids), ids[0], null);

					// A mode change can pick a different mapping table for gain, shutter and iris,
					// so each is updated.
					exposure.PropertyChanged += (s, e) =>
					{
						ShutterGain.Update();
						Shutter.Update();
						ManualPresetIris.Update();
					};

					settingsToManage.Add(exposure);
				}
				// The gain, shutter and iris getters search mapTables and read the exposure field,
				// so Exposure has to be read before them.
				if (mapTables == null)
					mapTables = IsNSX ? XmlParser.Instance.GetMappingTabels(firmWare, model, XmlRequests.ExposureTables, TVSystemStr)
														 : XmlParser.Instance.GetMappingTabels(firmWare, model, XmlRequests.ExposureTables);

				return this.exposure;
			}
		}
		/// <summary>
		/// Read: the mode name with its dependent value appended, e.g. "irispriority" plus the iris
		/// request value. Each branch calls AcceptChanges on the option it used, so reading this
		/// marks that option unchanged.
		/// </summary>
		public string ExposureParser
		{
			get
			{
				var result = new StringBuilder(Exposure.Value);

				if (Exposure.Value == BDSeriesVideoSettings.fixedshutter)
				{
					result.Append(this.MinShutterSpeed.RequestValue);
					this.MinShutterSpeed?.AcceptChanges();
				}
				else if (Exposure.Value == BDSeriesVideoSettings.shutterpriority)
				{
					// With the special format the shown value is sent with '/' turned into '_',
					// e.g. "1/1000" becomes "1_1000".
					result.Append(this.MinShutterSpeed.SpecialFormat
														  ? this.MinShutterSpeed.ValueRepresentation.Replace('/', '_')
													      : this.MinShutterSpeed.RequestValue.ToString()
								 );
					this.MinShutterSpeed?.AcceptChanges();
				}
				else if (!IsExposureInManualMode && ManualPresetIris.Visible)
				{
					result.Append(this.ManualPresetIris.RequestValue);
					this.ManualPresetIris?.AcceptChanges();
				}
				else if (this.model == "BD3070" && Exposure.Value == BDSeriesVideoSettings.manual)
				{
					result.Append(this.ManualPresetShutter.RequestValue);
					this.ManualPresetShutter?.AcceptChanges();
				}

				return result.ToString();
			}

			set
			{
				// Values holding '_' need separator1, because separator stops its digits at the
				// underscore.
				Match m = value.Contains('_') ? separator1.Match(value) : separator.Match(value);
				string exp = m.Groups["name"].Value;
				// For "pirispriority" the XML workaround entry for this model replaces the mode
				// when one exists; otherwise the name is kept.
				if (exp == "pirispriority") //bug Bd2030VMP
				{
					string device;
					if ((device = XmlParser.Instance.GetCamInfo(firmWare, model, XmlRequests.Workaround, exp)) != string.Empty)
						this.Exposure.Value = device;
					else
						this.Exposure.Value = exp;
				}
				else
					this.Exposure.Value = exp;

				// Exposure has been set above first, so Shutter now resolves to the option for the
				// new mode. The value goes to iris only for irispriority or piris while iris is
				// visible.
				if (!string.IsNullOrEmpty(m.Groups["value"].Value)) //parameters is separated
					if (ManualPresetIris.Visible && (Exposure.Value == BDSeriesVideoSettings.irispriority ||
										 Exposure.Value == BDSeriesVideoSettings.piris))
						this.ManualPresetIris.RequestValue = m.Groups["value"].Value;

					else
						this.Shutter.RequestValue = m.Groups["value"].Value;
			}
		}

		public bool IsExposureInManualMode
		{
			get { return Exposure.Value == BDSeriesVideoSettings.manual || Exposure.Value == BDSeriesVideoSettings.manualpreset; }
		}

		#region ShutterGain

		/// <summary>
		/// Non-manual modes use MaxShutterGain; manual and manualpreset use ManualPresetGain.
		/// </summary>
		public override MappedStringOption ShutterGain //Низкая освещенность - Усиление затвора
		{
			get
			{
				if (!this.IsExposureInManualMode)
					return this.MaxShutterGain;
				else
					return this.ManualPresetGain;
			}
		}

		public MappedStringOption MaxShutterGain
		{
			get
			{
				if (this.maxShutterGain == null)
				{
					// The table is removed once taken, so later searches of mapTables no longer
					// see it.
					MappingTable table = this.mapTables.FirstOrDefault(t => t.Name == "maxshuttergain");
					if (table != null)
						this.mapTables.Remove(table);
					// The delegate applies the table only while its Mods list holds the current
					// exposure mode.
					this.maxShutterGain = new MappedStringOption(table, t => XmlParser.IsContain(t.Mods, this.exposure.Value));
					settingsToManage.Add(this.maxShutterGain);
					this.maxShutterGain.Update();
				}
				return this.maxShutterGain;
			}
		}

		/// <summary>
		/// Второй слайдер для Усиление затвора
		/// </summary>
		public MappedStringOption ManualPresetGain
		{
			get
			{
				if (this.manualPresetGain == null)
				{
					MappingTable table = this.mapTables.FirstOrDefault(t => t.Name == "manualgain");
					if (table != null)
						this.mapTables.Remove(table);
					this.manualPresetGain = new MappedStringOption(table, t => XmlParser.IsContain(t.Mods, this.exposure.Value));
					settingsToManage.Add(this.manualPresetGain);
					this.manualPresetGain.Update();
				}
				return this.manualPresetGain;
			}
		}
		#endregion

		#region Shutter
		public override MappedIntOption Shutter //Режим выдержки - Максимальная выдержка
		{
			get
			{
				if (IsExposureInManualMode)
					return this.ManualPresetShutter;
				else
					return this.MinShutterSpeed;
			}
		}

		/// <summary>
		/// Максимальная выдержка
		/// </summary>
		public MappedIntOption MinShutterSpeed
		{
			get
			{
				if (this.minShutterSpeed == null)
				{
					// Update takes the first table not named "maxshuttergain" whose mods hold the
					// mode and whose name ends in "_PAL" exactly when tvSystem is PAL.
					minShutterSpeed = new MappedIntOption(visible: null, update: () => this.mapTables.FirstOrDefault(t => t.Name != "maxshuttergain" && XmlParser.IsContain(t.Mods, this.exposure.Value) && (tvSystem == TVSystem.PAL ? t.Name.EndsWith("_PAL") : !t.Name.EndsWith("_PAL"))),//strange case from XML 
						getVal: str =>
						{
							try
							{
								// Underscore values set minShutterSpeedIsString; "1_1000" becomes
								// "10", and others lose their first two characters, e.g. "1_500"
								// becomes "500". Plain values pass through.
								if (str.Contains('_'))
								{
									this.minShutterSpeedIsString = true;
									if (str == "1_1000")
										return "10";
									else
										return str.Substring(2);
								}
								else
									return str;
							}
							catch (Exception)
							{
								// Any failure in the conversion is reported as an unsupported
								// value for the minshutterspeed path.
								throw new DontSupportParamValueException("root.imagesource.i0.sensor.exposure.minshutterspeed", str);
							}
						},
						setVal: val =>
						{
							int t;
							// Reverses getVal: after removing "dB", a number of 50 or more gets
							// "1_" in front ("500" to "1_500"); "10" goes back to "1_1000" when
							// the camera sent strings; other values, such as "30", are unchanged.
							return int.TryParse(val.Replace("dB", string.Empty), out t) && t >= 50 ? "1_" + val.ToString() : (val == "10" && this.minShutterSpeedIsString ? "1_1000" : val.ToString());
						},
						specialFormat: XmlParser.Instance.GetBoolean(firmWare, model, XmlRequests.ExposureSpecialFormat));
					settingsToManage.Add(minShutterSpeed);
					minShutterSpeed.Update();
				}
				return this.minShutterSpeed;
			}
		}

		/// <summary>
		/// Фиксированная выдержка
		/// </summary>
		public MappedIntOption ManualPresetShutter
		{
			get
			{
				if (this.manualPresetShutter == null)
				{
					// Picks the table named "manualpreset" or, for PAL, "manualpreset_PAL"; the
					// second delegate applies it only while its mods hold the current mode.
					manualPresetShutter = new MappedIntOption(() => this.mapTables.FirstOrDefault(t => t.Name == (tvSystem == TVSystem.PAL ? BDSeriesVideoSettings.manualpreset + "_PAL" : BDSeriesVideoSettings.manualpreset)),
																	 t => XmlParser.IsContain(t.Mods, this.exposure.Value), false);
					settingsToManage.Add(manualPresetShutter);
					manualPresetShutter.Update();
				}
				return this.manualPresetShutter;
			}
		}
		#endregion

		#region ManualPresetIris
		public override MappedIntOption ManualPresetIris
		{
			get
			{
				if (this.manualPresetIris == null)
				{
					// Uses the first table named piris or irispriority whose mods hold the current
					// mode.
					manualPresetIris = new MappedIntOption(visible: null, update: () => this.mapTables.FirstOrDefault(t => (t.Name == BDSeriesVideoSettings.piris || t.Name == BDSeriesVideoSettings.irispriority) && XmlParser.IsContain(t.Mods, this.exposure.Value)));
					settingsToManage.Add(manualPresetIris);
					manualPresetIris.Update();
				}
				return this.manualPresetIris;
			}
		}
		#endregion

		#endregion

		#region WhiteBalance
		public override StringOption WhiteBalance
		{
			get
			{
				if (this.whiteBalance == null)
				{
					string id;
					whiteBalance = new StringOption(XmlParser.Instance.RetriveOptionFromXml(firmWare, model,
						XmlRequests.WhiteBalanceMods, out id), id);
					settingsToManage.Add(whiteBalance);
					// Both gain sliders are visible only when white balance is manual, so each
					// change rechecks them.
					whiteBalance.PropertyChanged += (s, e) =>
					{
						WBRedGain.CheckVisibility();
						WBBlueGain.CheckVisibility();
					};
				}
				return this.whiteBalance;
			}
		}

		public override IntOption WBRedGain
		{
			get
			{
				if (wbRedGain == null)
				{
					// The first argument is the maximum, as WBBlueGain reads it back through
					// Maximum; it is parsed from the XML max-gain entry.
					wbRedGain = new IntOption(Convert.ToInt32(XmlParser.Instance.GetCamInfo(firmWare, model,
						XmlRequests.WhiteBalanceMaxGain, "")), 0, () => { return WhiteBalance.Value == manual; });
					settingsToManage.Add(wbRedGain);
				}
				return this.wbRedGain;
			}
		}
		public override IntOption WBBlueGain
		{
			get
			{
				if (wbBlueGain == null)
				{
					// Shares the red maximum, so reading this also creates WBRedGain.
					wbBlueGain = new IntOption(WBRedGain.Maximum, 0, () => { return WhiteBalance.Value == manual; });
					settingsToManage.Add(wbBlueGain);
				}
				return this.wbBlueGain;
			}
		}
		#endregion

		#region IR
		/// <summary>
		/// 713954 BCSD-31501 - After cofiguration changing. nstead of default value of "supressed" 
		/// Alarm of moving is considered activated, or alarm couln't be 
		/// launch or unknown behaviour of the alarm.
		/// </summary>
		public bool? IrActionByAlarm { get; set; }
		public override UpdatedRangeStringOption FunctionIR
		{
			get
			{
				if (this.functionIR == null)
				{
					string[] ids;
					// The filter does nothing while IrActionByAlarm is null. When true it removes
					// "auto", "lightsensor" and "smart" once; when false it puts them back.
					functionIR = new UpdatedRangeStringOption(XmlParser.Instance.RetriveOptionFromXml(firmWare, model,
						XmlRequests.Ir, null, out ids), ids[0], () =>
					{
						if (IrActionByAlarm.HasValue)
						{
							if (IrActionByAlarm.Value)
							{
								if (irDeletedMods.Count == 0)
								{
									irDeletedMods = functionIR.Range.Where(item => item.Option.In("auto", "lightsensor", "smart")).ToList();
									irDeletedMods.ForEach(item => functionIR.Range.Remove(item));
								}
							}
							else
							{
								if (irDeletedMods.Count > 0)
								{
									irDeletedMods.ForEach(item => functionIR.Range.Add(item));
									irDeletedMods.Clear();
									// Restored items were appended at the end; removing and
									// re-adding every item in Option order leaves the range
									// sorted.
									functionIR.Range.OrderBy(x => x.Option).ToList().ForEach(item =>
									{
										functionIR.Range.Remove(item);
										functionIR.Range.Add(item);
									});
								}
							}
						}
					});
					settingsToManage.Add(functionIR);
				}
				return functionIR;
			}
		}

		public override EnumOption<ICR> FunctionICR
		{
			get
			{
				if (functionICR == null)
				{
					var range = new List<OptionRangeItem<ICR>>();
					// Offers every ICR value except None, each labelled by GetName.
					foreach (ICR val in Enum.GetValues(typeof(ICR)))
						if (val != ICR.None)
							range.Add(new OptionRangeItem<ICR>(val, x => x.Option.GetName()));
					functionICR = new EnumOption<ICR>(range);
					settingsToManage.Add(functionICR);
				}
				return functionICR;
			}
		}
		#endregion

		#region WDR
		public override StringOption FunctionWDR
		{
			get
			{
				if (functionWDR == null)
				{
					string id;
					functionWDR = new StringOption(XmlParser.Instance.RetriveOptionFromXml(firmWare, model,
						XmlRequests.Wdr, out id), id);
					settingsToManage.Add(functionWDR);
				}
				return this.functionWDR;
			}
		}
		#endregion

		public override StringOption TwoDNR
		{
			get
			{
				if (twoDNR == null)
				{
					string id;
					twoDNR = new StringOption(XmlParser.Instance.RetriveOptionFromXml(firmWare, model,
						XmlRequests.Noize2d, out id), id);
					settingsToManage.Add(twoDNR);
				}
				return this.twoDNR;
			}
		}
		public override StringOption ThreeDNR
		{
			get
			{
				if (threeDNR == null)
				{
					string id;
					threeDNR = new StringOption(XmlParser.Instance.RetriveOptionFromXml(firmWare, model,
						XmlRequests.Noize3d, out id), id);
					settingsToManage.Add(threeDNR);
				}
				return this.threeDNR;
			}
		}
		public override bool IsEptzSupported
		{
			get
			{
				if (!isEptzSupported.HasValue)
				{
					// An empty model returns false without caching, so a later read with a model
					// still queries XML.
					if (string.IsNullOrEmpty(this.model))
						return false;
					isEptzSupported = XmlParser.Instance.GetBoolean(model, XmlRequests.EptzSupport);
				}
				return isEptzSupported.Value;
			}
		}

		public bool IsEPTZAvailable
		{
			get
			{
				if (IsEptzSupported)
				{
					// Only profile key "0" can use EPTZ, and only when its editing resolution
					// passes the aspect check.
					if (Profiles?.Current?.ProfileKey == "0")
						return IsEPTZResolutionSupported(Profiles.EditingProfiles[Profiles.Current.Index].Resolution);
				}
				return false;
			}
		}

		public static bool IsEPTZResolutionSupported(VideoResolution res)
		{
			// Accepts square or 4:3 only: 1280x960 gives 4/3 and passes, 1920x1080 gives about
			// 1.78 and fails. A zero height gives infinity or NaN, which fails both tests.
			double aspectRatio = (double)res.Width / res.Height;
			return aspectRatio == 1 || aspectRatio == 4.0 / 3.0;
		}

		#region EPTZ
		public override BooleanOption EPTZ
		{
			get
			{
				if (ePtz == null)
				{
					ePtz = new BooleanOption(() => IsEPTZAvailable, false);
					settingsToManage.Add(ePtz);
				}
				return this.ePtz;
			}
		}
		#endregion

		#region FisheyeLens
		public override EnumOption<FisheyeCorrection> FLCorrection
		{
			get
			{
				// Stays null when EPTZ is unsupported, which the copy constructor and the rotation
				// filter allow for.
				if (flCorrection == null && IsEptzSupported)
				{
					var range = new List<OptionRangeItem<FisheyeCorrection>>();
					foreach (FisheyeCorrection val in Enum.GetValues(typeof(FisheyeCorrection)))
						if (val != FisheyeCorrection.None)
							range.Add(new OptionRangeItem<FisheyeCorrection>(val, x => x.Option.GetName()));
					flCorrection = new EnumOption<FisheyeCorrection>(range);
					if ((this.ProfileType == ProfileManagement.HtmlProfiles) || (this.ProfileType == ProfileManagement.HtmlXmlProfiles))
					{
						if (IsEptzSupported)
						{
							// OnWall raises the active profile limit to 4 and lets profiles 2 and
							// 3 be turned on; any other value sets the limit to 2 and turns those
							// two off. This expects at least four editing profiles.
							flCorrection.UpdateDependentSettings = () =>
							{
								bool hasDewarp = flCorrection.Value == FisheyeCorrection.OnWall;
								bool changed = false;
								((BDDeviceProfiles)Profiles).MaxActiveProfilesCount = hasDewarp ? 4 : 2;
								for (int i = 2; i <= 3; i++)
								{
									if (Profiles.EditingProfiles[i].CanBeTurnedOn != hasDewarp)
									{
										Profiles.EditingProfiles[i].CanBeTurnedOn = hasDewarp;
										changed = true;
									}
									if (!hasDewarp && Profiles.EditingProfiles[i].IsEnable)
									{
										changed = true;
										Profiles.EditingProfiles[i].IsEnable = false;
									}
								}
								if (changed)
								{
									Profiles.UpdateAvailableResolutions(true);
									Profiles.UpdateMaxFrameRates(true);
								}
								// Rotation's filter reads the fisheye value, so it is refiltered
								// on every call; the return value reports whether the profiles
								// changed.
								Rotation.Update();
								return changed;
							};
						}
					}
					flCorrection.PropertyChanged += (s, e) =>
					{
						if (Profiles != null)
						{
							// Only a settings range of this type receives the fisheye description.
							var settingsRange = Profiles.SettingsRange as CarriedToXmlResolutionCombinations;
							if (settingsRange != null)
								settingsRange.SetDescriptionToFishEyeLensCorrection(flCorrection.Value);
						}
					};
					settingsToManage.Add(flCorrection);
				}
				return this.flCorrection;
			}
		}
		#endregion

		#region BLC
		public override BooleanOption BLC
		{
			get
			{
				if (backLight == null)
				{
					// Visible only when TVSystemStr has no "wdr" in any letter case; the second
					// value comes from XML.
					backLight = new BooleanOption(() => !TVSystemStr.ToLower().Contains("wdr"),
						XmlParser.Instance.GetBoolean(firmWare, model, XmlRequests.Blc));
					settingsToManage.Add(backLight);
				}
				return this.backLight;
			}
		}
		#endregion

		/// <summary>
		/// Поддержка камерой импортирования настроек
		/// </summary>
		/// <remarks>
		/// Модели, которым нужно установить поддержку импортирования настроек, описаны в BD3500_ImportRequired.xml.
		/// Типа:
		/// <RequiredImport filter=".*BD8102" />
		/// <RequiredImport filter=".*BD8110."/> - регулярное выражения
		/// </remarks>
		public override bool IsDefaultParamsExist
		{
			get
			{
				// Not cached: every read queries XML.
				return XmlParser.Instance.GetBoolean(firmWare, model, XmlRequests.SupportDefaultSettings);
			}
		}

		#region Cameres' settings
		/// <summary>
		/// f.e. PAL
		/// </summary>
		private TVSystem tvSystem = TVSystem.NONE;
		
		/// <summary>
		/// TV System
		/// </summary>
		public TVSystem TVSystem { get { return tvSystem; } internal set { tvSystem = value; } }
		/// <summary>
		/// f.e. PAL (WDR)
		/// </summary>
		public string TVSystemStr { get; set; }

		#endregion Cameres' settings

		#endregion MappedPageValues

		public override void Init(IAMCamera cam)
		{
			base.Init(cam);
			// Every XML lookup after this uses the camera's firmware version, cast to the BD
			// firmware type.
			this.firmWare = (BDFirmwareVersion)cam.FirmwareVersion;
		}

		#region Методы
		public override object Clone()
		{
			return new BDSeriesVideoSettings(this);
		}

		public override void AcceptChanges()
		{
			// Accepts each created option; unlike RejectChanges, the base method is not called
			// here.
			settingsToManage.ForEach(opt => opt.AcceptChanges());
		}

		public override void RejectChanges()
		{
			// Each created option rolls back with false as the argument before the base class
			// undoes its own state.
			settingsToManage.ForEach(opt => opt.RejectChanges(false));
			base.RejectChanges();
		}

		public override void ResetToDefault()
		{
			// Only options already created are reset; ones never read keep no state to reset.
			foreach (var o in settingsToManage)
				o.Reset();
		}
		#endregion
	}
}
