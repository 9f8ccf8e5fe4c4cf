namespace Peldatro.ViewManager
{
    /// <summary>
    /// Hotkey command types that SecondMainForm binds to its buttons through
    /// WinFormsShortcutManager.BindCommandToControl. The values are those of the program's hotkey
    /// command list (RenveBex IpvCommands), under which the commands are created and stored:
    /// the n-th layout button of either set (standard or wide) runs SelectView n.
    /// </summary>
    public static class Commands
    {
        public const int ScreenSizeChange = 1;
        public const int UserGridChange = 4;

        public const int ScreenLayout_1x1 = 5;

        public const int ScreenLayout_2x2 = 6;
        public const int ScreenLayout_4in1_3x3 = 7;
        public const int ScreenLayout_3x3 = 8;
        public const int ScreenLayout_4in1c_4x4 = 9;
        public const int ScreenLayout_9in1c_5x5 = 10;
        public const int ScreenLayout_2in1_4x4 = 11;
        public const int ScreenLayout_4x4 = 12;
        public const int ScreenLayout_5x5 = 13;
        public const int ScreenLayout_6x6 = 14;

        public const int ScreenLayout_4in1_3x2 = 6;
        public const int ScreenLayout_3x2 = 7;
        public const int ScreenLayout_18in1_6x4 = 8;
        public const int ScreenLayout_16in1_6x4 = 9;
        public const int ScreenLayout_4x3 = 10;
        public const int ScreenLayout_2in1c_6x4 = 11;
        public const int ScreenLayout_4in1c_6x4 = 12;
        public const int ScreenLayout_6x4 = 13;
        public const int ScreenLayout_7x5 = 14;

        public const int SetPtzPointMoveLeft = 15;
        public const int SetPtzPointMoveRight = 16;
        public const int SetPtzPointMoveUp = 17;
        public const int SetPtzPointMoveDown = 18;
        public const int PtzSpeedUp = 19;
        public const int PtzSpeedDown = 20;
    }
}
