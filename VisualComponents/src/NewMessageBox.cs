using System;
using System.Media;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;

namespace VisualComponents
{
	/// <summary>
	/// Окно сообщения
	/// </summary>
	public class NewMessageBox : SmoothShowCloseForm
	{
		/// <summary>
		/// семейство кнопок
		/// </summary>
		private MessageBoxButtons buttons;

		/// <summary>
		/// значок
		/// </summary>
		private MessageBoxIcon icon = MessageBoxIcon.Asterisk;
		/// <summary>
		/// Windows hit-test message, sent to ask which part of the window lies under the pointer.
		/// </summary>
		private const int WM_NCHITTEST = 0x84;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button btnYes;
		private System.Windows.Forms.Label lblMessage;
		private System.Windows.Forms.PictureBox infoPictureBox;
		private System.Windows.Forms.PictureBox errorPictureBox;
		private System.Windows.Forms.PictureBox exclPictureBox;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnNo;
		private System.Windows.Forms.PictureBox questionPictureBox;
		private System.Windows.Forms.FlowLayoutPanel flpButtons;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnRetry;
		private System.Windows.Forms.Panel pIcons;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

		public NewMessageBox()
		{
			//инициализация компонентов
			InitializeComponent();
		}
		/// <summary>
		/// Установка заголовка окна
		/// </summary>
		public string Caption
		{
			// Write-only; the caption is the form's own Text.
			set 
			{
				//установка заголовка окна
				Text = value;
			}
		}
		/// <summary>
		/// Действия после отображения окна
		/// </summary>
		/// <param name="e">аргументы события</param>
		protected override void OnShown(EventArgs e)
		{
			//в зависимости от типа значка
			switch (icon)
			{
				//класса Error
				case MessageBoxIcon.Hand:
					//воспроизвести системный звук
					SystemSounds.Hand.Play();
					//выйти из функции
					break;
				//класса Question
				case MessageBoxIcon.Question:
				//класса Information
				case MessageBoxIcon.Asterisk:
					//воспроизвести системный звук
					SystemSounds.Asterisk.Play();
					//выйти из функции
					break;
				//класса Warning
				case MessageBoxIcon.Exclamation:
					//воспроизвести системный звук
					SystemSounds.Exclamation.Play();
					//выйти из функции
					break;
			}
			//действия по умолчанию
			base.OnShown(e);
		}
		/// <summary>
		/// отображаемый значок
		/// </summary>
		public MessageBoxIcon Icon
		{
			//получить значок
			get { return icon; }
			//установить значок
			set
			{
				//сохранить значок
				icon = value;
				//если левый значок-крестик
				switch (value)
				{
					// Error, Stop and Hand, Information and Asterisk, Warning and Exclamation are
					// the same enum values, so they land in these cases; None shows no picture.
					// Pictures are only made visible here, never hidden, so a second assignment
					// adds to the first.
					case MessageBoxIcon.Hand:
						//Сделать его видимым
						errorPictureBox.Visible = true;
						//выйти из секции
						break;
					//если левый значок-желтое кольцо
					case MessageBoxIcon.Asterisk:
						//Сделать его видимым
						infoPictureBox.Visible = true;
						//выйти из секции
						break;
					//если левый значок-желтый треугольник
					case MessageBoxIcon.Exclamation:
						//Сделать его видимым
						exclPictureBox.Visible = true;
						//выйти из секции
						break;
					//если левый значок-круг со знаком вопроса
					case MessageBoxIcon.Question:
						//Сделать его видимым
						questionPictureBox.Visible = true;
						//выйти из секции
						break;
				}
			}
		}
		/// <summary>
		/// Семейство кнопок
		/// </summary>
		public MessageBoxButtons Buttons
		{
			//Получить семейство кнопок
			get { return buttons; }
			// AbortRetryIgnore matches no case and shows no button. Each button's DialogResult is
			// set in InitializeComponent, so ShowDialog returns the value of the button pressed.
			// Buttons are only shown here, never hidden. AcceptButton is btnYes and CancelButton
			// is btnCancel for every set, so Enter and Escape map to those two buttons only.
			set
			{
				//сохранить семейство кнопок
				buttons = value;
				//в зависимости от значения
				switch (value)
				{
					//кнопки OK
					case MessageBoxButtons.OK:
						//сделать видимой кнопку OK
						btnOK.Visible = true;
						//выйти из секции
						break;
					//кнопки OKCancel
					case MessageBoxButtons.OKCancel:
						//сделать видимыми кнопки OK и Cancel
						btnOK.Visible = true;
						btnCancel.Visible = true;
						//выйти из секции
						break;
					//кнопки YesNo
					case MessageBoxButtons.YesNo:
						//сделать видимыми кнопки Yes и No
						btnYes.Visible = true;
						btnNo.Visible = true;
						//выйти из секции
						break;
					//кнопки YesNoCancel
					case MessageBoxButtons.YesNoCancel:
						//сделать видимыми кнопки Yes, No и Cancel
						btnYes.Visible = true;
						btnNo.Visible = true;
						btnCancel.Visible = true;
						//выйти из секции
						break;
					//кнопки RetryCancel
					case MessageBoxButtons.RetryCancel:
						//сделать видимыми кнопки Retry и Cancel
						btnRetry.Visible = true;
						btnCancel.Visible = true;
						//выйти из секции
						break;
				}
			}	
		}

