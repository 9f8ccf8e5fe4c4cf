/*
 * A Windows Forms dialog that shows entries from the event-log database, filtered by a date range,
 * an event type and a camera. It colours each grid row by event type, exports the grid to an Excel
 * workbook, and stores a log-retention day count in a SearchSettings table. The Load handler
 * connects to the database, reads the stored day count and fills both filter combo boxes from the
 * log, then disconnects. Each search and each save on closing opens and closes its own connection
 * through the shared dMan instance. During export, btExport_Click and the FillProgress callback
 * share ProgressExportRowCount.
 */
using System;
using System.Drawing;
using System.Data;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Collections.Generic;
using System.IO;

using DBManager;
using Peldatro.ApplicationLog;
using Peldatro.ExcelWrapper;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VisualComponents;
using OEMResources;

namespace LogViewer
{
	public class LogViewer : System.Windows.Forms.Form
	{
		/// <summary>
		/// The grid and the Excel export share this per-event-type palette. LogView_CellPainting
		/// and GetRowColor each map types to these fields, so a new event type needs a case in both
		/// switches.
		/// </summary>
		private Color MotionColor = Color.FromArgb(255, 196, 196);
		private Color SensorColor = Color.FromArgb(206, 227, 255);
		private Color AdvancedMotionColor = Color.FromArgb(255, 188, 188);
		private Color RegionEntranceColor = Color.FromArgb(255, 204, 204);
		private Color RegionExitColor = Color.FromArgb(255, 212, 212);
		private Color TamperColor = Color.FromArgb(255, 220, 220);
		private Color LineCrossingColor = Color.FromArgb(255, 228, 228);
		private Color LoiteringColor = Color.FromArgb(255, 208, 208);
		private Color HumanColor = Color.FromArgb(255, 236, 236);
		private Color PeopleCountingColor = Color.FromArgb(255, 240, 240);
		private Color FaceColor = Color.FromArgb(255, 236, 236);
		private Color NoFaceMaskColor = Color.FromArgb(255, 220, 220);
		private Color HighTemperatureColor = Color.FromArgb(255, 188, 188);
		private Color ConnectionColor = Color.FromArgb(248, 248, 220);
		private Color AddRemoveColor = Color.FromArgb(248, 248, 220);
		private Color ChangeSettingsColor = Color.FromArgb(248, 248, 220);
		private Color SystemColor = Color.FromArgb(225, 255, 223);
		private Color VideoLossColor = Color.FromArgb(239, 222, 255);
		private Color NetworkErrColor = Color.FromArgb(239, 222, 255);		
		private Color UserActionColor = Color.FromArgb(255, 222, 180);
		private Color TestEventColor = Color.FromArgb(150, 240, 100);
		private Color DefaultEventColor = Color.FromArgb(120, 120, 120);
		private Color CamAuthColor = Color.FromArgb(120, 120, 250);
		private Color GroupFirmwareUpdateStartColor = Color.FromArgb(120, 250, 120);
		private Color GroupFirmwareUpdateFinishColor = Color.FromArgb(180, 200, 100);
		private Color CamFirmwareUpdateStartColor = Color.FromArgb(120, 200, 100);
		private Color CamFirmwareUpdateFinishColor = Color.FromArgb(100, 200, 180);
		private Color TemplateLoadingStartColor = Color.FromArgb(150, 50, 150);
		private Color TemplateLoadingFinishColor = Color.FromArgb(50, 10, 250);
		private Color CamResetSettingsColor = Color.FromArgb(170, 200, 240);
		private Color CamRebootColor = Color.FromArgb(240, 200, 170);

		/// <summary>
		/// Shows day, month, year, hours, minutes, seconds and milliseconds, with two spaces before
		/// the time. It formats the date column in InitForm and the date cells written by the
		/// export.
		/// </summary>
		private string DateTimeFormat = "dd.MM.yyyy  HH:mm:ss:fff "; 

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.DataGridView LogView;
		private System.Windows.Forms.DateTimePicker dateTimeAfter;
		private System.Windows.Forms.ComboBox cbEVTYPE;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Button btSearch;
		private System.Windows.Forms.DateTimePicker dateTimeBefore;
		private System.Windows.Forms.NumericUpDown numLogLiveTime;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.GroupBox gbData;
		private System.Windows.Forms.ComboBox cbCamSellect;
		private System.Windows.Forms.Button btExport;

		/// <summary>
		/// This relative default is replaced by the constructor argument before any connection is
		/// made.
		/// </summary>
		private string dbName = "db\\syslog.fdb";
		private DBManager.DBManager dMan = new DBManager.DBManager();
		private System.Data.DataSet mainData;

		/// <summary>
		/// Defaults to 20. InitForm loads it from SearchSettings, and SaveSettings writes it back
		/// when the user confirms a new value.
		/// </summary>
		private int killDayCount = 20;
		/// <summary>
		/// Holds the value last loaded from or saved to SearchSettings. It is not the value shown
		/// in numLogLiveTime.
		/// </summary>
		public int KillDayCount
		{
			get
			{
				return this.killDayCount;
			}
		}
		
		/// <summary>
		/// The spreadsheet row that the export writes next. It starts at 6, and FillProgress reads
		/// it to compute progress.
		/// </summary>
		private int ProgressExportRowCount = 0;
		/// <summary>
		/// These time-only pickers supply the time of day for dateTimeBefore and dateTimeAfter
		/// through their ValueChanged handlers.
		/// </summary>
		private System.Windows.Forms.DateTimePicker dateTimeAfterTimePart;
		private System.Windows.Forms.DateTimePicker dateTimeBeforeTimePart;
		/// <summary>
		/// Set only when the user confirms a changed day count in SaveSettings, so it stays false
		/// if the form closes without a confirmed change.
		/// </summary>
		private bool killDayCountChanged = false;
		public bool KillDayCountChanged
		{
			get
			{
				return killDayCountChanged;
			}
		}
		private System.Windows.Forms.GroupBox gbExtraFilters;
		private System.Windows.Forms.GroupBox gbDateTimeFilters;
		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// btSearch_Click binds these designer columns by name. colEVID holds EVNAME, the raw event
		/// name that GetRowType parses for colouring.
		/// </summary>
		private System.Windows.Forms.DataGridViewTextBoxColumn colEVDate;
		private System.Windows.Forms.DataGridViewTextBoxColumn colEVIPEVName;
		private System.Windows.Forms.DataGridViewTextBoxColumn colEVTYPE;
		private System.Windows.Forms.DataGridViewTextBoxColumn colEVDiscription;
		private System.Windows.Forms.DataGridViewTextBoxColumn colEVID;

