/*
 * Drives the running program through its menus to check the configuration editor end to end. Each
 * test writes a Store through ProgramRun, starts Program.Main on its own thread and opens the
 * editor from the tag list. It then acts through menu positions and dialogs with the UI helper and
 * checks the editor's rows, and after the editor closes, the list's LastTagList. In the editor,
 * position (1, n) is the n-th item under Menu: 0 Add Asset, 1 Delete Asset, 2 Import, 3 OK; (0)
 * alone is Cancel.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using solrilin.minicooper.model;
using solrilin.minicooper.ui;
using Xunit;

namespace MobileTrakLite.Tests
{
    public class ConfigurationEditorTests
    {
        /// <summary>
        /// One configured asset, Pump in group ABCDEF, is the starting point that each editor test
        /// changes or checks against.
        /// </summary>
        public static ProgramRun pumpOnly()
        {
            return new ProgramRun(new List<Tag> { ProgramTests.asset("00001234", "ABCDEF", "Pump") },
                new List<Group> { new Group("ABCDEF", "00A") }, new List<Zone>());
        }

        public static ConfigurationEditor openEditor(TagListForm list)
        {
            // The eighth item under the list's second top menu opens the editor.
            UI.menu(list, 1, 7);
            return UI.form<ConfigurationEditor>();
        }

        /// <summary>
        /// Menu > Import > Import From File in the editor; returns what the import form says.
        /// </summary>
        public static string import(ConfigurationEditor editor, string xml)
        {
            string path = ImportContainerTests.write("import.xml", xml);
            UI.menu(editor, 1, 2);
            ImportConfigForm import = UI.form<ImportConfigForm>();
            // The first item under the import form's second menu starts the import from a file,
            // and UI.openFile answers the file dialog with the written path.
            UI.menu(import, 1, 0);
            UI.openFile(path);
            // The import form's last control carries the result message; it is read on the form's
            // own thread.
            string said = UI.get(import, () => import.Controls[import.Controls.Count - 1].Text);
            // Closing the import form lets onImportMenuClick return from ShowDialog and take the
            // imported configuration.
            UI.menu(import, 0);
            UI.closed(import);
            return said;
        }

        public static int rows(ConfigurationEditor editor)
        {
            return UI.get(editor, () => UI.control<ListView>(editor, "_assetList").Items.Count);
        }

        [Fact]
        public void ImportedConfigurationIsListedAndRead()
        {
            using (ReaderStandIn standIn = new ReaderStandIn("M,00001001,GMOTION,S80,P0", "H,00001002,GSIGNPT,S60,P012"))
            using (ProgramRun run = pumpOnly())
            {
                TagListForm list = run.start("127.0.0.1", standIn.Port.ToString());
                ConfigurationEditor editor = openEditor(list);
                // The import replaces Pump with the file's two assets, which gives two rows.
                Assert.Contains("was imported", import(editor, ImportContainerTests.SiteXml));
                Assert.Equal(2, rows(editor));
                UI.menu(editor, 1, 3);
                UI.closed(editor);

                // The names are sorted here so that the check does not depend on the list's own
                // order.
                List<string> names = UI.get(list, () => list.LastTagList.ConvertAll(t => t.AssetName));
                names.Sort();
                Assert.Equal(new[] { "Cart", "Forklift" }, names);
                Tag cart = list.LastTagList.Find(t => t.Id == "00001002");
                ProgramTests.waitUntil(() => cart.ZoneName == "Dock" && standIn.received("G,SIGNPT,04,0,1,1"));
            }
        }

        [Fact]
        public void RefusedFilesAndCancelChangeNothing()
        {
            using (ProgramRun run = pumpOnly())
            {
                TagListForm list = run.start();
                ConfigurationEditor editor = openEditor(list);
                Assert.Contains("Unsupported xml version", import(editor, ImportContainerTests.SiteXml.Replace("version=\"1.0\"", "version=\"2.0\"")));
                // The file is cut before its taggroups section, so only the closing element
                // remains after the zones.
                Assert.Contains("The file holds no tag groups.", import(editor, ImportContainerTests.SiteXml.Substring(0, ImportContainerTests.SiteXml.IndexOf("<taggroups")) + "</mobiletrak>"));
                // Both refused imports leave the editor's single Pump row untouched.
                Assert.Equal(1, rows(editor));
                import(editor, ImportContainerTests.SiteXml);
                Assert.Equal(2, rows(editor));
                // Cancel after a good import: the list still shows Pump alone, so the imported
                // copy never reached the caller.
                UI.menu(editor, 0);
                UI.closed(editor);
                Assert.Equal("Pump", list.LastTagList[0].AssetName);
                Assert.Single(list.LastTagList);
            }
        }

        [Fact]
        public void AddAssetAndDeleteAssetEditTheConfiguration()
        {
            using (ProgramRun run = pumpOnly())
            {
                TagListForm list = run.start();
                ConfigurationEditor editor = openEditor(list);
                UI.menu(editor, 1, 0);
                AddTagDialog add = UI.form<AddTagDialog>();
                UI.on(add, () => {
                    UI.control<TextBox>(add, "_assetNameTextBox").Text = "Trolley";
                    // Typed as 1004, the id appears in the list as 00001004, zero-padded to eight
                    // digits.
                    UI.control<TextBox>(add, "_tagIdTextBox").Text = "1004";
                    UI.control<ComboBox>(add, "_groupComboBox").SelectedIndex = 0;
                });
                // The dialog's second menu position is its OK.
                UI.menu(add, 1);
                UI.closed(add);
                Assert.Equal(2, rows(editor));
                // Row 0 is Pump here, since Trolley is the only asset left after the delete.
                UI.on(editor, () => UI.control<ListView>(editor, "_assetList").Items[0].Selected = true);
                UI.menu(editor, 1, 1);
                Assert.Equal(1, rows(editor));
                UI.menu(editor, 1, 3);
                UI.closed(editor);
                Assert.Equal("00001004", list.LastTagList[0].Id);
                Assert.Equal("Trolley", list.LastTagList[0].AssetName);
                // Closing saves the Store, and the restart reads it back, so the edit is shown to
                // persist.
                run.close();

                list = run.start();
                Assert.Equal("Trolley", list.LastTagList[0].AssetName);
                Assert.Single(list.LastTagList);
            }
        }
        [Fact]
        public void AddAssetWithoutGroupsIsRefused()
        {
            using (ProgramRun run = new ProgramRun(new List<Tag>(), new List<Group>(), new List<Zone>()))
            {
                TagListForm list = run.start();
                ConfigurationEditor editor = openEditor(list);
                UI.menu(editor, 1, 0);
                AddTagDialog add = UI.form<AddTagDialog>();
                UI.on(add, () => UI.control<TextBox>(add, "_tagIdTextBox").Text = "1004");
                UI.menu(add, 1);
                // OK with no group is refused with this message and the dialog stays open, so its
                // Cancel at position 0 closes it.
                Assert.Equal("A Tag ID and Group Code are required.", UI.answerMessage());
                UI.menu(add, 0);
                UI.closed(add);
                Assert.Equal(0, rows(editor));
                UI.menu(editor, 0);
                UI.closed(editor);
            }
        }
    }
}
