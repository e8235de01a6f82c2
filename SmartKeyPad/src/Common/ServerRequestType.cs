namespace SmartKeyPad.Common
{
    /// <summary>
    /// What a request to the package server is for.
    /// </summary>
    public enum ServerRequestType
    {
        REQUEST_TYPE_NONE,
        REQUEST_TYPE_PACKAGE_UPDATE,
        REQUEST_TYPE_ERROR_HINT_UPDATE
    }
}
