using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Peldatro.ErrorHandling;

namespace Peldatro.CamSearch
{
    /// <summary>
    /// Форма для отображения информации об ошибках, возникнувших при выборе или добавлении устройств в программу
    /// </summary>
    public partial class ErrorAddingForm : Form
    {
        //хранит информацию о состоянии формы (о том, показан ли датагрид с информацией или скрыт)
        private bool isShowDetail;
        //хранит значение изменения высоты формы при открытии детальной информации
        private int showDetailDiff;


        /// <summary>
        /// Конструктор формы
        /// </summary>
        /// <param name="detailErrorMessages">Список с детальной информацией об ошибках</param>
        public ErrorAddingForm(Dictionary<DeviceRepresentation, Exception> detailErrorMessages)
        {
            InitializeComponent();

            this.Icon = OEMResources.Items.FormIcon;

            // The count is appended to the caption text loaded from resources, so that text is
            // expected to end where a number can follow.
            this.captionLabel.Text += detailErrorMessages.Count.ToString();

            // Tag keeps the bare button text, so each toggle rebuilds "<< text" or "text >>" from
            // it without stacking arrows.
            this.detailButton.Tag = this.detailButton.Text; 
            this.detailButton.Text = this.detailButton.Text + " >>";
            //изначально форма не показывает детальную информацию
            this.isShowDetail = false;
            //изначально показываем контрол для вывода детальной информации в нормальном (удобном с точки зрения разработчика и расчетов) виде,
            //затем сохраняем нужную нам информацию и скрываем контрол
            this.showDetailDiff = this.detailDataGridView.Height + (this.ClientSize.Height - this.detailDataGridView.Bottom);
            // The difference is the grid height plus the gap under the grid. With a grid 150 high
            // whose bottom is at 380 in a 400-high client area, it is 170, and shrinking by 170
            // hides the grid. This matches isShowDetail being false.
            this.Height -= this.showDetailDiff;
            
            foreach (KeyValuePair<DeviceRepresentation, Exception> errorMessage in detailErrorMessages)
            {
                this.detailDataGridView.Rows.Add(new object[]
                    {
                        errorMessage.Key.Name,
                        errorMessage.Key.Model,
                        errorMessage.Key.Host,
                        errorMessage.Value,
                        "..."
                    }
                );
            }
        }

        public ErrorAddingForm(List<DeviceRepresentation> devices,string message )
        {
            InitializeComponent();

            this.Icon = OEMResources.Items.FormIcon;

            this.Text = string.Empty;

            this.detailButton.Tag = this.detailButton.Text;
            this.detailButton.Text = this.detailButton.Text + " >>";

            this.captionLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.captionLabel.Text = message;
            // This must run after the text is set, because the font is fitted to this message.
            AdjustLabelFontSize(this.captionLabel);


            //изначально показываем контрол для вывода детальной информации в нормальном (удобном с точки зрения разработчика и расчетов) виде,
            //затем сохраняем нужную нам информацию и скрываем контрол
            this.showDetailDiff = this.detailDataGridView.Height + (this.ClientSize.Height - this.detailDataGridView.Bottom);
            // This is the same collapse as the other constructor; isShowDetail keeps its default
            // of false.
            this.Height -= this.showDetailDiff;

            // Rows here get only name, model and host, so the exception and button columns are
            // hidden.
            this.detailColumn.Visible = this.detailTextColumn.Visible = false;

            foreach (var device in devices)
            {
                this.detailDataGridView.Rows.Add(new object[]
                    {
                        device.Name,
                        device.Model,
                        device.Host
                    }
                );
            }
        }

        /// <summary>
        /// Автоматическое изменение размера шрифта поля заголовка формы в соответствии с длиной сообщения.
        /// </summary>
        private void AdjustLabelFontSize(Label lb)
        {
            Font testFont = lb.Font;
            var textSize = TextRenderer.MeasureText(lb.Text, testFont);
            // The font shrinks 0.5 pt per step while the text width, spread over the lines that
            // fit minus 1.5, exceeds the label width. For a 300×60 label and text measuring
            // 900×15: 60/15 − 1.5 = 2.5, and 900/2.5 = 360 > 300, so it shrinks again.
            while (lb.Width < (textSize.Width / ((double)lb.Height / textSize.Height - 1.5)))
            {
                Font smallerFont = new System.Drawing.Font(testFont.FontFamily, (testFont.Size - 0.5f), testFont.Style);
                if (!ReferenceEquals(testFont, lb.Font))
                    testFont.Dispose();
                testFont = smallerFont;
                textSize = TextRenderer.MeasureText(lb.Text, testFont);
            }

            lb.Font = testFont;
        }

        /// <summary>
        /// Обработчик события нажатия на кнопку вывода детальной информации об ошибках
        /// Увеличивает или уменьшает размер формы
        /// </summary>
        private void detailButton_Click(object sender, EventArgs e)
        {
            this.isShowDetail = !this.isShowDetail;
            
            if (this.isShowDetail)
            {
                // Growing and shrinking use the same showDetailDiff, so the form returns exactly
                // to its collapsed height.
                this.Height += this.showDetailDiff;
                this.detailButton.Text = "<< " + (string)this.detailButton.Tag;
            }
            else
            {
                this.Height -= this.showDetailDiff;
                this.detailButton.Text = ((string)this.detailButton.Tag) + " >>";
            }
        }

        /// <summary>
        /// Определяет какая ячейка была нажата в таблице детального вывода информации об ошибках
        /// </summary>
        private void detailDataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {
            DataGridView dataGrid = (DataGridView)sender;
            // A RowIndex of −1 is the header row. Only clicks on button cells of data rows open
            // details.
            if (dataGrid.Columns[e.ColumnIndex] is DataGridViewButtonColumn && e.RowIndex >= 0)
            {
                try
                {
                    // The cell under detailTextColumn holds the Exception object itself, which the
                    // first constructor put there, not text.
                    Exception exception = (Exception)dataGrid.Rows[e.RowIndex].Cells[this.detailTextColumn.Name].Value;
                    UserErrorForm errorForm = new UserErrorForm() { IsShowReportButton = false, StartPosition = FormStartPosition.CenterParent };
                    var exceptionInformationBuilder = new StringBuilder(); 
                    Exception currentException = exception;
                    // This walks the InnerException chain from the outermost exception, putting a
                    // line of 60 '=' after each message. The dialog title takes only the outermost
                    // message.
                    while (currentException != null)
                    {
                        exceptionInformationBuilder.AppendLine(currentException.Message);
                        exceptionInformationBuilder.AppendLine(new string('=', 60));
                        currentException = currentException.InnerException;
                    }
                    errorForm.ShowDialog(exception.Message, exceptionInformationBuilder.ToString(), this);
                }
                catch { }//на случай, если подключится еще какой-нибудь тип формы - это может быть изменением названия колонки и подстановкой нужной информации исходя из типа формы
            }
        }
    }
}
