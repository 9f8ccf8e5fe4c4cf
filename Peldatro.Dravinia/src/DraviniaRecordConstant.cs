/*
 * Fixed lengths for the byte arrays and stream slots in the marshalled file and frame headers; the
 * writer sizes its arrays from them so the layout stays fixed.
 */
namespace Peldatro.Dravinia
{
    public abstract class DraviniaRecordConstant
    {
        public const int DRAVINIA_DEVICE_NAME_LENGTH = 50;
        public const int DRAVINIA_FILE_HEAD_STORE_BEG_RESERVE_LENGTH = 47;
        public const int DRAVINIA_FILE_HEAD_STORE_END_RESERVE_LENGTH = 22;
        public const int DRAVINIA_MAX_STREAM_NUM = 6;
        public const int DRAVINIA_STREAM_FORMAT_LENGTH = 10;

        // DraviniaFrameHeadStore
        public const int DRAVINIA_FRAME_HEAD_STORE_RESERVE_LENGTH = 25;
    }
}
