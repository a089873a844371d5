namespace IXVEVO.Server.MIK.Common
{
    /// <summary>
    /// Enumerations for the site policies that the SDK core writes (imported with using static).
    /// </summary>
    public static class EnumPolicy
    {
        /// <summary>
        /// FileType key of the SMS_SCI_ClientComp site control items, looped from UPGRADE to DEFAULT_VALUE.
        /// </summary>
        public enum SccmFileType
        {
            UPGRADE = 1,
            DEFAULT_VALUE = 2
        }

        /// <summary>
        /// MIFCollection value of the hardware inventory agent configuration
        /// (a bit for local and a bit for remote collection, both set).
        /// </summary>
        public enum SccmMifCollection
        {
            LOCAL_AND_REMOTE_INVENTORY = 3
        }
    }
}
