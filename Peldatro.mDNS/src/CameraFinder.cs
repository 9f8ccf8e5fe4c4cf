using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net;
using Microsoft.ApplicationBlocks.ExceptionManagement;
using System.Threading;

namespace Peldatro.mDNS
{
    /// <summary>
    /// Поиск камер PELDATRO в локальной сети по протоколу mDNS
    /// </summary>
    public class CameraFinder
    {
        //Временная заглушка на случай, если в анонсе камеры нет IP-адрости
        private const String unknownIP = "???";
        /// <summary>
        /// Событие, происходит в случае, если обнаружена новая камера
        /// </summary>
        public event CameraAddedEventHandler CameraAdded;
        /// <summary>
        /// Поиск камер в локальной сети по протоколу mDNS в главном потоке 
        /// (Блокируется до завершения поиска)
        /// </summary>
        /// <param name="oneSearchTimeOut">Общее время ожидания ответов (в миллисекундах)</param>
        /// <returns></returns>
        public List<mDnsCameraInfo> SyncFind(uint oneSearchTimeOut)
        {
            //Создание списка камер до момента окончания поиска в новом потоке
            //чтобы результаты находились в одной переменной, и были доступны в любом месте, даже если поиск еще не закончен.
            List<mDnsCameraInfo> cams = new List<mDnsCameraInfo>(); 
           DateTime startDate = DateTime.Now;
            UdpClient socket = null;
            try
            {
                //Создание сокета для отправки запросов и приема ответов
                socket = CreateSocket(oneSearchTimeOut);
                socket.Client.ReceiveBufferSize = 49152;// Достаточный размер буфера для приема ответов
                //Точка передачи
                IPEndPoint ipTo = new IPEndPoint(IPAddress.Parse(Constants.multiCastAddress), Constants.mDnsPort);

                Request request = new Request();
                //Без системного запроса "http._tcp.local"
                request.AddQuery(mDnsType.PTR, QueryStatus.QU);


                byte[] bytes = request.ToByteArray();
                socket.Send(bytes, bytes.Length, ipTo);
                Request requestRsv = new Request();
                byte[] responce;
                string cameraIP;
                string deviceName;
                IPEndPoint remoteDataInfo = null;

                //Первая пауза, необходимо чтобы все камеры послали свои ответы, есди делать поиск меньше чем 2 секунды, то камеры будут тупить
                Thread.Sleep(2000);

                while (socket.Available > 0 && (DateTime.Now - startDate).TotalMilliseconds < oneSearchTimeOut)
                {
                    //Разбор полученных данных (инфа о каждой полученной камере или описание протокола
                    responce = socket.Receive(ref remoteDataInfo);
                    requestRsv.Parse(responce);
                    for (int i = 0; i < requestRsv.Answers.Count; i++)//еще раз просматриваем сообщение в поиске UniqueDeviceName
                    {
                        if (IsInclude(cams, requestRsv.Answers[i].DomainName) == false)
                        {
                            deviceName = requestRsv.Answers[i].DomainName;
                            cameraIP = i < requestRsv.Additions.Count && requestRsv.Additions[i].Address != null ? requestRsv.Additions[i].Address.ToString() : remoteDataInfo.Address.ToString();
                            cams.Add(new mDnsCameraInfo(cameraIP, deviceName));
                        }

                    }
                    Thread.Sleep(50);
                } //while


                if (oneSearchTimeOut == 0 || (DateTime.Now - startDate).TotalMilliseconds < oneSearchTimeOut)
                {

                    request.Status = QueryStatus.QM;
                    bytes = request.ToByteArray();
                    socket.Send(bytes, bytes.Length, ipTo);

                    Thread.Sleep(100);
                    while (socket.Available > 0 && (DateTime.Now - startDate).TotalMilliseconds < oneSearchTimeOut)
                    {
                        responce = socket.Receive(ref remoteDataInfo);
                        requestRsv.Parse(responce);
                        for (int i = 0; i < requestRsv.Answers.Count; i++)
                        {
                            if ((requestRsv.Answers[i].RecordType == mDnsType.PTR) && (IsInclude(cams, requestRsv.Answers[i].DomainName) == false))
                            {
                                deviceName = requestRsv.Answers[i].DomainName;
                                cameraIP = i < requestRsv.Additions.Count && requestRsv.Additions[i].Address != null ? requestRsv.Additions[i].Address.ToString() : remoteDataInfo.Address.ToString();
                                cams.Add(new mDnsCameraInfo(cameraIP, deviceName));
                            }
                        }
                        Thread.Sleep(50);
                    } //while


                    if (cams.Count > 0)
                    {
                        //getting port from cam (in case port differ from 80)
                        request = new Request();
                        foreach (mDnsCameraInfo camInfo in cams)
                        {
							request.AddQuery(mDnsType.SRV,QueryStatus.QU,camInfo.UniqueDeviceName + ".");
						}
						try
						{
							bytes = request.ToByteArray();
							
							socket.Send(bytes, bytes.Length, ipTo);							
							Thread.Sleep(100);
							int rrtype;
							while (socket.Available > 0 && (DateTime.Now - startDate).TotalMilliseconds < oneSearchTimeOut)
							{
								responce = socket.Receive(ref remoteDataInfo);
								requestRsv.Parse(responce);
								for (int i = 0; i < requestRsv.Answers.Count; i++)
								{
									rrtype = (short)requestRsv.Answers[i].RecordType;
									if (rrtype == (short)mDnsType.SRV)
									{
										foreach (mDnsCameraInfo camInfo in cams)
										{
											if (camInfo.IPAddress == remoteDataInfo.Address.ToString())
											{
												camInfo.Port = requestRsv.Answers[i].Port;
												break;
											}
										} //for each cams
									}
								}
								Thread.Sleep(50);
							}
						}
						catch
						{

						}
                    }
                } //if (oneSearchTimeOut == 0 || 
	
            } //try
            catch (SocketException ex)
            {
                //because of go inside with closed socket (when socket closed and recovery for a couple seconds, some errors can be occured)
                if (ex.ErrorCode != 10060 && ex.ErrorCode != 10049 && ex.ErrorCode != 10048)
                    throw new DeviceFindException(ex.ErrorCode, ex);
            }
            catch (Exception ex)
            {
                throw new DeviceFindException(0, ex);
            }
            finally
            {
                if (socket != null)
                    socket.Close();
                socket = null;
            }

			{
				//Remove cams with unknown IP
				List<mDnsCameraInfo> cams_tmp = new List<mDnsCameraInfo>();
				foreach (mDnsCameraInfo camInfo in cams)
				{
					try
					{
						if (camInfo.IPAddress != unknownIP && camInfo.Port > 0)
						{
							cams_tmp.Add(camInfo);
						}

					}
					catch
					{
						
					}
				}
				return cams_tmp;
			}
        }

