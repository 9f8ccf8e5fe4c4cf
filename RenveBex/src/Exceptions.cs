/*
 * Declares the application's exception types. Each builds its message from an entry in
 * ErrorMessages, filling in a device address, host, file name or other detail where the
 * constructor takes one, and keeps the inner exception when one is given. Types derived from
 * DifferentPublishException also set publishVariant in their constructors, choosing Message, Log
 * or LogAndMessage. Types derived from BaseApplicationException make no such choice. Each type has
 * a (SerializationInfo, StreamingContext) constructor that only passes through to the base, as
 * custom serialization of a [Serializable] exception requires.
 */
using Peldatro.DifferentPublishExceptions;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System;
using System.Runtime.Serialization;
using System.Windows.Forms;
using VideoSource;

namespace RenveBex
{

	/// <summary>
	/// Выбрасывается при неудаче на шаге создания плеера
	/// </summary>
	[Serializable]
	public class UnableCreatePlayerException : BaseApplicationException
	{
		/// <summary>
		/// The address becomes argument {0} of the ErrorMessages.UnableCreatePlayerException
		/// format, and the resulting text is passed to the base as the message.
		/// </summary>
		public UnableCreatePlayerException(string ipAddress, string functionName)
            : base(string.Format(ErrorMessages.UnableCreatePlayerException, ipAddress))
        {

		}

		/// <summary>
		/// Same message as the two-argument overload, with the failure that caused it kept as the
		/// inner exception.
		/// </summary>
		public UnableCreatePlayerException(string ipAddress, string functionName, System.Exception inner)
            : base(string.Format(ErrorMessages.UnableCreatePlayerException, ipAddress), inner)
		{

		}

		/// <summary>
		/// Runs when a serialized instance is rebuilt. All state comes from the base class reading
		/// info.
		/// </summary>
		protected UnableCreatePlayerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается при неудаче/истечении времени получения кадра
	/// </summary>
	[Serializable]
	public class FrameRecieveException : BaseApplicationException
	{
		/// <summary>
		/// camIP is passed as argument {0} of the format string, so the message names the camera
		/// concerned.
		/// </summary>
		public FrameRecieveException(string camIP)
            : base(string.Format(ErrorMessages.FrameRecieveException, camIP))
        {

		}

		public FrameRecieveException(string camIP, System.Exception inner)
            : base(string.Format(ErrorMessages.FrameRecieveException, camIP), inner)
		{

		}

		/// <summary>
		/// Deserialization restores the message and inner exception through the base. The camIP
		/// text is not formatted again.
		/// </summary>
		protected FrameRecieveException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается в случае неудачного переключения потоков
	/// </summary>
	[Serializable]
	public class SwitchingBetweenCamerasException : BaseApplicationException
	{
		/// <summary>
		/// Takes no detail. The message is the resource text as it stands, with no formatting
		/// applied.
		/// </summary>
		public SwitchingBetweenCamerasException()
            : base(ErrorMessages.SwitchingBetweenCamerasException)
        {

		}

		/// <summary>
		/// Wraps the switching failure without adding any camera detail to the message.
		/// </summary>
		public SwitchingBetweenCamerasException(System.Exception inner)
            : base(ErrorMessages.SwitchingBetweenCamerasException, inner)
		{

		}

		protected SwitchingBetweenCamerasException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается в случае почти любого исключения при запуске плеера
	/// </summary>
	[Serializable]
	public class VideoPlayerExecuteException : BaseApplicationException
	{
		/// <summary>
		/// The message is the fixed resource text. Use the inner-exception overload below when
		/// wrapping a caught exception, so that its type and stack are kept.
		/// </summary>
		public VideoPlayerExecuteException()
            : base(ErrorMessages.VideoPlayerExecuteException)
		{

		}

		public VideoPlayerExecuteException(System.Exception inner)
            : base(ErrorMessages.VideoPlayerExecuteException, inner)
		{

		}

		protected VideoPlayerExecuteException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{

		}
	}

	/// <summary>
	/// Выбрасывается если не был найден исполняемый файл плеера
	/// </summary>
	[Serializable]
	public class VideoPlayerExecutableFileNotFoundException : BaseApplicationException
	{
		/// <summary>
		/// fileName goes into the format, so the message shows which player executable was not
		/// found.
		/// </summary>
		public VideoPlayerExecutableFileNotFoundException(string fileName)
            : base(string.Format(ErrorMessages.VideoPlayerExecutableFileNotFoundException, fileName))
        {

		}

