namespace Peldatro.Camera
{
	partial class WasherOptionsGUI
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WasherOptionsGUI));
            this.tableLayoutPanel4 = new System.Windows.Forms.TableLayoutPanel();
            this.cbWasherActive = new System.Windows.Forms.CheckBox();
            this.panelWasherOptions = new System.Windows.Forms.TableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.washerInterval_NumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.washerNumber_NumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.washerDuration_NumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.washerDelay_NumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label9 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.preset_comboBox = new System.Windows.Forms.ComboBox();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.label14 = new System.Windows.Forms.Label();
            this.wiperDuration_NumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.wiperDelay_NumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.label13 = new System.Windows.Forms.Label();
            this.tableLayoutPanel4.SuspendLayout();
            this.panelWasherOptions.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.washerInterval_NumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerNumber_NumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerDuration_NumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerDelay_NumericUpDown)).BeginInit();
            this.tableLayoutPanel3.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wiperDuration_NumericUpDown)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.wiperDelay_NumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // tableLayoutPanel4
            // 
            resources.ApplyResources(this.tableLayoutPanel4, "tableLayoutPanel4");
            this.tableLayoutPanel4.Controls.Add(this.cbWasherActive, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.panelWasherOptions, 0, 1);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            // 
            // cbWasherActive
            // 
            resources.ApplyResources(this.cbWasherActive, "cbWasherActive");
            this.cbWasherActive.Name = "cbWasherActive";
            this.cbWasherActive.UseVisualStyleBackColor = true;
            this.cbWasherActive.CheckedChanged += new System.EventHandler(this.cbWasherActive_CheckedChanged);
            // 
            // panelWasherOptions
            // 
            resources.ApplyResources(this.panelWasherOptions, "panelWasherOptions");
            this.panelWasherOptions.Controls.Add(this.groupBox2, 0, 1);
            this.panelWasherOptions.Controls.Add(this.tableLayoutPanel3, 0, 0);
            this.panelWasherOptions.Controls.Add(this.groupBox3, 0, 2);
            this.panelWasherOptions.Name = "panelWasherOptions";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.tableLayoutPanel2);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
            this.tableLayoutPanel2.Controls.Add(this.washerInterval_NumericUpDown, 1, 3);
            this.tableLayoutPanel2.Controls.Add(this.washerNumber_NumericUpDown, 1, 2);
            this.tableLayoutPanel2.Controls.Add(this.washerDuration_NumericUpDown, 1, 1);
            this.tableLayoutPanel2.Controls.Add(this.washerDelay_NumericUpDown, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.label9, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.label11, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.label12, 0, 2);
            this.tableLayoutPanel2.Controls.Add(this.label10, 0, 3);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // washerInterval_NumericUpDown
            // 
            resources.ApplyResources(this.washerInterval_NumericUpDown, "washerInterval_NumericUpDown");
            this.washerInterval_NumericUpDown.DecimalPlaces = 1;
            this.washerInterval_NumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerInterval_NumericUpDown.Maximum = new decimal(new int[] {
            60000,
            0,
            0,
            0});
            this.washerInterval_NumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerInterval_NumericUpDown.Name = "washerInterval_NumericUpDown";
            this.washerInterval_NumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // washerNumber_NumericUpDown
            // 
            resources.ApplyResources(this.washerNumber_NumericUpDown, "washerNumber_NumericUpDown");
            this.washerNumber_NumericUpDown.Maximum = new decimal(new int[] {
            10,
            0,
            0,
            0});
            this.washerNumber_NumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.washerNumber_NumericUpDown.Name = "washerNumber_NumericUpDown";
            this.washerNumber_NumericUpDown.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
            // 
            // washerDuration_NumericUpDown
            // 
            resources.ApplyResources(this.washerDuration_NumericUpDown, "washerDuration_NumericUpDown");
            this.washerDuration_NumericUpDown.DecimalPlaces = 1;
            this.washerDuration_NumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerDuration_NumericUpDown.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.washerDuration_NumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerDuration_NumericUpDown.Name = "washerDuration_NumericUpDown";
            this.washerDuration_NumericUpDown.Value = new decimal(new int[] {
            5,
            0,
            0,
            65536});
            // 
            // washerDelay_NumericUpDown
            // 
            resources.ApplyResources(this.washerDelay_NumericUpDown, "washerDelay_NumericUpDown");
            this.washerDelay_NumericUpDown.DecimalPlaces = 1;
            this.washerDelay_NumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.washerDelay_NumericUpDown.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.washerDelay_NumericUpDown.Minimum = new decimal(new int[] {
            25,
            0,
            0,
            65536});
            this.washerDelay_NumericUpDown.Name = "washerDelay_NumericUpDown";
            this.washerDelay_NumericUpDown.Value = new decimal(new int[] {
            25,
            0,
            0,
            65536});
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.label11.Name = "label11";
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.label12.Name = "label12";
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.label10.Name = "label10";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this.preset_comboBox, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this.label8, 0, 0);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // preset_comboBox
            // 
            resources.ApplyResources(this.preset_comboBox, "preset_comboBox");
            this.preset_comboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.preset_comboBox.FormattingEnabled = true;
            this.preset_comboBox.Name = "preset_comboBox";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.label14, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.wiperDuration_NumericUpDown, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.wiperDelay_NumericUpDown, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.label13, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // label14
            // 
            resources.ApplyResources(this.label14, "label14");
            this.label14.Name = "label14";
            // 
            // wiperDuration_NumericUpDown
            // 
            resources.ApplyResources(this.wiperDuration_NumericUpDown, "wiperDuration_NumericUpDown");
            this.wiperDuration_NumericUpDown.DecimalPlaces = 1;
            this.wiperDuration_NumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.wiperDuration_NumericUpDown.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.wiperDuration_NumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.wiperDuration_NumericUpDown.Name = "wiperDuration_NumericUpDown";
            this.wiperDuration_NumericUpDown.Value = new decimal(new int[] {
            15,
            0,
            0,
            65536});
            // 
            // wiperDelay_NumericUpDown
            // 
            resources.ApplyResources(this.wiperDelay_NumericUpDown, "wiperDelay_NumericUpDown");
            this.wiperDelay_NumericUpDown.DecimalPlaces = 1;
            this.wiperDelay_NumericUpDown.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.wiperDelay_NumericUpDown.Maximum = new decimal(new int[] {
            600000,
            0,
            0,
            0});
            this.wiperDelay_NumericUpDown.Minimum = new decimal(new int[] {
            25,
            0,
            0,
            65536});
            this.wiperDelay_NumericUpDown.Name = "wiperDelay_NumericUpDown";
            this.wiperDelay_NumericUpDown.Value = new decimal(new int[] {
            3,
            0,
            0,
            0});
            // 
            // label13
            // 
            resources.ApplyResources(this.label13, "label13");
            this.label13.Name = "label13";
            // 
            // WasherOptionsGUI
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel4);
            this.Name = "WasherOptionsGUI";
            this.tableLayoutPanel4.ResumeLayout(false);
            this.tableLayoutPanel4.PerformLayout();
            this.panelWasherOptions.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.washerInterval_NumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerNumber_NumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerDuration_NumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.washerDelay_NumericUpDown)).EndInit();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.wiperDuration_NumericUpDown)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.wiperDelay_NumericUpDown)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

	    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
	    private System.Windows.Forms.CheckBox cbWasherActive;
	    private System.Windows.Forms.TableLayoutPanel panelWasherOptions;
	    private System.Windows.Forms.GroupBox groupBox2;
	    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
	    private System.Windows.Forms.NumericUpDown washerInterval_NumericUpDown;
	    private System.Windows.Forms.NumericUpDown washerNumber_NumericUpDown;
	    private System.Windows.Forms.NumericUpDown washerDuration_NumericUpDown;
	    private System.Windows.Forms.NumericUpDown washerDelay_NumericUpDown;
	    private System.Windows.Forms.Label label9;
	    private System.Windows.Forms.Label label11;
	    private System.Windows.Forms.Label label12;
	    private System.Windows.Forms.Label label10;
	    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
	    private System.Windows.Forms.ComboBox preset_comboBox;
	    private System.Windows.Forms.Label label8;
	    private System.Windows.Forms.GroupBox groupBox3;
	    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
	    private System.Windows.Forms.Label label14;
	    private System.Windows.Forms.NumericUpDown wiperDuration_NumericUpDown;
	    private System.Windows.Forms.NumericUpDown wiperDelay_NumericUpDown;
	    private System.Windows.Forms.Label label13;
	}
}
