using System.Collections.Generic;
using System.Drawing;
using Peldatro.CamManager;
using RenveBex.Forms.MasterGrids.Components.RepresentImageDevice;

namespace RenveBex.Forms.MasterGrids.Core.Class
{
    /// <summary>
    /// Ячейка сетки: её панель, устройство (-1 - нет), размер в ячейках (X - строки, Y - столбцы),
    /// ячейки, которые она объединяет, и видна ли она
    /// </summary>
    public class Cell
    {
        public RepresentImageDevice DevicePanel { get; private set; }
        public int DeviceId = -1;
        public bool Enable;
        public Point Size = new Point(1, 1);
        public List<Point> IncludeCells = new List<Point>();

        public Cell(Point pointInGrid)
        {
            DevicePanel = new RepresentImageDevice(pointInGrid);
        }

        /// <summary>
        /// Переносит в эту ячейку объединение и устройство ячейки cell, а её саму скрывает
        /// </summary>
        public void Replace(Cell cell)
        {
            DeviceId = cell.DeviceId;
            Size = cell.Size;
            Enable = true;
            IncludeCells = new List<Point>(cell.IncludeCells);
            if (DeviceId != -1)
            {
                DevicePanel.SetDevice(CamConnectionPool.instance.GetConnectionForCamera(CamConnectionPool.instance.GetDeviceById(DeviceId)));
                cell.DevicePanel.Clear();
            }

            cell.DeviceId = -1;
            cell.Size = new Point(1, 1);
            cell.Enable = false;
            cell.IncludeCells.Clear();
        }
    }
}
