/*
 * Factory that picks the catalog provider for an OSD workflow.
 */
using IXVEVO.Client.Catalog.SDM;
using Serilog;

namespace IXVEVO.Client.Catalog.SDM
{
    public class SDMProvider
    {
        /// <summary>
        /// Each call builds a new provider. An enum value other than the two handled cases returns
        /// null.
        /// </summary>
        public static IProvider GetCatalog(OSDWorkflow osdWorkflow)
        {
            switch (osdWorkflow)
            {
                case OSDWorkflow.CreateAndImportDriverPack:
                    return new CreateImportProvider();
                case OSDWorkflow.DownloadAndImportDriverPacks:
                    return new DownloadImportProvider();
                default:
                    return null;
            }
        }
    }
}
