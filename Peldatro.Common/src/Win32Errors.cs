namespace Peldatro
{
    /// <summary>Network management (NERR_*) result codes that <see cref="Win32NetApi"/> checks.</summary>
    internal enum NoErrors
    {
        NERR_Success = 0
    }

    /// <summary>System error codes that <see cref="Win32NetApi"/> checks.</summary>
    internal enum CommonErrors
    {
        ERROR_INVALID_PARAMETER = 87,
        ERROR_SESSION_CREDENTIAL_CONFLICT = 1219
    }
}
