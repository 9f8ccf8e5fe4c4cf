namespace Peldatro.Net
{
    /// <summary>
    /// Определяет схему, используемую для аутентификации.
    /// </summary>
    public enum AuthenticationScheme
    {
        /// <summary>
        /// Схема "none".
        /// </summary>
        None,
        /// <summary>
        /// Схема "basic".
        /// </summary>
        Basic,
        /// <summary>
        /// Схема "digest".
        /// </summary>
        Digest
    }
}
