/*
 * Describes how to reach a video source: address, main, HTTP and RTSP ports, credentials, channel
 * and profile key, with the private fields carrying the data-contract serialization. Static
 * helpers test reachability three ways (ICMP ping, a TCP connect bounded by a timeout, an HTTP GET
 * probe) and classify dotted IPv4 strings as private or 10.x ranges. UrlConString adds a host name
 * and keeps ip filled from DNS: it resolves when Url is set and again when ip is read, but at most
 * once per 30 seconds. Equality compares ip, login, password, effective HTTP port, RTSP port, main
 * port and channel; ProfileKey and ConnectionChannel never take part.
 */
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Threading;
using System.Net.NetworkInformation;
using System.Net.Http;
using System.Net.Sockets;


namespace VideoSource
{
    [Serializable]
    [DataContractAttribute]
	public class ConString : ICloneable, IEquatable<ConString>
	{
		public const ushort DefaultHttpPort = 80;
		public const ushort DefaultRtspPort = 554;

		/// <summary>
		/// Virtual so UrlConString can refresh the address from DNS whenever it is read.
		/// </summary>
		public virtual string ip { get { return _ip; } set { _ip = value; } }
		public ushort port { get { return _port; } set { _port = value; } }
		public virtual string Host { get { return string.Format("{0}:{1}", ip, port); } }
		public ushort RtspPort { get { return _RtspPort; } set { _RtspPort = value; } }
		[DataMember]
		private ushort _port = default;

		/// <summary>
		/// Null means no separate HTTP port has been set, and HttpPort then falls back to port.
		/// </summary>
		[DataMember]
		private ushort? _httpPort;

		public ushort HttpPort
		{
			// Example: port 8000 with _httpPort null gives HttpPort 8000; after HttpPort = 80 it
			// gives 80 regardless of port.
			get => _httpPort == null ? port : (ushort)_httpPort;
			set => _httpPort = value;
		}
		public virtual string HttpHost { get { return string.Format("{0}:{1}", ip, HttpPort); } }

		public string login { get { return _login; } set { _login = value; } }
		public string password { get { return _password; } set { _password = value; } }
		public uint channel { get { return _channel; } set { _channel = value; } }
		public uint ConnectionChannel { get { return connectionChannel; } set { connectionChannel = value; } }
		public string ProfileKey { get { return _ProfileKey; } set { _ProfileKey = value; } }

		[DataMember]
		private string _ip = "";
		[DataMember]
		private uint _channel = 0;
		[DataMember]
		private uint connectionChannel = 0;
		[DataMember]
		private ushort _RtspPort = 554;
		[DataMember]
		private string _login = "";
		[DataMember]
		private string _password = "";
		[DataMember]
		private string _ProfileKey = "0";

		public ConString()
		{
		}

		public static bool operator ==(ConString left, ConString right)
		{
			// With two arguments this is the static object.Equals, so a null on either side yields
			// true only when both are null. HttpPort is compared through the property, so an unset
			// HTTP port equals an explicit one of the same effective value.
			if (Equals(left, null) || Equals(right, null)) return Equals(left, right);
			return left._ip == right._ip
				&& left._login == right._login
				&& left._password == right._password
				&& left.HttpPort == right.HttpPort
				&& left.RtspPort == right.RtspPort
				&& left._port == right._port
				&& left._channel == right._channel
				;
		}

		public static bool operator !=(ConString left, ConString right)
		{
			return !(left == right);
		}

		public override int GetHashCode()
		{
			// Hashes only fields that the == operator also compares, so any two equal instances
			// produce the same hash.
			return (_ip != null ? _ip.GetHashCode() : 0) ^
				_port.GetHashCode() ^
				(_login != null ? _login.GetHashCode() : 0) ^
				(_password != null ? _password.GetHashCode() : 0) ^
				_channel.GetHashCode();
		}

		public override bool Equals(object obj)
		{
			// A ConString argument is compared with the ConString operator even when its runtime
			// type is UrlConString; anything else goes to reference equality, which is false for a
			// non-ConString.
			if (obj is ConString o) return this == o;
			return base.Equals(obj);
		}

		public bool Equals(ConString other)
		{
			// The static object.Equals dispatches to the virtual Equals(object) for non-null
			// arguments, so a UrlConString instance uses its own override here.
			return Equals(this, other);
		}

		public System.Net.NetworkCredential GetCredentials()
		{
			return new System.Net.NetworkCredential(login, password);
		}

