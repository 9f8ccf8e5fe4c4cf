/*
 * Network storage settings that add a type, a host and a workgroup as plain strings to
 * StorageConfig; the setters store values without checks, and the fields start as null.
 */
using Peldatro.Camera;
using System;
using VideoSource;
using Newtonsoft.Json;
using Peldatro.WebSourceView;

namespace Peldatro.BSeries.ZenroRel
{
	public sealed class NetworkStorageConfig : StorageConfig
	{
		private string type;
		private string host;
		private string workgroup;

		public string Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}

		public string Host
		{
			get
			{
				return host;
			}
			set
			{
				host = value;
			}
		}

		public string Workgroup
		{
			get
			{
				return workgroup;
			}
			set
			{
				workgroup = value;
			}
		}
	}
}
