using System;

namespace Peldatro.SDP
{
	/// <summary>
	/// Field types of SDP file.
	/// </summary>
	public enum FieldTypes
	{
		/// <summary>
		/// Attribute (a=).
		/// </summary>
		Attribute,
		/// <summary>
		/// Bandwidth (b=).
		/// </summary>
		Bandwidth,
		/// <summary>
		/// Connection (c=).
		/// </summary>
		Connection,
		/// <summary>
		/// Email (e=).
		/// </summary>
		Email,
		/// <summary>
		/// Phone (p=).
		/// </summary>
		Phone,
		/// <summary>
		/// Media (m=).
		/// </summary>
		Media,
		/// <summary>
		/// Origin (o=).
		/// </summary>
		Origin,
		/// <summary>
		/// Info (i=).
		/// </summary>
		Info,
		/// <summary>
		/// Session name (s=).
		/// </summary>
		Session,
		/// <summary>
		/// Time (t=).
		/// </summary>
		Time,
		/// <summary>
		/// URI (u=).
		/// </summary>
		Uri,
		/// <summary>
		/// Version (v=).
		/// </summary>
		Version
	}
}
