/*
 * Lets the user tick the device collections to report on, pre-ticking those already in the
 * configured-collections file and, on OK, overwriting that file with exactly the ticked ones.
 * Closing the form any other way saves nothing.
 */
using System.Linq;
using System.Windows.Forms;
using Plugin.MibeTia.Entities;
using Plugin.MibeTia.Properties;

namespace Plugin.MibeTia.CollectionDashboard
{
    /// <summary>
    /// Form in which the user picks the device collections MibeTia reports on.
    /// </summary>
    public class ConfigureCollectionWpfHolder : Form
    {
        private readonly CheckedListBox _collectionList = new CheckedListBox { Dock = DockStyle.Fill, CheckOnClick = true };

        /// <param name="configuredOnly">True lists only the collections already configured, false all collections of the site.</param>
        public ConfigureCollectionWpfHolder(bool configuredOnly)
        {
            Text = Resources.ConfigureMibeTia;
            Width = 420;
            Height = 480;
            StartPosition = FormStartPosition.CenterScreen;

            var configured = ConfiguredCollections.Load();
            // All collections means those of the site plus configured ones the site no longer has,
            // matched by CollectionId: site A, B and configured B, C list A, B, C.
            var collections = configuredOnly ? configured : ConfiguredCollections.SiteCollections.Concat(configured.Where(c => ConfiguredCollections.SiteCollections.All(s => s.CollectionId != c.CollectionId))).ToList();
            foreach (var collection in collections)
            {
                // Ticked when the file already holds its id, so with configuredOnly every item
                // starts ticked.
                _collectionList.Items.Add(collection, configured.Any(c => c.CollectionId == collection.CollectionId));
            }

            var save = new Button { Text = "OK", Dock = DockStyle.Bottom };
            save.Click += (sender, args) =>
            {
                // Save replaces the file, so unticking an item removes it from the configuration.
                ConfiguredCollections.Save(_collectionList.CheckedItems.Cast<DeviceCollection>().ToList());
                Close();
            };
            Controls.Add(_collectionList);
            Controls.Add(save);
        }
    }
}
