namespace SmartKeyPad.Model
{
    /// <summary>
    /// Whether a parameter in a list can be edited.
    /// </summary>
    public enum ParameterEditType
    {
        Editable,
        NonEditable,
        Protected,
        Read
    }
}