		/// <summary>
		/// Pings ip; on a UrlConString, reading ip may first trigger a DNS refresh.
		/// </summary>
		public bool IsAccessible(int timeout = 800, bool throwException = false)
		{
			return IsHostAccessible(ip, timeout, throwException);
		}

		public static bool IsHostAccessible(string ipOrUrl, int timeout = 800, bool throwException = false)
		{
			try
			{
				PingReply pingreply;
				// The timeout is passed to Ping.Send; any status other than Success means false,
				// or a PingException carrying the status name when throwException is set.
				using (Ping ping = new Ping()) pingreply = ping.Send(ipOrUrl, timeout);
				if (throwException && pingreply.Status != IPStatus.Success)
				{
					throw new PingException(pingreply.Status.ToString());
				}
				return pingreply.Status == IPStatus.Success;
			}
			catch (Exception)
			{
				// Any exception, including the PingException thrown above, is rethrown only when
				// throwException is true.
				if (throwException) throw;
				return false;
			}
		}

		public bool IsIpAndPortAccessible(int timeout = 800, AddressFamily addressFamily = AddressFamily.InterNetwork, SocketType socketType = SocketType.Stream, ProtocolType protocolType = ProtocolType.Tcp, bool throwException = false)
		{
			return IsHostAndPortAccessible(ip, port, timeout, addressFamily, socketType, protocolType, throwException);
		}

		public static bool IsHostAndPortAccessible(string ipOrUrl, ushort port, int timeout = 800, AddressFamily addressFamily = AddressFamily.InterNetwork, SocketType socketType = SocketType.Stream, ProtocolType protocolType = ProtocolType.Tcp, bool throwException = false)
		{
			IPAddress ip;
			// A string that isn't an IP literal is resolved through DNS, preferring the first IPv4
			// address and otherwise taking the first of any family. This lookup sits outside any
			// try, so DNS errors propagate whatever throwException says.
			if (!IPAddress.TryParse(ipOrUrl, out ip))
			{
				IPAddress[] hostAddresses = Dns.GetHostAddresses(ipOrUrl);
				ip = hostAddresses.FirstOrDefault(adr => adr.AddressFamily == AddressFamily.InterNetwork) ?? hostAddresses.FirstOrDefault();
			}
			Exception lastException = null;
			// The connect runs on a task because socket send and receive timeouts do not bound
			// Connect; waiting on the task is what enforces the timeout.
			var task = Task<bool>.Factory.StartNew(() =>
			{
				using (var socket = new Socket(addressFamily, socketType, protocolType))
				{
					try
					{
						socket.SendTimeout = timeout;
						socket.ReceiveTimeout = timeout;
						socket.Connect(ip, port);
						return socket.Connected;
					}
					catch (Exception e)
					{
						lastException = e;
						return false;
					}
				}
			});
			// Wait returns false when the connect has not finished in time; the task keeps running
			// on its own. Example: timeout 800 and the port refuses after 50 ms, so lastException
			// is set and the result is false, or HostUnreachableException wrapping the socket
			// error.
			bool isTimeoutOccurred = !task.Wait(timeout);
			if (isTimeoutOccurred || lastException != null)
			{
				if (throwException)
				{
					if (lastException != null)
					{
						throw new VideoSource.HostUnreachableException(ipOrUrl, port, lastException);
					}
					else if (isTimeoutOccurred)
					{
						// A pure timeout is reported with a TimeoutException whose message
						// includes the timeout value.
						throw new VideoSource.HostUnreachableException(ipOrUrl, port, new TimeoutException(string.Format(ErrorMessages.TimeoutExceptionWithValue, timeout)));
					}
				}
				return false;
			}
			// Reached only when the task finished without an exception, so Result is the socket's
			// Connected flag.
			return task.Result;
		}

		/// <summary>
		/// Any HTTP response counts as an HTTP port except a 400 or 404 whose header text is empty.
		/// Because the request blocks on Result, errors such as timeouts or cancellation arrive
		/// wrapped in AggregateException; they give false, or are rethrown when throwException is
		/// set.
		/// </summary>
		public static bool IsHttpPort(int port, string ipAddress, int timeoutMs, CancellationToken cancellationToken = default(CancellationToken), bool throwException = false)
		{
			try
			{
				using (var httpClient = new HttpClient { Timeout = TimeSpan.FromMilliseconds(timeoutMs) })
				using (var result = httpClient.GetAsync(string.Format("http://{0}:{1}", ipAddress, port), cancellationToken).Result)
				{
					var statusCode = result.StatusCode;
					if (statusCode == HttpStatusCode.BadRequest || statusCode == HttpStatusCode.NotFound)
					{
						var responseString = result.Headers.ToString();
						if (responseString == string.Empty)
							return false;
					}
				}
				return true;
			}
			catch (Exception e)
			{
				if (throwException)
				{
					throw e;
				}
				return false;
			}
		}

