/*
 * Stores user-built grid layouts in the ViewManager settings tables and keeps an in-memory record
 * of each one so it can be reapplied. Create writes or updates the ViewTemplate row, the
 * MonitorView link for the current monitor, the camera-to-panel rows and the UserGrid panel row,
 * then records an SHistory entry. Activate walks those records and removes the matching view from
 * each monitor's pool. When that view is the one currently shown, Activate reloads it and rewrites
 * its camera rows. The monitor and group ids in _parameter scope the table writes.
 */
using System;
using System.Collections.Generic;
using RenveBex.Forms.MasterGrids.Core.Class;
using System.Drawing;
using Peldatro.ViewManager;
using System.Data;
using Peldatro.ViewManager.UserGrid;
using Peldatro.ViewManager.UserGrid.Core;
using RenveBex.Forms.MasterGrids.Core.Worker;
using RenveBex.Forms.MasterGrids.Core.Struct;

namespace RenveBex.Forms.MasterGrids.Core.Worker
{
    public class History
    {
        /// <summary>
        /// Holds at most one record per monitor and template name, because Add replaces duplicates;
        /// records live only as long as this object.
        /// </summary>
        private List<SHistory> _historyCreateUserGrid;
        private Parameters _parameter;
        private FormEvents _events;

        public History(Parameters parameter, FormEvents events)
        {
            _parameter = parameter;
            _events = events;            
            _historyCreateUserGrid = new List<SHistory>();
        }

        public void Activate()
        {
            for (int I = 0; I < _historyCreateUserGrid.Count; I++)
            {
                for (int J = 0; J < ViewManager.instance.GetMonitorList.Count; J++)
                {
                    // Only monitors with a non-empty view pool and the record's monitor id are
                    // searched.
                    if ((ViewManager.instance.GetMonitorList[J].GetViewListPool != null) &&
                        (ViewManager.instance.GetMonitorList[J].GetViewListPool.Count > 0) &&
                        (ViewManager.instance.GetMonitorList[J].MonitorID == _historyCreateUserGrid[I].MonitorId))
                    {
                        foreach (Peldatro.ViewManager.ViewList view in ViewManager.instance.GetMonitorList[J].GetViewListPool)
                        {
                            if (view.Template.Name.Equals(_historyCreateUserGrid[I].TemplateName))
                            {
                                // Both branches leave the loop right after Remove, so the pool is
                                // not enumerated again once it has changed.
                                ViewManager.instance.GetMonitorList[J].GetViewListPool.Remove(view);                                
                                if (ViewManager.instance.GetMonitorList[J].CurrentViewList.Template.Name.Equals(_historyCreateUserGrid[I].TemplateName))
                                {
                                    // Only the view currently shown is reloaded and given the
                                    // recorded camera positions; other matches only lose their
                                    // pooled copy.
                                    ViewManager.instance.GetMonitorList[J].LoadViewList(_historyCreateUserGrid[I].TemplateName);
                                    SetMonitorViewList(_historyCreateUserGrid[I].MonitorViewListId, _historyCreateUserGrid[I].DevicePositions);
                                    break;
                                }
                                else
                                    break;
                            }
                        }
                    }
                }
            }            
        }

