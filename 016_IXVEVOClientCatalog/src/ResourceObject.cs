/*
 * Plain data holders for catalog entries. The create/import provider fills OperatingSystem from
 * rows of the OS table and Platform from rows of the platform table, and leaves ProductType,
 * OSName and SoftPaqId unset.
 */
namespace IXVEVO.Client.Catalog
{
    /// <summary>
    /// Operating system definition
    /// </summary>
    public class OperatingSystem
    {
        public string ID { get; set; }
        public string Name { get; set; }
        public string MSName { get; set; }
        public string SSMName { get; set; }
        public string OSBase { get; set; }
    }

    /// <summary>
    /// System platform definition
    /// </summary>
    public class Platform
    {
        public string Name { get; set; }
        public string ID { get; set; }
        public string ShortName { get; set; }
        public string SystemID { get; set; }
        /// <summary>
        /// Filled with bool.Parse, so the catalog text must read true or false, in any case.
        /// </summary>
        public bool DPBCompliant { get; set; }
        public string SupportedOSID { get; set; }
        public string ProductType { get; set; }
        public string OSName { get; set; }
        public string SoftPaqId { get; set; }
    }
}
