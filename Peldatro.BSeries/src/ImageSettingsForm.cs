/*
 * Dialog that edits a connected camera's image options (brightness, contrast, saturation,
 * acutance, hue) and its lens and shutter configuration while the camera keeps running. Load reads
 * both settings sets from the camera, keeps backup copies, and fills paired track bars and numeric
 * boxes; edits update working copies and raise change flags. A 250 ms timer running on the UI
 * thread pushes flagged image options through OnSaveSettingsNeeded and lens changes through
 * SetLensControlConfig, so the camera follows the controls live. OK sends the working options once
 * more; Cancel or any other close without OK sends back the saved originals. The shared flags
 * InitMode, trackValueSet and numValueSet keep code-driven control updates from counting as user
 * edits or bouncing between paired controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Timers;
using System.Windows.Forms;
using Peldatro.Camera;
using Peldatro.CameraStream;
using Peldatro.DeviceStreamReceptionInterface;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.BSeries.SDK;

namespace Peldatro.BSeries
{
	/// <summary>
	/// Summary description for ImageSettingsForm.
	/// </summary>
	public class ImageSettingsForm : Peldatro.Camera.BaseDeviceSettingsForm
	{
		#region Члены
		//Таймер обработки тригера сохранения настроек камеры
		private System.Timers.Timer UpdateImageSettingsTimer = new System.Timers.Timer();
		/// <summary>
		/// Set once FormClosing starts; the timer handler checks it so no save is sent and the
		/// timer is not restarted after closing begins.
		/// </summary>
		private bool closing;

		//настройки изображения для настроки в текущий эксперимент
		private LensConfig curLensConfig;
		/// <summary>
		/// Clone of the lens configuration read at load, sent back to the camera on Cancel or on
		/// any close without OK. It stays null when the camera offers no lens configuration, which
		/// skips that restore.
		/// </summary>
		private LensConfig backLensConfig;
		/// <summary>
		/// True while code, not the user, fills controls; handlers then neither raise ValuesChanged
		/// nor call LensControlChanged.
		/// </summary>
		private bool InitMode;
		/// <summary>
		/// Raised by user edits of image values; the timer clears it only after
		/// OnSaveSettingsNeeded returns true, so a refused save is retried on the next tick.
		/// </summary>
		private bool ValuesChanged;
		/// <summary>
		/// Raised by speed edits on the lens tab; the timer clears it just before calling
		/// LensControlChanged.
		/// </summary>
		private bool LensValuesChanged;

		//настройки изображения перед началом текущих настроек
		private Peldatro.BSeries.BSeriesImageOptions initImageSettings;

		//настройки изображения, которые нужно применить после передачи текущих настроек
		private Peldatro.BSeries.BSeriesImageOptions currentImageSettings;
		/// <summary>
		/// Options that OnSaveSettingsNeeded refused on OK or Cancel; SaveSettingsFinish, passed as
		/// the callback of timer saves, sends them again.
		/// </summary>
		private Peldatro.BSeries.BSeriesImageOptions waitingImageSettings;

		/// <summary>
		/// Camera given to the constructor; when it is null or not connected, Load disables input
		/// and removes the lens tab.
		/// </summary>
		private Peldatro.BSeries.SDK.CameraSDK camera;

		//Переменная отслеживания состояния - установлено ли (не меняется ли) новое значение в трекбаре
		private bool trackValueSet;

		//Переменная отслеживания состояния - установлено ли (не меняется ли) новое значение в numeric
		private bool numValueSet;

		//Результат возвращаемый формой
		private System.Windows.Forms.DialogResult dr = DialogResult.Cancel;
		#endregion

		#region Контролы
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TabControl MainTabControl;
		private System.Windows.Forms.TabPage tpImageSettings;
		private System.Windows.Forms.TabPage tpLensControl;
		private System.Windows.Forms.Button btIrisMinus;
		private System.Windows.Forms.Button btIrisPlus;
		private System.Windows.Forms.GroupBox gbIrisSettings;
		private System.Windows.Forms.RadioButton rbManualIris;
		private System.Windows.Forms.RadioButton rbAutoIris;
		private System.Windows.Forms.CheckBox cbAWB;
		private System.Windows.Forms.CheckBox cbBLC;
		private System.Windows.Forms.CheckBox cbAGC;
		private System.Windows.Forms.GroupBox gbShutter;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton rbME;
		private System.Windows.Forms.RadioButton rbAE;
		private System.Windows.Forms.CheckBox cbSlowShutter;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.NumericUpDown numSlowShutterSpeed;
		private System.Windows.Forms.NumericUpDown numMESpeed;
		private System.Windows.Forms.TrackBar trackSlowShutterSpeed;
		private System.Windows.Forms.TrackBar trackMESpeed;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cbExpositionTime;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.RadioButton rbFixedShutter;
		private System.Windows.Forms.RadioButton rbAutoShutter;
		private System.Windows.Forms.FlowLayoutPanel imageSettingsFLP;
		private System.Windows.Forms.Panel brightnessPanel;
		private System.Windows.Forms.Label brightnessLabel;
		private System.Windows.Forms.TrackBar trackBrightness;
		private System.Windows.Forms.NumericUpDown numBrightnes;
		private System.Windows.Forms.Panel contrastPanel;
		private System.Windows.Forms.Label contrastLabel;
		private System.Windows.Forms.TrackBar trackContrast;
		private System.Windows.Forms.NumericUpDown numContrast;
		private System.Windows.Forms.Panel saturationPanel;
		private System.Windows.Forms.Label saturationLabel;
		private System.Windows.Forms.TrackBar trackSaturation;
		private System.Windows.Forms.NumericUpDown numSaturation;
		private System.Windows.Forms.Panel acutancePanel;
		private System.Windows.Forms.Label acutanceLabel;
		private System.Windows.Forms.TrackBar trackAcutance;
		private System.Windows.Forms.NumericUpDown numAcutance;
		private System.Windows.Forms.Panel huePanel;
		private System.Windows.Forms.Label hueLabel;
		private System.Windows.Forms.TrackBar trackHue;
		private System.Windows.Forms.NumericUpDown numHue;
		private System.Windows.Forms.Panel buttonsPanel;
		private System.Windows.Forms.Button btDefaultImageSet;
		private System.Windows.Forms.Button btOk;
		private System.Windows.Forms.Button btCancel;
		#endregion

		/// <summary>
		/// Only stores the camera; nothing is read from it until Load.
		/// </summary>
		public ImageSettingsForm(Peldatro.BSeries.SDK.CameraSDK cam)
		{
			InitializeComponent();

			this.Icon = OEMResources.Items.FormIcon;

			this.camera = cam;
		}

		/// <summary>
		/// Shared ValueChanged handler for every numeric box. It picks the field by control Name,
		/// so a renamed control matches no case and its edits are ignored. It mirrors the value
		/// into the paired track bar under trackValueSet so the track handler ignores the echo,
		/// then stores it as a byte in the working copy. Image numerics allow 255 while track bars
		/// stop at 100, hence Math.Min: typing 150 moves the track to 100 but stores 150.
		/// </summary>
		private void numBrightnes_ValueChanged(object sender, System.EventArgs e)
		{
			if (numValueSet)
				return;
			NumericUpDown Snder = sender as NumericUpDown;
			if (Snder != null)
			{
				if (!InitMode)
					ValuesChanged = true;
				switch (Snder.Name)
				{
					case "numBrightnes":
						trackValueSet = true;
						this.trackBrightness.Value = Math.Min((int)Snder.Value, trackBrightness.Maximum);
						this.currentImageSettings.Brightness = (byte)Snder.Value;
						trackValueSet = false;
						break;
					case "numContrast":
						trackValueSet = true;
						this.trackContrast.Value = Math.Min((int)Snder.Value, trackContrast.Maximum);
						currentImageSettings.Contrast = (byte)Snder.Value;
						trackValueSet = false;
						break;
					case "numSaturation":
						trackValueSet = true;
						trackSaturation.Value = Math.Min((int)Snder.Value, trackSaturation.Maximum);
						currentImageSettings.Saturation = (byte)Snder.Value;
						trackValueSet = false;
						break;
					case "numAcutance":
						trackValueSet = true;
						trackAcutance.Value = Math.Min((int)Snder.Value, trackAcutance.Maximum);
						currentImageSettings.Acutance = (byte)Snder.Value;
						trackValueSet = false;
						break;
					case "numHue":
						trackValueSet = true;
						trackHue.Value = Math.Min((int)Snder.Value, trackHue.Maximum);
						currentImageSettings.Hue = (byte)Snder.Value;
						trackValueSet = false;
						break;
					case "numMESpeed":
						trackValueSet = true;
						trackMESpeed.Value = Math.Min((int)Snder.Value, trackMESpeed.Maximum);
						curLensConfig.MESpeed = (byte)Snder.Value;
						trackValueSet = false;
						// Speed edits only flag the lens change; the timer then sends the whole
						// lens configuration.
						LensValuesChanged = true;
						break;
					case "numSlowShutterSpeed":
						trackValueSet = true;
						trackSlowShutterSpeed.Value = Math.Min((int)Snder.Value, trackSlowShutterSpeed.Maximum);
						curLensConfig.SlowShutterSpeed = (byte)Snder.Value;
						trackValueSet = false;
						LensValuesChanged=true;
						break;
				}
			}
		}

		/// <summary>
		/// Track-bar counterpart of numBrightnes_ValueChanged: under numValueSet it copies the
		/// track value into the paired numeric box, which then returns early, and into the working
		/// copy. No clamp is used here; every image track value from 0 to 100 fits the image
		/// numerics' 0 to 255 range.
		/// </summary>
		private void trackBrightness_ValueChanged(object sender, System.EventArgs e)
		{
			if (trackValueSet)
				return;
			TrackBar Snder = sender as TrackBar;
			if (Snder != null)
			{
				if (!InitMode)
					ValuesChanged = true;
				switch (Snder.Name)
				{
					case "trackBrightness":
						numValueSet = true;
						this.numBrightnes.Value = Snder.Value;
						currentImageSettings.Brightness = (byte)Snder.Value;
						numValueSet = false;
						break;
					case "trackContrast":
						numValueSet = true;
						this.numContrast.Value = Snder.Value;
						this.currentImageSettings.Contrast = (byte)Snder.Value;
						numValueSet = false;
						break;
					case "trackSaturation":
						numValueSet = true;
						this.numSaturation.Value = Snder.Value;
						this.currentImageSettings.Saturation = (byte)Snder.Value;
						numValueSet = false;
						break;
					case "trackAcutance":
						numValueSet = true;
						numAcutance.Value = Snder.Value;
						currentImageSettings.Acutance = (byte)Snder.Value;
						numValueSet = false;
						break;
					case "trackHue":
						numValueSet = true;
						numHue.Value = Snder.Value;
						currentImageSettings.Hue = (byte)Snder.Value;
						numValueSet = false;
						break;
					case "trackSlowShutterSpeed":
						numValueSet = true;
						this.numSlowShutterSpeed.Value = Snder.Value;
						curLensConfig.SlowShutterSpeed = (byte)Snder.Value;
						numValueSet = false;
						LensValuesChanged=true;
						break;
					case "trackMESpeed":
						numValueSet = true;
						this.numMESpeed.Value = Snder.Value;
						curLensConfig.MESpeed = (byte)Snder.Value;
						numValueSet = false;
						LensValuesChanged=true;
						break;
				}
			}
		}

		

		private void ImageSettingsForm_Load(object sender, System.EventArgs e)
		{
			// With no connected camera the form still opens, but with input disabled and the lens
			// tab removed.
			if ((camera != null) && (camera.status == VideoSource.ConStatus.Connected))
			{
				try
				{
					// initImageSettings is left untouched as the baseline for Cancel; all edits go
					// to the clone made below.
					initImageSettings = (BSeriesImageOptions)camera.GetImageOptions();
					//копируем объек текущих настроек в новый объект и откатываем
					//его на время эмиляции в случае отмены - восстанавливаем изменения
					currentImageSettings = (Peldatro.BSeries.BSeriesImageOptions)initImageSettings.Clone();
                    
					waitingImageSettings = null;

					if (camera != null)
					{
                        curLensConfig = camera.GetLensControlConfig();
                        // A null lens configuration means the lens tab cannot be used, so page
                        // index 1, tpLensControl as added second in the designer, is removed.
                        if (curLensConfig != null)
                        {
							//создаем копию объекта настроек иписываем в нее актуальный настройки
							//для возможности восстанов в случае закрытия окна без сохранения
                            backLensConfig = (LensConfig)curLensConfig.Clone();
                            // InitLensTab runs before CheckTrackAvaliable because the enabled
                            // states computed there depend on the radio and check states it sets.
                            InitLensTab();
                            //определяем доступные опции и показываем их
                            CheckTrackAvaliable();
                        }
                        else
                            //если видеопотоки камеры не поддерживают изменение настроек зрения - убираем панель
                            MainTabControl.TabPages.RemoveAt(1);

						// For this camera model, unless the firmware equals the version
						// constructed here, the iris group is hidden and the three check boxes
						// move to the top of the tab to fill the gap.
						if (camera.CamModel == "B-10xx" && (camera.FirmwareVersion == null || camera.FirmwareVersion != new BSeriesFirmwareVersion("2.2.1.8")))
						{
							this.gbIrisSettings.Visible = false;
							this.cbAWB.Top = 10;
							this.cbAGC.Top = 10;
							this.cbBLC.Top = 10;
						}
                        
					}
					else
						MainTabControl.TabPages.RemoveAt(1);

					
				}
				catch (Exception exc)
				{
					// Any read failure closes the form and rethrows, wrapped with the connection
					// string.
					this.Close();
					throw new CameraParamsReceptionException(this.camera.conString, "ImageSettings", exc);
				}


				if (initImageSettings != null && currentImageSettings != null)
				{
					// InitMode keeps the numeric handlers from flagging these loads as user
					// changes; the handlers still mirror values into track bars and the working
					// copy.
					InitMode = true;
					//установка настроек в контролы
                    var initNums = new NumericUpDown[] { numBrightnes, numContrast, this.numAcutance, numHue, numSaturation };
                    var initValues = new decimal[] { currentImageSettings.Brightness, currentImageSettings.Contrast, currentImageSettings.Acutance, currentImageSettings.Hue, currentImageSettings.Saturation };
                    // The try sits inside the loop, so a value outside one numeric box's range is
                    // reported and the remaining boxes still load.
                    for (int i = 0; i < initNums.Length; i++)
                    try
                    {
						initNums[i].Value = initValues[i];
                    }
                    catch (ArgumentOutOfRangeException rngExc)
                    {
                        var paramname = "";
                        switch (initNums[i].Name)
                        {
                            case "numBrightnes":
                                paramname = brightnessLabel.Text;
                                break;
                            case "numContrast":
                                paramname = contrastLabel.Text;
                                // Contrast alone is reset to 100 and flagged changed, so the next
                                // timer tick sends the corrected value; other out-of-range fields
                                // leave their box at its previous value.
                                numContrast.Value = 100;
                                ValuesChanged = true;
                                break;
                            case "numSaturation":
                                paramname = saturationLabel.Text;
                                break;
                            case "numAcutance":
                                paramname = acutanceLabel.Text;
                                break;
                            case "numHue":
                                paramname = hueLabel.Text;
                                break;
                        }
                        ExceptionManager.Publish(new ImageSettingsOutOfRangeException(paramname, rngExc));
                    }

                    InitMode = false;

					// DisableInput takes the enabled state, so true here turns the image controls
					// and the OK and default buttons on.
					DisableInput(true);
				}
				else
				{
					DisableInput(false);
					// Missing settings without an exception disable input and throw with an empty
					// message.
					throw new CameraParamsReceptionException(this.camera.conString, "ImageSettings", "");
				}
				// Hue is hidden for models matched by In and acutance for all others, so only one
				// of the two is shown; the flow layout skips the hidden panel.
				if (camera.CamModel.In(BCamModels.B2970Megapixel)){
					huePanel.Visible = false;
				}
				else
				{
					acutancePanel.Visible = false;
					
				}
				// SynchronizingObject makes Elapsed run on the UI thread, so the handler can touch
				// controls and fields without locking.
				UpdateImageSettingsTimer.SynchronizingObject = this;
				UpdateImageSettingsTimer.Interval=250;
				UpdateImageSettingsTimer.Elapsed+=new ElapsedEventHandler(UpdateImageSettingsTimer_Elapsed);
				UpdateImageSettingsTimer.Start();
			}
			else
			{
				DisableInput(false);
				MainTabControl.TabPages.RemoveAt(1);
			}
		}
		/// <summary>
		/// The timer stops itself first and restarts in finally, so a slow save never overlaps the
		/// next tick; edits made within one 250 ms interval go out as a single send.
		/// </summary>
		private void UpdateImageSettingsTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			UpdateImageSettingsTimer.Stop();
			try
			{
				//если пользватель изменил настройки в контролах - применяем их к камере
				if (ValuesChanged && !closing)
					if (this.OnSaveSettingsNeeded(currentImageSettings, SettingsCategory.ImageOptions, null, SaveSettingsFinish))
						ValuesChanged = false;

				if(LensValuesChanged && !closing)
				{
					// Cleared before sending, so a failure in LensControlChanged is published but
					// not retried until the next edit.
					LensValuesChanged=false;
					LensControlChanged();
				}
			}
			catch (Exception exc)
			{
				// Send errors are published rather than thrown, so the timer keeps running.
				ExceptionManager.Publish(new CameraParamsSetException(camera.conString, "ImageSettings", exc));
			}
			finally
			{
				if (!closing)
					UpdateImageSettingsTimer.Start();
			}
		}
		/// <summary>
		/// Callback passed with timer saves; if an OK or Cancel save was refused, it sends that
		/// pending set without a callback of its own.
		/// </summary>
		private void SaveSettingsFinish()
		{
			if (waitingImageSettings != null)
				this.OnSaveSettingsNeeded(waitingImageSettings, SettingsCategory.ImageOptions, null, null);
		}
		/// <summary>
		/// Takes the enabled state: true enables, false disables. Only image controls and the OK
		/// and default buttons are touched; lens tab controls keep their state.
		/// </summary>
		private void DisableInput(bool Enable)
		{
			this.trackBrightness.Enabled = Enable;
			this.trackContrast.Enabled = Enable;
			this.trackAcutance.Enabled = Enable;
			this.trackHue.Enabled = Enable;
			this.trackSaturation.Enabled = Enable;

			this.numBrightnes.Enabled = Enable;
			this.numContrast.Enabled = Enable;
			this.numSaturation.Enabled = Enable;
			numAcutance.Enabled = Enable;
			numHue.Enabled = Enable;

			this.btOk.Enabled = Enable;
			this.btDefaultImageSet.Enabled = Enable;
		}

		/// <summary>
		/// Runs for every close path. Unless OK set dr, it restores the backed-up lens
		/// configuration and, when any of the thirteen compared fields differs, resends the initial
		/// image options, keeping them pending if the send is refused.
		/// </summary>
		private void ImageSettingsForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			closing = true;
			UpdateImageSettingsTimer.Stop();
			// dr starts as Cancel, so closing from the title bar also reverts.
			if (this.dr == DialogResult.Cancel)
			{
				try
				{
					if (backLensConfig != null)
						camera.SetLensControlConfig(backLensConfig);
					if (initImageSettings != null && currentImageSettings != null)
					{
						if (initImageSettings.Acutance != currentImageSettings.Acutance ||
							initImageSettings.Brightness != currentImageSettings.Brightness ||
							initImageSettings.Contrast != currentImageSettings.Contrast ||
							initImageSettings.Flip != currentImageSettings.Flip ||
							initImageSettings.Gamma != currentImageSettings.Gamma ||
							initImageSettings.Hue != currentImageSettings.Hue ||
							initImageSettings.IrLightingType != currentImageSettings.IrLightingType ||
							initImageSettings.Mirror != currentImageSettings.Mirror ||
							initImageSettings.PowerFreq != currentImageSettings.PowerFreq ||
							initImageSettings.Saturation != currentImageSettings.Saturation ||
							initImageSettings.WBBlue != currentImageSettings.WBBlue ||
							initImageSettings.WBGreen != currentImageSettings.WBGreen ||
							initImageSettings.WBRed != currentImageSettings.WBRed)
						{
							if (!this.OnSaveSettingsNeeded(initImageSettings, SettingsCategory.ImageOptions, null, null))
								waitingImageSettings = initImageSettings;
						}
					}
				}
				catch (Exception exc)
				{
					// Restore failures are rethrown, wrapped, from inside FormClosing.
					throw new CameraParamsSetException(camera.conString, "ImageSettings", exc);
				}
			}
		}

		private void btOk_Click(object sender, System.EventArgs e)
		{

			// The timer is stopped first so no tick can send the same options between this send
			// and Close.
			UpdateImageSettingsTimer.Stop();
			if (ValuesChanged)
			{

				// A refused save keeps the options pending for SaveSettingsFinish.
				if (!this.OnSaveSettingsNeeded(currentImageSettings, SettingsCategory.ImageOptions, null, null))
					waitingImageSettings = currentImageSettings;

			}
			// Setting OK before Close makes FormClosing skip the revert.
			dr = DialogResult.OK;
			this.Close();
		}

		private void btCancel_Click(object sender, System.EventArgs e)
		{
			 
			// FormClosing restores the lens configuration again for this Cancel close.
			if (backLensConfig != null)
            camera.SetLensControlConfig(backLensConfig);
			dr = DialogResult.Cancel;

			this.Close();
		}

        private void btDefaultImageSet_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The camera returns its default options, which replace the working copy; the
                // numeric assignments below then drive their handlers, which update track bars and
                // the new copy and set ValuesChanged, so the timer sends the defaults.
                currentImageSettings = (BSeriesImageOptions)camera.SetDefaultImageSet();
                if (currentImageSettings != null)
                {
					//updateLensTab
					if (curLensConfig != null)
					{
						// Lens controls are refreshed from curLensConfig as held in memory; it is
						// not read again from the camera here.
						InitLensTab();
						CheckTrackAvaliable();
					}

                    this.numBrightnes.Value = currentImageSettings.Brightness;
                    this.numContrast.Value = currentImageSettings.Contrast;
                    numAcutance.Value = currentImageSettings.Acutance;
                    numHue.Value = currentImageSettings.Hue;
                    numSaturation.Value = currentImageSettings.Saturation;
                }
                else
                {
                    this.DisableInput(false);
                    // A null result disables input and is reported through the same wrapped
                    // exception as a failed call.
                    throw new Exception();
                }
            }
            catch (Exception exc)
            {
                throw new CameraParamsSetException(camera.conString, "ImageSettings", exc);
            }
        }

		/// <summary>
		/// Shared by the iris, shutter and exposure radio buttons. Outside InitMode each toggle
		/// sends the full lens configuration at once instead of waiting for the timer, then
		/// refreshes enabled states. A radio switch fires for both the button that clears and the
		/// one that sets, so two sends follow.
		/// </summary>
		private void rbAutoIris_CheckedChanged(object sender, EventArgs e)
		{
			if (!InitMode)
				LensControlChanged();

			CheckTrackAvaliable();
		}
		/// <summary>
		/// Iris steps go straight to the camera and do not pass through curLensConfig.
		/// </summary>
		private void btIrisPlus_Click(object sender, System.EventArgs e)
		{
			if (camera != null)
				camera.LensPlusMinus(true);
		}

		private void btIrisMinus_Click(object sender, System.EventArgs e)
		{
			if (camera != null)
				camera.LensPlusMinus(false);
		}

		private void EnableIrisButtons(bool Enabled)
		{
			btIrisPlus.Enabled = Enabled;
			btIrisMinus.Enabled = Enabled;
		}
		/// <summary>
		/// Check-box counterpart of rbAutoIris_CheckedChanged, shared by AWB, AGC, BLC and slow
		/// shutter.
		/// </summary>
		private void cbAWB_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!InitMode)
				LensControlChanged();

			CheckTrackAvaliable();

		}

		/// <summary>
		/// Copies every lens control into curLensConfig and sends it. Fields holding -1 stay at -1,
		/// so an option the camera does not offer stays marked that way instead of taking a
		/// control's default. Speeds come from the track bars, which the numeric handlers keep in
		/// step, clamped to the track maximum.
		/// </summary>
		private void LensControlChanged()
		{
			if (curLensConfig != null)
			{
				curLensConfig.AWB = cbAWB.Checked;
				curLensConfig.AGC = cbAGC.Checked;
				curLensConfig.BLC = cbBLC.Checked;
				curLensConfig.AutoIrisConfig = rbAutoIris.Checked;
				curLensConfig.AutoShutter = rbAutoShutter.Checked;
				if (curLensConfig.FixedShutterValue != -1)
					curLensConfig.FixedShutterValue=cbExpositionTime.SelectedIndex;
				curLensConfig.ME = rbME.Checked;
				if (curLensConfig.MESpeed != -1)
					curLensConfig.MESpeed = this.trackMESpeed.Value;
				curLensConfig.SlowShutter = cbSlowShutter.Checked;
				if (curLensConfig.SlowShutterSpeed != -1)
					curLensConfig.SlowShutterSpeed = trackSlowShutterSpeed.Value;

				this.camera.SetLensControlConfig(curLensConfig);
			}
		}

		private void InitLensTab()
		{
			// InitMode is raised so the check and radio assignments below do not send the
			// configuration back while it is being shown.
			InitMode = true;
			cbAWB.Checked = curLensConfig.AWB;
			cbAGC.Checked = curLensConfig.AGC;
			cbBLC.Checked = curLensConfig.BLC;
			rbAutoIris.Checked = curLensConfig.AutoIrisConfig;
			rbManualIris.Checked = !rbAutoIris.Checked;

			cbAGC.Enabled = this.curLensConfig.IsAGCSupport;

			//проверяем есть ли видеоконфиги с данными о выдержке - значит камера поддерживает режим ручной выдержки
			if (curLensConfig.FixedShutterValue != -1 || curLensConfig.SlowShutterSpeed != -1 || curLensConfig.MESpeed != -1)
			{
				// The shutter group is shown when at least one of the three shutter values is not
				// -1; values of -1 are skipped so their controls keep designer defaults.
				gbShutter.Visible = true;
				rbME.Checked = curLensConfig.ME;
				rbAE.Checked = !curLensConfig.ME;
				rbAutoShutter.Checked = curLensConfig.AutoShutter;
				rbFixedShutter.Checked = !curLensConfig.AutoShutter;
				cbSlowShutter.Checked = curLensConfig.SlowShutter;
				if(curLensConfig.MESpeed != -1)
				numMESpeed.Value = curLensConfig.MESpeed;
				if (curLensConfig.SlowShutterSpeed != -1)
					numSlowShutterSpeed.Value = curLensConfig.SlowShutterSpeed;
				if (curLensConfig.FixedShutterValue != -1)
					this.cbExpositionTime.SelectedIndex = curLensConfig.FixedShutterValue;

			}
			InitMode = false;

		}

		//определям какие настройки доступны в конкретном конфиге
		private void CheckTrackAvaliable()
		{
			// Options marked -1 have their mode controls disabled, and nothing in this form turns
			// them back on.
			if (curLensConfig.FixedShutterValue == -1)
			{
				rbAutoShutter.Enabled = false;
				rbFixedShutter.Enabled = false;
				cbExpositionTime.Enabled = false;
			}
			if (curLensConfig.MESpeed == -1)
			{
				rbME.Enabled = false;
				rbAE.Enabled = false;
				trackMESpeed.Enabled = false;
				numMESpeed.Enabled = false;
			}
			if (curLensConfig.SlowShutterSpeed == -1)
			{
				cbSlowShutter.Enabled = false;
				trackSlowShutterSpeed.Enabled = false;
				numSlowShutterSpeed.Enabled = false;
			}

			// Speed inputs and the exposure list need both support and the matching mode: MESpeed
			// 20 with rbME unchecked leaves trackMESpeed and numMESpeed disabled until rbME is
			// checked.
			trackMESpeed.Enabled = numMESpeed.Enabled = rbME.Checked && curLensConfig.MESpeed != -1;
			trackSlowShutterSpeed.Enabled = numSlowShutterSpeed.Enabled = cbSlowShutter.Checked && curLensConfig.SlowShutterSpeed != -1;
			cbExpositionTime.Enabled = rbFixedShutter.Checked && curLensConfig.FixedShutterValue != -1;
		}



		private void MainTabControl_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// The default button resets image options only, so it is hidden while the lens tab is
			// shown.
			if (this.MainTabControl.SelectedTab == tpLensControl)
			{
				btDefaultImageSet.Visible = false;
			}
			else
			{
				btDefaultImageSet.Visible = true;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The timer is created in a field initializer rather than added to components, so it
			// is disposed separately here.
			if (disposing)
				UpdateImageSettingsTimer.Dispose();
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Designer layout with resource-driven text and positions. All numeric boxes share
		/// numBrightnes_ValueChanged and all track bars share trackBrightness_ValueChanged, which
		/// dispatch on the Name values set here; image track bars run 0 to 100 and their numeric
		/// boxes 0 to 255.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageSettingsForm));
			this.MainTabControl = new System.Windows.Forms.TabControl();
			this.tpImageSettings = new System.Windows.Forms.TabPage();
			this.imageSettingsFLP = new System.Windows.Forms.FlowLayoutPanel();
			this.brightnessPanel = new System.Windows.Forms.Panel();
			this.brightnessLabel = new System.Windows.Forms.Label();
			this.trackBrightness = new System.Windows.Forms.TrackBar();
			this.numBrightnes = new System.Windows.Forms.NumericUpDown();
			this.contrastPanel = new System.Windows.Forms.Panel();
			this.contrastLabel = new System.Windows.Forms.Label();
			this.trackContrast = new System.Windows.Forms.TrackBar();
			this.numContrast = new System.Windows.Forms.NumericUpDown();
			this.saturationPanel = new System.Windows.Forms.Panel();
			this.saturationLabel = new System.Windows.Forms.Label();
			this.trackSaturation = new System.Windows.Forms.TrackBar();
			this.numSaturation = new System.Windows.Forms.NumericUpDown();
			this.acutancePanel = new System.Windows.Forms.Panel();
			this.acutanceLabel = new System.Windows.Forms.Label();
			this.trackAcutance = new System.Windows.Forms.TrackBar();
			this.numAcutance = new System.Windows.Forms.NumericUpDown();
			this.huePanel = new System.Windows.Forms.Panel();
			this.hueLabel = new System.Windows.Forms.Label();
			this.trackHue = new System.Windows.Forms.TrackBar();
			this.numHue = new System.Windows.Forms.NumericUpDown();
			this.tpLensControl = new System.Windows.Forms.TabPage();
			this.gbShutter = new System.Windows.Forms.GroupBox();
			this.label3 = new System.Windows.Forms.Label();
			this.cbExpositionTime = new System.Windows.Forms.ComboBox();
			this.panel2 = new System.Windows.Forms.Panel();
			this.rbFixedShutter = new System.Windows.Forms.RadioButton();
			this.rbAutoShutter = new System.Windows.Forms.RadioButton();
			this.cbSlowShutter = new System.Windows.Forms.CheckBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.numSlowShutterSpeed = new System.Windows.Forms.NumericUpDown();
			this.numMESpeed = new System.Windows.Forms.NumericUpDown();
			this.trackSlowShutterSpeed = new System.Windows.Forms.TrackBar();
			this.trackMESpeed = new System.Windows.Forms.TrackBar();
			this.panel1 = new System.Windows.Forms.Panel();
			this.rbME = new System.Windows.Forms.RadioButton();
			this.rbAE = new System.Windows.Forms.RadioButton();
			this.cbBLC = new System.Windows.Forms.CheckBox();
			this.cbAGC = new System.Windows.Forms.CheckBox();
			this.cbAWB = new System.Windows.Forms.CheckBox();
			this.gbIrisSettings = new System.Windows.Forms.GroupBox();
			this.rbManualIris = new System.Windows.Forms.RadioButton();
			this.rbAutoIris = new System.Windows.Forms.RadioButton();
			this.btIrisPlus = new System.Windows.Forms.Button();
			this.btIrisMinus = new System.Windows.Forms.Button();
			this.buttonsPanel = new System.Windows.Forms.Panel();
			this.btDefaultImageSet = new System.Windows.Forms.Button();
			this.btOk = new System.Windows.Forms.Button();
			this.btCancel = new System.Windows.Forms.Button();
			this.MainTabControl.SuspendLayout();
			this.tpImageSettings.SuspendLayout();
			this.imageSettingsFLP.SuspendLayout();
			this.brightnessPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numBrightnes)).BeginInit();
			this.contrastPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackContrast)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numContrast)).BeginInit();
			this.saturationPanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackSaturation)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numSaturation)).BeginInit();
			this.acutancePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackAcutance)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numAcutance)).BeginInit();
			this.huePanel.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackHue)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numHue)).BeginInit();
			this.tpLensControl.SuspendLayout();
			this.gbShutter.SuspendLayout();
			this.panel2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSlowShutterSpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numMESpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackSlowShutterSpeed)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.trackMESpeed)).BeginInit();
			this.panel1.SuspendLayout();
			this.gbIrisSettings.SuspendLayout();
			this.buttonsPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// MainTabControl
			// 
			resources.ApplyResources(this.MainTabControl, "MainTabControl");
			this.MainTabControl.Controls.Add(this.tpImageSettings);
			this.MainTabControl.Controls.Add(this.tpLensControl);
			this.MainTabControl.Name = "MainTabControl";
			this.MainTabControl.SelectedIndex = 0;
			this.MainTabControl.SelectedIndexChanged += new System.EventHandler(this.MainTabControl_SelectedIndexChanged);
			// 
			// tpImageSettings
			// 
			resources.ApplyResources(this.tpImageSettings, "tpImageSettings");
			this.tpImageSettings.BackColor = System.Drawing.SystemColors.Control;
			this.tpImageSettings.Controls.Add(this.imageSettingsFLP);
			this.tpImageSettings.Name = "tpImageSettings";
			// 
			// imageSettingsFLP
			// 
			resources.ApplyResources(this.imageSettingsFLP, "imageSettingsFLP");
			this.imageSettingsFLP.Controls.Add(this.brightnessPanel);
			this.imageSettingsFLP.Controls.Add(this.contrastPanel);
			this.imageSettingsFLP.Controls.Add(this.saturationPanel);
			this.imageSettingsFLP.Controls.Add(this.acutancePanel);
			this.imageSettingsFLP.Controls.Add(this.huePanel);
			this.imageSettingsFLP.Name = "imageSettingsFLP";
			// 
			// brightnessPanel
			// 
			resources.ApplyResources(this.brightnessPanel, "brightnessPanel");
			this.brightnessPanel.Controls.Add(this.brightnessLabel);
			this.brightnessPanel.Controls.Add(this.trackBrightness);
			this.brightnessPanel.Controls.Add(this.numBrightnes);
			this.brightnessPanel.Name = "brightnessPanel";
			// 
			// brightnessLabel
			// 
			resources.ApplyResources(this.brightnessLabel, "brightnessLabel");
			this.brightnessLabel.Name = "brightnessLabel";
			// 
			// trackBrightness
			// 
			resources.ApplyResources(this.trackBrightness, "trackBrightness");
			this.trackBrightness.BackColor = System.Drawing.SystemColors.Control;
			this.trackBrightness.Maximum = 100;
			this.trackBrightness.Name = "trackBrightness";
			this.trackBrightness.TabStop = false;
			this.trackBrightness.Tag = "brightness";
			this.trackBrightness.TickFrequency = 4;
			this.trackBrightness.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackBrightness.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
			// 
			// numBrightnes
			// 
			resources.ApplyResources(this.numBrightnes, "numBrightnes");
			this.numBrightnes.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.numBrightnes.Name = "numBrightnes";
			this.numBrightnes.Tag = "brightness";
			this.numBrightnes.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
			// 
			// contrastPanel
			// 
			resources.ApplyResources(this.contrastPanel, "contrastPanel");
			this.contrastPanel.Controls.Add(this.contrastLabel);
			this.contrastPanel.Controls.Add(this.trackContrast);
			this.contrastPanel.Controls.Add(this.numContrast);
			this.contrastPanel.Name = "contrastPanel";
			// 
			// contrastLabel
			// 
			resources.ApplyResources(this.contrastLabel, "contrastLabel");
			this.contrastLabel.Name = "contrastLabel";
			// 
			// trackContrast
			// 
			resources.ApplyResources(this.trackContrast, "trackContrast");
			this.trackContrast.BackColor = System.Drawing.SystemColors.Control;
			this.trackContrast.Maximum = 100;
			this.trackContrast.Name = "trackContrast";
			this.trackContrast.TabStop = false;
			this.trackContrast.Tag = "contrast";
			this.trackContrast.TickFrequency = 4;
			this.trackContrast.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackContrast.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
			// 
			// numContrast
			// 
			resources.ApplyResources(this.numContrast, "numContrast");
			this.numContrast.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.numContrast.Name = "numContrast";
			this.numContrast.Tag = "contrast";
			this.numContrast.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
			// 
			// saturationPanel
			// 
			resources.ApplyResources(this.saturationPanel, "saturationPanel");
			this.saturationPanel.Controls.Add(this.saturationLabel);
			this.saturationPanel.Controls.Add(this.trackSaturation);
			this.saturationPanel.Controls.Add(this.numSaturation);
			this.saturationPanel.Name = "saturationPanel";
			// 
			// saturationLabel
			// 
			resources.ApplyResources(this.saturationLabel, "saturationLabel");
			this.saturationLabel.Name = "saturationLabel";
			// 
			// trackSaturation
			// 
			resources.ApplyResources(this.trackSaturation, "trackSaturation");
			this.trackSaturation.BackColor = System.Drawing.SystemColors.Control;
			this.trackSaturation.Maximum = 100;
			this.trackSaturation.Name = "trackSaturation";
			this.trackSaturation.TabStop = false;
			this.trackSaturation.Tag = "saturation";
			this.trackSaturation.TickFrequency = 4;
			this.trackSaturation.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackSaturation.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
			// 
			// numSaturation
			// 
			resources.ApplyResources(this.numSaturation, "numSaturation");
			this.numSaturation.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.numSaturation.Name = "numSaturation";
			this.numSaturation.Tag = "saturation";
			this.numSaturation.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
			// 
			// acutancePanel
			// 
			resources.ApplyResources(this.acutancePanel, "acutancePanel");
			this.acutancePanel.Controls.Add(this.acutanceLabel);
			this.acutancePanel.Controls.Add(this.trackAcutance);
			this.acutancePanel.Controls.Add(this.numAcutance);
			this.acutancePanel.Name = "acutancePanel";
			// 
			// acutanceLabel
			// 
			resources.ApplyResources(this.acutanceLabel, "acutanceLabel");
			this.acutanceLabel.Name = "acutanceLabel";
			// 
			// trackAcutance
			// 
			resources.ApplyResources(this.trackAcutance, "trackAcutance");
			this.trackAcutance.BackColor = System.Drawing.SystemColors.Control;
			this.trackAcutance.Maximum = 100;
			this.trackAcutance.Name = "trackAcutance";
			this.trackAcutance.TabStop = false;
			this.trackAcutance.Tag = "acutance";
			this.trackAcutance.TickFrequency = 4;
			this.trackAcutance.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackAcutance.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
			// 
			// numAcutance
			// 
			resources.ApplyResources(this.numAcutance, "numAcutance");
			this.numAcutance.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.numAcutance.Name = "numAcutance";
			this.numAcutance.Tag = "acutance";
			this.numAcutance.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
			// 
			// huePanel
			// 
			resources.ApplyResources(this.huePanel, "huePanel");
			this.huePanel.Controls.Add(this.hueLabel);
			this.huePanel.Controls.Add(this.trackHue);
			this.huePanel.Controls.Add(this.numHue);
			this.huePanel.Name = "huePanel";
			// 
			// hueLabel
			// 
			resources.ApplyResources(this.hueLabel, "hueLabel");
			this.hueLabel.Name = "hueLabel";
			// 
			// trackHue
			// 
			resources.ApplyResources(this.trackHue, "trackHue");
			this.trackHue.BackColor = System.Drawing.SystemColors.Control;
			this.trackHue.Maximum = 100;
			this.trackHue.Name = "trackHue";
			this.trackHue.TabStop = false;
			this.trackHue.Tag = "hue";
			this.trackHue.TickFrequency = 4;
			this.trackHue.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackHue.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
			// 
			// numHue
			// 
			resources.ApplyResources(this.numHue, "numHue");
			this.numHue.Maximum = new decimal(new int[] {
			255,
			0,
			0,
			0});
			this.numHue.Name = "numHue";
			this.numHue.Tag = "hue";
			this.numHue.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
			// 
			// tpLensControl
			// 
			resources.ApplyResources(this.tpLensControl, "tpLensControl");
			this.tpLensControl.BackColor = System.Drawing.SystemColors.Control;
			this.tpLensControl.Controls.Add(this.gbShutter);
			this.tpLensControl.Controls.Add(this.cbBLC);
			this.tpLensControl.Controls.Add(this.cbAGC);
			this.tpLensControl.Controls.Add(this.cbAWB);
			this.tpLensControl.Controls.Add(this.gbIrisSettings);
			this.tpLensControl.Name = "tpLensControl";
			// 
			// gbShutter
			// 
			resources.ApplyResources(this.gbShutter, "gbShutter");
			this.gbShutter.Controls.Add(this.label3);
			this.gbShutter.Controls.Add(this.cbExpositionTime);
			this.gbShutter.Controls.Add(this.panel2);
			this.gbShutter.Controls.Add(this.cbSlowShutter);
			this.gbShutter.Controls.Add(this.label2);
			this.gbShutter.Controls.Add(this.label1);
			this.gbShutter.Controls.Add(this.numSlowShutterSpeed);
			this.gbShutter.Controls.Add(this.numMESpeed);
			this.gbShutter.Controls.Add(this.trackSlowShutterSpeed);
			this.gbShutter.Controls.Add(this.trackMESpeed);
			this.gbShutter.Controls.Add(this.panel1);
			this.gbShutter.Name = "gbShutter";
			this.gbShutter.TabStop = false;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// cbExpositionTime
			// 
			resources.ApplyResources(this.cbExpositionTime, "cbExpositionTime");
			this.cbExpositionTime.FormattingEnabled = true;
			this.cbExpositionTime.Items.AddRange(new object[] {
			resources.GetString("cbExpositionTime.Items"),
			resources.GetString("cbExpositionTime.Items1"),
			resources.GetString("cbExpositionTime.Items2"),
			resources.GetString("cbExpositionTime.Items3"),
			resources.GetString("cbExpositionTime.Items4"),
			resources.GetString("cbExpositionTime.Items5"),
			resources.GetString("cbExpositionTime.Items6"),
			resources.GetString("cbExpositionTime.Items7"),
			resources.GetString("cbExpositionTime.Items8"),
			resources.GetString("cbExpositionTime.Items9"),
			resources.GetString("cbExpositionTime.Items10")});
			this.cbExpositionTime.Name = "cbExpositionTime";
			// 
			// panel2
			// 
			resources.ApplyResources(this.panel2, "panel2");
			this.panel2.Controls.Add(this.rbFixedShutter);
			this.panel2.Controls.Add(this.rbAutoShutter);
			this.panel2.Name = "panel2";
			// 
			// rbFixedShutter
			// 
			resources.ApplyResources(this.rbFixedShutter, "rbFixedShutter");
			this.rbFixedShutter.Name = "rbFixedShutter";
			this.rbFixedShutter.TabStop = true;
			this.rbFixedShutter.UseVisualStyleBackColor = true;
			this.rbFixedShutter.CheckedChanged += new System.EventHandler(this.rbAutoIris_CheckedChanged);
			// 
			// rbAutoShutter
			// 
			resources.ApplyResources(this.rbAutoShutter, "rbAutoShutter");
			this.rbAutoShutter.Name = "rbAutoShutter";
			this.rbAutoShutter.TabStop = true;
			this.rbAutoShutter.UseVisualStyleBackColor = true;
			this.rbAutoShutter.CheckedChanged += new System.EventHandler(this.rbAutoIris_CheckedChanged);
			// 
			// cbSlowShutter
			// 
			resources.ApplyResources(this.cbSlowShutter, "cbSlowShutter");
			this.cbSlowShutter.Name = "cbSlowShutter";
			this.cbSlowShutter.UseVisualStyleBackColor = true;
			this.cbSlowShutter.CheckedChanged += new System.EventHandler(this.cbAWB_CheckedChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// numSlowShutterSpeed
			// 
			resources.ApplyResources(this.numSlowShutterSpeed, "numSlowShutterSpeed");
			this.numSlowShutterSpeed.Name = "numSlowShutterSpeed";
			this.numSlowShutterSpeed.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
			// 
			// numMESpeed
			// 
			resources.ApplyResources(this.numMESpeed, "numMESpeed");
			this.numMESpeed.Name = "numMESpeed";
			this.numMESpeed.ValueChanged += new System.EventHandler(this.numBrightnes_ValueChanged);
			// 
			// trackSlowShutterSpeed
			// 
			resources.ApplyResources(this.trackSlowShutterSpeed, "trackSlowShutterSpeed");
			this.trackSlowShutterSpeed.BackColor = System.Drawing.SystemColors.Control;
			this.trackSlowShutterSpeed.Maximum = 100;
			this.trackSlowShutterSpeed.Name = "trackSlowShutterSpeed";
			this.trackSlowShutterSpeed.TabStop = false;
			this.trackSlowShutterSpeed.TickFrequency = 4;
			this.trackSlowShutterSpeed.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackSlowShutterSpeed.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
			// 
			// trackMESpeed
			// 
			resources.ApplyResources(this.trackMESpeed, "trackMESpeed");
			this.trackMESpeed.BackColor = System.Drawing.SystemColors.Control;
			this.trackMESpeed.Maximum = 100;
			this.trackMESpeed.Name = "trackMESpeed";
			this.trackMESpeed.TabStop = false;
			this.trackMESpeed.TickFrequency = 4;
			this.trackMESpeed.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
			this.trackMESpeed.ValueChanged += new System.EventHandler(this.trackBrightness_ValueChanged);
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.rbME);
			this.panel1.Controls.Add(this.rbAE);
			this.panel1.Name = "panel1";
			// 
			// rbME
			// 
			resources.ApplyResources(this.rbME, "rbME");
			this.rbME.Name = "rbME";
			this.rbME.TabStop = true;
			this.rbME.UseVisualStyleBackColor = true;
			this.rbME.CheckedChanged += new System.EventHandler(this.rbAutoIris_CheckedChanged);
			// 
			// rbAE
			// 
			resources.ApplyResources(this.rbAE, "rbAE");
			this.rbAE.Name = "rbAE";
			this.rbAE.TabStop = true;
			this.rbAE.UseVisualStyleBackColor = true;
			this.rbAE.CheckedChanged += new System.EventHandler(this.rbAutoIris_CheckedChanged);
			// 
			// cbBLC
			// 
			resources.ApplyResources(this.cbBLC, "cbBLC");
			this.cbBLC.Name = "cbBLC";
			this.cbBLC.UseVisualStyleBackColor = true;
			this.cbBLC.CheckedChanged += new System.EventHandler(this.cbAWB_CheckedChanged);
			// 
			// cbAGC
			// 
			resources.ApplyResources(this.cbAGC, "cbAGC");
			this.cbAGC.Name = "cbAGC";
			this.cbAGC.UseVisualStyleBackColor = true;
			this.cbAGC.CheckedChanged += new System.EventHandler(this.cbAWB_CheckedChanged);
			// 
			// cbAWB
			// 
			resources.ApplyResources(this.cbAWB, "cbAWB");
			this.cbAWB.Name = "cbAWB";
			this.cbAWB.UseVisualStyleBackColor = true;
			this.cbAWB.CheckedChanged += new System.EventHandler(this.cbAWB_CheckedChanged);
			// 
			// gbIrisSettings
			// 
			resources.ApplyResources(this.gbIrisSettings, "gbIrisSettings");
			this.gbIrisSettings.Controls.Add(this.rbManualIris);
			this.gbIrisSettings.Controls.Add(this.rbAutoIris);
			this.gbIrisSettings.Controls.Add(this.btIrisPlus);
			this.gbIrisSettings.Controls.Add(this.btIrisMinus);
			this.gbIrisSettings.Name = "gbIrisSettings";
			this.gbIrisSettings.TabStop = false;
			// 
			// rbManualIris
			// 
			resources.ApplyResources(this.rbManualIris, "rbManualIris");
			this.rbManualIris.Name = "rbManualIris";
			this.rbManualIris.TabStop = true;
			this.rbManualIris.UseVisualStyleBackColor = true;
			this.rbManualIris.CheckedChanged += new System.EventHandler(this.rbAutoIris_CheckedChanged);
			// 
			// rbAutoIris
			// 
			resources.ApplyResources(this.rbAutoIris, "rbAutoIris");
			this.rbAutoIris.Name = "rbAutoIris";
			this.rbAutoIris.TabStop = true;
			this.rbAutoIris.UseVisualStyleBackColor = true;
			this.rbAutoIris.CheckedChanged += new System.EventHandler(this.rbAutoIris_CheckedChanged);
			// 
			// btIrisPlus
			// 
			resources.ApplyResources(this.btIrisPlus, "btIrisPlus");
			this.btIrisPlus.Name = "btIrisPlus";
			this.btIrisPlus.UseVisualStyleBackColor = true;
			this.btIrisPlus.Click += new System.EventHandler(this.btIrisPlus_Click);
			// 
			// btIrisMinus
			// 
			resources.ApplyResources(this.btIrisMinus, "btIrisMinus");
			this.btIrisMinus.Name = "btIrisMinus";
			this.btIrisMinus.UseVisualStyleBackColor = true;
			this.btIrisMinus.Click += new System.EventHandler(this.btIrisMinus_Click);
			// 
			// buttonsPanel
			// 
			resources.ApplyResources(this.buttonsPanel, "buttonsPanel");
			this.buttonsPanel.Controls.Add(this.btDefaultImageSet);
			this.buttonsPanel.Controls.Add(this.btOk);
			this.buttonsPanel.Controls.Add(this.btCancel);
			this.buttonsPanel.Name = "buttonsPanel";
			// 
			// btDefaultImageSet
			// 
			resources.ApplyResources(this.btDefaultImageSet, "btDefaultImageSet");
			this.btDefaultImageSet.Name = "btDefaultImageSet";
			this.btDefaultImageSet.UseVisualStyleBackColor = true;
			this.btDefaultImageSet.Click += new System.EventHandler(this.btDefaultImageSet_Click);
			// 
			// btOk
			// 
			resources.ApplyResources(this.btOk, "btOk");
			this.btOk.Name = "btOk";
			this.btOk.UseVisualStyleBackColor = true;
			this.btOk.Click += new System.EventHandler(this.btOk_Click);
			// 
			// btCancel
			// 
			resources.ApplyResources(this.btCancel, "btCancel");
			this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btCancel.Name = "btCancel";
			this.btCancel.UseVisualStyleBackColor = true;
			this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
			// 
			// ImageSettingsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.buttonsPanel);
			this.Controls.Add(this.MainTabControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ImageSettingsForm";
			this.TopMost = true;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ImageSettingsForm_FormClosing);
			this.Load += new System.EventHandler(this.ImageSettingsForm_Load);
			this.MainTabControl.ResumeLayout(false);
			this.tpImageSettings.ResumeLayout(false);
			this.tpImageSettings.PerformLayout();
			this.imageSettingsFLP.ResumeLayout(false);
			this.imageSettingsFLP.PerformLayout();
			this.brightnessPanel.ResumeLayout(false);
			this.brightnessPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackBrightness)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numBrightnes)).EndInit();
			this.contrastPanel.ResumeLayout(false);
			this.contrastPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackContrast)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numContrast)).EndInit();
			this.saturationPanel.ResumeLayout(false);
			this.saturationPanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackSaturation)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numSaturation)).EndInit();
			this.acutancePanel.ResumeLayout(false);
			this.acutancePanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackAcutance)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numAcutance)).EndInit();
			this.huePanel.ResumeLayout(false);
			this.huePanel.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.trackHue)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numHue)).EndInit();
			this.tpLensControl.ResumeLayout(false);
			this.tpLensControl.PerformLayout();
			this.gbShutter.ResumeLayout(false);
			this.gbShutter.PerformLayout();
			this.panel2.ResumeLayout(false);
			this.panel2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numSlowShutterSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numMESpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackSlowShutterSpeed)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.trackMESpeed)).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.gbIrisSettings.ResumeLayout(false);
			this.gbIrisSettings.PerformLayout();
			this.buttonsPanel.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion
	}
}
