namespace Peldatro.Camera
{
	public enum PersonAccessListType
	{
        /// <summary>
        /// Тип не определён
        /// </summary>
        Undefined,
        /// <summary>
        /// Разрешение для доступа в встроенный список белых списков
        /// </summary>
        Whitelist,
        /// <summary>
        /// Разрешение для доступа в встроенный список чёрных списков
        /// </summary>
        Blacklist
    }
}
