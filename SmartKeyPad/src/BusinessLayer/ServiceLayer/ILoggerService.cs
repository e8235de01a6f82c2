namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// The platform's log file.
    /// </summary>
    public interface ILoggerService
    {
        void Write(string Category, string LogMessage, string MethodSelector, string FileName, int LineNum);
    }
}