		/// <summary>
		/// Reads and writes the label directly, so it can be set before the form is shown.
		/// </summary>
		public string MessageText
		{
			get { 
				return this.lblMessage.Text; 
			}
			set
			{
				this.lblMessage.Text = value;
			}
		}

		protected override void WndProc(ref Message message)
		{
			// Leaving Result at zero reports the pointer as over no part of this window, so its
			// caption and sizable border cannot move or resize it. Child controls get their own
			// hit-test messages, so the buttons still respond.
			if (message.Msg == WM_NCHITTEST) return;
			base.WndProc(ref message);
		}

		/// <summary>
		/// Создание и отображение окна сообщения
		/// </summary>
		/// <param name="owner">владелец окна</param>
		/// <param name="text">текст сообщения</param>
		/// <param name="caption">заголовок сообщения</param>
		/// <param name="buttons">семейство отображаемых на окне кнопок</param>
		/// <param name="icon">отображаемый значок</param>
		/// <returns>нажатая кнопка</returns>
		public static DialogResult ShowDialog(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			//создать новый экземпляр окна сообщения
			NewMessageBox messageBox = new NewMessageBox
			{
				//установить текст сообщения
				MessageText = text,
				//установить заголовок сообщения
				Caption = caption,
				//установить семейство кнопок
				Buttons = buttons,
				//установить значок
				Icon = icon,
				TopMost = true
			};
			//отобразить окно
			try
			{
				return messageBox.ShowDialog(owner);
			}
			finally
			{
				messageBox.Dispose();
			}
		}
		/// <summary>
		/// Метод, осуществляющий очистку ресурсов, 
		/// используемых данным системным элементом
		/// </summary>
		/// <param name="disposing">явный запрос на освобождение ресурсов от разработчика</param>
		protected override void Dispose(bool disposing)
		{
			//если заказано освободить ресурсы и контейнер определен
			if (disposing && (components != null))
				//освободить контейнер
				components.Dispose();
			//произвести действия по умолчанию для освобождения ресурсов
			base.Dispose(disposing);
		}
		/// <summary>
		/// Метод, осуществляющий инициализацию формы и компонентов
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(NewMessageBox));
            this.btnYes = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			this.infoPictureBox = new System.Windows.Forms.PictureBox();
			this.errorPictureBox = new System.Windows.Forms.PictureBox();
			this.exclPictureBox = new System.Windows.Forms.PictureBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnNo = new System.Windows.Forms.Button();
			this.questionPictureBox = new System.Windows.Forms.PictureBox();
			this.flpButtons = new System.Windows.Forms.FlowLayoutPanel();
			this.btnRetry = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.pIcons = new System.Windows.Forms.Panel();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			((System.ComponentModel.ISupportInitialize)(this.infoPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.exclPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.questionPictureBox)).BeginInit();
			this.flpButtons.SuspendLayout();
			this.pIcons.SuspendLayout();
			this.tableLayoutPanel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// btnYes
			// 
			this.btnYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			resources.ApplyResources(this.btnYes, "btnYes");
			this.btnYes.Name = "btnYes";
			this.btnYes.UseVisualStyleBackColor = true;
			// 
			// lblMessage
			// 
			resources.ApplyResources(this.lblMessage, "lblMessage");
			this.lblMessage.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblMessage.Name = "lblMessage";
			// 
			// infoPictureBox
			// 
			resources.ApplyResources(this.infoPictureBox, "infoPictureBox");
			this.infoPictureBox.Name = "infoPictureBox";
			this.infoPictureBox.TabStop = false;
			// 
			// errorPictureBox
			// 
			resources.ApplyResources(this.errorPictureBox, "errorPictureBox");
			this.errorPictureBox.Name = "errorPictureBox";
			this.errorPictureBox.TabStop = false;
			// 
			// exclPictureBox
			// 
			resources.ApplyResources(this.exclPictureBox, "exclPictureBox");
			this.exclPictureBox.Name = "exclPictureBox";
			this.exclPictureBox.TabStop = false;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnNo
			// 
			this.btnNo.DialogResult = System.Windows.Forms.DialogResult.No;
			resources.ApplyResources(this.btnNo, "btnNo");
			this.btnNo.Name = "btnNo";
			this.btnNo.UseVisualStyleBackColor = true;
			// 
			// questionPictureBox
			// 
			resources.ApplyResources(this.questionPictureBox, "questionPictureBox");
			this.questionPictureBox.Name = "questionPictureBox";
			this.questionPictureBox.TabStop = false;
			// 
			// flpButtons
			// 
			resources.ApplyResources(this.flpButtons, "flpButtons");
			this.flpButtons.BackColor = System.Drawing.SystemColors.Control;
			this.tableLayoutPanel1.SetColumnSpan(this.flpButtons, 2);
			this.flpButtons.Controls.Add(this.btnCancel);
			this.flpButtons.Controls.Add(this.btnRetry);
			this.flpButtons.Controls.Add(this.btnNo);
			this.flpButtons.Controls.Add(this.btnOK);
			this.flpButtons.Controls.Add(this.btnYes);
			this.flpButtons.Name = "flpButtons";
			// 
			// btnRetry
			// 
			this.btnRetry.DialogResult = System.Windows.Forms.DialogResult.Retry;
			resources.ApplyResources(this.btnRetry, "btnRetry");
			this.btnRetry.Name = "btnRetry";
			this.btnRetry.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			// 
			// pIcons
			// 
			resources.ApplyResources(this.pIcons, "pIcons");
			this.pIcons.Controls.Add(this.questionPictureBox);
			this.pIcons.Controls.Add(this.exclPictureBox);
			this.pIcons.Controls.Add(this.errorPictureBox);
			this.pIcons.Controls.Add(this.infoPictureBox);
			this.pIcons.Name = "pIcons";
			// 
			// flowLayoutPanel1
			// 
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// tableLayoutPanel1
			// 
			resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
			this.tableLayoutPanel1.BackColor = System.Drawing.SystemColors.Window;
			this.tableLayoutPanel1.Controls.Add(this.lblMessage, 1, 0);
			this.tableLayoutPanel1.Controls.Add(this.pIcons, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.flpButtons, 0, 1);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			// 
			// NewMessageBox
			// 
			this.AcceptButton = this.btnYes;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.btnCancel;
			this.Controls.Add(this.tableLayoutPanel1);
			this.Controls.Add(this.flowLayoutPanel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewMessageBox";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.infoPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.exclPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.questionPictureBox)).EndInit();
			this.flpButtons.ResumeLayout(false);
			this.pIcons.ResumeLayout(false);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
