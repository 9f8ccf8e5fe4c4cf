/*
 * Base for alarm actions. It holds the action type, the owning event and a settings object, keeps
 * the settings as a byte blob in a data row's "Parameters" column, edits a clone of them in
 * ActionSettingsForm, and runs a test alarm through the subclass's Run. EventActionException
 * labels a failure with the action type and the camera's connection string.
 */
using System;
using System.Data;
using System.Windows.Forms;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using Peldatro.Camera;

namespace EventManager
{
    /// <summary>
    /// Общее у всех действий: имя, настройки в строке таблицы действий, окно настроек, тестовый запуск
    /// </summary>
    public abstract class BaseEventAction : IEventAction
    {
        protected BaseEventAction(SignalActionType type, ICamEvent parent, EventActionSettings settings)
        {
            Type = type;
            Parent = parent;
            Settings = settings;
        }

        /// <summary>
        /// Resource key "Action_" plus the enum name; for example, a PopupWindow action reads
        /// "Action_PopupWindow".
        /// </summary>
        public string Name => Messages.ResourceManager.GetString("Action_" + Type, Messages.Culture);

        public SignalActionType Type { get; }

        public EventActionSettings Settings { get; protected set; }

        public ICamEvent Parent { get; set; }

        /// <summary>
        /// Null while the action belongs to no event; CamEvent.AddAction sets Parent.
        /// </summary>
        protected IAMCamera Camera => Parent?.Camera;

        public virtual void LoadSettings(DataRow row)
        {
            // Without the column, or with a null or empty blob, the current settings are kept. The
            // blob is read into the runtime type of the current settings, so a subclass keeps its
            // own settings type.
            if (row.Table.Columns.Contains("Parameters") && row["Parameters"] is byte[] data && data.Length > 0)
            {
                Settings = EventActionSettings.FromBytes(Settings.GetType(), data);
            }
        }

        public virtual void SaveSettings(DataRow row)
        {
            if (row.Table.Columns.Contains("Parameters"))
            {
                row["Parameters"] = Settings.ToBytes();
            }
        }

        public virtual bool EditSettings(IWin32Window owner)
        {
            // The dialog edits a clone, so Cancel leaves Settings untouched and only OK swaps in
            // the edited copy.
            using (var form = new ActionSettingsForm(Name, Settings.Clone()))
            {
                if (form.ShowDialog(owner) != DialogResult.OK)
                {
                    return false;
                }
                Settings = form.Settings;
                return true;
            }
        }

        /// <summary>
        /// Тревога по событию действия: начало и сразу конец
        /// </summary>
        public virtual void RunTest()
        {
            // An audio-detector event is tested with an audio-detector alarm; any other event, or
            // no parent at all, is tested with an input alarm.
            AlarmType alarmType = Parent != null && Parent.Type == CameraSignalType.AudioDetect ? AlarmType.AudioDetector : AlarmType.Input;
            try
            {
                // An alarm start immediately followed by its end; an exception from either call is
                // published rather than thrown.
                Run(new AlarmStatusChangedArgs(alarmType, true));
                Run(new AlarmStatusChangedArgs(alarmType, false));
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(new EventActionException(Camera, Type, ex));
            }
        }

        public abstract void Run(AlarmStatusChangedArgs args);

        public virtual void Stop()
        {
        }
    }

    /// <summary>
    /// Ошибка выполнения действия по тревоге
    /// </summary>
    public class EventActionException : BaseApplicationException
    {
        public EventActionException(IAMCamera camera, SignalActionType type, Exception inner)
            : base(string.Format("{0} ({1})", type, camera?.conString), inner)
        {
        }
    }
}