        public void AsyncFind(uint oneSearchTimeOut)
        {
            if (CameraAdded != null)
            {
                Thread findThread = new Thread(AsyncFind);
                findThread.Name = "mDNS finder";
                findThread.Start(oneSearchTimeOut);
            }
        }

        public void AsyncFind(object objectSearchTimeOut)
        {
            uint oneSearchTimeOut = (uint)objectSearchTimeOut;
            try
            {
                //Не подходят уже найденные раньше камеры
                List<mDnsCameraInfo> cams = SyncFind(oneSearchTimeOut);
                foreach (mDnsCameraInfo cam in cams)
                    CameraAdded(cam);
            }
            catch (Exception ex)
            {
                ExceptionManager.Publish(ex);//Не можем пробросить исключение в главный поток
            }
        }

        private bool IsInclude(List<mDnsCameraInfo> camInfoList, string deviceName)
        {
            bool res = false;
            foreach (mDnsCameraInfo camInfo in camInfoList)
            {
                if (camInfo.UniqueDeviceName == deviceName)
                {
                    res = true;
                    break;
                }
            }
            return res;
        }

        /// <summary>
        /// Создать сокет mDNS клиента
        /// </summary>
        /// <returns></returns>
        private UdpClient CreateSocket(uint oneSearchTimeOut)
        {
            UdpClient socket = null;

            try
            {
                socket = new UdpClient(Constants.mDnsPort);                                
                socket.JoinMulticastGroup(IPAddress.Parse(Constants.multiCastAddress), 255);
                socket.Client.ReceiveTimeout = Convert.ToInt32(oneSearchTimeOut > 0 ? oneSearchTimeOut : Constants.receiveTimeOut);
            }
            catch (SocketException ex)
            {
                if (socket != null)
                    socket.Close();
                throw ex;
            }
            catch (Exception ex)
            {
                if (socket != null)
                    socket.Close();
                throw new SocketCreateException(Constants.multiCastAddress, Constants.mDnsPort, ex);
            }

            return socket;
        }


        public delegate void CameraAddedEventHandler(mDnsCameraInfo camInfo);
    }
}
