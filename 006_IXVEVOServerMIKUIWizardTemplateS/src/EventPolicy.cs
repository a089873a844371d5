namespace IXVEVO.Server.MIK.UIWizardTemplate.SureStart
{
    using IXVEVO.Server.MIK.UIWizardTemplate.SureStart.Properties;

    using System.ComponentModel;

    [TypeConverter(typeof(EnumDescriptionTypeConverter))]
    public enum EventPolicy
    {
        /// <summary>
        /// Event Policy: Log Event Only.
        /// </summary>
        [LocalizedDescription("EventRecovery_LogEventOnly", typeof(Resources))]
        EventRecovery_LogEventOnly,
        /// <summary>
        /// Event Policy: Log Event and Power Off System .
        /// </summary>
        [LocalizedDescription("EventRecovery_LogEventAndPowerOff", typeof(Resources))]
        EventRecovery_LogEventAndPowerOff,
        /// <summary>
        /// Event Policy: Log Event and Notify User.
        /// </summary>
        [LocalizedDescription("EventRecovery_LogNotifyUser", typeof(Resources))]
        EventRecovery_LogNotifyUser,
    }
}
