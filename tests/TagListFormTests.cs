/*
 * Drives the running program's TagListForm through its menus, dialogs and rows. ProgramRun
 * supplies the program and, in most tests, ReaderStandIn supplies tag reads over loopback. The
 * static helpers read and change rows and settings on the form's thread through UI.get and UI.on.
 * Menus are chosen by index path through UI.menu, with UI.form fetching the dialog that opens and
 * UI.closed following its close. Several tests close and restart the program to check that changes
 * persist in the store.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using solrilin.minicooper.model;
using solrilin.minicooper.ui;
using Xunit;

namespace MobileTrakLite.Tests
{
    public class TagListFormTests
    {
        /// <summary>
        /// Reads the rows from the private _tagListPanel on the form's thread. Each child is cast
        /// to TagField, so the panel is expected to hold nothing else.
        /// </summary>
        public static List<TagField> rows(TagListForm list)
        {
            return UI.get(list, () => {
                List<TagField> r = new List<TagField>();
                foreach (Control c in UI.control<Panel>(list, "_tagListPanel").Controls)
                    r.Add((TagField)c);
                return r;
            });
        }

        /// <summary>
        /// Null when no row shows the id, which tests use to wait for a row to appear or vanish.
        /// </summary>
        public static TagField row(TagListForm list, string id)
        {
            return rows(list).Find(r => r.Tag.Id == id);
        }

        public static void select(TagListForm list, string id)
        {
            // The row is looked up first and then focused on the form's thread; focusing a row is
            // what makes getSelectedTag return it.
            TagField r = row(list, id);
            UI.on(list, () => r.Focus());
        }

        /// <summary>
        /// Leaves no row selected, as after a dialog has closed over the list.
        /// </summary>
        public static void selectNone(TagListForm list)
        {
            // Opens OptionsForm through menu 1,2 and closes it through its item 0.
            UI.menu(list, 1, 2);
            OptionsForm form = UI.form<OptionsForm>();
            UI.menu(form, 0);
            UI.closed(form);
        }

        public static string[] order(TagListForm list)
        {
            // Asset names in LastTagList order, read on the form's thread.
            return UI.get(list, () => list.LastTagList.ConvertAll(t => t.AssetName).ToArray());
        }

        public static void options(TagListForm list, Action<Options> change)
        {
            // A copy of the private _options is changed and handed to setOptions, so settings the
            // change leaves alone keep their current values.
            UI.on(list, () => {
                Options o = new Options();
                o.update(((Options)typeof(TagListForm).GetField("_options", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(list)));
                change(o);
                list.setOptions(o);
            });
        }

        [Fact]
        public void DetailsDescriptionAndZoneChangeTheSelectedAsset()
        {
            using (ReaderStandIn standIn = new ReaderStandIn("H,00001002,GSIGNPT,S60,P012"))
            using (ProgramRun run = new ProgramRun(
                new List<Tag> { ProgramTests.asset("00001001", "SIGNPT", "Pump"), ProgramTests.asset("00001002", "SIGNPT", "Cart") },
                new List<Group> { new Group("SIGNPT", "04A") }, new List<Zone> { new Zone("Dock", "012") }))
            {
                // Starting with an address and port points the program at ReaderStandIn, which
                // reports only Cart, 00001002.
                TagListForm list = run.start("127.0.0.1", standIn.Port.ToString());
                selectNone(list);
                Assert.Null(UI.get(list, () => list.getSelectedTag()));
                // Menu 1,4 opens the details, but with no row selected it shows this message
                // instead.
                UI.menu(list, 1, 4);
                Assert.Equal("No item selected", UI.answerMessage());

                // Details from the row's own menu, updated while it is open.
                select(list, "00001002");
                TagField cart = row(list, "00001002");
                // BeginInvoke queues the click on the row's thread and returns at once, so the
                // test can go on to fetch the details form that the click opens.
                cart.BeginInvoke(new MethodInvoker(() => cart.ContextMenu.MenuItems[0].PerformClick()));
                TagDetailsForm details = UI.form<TagDetailsForm>();
                Assert.Equal("00001002", UI.get(details, () => UI.control<Label>(details, "tagId").Text));
                string count = UI.get(details, () => UI.control<Label>(details, "beaconCount").Text);
                // The count is expected to change while the form is open, because the tag keeps
                // being heard.
                ProgramTests.waitUntil(() => UI.get(details, () => UI.control<Label>(details, "beaconCount").Text) != count);
                UI.menu(details, 0);
                UI.closed(details);

                // Add Description and Assign Zone (a new zone) from the main menu.
                select(list, "00001001");
                // Menu 1,5 opens the description dialog, and its item 1 accepts the text.
                UI.menu(list, 1, 5);
                AddDescriptionDialog desc = UI.form<AddDescriptionDialog>();
                UI.on(desc, () => UI.control<TextBox>(desc, "descBox").Text = "Spare");
                UI.menu(desc, 1);
                UI.closed(desc);
                select(list, "00001001");
                UI.menu(list, 1, 6);
                AddZoneDialog zone = UI.form<AddZoneDialog>();
                // Index 0 together with text in newZoneBox makes a new zone, Lab.
                UI.on(zone, () => { UI.control<ComboBox>(zone, "zonesBox").SelectedIndex = 0; UI.control<TextBox>(zone, "newZoneBox").Text = "Lab"; });
                UI.menu(zone, 1);
                UI.closed(zone);
                Tag pump = row(list, "00001001").Tag;
                Assert.Equal("Spare", pump.Description);
                Assert.Equal("Lab", pump.ZoneName);

                // Assign Zone (an existing zone) from the details.
                select(list, "00001001");
                // Menu 1,4 opens the details, and their menu 1,1 opens the same zone dialog.
                UI.menu(list, 1, 4);
                details = UI.form<TagDetailsForm>();
                UI.menu(details, 1, 1);
                zone = UI.form<AddZoneDialog>();
                // Index 1 picks the existing Dock zone, which replaces Lab on the tag and in the
                // details label.
                UI.on(zone, () => UI.control<ComboBox>(zone, "zonesBox").SelectedIndex = 1);
                UI.menu(zone, 1);
                UI.closed(zone);
                Assert.Equal("Dock", UI.get(details, () => UI.control<Label>(details, "zone").Text));
                UI.menu(details, 0);
                UI.closed(details);
                run.close();

                // Both survive a restart.
                list = run.start();
                pump = list.LastTagList.Find(t => t.Id == "00001001");
                Assert.Equal("Spare", pump.Description);
                Assert.Equal("Dock", pump.ZoneName);
            }
        }

        [Fact]
        public void EnableDisableAndDeleteInInventoryMode()
        {
            using (ReaderStandIn standIn = new ReaderStandIn("H,00000001,GONE,S80,P0", "H,00000002,GONE,S80,P0", "H,00000003,GONE,S80,P0"))
            using (ProgramRun run = new ProgramRun(new List<Tag>(), new List<Group> { new Group("ONE", "00A") }, new List<Zone>()))
            {
                // With no tags configured, all three heard tags of group ONE still get rows.
                TagListForm list = run.start("127.0.0.1", standIn.Port.ToString());
                ProgramTests.waitUntil(() => rows(list).Count == 3);
                // Menu 1,9 disables every tag and menu 1,8 enables them again; each change is
                // polled on LastTagList.
                UI.menu(list, 1, 9);
                ProgramTests.waitUntil(() => list.LastTagList.TrueForAll(t => !t.Enabled));
                UI.menu(list, 1, 8);
                ProgramTests.waitUntil(() => list.LastTagList.TrueForAll(t => t.Enabled));

                select(list, "00000002");
                // Menu 1,10 deletes the selected tag. The sleep spans more than two rereads of the
                // tag file, so a row that came back would show.
                UI.menu(list, 1, 10);
                ProgramTests.waitUntil(() => rows(list).Count == 2);
                Thread.Sleep(2500);
                Assert.Null(row(list, "00000002"));
                Assert.Equal(2, list.LastTagList.Count);

                // Menu 1,11 deletes every tag. None comes back although all three are still heard,
                // and the count label reads 0 of 25.
                UI.menu(list, 1, 11);
                ProgramTests.waitUntil(() => rows(list).Count == 0);
                Thread.Sleep(2500);
                Assert.Empty(list.LastTagList);
                Assert.Equal("0 of 25", UI.get(list, () => UI.control<Label>(list, "_assetCountLabel").Text));
            }
        }

        [Fact]
        public void OptionsRoundTripThroughTheDialogAndTheStore()
        {
            // combos and chosen pair by index: each named ComboBox in OptionsForm gets the chosen
            // index.
            string[] combos = { "rangeCB", "soundCB", "labelCB", "sortByCB", "showZoneCB", "barColorCB", "statusCB", "vibrateCB", "tempCB" };
            int[] chosen = { 2, 2, 0, 4, 1, 2, 1, 1, 1 };
            using (ProgramRun run = new ProgramRun(new List<Tag>(), new List<Group>(), new List<Zone>()))
            {
                TagListForm list = run.start();
                UI.menu(list, 1, 2);
                OptionsForm form = UI.form<OptionsForm>();
                UI.on(form, () => {
                    for (int i = 0; i < combos.Length; i++)
                        UI.control<ComboBox>(form, combos[i]).SelectedIndex = chosen[i];
                });
                // Item 1 accepts the dialog, and after the restart each index must read back the
                // same.
                UI.menu(form, 1);
                UI.closed(form);
                run.close();

                list = run.start();
                UI.menu(list, 1, 2);
                form = UI.form<OptionsForm>();
                for (int i = 0; i < combos.Length; i++)
                    Assert.Equal(chosen[i], UI.get(form, () => UI.control<ComboBox>(form, combos[i]).SelectedIndex));
                UI.menu(form, 0);
                UI.closed(form);
            }
        }

        [Fact]
        public void SortByNameSignalAndTimeReordersTheList()
        {
            // The signals are 90 for Charlie, 50 for Alpha and 70 for Bravo.
            using (ReaderStandIn standIn = new ReaderStandIn("H,00000001,GONE,S90,P0", "H,00000002,GONE,S50,P0", "H,00000003,GONE,S70,P0"))
            using (ProgramRun run = new ProgramRun(
                new List<Tag> { ProgramTests.asset("00000001", "ONE", "Charlie"), ProgramTests.asset("00000002", "ONE", "Alpha"), ProgramTests.asset("00000003", "ONE", "Bravo") },
                new List<Group> { new Group("ONE", "00A") }, new List<Zone>()))
            {
                TagListForm list = run.start("127.0.0.1", standIn.Port.ToString());
                // Every tag has been heard once its SSID is above 0.
                ProgramTests.waitUntil(() => list.LastTagList.TrueForAll(t => t.SSID > 0));
                // SortBy 1 puts the names in alphabetical order.
                options(list, o => o.SortBy = 1);
                ProgramTests.waitUntil(() => order(list)[0] == "Alpha" && order(list)[2] == "Charlie");
                // Under SortBy 4 the order starts with Alpha and then Bravo, whose signals are 50
                // and 70.
                options(list, o => o.SortBy = 4);
                ProgramTests.waitUntil(() => order(list)[0] == "Alpha" && order(list)[1] == "Bravo");
                // Bravo stops being heard, and under SortBy 3 it falls to the end.
                standIn.hear("H,00000001,GONE,S90,P0", "H,00000002,GONE,S50,P0");
                options(list, o => o.SortBy = 3);
                ProgramTests.waitUntil(() => order(list)[2] == "Bravo");
                // Rows follow the list.
                Thread.Sleep(1500);
                Assert.Equal("Bravo", rows(list)[2].Tag.AssetName);
            }
        }

        [Fact]
        public void UnitsSwitchTemperatureAndPressureInRowsAndDetails()
        {
            // Each tag is heard with two payloads. The rows settle on 25C for the 04D tag and on
            // 221 kPa, split over two lines, for the 04E tag.
            using (ReaderStandIn standIn = new ReaderStandIn("H,00000001,GTEMP,S70,P431", "H,00000001,GTEMP,S70,P000",
                "H,00000002,GPRES,S70,P402", "H,00000002,GPRES,S70,P000"))
            using (ProgramRun run = new ProgramRun(
                new List<Tag> { ProgramTests.asset("00000001", "TEMP", "Fridge"), ProgramTests.asset("00000002", "PRES", "Gauge") },
                new List<Group> { new Group("TEMP", "04D"), new Group("PRES", "04E") }, new List<Zone>()))
            {
                TagListForm list = run.start("127.0.0.1", standIn.Port.ToString());
                ProgramTests.waitUntil(() => sensorText(list, "00000001") == "25C" && sensorText(list, "00000002") == "221\nkPa");
                // Units 1 gives 77F, which is 25 × 9/5 + 32, and turns 221 kPa into 32 PSI; both
                // are checked without waiting.
                options(list, o => o.Units = 1);
                Assert.Equal("77F", sensorText(list, "00000001"));
                Assert.Equal("32\nPSI", sensorText(list, "00000002"));

                select(list, "00000001");
                UI.menu(list, 1, 4);
                TagDetailsForm details = UI.form<TagDetailsForm>();
                // The details form shows the Fahrenheit value too, and the test polls until it
                // appears.
                ProgramTests.waitUntil(() => UI.get(details, () => UI.control<Label>(details, "tempLabel").Text) == "77F");
                UI.menu(details, 0);
                UI.closed(details);
            }
        }

        /// <summary>
        /// The row's sensor label, the one label that TagField adds for a temperature or pressure.
        /// </summary>
        public static string sensorText(TagListForm list, string id)
        {
            TagField r = row(list, id);
            // Index 4 is that label; a row with four or fewer controls has none and gives an empty
            // string.
            return UI.get(list, () => r.Controls.Count > 4 ? r.Controls[4].Text : "");
        }

        [Fact]
        public void FlagsOfATagFirstHeardInInventoryModeClearAfterThreeSightings()
        {
            // An M sighting sets Motion on a tag that is not configured.
            using (ReaderStandIn standIn = new ReaderStandIn("M,00000005,GONE,S80,P0"))
            using (ProgramRun run = new ProgramRun(new List<Tag>(), new List<Group> { new Group("ONE", "00A") }, new List<Zone>()))
            {
                TagListForm list = run.start("127.0.0.1", standIn.Port.ToString());
                ProgramTests.waitUntil(() => row(list, "00000005") != null);
                TagField r = row(list, "00000005");
                Tag tag = r.Tag;
                Assert.True(tag.Motion);
                // The details are open while the flag clears.
                select(list, "00000005");
                UI.menu(list, 1, 4);
                TagDetailsForm details = UI.form<TagDetailsForm>();
                // From now on only H sightings with signal 60 are heard.
                standIn.hear("H,00000005,GONE,S60,P0");
                // While the flag counts down, the row still takes the new signal.
                ProgramTests.waitUntil(() => tag.SSID == 60);
                Assert.True(tag.Motion);
                // The details' motion label turns to no once the flag has cleared.
                ProgramTests.waitUntil(() => UI.get(details, () => UI.control<Label>(details, "motion").Text) == "no");
                UI.menu(details, 0);
                UI.closed(details);
                // The row drops its motion icon.
                ProgramTests.waitUntil(() => !UI.get(list, () => r.Controls.OfType<ImageControl>().Any()));
                run.close();
            }
        }

        [Fact]
        public void TheSignalBarsFollowTheEnabledState()
        {
            // A SignalField alone, with no form or program around it.
            SignalField f = new SignalField();
            f.setStrength(80);
            // A point inside the first bar of the picture that OnPaint copies to the screen.
            Func<int> bar = () => ((Bitmap)typeof(SignalField).GetField("_backBuffer", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)).GetPixel(3, 29).ToArgb();
            // The lit colour is taken first. While the field is disabled the bar is white, and
            // once it is enabled again the colour must come back unchanged.
            int lit = bar();
            f.Enabled = false;
            Assert.Equal(Color.White.ToArgb(), bar());
            f.Enabled = true;
            Assert.Equal(lit, bar());
            Assert.NotEqual(Color.White.ToArgb(), lit);
        }

        [Fact]
        public void UpAndDownMoveTheSelectionAndWrap()
        {
            using (ProgramRun run = new ProgramRun(
                new List<Tag> { ProgramTests.asset("00000001", "ONE", "A"), ProgramTests.asset("00000002", "ONE", "B"), ProgramTests.asset("00000003", "ONE", "C") },
                new List<Group> { new Group("ONE", "00A") }, new List<Zone>()))
            {
                // No ReaderStandIn is used; the three configured tags have rows without ever being
                // heard.
                TagListForm list = run.start();
                // The key goes where the message loop sends it: to the focused control, the row's
                // check box, or to the list when no row has the focus.
                Func<Keys, string> press = k => UI.get(list, () => {
                    // Walks down ActiveControl from the form to the innermost focused control.
                    Control focused = list;
                    while (focused is ContainerControl && ((ContainerControl)focused).ActiveControl != null)
                        focused = ((ContainerControl)focused).ActiveControl;
                    // A WM_KEYDOWN carrying the key goes through PreProcessMessage, where WinForms
                    // handles navigation keys before any window procedure sees them.
                    Message m = Message.Create(focused.Handle, 0x100 /* WM_KEYDOWN */, (IntPtr)k, IntPtr.Zero);
                    focused.PreProcessMessage(ref m);
                    return list.getSelectedTag() == null ? "" : list.getSelectedTag().Id;
                });
                // From no selection, Down selects the first row. Up from the first wraps to the
                // last, and Down from the last wraps back to the first.
                selectNone(list);
                Assert.Equal("00000001", press(Keys.Down));
                Assert.Equal("00000003", press(Keys.Up));
                Assert.Equal("00000001", press(Keys.Down));
                Assert.Equal("00000002", press(Keys.Down));
            }
        }
    }
}