		/// <summary>
		/// The dialog is sized to 70% of the screen that contains the form's location. For example,
		/// a 1920x1080 screen gives 1344x756. dbNameParam becomes the database path used for every
		/// later connection.
		/// </summary>
		public LogViewer(string dbNameParam)
		{
			InitializeComponent();

			this.Icon = OEMResources.Items.FormIcon;

			float percent = 0.7f;
			Rectangle screen_bounds = Screen.FromPoint(this.Location).Bounds;
			this.Size = new System.Drawing.Size(
				(Int32)(screen_bounds.Width*percent),
				(Int32)(screen_bounds.Height*percent));

			this.dbName = dbNameParam;
		}

		/// <summary>
		/// Load handler. It runs three stages, settings, event types and cameras, each wrapped in
		/// its own exception type, and the outer catch wraps any of them again in
		/// LogViewerInitException. The connection opened for the settings stage stays open until
		/// the finally after the camera list.
		/// </summary>
		private void InitForm(object sender, System.EventArgs e)
		{
			try
			{
				// Moves the lower bound of the range one day earlier than its current value. This
				// also fires dateTimeBefore_ValueChanged.
				this.dateTimeBefore.Value = this.dateTimeBefore.Value.Subtract(new TimeSpan(1,0,0,0));
				
				try
				{
					this.dMan.Connect(this.dbName, "");

					// On first use the settings table is created empty, and killDayCount keeps its
					// default of 20.
					if (!this.dMan.ExistsTable("SearchSettings"))
					{
						this.dMan.TransactBegin();
						this.dMan.QuerryExecuteVoid("Create table SearchSettings(Name varchar(50),pValue integer)", null, -1);
						this.dMan.TransactCommit();
					}
					else
					{
						this.dMan.TransactBegin();
						// Only the first row is read, whatever its Name column holds. SaveSettings
						// therefore keeps the table to a single killDayCount row by deleting
						// before inserting.
						DataSet KillDayCountDataSet = (DataSet)this.dMan.QuerryExecuteSellect("Select * from SearchSettings", null, 15);
						this.dMan.TransactCommit();						
						if (KillDayCountDataSet != null)
						{
							DataTable dtable = KillDayCountDataSet.Tables[0];
							if (dtable.Rows.Count != 0)
							{
								// A stored value of 60 is skipped here, which leaves the default
								// of 20 in place.
								if (((int)dtable.Rows[0]["pValue"]) != 60)
								{
									this.killDayCount = (int)dtable.Rows[0]["pValue"];

								}
							}
						}
					}

				
					// Only the control is clamped into its designer range of 10 to 55.
					// killDayCount keeps the raw value. For example, a stored 5 shows as 10, and
					// closing the form then finds 10 != 5 and asks to save.
					if (this.killDayCount < numLogLiveTime.Minimum)
					{
						numLogLiveTime.Value = numLogLiveTime.Minimum;
					}
					else if (this.killDayCount > numLogLiveTime.Maximum)
					{
						numLogLiveTime.Value = numLogLiveTime.Maximum;
					}
					else
					{
						numLogLiveTime.Value = this.killDayCount;
					}
				}
				catch (Exception ex) 
				{
					throw new LogViewerInitLogKeeperSettingsException(ex);
				}
				this.btSearch.Focus();
				// Tracks the widest measured item text plus 8 pixels of padding. It is reset and
				// reused for the camera combo box.
				int MsgTypeComboboxWidth=0; 
				try
				{
					int eventCount;

					string[] events = System.Enum.GetNames(typeof(EventType));
					this.dMan.TransactBegin();
					System.Data.DataSet eventNames = (System.Data.DataSet)this.dMan.QuerryExecuteSellect("SELECT DISTINCT EVNAME FROM log ", null, 15);
					this.dMan.TransactCommit();

					eventCount = eventNames.Tables[0].Rows.Count;
					
					// Used as a set of event names present in the log. DISTINCT in the query keeps
					// Add from meeting a duplicate key.
					Dictionary<string,string> dbEvents = new Dictionary<string,string>();
					for(int t= 0; t < eventCount; t++)
					{
						dbEvents.Add(eventNames.Tables[0].Rows[t]["EVNAME"].ToString(), "");
					}
					// Walks the enum names rather than the database rows, so names in the log that
					// are not enum members never reach the list.
					foreach(string s in events)
					{
						EventType evtype = (EventType)Enum.Parse(typeof(EventType), s);
						if(evtype != EventType.Empty)
						{
							string parsedEvt = VideoSource.EnumToStr.TypeToString(evtype);
							// A type is listed only if it has a non-empty display string and its
							// enum name occurs in EVNAME.
							if((parsedEvt != "")&&(dbEvents.ContainsKey(s)))
							{
								this.cbEVTYPE.Items.Add(VideoSource.EnumToStr.TypeToString(evtype));
								SizeF oSize = System.Drawing.Graphics.FromHwnd(this.cbEVTYPE.Handle).MeasureString(parsedEvt, this.cbEVTYPE.Font);
								if( oSize.Width > MsgTypeComboboxWidth )
								{
									MsgTypeComboboxWidth = (int)oSize.Width + 8;
								}
							}

							if(evtype == EventType.All)
							{
								this.cbEVTYPE.SelectedItem = VideoSource.EnumToStr.TypeToString(evtype);
							}
						}
					}
					// The drop-down is widened to the widest item but capped at twice the box
					// width. With a 120-pixel box, a widest text of 180 gives 180 and a widest of
					// 300 gives 240.
					if( MsgTypeComboboxWidth > this.cbEVTYPE.Width )
					{
						if( MsgTypeComboboxWidth > this.cbEVTYPE.Width * 2 )
						{
							this.cbEVTYPE.DropDownWidth = this.cbEVTYPE.Width * 2;
						}
						else
						{
							this.cbEVTYPE.DropDownWidth = MsgTypeComboboxWidth;
						}
					}
					
					this.cbEVTYPE.Items.Add(Messages.AllEventType);
					this.cbEVTYPE.SelectedItem = Messages.AllEventType;
				}
				catch (Exception ex)
				{
					throw new LogViewerInitMessageTypeException(ex);
				}
				
				try
				{	
					try
					{
						this.dMan.TransactBegin();
						// Rows with an empty EVIP are skipped. Each entry is built as name + "(" +
						// ip + ")" with no space, which is the format btSearch_Click parses back.
						DataSet ips = (DataSet)this.dMan.QuerryExecuteSellect("SELECT DISTINCT EVIP,EVCAMNAME FROM log ", null, 15);
						this.dMan.TransactCommit();
						DataTable ipTable = ips.Tables[0];
						MsgTypeComboboxWidth = 0;
						foreach(DataRow r in ipTable.Rows)
						{
							if(r["EVIP"].ToString() != "")
							{
								string camName = (string)r["EVCAMNAME"]+"("+(string)r["EVIP"]+")";
								this.cbCamSellect.Items.Add(camName);
								SizeF oSize = System.Drawing.Graphics.FromHwnd(this.cbCamSellect.Handle).MeasureString(camName, this.cbCamSellect.Font);
								if( oSize.Width > MsgTypeComboboxWidth )
								{
									MsgTypeComboboxWidth = (int)oSize.Width + 8;
								}
							}						
						}
						this.cbCamSellect.Items.Add(Messages.AllCameras);
						this.cbCamSellect.SelectedItem = Messages.AllCameras;
						if( MsgTypeComboboxWidth > this.cbCamSellect.Width )
						{
							if( MsgTypeComboboxWidth > this.cbCamSellect.Width * 2 )
							{
								this.cbCamSellect.DropDownWidth = this.cbCamSellect.Width * 2;
							}
							else
							{
								this.cbCamSellect.DropDownWidth = MsgTypeComboboxWidth;
							}
						}
					}
					catch (Exception ex) 
					{
						throw new LogViewerInitCamListException(ex);
					}
				}
				finally
				{
					// This closes the connection opened for the settings stage, once the camera
					// list has been loaded.
					this.dMan.Disconnect();
				}
				this.colEVDate.DefaultCellStyle.Format = DateTimeFormat;
				this.btExport.Enabled = false;
			}
			catch (Exception ex) 
			{
				throw new LogViewerInitException(ex);
			}
		}
		
