namespace IXVEVO.Client.Common
{
    /// <summary>
    /// Base of a catalog held in a DataSet XML file ("NewDataSet" root, schema inline):
    /// it knows the file the catalog queries read.
    /// </summary>
    public class InlineSchemaXml
    {
        private readonly string fileSpec;

        public InlineSchemaXml(string fileSpec)
        {
            this.fileSpec = fileSpec;
        }

        public string GetFileSpecification()
        {
            return fileSpec;
        }
    }
}
