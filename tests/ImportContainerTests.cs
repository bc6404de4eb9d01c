/*
 * Checks how ImportContainer reads a configuration: the count that loadFromFile returns, the
 * Configuration it builds and the XmlError text it keeps. SiteXml is also imported through the
 * editor by ConfigurationEditorTests.
 */
using System.IO;
using solrilin.minicooper.model;
using Xunit;

namespace MobileTrakLite.Tests
{
    public class ImportContainerTests
    {
        /// <summary>
        /// A configuration file as the import reads it: two assets, a zone and two tag groups.
        /// </summary>
        public const string SiteXml =
            "<mobiletrak version=\"1.0\"><assets>" +
            "<asset name=\"Forklift\"><tag id=\"00001001\" taggroupid=\"MOTION\"/></asset>" +
            "<asset name=\"Cart\"><tag id=\"00001002\" taggroupid=\"SIGNPT\"/></asset></assets>" +
            "<zones><zone id=\"1\" name=\"Dock\" roomlocatorid=\"012\"/></zones>" +
            "<taggroups readerfamily=\"M\"><taggroup id=\"MOTION\" treatcode=\"00A\"/><taggroup id=\"SIGNPT\" treatcode=\"04A\"/></taggroups>" +
            "</mobiletrak>";

        public static string write(string name, string xml)
        {
            // A fixed name in the temp folder: each call with the same name overwrites the earlier
            // file.
            string path = Path.Combine(Path.GetTempPath(), name);
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void LoadsAssetsZonesAndTagGroups()
        {
            ImportContainer ic = new ImportContainer();
            // Loading this file returns 7; a refused file returns 0 and a missing one returns -1.
            Assert.Equal(7, ic.loadFromFile(write("site.xml", SiteXml)));
            Configuration c = ic.Configuration;
            Assert.Equal(2, c.Tags.Count);
            // TagHash keys join the tag id and its group id, for example 00001001 and MOTION give
            // 00001001MOTION.
            Assert.Equal("Forklift", ((Tag)c.TagHash["00001001MOTION"]).AssetName);
            // ZoneHash is keyed by the zone's roomlocatorid, here 012.
            Assert.Equal("Dock", ((Zone)c.ZoneHash["012"]).Name);
            Assert.Equal(2, c.Groups.Count);
            Assert.Equal("M", c.ReaderFamily);

            // Assets written as empty elements, first and last, cost no other asset or section.
            ic = new ImportContainer();
            // The count stays 7 with both tagless Spare assets added, so they are neither counted
            // nor listed.
            Assert.Equal(7, ic.loadFromFile(write("empty.xml", SiteXml.Replace("<assets>", "<assets><asset name=\"Spare\"/>").Replace("</assets>", "<asset name=\"Spare\"/></assets>"))));
            Assert.Equal(2, ic.Configuration.Tags.Count);

            // A zone written by toXml reads back with its name as typed.
            ic = new ImportContainer();
            // The name holds an ampersand, quotes and angle brackets, and each must be escaped in
            // the written XML for the read to succeed.
            ic.loadFromString("<mobiletrak version=\"1.0\"><zones>" + new Zone("R&D \"Lab\" <2>", "012").toXml() + "</zones></mobiletrak>");
            Assert.Equal("R&D \"Lab\" <2>", ((Zone)ic.Configuration.ZoneHash["012"]).Name);
        }

        [Fact]
        public void RefusesAWrongVersionAndAMissingFile()
        {
            ImportContainer ic = new ImportContainer();
            // A wrong version returns 0 and sets XmlError, yet Configuration is still present with
            // no tags.
            Assert.Equal(0, ic.loadFromFile(write("v2.xml", SiteXml.Replace("version=\"1.0\"", "version=\"2.0\""))));
            Assert.Equal("Unsupported xml version", ic.XmlError);
            Assert.Empty(ic.Configuration.Tags);
            // A missing file gives -1, which keeps it apart from a file that was read and refused.
            Assert.Equal(-1, new ImportContainer().loadFromFile("/nonexistent/site.xml"));
        }
    }
}
