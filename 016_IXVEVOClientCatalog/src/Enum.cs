/*
 * Named choices for how task sequence entries are added, which catalog type is used, and which OSD
 * workflow runs.
 */
namespace IXVEVO.Client.Catalog
{
    public enum TaskSequenceMode
    {
        DoNotAdd,
        CreateNew,
        AddToExisting
    }
    public enum CatalogType
    {
        SDMProvider,
        HPIAProvider
    }
    public enum OSDWorkflow
    {
        CreateAndImportDriverPack,
        DownloadAndImportDriverPacks
    }
}
