using System;
using System.Runtime.InteropServices;
using VideoSource;
using Peldatro.BSeries.PlayerSDK;

namespace Peldatro.BSeries.CamSettings
{
    //
    // API для подключения к видеострмиму через HHNetClient.dll
    //
    public class wrapperNetClient
    {
        /// <summary>
        /// 网络客户端 清除
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_Cleanup();

        /// <summary>
        /// 启动网络客户端
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_Startup([In] IntPtr hNotifyWnd,          //设置窗口， NULL，
                                                      [In] UInt32 nCommandID,            //得到发送网络消息的ID， WM_USER + 2015
                                                      [In] Int32 dwFrameBufNum,          // 平台的视频缓冲数,这个数将直接影响控制命令的传递时间.
                                                      [In] bool bReadyRelay,             // 是否准备升级平台的音视频流转发服务器
                                                      [In] bool bReadyCenter,            // 是否准备升级平台的中心服务器
                                                      [In] IntPtr pLocalAddr);           //操作系统的本机地址,应用程序必须指定本机地址. 主要用于手机的2G网络,没有本地地址.

        /// <summary>
        /// 登录网络服务器 
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_LogonServer([In] IntPtr pServerIP, [In] UInt16 wServerPort, [In] IntPtr pDeviceName, [In] IntPtr pUserName,
                                                          [In] IntPtr pUserPassword, [In] Int32 dwClientID, out IntPtr hLogonServer, [In] IntPtr hNotifyWindow);

        /// <summary>
        /// 打开通道 
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_OpenChannel([In] IntPtr pServerIP, [In] UInt16 wServerPort, [In] IntPtr pDeviceName, [In] IntPtr pUserName,
                                                          [In] IntPtr pUserPassword, [In] IntPtr pOpenInfo, out IntPtr hOpenChannel, [In] IntPtr hNotifyWindow);
        /// <summary>
        /// 关闭通道 
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto,CallingConvention=CallingConvention.StdCall)]
        public static extern HHERR_CODE HHNET_CloseChannel([In] IntPtr hOpenChannel);

        /// <summary>
        /// 读取通道信息
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_ReadChannelInfo([In] IntPtr hOpenChannel, out HH_CHANNEL_INFO channelInfo);
    
        /// <summary>
        /// 登出网络服务器 
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_LogoffServer([In] IntPtr hServer);
    
        /// <summary>
        /// 搜索网络上所有服务程序 
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_SearchAllServer([In] UInt32 nTimeWait, [In, MarshalAs(UnmanagedType.FunctionPtr)]CBServerFind CallbackServerFind);
        
        /// <summary>
        /// 读取服务器信息 
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_ReadServerInfo([In] IntPtr hServer, [In] IntPtr serverInfo);

        /// <summary>
        /// 设置服务器(设备)配置信息 
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_SetServerConfig([In] IntPtr hServer, [In]UInt32 nConfigCommand, [In]IntPtr pConfigBuf, [In]UInt32 nConfigBufSize, [In]UInt32 pAppend);

        /// <summary>
        /// 客户端软件的消息回调函数 
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_MessageCallback([In]Peldatro.ApplicationEnviroment.MessageNotifyCallback pCallback);

        /// <summary>
        /// 获取服务器(设备)配置信息
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_GetServerConfig([In] IntPtr hServer, [In] Int32 nConfigCommand, [Out] IntPtr pConfigBuf,
                                                              [In, Out] IntPtr nConfigBufSize, [In] IntPtr pAppend);

        /// <summary>
        /// 对讲请求
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_TalkRequsest([In] IntPtr pServerIP, [In] UInt16 wServerPort, [In] IntPtr pDeviceName, [In] IntPtr pUserName,
                                                           [In] IntPtr pUserPassword, [In] TalkStreamCallback funcTalkCallback, [In]IntPtr pContext,
                                                           out IntPtr hTalk, [In]IntPtr hNotifyWindow);

        /// <summary>
        /// 关闭对讲通道
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_TalkStop([In] IntPtr hTalk);
        
        /// <summary>
        /// 发送对讲数据
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_TalkSend([In] IntPtr hTalk, [In] IntPtr pTalkData, [In]UInt32 nDataLen);
        
        /// <summary>
        /// 读取对讲通道状态
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_TalkReadInfo([In] IntPtr hTalk, ref HH_TALK_INFO talkInfo);

        /// <summary>
        /// 显示升级程序，之后端系统模块执行升级操作.
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_Update([In] IntPtr hServer, [In] UInt32 updateType, [In] IntPtr path);
        
        /// <summary>
        /// 打开设备录像搜索
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_OpenSearchRecInfo([In] IntPtr pServerIP, [In] UInt16 wServerPort,
                                                                [In] IntPtr pUserName, [In] IntPtr pUserPassword,
                                                                out IntPtr hSearch);

        /// <summary>
        /// 关闭设备录像搜索
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_CloseSearchRecInfo([In] IntPtr hSearch);
        
        /// <summary>
        /// 搜索录像文件
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_SearchRecFile([In] IntPtr hSearch, [In] IntPtr pSearchInfo);

        /// <summary>
        /// 打开文件
        /// </summary>
        [DllImport("occnt.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_OpenFile([In] IntPtr pServerIP, [In] UInt16 wServerPort, [In] IntPtr pDeviceName, [In] IntPtr pUserName,
                                                       [In] IntPtr pUserPassword, IntPtr pOpenInfo, out IntPtr hFile);

        /// <summary>
        /// 关闭文件
        /// </summary>
        [DllImport("occnt.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_CloseFile([In] IntPtr hFile);

        /// <summary>
        /// 文件结束
        /// </summary>
        [DllImport("occnt.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_EofFile([In] IntPtr hFile, out Int32 ret);

        /// <summary>
        /// 文件操作函数
        /// </summary>
        [DllImport("occnt.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_SeekFile([In] IntPtr hFile, [In] Int32 offset, [In] Int32 origin);
        
        /// <summary>
        /// 文件操作函数
        /// </summary>
        [DllImport("occnt.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_ReadFile([In] IntPtr hFile, [In]UInt32 size, [In]UInt32 count, IntPtr buffer, out UInt32 realReadLen);
        
        /// <summary>
        /// 文件操作函数
        /// </summary>
        [DllImport("occnt.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_TellFile([In] IntPtr hFile, out Int32 pos);
        
        /// <summary>
        /// 读取文件第一帧数据
        /// </summary>
        [DllImport("occnt.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_ReadFirstFrame([In] IntPtr hFile, [In]IntPtr outBuf, out UInt32 nOutLen, out Int32 dwRemain);

        /// <summary>
        /// 读取文件下一帧数据
        /// </summary>
        [DllImport("occnt.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_ReadNextFrame([In] IntPtr hFile, [In]IntPtr outBuf, out UInt32 nOutLen, out Int32 dwRemain);
        
        /// <summary>
        /// 升级版的搜索函数
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_OpenSearchRecInfoEx([In] IntPtr pServerIP, [In] UInt16 wServerPort, [In] IntPtr pUserName, [In] IntPtr pUserPassword,
                                                                  out IntPtr hSearch, out UInt32 bSupportNew);
        
        /// <summary>
        /// 搜索录像文件
        /// </summary>
        [DllImport("HHNetClient.dll", CharSet = CharSet.Auto)]
        public static extern HHERR_CODE HHNET_SearchRecFileEX([In] IntPtr hSearch, [In] IntPtr pSearchInfo);

    }
}