		/// <summary>
		/// Same formatted file-name message, with the inner exception kept.
		/// </summary>
		public VideoPlayerExecutableFileNotFoundException(string fileName, System.Exception inner)
            : base(string.Format(ErrorMessages.VideoPlayerExecutableFileNotFoundException, fileName), inner)
		{

		}

		protected VideoPlayerExecutableFileNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если не удалось добавить приложение в автозапуск
	/// </summary>
	[Serializable]
	public class AutoStartAddException : DifferentPublishException
	{
		/// <summary>
		/// Sets publishVariant to PublishVariants.Message after the base constructor has run. The
		/// inner-exception overload repeats the same assignment.
		/// </summary>
		public AutoStartAddException()
            : base(ErrorMessages.AutoStartAddException)
        {
			publishVariant = PublishVariants.Message;
		}

		public AutoStartAddException(System.Exception inner)
            : base(ErrorMessages.AutoStartAddException, inner)
		{
			publishVariant = PublishVariants.Message;
		}

		protected AutoStartAddException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается в случае, если не удалось изменить настройки устройства, получаемые через метод Device.GetOptions
	/// </summary>
	[Serializable]
	public class CamOptionsSettingException : BaseApplicationException
	{
		/// <summary>
		/// connectionParams.ip is read while the base arguments are built, so a null
		/// connectionParams throws NullReferenceException before any base constructor runs.
		/// </summary>
		public CamOptionsSettingException(ConString connectionParams)
            : base(string.Format(ErrorMessages.CamOptionsSettingException, connectionParams.ip))
        {

		}

		public CamOptionsSettingException(ConString connectionParams, System.Exception inner)
            : base(string.Format(ErrorMessages.CamOptionsSettingException, connectionParams.ip), inner)
		{

		}

		protected CamOptionsSettingException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается в случае, если не удалось настроить параметры соединения с устройством
	/// </summary>
	[Serializable]
	public class ConfigureConnectionSettingsException : BaseApplicationException
	{
		/// <summary>
		/// Unlike the ip-based exceptions, this one accepts a null conString: the HttpHost argument
		/// becomes an empty string, so {0} is replaced by nothing.
		/// </summary>
		public ConfigureConnectionSettingsException(ConString conString)
            : base(string.Format(ErrorMessages.ConfigureConnectionSettingsException, conString != null ? conString.HttpHost : string.Empty))
        {

		}

		/// <summary>
		/// Same null guard on conString as the overload above. The inner exception is passed
		/// through unchanged.
		/// </summary>
		public ConfigureConnectionSettingsException(ConString conString, System.Exception inner)
            : base(string.Format(ErrorMessages.ConfigureConnectionSettingsException, conString != null ? conString.HttpHost : string.Empty), inner)
		{

		}

		protected ConfigureConnectionSettingsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается,если Add event/action неудачно
	/// </summary>
	[Serializable]
	public class AddEventActionException : BaseApplicationException
	{
		/// <summary>
		/// The message shows connectionParams.ip. The remove and edit event/action exceptions below
		/// follow the same ip-based pattern.
		/// </summary>
		public AddEventActionException(ConString connectionParams)
            : base(string.Format(ErrorMessages.AddEventActionException, connectionParams.ip))
        {

		}

		public AddEventActionException(ConString connectionParams, System.Exception inner)
            : base(string.Format(ErrorMessages.AddEventActionException, connectionParams.ip), inner)
		{

		}

		protected AddEventActionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается,если ошибка в Remove event/action
	/// </summary>
	[Serializable]
	public class RemoveEventActionException : BaseApplicationException
	{
		/// <summary>
		/// connectionParams must be non-null here too, since ip is read while the message is built.
		/// </summary>
		public RemoveEventActionException(ConString connectionParams)
            : base(string.Format(ErrorMessages.RemoveEventActionException, connectionParams.ip))
        {

		}

		public RemoveEventActionException(ConString connectionParams, System.Exception inner)
            : base(string.Format(ErrorMessages.RemoveEventActionException, connectionParams.ip), inner)
		{

		}

		protected RemoveEventActionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается,если Edit event/action неудачно
	/// </summary>
	[Serializable]
	public class EditEventActionException : BaseApplicationException
	{
		/// <summary>
		/// Same shape as the add and remove variants, differing only in the ErrorMessages entry
		/// used.
		/// </summary>
		public EditEventActionException(ConString connectionParams)
            : base(string.Format(ErrorMessages.EditEventActionException, connectionParams.ip))
        {

		}

		public EditEventActionException(ConString connectionParams, System.Exception inner)
            : base(string.Format(ErrorMessages.EditEventActionException, connectionParams.ip), inner)
		{

		}

