// Stand-in for the Configuration Manager SDK's application model (Microsoft.ConfigurationManagement.ApplicationManagement)
// and the console's application wrapper (Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation): plain objects;
// the wrapper saves an application as an SMS_Application row of the in-memory site.
using System;
using System.Collections.ObjectModel;
using System.IO;
using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;
using Microsoft.ConfigurationManagement.ManagementProvider;
using Microsoft.ConfigurationManagement.ManagementProvider.WqlQueryEngine;

namespace Microsoft.ConfigurationManagement.ApplicationManagement
{
    public class AppDisplayInfo
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Language { get; set; }
    }

    public class DisplayInfoCollection : Collection<AppDisplayInfo>
    {
        public string DefaultLanguage { get; set; }
    }

    public class Application
    {
        public string Title { get; set; }
        public DisplayInfoCollection DisplayInfo { get; } = new DisplayInfoCollection();
        public string Scope { get; internal set; }
        public string Name { get; internal set; }
        public int? Version { get; internal set; }
        public Collection<DeploymentType> DeploymentTypes { get; } = new Collection<DeploymentType>();
    }

    public enum DetectionMethod { Enhanced }
    public enum UserInteractionMode { Hidden }
    public enum ExecutionContext { System }
    public enum ContentHandlingMode { Download, DoNothing }

    public class EnhancedDetectionMethod
    {
        public Collection<SimpleSetting> Settings { get; } = new Collection<SimpleSetting>();
        public Rule Rule { get; set; }
    }

    public class Content
    {
        public string Location { get; set; }
        public ContentHandlingMode OnFastNetwork { get; set; }
        public ContentHandlingMode OnSlowNetwork { get; set; }
        public bool FallbackToUnprotectedDP { get; set; }
    }

    public class ContentRef
    {
        public ContentRef(Content content)
        {
            Content = content;
        }

        internal Content Content { get; }
    }

    public static class ContentImporter
    {
        public static Content CreateContentFromFolder(string folder)
        {
            // This stub only checks that the folder exists and keeps its path, whereas the SDK's
            // importer also lists the folder's files into the content.
            if (!Directory.Exists(folder))
            {
                throw new DirectoryNotFoundException("The content folder " + folder + " does not exist.");
            }
            return new Content { Location = folder };
        }
    }

    public abstract class Installer { }

    public class MsiInstaller : Installer
    {
        public bool RequiresElevatedRights { get; set; }
        public string InstallCommandLine { get; set; }
        public DetectionMethod DetectionMethod { get; set; }
        public EnhancedDetectionMethod EnhancedDetectionMethod { get; set; }
        public UserInteractionMode UserInteractionMode { get; set; }
        public ExecutionContext ExecutionContext { get; set; }
        public int ExecuteTime { get; set; }
        public Collection<Content> Contents { get; } = new Collection<Content>();
        public ContentRef InstallContent { get; set; }
    }

    public class DeploymentType
    {
        public DeploymentType(Installer installer, string technology, string hostingTechnology)
        {
            Installer = installer;
            Technology = technology;
            HostingTechnology = hostingTechnology;
        }

        public string Title { get; set; }
        public string Description { get; set; }
        internal Installer Installer { get; }
        internal string Technology { get; }
        internal string HostingTechnology { get; }
    }
}
namespace Microsoft.ConfigurationManagement.ApplicationManagement.Serialization { internal class NamespaceMarker { } }

namespace Microsoft.ConfigurationManagement.AdminConsole.AppManFoundation
{
    using Microsoft.ConfigurationManagement.ApplicationManagement;

    public class ApplicationFactory
    {
        /// <summary>Writes the application into its SMS_Application object as a new version; the caller saves it with Put.</summary>
        public void PrepareResultObject(AppManWrapper wrapper)
        {
            var application = wrapper.InnerAppManObject as Application
                ?? throw new SmsException("The wrapper holds no application.");
            var row = wrapper.InnerResultObject as WqlResultObject;
            SiteStore site = (row?.ConnectionManager as WqlConnectionManager)?.ConnectedStore
                ?? throw new SmsException("The application has no connection to a site.");
            application.Scope = application.Scope ?? site.AuthoringScopeId;
            application.Name = application.Name ?? "Application_" + Guid.NewGuid().ToString("D");
            application.Version = application.Version.GetValueOrDefault() + 1;
            if (row["CI_ID"].IntegerValue == 0)
            {
                row["CI_ID"].IntegerValue = site.NextItemId();
            }
            row["LocalizedDisplayName"].StringValue = application.Title;
            row["ModelName"].StringValue = application.Scope + "/" + application.Name;
            row["CI_UniqueID"].StringValue = application.Scope + "/" + application.Name + "/" + application.Version;
            row["CIVersion"].IntegerValue = application.Version.Value;
            row["IsLatest"].BooleanValue = true;
            // The Application object itself goes into an Application property of the row, which
            // WrapExisting reads back, whereas the SDK's factory serializes the application as XML
            // into the row's SDMPackageXML property.
            row["Application"].ObjectValue = application;
        }
    }

    public class AppManWrapper
    {
        public static object Create(ConnectionManagerBase connection, ApplicationFactory factory)
        {
            return new AppManWrapper { InnerResultObject = connection.CreateInstance("SMS_Application") };
        }

        public static object WrapExisting(WqlResultObject resultObject, ApplicationFactory factory)
        {
            return new AppManWrapper { InnerResultObject = resultObject, InnerAppManObject = resultObject["Application"].ObjectValue };
        }

        public object InnerAppManObject { get; set; }
        public IResultObject InnerResultObject { get; private set; }
    }
}
