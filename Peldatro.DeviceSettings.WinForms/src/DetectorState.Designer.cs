namespace Peldatro.DeviceSettings.WinForms
{
	partial class DetectorState
    {
		/// <summary> 
		/// Обязательная переменная конструктора.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Освободить все используемые ресурсы.
		/// </summary>
		/// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Код, автоматически созданный конструктором компонентов

		/// <summary> 
		/// Требуемый метод для поддержки конструктора — не изменяйте 
		/// содержимое этого метода с помощью редактора кода.
		/// </summary>
		private void InitializeComponent()
        {
			this.cbDetectorState = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// cbDetectorState
			// 
			this.cbDetectorState.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDetectorState.FormattingEnabled = true;
			this.cbDetectorState.Location = new System.Drawing.Point(0, 0);
			this.cbDetectorState.Name = "cbDetectorState";
			this.cbDetectorState.Size = new System.Drawing.Size(121, 21);
			this.cbDetectorState.TabIndex = 0;
			this.cbDetectorState.SelectionChangeCommitted += new System.EventHandler(this.cbDetectorState_SelectionChangeCommitted);
			// 
			// DetectorState
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.cbDetectorState);
			this.Name = "DetectorState";
			this.Size = new System.Drawing.Size(121, 21);
			this.ResumeLayout(false);

        }
		#endregion
		private System.Windows.Forms.ComboBox cbDetectorState;
	}
}
