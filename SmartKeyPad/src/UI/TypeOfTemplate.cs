namespace SmartKeyPad.UI
{
    /// <summary>
    /// Row templates of the commissioning radio-button lists.
    /// </summary>
    public enum TypeOfTemplate
    {
        LabelTemplate,
        LabelInfoTemplate,
        LabelInfoImageTemplate
    }
}
