/*
 * Holds the folder path fragment and executable name of the image download utility.
 */
namespace IXVEVO.Server.MIK.SDKCore.Plugins
{
    class Constants
    {
        internal const string ImageDownloadUtilityPath = "\\IXVEVO\\IXVEVO MIK Client\\";

        internal const string ImageDownloadUtility = "hp.ImageDownloader.Tray.exe";
    }
}