        public void Create(Peldatro.ViewManager.ViewTemplate template, List<Point> listDevice, List<UserGridData> userGridData, int countWidth, int countHeight)
        {
            bool needAdd = false;
            // Quotes in the name are doubled for the filter expression, so a'b is searched as
            // 'a''b'. A missing row means a new template.
            DataRow row = ViewManager.instance.GetTableRow("ViewTemplate", string.Format("ViewTemplateName = '{0}'", Convert.ToString(template.Name)?.Replace("'", "''")));

            // если нет строки, то создаем ее и будем добавлять
            if (row == null)
            {
                row = ViewManager.instance.GetAllSettings().Tables["ViewTemplate"].NewRow();
                needAdd = true;
            }

            // заполняем строку
           
            if (row.Table.Columns.Contains("ViewTemplateName"))
                row["ViewTemplateName"] = template.Name;
           
            if (row.Table.Columns.Contains("ViewNum"))
                row["ViewNum"] = template.PanelNum;
           
            if (row.Table.Columns.Contains("ViewData"))
                row["ViewData"] = template.SavePanelDescription();
           
            if (row.Table.Columns.Contains("IsWide"))
                row["IsWide"] = template.IsWide;

            // добавляем строку, если она новая
            if (needAdd)
            {
                // The ViewTemplateId read below is taken from this row after it has been added and
                // synced.
                ViewManager.instance.GetAllSettings().Tables["ViewTemplate"].Rows.Add(row);
                ViewManager.instance.SyncData();
            }

            // проверим, вдруг подобная связка уже есть, зачем плодить
            DataRow[] monitorViewRows = ViewManager.instance.GetMonitorViewSettings().Select("ViewTemplateId = " + row["ViewTemplateId"].ToString() +
                                                                                              " AND MonitorId = " + _parameter.IdMonitor);

            // The first existing MonitorView row for this template and monitor is reused instead
            // of adding a second link.
            needAdd = false;
            DataRow monitorViewRow;

            if (monitorViewRows.Length == 0)
            {
                monitorViewRow = ViewManager.instance.GetMonitorViewSettings().NewRow();
                needAdd = true;
            }
            else
                monitorViewRow = monitorViewRows[0];

            // заполняем строку

            if (monitorViewRow.Table.Columns.Contains("MonitorViewName"))
                monitorViewRow["MonitorViewName"] = template.Name + "_View";

            if (monitorViewRow.Table.Columns.Contains("ViewTemplateId"))
                monitorViewRow["ViewTemplateId"] = row["ViewTemplateId"];

            if (monitorViewRow.Table.Columns.Contains("MonitorId"))
                monitorViewRow["MonitorId"] = _parameter.IdMonitor;

            // добавляем строку, если она новая
            if (needAdd)
            {
                ViewManager.instance.GetAllSettings().Tables["MonitorView"].Rows.Add(monitorViewRow);
                ViewManager.instance.SyncData();
            }

            // добавляем девайсы в комбинированную таблицу
            SetMonitorViewList(int.Parse(monitorViewRow["MonitorViewListId"].ToString()), listDevice);
            
            // сохраняем позиции вырезанных грид
            InsertOrUpdate(new UserGridPanel(int.Parse(row["ViewTemplateId"].ToString()), _parameter.IdGroup, _parameter.IdMonitor, countWidth, countHeight, userGridData));

            // синхронизируем
            ViewManager.instance.SyncData();
            // The record keeps the MonitorViewListId so Activate can rewrite the same camera rows
            // later. A repeated Create for the same monitor and template replaces the older
            // record.
            Add(new SHistory(template.Name, _parameter.IdMonitor, listDevice, int.Parse(monitorViewRow["MonitorViewListId"].ToString())));
        }

        private void InsertOrUpdate(UserGridPanel userGridPanel)
        {
            // UserGrid is looked up by ViewTemplateID, and the same action fills either a new row
            // or the existing one, including the panel data array.
            DataRow userGridRow = ViewManager.instance.GetTableRow("UserGrid", "ViewTemplateID = " + userGridPanel.GetViewTemplateID.ToString());

            System.Action<DataRow> action = row =>
            {
                row["ViewTemplateID"] = userGridPanel.GetViewTemplateID;
                row["GroupID"] = userGridPanel.GetGroupID;
                row["MonitorID"] = userGridPanel.GetMonitorID;
                row["Width"] = userGridPanel.GetWidth;
                row["Height"] = userGridPanel.GetHeight;
                row["Data"] = userGridPanel.DataToArray;
            };

            if (userGridRow == null)
            {
                ViewManager.instance.AddTableRow("UserGrid", action);
            }
            else
            {
                ViewManager.instance.EditTableRow(userGridRow, action);
            }
        }

        private void Add(SHistory node)
        {
            // Removes at most one earlier record with the same monitor id and template name, then
            // appends, so the newest record sits at the end.
            for (int I = 0; I < _historyCreateUserGrid.Count; I++)
            {
                if ((_historyCreateUserGrid[I].MonitorId == node.MonitorId) && (_historyCreateUserGrid[I].TemplateName.Equals(node.TemplateName)))
                {
                    _historyCreateUserGrid.RemoveAt(I);
                    break;
                }
            }
            _historyCreateUserGrid.Add(node);
        }

        private void SetMonitorViewList(int monitorViewListId, List<Point> listDevice)
        {
            // Rows for this view list and the current group are replaced as a whole; rows of other
            // groups are kept.
            DataRow[] rows = ViewManager.instance.GetCameraMonitorViewSettings().Select("MonitorViewListId = " + monitorViewListId.ToString() + " AND GroupId = " + _parameter.IdGroup.ToString());
            
            if (rows.Length > 0)
            {
                foreach (DataRow row in rows)
                {
                    row.Delete();
                }
            }

            // Each Point packs a camera id in X and a panel number in Y, so (12, 3) becomes
            // CameraId 12 on PanelNum 3.
            foreach (Point cell in listDevice)
            {
                DataRow row = ViewManager.instance.GetCameraMonitorViewSettings().NewRow();
                row["MonitorViewListId"] = monitorViewListId;
                row["CameraId"] = cell.X;
                row["PanelNum"] = cell.Y;
                row["GroupId"] = _parameter.IdGroup;
                ViewManager.instance.GetCameraMonitorViewSettings().Rows.Add(row);
            }

            ViewManager.instance.SyncData();
        }
    }
}
