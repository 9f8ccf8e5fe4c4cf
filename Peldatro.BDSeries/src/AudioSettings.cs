/*
 * Builds a codec drop-down from the codec names a device reports, preselects the current format
 * and bitrate, and turns the chosen label back into a StreamFormat and bitrate. LoadAudioFormats
 * fills the list, SetControls picks the selection, and the two getters parse the selected label.
 * The label text is therefore the contract between them: the format is found by substring and the
 * bitrate by fixed character offsets. Changed compares the current index with a snapshot taken at
 * the end of LoadAudioFormats, so it only has meaning after that call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Peldatro.AudioVideoFormats;

namespace Peldatro.BDSeries
{
	public class AudioSettings : UserControl
	{
		/// <summary>
		/// Label groups appended per reported codec. Each G.726 and PCM label carries its bitrate
		/// in parentheses, and GetAudioBitrate reads it back by position, so changing the text or
		/// the digit count breaks that parsing.
		/// </summary>
		private static object[] G711 =  new object[]{ "G.711 (ulaw)", "G.711 (alaw)" };

		private static object[] G726 =  new object[]{ "G.726 (16000)",
                                                      "G.726 (24000)",
                                                      "G.726 (32000)",
                                                      "G.726 (40000)" };

		private static object[] PCM =  new object[]{ "PCM (128000)", 
                                                      "PCM (256000)",
                                                      "PCM (384000)",
                                                      "PCM (768000)"  };

		private static object[] AAC = new object[]{ "AAC" };

		private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Selection index recorded once loading finishes; it is 0 until LoadAudioFormats runs.
        /// </summary>
        int initialIndex;

        public bool Changed
        {
            get
            {
                return initialIndex != cbAudioFormat.SelectedIndex;
            }
        }


		#region Windows Form Designer generated code

		private System.Windows.Forms.Label label2;
		public System.Windows.Forms.ComboBox cbAudioFormat;

		
		public AudioSettings()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AudioSettings));
            this.cbAudioFormat = new System.Windows.Forms.ComboBox();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // cbAudioFormat
            // 
            resources.ApplyResources(this.cbAudioFormat, "cbAudioFormat");
            this.cbAudioFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbAudioFormat.FormattingEnabled = true;
            this.cbAudioFormat.Name = "cbAudioFormat";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // AudioSettings
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.cbAudioFormat);
            this.Controls.Add(this.label2);
            this.Name = "AudioSettings";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion


        /// <summary>
        /// Appends the labels for each recognised codec name to whatever the list already holds,
        /// then selects the current setting. Names must match exactly and in lower case; unknown
        /// names are skipped, and a repeated name adds its labels twice.
        /// </summary>
        public void LoadAudioFormats(List<string> AudioCodecs, StreamFormat streamFormat, uint audioBitrate)
        {        
            foreach (string s in AudioCodecs)
            {
                if (s == "g711")
                {
                    this.cbAudioFormat.Items.AddRange(G711);
                }
                else if (s == "g726")
                {
                    this.cbAudioFormat.Items.AddRange(G726);
                }
                else if (s == "pcm")
                {
                    this.cbAudioFormat.Items.AddRange(PCM);
                }
                else if (s == "aac")
                {
                    this.cbAudioFormat.Items.AddRange(AAC);
                }
            }

            SetControls(streamFormat, audioBitrate);

            initialIndex = cbAudioFormat.SelectedIndex;
        }

        private void SetControls(StreamFormat format, uint audioBitrate)
        {
            // SelectedItem is matched by string value, so a bitrate with no label changes nothing;
            // for example, PCM at 64000 builds "PCM (64000)", which matches no item, and the
            // fallback below then acts.
            switch (format)
            {
                default:
                case StreamFormat.NONE:
                    break;
                case StreamFormat.PCMA:
                    cbAudioFormat.SelectedItem = "G.711 (alaw)";
                    break;
                case StreamFormat.PCMU:
                    cbAudioFormat.SelectedItem = "G.711 (ulaw)";
                    break;
                case StreamFormat.PCM:
                    cbAudioFormat.SelectedItem = "PCM (" + audioBitrate.ToString() + ")";
                    break;
                case StreamFormat.G726:
                    cbAudioFormat.SelectedItem = "G.726 (" + audioBitrate.ToString() + ")";
                    break;
                case StreamFormat.AAC:
                    cbAudioFormat.SelectedItem = "AAC";
                    break;
            }

            // Falls back to the first entry so that a selection exists whenever the list has
            // items.
            if(cbAudioFormat.SelectedIndex == -1 && cbAudioFormat.Items.Count > 0)
            {
                cbAudioFormat.SelectedIndex = 0;
            }
            // An empty list gets one disabled placeholder, selected, so both getters still find a
            // SelectedItem.
            if (cbAudioFormat.Items.Count < 1)
            {
                cbAudioFormat.Items.Add(Messages.NotSupported);
                cbAudioFormat.SelectedIndex = 0;
                cbAudioFormat.Enabled = false;
            }
        }
        public StreamFormat GetAudioAudioFormat()
        {
            StreamFormat streamFormat = StreamFormat.NONE;
            // The G.711 labels are told apart by their law suffix. A label that matches none of
            // these tests gives NONE.
            string str = cbAudioFormat.SelectedItem.ToString();
            if (str.Contains("ulaw"))
            {
                streamFormat = StreamFormat.PCMU;
            }
            else if (str.Contains("alaw"))
            {
                streamFormat = StreamFormat.PCMA;
            }
            else if (str.Contains("G.726"))
            {
                streamFormat = StreamFormat.G726;
            }
            else if (str.Contains("PCM"))
            {
                streamFormat = StreamFormat.PCM;
            }
            else if (str.Contains("AAC"))
            {
                streamFormat = StreamFormat.AAC;
            }
            return streamFormat;
        }
        public uint GetAudioBitrate()
        {
            uint audioBitrate = 0;
            string str = cbAudioFormat.SelectedItem.ToString();
            if (str.Contains("G.726"))
            {
                // For "G.726 (32000)", the five characters starting at index 7 are "32000".
                audioBitrate = Convert.ToUInt32(((string)cbAudioFormat.SelectedItem).Substring(7, 5));   
            }
            else if(str.Contains("PCM"))
            {
                // For "PCM (384000)", the six characters starting at index 5 are "384000"; every
                // PCM label has six digits.
                audioBitrate = Convert.ToUInt32(((string) cbAudioFormat.SelectedItem).Substring(5, 6));   
            }
            else if (str.Contains("AAC"))
            {
                // The AAC label holds no bitrate, so a fixed value is returned. G.711 and any
                // other label give 0.
                audioBitrate = 128000;
            }
            return audioBitrate;
        }

        /// <summary>
        /// Reselects without reloading the list and leaves the Changed snapshot untouched.
        /// </summary>
        public void SetDefaultAudioSettings(StreamFormat format, uint bitrate)
        {
            SetControls(format, bitrate); 
        }
    }
}
