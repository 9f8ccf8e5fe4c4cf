/*
 * Holds per-camera transport, detector-delay and overlay settings, which are copied through Clone
 * and read back through a serialization binder. The binder maps the serialized name
 * Peldatro.AudioVideoFormats.StreamFormat onto the currently referenced StreamFormat type, whatever assembly the
 * data names.
 */
using System;
using Peldatro.Camera;
using System.Runtime.Serialization;
using VideoSource;
using Peldatro.AudioVideoFormats;

namespace Peldatro.BSSeries
{
	[Serializable]
	public class CameraTypeSpecificParameters : ICloneable
	{
		public NET_PROTOCOL_TYPE transportProtocolType = NET_PROTOCOL_TYPE.UDP;
		// Будет ли использован RTSP
		public bool isRTSPUsed = false;
		// Формат потока
		public StreamFormat videoFormat = StreamFormat.NONE;
		// Задержка ложного срабатывания детекторе движения
		public uint motionAlarmDelay = 0;
		// Задержка ложного срабатывания детекторе датчика
		public int sensorAlarmDelay = 0;
		// Заголовок
		public string Title = "";
		// Отображение даты в видеопотоке
		public byte DateOSD = 0;
		// Отображение времени в видеопотоке
		public byte TimeOSD = 0;
		// Отображение дня недели в видеопотоке
		public byte WeekOSD = 0;
		// Отображение заголовка в видеопотоке
		public byte TitleOSD = 0;
		// Отображение битрейта в видеопотоке
		public byte BitrateOSD = 0;
		// Количество каналов камеры
		public uint channelNum = 0;
		public INetworkTimeoutAggregator networkTimeouts = NetworkTimeoutAggregator.MaximumDefault;

		#region Члены интерфейса ICloneable

		public object Clone()
		{
			CameraTypeSpecificParameters value = (CameraTypeSpecificParameters)MemberwiseClone();
			// MemberwiseClone leaves reference fields shared, so the timeout aggregator is cloned
			// separately. The cast throws InvalidCastException if the aggregator is not
			// ICloneable.
			value.networkTimeouts = (INetworkTimeoutAggregator)networkTimeouts.Clone();
			return value;
		}

		#endregion
	}

	class CameraTypeSpecificParametersDeserializationBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// Every other name resolves as "type, assembly" through Type.GetType, which returns
			// null when the type can't be loaded.
			if (typeName == "VideoSource.StreamFormat")
				return typeof(StreamFormat);
			else
				return Type.GetType(String.Format("{0}, {1}", typeName, assemblyName));
		}
	}
}
