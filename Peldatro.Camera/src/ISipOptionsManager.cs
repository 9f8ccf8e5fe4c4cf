using System.Collections.Generic;
using VideoSource;

namespace Peldatro.Camera
{
	/// <summary>
	/// Менеджер управления параметрами SIP-учётной записи
	/// </summary>
    public interface ISipOptionsManager
    {
		/// <summary>
		/// Возвращает/получает свойства SIP-учётной записи
		/// </summary>
		List<SipAccountOptions> GetSipAccountOptions();
		/// <summary>
		/// Устанавливает/задаёт свойства SIP-учётной записи
		/// </summary>
		/// <param name="options">свойства SIP-учётной записи</param>
		void SetSipAccountOptions(List<SipAccountOptions> options);
		/// <summary>
		/// Возвращает/получает параметры DTMF передачи
		/// </summary>
		DtmfOptions GetDtmfOptions();
		/// <summary>
		/// Устанавливает/задаёт параметры DTMF передачи
		/// </summary>
		/// <param name="options">свойства DTMF передачи</param>
		void SetDtmfOptions(DtmfOptions options);
    }
}