		protected EditEventActionException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается если не удалось освободить неиспользуемые устройства
	/// </summary>
	[Serializable]
	public class RemoveUnusedConnectionsException : DifferentPublishException
	{
		/// <summary>
		/// Chooses PublishVariants.Message in both public constructors, as the autostart and exit
		/// exceptions do.
		/// </summary>
		public RemoveUnusedConnectionsException()
            : base(ErrorMessages.RemoveUnusedConnectionsException)
        {
			publishVariant = PublishVariants.Message;
		}

		public RemoveUnusedConnectionsException(System.Exception inner)
            : base(ErrorMessages.RemoveUnusedConnectionsException, inner)
		{
			publishVariant = PublishVariants.Message;
		}

		protected RemoveUnusedConnectionsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается если не удалось применить настройки
	/// </summary>
	[Serializable]
	public class ApplySettingsException : DifferentPublishException
	{
		/// <summary>
		/// The only type here whose constructors fix PublishVariants.Log. The others fix Message or
		/// LogAndMessage, or let the caller choose.
		/// </summary>
		public ApplySettingsException()
            : base(ErrorMessages.ApplySettingsException)
        {
			publishVariant = PublishVariants.Log;
		}

		public ApplySettingsException(System.Exception inner)
            : base(ErrorMessages.ApplySettingsException, inner)
		{
			publishVariant = PublishVariants.Log;
		}

		protected ApplySettingsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается при ошибке в течении выхода из программы
	/// </summary>
	[Serializable]
	public class ApplicationExitException : DifferentPublishException
	{
		/// <summary>
		/// As in the other DifferentPublishException types, the variant is assigned in the
		/// constructor body, after the base has stored the message and inner exception.
		/// </summary>
		public ApplicationExitException()
            : base(ErrorMessages.ApplicationExitException)
        {
			publishVariant = PublishVariants.Message;
		}

		public ApplicationExitException(System.Exception inner)
            : base(ErrorMessages.ApplicationExitException, inner)
		{
			publishVariant = PublishVariants.Message;
		}

		protected ApplicationExitException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если не удалось запустить тур
	/// </summary>
	[Serializable]
	public class StartTourException : BaseApplicationException
	{
		/// <summary>
		/// connectionParams.ip names the device whose tour failed to start. A null connectionParams
		/// throws before the exception exists.
		/// </summary>
		public StartTourException(ConString connectionParams)
            : base(string.Format(ErrorMessages.StartTourException, connectionParams.ip))
        {

		}

		public StartTourException(ConString connectionParams, System.Exception inner)
            : base(string.Format(ErrorMessages.StartTourException, connectionParams.ip), inner)
		{

		}

		protected StartTourException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если не удалось проинсталлировать ffdshow
	/// </summary>
	[Serializable]
	public class FFDShowConfigureException : BaseApplicationException
	{
		/// <summary>
		/// Takes no address or detail. The message is the resource text for the ffdshow
		/// configuration failure.
		/// </summary>
		public FFDShowConfigureException()
            : base(ErrorMessages.FFDShowConfigureException)
        {

		}

		public FFDShowConfigureException(System.Exception inner)
            : base(ErrorMessages.FFDShowConfigureException, inner)
		{

		}

		protected FFDShowConfigureException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если при добавлении устройства что-то пошло не так
	/// </summary>
	[Serializable]
	public class AddingCameraException : DifferentPublishException
	{
		/// <summary>
		/// conString.ip fills the message. The (ipAddress, port, inner) overload below serves
		/// callers that have no ConString.
		/// </summary>
		public AddingCameraException(ConString conString)
            : base(string.Format(ErrorMessages.AddingCameraException, conString.ip))
        {
			publishVariant = PublishVariants.Message;
		}

		/// <summary>
		/// Same conString.ip message as above, so a null conString throws here as well.
		/// </summary>
		public AddingCameraException(ConString conString, System.Exception inner)
            : base(string.Format(ErrorMessages.AddingCameraException, conString.ip), inner)
		{
			publishVariant = PublishVariants.Message;
		}

		/// <summary>
		/// Joins host and port as "{0}:{1}" before inserting the result into the message. For
		/// example, host "cam" and port 8080 give "cam:8080".
		/// </summary>
		public AddingCameraException(string ipAddress, int port, System.Exception inner)
            : base(string.Format(ErrorMessages.AddingCameraException, string.Format("{0}:{1}", ipAddress, port)), inner)
		{
			publishVariant = PublishVariants.Message;
		}

		protected AddingCameraException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если при запуске процесса что-то пошло не так
	/// </summary>
	[Serializable]
	public class RunProcessException : DifferentPublishException
	{
		/// <summary>
		/// Chooses PublishVariants.Message. The message carries no process name or other detail.
		/// </summary>
		public RunProcessException()
            : base(ErrorMessages.RunProcessException)
        {
			publishVariant = PublishVariants.Message;
		}

