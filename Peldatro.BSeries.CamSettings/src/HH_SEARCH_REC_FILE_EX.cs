/*
 * Wraps the search criteria in inner_srf with a client id, a socket timeout and a result callback.
 */
using System.Runtime.InteropServices;

namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// Структура: HH_SEARCH_REC_FILE_EX
    /// Описание: SUDIR 2.0
    /// </summary>
    public struct HH_SEARCH_REC_FILE_EX
    {
        public INNER_SEARCH_REC_FILE_EX inner_srf;
       
        public uint dwClientID;		//登陆时返回的客户ID
        public uint dwSocketTimeOut;
        
        /// <summary>
        /// Keep this delegate referenced for the whole search so it is not collected while native
        /// code holds the pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.FunctionPtr)]
        public SearchRecFileCallbackEx funcSearchRecFileCallback;
    }
}
