using System.Collections.Generic;

namespace Peldatro.BSVKSeries
{
	#region Constants
	
	/// <summary>Типы команд протокола CMD Peldatro</summary>
	public abstract class Constants
	{
		#region Fields

		/// <summary>Мультикастовый адрес, к которому обращаются сканеры для поиска устройств поддерживающих протокол PELDATRO</summary>
		public static string VK_MCAST_FINDER_ADDR = "224.0.0.53";
		
		/// <summary>UDP-порт, к которому обращаются сканеры для поиска устройств поддерживающих протокол PELDATRO</summary>
		public static int VK_MCAST_FINDER_PORT = 8053;
		
		/// <summary>Название команды, выполняемой через протокол CMD Peldatro, посылаемой для поиска устройств</summary>
		public static uint VK_FINDER_CMD_REQUESTE = 0x45123;
		
		/// <summary>Название команды,  выполняемой через протокол CMD Peldatro, являющейся ответом устройства на запрос поиска</summary>
		public static uint VK_FINDER_CMD_RESPONSE = 0x12345;
		
		/// <summary>Версия протокола Peldatro CMD</summary>
		public static uint VK_FINDER_VERSION_ID = 0x9527;
		
	    /// <summary>Таблица соответствия обозначения моделей, возвращаемых по протоколу CMD Peldatro, обозначениям моделей видеорегистраторов</summary>
	    public static Dictionary<string,string> CorrespondenceTable = new Dictionary<string, string>();

        public static int receiveTimeOut = 20000; // Таймаут ожидания ответа при поиске (в милисекундах)
		#endregion Fields

        static Constants()
		{
			CorrespondenceTable.Add("NVR9009-1-K", "BS1112");
			CorrespondenceTable.Add("NVR2389-2-H", "BS1232");
		}
    }

	#endregion Constants
}
