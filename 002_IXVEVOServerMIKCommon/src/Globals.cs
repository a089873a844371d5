namespace IXVEVO.Server.MIK.Common
{
    class Globals
    {
    }

    public enum ReturnType
    {
        SUCCESS,
        FAILED,

        // Producers return some of these failure names and callers test others,
        // so every failure name shares FAILED's value; success keeps SUCCESS's.
        FAILURE = FAILED,
        FAIL = FAILED,
        fail = FAILED,
        ERROR = FAILED,
        MIK_ERROR = FAILED,
        RETURN_TYPE_ERROR = FAILED,
        UNDEFINED_ERROR = FAILED,
        INTERNAL_ERROR = FAILED,
        BASELINE_INITIALIZE_CISETTINGS_DICT_FAILURE = FAILED,
        success = SUCCESS
    }
}
