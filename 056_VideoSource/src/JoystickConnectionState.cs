namespace VideoSource
{
    /// <summary>
    /// Moves from not connected, to connected but not initialized, to connected and initialized.
    /// </summary>
    public enum JoystickConnectionState
    {
        Unconnected,                                    //Не подключен
        Connected,                                      //Подключен, не инициализирован
        Processed                                       //Подключен, инициализирован
    }
}
