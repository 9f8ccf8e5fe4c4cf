using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using Peldatro.DifferentPublishExceptions;
using Peldatro.Camera;
using Peldatro.CamManager;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using VideoSource;

namespace Peldatro.ViewManager
{


    /// <summary>
    /// thrown when "check db struct operation failed"
    /// </summary>

    [Serializable]
    public class CheckDataBaseStructException : BaseApplicationException
    {

        /// <summary>
        /// The database name fills {0} of the CheckDataBaseStructException text. The overloads that
        /// take a table name use a second text, with {1} for the table.
        /// </summary>
        public CheckDataBaseStructException(string dbName) 
            : base(String.Format(ErrorMessages.CheckDataBaseStructException, dbName))
        {

        }
        /// <summary>
        /// Check DataBase Structure with table name
        /// </summary>
        /// <param name="dbName">name of data base</param>
		/// <param name="tableName">name of table</param>
        /// <param name="ex">exception</param>
        public CheckDataBaseStructException(string dbName, string tableName, Exception ex)
            : base(String.Format(ErrorMessages.CheckDataBaseStructWithTableException, dbName, tableName), ex)
        {

        }

        /// <summary>
        /// Same text as the overload above, without an inner exception.
        /// </summary>
        public CheckDataBaseStructException(string dbName, string tableName)
            : base(String.Format(ErrorMessages.CheckDataBaseStructWithTableException, dbName, tableName))
        {

        }

        /// <summary>
        /// The message leaves out the table. inner is kept as InnerException.
        /// </summary>
        public CheckDataBaseStructException(string dbName, Exception inner)
            : base(String.Format(ErrorMessages.CheckDataBaseStructException, dbName), inner)
        {

        }

        /// <summary>
        /// Required to deserialize this [Serializable] exception. Without it, rebuilding the
        /// exception on the far side of a serialization boundary fails.
        /// </summary>
        protected CheckDataBaseStructException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
    }

    /// <summary>
    /// thrown when "update ui data operation failed"
    /// </summary>
    /// 
    [Serializable]
    public class UpdateDBDataException : BaseApplicationException
    {

        /// <summary>
        /// dbName fills {0}. A null dbName is formatted as an empty string rather than throwing.
        /// </summary>
        public UpdateDBDataException(string dbName) : base(String.Format(ErrorMessages.UpdateDBDataException, dbName)) { }

        /// <summary>
        /// Update Dataset
        /// </summary>
        /// <param name="dbName">name of data base</param>        
        /// <param name="inner">exception</param>
        public UpdateDBDataException(string dbName,  Exception inner) : base(String.Format(ErrorMessages.UpdateDBDataException, dbName), inner) { }

        /// <summary>
        /// Required for deserialization, as for CheckDataBaseStructException.
        /// </summary>
        protected UpdateDBDataException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

	/// <summary>
	/// thrown when "view manager load operation failed"
	/// </summary>
	[Serializable]
	public class ViewManagerLoadException : BaseApplicationException
	{
		/// <summary>
		/// Fixed text with no placeholders, so the message never says which view failed.
		/// </summary>
		public ViewManagerLoadException() : base(ErrorMessages.ViewManagerLoadException) {}

		/// <summary>
		/// The message is always the same, and only inner carries the actual cause.
		/// </summary>
		public ViewManagerLoadException(Exception inner) : base(ErrorMessages.ViewManagerLoadException,inner) {}
		/// <param name="info">info</param>
		/// <param name="context"><see cref="System.Runtime.Serialization.StreamingContext"/></param>		
		protected ViewManagerLoadException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// thrown when "monitor load operation failed" 
	/// </summary>
	[Serializable]
	public class MonitorLoadException : BaseApplicationException
	{
        /// <summary>
		///  monitor load operation failed
		/// </summary>
		/// <param name="monitorNum">monitorNum</param>
		public MonitorLoadException (int monitorNum) :	base(String.Format(ErrorMessages.MonitorLoadException, Convert.ToString(monitorNum+1))) {}
		
