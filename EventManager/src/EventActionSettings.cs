using System;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace EventManager
{
    /// <summary>
    /// Настройки действия. Хранятся в колонке Parameters (Blob) таблицы действий как XML в UTF-8.
    /// </summary>
    [Serializable]
    public abstract class EventActionSettings
    {
        public byte[] ToBytes()
        {
            using (var stream = new MemoryStream())
            {
                new XmlSerializer(GetType()).Serialize(stream, this);
                return stream.ToArray();
            }
        }

        public static EventActionSettings FromBytes(Type type, byte[] data)
        {
            using (var stream = new MemoryStream(data))
            {
                return (EventActionSettings)new XmlSerializer(type).Deserialize(stream);
            }
        }

        public EventActionSettings Clone()
        {
            return FromBytes(GetType(), ToBytes());
        }
    }

    [Serializable]
    public class AlarmRecordSettings : EventActionSettings
    {
        public override string ToString()
        {
            return Messages.Settings_AlarmRecord;
        }
    }

    [Serializable]
    public class OutAudioSettings : EventActionSettings
    {
        /// <summary>
        /// Звуковой файл (wav, mp3)
        /// </summary>
        [DefaultValue("")]
        public string SoundFile { get; set; } = "";

        /// <summary>
        /// Сколько секунд звучит сигнал (файл повторяется); хранится и в колонке PlaySoundDuration
        /// </summary>
        [DefaultValue(10)]
        public int PlaySoundDuration { get; set; } = 10;

        public override string ToString()
        {
            return string.Format(Messages.Settings_OutAudio, Path.GetFileName(SoundFile ?? ""), PlaySoundDuration);
        }
    }

    [Serializable]
    public class OutAudioDetectionSettings : EventActionSettings
    {
        /// <summary>
        /// Сколько секунд звук камеры остаётся включённым
        /// </summary>
        [DefaultValue(30)]
        public int Duration { get; set; } = 30;

        public override string ToString()
        {
            return string.Format(Messages.Settings_OutAudioDetection, Duration);
        }
    }

    [Serializable]
    public class ShowMessageSettings : EventActionSettings
    {
        [DefaultValue("")]
        public string Text { get; set; } = "";

        public override string ToString()
        {
            return string.Format(Messages.Settings_ShowMessage, Text);
        }
    }

    [Serializable]
    public class PopupWindowSettings : EventActionSettings
    {
        /// <summary>
        /// Сколько секунд окно показывается после тревоги; 0 — до закрытия пользователем
        /// </summary>
        [DefaultValue(30)]
        public int ShowTime { get; set; } = 30;

        /// <summary>
        /// Включать звук камеры в окне (если камера его поддерживает)
        /// </summary>
        [DefaultValue(false)]
        public bool AudioOn { get; set; }

        public override string ToString()
        {
            string time = ShowTime > 0 ? string.Format(Messages.Settings_Seconds, ShowTime) : Messages.Settings_UntilClosed;
            return string.Format(AudioOn ? Messages.Settings_PopupWindowWithAudio : Messages.Settings_PopupWindow, time);
        }
    }
}
