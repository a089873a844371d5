/*
 * Holds a device collection's name and id; ToString returns the name, so text displays of the
 * object show the name rather than the id.
 */
namespace Plugin.MibeTia.Entities
{
    public class DeviceCollection
    {
        public string CollectionName { get; set; }
        public string CollectionId { get; set; }

        public override string ToString()
        {
            return CollectionName;
        }
    }
}
