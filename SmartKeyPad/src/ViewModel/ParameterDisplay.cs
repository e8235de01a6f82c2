namespace SmartKeyPad.ViewModel
{
    /// <summary>
    /// How parameter addresses are shown: by display code or by index, in the order of
    /// AppConstants.SettingsParameterDisplayList.
    /// </summary>
    public enum ParameterDisplay
    {
        DisplayCode = 0,
        Index = 1
    }
}
