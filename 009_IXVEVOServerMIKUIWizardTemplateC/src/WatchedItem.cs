/*
 * Immutable record of one watched application that can sit in an IItem list: an id, display name,
 * two integer status codes, child items, publisher, executable path, remediation name and
 * generation tag. It also holds installer persistence settings, flattened out of an optional
 * Persistence object. Every property is get-only and filled once by the constructor, so a changed
 * entry has to be built again as a new instance. Without a Persistence object the installer
 * strings stay null and both persistence flags stay false.
 */
using System;
using System.Collections.Generic;
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;

namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    /// <summary>
    /// Holder class for Watcheditems
    /// </summary>
    public sealed class WatchedItem : IItem
    {
        /// <summary>
        /// Constructor for Watched Items
        /// </summary>
        /// <param name="id">Id key</param>
        /// <param name="name">Name</param>
        /// <param name="watchStatus">Watch Status</param>
        /// <param name="installCheck">Install check</param>
        /// <param name="items">Watch Items</param>
        /// <param name="publisher">publisher</param>
        /// <param name="path">Exe Path</param>
        /// <param name="remediationName">Remediation Name</param>
        /// <param name="persistence">Persistence params</param>
        /// <param name="generationTag">Generation Tag</param>
        public WatchedItem(Guid id, string name, int watchStatus, int installCheck, IList<IItem> items,
                            string publisher = null, string path = null, string remediationName = null, Persistence persistence = null, string generationTag = null)
        {
            Id = id;
            Name = name;
            WatchStatus = watchStatus;
            InstallCheck = installCheck;
            // The list reference is stored as given, not copied, so entries the caller later adds
            // to or removes from that list show up through Items.
            Items = items;
            Publisher = publisher;
            Path = path;
            // Persistence is optional. When it is null this block is skipped, and the property
            // initializers below leave the installer fields null and the flags false. That is the
            // same state as a Persistence object that is disabled and empty.
            if (persistence!=null)
            {
                // Each value is read once here, so later changes to the Persistence object do not
                // reach this item.
                PersistenceEnabled = persistence.Enabled;
                InstallerCommand = persistence.InstallerCommand;
                InstallerPublisher = persistence.InstallerPublisher;
                InstallerFilename = persistence.InstallerFilename;
                DownloadUrl = persistence.DownloadUrl;
                // IsCustom is exposed under the different name PersistenceCustomized.
                PersistenceCustomized = persistence.IsCustom;
            }
            // The remediationName argument is stored as Remediation and is null when the caller
            // omits it.
            Remediation = remediationName;
            GenerationTag = generationTag;
        }

        /// <summary>
        /// Id
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Watch status
        /// </summary>
        public int WatchStatus { get; }

        /// <summary>
        /// Install check
        /// </summary>
        public int InstallCheck { get; }

        /// <summary>
        /// Publisher
        /// </summary>
        public string Publisher { get; }

        /// <summary>
        /// Path
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Items
        /// </summary>
        public IList<IItem> Items { get; }

        /// <summary>
        /// Gets the download URL from where the installer would be downloaded in case of IPIC.
        /// </summary>
        public string DownloadUrl { get; } = null;

        /// <summary>
        /// Gets the installer filename with which the installer would be downloaded on the endpoint for persistence in case of IPIC.
        /// </summary>
        public string InstallerFilename { get;} = null;

        /// <summary>
        /// Gets the product description Publisher from the installer in case of IPIC.
        /// </summary>
        public string InstallerPublisher { get; } = null;

        /// <summary>
        /// Gets the URL from where the installer would be downloaded in case of IPIC.
        /// </summary>
        /// <value>
        /// The URL from where the installer would be downloaded.
        /// </value>
        public string InstallerCommand { get; } = null;

        /// <summary>
        /// Gets a value indicating whether persistence is enabled for watch item in case of IPIC.
        /// </summary>
        /// <value>
        /// <c>True</c> if persistence is enabled, <c>false</c> otherwise.
        /// </value>
        public bool PersistenceEnabled { get; } = false;

        /// <summary>
        /// Gets a value indicating whether persistence entry for fileName should be created in registry or not.
        /// </summary>
        public bool PersistenceCustomized { get; } = false;

        /// <summary>
        /// Remediation
        /// </summary>
        public string Remediation { get; }
        /// <summary>
        /// Generation tag for wcs
        /// </summary>
        public string GenerationTag { get; }
    }
}
