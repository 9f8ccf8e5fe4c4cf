using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Net;
using System.Linq;

namespace VisualComponents
{
	/// <summary>
	/// Поле ввода диапазона IP-адресов
	/// </summary>
	public class IPRangeTextBox : TextBox
	{
		/// <summary>
		/// Допустимые символы
		/// </summary>
		protected static string validCharacters = "0123456789.,[]-";

		/// <summary>
		/// шаблон для октета
		/// </summary>
		protected static string octetTemplate = @"[\d" + Regex.Escape("[") + @"]{1}\d{0,3}[-,]?\d{0,3}(,\d{1,3})*" + Regex.Escape("]") + "?";

		/// <summary>
		/// шаблон для октетов
		/// </summary>
		protected static Regex template = new Regex(string.Format(@"^(?<octet0>{0})\.(?<octet1>{0})\.(?<octet2>{0})\.(?<octet3>{0})", octetTemplate), RegexOptions.Compiled);

		/// <summary>
		/// список IP-адресов
		/// </summary>
		public List<IPAddress> IPs
		{
			get{ return GetIPs(); }
		}

		/// <summary>
		/// Removes characters outside validCharacters; a run of more than three digits is kept, but
		/// the cursor moves to just before the fourth digit.
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			// TextChanged is raised here before invalid characters are removed, so subscribers
			// first see the unfiltered text.
			base.OnTextChanged(e);

			//если текст не пуст
			if (!string.IsNullOrEmpty(Text))
			{
				//длина текста
				int textLength = Text.Length;
				//позиция курсора
				int cursorPosition = SelectionStart;
				//если есть недопустимые символы
				if (Text.Any(ch => !validCharacters.Contains(ch)))
				{
					string text = Text;
					//для каждого отфильтрованного по недопустимым символам токена строки
					foreach (string s in text.Split(validCharacters.ToCharArray()).Where(s => s != string.Empty))
					{
						//скорректировать длину текста
						textLength -= s.Length;
						//если позиция недопустимого символа раньше позиции курсора
						if (text.IndexOf(s) < cursorPosition)
						{
							//скорректировать позицию курсора
							cursorPosition -= s.Length;
						}
						//удалить токен
						text = text.Replace(s, string.Empty);
					}
					Text = text;
				}
				//если длина строки от 4 символов
				if(textLength > 3)
					for (int i = 0, counter = 0; i < textLength; i++)
					{
						//если это цифра
						if (char.IsDigit(Text, i))
						{
							//увеличить счетчик цифр
							counter++;
							//если 3 цифр не набрано, продолжать цикл
							if (counter <= 3) continue;
							//установить новую длину строки
							textLength = i;
							//выйти из цикла
							break;
						}
						//сбросить счетчик
						counter = 0;
					}
				//если длины текста и строки в поле ввода различаются
				if (textLength != Text.Length)
					//скорректировать позицию курсора
					SelectionStart = textLength;
				//иначе
				else
					//установить позицию курсора
					SelectionStart = cursorPosition;
			}
		}
		/// <summary>
		/// Получение IP-адресов из строки
		/// </summary>
		/// <returns>масив IP-адресов</returns>
		private List<IPAddress> GetIPs()
		{
			//список IP-адресов
			List<IPAddress> ips = new List<IPAddress>();
			//попытаться
			try
			{
				//результат сравнения
				Match m = template.Match(Text);
				//если сравнение успешно
				if (m.Success)
					//для каждого октета в первой группе
					foreach (string octet0 in GetOctetsByTemplate(m.Groups["octet0"].Value))
						//для каждого октета во второй группе
						foreach (string octet1 in GetOctetsByTemplate(m.Groups["octet1"].Value))
							//для каждого октета в третьей группе
							foreach (string octet2 in GetOctetsByTemplate(m.Groups["octet2"].Value))
								//для каждого октета в четвертой группе
								foreach (string octet3 in GetOctetsByTemplate(m.Groups["octet3"].Value))
									//попытаться
									try
									{
										//добавить сформированный IP-адрес к списку
										ips.Add(IPAddress.Parse(octet0 + "." + octet1 + "." + octet2 + "." + octet3));
									}
									//не обрабатывать исключения
									catch { }
			}
			//не обрабатывать исключения
			catch{}
			//вернуть IP-адреса
			return ips;
		}
		/// <summary>
		/// Получение октетов по шаблону
		/// </summary>
		/// <param name="template">шаблон</param>
		/// <returns>список октетов</returns>
		private List<string> GetOctetsByTemplate(string template)
		{
			//создать список октетов
			List<string> octets = new List<string>();
			//Если шаблон содержит квадратные скобки
			if(template.Substring(0, 1) == "[")
				//если последний символ -']'
				if(template.Last() == ']')
				{
					//убрать квадратные скобки из начала и конца строки
					string innerStr = template.Substring(1,template.Length-2);
					//если строка содержит тире
					if (innerStr.Contains("-"))
					{
						string[] nums = innerStr.Split(new char[] { '-' }, StringSplitOptions.RemoveEmptyEntries);
						// Only a range with both ends expands; [5-] or [1-2-3] gives no octets and
						// so no addresses.
						if (nums.Length == 2)
						{
							// Both ends are inclusive; when the start exceeds the end, as in
							// [9-3], the loop never runs.
							for (int i = Convert.ToInt32(nums[0]); i <= Convert.ToInt32(nums[1]); i++)
							{
								// Values above 255 end the range early, so [250-300] gives 250 to
								// 255.
								if (i > 255) break;
								// The number is written back without leading zeros, so [01-03]
								// gives 1, 2 and 3.
								octets.Add(i.ToString());
							}							
						}							
					}
					//иначе (если строка содержит запятую)
					else
					{
						//разбить по запятым
						string[] nums = innerStr.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
						//перебрать все числа из списка
						for(int i = 0; i < nums.Length; i++)
							//если это число меньше 256
							if (Convert.ToInt32(nums[i]) < 256)
								//добавить его к списку
								octets.Add(nums[i]);
					}
				}
			//иначе
			else
				//добавить к списку заданный шаблон
				octets.Add(template);
			//вернуть список октетов
			return octets;
		}
	}
}
