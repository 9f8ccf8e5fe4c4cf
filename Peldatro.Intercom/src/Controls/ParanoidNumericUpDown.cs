using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.Intercom.Controls
{
	/// <summary>
	/// A NumericUpDown that reports through ValueChanged on every text edit, not only when editing
	/// ends.
	/// </summary>
	public class ParanoidNumericUpDown : NumericUpDown
	{
        public ParanoidNumericUpDown()
            : base()
        {
            InitializeComponent();
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);

            this.Validate();

            // Raised for every text change, also when Value stays the same, so listeners see each
            // keystroke and must tolerate repeated values.
            OnValueChanged(EventArgs.Empty);
        }

        #region Component Designer generated code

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

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // ParanoidNumericUpDown
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ParanoidNumericUpDown";
            this.Size = new System.Drawing.Size(60, 25);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
