namespace Peldatro.WebSourceView
{
	/// <summary>
	/// Stage of a cached request: sent and awaited, answered, or failed.
	/// </summary>
	public enum NetCacheItemState
	{
		Requesting,
		SuccessResponse,
		FailedResponse
	}
}
