namespace VideoSource
{
    /// <summary>
    /// Moves from not connected, to connected but not initialized, to connected and initialized.
    /// </summary>
    public enum JoystickConnectionState
    {
        Disconnected,                                    //Не подключен
        Working,                                      //Подключен, не инициализирован
        Connected                                       //Подключен, инициализирован
    }
}
