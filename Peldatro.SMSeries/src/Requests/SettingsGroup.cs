/*
 * Lists the settings groups; All is the zero default value.
 */
namespace Peldatro.SMSeries.Requests
{
	public enum SettingsGroup
	{
		All,
		System,
		Network,
		Users,
	}
}
