namespace Peldatro.BSeries.SDK.Definitions
{
    public struct ALARM_LINKAGE
    {
        /// <summary>
        /// Выход тревоги
        /// бит[0-7]表示继电器序号
        /// бит[i]为1表示对应的继电器动作，i=0-7 |
        /// Output Alarm_Out_0 Alarm_Out_1 Alarm_Out_2 Alarm_Out_3 Alarm_Out_4
        /// Bit[8]  -1 表示操作全部继电器动作,具体每个继电器是否动作取决于bit[0-7]
        /// auto alarm out период(в секундах)(from alarming start)
        /// Bit[9]  -用户自定义开始或结束时触发/拆除联动
        /// Bit[10] 触发/拆除开始时也执行A-Out输出清除
        /// 当此配置设置时，用户通过报警输入设置Out1；终止时，需要执行拆除联动，Bit[9]设置为1并设置Bit[10]，否则报警输出清除动作会执行错误。
        /// Bit[11]-13: Additional setting. Refer to the table below "Additional Settings".
        /// For example, if you want the relay output 5 to act in the case of an external alarm, then you need to put 0x101F – 0001 0000 0001 1111;
        /// </summary>
        public int Output;
        /// <summary>
        /// Время автоматического сброса|pd200
        /// </summary>
        public int AutoClearTime;
        /// <summary>
        /// запись ПК
        /// Bit[0]: 1-снимок вкл. 0-снимок выкл.
        /// Bit[1]: 1-видео вкл. 0-видео выкл.
        /// Bit[2]: 1-EMail(почта) вкл. 0-EMail(почта) выкл.
        /// </summary>
        public int Record_PC;
        /// <summary>
        /// запись Дев, не используется
        /// </summary>
        public int Record_Dev;
        /// <summary>
        /// Тип видеосъемки
        /// </summary>
        public int RecordSvaeMode;
        /// <summary>
        /// Время видеозаписи
        /// </summary>
        public int RecordTime;
        /// <summary>
        /// Тип любительской фотографии：
        /// 0-провести нормальные любительские фотографии；
        /// 1-провести любительскую фотосъемку во время обнаружения движения；
        /// 2-провести любительскую фотосъемку во время тревожного события
        /// 4-провести любительскую фотосъемку по PIR датчику
        /// </summary>
        public int ShootSaveMode;
        /// <summary>
        /// Битовое отображение канала тревоги, 0x03:
        /// По умолчанию записывается основной канал (канал с высоким разрешением первого канала)
        /// Если вы хотите записать поток с низким разрешением, пожалуйста, сделайте стоимость этой записи равной 0x83
        /// </summary>
        public int ShootChns;
        public int ShootNum;
        public float ShootInterval;
        public int EMail;

        /// <summary>
        /// Зарезервировано мигающего света и сигнализации
        /// Режим работы мигающего света
        /// 0:На долю
        /// 1 ：при запуске будильника;
        /// 2: При работе оповещателя.
        /// 3 ：При запуске будильника +  Alam Point;
        /// 4 ：При запуске будильника +  Alam Point + Метка;
        /// </summary>        
        public int Reserved;
    }
}
