using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Generic;

namespace Peldatro.Net
{
	/// <summary>	Low-level operations with sockets. </summary>
	public class GetSocket
    {

        static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(GetSocket));

        #region Static methods

        /// <summary>	Opens new TCP socket connection. </summary>
        /// <exception cref="ConnectionNotExistsException">	No connection. </exception>
        /// <param name="server">			The IP address of the server. </param>
        /// <param name="port">			  	The port. </param>
        /// <param name="receiveBufferSize">	(optional) size of the receive buffer. </param>
        /// <returns>	The new connect socket. </returns>
        public static Socket ConnectSocket(IPEndPoint localEndpoint, string server, int port, int receiveBufferSize = 0)
        {
            Socket socket = null;
            try
            {
                socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
                /* Needed for Multiple Bewards. Do NOT comment. */
                socket.Bind(localEndpoint);

                if (receiveBufferSize > 0)
                    socket.ReceiveBufferSize = receiveBufferSize;

                socket.Connect(new IPEndPoint(IPAddress.Parse(server), port));
                return socket;
            }
            catch (Exception ex)
            {
                socket?.Close();
                throw new ConnectionNotExistsException(server, ex);
            }
        }

        /// <summary>	Sends the socket receive. </summary>
        /// <exception cref="SendMessageToSocketException">		Send message error. </exception>
        /// <exception cref="ReceiveMessageFromSocketException">	Receive message error. </exception>
        /// <param name="socket">			   	The socket. </param>
        /// <param name="request">		   	The request. </param>
        /// <param name="isAnswerRequired">	Determines if server answer is required. </param>
        /// <returns>	The server answer. </returns>
        public static string SocketSendReceive(Socket socket, string request, bool isAnswerRequired)
        {
            if (socket == null)
                return "";

            byte[] numArray = System.Text.Encoding.ASCII.GetBytes(request);

            try
            {
                socket.Send(numArray, numArray.Length, SocketFlags.None);
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new SendMessageToSocketException(socket?.RemoteEndPoint as IPEndPoint, ex);
            }

            if (isAnswerRequired &&
                socket != null)
			{
				//fill buffer
				try
				{
					byte[] buffer = new byte[6144];
					int rcvSize = 0;
					string answer = "";
					do
					{
						rcvSize = socket.Receive(buffer, buffer.Length, SocketFlags.None);
						if (rcvSize > 0)
							answer += System.Text.Encoding.ASCII.GetString(buffer, 0, rcvSize);
						else
							throw new ServerUnexpectedlyClosedConnectionException();
					} while (rcvSize == buffer.Length && socket != null);
					return answer;
				}
                catch (System.Threading.ThreadAbortException) { throw; }
                catch (Exception ex)
				{
					throw new ReceiveMessageFromSocketException(socket?.RemoteEndPoint as IPEndPoint, ex);
				}
			}
			else
				return "";
		}

        /// <summary>	Sends the socket receive. </summary>
        /// <exception cref="SendMessageToSocketException">		Send message error. </exception>
        /// <exception cref="ReceiveMessageFromSocketException">	Receive message error. </exception>
        /// <param name="socket">			   	The socket. </param>
        /// <param name="request">		   	The request. </param>
        /// <param name="isAnswerRequired">	Determines if server answer is required. </param>
        /// <returns>	The server answer. </returns>
        public static byte[] SocketSendReceive(Socket socket, byte[] request, bool isAnswerRequired)
        {
            if (socket == null)
                return null;

            try
            {
                socket.Send(request, request.Length, SocketFlags.None);
            }
            catch (System.Threading.ThreadAbortException) { throw; }
            catch (Exception ex)
            {
                throw new SendMessageToSocketException(socket?.RemoteEndPoint as IPEndPoint, ex);
            }

            if (isAnswerRequired &&
                socket != null)
            {
                //fill buffer
                try
                {
                    byte[] buffer = new byte[6144];
                    int rcvSize = 0;
                    byte[] answer = null;
                    do
                    {
                        rcvSize = socket.Receive(buffer, buffer.Length, SocketFlags.None);
                        if (rcvSize > 0)
                        {
                            int offset = answer?.Length ?? 0;
                            Array.Resize(ref answer, offset + rcvSize);
                            Buffer.BlockCopy(buffer, 0, answer, offset, rcvSize);
                        }
                        else
                            throw new ServerUnexpectedlyClosedConnectionException();
                    } while (rcvSize == buffer.Length && socket != null);
                    return answer;
                }
                catch (System.Threading.ThreadAbortException) { throw; }
                catch (Exception ex)
                {
                    throw new ReceiveMessageFromSocketException(socket?.RemoteEndPoint as IPEndPoint, ex);
                }
            }
            else
                return null;
        }

        /// <summary>	Parse server answer. </summary>
        /// <param name="serverAnswer">	The server answer. </param>
        /// <returns>	Non-empty lines of the server answer. </returns>
        public static List<string> ParseServerAnswer(string serverAnswer)
		{
			List<string> strCpParams = new List<string>();

			using (StringReader stringReader = new StringReader(serverAnswer))
			{
				string inputLine = stringReader.ReadLine();
				while (inputLine != null)
				{
					if (inputLine.Length > 0)
						strCpParams.Add(inputLine);

					inputLine = stringReader.ReadLine();
				}
			}
			return strCpParams;
		}
		#endregion
    }
}
