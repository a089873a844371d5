/*
 * Contract for a catalog provider: load the catalog, then list operating systems, the platforms
 * for an OS, and driver or software entries keyed by product for the selected products.
 */
using System.Collections.Generic;

namespace IXVEVO.Client.Catalog
{
    public interface IProvider
    {
        List<OperatingSystem> GetOSList(bool excludeARM64 = false);
        Dictionary<string, List<Platform>> GetPlatformList(string selectedOS);
        Dictionary<string, List<SoftpaqObject>> GetDriverList(string selectedOS, List<string> selectedProduct);
        Dictionary<string, List<SoftpaqObject>> GetSoftwareList(string selectedOS, List<string> selectedProduct, OSDWorkflow workflow);
        bool InitCatalog();
    }
}