		/// <summary>
		/// monitor load operation failed
		/// </summary>
		/// <param name="monitorNum">monitor number</param>
		/// <param name="inner">exception</param>
		public MonitorLoadException (int monitorNum, Exception inner) : base (String.Format(ErrorMessages.MonitorLoadException, Convert.ToString(monitorNum+1)), inner) {}
		/// <param name="info">info</param>
		/// <param name="context">
		///  <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>		
		protected MonitorLoadException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// thrown when "template construct operation failed"
	/// </summary>
	[Serializable]
	public class TemplateCreateException : BaseApplicationException
	{
		/// <summary>
		/// template construct operation failed
		/// </summary>
		/// <param name="templateName">template name</param>
		public TemplateCreateException(string templateName) : base(String.Format(ErrorMessages.TemplateCreateException, templateName)) {}
		
		/// <summary>
		/// template construct operation failed
		/// </summary>
		/// <param name="templateName">template name</param>
		/// <param name="inner">exception</param>
		public TemplateCreateException(string templateName, Exception inner) : base(String.Format(ErrorMessages.TemplateCreateException, templateName), inner) {}
		/// <param name="info">info</param>
		/// <param name="context">
		/// <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>
		protected TemplateCreateException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// thrown when "monitor create operation failed"
	/// </summary>
	[Serializable]
	public class MonitorCreateException : BaseApplicationException
	{
		/// <summary>
		/// monitor create operation failed
		/// </summary>
		/// <param name="monitorNum">monitor number</param>
		public MonitorCreateException(int monitorNum) : base(String.Format(ErrorMessages.MonitorCreateException, Convert.ToString(monitorNum)))	
		{
		}

		/// <summary>
		/// monitor create operation failed
		/// </summary>
		/// <param name="monitorNum">monitor number</param>
		/// <param name="inner">exception</param>
		public MonitorCreateException(int monitorNum, Exception inner) : base(String.Format(ErrorMessages.MonitorCreateException, Convert.ToString(monitorNum)), inner) {}
		/// <param name="info">info</param>
		/// <param name="context">
		/// <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>
		protected MonitorCreateException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	///	thrown when "can't construct active videolist"
	/// </summary>
	[Serializable]
	public class ViewListBuildException : BaseApplicationException
	{
		/// <summary>
		/// can't construct active videolist
		/// </summary>
		/// <param name="tplName">template name</param>
		public ViewListBuildException(string tplName) : base(String.Format(ErrorMessages.ViewListBuildException, tplName)) {}

		/// <summary>
		/// can't construct active videolist
		/// </summary>
		/// <param name="tplName">template name</param>
		/// <param name="inner">exception</param>
		public ViewListBuildException(string tplName, Exception inner) : base (String.Format(ErrorMessages.ViewListBuildException, tplName), inner) {}
		/// <param name="info">info</param>
		/// <param name="context">
		/// <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>
		protected ViewListBuildException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// thrown when "videolist create operation failed"
	/// </summary>
	[Serializable]
	public class ViewListCreateException : BaseApplicationException
	{
		/// <summary>
		/// videolist create operation failed
		/// </summary>
		/// <param name="detail">detail</param>
		public ViewListCreateException(string detail) : base(String.Format(ErrorMessages.ViewListCreateException, detail)) {}

		/// <summary>
		/// videolist create operation failed
		/// </summary>
		/// <param name="detail">detail</param>
		/// <param name="inner">exception</param>
		public ViewListCreateException(string detail, Exception inner) : base(String.Format(ErrorMessages.ViewListCreateException, detail), inner) {}

		/// <summary>
		/// videolist create operation failed
		/// </summary>
		/// <param name="inner">exception</param>
		public ViewListCreateException(Exception inner) : base(String.Format(ErrorMessages.ViewListCreateExceptionWithoutDetail), inner) {}