		/// <summary>
		/// Escape closes the form, which raises FormClosing and so runs SaveSettings.
		/// </summary>
		protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
		{
			if( keyData == Keys.Escape)
			{ 
				this.Close();
				return true;
			}
			return base.ProcessCmdKey( ref msg, keyData );
		}

		
		/// <summary>
		/// The button is disabled while the query runs. It is re-enabled after binding or in the
		/// catch. dateTimeBefore is the lower bound and dateTimeAfter the upper bound of an
		/// inclusive BETWEEN range.
		/// </summary>
		private void btSearch_Click(object sender, System.EventArgs e)
		{
			try
			{
				DataSet DB=null;
				this.btSearch.Enabled = false;

				this.dMan.Connect(this.dbName, "");
				this.dMan.TransactBegin();

				DateTime dtBefore = this.dateTimeBefore.Value;
				DateTime dtAfter = this.dateTimeAfter.Value;

				// Equal bounds are allowed. Returning here still runs the finally, which
				// disconnects, but btSearch stays disabled until CheckDateRange enables it again.
				if( dtBefore > dtAfter )
				{
					MessageBox.Show(Messages.DateAfterLesserDateBefore, Messages.Warning,  MessageBoxButtons.OK, MessageBoxIcon.Warning );
					return;
				}
				string eventType = "%"+this.cbEVTYPE.Text+"%";
				// When the text maps to EventType.All, the LIKE pattern becomes "%" and matches
				// every EVNAME. Otherwise the bare enum name is used, which LIKE matches exactly
				// unless the name itself contains wildcards.
				EventType evtype=VideoSource.EnumToStr.StringToType(this.cbEVTYPE.Text);
				if (evtype==EventType.All)
				{
					eventType="%";					
				}
				else
				{
					eventType=evtype.ToString();
				}
				// No selected item means the user typed text into the editable box. That text is
				// matched as a substring against both the camera name and the IP.
				if (this.cbCamSellect.SelectedItem==null)
				{
					DB = (System.Data.DataSet)this.dMan.QuerryExecuteSellect("select EVDATE,EVNAME,EVTYPE,EVDISCRIPTION,EVCAMNAME||IIF(EVIP='','',' (')||EVIP||IIF(EVIP='','',')') as EVIPNAME from log where (EVDATE between ? and ? and EVNAME like ? and (EVCAMNAME like ? or EVIP like ?)) order by EVDATE desc", new Object[]{dtBefore, dtAfter, eventType, '%'+this.cbCamSellect.Text+'%', '%'+this.cbCamSellect.Text+'%'}, 15);
				}
				else
				{
					if((string)this.cbCamSellect.SelectedItem != Messages.AllCameras)
					{
						string ip="";
						string name="";

						// The text is split on '(' and every part except the last is rejoined as
						// the name, so names containing brackets survive. For example,
						// "Hall(2)(X)" gives the name "Hall(2)" and the IP "X".
						string[] nameAndIp = this.cbCamSellect.Text.Split('(');							
						for(int i = 0;i<nameAndIp.Length-1;i++)
						{
							if(i!=0)
							{
								name = name+'('+nameAndIp[i];
							}
							else
							{
								name += nameAndIp[i];
							}
						}

						// Drops the trailing ')' from the last part to get the IP.
						ip = nameAndIp[nameAndIp.Length-1].Remove(nameAndIp[nameAndIp.Length-1].Length-1);

						DB = (System.Data.DataSet)this.dMan.QuerryExecuteSellect("select EVDATE,EVNAME,EVTYPE,EVDISCRIPTION,EVCAMNAME||IIF(EVIP='','',' (')||EVIP||IIF(EVIP='','',')') as EVIPNAME from log where (EVDATE between ? and ? and EVNAME like ? and (EVCAMNAME =? and EVIP = ?)) order by EVDATE desc", new Object[]{dtBefore, dtAfter, eventType, name, ip}, 15);
					}
					else
					{
						DB = (System.Data.DataSet)this.dMan.QuerryExecuteSellect("select EVDATE,EVNAME,EVTYPE,EVDISCRIPTION,EVCAMNAME||IIF(EVIP='','',' (')||EVIP||IIF(EVIP='','',')') as EVIPNAME from log where (EVDATE between ? and ? and EVNAME like ?) order by EVDATE desc", new Object[]{dtBefore, dtAfter, eventType}, 15);
					}

				}		
				// A null result is turned into an exception so that it is published through the
				// catch below.
				if(DB != null)
				{
					mainData = DB;
					
					// Only the designer columns are shown, and each is mapped to a query alias.
					// EVIPNAME is built as EVCAMNAME + " (" + EVIP + ")", or just EVCAMNAME when
					// EVIP is empty.
					LogView.AutoGenerateColumns = false;
					BindingSource bs = new BindingSource();
				
					bs.DataSource = DB;
					// The query result is expected in a table named "Table" inside the returned
					// DataSet.
					bs.DataMember = "Table";
				
					LogView.Columns["colEVDate"].DataPropertyName = "EVDATE";	
				
					LogView.Columns["colEVIPEVName"].DataPropertyName = "EVIPNAME";	

					LogView.Columns["colEVTYPE"].DataPropertyName = "EVTYPE";
				
					LogView.Columns["colEVDiscription"].DataPropertyName = "EVDISCRIPTION";
				
					LogView.Columns["colEVID"].DataPropertyName = "EVNAME";
					// Bound after the names are set: Mono reads cell values only when the source is set.
					LogView.DataSource = bs;
					// Mono raises no RowsAdded for rows that come through DataSource.
					btExport.Enabled = LogView.Rows.Count > 0;
					
					this.dMan.TransactCommit();
					this.btSearch.Enabled = true;
					LogView.AutoResizeColumns(DataGridViewAutoSizeColumnsMode.DisplayedCells);
				}
					else
				{
					throw new ArgumentException("Bad querry");
				}
			}
			catch (Exception ex) 
			{
				// Failures are published rather than rethrown, so the dialog stays open with its
				// previous grid contents.
				ExceptionManager.Publish(ex);
				this.btSearch.Enabled = true;
				return;
			}
			finally
			{
				// Disconnects on every exit path, including the early return for a reversed date
				// range.
				if(this.dMan != null)
				{
					this.dMan.Disconnect();	
				}
				this.btSearch.Focus();
			}
		}

