namespace IXVEVO.Server.MIK.Common
{
    class Globals
    {
    }

    public enum ReturnType
    {
        SUCCESS,
        FAILED
    }
}
