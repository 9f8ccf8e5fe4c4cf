namespace Peldatro.BSeries.CamSettings
{
    /// <summary>
    /// 文件结构: UPDATE_TYPE
    /// 描述: 更新类型
    /// </summary>
    public enum UPDATE_TYPE
    {
        /// <summary>
        /// Numbering starts at zero and rises by one up to UPDATE_PATHFILE.
        /// </summary>
        UPDATE_KERNEL,	//Внутреннее(ядро) обновление программного обеспечения
        UPDATE_YUNTAI1,	//Pan/Tilt 分辨率更新 panо-Наклон обновлении резолюции
        UPDATE_YUNTAI2,	//Pan/Tilt  更新300кmax Pan/Tilt 分辨率更新
        UPDATE_YUNTAI3,	//Pan/Tilt  更新300ктах Pan/Tilt 分辨率更新
        UPDATE_YUNTAI4,	//Pan/Tilt  更新500ктах Pan/Tilt 分辨率更新
        UPDATE_YUNTAI5,	//Pan/Tilt  更新800ктах	控制 Pan/Tilt 分辨率更新
        UPDATE_YUNTAI6,	//Pan/Tilt  更新1300ktax Pan/Tilt 分辨率更新
        UPDATE_OCX,		//ActiveX 控件, Web更新P вер.281115
        UPDATE_WEBPAGE,	//Веб-страница обновления
        UPDATE_PATHFILE,	//File update ( update patch file )
        /// <summary>
        /// The value is set to 16 explicitly, so it does not follow on from UPDATE_PATHFILE, which
        /// is 9.
        /// </summary>
        UPDATE_UDX = 16,	//UDX package update
    }
}