		private void ChangeEVType(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// FormClosing handler. Nothing is written unless the control differs from killDayCount and
		/// the user answers Yes. Errors are published, and the form still closes.
		/// </summary>
		private void SaveSettings(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
			try
			{
				if (numLogLiveTime.Value!=this.killDayCount)
				{
					if (MessageBox.Show(Messages.ChangeLogStoreConfirmMessage, Messages.Warning, MessageBoxButtons.YesNo, MessageBoxIcon.Warning )==DialogResult.Yes)
					{
						this.killDayCountChanged = true;
						this.dMan.Connect(this.dbName, "");
						this.dMan.TransactBegin();
				
						// Deleting before inserting leaves one killDayCount row, which is the row
						// InitForm reads back as Rows[0].
						if (this.dMan.QuerryExecuteVoid("delete from SearchSettings where name='killDayCount'", null, -1)<0)
						{
							this.dMan.TransactBegin();
						}

						this.killDayCount = (int)numLogLiveTime.Value;
					
						this.dMan.QuerryExecuteVoid("INSERT into SearchSettings values(?,?)", new Object[]{"killDayCount",this.killDayCount}, -1);
						this.dMan.TransactCommit();
					}
				}
			}
			catch (Exception ex) 
			{
				ExceptionManager.Publish(ex);
			}
			finally
			{
				this.dMan.Disconnect();
			}
		}

		/// <summary>
		/// The back colour is restyled on every paint of every body cell, so the colour follows the
		/// row's current EVNAME after each rebind.
		/// </summary>
		private void LogView_CellPainting(object sender, System.Windows.Forms.DataGridViewCellPaintingEventArgs e)
		{
			DataGridView s = sender as DataGridView;
			// Header cells have a row or column index of -1.
			if ((e.ColumnIndex < 0)||(e.RowIndex < 0)) return;	// do nothing if it's header
			
			DataGridViewCell c = null;
			
			c = s[e.ColumnIndex, e.RowIndex];
			if( c!= null)
			{
				EventType EvType = EventType.All;

				// Names that cannot be parsed come back as EventType.All. All has no case here, so
				// such rows get DefaultEventColor.
				EvType = GetRowType(e.RowIndex);
		
				DataGridViewCellStyle dcs = c.Style;
				switch (EvType)
				{
					case EventType.System:
						dcs.BackColor = SystemColor;
						c.Style = dcs;
						return;
					case EventType.CamConnection:
						dcs.BackColor = ConnectionColor;
						c.Style = dcs;
						return;
					case EventType.DeviceAddRemove:
						dcs.BackColor = AddRemoveColor;
						c.Style = dcs;
						return;
					case EventType.ChangeSettings:
						dcs.BackColor = ChangeSettingsColor;
						c.Style = dcs;
						return;
					case EventType.CamMotionAlarm:
						dcs.BackColor = MotionColor;
						c.Style = dcs;
						return;
					case EventType.CamSensorAlarm:
						dcs.BackColor = SensorColor;
						c.Style = dcs;
						return;
					case EventType.CamAdvancedMotionAlarm:
						dcs.BackColor = AdvancedMotionColor;
						c.Style = dcs;
						return;
					case EventType.CamRegionEntranceAlarm: 
						dcs.BackColor = RegionEntranceColor;
						c.Style = dcs;
						return;
					case EventType.CamRegionExitAlarm:
						dcs.BackColor = RegionExitColor;
						c.Style = dcs;
						return;
					case EventType.CamTamperAlarm:
						dcs.BackColor = TamperColor;
						c.Style = dcs;
						return;
					case EventType.CamLineCrossingAlarm:
						dcs.BackColor = LineCrossingColor;
						c.Style = dcs;
						return;
					case EventType.CamLoiteringAlarm:
						dcs.BackColor = LoiteringColor;
						c.Style = dcs;
						return;
					case EventType.CamHumanAlarm:
						dcs.BackColor = HumanColor;
						c.Style = dcs;
						return;
					case EventType.CamPeopleCounting:
					case EventType.CamPeopleCountingInAlarm:
					case EventType.CamPeopleCountingOutAlarm:
					case EventType.CamPeopleCountingSumAlarm:
					case EventType.CamPeopleCountingCapacityAlarm:
						dcs.BackColor = PeopleCountingColor;
						c.Style = dcs;
						return;
					case EventType.CamFaceAlarm:				
						dcs.BackColor = FaceColor;
						c.Style = dcs;
						return;
					case EventType.CamNoFaceMaskAlarm:
						dcs.BackColor = NoFaceMaskColor;
						c.Style = dcs;
						return;
					case EventType.CamHighTemperatureAlarm:
						dcs.BackColor = HighTemperatureColor;
						c.Style = dcs;
						return;
					case EventType.CamVideoLoss:
						dcs.BackColor = VideoLossColor;
						c.Style = dcs;
						return;
					// CamNetworkErr uses VideoLossColor here, while GetRowColor returns
					// NetworkErrColor. Both fields hold the same RGB value, so the grid and the
					// export match as long as they stay equal.
					case EventType.CamNetworkErr:
						dcs.BackColor = VideoLossColor;
						c.Style = dcs;
						return;
					case EventType.UserAction:
						dcs.BackColor = UserActionColor;
						c.Style = dcs;
						return;
					case EventType.TestEvent:
						dcs.BackColor = TestEventColor;
						c.Style = dcs;
						return;
					case EventType.CamAuth:
						dcs.BackColor = CamAuthColor;
						c.Style = dcs;
						return;
					case EventType.CamFirmwareUpdateStart:
						dcs.BackColor = CamFirmwareUpdateStartColor;
						c.Style = dcs;
						return;
					case EventType.CamFirmwareUpdateFinish:
						dcs.BackColor = CamFirmwareUpdateFinishColor;
						c.Style = dcs;
						return;
					case EventType.GroupFirmwareUpdateStart:
						dcs.BackColor = GroupFirmwareUpdateStartColor;
						c.Style = dcs;
						return;
					case EventType.GroupFirmwareUpdateFinish:
						dcs.BackColor = GroupFirmwareUpdateFinishColor;
						c.Style = dcs;
						return;
					case EventType.TemplateLoadingStart:
						dcs.BackColor = TemplateLoadingStartColor;
						c.Style = dcs;
						return;
					case EventType.TemplateLoadingFinish:
						dcs.BackColor = TemplateLoadingFinishColor;
						c.Style = dcs;
						return;
					case EventType.CamResetSettings:
						dcs.BackColor = CamResetSettingsColor;
						c.Style = dcs;
						return;
					case EventType.CamReboot:
						dcs.BackColor = CamRebootColor;
						c.Style = dcs;
						return;
					default:
						dcs.BackColor = DefaultEventColor;
						c.Style = dcs;
						return;
				}
			}
		}

		/// <summary>
		/// Parses the colEVID cell text, the EVNAME, as an enum member name. A null cell value or
		/// an unknown name throws, and the catch maps both to EventType.All. Enum.Parse also
		/// accepts numeric strings, which yields that numeric value.
		/// </summary>
		private EventType GetRowType(int rowIndex)
		{
			EventType type;
			try
			{
				type = (EventType)Enum.Parse(typeof(EventType), LogView.Rows[rowIndex].Cells["colEVID"].Value.ToString());
				
			}
			catch 
			{
				type = EventType.All;
			}

			return type;
		}

		/// <summary>
		/// Returns the same colours as the paint switch, for rows in the Excel export. It has no
		/// cell to style, so it returns a Color.
		/// </summary>
		private Color GetRowColor(int rowIndex)
		{
			EventType EvType;

			EvType = GetRowType(rowIndex);
			
			switch (EvType)
			{
				case EventType.CamConnection:
					return ConnectionColor;
				case EventType.DeviceAddRemove:
					return AddRemoveColor;
				case EventType.ChangeSettings:
					return ChangeSettingsColor;
				case EventType.CamMotionAlarm:
					return MotionColor;
				case EventType.CamNetworkErr:
					return NetworkErrColor;
				case EventType.CamSensorAlarm:
					return SensorColor;
				case EventType.CamAdvancedMotionAlarm:
					return AdvancedMotionColor;
				case EventType.CamRegionEntranceAlarm: 
					return RegionEntranceColor;
				case EventType.CamRegionExitAlarm:
					return RegionExitColor;
				case EventType.CamTamperAlarm:
					return TamperColor;
				case EventType.CamLineCrossingAlarm:
					return LineCrossingColor;
				case EventType.CamLoiteringAlarm:
					return LoiteringColor;
				case EventType.CamHumanAlarm:
					return HumanColor;
				case EventType.CamPeopleCounting:
				case EventType.CamPeopleCountingInAlarm:
				case EventType.CamPeopleCountingOutAlarm:
				case EventType.CamPeopleCountingSumAlarm:
				case EventType.CamPeopleCountingCapacityAlarm:
					return PeopleCountingColor;
				case EventType.CamFaceAlarm:				
					return FaceColor;
				case EventType.CamNoFaceMaskAlarm:
					return NoFaceMaskColor;
				case EventType.CamHighTemperatureAlarm:
					return HighTemperatureColor;
				case EventType.System:
					return SystemColor;
				case EventType.TestEvent:
					return TestEventColor;
				case EventType.CamAuth:
					return CamAuthColor;
				case EventType.CamFirmwareUpdateStart:
					return CamFirmwareUpdateStartColor;
				case EventType.CamFirmwareUpdateFinish:
					return CamFirmwareUpdateFinishColor;
				case EventType.GroupFirmwareUpdateStart:
					return GroupFirmwareUpdateStartColor;
				case EventType.GroupFirmwareUpdateFinish:
					return GroupFirmwareUpdateFinishColor;
				case EventType.TemplateLoadingStart:
					return TemplateLoadingStartColor;
				case EventType.TemplateLoadingFinish:
					return TemplateLoadingFinishColor;
				case EventType.CamResetSettings:
					return CamResetSettingsColor;
				case EventType.CamReboot:
					return CamRebootColor;
				default:
					return DefaultEventColor;
			}					
		}					

		/// <summary>
		/// Writes the bound grid rows into a copy of a language-specific .xls template. The form is
		/// disabled while a progress window polls FillProgress.
		/// </summary>
		private void btExport_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Filter = "Excel (*.xls)|*.xls;";
			sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
			// The suggested file name is "EventLog_" followed by today's date as ddMMyy.
			sfd.FileName = "EventLog_"+DateTime.Now.ToString("ddMMyy");
			
			if(sfd.ShowDialog(this)==DialogResult.OK)
			{
				SimpleProgressForm pf = null;
				try
				{
					Application.DoEvents();
					// The progress window is given a range of 0 to 200 and calls FillProgress to
					// read the current value.
					pf = new SimpleProgressForm(0,200, new SimpleProgressForm.GetProgressValue(FillProgress));
					pf.ProgressText = Messages.ProgressMessage;
					this.Enabled = false;
					pf.DisplayCenterParent(this);
					Application.DoEvents();
					// The template is chosen by the current culture's two-letter code. For
					// example, "en" selects ExcelTemplates\EventLogTemplate_en.xls under the
					// startup folder.
					ReportBase report_base = new ReportEPPlus(sfd.FileName,
						System.Windows.Forms.Application.StartupPath+@"\ExcelTemplates\"+
						String.Format("EventLogTemplate_{0}.xls"
						,System.Threading.Thread.CurrentThread.CurrentCulture.TwoLetterISOLanguageName) );
					this.Cursor = Cursors.WaitCursor;
					report_base.Open();
					report_base.SetCellValue("A2",Messages.LogHeaderDateMessage+" "+System.DateTime.Now.ToString("dd MMMM yyyy"));
					report_base.SetCellValue("A3",
						String.Format(Messages.LogHeaderDateMessage1,this.dateTimeBefore.Value.ToString("dd MMMM yyyy"),
						this.dateTimeAfter.Value.ToString("dd MMMM yyyy")));

					report_base.SetCellValue("A5",this.LogView.Columns["colEVDate"].HeaderText);
					report_base.SetCellValue("B5",this.LogView.Columns["colEVIPEVName"].HeaderText);
					report_base.SetCellValue("C5",this.LogView.Columns["colEVTYPE"].HeaderText);
					report_base.SetCellValue("D5",this.LogView.Columns["colEVDiscription"].HeaderText);

					// Data starts at row 6, below the header row 5.
					ProgressExportRowCount = 6;
					foreach(DataGridViewRow r in this.LogView.Rows)
					{
						report_base.InsertRow((ProgressExportRowCount+1).ToString()+":"+(ProgressExportRowCount+1).ToString());
						// The cast requires colEVDate to hold a DateTime, which the EVDATE binding
						// provides.
						report_base.SetCellValue("A"+ProgressExportRowCount.ToString(),((DateTime)(r.Cells["colEVDate"].Value)).ToString(DateTimeFormat));
						report_base.SetCellValue("B"+ProgressExportRowCount.ToString(),r.Cells["colEVIPEVName"].Value.ToString());
						report_base.SetCellValue("C"+ProgressExportRowCount.ToString(),r.Cells["colEVTYPE"].Value.ToString());
						report_base.SetCellValue("D"+ProgressExportRowCount.ToString(),r.Cells["colEVDiscription"].Value.ToString());
						report_base.SetCellBColor(GetRowColor(r.Index), "A"+ProgressExportRowCount.ToString()+":D"+ProgressExportRowCount.ToString());
						ProgressExportRowCount++;
					}
					// Removes the last spare row. With an empty grid this removes template row 6
					// itself.
					report_base.DeleteRow(ProgressExportRowCount.ToString()+":"+ProgressExportRowCount.ToString());
					report_base.SetCellAutoFilter("A5:D5",true);
					report_base.Close();
					report_base.Dispose();
				}
				catch(FileNotFoundException ex)
				{
					// The progress window is closed here on failure. On success it is left to
					// FillProgress, which clears Cancel once the export is done.
					if(pf != null) pf.Close();
					ExceptionManager.Publish(new ExcelNotFoundException(ex));
				}
				catch (ExcelCallException)
				{
					if(pf != null) pf.Close();
					MessageBox.Show(Messages.MSExcelDontInstal);
				}
				catch(Exception ex)
				{
					if(pf != null) pf.Close();
					ExceptionManager.Publish(new ExportLogException(ex));
				}
				finally
				{
					this.Cursor = Cursors.Default;
					Application.DoEvents();
					this.Enabled = true;
				}
			}
		}	
	
