using System;
using System.Windows.Forms;
using VideoSource;

namespace RenveBex
{
    /// <summary>
    /// Форма выбора настроек таймаутов
    /// </summary>
    public partial class NetworkTimeoutsForm : Form
    {
        /// <summary>
        /// Set while controls are filled from code, so the change handlers do not write back into
        /// NetworkTimeouts.
        /// </summary>
        private bool initMode = false;
        

        /// <summary>
        /// Значение настроек таймаутов
        /// </summary>
        public VideoSource.NetworkTimeoutAggregator NetworkTimeouts { get; private set; }

        /// <summary>
        /// Конструктор с настройками таймаутов по умолчанию
        /// </summary>
        public NetworkTimeoutsForm()
            : this(NetworkTimeoutAggregator.Default)
        { }

        /// <summary>
        /// Конструктор с заданными настройками таймаутов
        /// </summary>
        /// <param name="networkTimeouts">Настройки таймаутов для инициализации</param>
        public NetworkTimeoutsForm(NetworkTimeoutAggregator networkTimeouts)
        {
            if (networkTimeouts == null)
                throw new ArgumentNullException("networkTimeouts");

            InitializeComponent();

            Icon = OEMResources.Items.FormIcon;

            // Kept by reference: the change handlers edit this object directly as the user works.
            NetworkTimeouts = networkTimeouts;

            // Ranges go first so the values loaded next are checked against the aggregator's
            // limits, not the designer's. Changing Minimum or Maximum can move a control's value
            // and raise ValueChanged, which initMode ignores.
            FillAvailableDataControls(NetworkTimeoutAggregator.MinimumDefault, NetworkTimeoutAggregator.MaximumDefault);

            FillDataControls(networkTimeouts);
        }

        /// <summary>
        /// Установка  активности для настроек теста с ICMP
        /// </summary>
        /// <param name="value">Включить/выключить</param>
        private void SetEnabledSendICMPToTest(bool value)
        {
            sendICMPToTestGroupBox.Enabled = value;
        }

        /// <summary>
        /// Загрузка данных из значения в контролы
        /// </summary>
        /// <param name="value">Настройки таймаутов</param>
        private void FillDataControls(NetworkTimeoutAggregator value)
        {
            initMode = true;

            sendICMPToTestCheckBox.Checked = value.PingEnabled;
            // Called directly because the CheckedChanged handler is muted by initMode.
            SetEnabledSendICMPToTest(sendICMPToTestCheckBox.Checked);
            timeoutICMPNUD.SetValueIfValid(value.PingTimeout);
            timeoutLANNUD.SetValueIfValid(value.LocalRequestTimeout);
            timeoutWANNUD.SetValueIfValid(value.GlobalRequestTimeout);

            initMode = false;
        }

        /// <summary>
        /// Установка диапазона доступных значений
        /// </summary>
        /// <param name="min">Минимальные значения</param>
        /// <param name="max">Максимальные значения</param>
        private void FillAvailableDataControls(NetworkTimeoutAggregator min, NetworkTimeoutAggregator max)
        {
            initMode = true;

            timeoutICMPNUD.Minimum = min.PingTimeout;
            timeoutLANNUD.Minimum = min.LocalRequestTimeout;
            timeoutWANNUD.Minimum = min.GlobalRequestTimeout;

            timeoutICMPNUD.Maximum = max.PingTimeout;
            timeoutLANNUD.Maximum = max.LocalRequestTimeout;
            timeoutWANNUD.Maximum = max.GlobalRequestTimeout;

            initMode = false;
        }

        /// <summary>
        /// Обработчик изменения состояния флажка для теста с ICMP
        /// </summary>
        private void sendICMPToTestCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            if (initMode)
                return;

            SetEnabledSendICMPToTest(sendICMPToTestCheckBox.Checked);

            NetworkTimeouts.PingEnabled = sendICMPToTestCheckBox.Checked;
        }

        /// <summary>
        /// Обработчик изменения значения таймаута теста ICMP
        /// </summary>
        private void timeoutICMPNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
                return;

            // Convert.ToInt32 rounds a decimal to the nearest integer with halves to even, so
            // 1000.5 becomes 1000.
            NetworkTimeouts.PingTimeout = Convert.ToInt32(timeoutICMPNUD.Value);
        }

        /// <summary>
        /// Обработчик изменения значения таймаута тестирования локальной сети
        /// </summary>
        private void timeoutLANNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
                return;

            NetworkTimeouts.LocalRequestTimeout = Convert.ToInt32(timeoutLANNUD.Value);
        }

        /// <summary>
        /// Обработчик изменения значения таймаута тестирования глобальной сети
        /// </summary>
        private void timeoutWANNUD_ValueChanged(object sender, EventArgs e)
        {
            if (initMode)
                return;

            NetworkTimeouts.GlobalRequestTimeout = Convert.ToInt32(timeoutWANNUD.Value);
        }

        /// <summary>
        /// Обработчик нажатия кнопки "По умолчанию"
        /// </summary>
        private void defaultButton_Click(object sender, EventArgs e)
        {
            // Replaces the object, so edits made earlier stay on the instance given to the
            // constructor and later edits go to the new one. Filling runs under initMode, so no
            // handler fires.
            NetworkTimeouts = NetworkTimeoutAggregator.Default;
            FillDataControls(NetworkTimeouts);
        }
    }
}