		public static bool IsIPLocal(string ipAddress)
		{
			byte[] ipBytes = SplitIpStringInToBytes(ipAddress);
			if(ipBytes == null)
			{
				return false;
			}

			if (ipBytes[0] == 10 ||
				(ipBytes[0] == 192 && ipBytes[1] == 168) ||
				(ipBytes[0] == 172 && ipBytes[1] >= 16 && ipBytes[1] <= 31))
			{
				return true;
			}
			return false;
		}

		public static bool IsIP_VPN(string ipAddress)
		{
			byte[] ipBytes = SplitIpStringInToBytes(ipAddress);
			if (ipBytes == null)
			{
				return false;
			}

			// Every 10.x address is treated as VPN, so such an address is both local and VPN;
			// NetworkTimeoutAggregator relies on that to treat it as non-local.
			if (ipBytes[0] == 10)
			{
				return true;
			}
			return false;
		}

		private static byte[] SplitIpStringInToBytes(string ipAddress)
		{
			if (string.IsNullOrEmpty(ipAddress))
				return null;

			string[] ipAdreesMembers = ipAddress.Split('.');
			if (ipAdreesMembers.Length != 4)
				return null;

			byte[] ipBytes = new byte[ipAdreesMembers.Length];

			for (var i = 0; i < ipAdreesMembers.Length; ++i)
			{
				if (!byte.TryParse(ipAdreesMembers[i].Trim(), out ipBytes[i]))
				{
					return null;
				}
			}
			return ipBytes;
		}

		public static string AggregateBytesToIpString(byte[] bytes)
		{
			return bytes.Select(@byte => @byte.ToString())
				.Aggregate((aggregator, iterator) => aggregator + "." + iterator);
		}

		public virtual object Clone()
		{
			return Clone<ConString>();
		}

		/// <summary>
		/// Copies the backing fields into a new instance of the requested subtype so that
		/// subclasses reuse this copy. The final HttpPort assignment stores the effective port, so
		/// the clone always holds an explicit HTTP port even when the source's was unset.
		/// </summary>
		protected ConStringType Clone<ConStringType>() where ConStringType: ConString, new()
		{
			var res = new ConStringType();
			res._ip = _ip;
			res._channel = _channel;
			res._port = _port;
			res._httpPort = _httpPort;
			res._login = this.login;
			res._password = _password;
			res._ProfileKey = _ProfileKey;
			res.connectionChannel = connectionChannel;
			res.RtspPort = RtspPort;
			res.HttpPort = HttpPort;
			return res;
		}

		public override string ToString()
		{
			return Host;
		}
	}


	[Serializable]
	[DataContractAttribute]
	public class UrlConString : ConString
	{
		/// <summary>
		/// Minimum number of seconds between two DNS resolution attempts.
		/// </summary>
		public static readonly double UpdateIpFromDnsProtectInterval = 30;

		private string _Url;

		/// <summary>
		/// Reading ip re-resolves Url when more than 30 seconds have passed since the last attempt,
		/// then returns the stored address; with no Url it behaves like the base.
		/// </summary>
		public override string ip
		{
			get
			{
				if (IsNeedUpdateIpFromDns)
				{
					UpdateIpFromDns();
				}
				return base.ip;
			}
			set
			{
				base.ip = value;
			}
		}

		/// <summary>
		/// MinValue makes the first check pass, so the first assignment of a non-empty Url resolves
		/// at once.
		/// </summary>
		private DateTime LatestAttemptToUpdateIpFromDns = DateTime.MinValue;

		/// <summary>нужно ли обновлять ip из dns</summary>
		private bool IsNeedUpdateIpFromDns { get => !string.IsNullOrEmpty(Url) && IsNeedToTryUpdateIpFromDnsByTimeOverflow; }
		/// <summary>пришло ли время обновлять (те прошлагаюий таймаут обновления &lt; текущее время).</summary>
		private bool IsNeedToTryUpdateIpFromDnsByTimeOverflow { get => (DateTime.Now - LatestAttemptToUpdateIpFromDns).TotalSeconds > UpdateIpFromDnsProtectInterval; }