		/// <summary>
		/// Progress callback for SimpleProgressForm. It reads ProgressExportRowCount while
		/// btExport_Click advances it.
		/// </summary>
		private int FillProgress(FormClosingEventArgs e)
		{
			// Dividing by a float avoids integer truncation. With 10 rows, the start value 6 gives
			// 6/15*100 = 40, and the final 16 gives about 106.67, which rounds to 107. Before the
			// export starts the counter is 0, which gives 0.
			int percent = (int)Math.Round((double)(ProgressExportRowCount/(this.LogView.Rows.Count+5f)*100),0);

			// The counter ends at Rows.Count + 6 after the loop. Reaching that value allows the
			// close and resets the counter for the next export.
			if(ProgressExportRowCount == this.LogView.Rows.Count+6)
			{
				e.Cancel = false;
				ProgressExportRowCount = 0;
			}
			return percent;
		}
		
		/// <summary>
		/// Keeps the date part of dateTimeBefore and replaces its time with the time of day from
		/// the time picker. Setting Value also fires dateTimeBefore_ValueChanged.
		/// </summary>
		private void dateTimeBeforeTimePart_ValueChanged(object sender, System.EventArgs e)
		{
			this.dateTimeBefore.Value = this.dateTimeBefore.Value.Date+this.dateTimeBeforeTimePart.Value.TimeOfDay;
			CheckDateRange();
		}

