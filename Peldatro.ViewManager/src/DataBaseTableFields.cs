/*
 * Holds the column lists of the view manager's database tables as string constants, one per table.
 * Each is a comma-separated run of column name and SQL type pairs. The abstract class only groups
 * them, so they are read through the class name and no instance is made.
 */
namespace Peldatro.ViewManager {
	internal abstract class DataBaseTableFields {

		public const string MonitorFields = "MonitorID Integer, Resolution Varchar(30), Visible SMALLINT";
		public const string ViewTemplateFields = "ViewTemplateID Integer, ViewTemplateName Varchar(255), ViewNum Integer,IsWide smallint, ViewData Blob";
		/// <summary>
		/// Split over two literals joined at compile time; the comma ending the first literal
		/// separates the columns.
		/// </summary>
		public const string MonitorViewListFields = "MonitorViewListID Integer, MonitorViewName Varchar(255)," +
		                                            "ViewTemplateID Integer,MonitorID Integer";

		public const string CameraMonitorViewFields = "MonitorViewListID Integer,CameraID Integer," +
		                                              "PanelNum Integer, GroupID Integer";

		public const string CameraMonitorFields = "MonitorID Integer, CameraID Integer, GroupID Integer";
		public const string CameraSignalAction = "CameraID Integer, CameraSignalType Varchar(100)," +
		                                         "SignalActionType Varchar(100), Parameters Blob, PlaySoundDuration Integer";

		/// <summary>
		/// Same column text as CameraSignalAction, column for column.
		/// </summary>
		public const string CameraSignalAction2 = "CameraID Integer, CameraSignalType Varchar(100)," +
		                                          "SignalActionType Varchar(100), Parameters Blob, PlaySoundDuration Integer";

		public const string GroupsFields = "GroupID INTEGER, GroupName VARCHAR(100),IsSelected SMALLINT";
		public const string CameraGroupFields = "GroupID INTEGER, CameraID INTEGER";
		public const string UserGridFields = "ViewTemplateID INTEGER, GroupID INTEGER, MonitorID Integer, Width INTEGER, Height INTEGER, Data Blob";
	}
}