		public RunProcessException(System.Exception inner)
            : base(ErrorMessages.RunProcessException, inner)
		{
			publishVariant = PublishVariants.Message;
		}

		protected RunProcessException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если при добавлении профиля что-то пошло не так
	/// </summary>
	[Serializable]
	public class AddingProfileException : DifferentPublishException
	{
		/// <summary>
		/// ProfileKey is converted with Convert.ToInt32 and raised by one, so key 0 is shown as 1
		/// and key 2 as 3. A key that cannot be converted makes Convert.ToInt32 throw while this
		/// exception is being built. The ip is argument {1}.
		/// </summary>
		public AddingProfileException(ConString conString)
            : base(string.Format(ErrorMessages.AddingProfileException, Convert.ToInt32(conString.ProfileKey) + 1, conString.ip))
        {
			// Chooses LogAndMessage, unlike the device exceptions above that fix Message.
			publishVariant = PublishVariants.LogAndMessage;
		}

		public AddingProfileException(ConString conString, Exception inner)
            : base(string.Format(ErrorMessages.AddingProfileException, Convert.ToInt32(conString.ProfileKey) + 1, conString.ip), inner)
		{
			publishVariant = PublishVariants.LogAndMessage;
		}

		protected AddingProfileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если устройство не перезагрузилось после изменения сетевых настроек
	/// </summary>
	[Serializable]
	public class CameraRebootWithNetworkSettingschangeException : DifferentPublishException
	{
        /// <summary>
        /// The only public constructor requires an inner exception, so this type is always raised
        /// as a wrapper around another failure.
        /// </summary>
        public CameraRebootWithNetworkSettingschangeException(Exception inner)
            : base(ErrorMessages.CameraRebootWithNetworkSettingschangeException, inner)
        {
            publishVariant = PublishVariants.Message;
        }

        protected CameraRebootWithNetworkSettingschangeException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

        }
	}

	/// <summary>
	/// Выбрасывается, если не удалось изменить настройки монитора
	/// </summary>
	[Serializable]
	public class MonitorSettingsException : DifferentPublishException
	{
		/// <summary>
		/// The format array orders its arguments as monId {0}, context {1}, value {2}, dataType
		/// {3}, which differs from the parameter order. The ErrorMessages text must stay in step
		/// with this array.
		/// </summary>
		public MonitorSettingsException(int monId, DataGridViewDataErrorContexts context, Type dataType, object value, Exception inner)
            : base(string.Format(ErrorMessages.MonitorSettingsException, new object[4] { monId, context, value, dataType }), inner)
        {
			publishVariant = PublishVariants.Message;
		}

		/// <summary>
		/// This serialization constructor is public, while the other types declare theirs
		/// protected.
		/// </summary>
		public MonitorSettingsException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если не удалось заполнить список аудиоустройств
	/// </summary>
	[Serializable]
	public class LoadAudioDevicesListException : DifferentPublishException
	{
		/// <summary>
		/// The caller may pass another variant, for example PublishVariants.Log. The this. prefix
		/// is needed because the parameter has the same name as the inherited field it sets.
		/// </summary>
		public LoadAudioDevicesListException(Exception inner, PublishVariants publishVariant = PublishVariants.Message)
            : base(ErrorMessages.LoadAudioDevicesListError, inner)
        {
			this.publishVariant = publishVariant;
		}

		protected LoadAudioDevicesListException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {

		}
	}

	/// <summary>
	/// Выбрасывается, если не удалось начать запись аудио в сервисе записи
	/// </summary>
	[Serializable]
	public class StartAudioRecordException : BaseApplicationException
	{
		/// <summary>
		/// Only a wrapping constructor exists, so the original failure is always kept as the inner
		/// exception.
		/// </summary>
		public StartAudioRecordException(System.Exception inner)
            : base(ErrorMessages.StartAudioRecordException, inner)
		{

		}

		protected StartAudioRecordException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{

		}
	}

	/// <summary>
	/// Выбрасывается, если сервис записи не подключен
	/// </summary>
	[Serializable]
	public class RecordServiceNotConnectException : BaseApplicationException
	{
		/// <summary>
		/// Has no inner-exception overload. The message is the fixed resource text.
		/// </summary>
		public RecordServiceNotConnectException()
            : base(ErrorMessages.RecordServiceNotConnectException)
		{

		}

		protected RecordServiceNotConnectException(SerializationInfo info, StreamingContext context)
            : base(info, context)
		{

		}
	}
}