		private void dateTimeAfterTimePart_ValueChanged(object sender, System.EventArgs e)
		{
			this.dateTimeAfter.Value = this.dateTimeAfter.Value.Date+this.dateTimeAfterTimePart.Value.TimeOfDay;
			CheckDateRange();
		}

		private void dateTimeBefore_ValueChanged(object sender, System.EventArgs e)
		{
			CheckDateRange();
		}

		private void dateTimeAfter_ValueChanged(object sender, System.EventArgs e)
		{
			CheckDateRange();
		}

		/// <summary>
		/// This only ever enables the search button and never disables it. It needs the lower bound
		/// to be strictly earlier than the upper bound, while the search itself also accepts equal
		/// bounds.
		/// </summary>
		private void CheckDateRange()
		{
			if(this.dateTimeBefore.Value < this.dateTimeAfter.Value)
			{
				this.btSearch.Enabled = true;
			}
		}

		/// <summary>
		/// Enables export when rows arrive through events, and RowsRemoved disables it once the
		/// grid is empty. Binding under Mono relies on the explicit check after the DataSource is
		/// set.
		/// </summary>
		private void LogView_RowsAdded(object sender, System.Windows.Forms.DataGridViewRowsAddedEventArgs e)
		{
			btExport.Enabled=true;
		}

