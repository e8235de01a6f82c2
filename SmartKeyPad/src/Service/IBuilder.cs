using System.Collections.ObjectModel;

namespace SmartKeyPad.Service
{
    /// <summary>
    /// Builds a page's models from the values read from the drive.
    /// </summary>
    public interface IBuilder<T>
    {
        ObservableCollection<T> Build();
    }
}
