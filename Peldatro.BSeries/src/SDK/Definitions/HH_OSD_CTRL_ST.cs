namespace Peldatro.BSeries.SDK.Definitions
{
    public struct HH_OSD_CTRL_ST
    {
        public int Show;		//是否显示 1显示 0不显示
        public short X;			//叠加的X坐标
        public short Y;			//叠加的Y坐标
    }
}
