namespace Peldatro.RTSP {
	using System;
	using System.IO;
	using System.Collections;

	/// <summary>
	/// Класс описывает ответ RTSP сервера
	/// </summary>
	public class RTSPServerAnswer {
		private string strServerAnswer = "";

		/// <summary>
		/// return code value
		/// </summary>
		public ReturnCode returnCode = new ReturnCode(0, "");

		/// <summary>
		/// RTSP server answer content
		/// </summary>
		public Hashtable content = new Hashtable();

		/// <summary>
		/// Конструктор чтения ответа от http
		/// </summary>
		/// <param name="strServerAnswer">HTTP server answer</param>
		public RTSPServerAnswer(string strServerAnswer) {
			// Parsing happens at construction; a malformed status code throws from this
			// constructor.
			this.strServerAnswer = strServerAnswer;
			ParseServerAnswer();
		}

		/// <summary>
		/// Parsing http server answer
		/// </summary>
		private void ParseServerAnswer() {
			using(StringReader sr = new StringReader(this.strServerAnswer)) {
				String line = sr.ReadLine();
				string[] sT = null;

				while(line != null) {
					// An empty line ends the headers, so any body after it is ignored.
					if(line.Length <= 0)
						break; //header finished

					// A status line looks like "RTSP/1.0 200 OK". Splitting into at most three parts
					// keeps the whole reason text, so "Not Found" is stored as "Not Found".
					if(line.IndexOf("HTTP") == 0 || line.IndexOf("RTSP") == 0) {
						sT = line.Split(new char[] { ' ' }, 3);
						if(sT.Length > 1)
							this.returnCode.numValue = Convert.ToInt32(sT[1]); // Уровень ответа

						if(sT.Length > 2)
							this.returnCode.strValue = sT[2]; // Результат работы

					}
					else {
						int colonIndex = line.IndexOf(":");

						if(colonIndex > -1) {
							string key = line.Substring(0, colonIndex).Trim();

							// When a header repeats, the first value is kept and later ones are
							// dropped.
							if(!this.content.ContainsKey(key))
								this.content.Add(key, line.Substring(colonIndex + 1).Trim()); // Ключевое слово, значение
						}
					}

					line = sr.ReadLine(); // Чтение новой строки
				}
			}
		}
	}

	/// <summary>
	/// Описывает код возврата RTSP клиента
	/// </summary>
	public struct ReturnCode {
		/// <summary>
		/// Числовое представления
		/// </summary>
		public int numValue;

		/// <summary>
		/// Cтроковое представления
		/// </summary>
		public String strValue;

		/// <summary>
		/// Конструктор
		/// </summary>
		/// <param name="numValue"></param>
		/// <param name="strValue"></param>
		public ReturnCode(int numValue, string strValue) {
			this.numValue = numValue;
			this.strValue = strValue;
		}
	}
}