		/// <param name="info">info</param>
		/// <param name="context">
		/// <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>
		protected ViewListCreateException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// thrown when "change videolist operation failed" 
	/// </summary>
	[Serializable]
	public class ViewListChangeException : BaseApplicationException
	{
		/// <summary>
		/// change videolist operation failed 
		/// </summary>
		/// <param name="tplName">template name</param>
		/// <param name="monitorNum">monitor number</param>
		public ViewListChangeException(string tplName, int monitorNum) : base(String.Format(ErrorMessages.ViewListChangeException, tplName, Convert.ToString(monitorNum))) 
		{
		}

		/// <summary>
		/// change videolist operation failed
		/// </summary>
		/// <param name="tplName">template name</param>
		/// <param name="monitorNum">monitor number</param>
		/// <param name="inner">exception</param>
		public ViewListChangeException(string tplName, int monitorNum, Exception inner) : base(String.Format(ErrorMessages.ViewListChangeException, tplName, Convert.ToString(monitorNum)), inner) {}
		/// <param name="info">info</param>
		/// <param name="context">
		/// <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>
		protected ViewListChangeException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// thrown when "player request operation failed"
	/// </summary>
	[Serializable]
	public class PlayerRequestException : DifferentPublishException
	{
		/// <summary>
		/// player request operation failed
		/// </summary>
		/// <param name="conStr">conection string</param>
		public PlayerRequestException(VideoSource.ConString conStr) : base(String.Format(ErrorMessages.PlayerRequestException, conStr.ip))
		{
            // Every non-serialization constructor of the DifferentPublishException types in this
            // file sets OnlyExceptions. A new overload needs the same line to be published the
            // same way.
            publishVariant = PublishVariants.OnlyExceptions;
		}
        /// <summary>
        /// player request operation failed
        /// </summary>
        /// <param name="conStr">connection string</param>
        /// <param name="inner">exception</param>
        public PlayerRequestException(VideoSource.ConString conStr, Exception inner) : base(String.Format(ErrorMessages.PlayerRequestException, conStr.ip), inner)
		{
            // conStr must be non-null in both overloads. conStr.ip is read while the message is
            // built, so a null argument raises NullReferenceException before this body runs.
            publishVariant= PublishVariants.OnlyExceptions;
        }
		/// <param name="info">info</param>
		/// <param name="context">
		/// <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>		
		protected PlayerRequestException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// thrown when "VideoPanel drag and drop operation failed"
	/// </summary>
	[Serializable]
	public class VideoPanelDragDropException : BaseApplicationException
	{

		/// <summary>
		///  VideoPanel drag and drop operation failed 
		/// </summary>
		public VideoPanelDragDropException() : base(ErrorMessages.VideoPanelDragDropException) {}

