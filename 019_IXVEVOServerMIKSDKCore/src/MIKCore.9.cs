namespace IXVEVO.Server.MIK.SDKCore
{
    public partial class MIKCore
    {
    }
}
