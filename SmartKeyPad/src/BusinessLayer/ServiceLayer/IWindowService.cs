namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// How the window makes room for the soft keyboard.
    /// </summary>
    public interface IWindowService
    {
        void SetSoftInputModel(bool isResize);
    }
}
