namespace IXVEVO.Server.MIK.UIWizardTemplate.SureClick
{
    /// <summary>
    /// Index of each page in the plugin's NavigationController2.PageControls.
    /// </summary>
    public enum PageIndex
    {
        SureClickPage = 0
    }
}
