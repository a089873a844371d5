/*
 * Bundles the manifest a view model was built from with two category lists: the ordinary category
 * tree and the separate custom categories. The resolver creates it and later reads it back to
 * write the edits into that same manifest.
 */
using IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity.Entities;
using System.Collections.Generic;



namespace IXVEVO.Server.MIK.UIWizardTemplate.ClientSecurity
{
    public sealed class HEPApplications
    {
        public ManifestObject ManifestObject { get; }

        public ActualObservableCollection<Category> Children { get; }

        public ActualObservableCollection<Category> CustomCategories { get; set; }

        /// <summary>
        /// The two category lists are each wrapped in a new observable collection; the manifest
        /// reference is stored as given.
        /// </summary>
        public HEPApplications(ManifestObject manifestObject, IEnumerable<Category> categories, IEnumerable<Category> customCategories)
        {
            this.ManifestObject = manifestObject; 
            this.Children = new ActualObservableCollection<Category>(categories);
            CustomCategories = new ActualObservableCollection<Category>(customCategories);
        }
    }
}
