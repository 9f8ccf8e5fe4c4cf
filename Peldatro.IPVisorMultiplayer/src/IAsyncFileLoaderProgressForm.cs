using System;
using System.Drawing;
using System.Windows.Forms;

namespace Peldatro.IPVisorMultiplayer
{
    /// <summary>
    /// Форма, в которой AsyncFileLoaderController показывает ход поиска записей по камерам
    /// </summary>
    public interface IAsyncFileLoaderProgressForm
    {
        /// <summary>Цвет числа найденных записей</summary>
        Color NormalForeColor { get; }
        /// <summary>Цвет сообщения об ошибке поиска</summary>
        Color ErrorForeColor { get; }

        bool InvokeRequired { get; }
        object Invoke(Delegate method);
        object Invoke(Delegate method, params object[] args);
        void Close();

        /// <summary>Строки таблицы хода поиска и её столбцы (системное имя камеры, имя, число файлов)</summary>
        DataGridViewRowCollection GetReportProgressTemplate(out DataGridViewColumn colSysDeviceName, out DataGridViewColumn colDeviceName, out DataGridViewColumn colFilesNumberName);
        void ReportControllerStatus(string status);
        void SetBtnCancelText(string text);
        void SetElapsedTime(TimeSpan elapsedTime);
    }
}
