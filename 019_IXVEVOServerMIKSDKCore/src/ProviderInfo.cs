/*
 * Groups the namespace, class name and method name that identify a provider method into one
 * object, with public fields filled in by the constructor.
 */
namespace IXVEVO.Server.MIK.SDKCore
{
    public class ProviderInfo
    {
        public string sProviderNamespace;
        public string sProviderClassName;
        public string sProviderMethodName;
        public ProviderInfo (string sProviderNamespace, string sProviderClassName, string sProviderMethodName)
        {
            this.sProviderNamespace = sProviderNamespace;
            this.sProviderClassName = sProviderClassName;
            this.sProviderMethodName = sProviderMethodName;
        }
    }
}
