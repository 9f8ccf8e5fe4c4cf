using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace Peldatro.Net
{
	public class MultiplePing : IDisposable
	{
		private System.Net.NetworkInformation.Ping ping;
        
		/// <summary>	Constructor </summary>

		public MultiplePing()
		{
			ping = new System.Net.NetworkInformation.Ping();
		}

        /// <summary>	Pings the host. </summary>
        /// <exception cref="MultiplePingSendException"> Ping error. </exception>
        /// <param name="hostAddress">  More hostname or IP-address. </param>
        /// <param name="timeout">	  	Timeout. </param>
        /// <param name="pingTimeout">  (Optional) The ping timeout. </param>
        public System.Net.NetworkInformation.PingReply Send(String hostAddress, Int32 timeout, Int32 pingTimeout = 0)
		{
            IPAddress address = null;
            try
            {
                if (!IPAddress.TryParse(hostAddress, out address))
                    address = Dns.GetHostAddresses(hostAddress)[0];
                return Send(address, timeout, pingTimeout);
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (MultiplePingSendException) { throw; }
            catch (Exception ex)
            {
                throw new MultiplePingSendException(address, ex);
            }
        }

       
		/// <summary>	Pings the host. </summary>
		/// <exception cref="MultiplePingSendException">	Ping error. </exception>
		/// <param name="address">  	More hostname or IP-address. </param>
		/// <param name="timeout">  	Timeout. </param>
		/// <param name="pingTimeout">	(Optional) The ping timeout. </param>
        /// <param name="pingOptions">  	(Optional) Ping options (time to live). </param>
        public System.Net.NetworkInformation.PingReply Send(IPAddress address, Int32 timeout, Int32 pingTimeout = 0, PingOptions pingOptions = null)
		{
			try
			{
				DateTime beginTime = DateTime.UtcNow;
				System.Net.NetworkInformation.PingReply reply = null;

                if (pingTimeout == 0)
                {
                    pingTimeout = timeout;
                    if (pingTimeout > 2000)
                    {
                        Int32 count = timeout / 2000;
                        pingTimeout = timeout / count;
                    }
                }

                while ((DateTime.UtcNow - beginTime).TotalMilliseconds <= timeout &&
					   (reply == null || reply.Status != IPStatus.Success))
				{
					reply = pingOptions != null ? ping.Send(address, pingTimeout, new Byte[24], pingOptions)
												: ping.Send(address, pingTimeout);
				}

				return reply;
			}
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex)
			{
				throw new MultiplePingSendException(address, ex);
			}
		}

		/// <summary>	Pings the host. </summary>
		/// <exception cref="MultiplePingSendException">	Ping error. </exception>
		/// <param name="hostAddress">  	More hostname or IP-address. </param>
		/// <param name="timeout">  	Timeout. </param>
		/// <param name="pingTimeout">	(Optional) The ping timeout. </param>

		public async Task<System.Net.NetworkInformation.PingReply> SendAsync(String hostAddress, Int32 timeout, Int32 pingTimeout = 0)
		{
            IPAddress address = null;
            try
            {
                if (!IPAddress.TryParse(hostAddress, out address))
                    address = (await Dns.GetHostAddressesAsync(hostAddress).ConfigureAwait(false))[0];
                return await SendAsync(address, timeout, pingTimeout).ConfigureAwait(false);
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (MultiplePingSendException) { throw; }
            catch (Exception ex)
            {
                throw new MultiplePingSendException(address, ex);
            }
        }

        /// <summary>	Pings the host. </summary>
		/// <exception cref="MultiplePingSendException">	Ping error. </exception>
		/// <param name="address">  	More hostname or IP-address. </param>
		/// <param name="timeout">  	Timeout. </param>
		/// <param name="pingTimeout">	(Optional) The ping timeout. </param>

		public async Task<System.Net.NetworkInformation.PingReply> SendAsync(IPAddress address, Int32 timeout, Int32 pingTimeout = 0)
		{
			try
			{
				DateTime beginTime = DateTime.UtcNow;
				System.Net.NetworkInformation.PingReply reply = null;

                if (pingTimeout == 0)
                {
                    pingTimeout = timeout;
                    if (pingTimeout > 2000)
                    {
                        Int32 count = timeout / 2000;
                        pingTimeout = timeout / count;
                    }
                }

                while ((DateTime.UtcNow - beginTime).TotalMilliseconds <= timeout &&
					   (reply == null || reply.Status != IPStatus.Success))
				{
					reply = await ping.SendPingAsync(address, pingTimeout).ConfigureAwait(false);
				}

				return reply;
			}
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex)
			{
				throw new MultiplePingSendException(address, ex);
			}
		}

		/// <summary>	Releases unmanaged and - optionally - managed resources</summary>
		public void Dispose()
		{
			if (ping != null)
			{
				ping.Dispose();
				ping = null;
			}
		}
    }
}