		/// <summary>
		/// VideoPanel drag and drop operation failed
		/// </summary>
		/// <param name="inner">exception</param>
		public VideoPanelDragDropException(Exception inner) : base(ErrorMessages.VideoPanelDragDropException, inner) {}
		/// <param name="info">info</param>
		/// <param name="context">
		/// <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>
		protected VideoPanelDragDropException(SerializationInfo info, StreamingContext context) : base(info, context) {}

	}
    /// <summary>
    /// thrown when "check device content operation failed"
    /// </summary>    
    [Serializable]
    public class CheckDeviceContent : DifferentPublishException
    {
        /// <summary>
		/// check device content operation failed
        /// </summary>        
		public CheckDeviceContent(string devName) : base(String.Format(ErrorMessages.CheckDeviceContent, devName)) 
		{
            // devName fills {0}. The formatted text ends by asking whether to delete the device,
            // so it reads as a question to the user.
            publishVariant = PublishVariants.OnlyExceptions;
		}
        /// <summary>
        /// Same text as the overload above, with ex kept as the inner exception.
        /// </summary>
        public CheckDeviceContent(string devName, Exception ex)
            : base(String.Format(ErrorMessages.CheckDeviceContent, devName), ex) 
		{
            // Repeated in each overload because these constructors do not chain to one another.
            publishVariant = PublishVariants.OnlyExceptions;
		}
		/// <param name="info">info</param>
		/// <param name="context">
		/// <see cref="System.Runtime.Serialization.StreamingContext"/>
		/// </param>		
		protected CheckDeviceContent(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
	/// <summary>
	/// thrown when "profile display operation failed"
	/// </summary>
	[Serializable]
	public class UpdateProfilesForDisplayException : DifferentPublishException
	{
		/// <summary>
		/// profile display operation failed
		/// </summary>
		/// <param name="camera">camera</param>
        /// <param name="mode">mode</param>
        public UpdateProfilesForDisplayException(IAMCamera camera, string mode) : base(String.Format(ErrorMessages.UpdateProfilesForDisplayException,
			camera.conString.Host, camera.DisplayOnFullScreenProfileKey, camera.DisplayOnMultyScreenProfileKey, camera.conString.ProfileKey, mode))
		{
            // camera and camera.conString must be non-null. Four values are read from them to
            // build the message before this body runs.
            publishVariant = PublishVariants.OnlyExceptions;
		}

		/// <summary>
		/// profile display operation failed
		/// </summary>
		/// <param name="camera">camera</param>
        /// <param name="mode">mode</param>
		/// <param name="ex">exception</param>
        public UpdateProfilesForDisplayException(IAMCamera camera, string mode, Exception ex) : base(String.Format(ErrorMessages.UpdateProfilesForDisplayException,
			camera.conString.Host, camera.DisplayOnFullScreenProfileKey, camera.DisplayOnMultyScreenProfileKey, camera.conString.ProfileKey, mode), ex)
		{
            // Formats the same text as the overload above. Keep the argument lists of both
            // overloads in step.
            publishVariant = PublishVariants.OnlyExceptions;
		}
		/// <summary>
		/// Unlike the other constructors, this one leaves publishVariant to the base constructor.
		/// </summary>
		protected UpdateProfilesForDisplayException(SerializationInfo info, StreamingContext context) : base(info, context) {}
		
	}

	/// <summary>
	/// thrown when "can't get cameraList from constructed monitor"
	/// </summary>
	[Serializable]
	public class GetCameraListFromMonitorException : DifferentPublishException
	{
		/// <summary>
		/// can't get cameraList from constructed monitor
		/// </summary>
		public GetCameraListFromMonitorException(): base(ErrorMessages.GetCameraListFromMonitorException) 
		{
            // No placeholders, so the text is fixed.
            publishVariant = PublishVariants.OnlyExceptions;
		}

		/// <summary>
		/// can't get cameraList from constructed monitor
		/// </summary>
		public GetCameraListFromMonitorException(Exception ex): base(ErrorMessages.GetCameraListFromMonitorException, ex)
		{
            // ex becomes the inner exception. The message matches the parameterless form.
            publishVariant = PublishVariants.OnlyExceptions;
		}
		/// <summary>
		/// Required to deserialize. It leaves publishVariant to the base constructor.
		/// </summary>
		protected GetCameraListFromMonitorException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}

	/// <summary>
	/// thrown when "restore lost camera relations failed"
	/// </summary>
	[Serializable]
	public class RestoreLostCameraRelationsException : DifferentPublishException
	{
		/// <summary>
		/// restore lost camera relations failed
		/// </summary>
		public RestoreLostCameraRelationsException(): base(ErrorMessages.RestoreLostCameraRelationsException) 
		{
            // Fixed text that names no camera, so any detail comes only from an inner exception.
            publishVariant = PublishVariants.OnlyExceptions;
		}
		/// <summary>
		/// restore lost camera relations failed
		/// </summary>
		public RestoreLostCameraRelationsException(Exception inner): base(ErrorMessages.RestoreLostCameraRelationsException, inner) 
		{
            // inner is chained. The message is the same as the parameterless form.
            publishVariant = PublishVariants.OnlyExceptions;
		}
		/// <summary>
		/// Required to deserialize. It leaves publishVariant to the base constructor.
		/// </summary>
		protected RestoreLostCameraRelationsException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}
