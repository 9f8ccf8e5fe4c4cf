/*
 * Shows a dialog with a message, a progress bar and a Cancel button that reports cancellation
 * through the CancelButtonClick event. Either clicking Cancel or trying to close the form raises
 * the event, and the button is disabled first so it is raised once. When IsOnlyProgramClose is
 * set, a close attempt is refused until the caller sets ProgramCloseFlag. Caption, message and
 * percent setters push their values into the form's controls.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace VisualComponents {
	/// <summary>
	/// Форма отображения хода выполнения операции
	/// </summary>
	public class ProgressForm:Form {
        /// <summary>
        /// обработчики события нажатия на кнопку Отмена
        /// </summary>
		private EventHandler cancelButtonClick;
        /// <summary>
        /// событие нажатия на кнопку Отмена
        /// </summary>
		public event EventHandler CancelButtonClick {
			// Removing the handler before adding it means the same delegate is registered at most
			// once. The Synchronized attribute serialises add and remove on this instance.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add {
				cancelButtonClick -= value;
				cancelButtonClick += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove {
				cancelButtonClick -= value;
			}
		}
        /// <summary>
        /// закрывать только по флагу программно
        /// </summary>
		private bool isOnlyProgramClose; 
        /// <summary>
        /// флаг программного закрытия
        /// </summary>
		private bool programCloseFlag;
        /// <summary>
        /// изначальный заголовок
        /// </summary>
        private string formCaption = "";
        /// <summary>
        /// изначальный текст сообщения на форме
        /// </summary>
		private string formMessage = "";		// изначальный текст сообщения на форме

        /// <summary>
        /// закрывать только по флагу программно
        /// </summary>
		public bool IsOnlyProgramClose{
			get{return isOnlyProgramClose;}
			set{isOnlyProgramClose = value;}
		}
        /// <summary>
        /// флаг программного закрытия
        /// </summary>
		public bool ProgramCloseFlag{
			get{return	 programCloseFlag;}
			set{programCloseFlag = value;}
		}
        /// <summary>
        /// заголовок формы
        /// </summary>
        public string FormCaption {
			get{return formCaption;}
			set{
				if (formCaption != value){
					formCaption = value;
					Text = value;
				}
			}
		}
        /// <summary>
        /// Стиль отображения прогресса
        /// </summary>
		public ProgressBarStyle ProgressStyle{
			get{return processProgress.Style;}
			set{processProgress.Style = value;}
		}
        /// <summary>
        /// Прогресс в процентах
        /// </summary>
		public int ProgressPercents{
			get{return processProgress.Value;}
			set{
				// Setting a percentage always switches the bar to Blocks style, replacing Marquee
				// if it was set.
				ProgressStyle = ProgressBarStyle.Blocks;
				// The value is clamped to the bar's range. With Minimum 0 and Maximum 100, a value
				// of 150 becomes 100 and -5 becomes 0.
				int clamped = value;
				if (value < processProgress.Minimum){
					clamped = processProgress.Minimum;
				}
				else if(value > processProgress.Maximum){
					clamped = processProgress.Maximum;
				}
				processProgress.Value = clamped;
			}
		}
        /// <summary>
        /// Текст сообщения
        /// </summary>
		public string FormMessage{
			get{return formMessage;}
			set{
				if (formMessage != value){
					formMessage = value;
					lbMessage.Text = value;
				}
			}
		}
        /// <summary>
        /// Являеться ли кнопка Отмена видимой
        /// </summary>
		public bool CancelButtonVisible{
			get{return btCancel.Visible;}
			// The form's control box is shown or hidden together with the Cancel button.
			set{ControlBox = btCancel.Visible = value;}
		}


		public ProgressForm (){
			InitializeComponent();
			Icon = OEMResources.Items.FormIcon;
			// The caption and message from the designer resources are kept as the starting values
			// that the setters compare against.
			formCaption = Text;
			formMessage = lbMessage.Text;
        }

        /// <summary>
        /// Обработчик нажатия кнопки Отмена
        /// </summary>
		private void btCancel_Click(object sender, EventArgs e){
			// The button is disabled before the event is raised. FormClosing checks it and does
			// not raise the event a second time.
			btCancel.Enabled = false;
			OnCancelButtonClick(sender, e); 
		}

        /// <summary>
        /// обработчик закрытия формы
        /// </summary>
		private void ProgressForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// A close that is not programmatic raises the cancel event, using btCancel as sender
			// and null arguments, so handlers must accept a null EventArgs.
			if(btCancel.Enabled && !programCloseFlag){
				btCancel.Enabled = false;
				OnCancelButtonClick(btCancel, null);
			}
			// Closing is cancelled until ProgramCloseFlag is set, even though the cancel event has
			// already been raised.
			if(isOnlyProgramClose && !programCloseFlag){
				e.Cancel = true;
			}
		}

        /// <summary>
        /// вызов события нажатия кнопки Отмена
        /// </summary>	
        private void OnCancelButtonClick(object sender, EventArgs e){
			// Handlers are invoked only when at least one is registered.
			if (cancelButtonClick != null){
				cancelButtonClick(sender, e);
			}
		}	

		#region Windows Form Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button btCancel;
        private System.Windows.Forms.ProgressBar processProgress;
        private System.Windows.Forms.Label lbMessage;
        /// <summary>
        /// Инициализация элементов формы
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.btCancel = new System.Windows.Forms.Button();
            this.processProgress = new System.Windows.Forms.ProgressBar();
            this.lbMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // btCancel
            // 
            this.btCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btCancel, "btCancel");
            this.btCancel.Name = "btCancel";
            this.btCancel.UseVisualStyleBackColor = true;
            this.btCancel.Click += new System.EventHandler(this.btCancel_Click);
            // 
            // processProgress
            // 
            resources.ApplyResources(this.processProgress, "processProgress");
            this.processProgress.Name = "processProgress";
            // 
            // lbMessage
            // 
            resources.ApplyResources(this.lbMessage, "lbMessage");
            this.lbMessage.Name = "lbMessage";
            // 
            // ProgressForm
            // 
            this.AcceptButton = this.btCancel;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btCancel;
            this.Controls.Add(this.lbMessage);
            this.Controls.Add(this.processProgress);
            this.Controls.Add(this.btCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ProgressForm";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ProgressForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
		#endregion
	}
}
