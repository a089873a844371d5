/*
 * Runs the catalog Provider against a LocalCatalogServer fixture shared by every test in the
 * class, whose Put and SetLocation place files and choose the folder the provider reads from. For
 * the create-and-import workflow, a model catalog and a per-model file are packed into a zip with
 * the library's own pack streams. InitCatalog then fetches the zip, and the list methods are
 * checked against its contents. The download-and-import tests cover the driver pack catalog: an
 * unsigned cab is fetched but not extracted, and an already extracted catalog is read without
 * calling InitCatalog. Because the fixture is shared, tests remove cached files before relying on
 * their absence.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using IXVEVO.Client.Catalog;
using IXVEVO.Client.SccmCommon;
using IXVEVO.Manageability.Compression;
using Xunit;

namespace IXVEVO.Compression.Tests
{
    public class CatalogProviderTests : IClassFixture<LocalCatalogServer>
    {
        /// <summary>
        /// Model catalog template with four operating systems and three models, each listing its
        /// supported OS IDs and a DPB flag. string.Format puts the softpaq entries where the
        /// placeholder stands, which works because the XML contains no other braces.
        /// </summary>
        private const string ModelCatalog = @"<NewDataSet>
  <ProductCatalog SchemaVersion=""2.1"">
    <OperatingSystem Id=""111""><Name>Win10 x64</Name><MSName>Windows 10</MSName><SSMName>WT64_22H2</SSMName><OSBase>10</OSBase></OperatingSystem>
    <OperatingSystem Id=""222""><Name>Win11 x64</Name><MSName>Windows 11</MSName><SSMName>W11_23H2</SSMName><OSBase>11</OSBase></OperatingSystem>
    <OperatingSystem Id=""333""><Name>Win11 ARM64</Name><MSName>Windows 11</MSName><SSMName>W11A_23H2</SSMName><OSBase>11</OSBase></OperatingSystem>
    <OperatingSystem Id=""099""><Name>Win7</Name><MSName>Windows 7</MSName><SSMName>W7_SP1</SSMName><OSBase>7</OSBase></OperatingSystem>
    <ProductLine><ProductFamily>
      <ProductModel Id=""8abc""><Name>Model A</Name><ShortName>A</ShortName><SystemID>8ABC</SystemID><DPBCompliant>true</DPBCompliant><SupportedOSID>111,222</SupportedOSID></ProductModel>
      <ProductModel Id=""8abd""><Name>Model B</Name><ShortName>B</ShortName><SystemID>8ABD</SystemID><DPBCompliant>false</DPBCompliant><SupportedOSID>111</SupportedOSID></ProductModel>
      <ProductModel Id=""8abe""><Name>Model C</Name><ShortName>C</ShortName><SystemID>8ABE</SystemID><DPBCompliant>true</DPBCompliant><SupportedOSID>222</SupportedOSID></ProductModel>
    </ProductFamily></ProductLine>
    {0}
  </ProductCatalog>
</NewDataSet>";

        /// <summary>
        /// Per-model file for 8abc under OS 111, listing softpaqs 100, 102, 200 and 300, with only
        /// 100 marked S="1".
        /// </summary>
        private const string ModelA = @"<NewDataSet><ProductCatalog><ProductModel>
  <OS Id=""111""><Lang Id=""13""><SP Id=""100"" S=""1"" /><SP Id=""102"" S=""0"" /><SP Id=""200"" S=""0"" /><SP Id=""300"" S=""0"" /></Lang></OS>
</ProductModel></ProductCatalog></NewDataSet>";

        /// <summary>
        /// Driver pack catalog in which model A has packs for two OSes and model B for one. Only
        /// sp500 carries size and hash fields, and the OS list supplies the names for the two OS
        /// IDs.
        /// </summary>
        private const string DriverPackCatalog = @"<NewDataSet>
  <HPClientDriverPackCatalog>
    <ProductOSDriverPackList>
      <ProductOSDriverPack><ProductType>Notebook</ProductType><ProductId>P1</ProductId><SystemId>8ABC</SystemId><SystemName>Model A</SystemName><OSName>Windows 11 64-bit</OSName><OSId>4321</OSId><SoftPaqId>sp500</SoftPaqId></ProductOSDriverPack>
      <ProductOSDriverPack><ProductType>Notebook</ProductType><ProductId>P1</ProductId><SystemId>8ABC</SystemId><SystemName>Model A</SystemName><OSName>Windows 10 64-bit</OSName><OSId>1234</OSId><SoftPaqId>sp400</SoftPaqId></ProductOSDriverPack>
      <ProductOSDriverPack><ProductType>Desktop</ProductType><ProductId>P2</ProductId><SystemId>8ABD</SystemId><SystemName>Model B</SystemName><OSName>Windows 11 64-bit</OSName><OSId>4321</OSId><SoftPaqId>sp510</SoftPaqId></ProductOSDriverPack>
    </ProductOSDriverPackList>
    <SoftPaqList>
      <SoftPaq><Id>sp400</Id><Name>Model A Win10 Driver Pack</Name><Version>1.00 A 1</Version><Url>http://127.0.0.1/sp400.exe</Url></SoftPaq>
      <SoftPaq><Id>sp500</Id><Name>Model A Win11 Driver Pack</Name><Version>2.00 A 1</Version><Category>Driver Pack</Category><Url>http://127.0.0.1/sp500.exe</Url><Size>2048</Size><SHA256>00ff</SHA256></SoftPaq>
      <SoftPaq><Id>sp510</Id><Name>Model B Win11 Driver Pack</Name><Version>3.00 A 1</Version><Url>http://127.0.0.1/sp510.exe</Url></SoftPaq>
    </SoftPaqList>
    <OSList><OS><Id>4321</Id><Name>Windows 11 64-bit</Name></OS><OS><Id>1234</Id><Name>Windows 10 64-bit</Name></OS></OSList>
  </HPClientDriverPackCatalog>
</NewDataSet>";

        private readonly LocalCatalogServer _server;

        public CatalogProviderTests(LocalCatalogServer server)
        {
            _server = server;
        }

        /// <summary>
        /// Builds one softpaq element with URLs derived from the ID and a fixed size of 1,048,576
        /// bytes; only the ID, name, category and the DPB and SSM flags vary.
        /// </summary>
        private static string Softpaq(string id, string name, string category, string dpb, string ssm) =>
            $@"<Softpaq Id=""{id}""><Name>{name}</Name><Version>1.0</Version><Category>{category}</Category><DateReleased>2024-01-01</DateReleased><Purpose>Routine</Purpose>" +
            $@"<Url>http://127.0.0.1/sp{id}.exe</Url><Size>1048576</Size><CvaFileUrl>http://127.0.0.1/sp{id}.cva</CvaFileUrl><ReleaseNotesUrl>http://127.0.0.1/sp{id}.html</ReleaseNotesUrl>" +
            $@"<SSMCompliant>{ssm}</SSMCompliant><DPBCompliant>{dpb}</DPBCompliant><SilentInstall>sp{id}.exe /s</SilentInstall></Softpaq>";

        /// <summary>Packs the given files (relative name, text) with 014's own pack streams.</summary>
        private byte[] PackArchive(bool cab, params (string name, string text)[] files)
        {
            // Files go into a new GUID-named folder in the fixture's temp path, so packs from
            // different calls never mix.
            string source = Path.Combine(_server.Temp, "pack-" + System.Guid.NewGuid().ToString("N"));
            foreach (var (name, text) in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(source, name)));
                File.WriteAllText(Path.Combine(source, name), text);
            }
            using (var archive = new MemoryStream())
            {
                // The pack stream is disposed before ToArray and before the source folder is
                // deleted, so whatever it writes on disposal is part of the returned bytes.
                using (var pack = cab ? CompressionStreamCab.Pack(archive) : CompressionStreamZip.Pack(archive))
                {
                    pack.PackFiles(source);
                }
                Directory.Delete(source, true);
                return archive.ToArray();
            }
        }

        [Fact]
        public void CreateAndImport_ListsOperatingSystemsPlatformsDriversAndSoftware()
        {
            // Softpaq 400 is in the catalog but absent from the model's file, and it appears in
            // neither the driver list nor the software list.
            string softpaqs = Softpaq("100", "Audio Driver", "Driver - Audio", "true", "true") +
                              Softpaq("102", "Audio Driver", "Driver - Audio", "true", "true") +
                              Softpaq("200", "Hotkey Support", "Software - Solutions", "false", "true") +
                              Softpaq("300", "Dock Driver", "Driver - Dock", "false", "true") +
                              Softpaq("400", "Other Model Driver", "Driver - Network", "true", "true");
            // The update file and a zip holding modelcatalog.xml and 8abc.xml are placed under
            // sdm/, and SetLocation then selects that folder.
            _server.Put("sdm/ProductCatalogUpdate.xml", Encoding.UTF8.GetBytes("<Update />"));
            _server.Put("sdm/ProductCatalog.zip", PackArchive(false,
                (Path.Combine("ProductCatalog", "modelcatalog.xml"), string.Format(ModelCatalog, softpaqs)),
                (Path.Combine("ProductCatalog", "8abc.xml"), ModelA)));
            _server.SetLocation(KitRegistryInfo.SDMCatalogLocationValue, "sdm/");

            var provider = new Provider(CatalogType.SDMProvider, OSDWorkflow.CreateAndImportDriverPack);
            Assert.True(provider.InitCatalog());

            // The Windows 7 entry is not listed, and the asserted order is 333, 222, 111.
            // excludeARM64 drops only the ARM64 entry, which leaves the Windows 10 entry at index
            // 1.
            Assert.Equal(new[] { "333", "222", "111" }, provider.GetOSList().Select(os => os.ID));
            var osList = provider.GetOSList(excludeARM64: true);
            Assert.Equal(new[] { "222", "111" }, osList.Select(os => os.ID));
            Assert.Equal("WT64_22H2", osList[1].SSMName);

            // Model B also lists OS 111 but is not returned; the single platform carries the ID,
            // name, system ID and DPB flag of 8abc.
            var platform = Assert.Single(provider.GetPlatformList("111")["111"]);
            Assert.Equal(("8abc", "Model A", "8ABC", true), (platform.ID, platform.Name, platform.SystemID, platform.DPBCompliant));

            // The two softpaqs named Audio Driver are split as follows. Softpaq 100, marked S="1"
            // in the model file, comes out superseded and not latest, while 102 comes out as
            // latest. Its 1,048,576 bytes are shown as 1.00, which is 1,048,576 divided by 1024
            // twice.
            var drivers = provider.GetDriverList("111", new List<string> { "8abc" })["8abc"].OrderBy(d => d.Id).ToList();
            Assert.Equal(new[] { "sp100", "sp102" }, drivers.Select(d => d.Id));
            Assert.Equal((0, 1), (drivers[0].IsLatest, drivers[0].IsSuperseded));
            Assert.Equal((1, 0), (drivers[1].IsLatest, drivers[1].IsSuperseded));
            Assert.Equal("1.00", drivers[1].Size);

            // Hotkey Support and the dock driver, whose DPB flags are false, are listed as
            // software rather than drivers, and only the Software - Solutions entry is required.
            var software = provider.GetSoftwareList("111", new List<string> { "8abc" }, OSDWorkflow.CreateAndImportDriverPack)["8abc"];
            Assert.Equal(new[] { "sp200", "sp300" }, software.Select(s => s.Id).OrderBy(id => id));
            Assert.True(software.Single(s => s.Id == "sp200").IsRequired);
            Assert.False(software.Single(s => s.Id == "sp300").IsRequired);
        }

        [Fact]
        public void CreateAndImport_PlatformWithMoreDetailsThanTheFirst_IsListedToo()
        {
            // Adds a Generation element to model C only; the platform list for OS 222 must still
            // hold both 8abc and 8abe.
            string catalog = string.Format(ModelCatalog, "").Replace("<ShortName>C</ShortName>", "<ShortName>C</ShortName><Generation>G2</Generation>");
            _server.Put("sdm-extra/ProductCatalogUpdate.xml", Encoding.UTF8.GetBytes("<Update />"));
            _server.Put("sdm-extra/ProductCatalog.zip", PackArchive(false, (Path.Combine("ProductCatalog", "modelcatalog.xml"), catalog)));
            _server.SetLocation(KitRegistryInfo.SDMCatalogLocationValue, "sdm-extra/");

            var provider = new Provider(CatalogType.SDMProvider, OSDWorkflow.CreateAndImportDriverPack);
            Assert.True(provider.InitCatalog());

            Assert.Equal(new[] { "8abc", "8abe" }, provider.GetPlatformList("222")["222"].Select(p => p.ID));
        }

        [Fact]
        public void CreateAndImport_MissingOrBadCatalog_FailsAndListsNothing()
        {
            // The cache is cleared first so that a catalog cached by an earlier test on the shared
            // fixture cannot make InitCatalog succeed.
            string cache = Path.Combine(_server.Temp, "HPDriverPack", "Cache");
            if (Directory.Exists(cache))
            {
                Directory.Delete(cache, true);
            }
            var provider = new Provider(CatalogType.SDMProvider, OSDWorkflow.CreateAndImportDriverPack);

            _server.SetLocation(KitRegistryInfo.SDMCatalogLocationValue, "missing/");
            // With no files at the location, InitCatalog fails and the OS list is empty rather
            // than null.
            Assert.False(provider.InitCatalog());
            Assert.Empty(provider.GetOSList());

            _server.Put("bad/ProductCatalogUpdate.xml", Encoding.UTF8.GetBytes("<Update />"));
            // 300 bytes of x are served as the zip; they download but cannot be opened as an
            // archive.
            _server.Put("bad/ProductCatalog.zip", Encoding.UTF8.GetBytes(new string('x', 300)));
            _server.SetLocation(KitRegistryInfo.SDMCatalogLocationValue, "bad/");
            Assert.False(provider.InitCatalog());
            Assert.Empty(provider.GetOSList());
            // Opening with FileMode.Open and FileShare.None throws if the downloaded zip is
            // missing from the cache or is still held open.
            using (new FileStream(Path.Combine(cache, "ProductCatalog.zip"), FileMode.Open, FileAccess.ReadWrite, FileShare.None))
            {
                // downloaded, found not to be an archive, and not left open
            }
        }

        [Fact]
        public void DownloadAndImport_UnsignedCatalogCab_IsRefused()
        {
            // The extracted XML is deleted first, so its absence afterwards shows that this run
            // did not extract it.
            string catalogXml = Path.Combine(_server.Temp, "HPDriverPack", "HPClientDriverPackCatalog.xml");
            File.Delete(catalogXml);
            // The cab is packed by the test itself and carries no signature.
            _server.Put("dp/HPClientDriverPackCatalog.cab", PackArchive(true, ("HPClientDriverPackCatalog.xml", DriverPackCatalog)));
            _server.Put("dp/HPClientDriverPackCatalogUpdateInfo.xml", Encoding.UTF8.GetBytes("<Update />"));
            _server.SetLocation(KitRegistryInfo.DriverPackCatalogLocationValue, "dp/");

            var provider = new Provider(CatalogType.SDMProvider, OSDWorkflow.DownloadAndImportDriverPacks);
            // InitCatalog refuses the catalog: the cab is left in the folder, but the XML inside
            // it is not extracted.
            Assert.False(provider.InitCatalog());
            Assert.True(File.Exists(Path.Combine(_server.Temp, "HPDriverPack", "HPClientDriverPackCatalog.cab")));
            Assert.False(File.Exists(catalogXml));
        }

        [Fact]
        public void DownloadAndImport_ListsDriverPacksOfTheSelectedOs()
        {
            // the catalog as InitCatalog extracts it once the cab's signature is accepted
            Directory.CreateDirectory(Path.Combine(_server.Temp, "HPDriverPack"));
            // The catalog is written straight into the folder and InitCatalog is never called, so
            // the list methods read this file.
            File.WriteAllText(Path.Combine(_server.Temp, "HPDriverPack", "HPClientDriverPackCatalog.xml"), DriverPackCatalog);
            var provider = new Provider(CatalogType.SDMProvider, OSDWorkflow.DownloadAndImportDriverPacks);

            var osList = provider.GetOSList();
            // The OS list follows the catalog's OSList order, giving each name with its numeric ID
            // and Windows 11 first.
            Assert.Equal(new[] { ("Windows 11 64-bit", "4321"), ("Windows 10 64-bit", "1234") }, osList.Select(os => (os.Name, os.ID)));

            // asked before the platform list, with the OS ID the OS list hands out
            var packs = provider.GetDriverList("4321", new List<string> { "Model A", "Model B" });
            // Driver packs are keyed by system name, not model ID, and are requested with an OS ID
            // from the OS list before any platform list call.
            Assert.Equal(new[] { "Model A", "Model B" }, packs.Keys.OrderBy(k => k));
            var pack = Assert.Single(packs["Model A"]);
            // Of model A's two packs only sp500 belongs to OS 4321. The spaces in its version 2.00
            // A 1 become dots, and the size and hash come straight from the catalog.
            Assert.Equal(("sp500", "2.00.A.1", "2048", "00ff"), (pack.Id, pack.Version, pack.Size, pack.SHA256));

            // The platform list for 4321 pairs each system name with the softpaq ID of its pack.
            var platforms = provider.GetPlatformList("4321")["4321"];
            Assert.Equal(new[] { ("Model A", "sp500"), ("Model B", "sp510") }, platforms.Select(p => (p.Name, p.SoftPaqId)));
        }
    }
}