		public string Url
		{
			get
			{
				return _Url;
			}
			set
			{
				this._Url = value;
				// Setting a non-empty Url resolves immediately unless an attempt was made within
				// the last 30 seconds; a null or empty Url keeps the current ip.
				if (IsNeedUpdateIpFromDns == true)
				{
					UpdateIpFromDns();
				}
					
			}
		}

		/// <summary>
		/// Pings the host name instead of the resolved ip; any exception is swallowed and reported
		/// as false.
		/// </summary>
		public bool IsUrlAccessible(int timeout = 800)
		{
			var res = false;
			try
			{
				res = IsHostAccessible(Url, timeout);
			}
			catch
			{ }
			return res;
		}

		/// <summary>
		/// With a Url, Host pairs it with HttpPort rather than the main port, e.g. "cam.local" and
		/// HttpPort 8080 give "cam.local:8080"; HttpHost uses Url even when it is empty.
		/// </summary>
		public override string Host { get { return string.IsNullOrEmpty(Url) ? base.Host : string.Format("{0}:{1}", Url, HttpPort); } }
		public override string HttpHost { get { return string.Format("{0}:{1}", Url, HttpPort); } }

		public override string ToString()
		{
			return Host;
		}

		public UrlConString()
		{ }

		/// <summary> Установить(разрешить) ip по url один раз.</summary>
		public void UpdateIpFromDns()
		{
			try
			{
				if (string.IsNullOrEmpty(this.Url))
				{
					return;
				}
				// The timestamp is set before the lookup, so a failed lookup also waits out the
				// 30-second interval before the next try.
				LatestAttemptToUpdateIpFromDns = DateTime.Now;
				var dnsDatas = Dns.GetHostAddresses(this.Url);
				if (dnsDatas.Any())
				{
					// An IPv4 address is preferred; if only IPv6 addresses come back, the 16-byte
					// result fails the length check. That throws FailedGetIpByDnsException, which
					// is caught below with every other error, published and not rethrown, leaving
					// ip unchanged.
					var bestIpAddress = GetBetterIpAddress(dnsDatas);
					var bytes = bestIpAddress.GetAddressBytes();
					if (bytes.Length == 4)
					{
						var ipFromDns = AggregateBytesToIpString(bytes);
						// Goes to the base setter, so storing the result does not start another
						// resolution.
						this.ip = ipFromDns;
					}
					else
					{
						throw new FailedGetIpByDnsException(this.Url);
					}
				}
				else
				{
					throw new FailedGetIpByDnsException(this.Url);
				}
			}
			catch (Exception ex)
			{
				Microsoft.ApplicationBlocks.ExceptionManagement.ExceptionManager.Publish(new FailedGetIpByDnsException(this.Url, ex));
			}
		}

		public static IPAddress GetBetterIpAddress(IPAddress[] ipAdresses)
		{
			var ipAdressesFour = ipAdresses.Where(ipa => ipa.GetAddressBytes().Length == 4);
			if (ipAdressesFour.Any())
				return ipAdressesFour.First();
			// First throws on an empty array; UpdateIpFromDns checks Any before calling.
			return ipAdresses.First();
		}

		public static UrlConString Create(string path, ushort httpPort)
		{
			var res = new UrlConString();

			// For "cam.local:8080", path becomes "cam.local"; Convert.ToUInt16 throws for port
			// text that is not a number in 0–65535.
			if (path.Contains(':'))
			{
				var datas = path.Split(':');
				path = datas[0];
				res.HttpPort = Convert.ToUInt16(datas[1]);
			}

			// Assigning Url here triggers the first DNS resolution.
			res.Url = path;
			res.HttpPort = httpPort;
			return res;
		}

		public override int GetHashCode()
		{
			// Adds Url to the base hash, matching the extra Url comparison in ==.
			return base.GetHashCode() ^ (Url != null ? Url.GetHashCode() : 0);
		}

		public override bool Equals(object obj) 
		{
			if (obj is UrlConString u) return this == u;
			return base.Equals(obj);
		}

		public static bool operator ==(UrlConString left, UrlConString right)
		{
			// The base operator handles nulls and the shared fields; the Url check is reached only
			// when both sides are non-null or both are null.
			return (ConString)left == (ConString)right && (ReferenceEquals(left, null) || left.Url == right.Url);
		}

		public static bool operator !=(UrlConString left, UrlConString right)
		{
			return !(left == right);
		}

		public override object Clone()
		{
			// The copied ip comes from the source, but the clone's last-attempt time is MinValue,
			// so setting Url resolves DNS again for the clone.
			var res = Clone<UrlConString>();
			res.Url = Url;
			return res;
		}
	}
}
