namespace IXVEVO.Server.MIK.Common
{
    /// <summary>
    /// Constants shared by the MIK parts (imported with using static).
    /// </summary>
    public static class CommonConstants
    {
    }

    /// <summary>
    /// MIK constants used by the console UI.
    /// </summary>
    public static class MIKConstants
    {
        /// <summary>
        /// Result codes; Success matches MIKResult.SUCCESS.
        /// </summary>
        public enum Result
        {
            Success = 0
        }
    }
}
