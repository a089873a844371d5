/*
 * Declares one method, modulus, which returns a byte array.
 */
namespace IXVEVO.Server.MIK.SDKCore
{
    public interface IRsaKey
    {
        byte[] modulus();
    }
}
