using System;

namespace Peldatro.WebSourceView
{
	/// <summary>
	/// Custom options for creating a response.
	/// </summary>
	public class CreateResponseOptions
	{
		/// <summary>
		/// If set the result will be transformed from the original web response with the help of given function.
		/// </summary>
		public Func<string, string> ResponseTransformation { get; set; }

		/// <summary>
		/// Gets or sets a flag whether the response data must be decoded or not.
		/// </summary>
		public bool DecodeResponseData { get; set; } = true;
	}
}
