/*
 * Displays live statistics for a PeldatroFrameFilter in a two-tab window: stream parameters and
 * frame counts on one tab, and queue sizes, drops and arrival rates on the other. The caller
 * passes Show a pointer made from a GCHandle to the filter. Show resolves that pointer, fills the
 * fixed stream fields once, refreshes the counters at once and then opens the window modelessly. A
 * 250 ms timer, enabled from construction, keeps copying the filter's fields into the labels.
 * Closing the form frees the GCHandle, and Dispose releases the container that holds the timer.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

namespace Peldatro.DirectShowFilter
{
    /// <summary>
    /// ComVisible(false) keeps this form hidden from COM clients even where the assembly exposes
    /// its types.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class FrameSourcePropertyPageForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// Container that owns showTimer, so disposing it in Dispose also stops and releases the
        /// timer.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tbPStatistic;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Timer showTimer;
        private System.Windows.Forms.GroupBox grpBxFrame;
        private System.Windows.Forms.Label lblPFrame;
        private System.Windows.Forms.Label lblVideoFrameTotalCount;
        private System.Windows.Forms.Label lbl1;
        private System.Windows.Forms.Label lblIFrame;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label lblAvgFrameSize;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label lblMinFrameSize;
        private System.Windows.Forms.Label lblMaxFrameSize;
        private System.Windows.Forms.GroupBox grpBxStreamParams;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label14;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblVideoCompressed;
        private System.Windows.Forms.Label lblResolution;
        private System.Windows.Forms.Label lblVideoFrameProcessingRate;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label lblAudioFrameProcessingRate;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label lblAudioFrameTotalCount;
        private System.Windows.Forms.Label label19;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.Label lblBFrame;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label lblSFrame;
        private System.Windows.Forms.TabPage tbPQueue;
        private System.Windows.Forms.GroupBox grpBxQueue;

        private System.Windows.Forms.Label label38;
        private System.Windows.Forms.Label lblVideoFrameReceptRate;
        private System.Windows.Forms.Label label40;
        private System.Windows.Forms.Label label25;
        private System.Windows.Forms.Label lblVideoQueueDroppedCount;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label29;
        private System.Windows.Forms.Label label30;
        private System.Windows.Forms.Label label31;
        private System.Windows.Forms.Label lblAudioQueueCurSize;
        private System.Windows.Forms.Label lblVideoQueueMaxSize;
        private System.Windows.Forms.Label lblVideoQueueCurSize;
        private System.Windows.Forms.Label label35;
        private System.Windows.Forms.Label label36;
        private System.Windows.Forms.Label label37;
        private System.Windows.Forms.Label label39;
        private System.Windows.Forms.Label lblAudioFrameReceptRate;
        private System.Windows.Forms.Label label42;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label lblAudioFrameSize;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label lblAudioCompressed;
        private System.Windows.Forms.Label label10;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label lblAudioQueueDroppedCount;
        private System.Windows.Forms.Label label23;

        /// <summary>
        /// Handle resolved in Show and freed in PropertyPageForm_FormClosing; it stays valid for as
        /// long as the window is open.
        /// </summary>
        System.Runtime.InteropServices.GCHandle gch;

        /// <summary>
        /// Filter whose fields every timer tick copies into labels; it is null until Show assigns
        /// it.
        /// </summary>
        PeldatroFrameFilter source;
        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            // Only managed children are released here, and only when disposing is true; the
            // container holds the timer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FrameSourcePropertyPageForm));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tbPStatistic = new System.Windows.Forms.TabPage();
            this.grpBxStreamParams = new System.Windows.Forms.GroupBox();
            this.lblAudioCompressed = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.lblVideoCompressed = new System.Windows.Forms.Label();
            this.lblResolution = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.grpBxFrame = new System.Windows.Forms.GroupBox();
            this.label11 = new System.Windows.Forms.Label();
            this.lblSFrame = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.lblBFrame = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.lblAudioFrameProcessingRate = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.lblAudioFrameTotalCount = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.lblVideoFrameProcessingRate = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label15 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.lblMaxFrameSize = new System.Windows.Forms.Label();
            this.lblMinFrameSize = new System.Windows.Forms.Label();
            this.lblAvgFrameSize = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.lblIFrame = new System.Windows.Forms.Label();
            this.lblPFrame = new System.Windows.Forms.Label();
            this.lblVideoFrameTotalCount = new System.Windows.Forms.Label();
            this.lbl1 = new System.Windows.Forms.Label();
            this.tbPQueue = new System.Windows.Forms.TabPage();
            this.grpBxQueue = new System.Windows.Forms.GroupBox();
            this.label3 = new System.Windows.Forms.Label();
            this.lblAudioFrameSize = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.lblAudioFrameReceptRate = new System.Windows.Forms.Label();
            this.label42 = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.lblVideoFrameReceptRate = new System.Windows.Forms.Label();
            this.label40 = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.lblVideoQueueDroppedCount = new System.Windows.Forms.Label();
            this.label28 = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.lblAudioQueueCurSize = new System.Windows.Forms.Label();
            this.lblVideoQueueMaxSize = new System.Windows.Forms.Label();
            this.lblVideoQueueCurSize = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.btnClose = new System.Windows.Forms.Button();
            this.showTimer = new System.Windows.Forms.Timer(this.components);
            this.label7 = new System.Windows.Forms.Label();
            this.lblAudioQueueDroppedCount = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tbPStatistic.SuspendLayout();
            this.grpBxStreamParams.SuspendLayout();
            this.grpBxFrame.SuspendLayout();
            this.tbPQueue.SuspendLayout();
            this.grpBxQueue.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tbPStatistic);
            this.tabControl1.Controls.Add(this.tbPQueue);
            this.tabControl1.Location = new System.Drawing.Point(4, 7);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(372, 399);
            this.tabControl1.TabIndex = 0;
            // 
            // tbPStatistic
            // 
            this.tbPStatistic.Controls.Add(this.grpBxStreamParams);
            this.tbPStatistic.Controls.Add(this.grpBxFrame);
            this.tbPStatistic.Location = new System.Drawing.Point(4, 22);
            this.tbPStatistic.Name = "tbPStatistic";
            this.tbPStatistic.Padding = new System.Windows.Forms.Padding(3);
            this.tbPStatistic.Size = new System.Drawing.Size(364, 373);
            this.tbPStatistic.TabIndex = 0;
            this.tbPStatistic.Text = "Статистика";
            this.tbPStatistic.UseVisualStyleBackColor = true;
            // 
            // grpBxStreamParams
            // 
            this.grpBxStreamParams.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxStreamParams.Controls.Add(this.lblAudioCompressed);
            this.grpBxStreamParams.Controls.Add(this.label10);
            this.grpBxStreamParams.Controls.Add(this.lblVideoCompressed);
            this.grpBxStreamParams.Controls.Add(this.lblResolution);
            this.grpBxStreamParams.Controls.Add(this.label12);
            this.grpBxStreamParams.Controls.Add(this.label8);
            this.grpBxStreamParams.Location = new System.Drawing.Point(4, 3);
            this.grpBxStreamParams.Name = "grpBxStreamParams";
            this.grpBxStreamParams.Size = new System.Drawing.Size(352, 91);
            this.grpBxStreamParams.TabIndex = 4;
            this.grpBxStreamParams.TabStop = false;
            this.grpBxStreamParams.Text = "Параметры потока";
            // 
            // lblAudioCompressed
            // 
            this.lblAudioCompressed.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblAudioCompressed.Location = new System.Drawing.Point(227, 62);
            this.lblAudioCompressed.Name = "lblAudioCompressed";
            this.lblAudioCompressed.Size = new System.Drawing.Size(85, 23);
            this.lblAudioCompressed.TabIndex = 23;
            this.lblAudioCompressed.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(6, 62);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(215, 23);
            this.label10.TabIndex = 22;
            this.label10.Text = "Тип сжатия аудио:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVideoCompressed
            // 
            this.lblVideoCompressed.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblVideoCompressed.Location = new System.Drawing.Point(227, 39);
            this.lblVideoCompressed.Name = "lblVideoCompressed";
            this.lblVideoCompressed.Size = new System.Drawing.Size(85, 23);
            this.lblVideoCompressed.TabIndex = 21;
            this.lblVideoCompressed.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblResolution
            // 
            this.lblResolution.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblResolution.Location = new System.Drawing.Point(227, 16);
            this.lblResolution.Name = "lblResolution";
            this.lblResolution.Size = new System.Drawing.Size(85, 23);
            this.lblResolution.TabIndex = 20;
            this.lblResolution.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(6, 39);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(215, 23);
            this.label12.TabIndex = 1;
            this.label12.Text = "Тип сжатия видео (кодек):";
            this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 16);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(213, 23);
            this.label8.TabIndex = 0;
            this.label8.Text = "Разрешение:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // grpBxFrame
            // 
            this.grpBxFrame.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxFrame.Controls.Add(this.label11);
            this.grpBxFrame.Controls.Add(this.lblSFrame);
            this.grpBxFrame.Controls.Add(this.label22);
            this.grpBxFrame.Controls.Add(this.lblBFrame);
            this.grpBxFrame.Controls.Add(this.label21);
            this.grpBxFrame.Controls.Add(this.label17);
            this.grpBxFrame.Controls.Add(this.lblAudioFrameProcessingRate);
            this.grpBxFrame.Controls.Add(this.label20);
            this.grpBxFrame.Controls.Add(this.lblAudioFrameTotalCount);
            this.grpBxFrame.Controls.Add(this.label19);
            this.grpBxFrame.Controls.Add(this.lblVideoFrameProcessingRate);
            this.grpBxFrame.Controls.Add(this.label18);
            this.grpBxFrame.Controls.Add(this.label2);
            this.grpBxFrame.Controls.Add(this.label1);
            this.grpBxFrame.Controls.Add(this.label15);
            this.grpBxFrame.Controls.Add(this.label14);
            this.grpBxFrame.Controls.Add(this.label13);
            this.grpBxFrame.Controls.Add(this.lblMaxFrameSize);
            this.grpBxFrame.Controls.Add(this.lblMinFrameSize);
            this.grpBxFrame.Controls.Add(this.lblAvgFrameSize);
            this.grpBxFrame.Controls.Add(this.label6);
            this.grpBxFrame.Controls.Add(this.label5);
            this.grpBxFrame.Controls.Add(this.label4);
            this.grpBxFrame.Controls.Add(this.lblIFrame);
            this.grpBxFrame.Controls.Add(this.lblPFrame);
            this.grpBxFrame.Controls.Add(this.lblVideoFrameTotalCount);
            this.grpBxFrame.Controls.Add(this.lbl1);
            this.grpBxFrame.Location = new System.Drawing.Point(4, 92);
            this.grpBxFrame.Name = "grpBxFrame";
            this.grpBxFrame.Size = new System.Drawing.Size(352, 275);
            this.grpBxFrame.TabIndex = 2;
            this.grpBxFrame.TabStop = false;
            this.grpBxFrame.Text = "Фреймы";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(8, 108);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(215, 23);
            this.label11.TabIndex = 31;
            this.label11.Text = "                            S-фреймов:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblSFrame
            // 
            this.lblSFrame.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblSFrame.Location = new System.Drawing.Point(227, 108);
            this.lblSFrame.Name = "lblSFrame";
            this.lblSFrame.Size = new System.Drawing.Size(85, 23);
            this.lblSFrame.TabIndex = 30;
            this.lblSFrame.Text = "0";
            this.lblSFrame.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(8, 85);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(215, 23);
            this.label22.TabIndex = 29;
            this.label22.Text = "                            B-фреймов:";
            this.label22.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblBFrame
            // 
            this.lblBFrame.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblBFrame.Location = new System.Drawing.Point(227, 85);
            this.lblBFrame.Name = "lblBFrame";
            this.lblBFrame.Size = new System.Drawing.Size(85, 23);
            this.lblBFrame.TabIndex = 28;
            this.lblBFrame.Text = "0";
            this.lblBFrame.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(313, 246);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(36, 23);
            this.label21.TabIndex = 27;
            this.label21.Text = "пак/с";
            this.label21.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(313, 132);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(36, 23);
            this.label17.TabIndex = 26;
            this.label17.Text = "фр/с";
            this.label17.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAudioFrameProcessingRate
            // 
            this.lblAudioFrameProcessingRate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblAudioFrameProcessingRate.Location = new System.Drawing.Point(227, 246);
            this.lblAudioFrameProcessingRate.Name = "lblAudioFrameProcessingRate";
            this.lblAudioFrameProcessingRate.Size = new System.Drawing.Size(85, 23);
            this.lblAudioFrameProcessingRate.TabIndex = 25;
            this.lblAudioFrameProcessingRate.Text = "0";
            this.lblAudioFrameProcessingRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(6, 247);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(215, 23);
            this.label20.TabIndex = 24;
            this.label20.Text = "Пакетов для аудиодекодера в среднем:";
            this.label20.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAudioFrameTotalCount
            // 
            this.lblAudioFrameTotalCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblAudioFrameTotalCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblAudioFrameTotalCount.Location = new System.Drawing.Point(227, 223);
            this.lblAudioFrameTotalCount.Name = "lblAudioFrameTotalCount";
            this.lblAudioFrameTotalCount.Size = new System.Drawing.Size(85, 23);
            this.lblAudioFrameTotalCount.TabIndex = 23;
            this.lblAudioFrameTotalCount.Text = "0";
            this.lblAudioFrameTotalCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(6, 223);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(215, 23);
            this.label19.TabIndex = 22;
            this.label19.Text = "Пакетов для аудиодекодера всего:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVideoFrameProcessingRate
            // 
            this.lblVideoFrameProcessingRate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblVideoFrameProcessingRate.Location = new System.Drawing.Point(227, 131);
            this.lblVideoFrameProcessingRate.Name = "lblVideoFrameProcessingRate";
            this.lblVideoFrameProcessingRate.Size = new System.Drawing.Size(85, 23);
            this.lblVideoFrameProcessingRate.TabIndex = 21;
            this.lblVideoFrameProcessingRate.Text = "0";
            this.lblVideoFrameProcessingRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(6, 132);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(215, 23);
            this.label18.TabIndex = 20;
            this.label18.Text = "Частота обработки видеофреймов:";
            this.label18.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(215, 23);
            this.label2.TabIndex = 19;
            this.label2.Text = "                            P-фреймов:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 39);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(215, 23);
            this.label1.TabIndex = 18;
            this.label1.Text = "        в том числе I-фреймов:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(313, 199);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(36, 23);
            this.label15.TabIndex = 17;
            this.label15.Text = "байт";
            this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(313, 176);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(36, 23);
            this.label14.TabIndex = 16;
            this.label14.Text = "байт";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(313, 153);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(36, 23);
            this.label13.TabIndex = 15;
            this.label13.Text = "байт";
            this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMaxFrameSize
            // 
            this.lblMaxFrameSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblMaxFrameSize.Location = new System.Drawing.Point(227, 200);
            this.lblMaxFrameSize.Name = "lblMaxFrameSize";
            this.lblMaxFrameSize.Size = new System.Drawing.Size(85, 23);
            this.lblMaxFrameSize.TabIndex = 14;
            this.lblMaxFrameSize.Text = "0";
            this.lblMaxFrameSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblMinFrameSize
            // 
            this.lblMinFrameSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblMinFrameSize.Location = new System.Drawing.Point(227, 177);
            this.lblMinFrameSize.Name = "lblMinFrameSize";
            this.lblMinFrameSize.Size = new System.Drawing.Size(85, 23);
            this.lblMinFrameSize.TabIndex = 13;
            this.lblMinFrameSize.Text = "0";
            this.lblMinFrameSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAvgFrameSize
            // 
            this.lblAvgFrameSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblAvgFrameSize.Location = new System.Drawing.Point(227, 154);
            this.lblAvgFrameSize.Name = "lblAvgFrameSize";
            this.lblAvgFrameSize.Size = new System.Drawing.Size(85, 23);
            this.lblAvgFrameSize.TabIndex = 12;
            this.lblAvgFrameSize.Text = "0";
            this.lblAvgFrameSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(6, 199);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(215, 23);
            this.label6.TabIndex = 11;
            this.label6.Text = "Максимальный размер видеофрейма:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(6, 178);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(215, 21);
            this.label5.TabIndex = 10;
            this.label5.Text = "Минимальный размер видеофрейма:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(6, 155);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(215, 23);
            this.label4.TabIndex = 9;
            this.label4.Text = "Средний размер видеофрейма:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblIFrame
            // 
            this.lblIFrame.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblIFrame.Location = new System.Drawing.Point(227, 39);
            this.lblIFrame.Name = "lblIFrame";
            this.lblIFrame.Size = new System.Drawing.Size(85, 23);
            this.lblIFrame.TabIndex = 7;
            this.lblIFrame.Text = "0";
            this.lblIFrame.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblPFrame
            // 
            this.lblPFrame.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblPFrame.Location = new System.Drawing.Point(227, 62);
            this.lblPFrame.Name = "lblPFrame";
            this.lblPFrame.Size = new System.Drawing.Size(85, 23);
            this.lblPFrame.TabIndex = 5;
            this.lblPFrame.Text = "0";
            this.lblPFrame.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVideoFrameTotalCount
            // 
            this.lblVideoFrameTotalCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblVideoFrameTotalCount.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblVideoFrameTotalCount.Location = new System.Drawing.Point(227, 16);
            this.lblVideoFrameTotalCount.Name = "lblVideoFrameTotalCount";
            this.lblVideoFrameTotalCount.Size = new System.Drawing.Size(85, 23);
            this.lblVideoFrameTotalCount.TabIndex = 3;
            this.lblVideoFrameTotalCount.Text = "0";
            this.lblVideoFrameTotalCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lbl1
            // 
            this.lbl1.Location = new System.Drawing.Point(6, 16);
            this.lbl1.Name = "lbl1";
            this.lbl1.Size = new System.Drawing.Size(215, 23);
            this.lbl1.TabIndex = 2;
            this.lbl1.Text = "Обработано видеофреймов всего:";
            this.lbl1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tbPQueue
            // 
            this.tbPQueue.Controls.Add(this.grpBxQueue);
            this.tbPQueue.Location = new System.Drawing.Point(4, 22);
            this.tbPQueue.Name = "tbPQueue";
            this.tbPQueue.Padding = new System.Windows.Forms.Padding(3);
            this.tbPQueue.Size = new System.Drawing.Size(364, 373);
            this.tbPQueue.TabIndex = 1;
            this.tbPQueue.Text = "Очереди";
            this.tbPQueue.UseVisualStyleBackColor = true;
            // 
            // grpBxQueue
            // 
            this.grpBxQueue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.grpBxQueue.Controls.Add(this.label7);
            this.grpBxQueue.Controls.Add(this.lblAudioQueueDroppedCount);
            this.grpBxQueue.Controls.Add(this.label23);
            this.grpBxQueue.Controls.Add(this.label3);
            this.grpBxQueue.Controls.Add(this.lblAudioFrameSize);
            this.grpBxQueue.Controls.Add(this.label9);
            this.grpBxQueue.Controls.Add(this.label39);
            this.grpBxQueue.Controls.Add(this.lblAudioFrameReceptRate);
            this.grpBxQueue.Controls.Add(this.label42);
            this.grpBxQueue.Controls.Add(this.label38);
            this.grpBxQueue.Controls.Add(this.lblVideoFrameReceptRate);
            this.grpBxQueue.Controls.Add(this.label40);
            this.grpBxQueue.Controls.Add(this.label25);
            this.grpBxQueue.Controls.Add(this.lblVideoQueueDroppedCount);
            this.grpBxQueue.Controls.Add(this.label28);
            this.grpBxQueue.Controls.Add(this.label29);
            this.grpBxQueue.Controls.Add(this.label30);
            this.grpBxQueue.Controls.Add(this.label31);
            this.grpBxQueue.Controls.Add(this.lblAudioQueueCurSize);
            this.grpBxQueue.Controls.Add(this.lblVideoQueueMaxSize);
            this.grpBxQueue.Controls.Add(this.lblVideoQueueCurSize);
            this.grpBxQueue.Controls.Add(this.label35);
            this.grpBxQueue.Controls.Add(this.label36);
            this.grpBxQueue.Controls.Add(this.label37);
            this.grpBxQueue.Location = new System.Drawing.Point(6, 6);
            this.grpBxQueue.Name = "grpBxQueue";
            this.grpBxQueue.Size = new System.Drawing.Size(352, 211);
            this.grpBxQueue.TabIndex = 4;
            this.grpBxQueue.TabStop = false;
            this.grpBxQueue.Text = "Очереди";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(313, 178);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 23);
            this.label3.TabIndex = 35;
            this.label3.Text = "байт";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAudioFrameSize
            // 
            this.lblAudioFrameSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblAudioFrameSize.Location = new System.Drawing.Point(227, 178);
            this.lblAudioFrameSize.Name = "lblAudioFrameSize";
            this.lblAudioFrameSize.Size = new System.Drawing.Size(85, 23);
            this.lblAudioFrameSize.TabIndex = 34;
            this.lblAudioFrameSize.Text = "0";
            this.lblAudioFrameSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(6, 179);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(215, 23);
            this.label9.TabIndex = 33;
            this.label9.Text = "Размер поступющих аудиофреймов:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label39
            // 
            this.label39.Location = new System.Drawing.Point(313, 155);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(36, 23);
            this.label39.TabIndex = 32;
            this.label39.Text = "фр/с";
            this.label39.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAudioFrameReceptRate
            // 
            this.lblAudioFrameReceptRate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblAudioFrameReceptRate.Location = new System.Drawing.Point(227, 155);
            this.lblAudioFrameReceptRate.Name = "lblAudioFrameReceptRate";
            this.lblAudioFrameReceptRate.Size = new System.Drawing.Size(85, 23);
            this.lblAudioFrameReceptRate.TabIndex = 31;
            this.lblAudioFrameReceptRate.Text = "0";
            this.lblAudioFrameReceptRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label42
            // 
            this.label42.Location = new System.Drawing.Point(6, 156);
            this.label42.Name = "label42";
            this.label42.Size = new System.Drawing.Size(215, 23);
            this.label42.TabIndex = 30;
            this.label42.Text = "Частота поступления аудиофреймов:";
            this.label42.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label38
            // 
            this.label38.Location = new System.Drawing.Point(313, 86);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(36, 23);
            this.label38.TabIndex = 29;
            this.label38.Text = "фр/с";
            this.label38.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVideoFrameReceptRate
            // 
            this.lblVideoFrameReceptRate.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblVideoFrameReceptRate.Location = new System.Drawing.Point(227, 85);
            this.lblVideoFrameReceptRate.Name = "lblVideoFrameReceptRate";
            this.lblVideoFrameReceptRate.Size = new System.Drawing.Size(85, 23);
            this.lblVideoFrameReceptRate.TabIndex = 28;
            this.lblVideoFrameReceptRate.Text = "0";
            this.lblVideoFrameReceptRate.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label40
            // 
            this.label40.Location = new System.Drawing.Point(6, 86);
            this.label40.Name = "label40";
            this.label40.Size = new System.Drawing.Size(215, 23);
            this.label40.TabIndex = 27;
            this.label40.Text = "Частота поступления видеофреймов:";
            this.label40.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label25
            // 
            this.label25.Location = new System.Drawing.Point(313, 61);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(33, 23);
            this.label25.TabIndex = 25;
            this.label25.Text = "фр";
            this.label25.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVideoQueueDroppedCount
            // 
            this.lblVideoQueueDroppedCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblVideoQueueDroppedCount.Location = new System.Drawing.Point(227, 62);
            this.lblVideoQueueDroppedCount.Name = "lblVideoQueueDroppedCount";
            this.lblVideoQueueDroppedCount.Size = new System.Drawing.Size(85, 23);
            this.lblVideoQueueDroppedCount.TabIndex = 24;
            this.lblVideoQueueDroppedCount.Text = "0";
            this.lblVideoQueueDroppedCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label28
            // 
            this.label28.Location = new System.Drawing.Point(6, 62);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(215, 23);
            this.label28.TabIndex = 23;
            this.label28.Text = "Исключено при переполнении (видео):";
            this.label28.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label29
            // 
            this.label29.Location = new System.Drawing.Point(313, 107);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(33, 23);
            this.label29.TabIndex = 22;
            this.label29.Text = "байт";
            this.label29.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label30
            // 
            this.label30.Location = new System.Drawing.Point(313, 39);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(33, 23);
            this.label30.TabIndex = 21;
            this.label30.Text = "фр";
            this.label30.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label31
            // 
            this.label31.Location = new System.Drawing.Point(313, 16);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(33, 23);
            this.label31.TabIndex = 20;
            this.label31.Text = "фр";
            this.label31.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAudioQueueCurSize
            // 
            this.lblAudioQueueCurSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblAudioQueueCurSize.Location = new System.Drawing.Point(227, 108);
            this.lblAudioQueueCurSize.Name = "lblAudioQueueCurSize";
            this.lblAudioQueueCurSize.Size = new System.Drawing.Size(85, 23);
            this.lblAudioQueueCurSize.TabIndex = 6;
            this.lblAudioQueueCurSize.Text = "0";
            this.lblAudioQueueCurSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVideoQueueMaxSize
            // 
            this.lblVideoQueueMaxSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblVideoQueueMaxSize.Location = new System.Drawing.Point(227, 39);
            this.lblVideoQueueMaxSize.Name = "lblVideoQueueMaxSize";
            this.lblVideoQueueMaxSize.Size = new System.Drawing.Size(85, 23);
            this.lblVideoQueueMaxSize.TabIndex = 5;
            this.lblVideoQueueMaxSize.Text = "0";
            this.lblVideoQueueMaxSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblVideoQueueCurSize
            // 
            this.lblVideoQueueCurSize.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblVideoQueueCurSize.Location = new System.Drawing.Point(227, 16);
            this.lblVideoQueueCurSize.Name = "lblVideoQueueCurSize";
            this.lblVideoQueueCurSize.Size = new System.Drawing.Size(85, 23);
            this.lblVideoQueueCurSize.TabIndex = 4;
            this.lblVideoQueueCurSize.Text = "0";
            this.lblVideoQueueCurSize.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label35
            // 
            this.label35.Location = new System.Drawing.Point(6, 108);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(215, 23);
            this.label35.TabIndex = 2;
            this.label35.Text = "Текущий размер очереди (аудио):";
            this.label35.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label36
            // 
            this.label36.Location = new System.Drawing.Point(6, 39);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(215, 23);
            this.label36.TabIndex = 1;
            this.label36.Text = "Максимальный размер очереди (видео):";
            this.label36.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label37
            // 
            this.label37.Location = new System.Drawing.Point(6, 16);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(215, 23);
            this.label37.TabIndex = 0;
            this.label37.Text = "Текущий размер очереди (видео):";
            this.label37.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnClose
            // 
            this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnClose.Location = new System.Drawing.Point(304, 412);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Закрыть";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // showTimer
            // 
            this.showTimer.Enabled = true;
            this.showTimer.Interval = 250;
            this.showTimer.Tick += new System.EventHandler(this.showTimer_Tick);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(313, 130);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(33, 23);
            this.label7.TabIndex = 38;
            this.label7.Text = "фр";
            this.label7.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // lblAudioQueueDroppedCount
            // 
            this.lblAudioQueueDroppedCount.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.lblAudioQueueDroppedCount.Location = new System.Drawing.Point(227, 131);
            this.lblAudioQueueDroppedCount.Name = "lblAudioQueueDroppedCount";
            this.lblAudioQueueDroppedCount.Size = new System.Drawing.Size(85, 23);
            this.lblAudioQueueDroppedCount.TabIndex = 37;
            this.lblAudioQueueDroppedCount.Text = "0";
            this.lblAudioQueueDroppedCount.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(6, 131);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(215, 23);
            this.label23.TabIndex = 36;
            this.label23.Text = "Исключено при переполнении (аудио):";
            this.label23.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // FrameSourcePropertyPageForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(380, 437);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.tabControl1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FrameSourcePropertyPageForm";
            this.Text = "Свойства приёмника фреймов";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PropertyPageForm_FormClosing);
            this.tabControl1.ResumeLayout(false);
            this.tbPStatistic.ResumeLayout(false);
            this.grpBxStreamParams.ResumeLayout(false);
            this.grpBxFrame.ResumeLayout(false);
            this.tbPQueue.ResumeLayout(false);
            this.grpBxQueue.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
        /// <summary>
        /// InitializeComponent already enables showTimer, and showTimer_Tick reads source without a
        /// null check, so Show(IntPtr) must run before the message loop delivers the first tick.
        /// </summary>
        public FrameSourcePropertyPageForm()
        {
            InitializeComponent();
        }
        public void Show(IntPtr sourcePtr)
        {
            // The pointer must come from GCHandle.ToIntPtr on a live handle to a
            // PeldatroFrameFilter. From here on the form owns that handle and frees it when it
            // closes, so the caller must not free it too.
            gch = System.Runtime.InteropServices.GCHandle.FromIntPtr(sourcePtr);
            source = (PeldatroFrameFilter)gch.Target; // получаем ссылку на объект .Net-компонента фильтра 

            // Builds the resolution text from width and height, e.g. 1920 and 1080 give
            // "1920x1080".
            lblResolution.Text = (source.streamParameters.videoWidth).ToString() + "x" + (source.streamParameters.videoHeight).ToString();

            // The codec is matched by FOURCC: mmioStringToFOURCC packs the four characters into a
            // 32-bit code, so "H264" and "h264" give different codes and both are tested. Any
            // other codec leaves lblVideoCompressed empty, unlike the audio field, which falls
            // back to "unknown".
            if (source.streamParameters.videoCompression == Functions.mmioStringToFOURCC("XVID", 0))
            {
                lblVideoCompressed.Text = "MPEG-4 (XVID)";
            }
            else if (source.streamParameters.videoCompression == Functions.mmioStringToFOURCC("H264", 0) ||
                     source.streamParameters.videoCompression == Functions.mmioStringToFOURCC("h264", 0))
            {
                lblVideoCompressed.Text = "H.264";
            }

            // The audio format tag is compared with the three constants in turn, and the first
            // match names the codec.
            if (source.streamParameters.audioFormatTag == 
                Peldatro.DirectShowFilterInterfaces.DirectShowConstants.AUDIO_ALAW_FORMATTAG)
            {
                lblAudioCompressed.Text = "G.711 (A-law)";
            }
            else if (source.streamParameters.audioFormatTag ==
                    Peldatro.DirectShowFilterInterfaces.DirectShowConstants.AUDIO_ULAW_FORMATTAG)
            {
                lblAudioCompressed.Text = "G.711 (\u03BC-law)";
            }
            else if (source.streamParameters.audioFormatTag ==
                    Peldatro.DirectShowFilterInterfaces.DirectShowConstants.AUDIO_G726_FORMATTAG)
            {
                lblAudioCompressed.Text = "G.726";
            }
            else
            {
                lblAudioCompressed.Text = "unknown";
            }
            //show immediately
            showTimer_Tick(null, null);
            // base.Show opens the window modelessly and returns at once; the timer then keeps the
            // labels current through the UI thread's message loop.
            base.Show();
        }
        private void btnClose_Click(object sender, EventArgs e)
        {
            // Close raises FormClosing, so closing through this button also frees the handle.
            this.Close();
        }

        /// <summary>
        /// Copies each counter from source into its label every 250 ms; the values are read
        /// straight from the filter's fields each time, with nothing cached in the form.
        /// </summary>
        private void showTimer_Tick(object sender, EventArgs e)
        {
            lblVideoFrameTotalCount.Text = source.videoFrameProcessingTotalCount.ToString();
            lblIFrame.Text = source.frameICount.ToString();
            lblPFrame.Text = source.framePCount.ToString();
            lblBFrame.Text = source.frameBCount.ToString();
            lblSFrame.Text = source.frameSCount.ToString();
            lblVideoFrameProcessingRate.Text = source.videoFrameProcessingRate.ToString();
            lblAudioFrameTotalCount.Text = source.audioFrameProcessingTotalCount.ToString();
            lblAudioFrameProcessingRate.Text = source.audioFrameProcessingRate.ToString();
            lblAvgFrameSize.Text = (source.videoFrameAvgSize).ToString();
            // int.MinValue marks a maximum that has never been raised, meaning no frame has been
            // measured yet; before the first frame the label shows 0 rather than -2147483648.
            lblMaxFrameSize.Text = Convert.ToString((source.videoFrameMaxSize == int.MinValue) ? 0 : source.videoFrameMaxSize);
            // int.MaxValue plays the same role for the minimum, so an untouched minimum shows 0
            // instead of 2147483647.
            lblMinFrameSize.Text = Convert.ToString((source.videoFrameMinSize == int.MaxValue) ? 0 : source.videoFrameMinSize);

            lblVideoQueueCurSize.Text = source.VideoQueueCurSize.ToString();
            // Same sentinel rule as the frame maximum: a queue maximum still at int.MinValue is
            // shown as 0.
            lblVideoQueueMaxSize.Text = Convert.ToString((source.queueMaxSize == int.MinValue) ? 0 : source.queueMaxSize);
            lblVideoQueueDroppedCount.Text = source.videoFrameDroppedCount.ToString();
            lblAudioQueueCurSize.Text = source.audioQueueLength.ToString();
            lblAudioQueueDroppedCount.Text = source.audioFrameDroppedCount.ToString();

            lblVideoFrameReceptRate.Text = source.videoFrameReceptRate.ToString();
            lblAudioFrameReceptRate.Text = source.audioFrameReceptRate.ToString();
            lblAudioFrameSize.Text = source.audioFrameSize.ToString();
        }

        /// <summary>
        /// Frees the handle that Show took ownership of, so nothing else may free it. Calling Free
        /// on a handle that Show never set throws InvalidOperationException.
        /// </summary>
        private void PropertyPageForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            gch.Free();
        }
    }
}
