namespace Peldatro.Player
{
    /// <summary>
    /// класс для хранения статистики плеера о полноте очередей при тек интенсивности и способах управлениихимя класса плеера (например, TourPlayer)
    /// </summary>
    /// <example>
    /// GroundPlayer player = new TourPlayer(new CameraStream(_conParams[i], InitialRecvFlags.Video)...);
    /// GroundPlayerStatistic statistic = player.GetActualStreamStats();    
    /// </example>        
    public class GroundPlayerStatistic
    {
        /// <summary>
        /// количество ячеек в Очереди входного потока (поток из AudioVideoFormats)
        /// </summary>
        public int incomingVideoQueueTotal;
        
        /// <summary>
        /// количество свободных ячеек в Очереди входного потока(поток из AudioVideoFormats)
        /// </summary>
        public int incomingVideoQueueVacantTotal;
       

        /// <summary>
        /// количество ячеек в очереди аудио, полученных с камеры(буфер для последующего аудио-декодирования)
        /// </summary>
        public int incomingAudioQueueTotal;
        
        /// <summary>
        /// количество свободных ячеек в очереди аудио, полученных с камеры(буфер для последующего аудио-декодирования)
        /// </summary>
        public int incomingAudioQueueVacantTotal; 

        /// <summary>
        /// количество ячеек в очереди видеофреймов декодированного потока с камеры(управляется ограниченно ?!!)
        /// //Note: добавление в очередь - потоком ReceiverDataChannel.Receive, удаление - потоком DecodeAudio.ReceiveAudioOutSampleHandler и TourPlayer.SwitchVideoFramesHandler
        /// </summary>
        public int decodeVideoQueueTotal;
        /// <summary>
        /// Number of vacant cells in the decoded video frame queue; together with
        /// decodeVideoQueueTotal it gives how full that queue is, e.g. 10 cells with 3 vacant means
        /// 7 frames waiting. No such vacant counter exists for the decoded audio queue.
        /// </summary>
        public int decodeVideoQueueVacantTotal;

        /// <summary>
        /// количество ячеек в очереди аудиосэмплов декодированного потока с камеры(управляется ограниченно ?!!)
        /// //Note: добавление в очередь - потоком ReceiverDataChannel.Receive, удаление - потоком DecodeAudio.ReceiveAudioOutSampleHandler
        /// </summary>
        public int decodeAudioQueueTotal;
    }
}