		private void LogView_RowsRemoved(object sender, System.Windows.Forms.DataGridViewRowsRemovedEventArgs e)
		{
			if (LogView.Rows.Count==0) btExport.Enabled=false;
		}

		private void cbCamSellect_SelectedIndexChanged(object sender, System.EventArgs e)
		{
		}

		/// <summary>
		/// Attached only to cbCamSellect. It widens the drop-down to fit the widest item at the
		/// moment it opens and never narrows it. This can go past the cap of twice the box width
		/// set in InitForm.
		/// </summary>
		private void combobox_DropDown( object sender, System.EventArgs e )
		{
			ComboBox senderComboBox = sender as ComboBox;
			if( senderComboBox == null ) return; 
			Graphics g = senderComboBox.CreateGraphics();
			int width = senderComboBox.DropDownWidth;
			for(int i = 0; i < senderComboBox.Items.Count; i++)
			{
				int itemWidth = (int)g.MeasureString(senderComboBox.Items[i].ToString(),
					senderComboBox.Font).Width;
				if( width < itemWidth ) width = itemWidth;
			}
			g.Dispose();
			senderComboBox.DropDownWidth = width;
		}

		/// <summary>
		/// Disposes the designer-created components and then the form itself.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. Most sizes and texts come from the resource file. numLogLiveTime is
		/// limited to 10 to 55 with a default of 30 that InitForm replaces. Load is wired to
		/// InitForm and FormClosing to SaveSettings.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogViewer));
			this.LogView = new System.Windows.Forms.DataGridView();
			this.colEVDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colEVIPEVName = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colEVTYPE = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colEVDiscription = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.colEVID = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.dateTimeBefore = new System.Windows.Forms.DateTimePicker();
			this.dateTimeAfter = new System.Windows.Forms.DateTimePicker();
			this.cbEVTYPE = new System.Windows.Forms.ComboBox();
			this.dateTimeAfterTimePart = new System.Windows.Forms.DateTimePicker();
			this.dateTimeBeforeTimePart = new System.Windows.Forms.DateTimePicker();
			this.cbCamSellect = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.btSearch = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.numLogLiveTime = new System.Windows.Forms.NumericUpDown();
			this.label5 = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.gbData = new System.Windows.Forms.GroupBox();
			this.btExport = new System.Windows.Forms.Button();
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.gbExtraFilters = new System.Windows.Forms.GroupBox();
			this.gbDateTimeFilters = new System.Windows.Forms.GroupBox();
			this.panel1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(this.LogView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numLogLiveTime)).BeginInit();
			this.gbData.SuspendLayout();
			this.flowLayoutPanel1.SuspendLayout();
			this.gbExtraFilters.SuspendLayout();
			this.gbDateTimeFilters.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// LogView
			// 
			this.LogView.AllowUserToAddRows = false;
			this.LogView.AllowUserToResizeRows = false;
			this.LogView.BackgroundColor = System.Drawing.Color.White;
			this.LogView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.LogView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colEVDate,
            this.colEVIPEVName,
            this.colEVTYPE,
            this.colEVDiscription,
            this.colEVID});
			resources.ApplyResources(this.LogView, "LogView");
			this.LogView.Name = "LogView";
			this.LogView.ReadOnly = true;
			this.LogView.RowHeadersVisible = false;
			this.LogView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.LogView.CellPainting += new System.Windows.Forms.DataGridViewCellPaintingEventHandler(this.LogView_CellPainting);
			this.LogView.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.LogView_RowsAdded);
			this.LogView.RowsRemoved += new System.Windows.Forms.DataGridViewRowsRemovedEventHandler(this.LogView_RowsRemoved);
			// 
			// colEVDate
			// 
			this.colEVDate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
			resources.ApplyResources(this.colEVDate, "colEVDate");
			this.colEVDate.Name = "colEVDate";
			this.colEVDate.ReadOnly = true;
			this.colEVDate.Resizable = System.Windows.Forms.DataGridViewTriState.False;
			// 
			// colEVIPEVName
			// 
			resources.ApplyResources(this.colEVIPEVName, "colEVIPEVName");
			this.colEVIPEVName.Name = "colEVIPEVName";
			this.colEVIPEVName.ReadOnly = true;
			// 
			// colEVTYPE
			// 
			resources.ApplyResources(this.colEVTYPE, "colEVTYPE");
			this.colEVTYPE.Name = "colEVTYPE";
			this.colEVTYPE.ReadOnly = true;
			// 
			// colEVDiscription
			// 
			this.colEVDiscription.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.colEVDiscription, "colEVDiscription");
			this.colEVDiscription.Name = "colEVDiscription";
			this.colEVDiscription.ReadOnly = true;
			// 
			// colEVID
			// 
			resources.ApplyResources(this.colEVID, "colEVID");
			this.colEVID.Name = "colEVID";
			this.colEVID.ReadOnly = true;
			// 
			// dateTimeBefore
			// 
			resources.ApplyResources(this.dateTimeBefore, "dateTimeBefore");
			this.dateTimeBefore.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimeBefore.Name = "dateTimeBefore";
			this.dateTimeBefore.ValueChanged += new System.EventHandler(this.dateTimeBefore_ValueChanged);
			// 
			// dateTimeAfter
			// 
			resources.ApplyResources(this.dateTimeAfter, "dateTimeAfter");
			this.dateTimeAfter.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimeAfter.Name = "dateTimeAfter";
			this.dateTimeAfter.ValueChanged += new System.EventHandler(this.dateTimeAfter_ValueChanged);
			// 
			// cbEVTYPE
			// 
			resources.ApplyResources(this.cbEVTYPE, "cbEVTYPE");
			this.cbEVTYPE.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbEVTYPE.FormattingEnabled = true;
			this.cbEVTYPE.Name = "cbEVTYPE";
			this.cbEVTYPE.SelectedIndexChanged += new System.EventHandler(this.ChangeEVType);
			// 
			// dateTimeAfterTimePart
			// 
			resources.ApplyResources(this.dateTimeAfterTimePart, "dateTimeAfterTimePart");
			this.dateTimeAfterTimePart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimeAfterTimePart.Name = "dateTimeAfterTimePart";
			this.dateTimeAfterTimePart.ShowUpDown = true;
			this.dateTimeAfterTimePart.ValueChanged += new System.EventHandler(this.dateTimeAfterTimePart_ValueChanged);
			// 
			// dateTimeBeforeTimePart
			// 
			resources.ApplyResources(this.dateTimeBeforeTimePart, "dateTimeBeforeTimePart");
			this.dateTimeBeforeTimePart.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.dateTimeBeforeTimePart.Name = "dateTimeBeforeTimePart";
			this.dateTimeBeforeTimePart.ShowUpDown = true;
			this.dateTimeBeforeTimePart.ValueChanged += new System.EventHandler(this.dateTimeBeforeTimePart_ValueChanged);
			// 
			// cbCamSellect
			// 
			resources.ApplyResources(this.cbCamSellect, "cbCamSellect");
			this.cbCamSellect.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.Suggest;
			this.cbCamSellect.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.ListItems;
			this.cbCamSellect.DropDownWidth = 172;
			this.cbCamSellect.FormattingEnabled = true;
			this.cbCamSellect.Name = "cbCamSellect";
			this.cbCamSellect.DropDown += new System.EventHandler(this.combobox_DropDown);
			this.cbCamSellect.SelectedIndexChanged += new System.EventHandler(this.cbCamSellect_SelectedIndexChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// btSearch
			// 
			resources.ApplyResources(this.btSearch, "btSearch");
			this.btSearch.Name = "btSearch";
			this.btSearch.UseVisualStyleBackColor = true;
			this.btSearch.Click += new System.EventHandler(this.btSearch_Click);
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// numLogLiveTime
			// 
			resources.ApplyResources(this.numLogLiveTime, "numLogLiveTime");
			this.numLogLiveTime.Maximum = new decimal(new int[] {
            55,
            0,
            0,
            0});
			this.numLogLiveTime.Minimum = new decimal(new int[] {
            10,
            0,
            0,
            0});
			this.numLogLiveTime.Name = "numLogLiveTime";
			this.numLogLiveTime.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// gbData
			// 
			this.gbData.Controls.Add(this.btExport);
			this.gbData.Controls.Add(this.flowLayoutPanel1);
			this.gbData.Controls.Add(this.btSearch);
			resources.ApplyResources(this.gbData, "gbData");
			this.gbData.Name = "gbData";
			this.gbData.TabStop = false;
			// 
			// btExport
			// 
			resources.ApplyResources(this.btExport, "btExport");
			this.btExport.Name = "btExport";
			this.btExport.UseVisualStyleBackColor = true;
			this.btExport.Click += new System.EventHandler(this.btExport_Click);
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.Controls.Add(this.label5);
			this.flowLayoutPanel1.Controls.Add(this.numLogLiveTime);
			this.flowLayoutPanel1.Controls.Add(this.label6);
			resources.ApplyResources(this.flowLayoutPanel1, "flowLayoutPanel1");
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			// 
			// gbExtraFilters
			// 
			this.gbExtraFilters.Controls.Add(this.cbEVTYPE);
			this.gbExtraFilters.Controls.Add(this.label3);
			this.gbExtraFilters.Controls.Add(this.cbCamSellect);
			this.gbExtraFilters.Controls.Add(this.label4);
			resources.ApplyResources(this.gbExtraFilters, "gbExtraFilters");
			this.gbExtraFilters.Name = "gbExtraFilters";
			this.gbExtraFilters.TabStop = false;
			// 
			// gbDateTimeFilters
			// 
			this.gbDateTimeFilters.Controls.Add(this.label2);
			this.gbDateTimeFilters.Controls.Add(this.dateTimeAfterTimePart);
			this.gbDateTimeFilters.Controls.Add(this.dateTimeBeforeTimePart);
			this.gbDateTimeFilters.Controls.Add(this.dateTimeBefore);
			this.gbDateTimeFilters.Controls.Add(this.dateTimeAfter);
			this.gbDateTimeFilters.Controls.Add(this.label1);
			resources.ApplyResources(this.gbDateTimeFilters, "gbDateTimeFilters");
			this.gbDateTimeFilters.Name = "gbDateTimeFilters";
			this.gbDateTimeFilters.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.gbDateTimeFilters);
			this.panel1.Controls.Add(this.gbData);
			this.panel1.Controls.Add(this.gbExtraFilters);
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Name = "panel1";
			// 
			// LogViewer
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.LogView);
			this.Controls.Add(this.panel1);
			this.MinimizeBox = false;
			this.Name = "LogViewer";
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.SaveSettings);
			this.Load += new System.EventHandler(this.InitForm);
			((System.ComponentModel.ISupportInitialize)(this.LogView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numLogLiveTime)).EndInit();
			this.gbData.ResumeLayout(false);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.gbExtraFilters.ResumeLayout(false);
			this.gbExtraFilters.PerformLayout();
			this.gbDateTimeFilters.ResumeLayout(false);
			this.gbDateTimeFilters.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
