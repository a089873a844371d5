/*
 * Picks a catalog backend once, at construction, and forwards every call to it unchanged, so each
 * method returns exactly what the backend returns. Only CatalogType.SDMProvider assigns the
 * backend; with any other catalog type the field stays null.
 */
using System.Collections.Generic;
using IXVEVO.Client.Catalog.SDM;
using IXVEVO.Client.Common;

namespace IXVEVO.Client.Catalog
{
    public class Provider
    {
        IProvider provider;
        public Provider(CatalogType ct, OSDWorkflow selectionType)
        {
            if (ct == CatalogType.SDMProvider)
            {
                // The selection workflow is passed on so that SDMProvider.GetCatalog can return
                // the matching IProvider.
                provider = IXVEVO.Client.Catalog.SDM.SDMProvider.GetCatalog(selectionType);
            }
        }

        public bool InitCatalog()
        {
            return provider.InitCatalog();
        }

        public List<OperatingSystem> GetOSList(bool excludeARM64 = false)
        {
            return provider.GetOSList(excludeARM64);
        }

        public Dictionary<string, List<Platform>> GetPlatformList(string selectedOS)
        {
            return provider.GetPlatformList(selectedOS);
        }

        public Dictionary<string, List<SoftpaqObject>> GetDriverList(string selectedOS, List<string> selectedProduct)
        {
            return provider.GetDriverList(selectedOS, selectedProduct);
        }

        public Dictionary<string, List<SoftpaqObject>> GetSoftwareList(string selectedOS, List<string> selectedProduct, OSDWorkflow workflow)
        {
            return provider.GetSoftwareList(selectedOS, selectedProduct, workflow);
        }
    }
}
