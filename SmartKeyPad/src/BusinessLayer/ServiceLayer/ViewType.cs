/*
 * Names the pages and carousel views that the view services create and convert to and from page
 * types.
 */
namespace SmartKeyPad.BusinessLayer.ServiceLayer
{
    /// <summary>
    /// The app's pages and carousel views.
    /// </summary>
    public enum ViewType
    {
        /// <summary>
        /// None comes first, so it has value 0 and is what an unassigned ViewType holds.
        /// </summary>
        None,
        AboutUs,
        ApplicationCredits,
        BasicCommissioning,
        BurgerMenuMaster,
        Diagnosis,
        DiagnosisCause,
        DiagnosisLogbookCause,
        DiagnosisTrend,
        DriveDiscovery,
        FurtherInformation,
        LoginLogout,
        ManualControl,
        ManualControlMain,
        ManualControlNotReadyRun,
        ManualControlNotReadyTakeControl,
        ManualIPConnect,
        ParameterAllowedValueList,
        ParameterBitFieldList,
        ParameterGroup,
        ParameterList,
        ParameterSetAnalogValue,
        ParameterSetIPv4,
        ParameterSetText,
        ParameterSubGroup,
        ParametersetInformation,
        ResetDevice,
        Setting,
        SettingEditDetails,
        SettingParameterDisplay,
        Transfer,
        /// <summary>
        /// Members are numbered by their order, so inserting one in the middle changes the value of
        /// every later member.
        /// </summary>
        UpdateOfPackages
    }
}
