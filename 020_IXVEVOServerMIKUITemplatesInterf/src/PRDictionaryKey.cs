namespace IXVEVO.Server.MIK.UI.Templates.Interfaces
{
    public static class PRDictionaryKey
    {
        #region Platform Recovery

        /// <summary>
        /// To indicate if the policy is of platform recovery or not
        /// </summary>
        public const string PLATFORM_RECOVERY = "PlatformRecovery";

        /// <summary>
        /// To represent the configured recovery schedule
        /// </summary>
        public const string SCHEDULE_PLATFORM_RECOVERY = "SchedulePlatformRecovery";

        /// <summary>
        /// Represents the days of the week chosen for schedule recovery.
        /// </summary>
        public const string DAYS_OF_THE_WEEK = "DayOfTheWeek";

        /// <summary>
        /// Hour chosen on the scheduled recovery weekday.
        /// </summary>
        public const string SCH_HOUR = "Hour";

        /// <summary>
        /// Minute chosen on the scheudled recovery weekday.
        /// </summary>
        public const string SCH_MINUTE = "Minute";

        /// <summary>
        /// To represent the configured location of the recovery environment
        /// bundle containing platform recovery key. File packaged as a zipfile
        /// and will be deplayed as part of Task Sequence
        /// </summary>
        public const string LOCATION_RECOVERY_ENV = "RecoveryEnvironmentLocation";

        /// <summary>
        /// To represent the URL location of OS image to be used for platform
        /// recovery.The OS Image can be in form of ISO / OS image file from the vendor
        /// or from any other custom location. This is to differentiate those sources
        /// from network or otherwise.
        /// </summary>
        public const string URL_LOC_OS_IMAGE = "RecoveryImageLocation";

        /// <summary>
        /// To represent the location of Driver pack to be used along with OS image
        /// for platform recovery
        /// </summary>
        public const string PLATFORM_DRIVER = "PlatformDriver";

        /// <summary>
        /// To represent encyption telemetry file include or not
        /// </summary>
        public const string WOLF_SECURITY = "WolfSecurity";

        /// <summary>
        /// To represent the custom location where platform WinRE WIM and IXVEVO PlatformRecovery.txt 
        /// file to be deployed as part of Task Sequence
        /// </summary>
        public const string URL_CUSTOM_LOCATION = "CustomRecoveryLocation";

        /// <summary>
        /// To represent the key of the Platform Recovery .txt file. Contains the endpoint and
        /// BEK key
        /// </summary>
        public const string CUSTOM_KEY = "CustomKeyForRecoveryPath";

        /// <summary>
        /// Username to specify credentials to access network folders from target
        /// system during recovery.
        /// </summary>
        public const string USERNAME = "Username";

        /// <summary>
        /// Password to specify credentials to access network folders from target
        /// system during recovery.
        /// </summary>
        public const string PASSWORD = "Password";

        /// <summary>
        /// To represent a list of custom platform image sources.
        /// </summary>
        public const string CUSTOM_PLATFORM_IMAGE_SOURCE_LIST = "CustomPlatformImageSourceList";

        /// <summary>
        /// Once native recovery fails, to identify custom platform image and fail over to custom image
        /// </summary>
        public const string FAILOVER_IMAGE_LOCATION = "FailoverImageLocation";
        #endregion

        #region Platform Recovery Agent
        /// <summary>
        /// To represent the URL location of OS image to be used for platform
        /// recovery Agent.The OS Image can be in form of ISO / OS image file from the vendor
        /// or from any other custom location. This is to differentiate those sources
        /// from network or otherwise.
        /// </summary>
        public const string REC_AGENT_URL_LOC_OS_IMAGE = "RecoveryAgentImageLocation";

        /// <summary>
        /// To represent the custom location where platform WinRE WIM and IXVEVO PlatformRecovery.txt 
        /// file to be deployed as part of Platform recovery Agent
        /// </summary>
        public const string REC_AGENT_URL_CUSTOM_LOCATION = "CustomAgentRecoveryLocation";

        /// <summary>
        /// To represent the key of the Platform Recovery .txt file. Contains the endpoint and
        /// BEK key
        /// </summary>
        public const string REC_AGENT_CUSTOM_KEY = "CustomAgentKeyForRecoveryPath";

        /// <summary>
        /// Username to specify credentials to access network folders from target
        /// system during recovery.
        /// </summary>
        public const string REC_AGENT_USERNAME = "AgentUsername";

        /// <summary>
        /// Password to specify credentials to access network folders from target
        /// system during recovery.
        /// </summary>
        public const string REC_AGENT_PASSWORD = "AgentPassword";

        /// <summary>
        /// To indicate if scheduled download of OS image from remote source or not.
        /// </summary>
        public const string OSIMAGE_DOWNLOAD = "ScheduleImageDownload";

        /// <summary>
        /// Weekdays to schedule image download task
        /// </summary>
        public const string OSIMAGE_DOWNLOAD_DAYS = "ImageDownloadDays";

        /// <summary>
        /// Weekday time to schedule image download task
        /// </summary>
        public const string OSIMAGE_DOWNLOAD_Time = "ImageDownloadTime";
        #endregion

        #region New Platform Recovery
        public const string SECURE_ERASE = "SecureErase";
        public const string RECOVERY_RETRY = "RecoveryRetry";
        public const string NOOF_RETRY_ATTEMPTS = "NumberOfRetryAttempts";
        public const string DELAY_BETWEEN_RETRIES = "DelayBetweenRetries";
        public const string HP_IMAGE_TYPE = "HPImageType";
        #endregion
    }
}
