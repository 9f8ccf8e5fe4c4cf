/*
 * Declares fixed field sizes and a byte-packed file-header layout meant for marshalling to and
 * from unmanaged memory. The header is a begin part, an end part and a trailing reserve array. The
 * constructor creates the arrays that marshalling needs at their declared lengths.
 */
using System.Runtime.InteropServices;

namespace Peldatro.RecordFileStream
{
  public abstract class DraviniaRecordConstant
  {
    public const int DRAVINIA_DEVICE_NAME_LENGTH = 50;
    public const int DRAVINIA_FILE_HEAD_STORE_BEG_RESERVE_LENGTH = 47;
    public const int DRAVINIA_FILE_HEAD_STORE_END_RESERVE_LENGTH = 22;
    public const int DRAVINIA_MAX_STREAM_NUM = 6;
    public const int DRAVINIA_STREAM_FORMAT_LENGTH = 10;
    public const int DRAVINIA_FRAME_HEAD_STORE_RESERVE_LENGTH = 25;
  };

  /// <summary>
  /// Pack = 1 puts no padding between fields, so each field's byte offset is the sum of the sizes
  /// of the fields before it.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
  public struct DRAVINIA_FILE_HEAD_STORE
  {
    public DRAVINIA_FILE_HEAD_STORE_BEG beg_head;
    public DRAVINIA_FILE_HEAD_STORE_END end_head;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = DraviniaRecordConstant.DRAVINIA_FILE_HEAD_STORE_END_RESERVE_LENGTH)]
    public byte[] reserve;

    /// <summary>
    /// Clamps the version: major to 0..1 and minor to 0. For example, versionMajor 5 gives 1 and -3
    /// gives 0.
    /// </summary>
    public DRAVINIA_FILE_HEAD_STORE(bool dummy, int versionMajor = 1, int versionMinor = 0)
    {
      beg_head = new DRAVINIA_FILE_HEAD_STORE_BEG {VersionMajor = (byte)System.Math.Min(System.Math.Max(versionMajor, 0), 1), VersionMinor = (byte)System.Math.Min(System.Math.Max(versionMinor, 0), 0), reserve = new byte[DraviniaRecordConstant.DRAVINIA_FILE_HEAD_STORE_BEG_RESERVE_LENGTH]};
      end_head = new DRAVINIA_FILE_HEAD_STORE_END();
      // A default-constructed struct leaves this array and the begin-part reserve null, so this
      // constructor is the one that fills them.
      reserve = new byte[DraviniaRecordConstant.DRAVINIA_FILE_HEAD_STORE_END_RESERVE_LENGTH];
    }
  };
}
