using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using solrilin.minicooper;
using solrilin.minicooper.model;
using solrilin.minicooper.reader;
using solrilin.minicooper.ui;
using solrilin.minicooper.util;
using Xunit;

namespace MobileTrakLite.Tests
{
    /// <summary>
    /// Runs Program.Main as the user starts it, with the program's Store file set aside and put back
    /// afterwards.
    /// </summary>
    public class ProgramRun : IDisposable
    {
        public static readonly string StorePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "RF Code", "MobileTrak Lite", Program.StoreFile);
        private byte[] _saved;
        private Thread _main;
        public TagListForm Form;

        /// <summary>
        /// Writes the Store the program starts from: these assets, groups and zones, no saved reader,
        /// the options as new but sorted by name.
        /// </summary>
        public ProgramRun(List<Tag> tags, List<Group> groups, List<Zone> zones)
        {
            _saved = File.Exists(StorePath) ? File.ReadAllBytes(StorePath) : null;
            Store store = new Store(Program.StoreFile);
            store.deserialize();
            store.Reader.copy(new ReaderInfo());
            store.Tags = tags;
            store.Groups = groups;
            store.Zones = zones;
            store.Options.update(new Options());
            store.Options.SortBy = 1;
            store.serialize();
        }

        public TagListForm start(params string[] args)
        {
            _main = new Thread(() => Program.Main(args));
            _main.SetApartmentState(ApartmentState.STA);
            // A program left hanging by a failed test must not keep the runner alive.
            _main.IsBackground = true;
            _main.Start();
            Form = UI.form<TagListForm>();
            return Form;
        }

        public T onForm<T>(Func<T> f)
        {
            return (T)Form.Invoke(f);
        }

        public string statusText()
        {
            return onForm(() => Form.Controls.Find("_readerStatusLabel", true)[0].Text);
        }

        /// <summary>
        /// Closes the list as its Close menu does and waits for the program to end.
        /// </summary>
        public void close()
        {
            Form.Invoke(new MethodInvoker(Form.Close));
            Assert.True(_main.Join(10000));
        }

        public void Dispose()
        {
            if (_main.IsAlive)
            {
                // A failed test may leave dialogs open over the list: they close first, newest first.
                List<System.Windows.Forms.Form> open = UI.openForms().FindAll(f => f.Visible);
                open.Reverse();
                foreach (System.Windows.Forms.Form f in open)
                {
                    f.BeginInvoke(new MethodInvoker(f.Close));
                    UI.closed(f);
                }
                _main.Join(10000);
            }
            if (_saved != null)
                File.WriteAllBytes(StorePath, _saved);
        }
    }

    public class ProgramTests
    {
        public static T waitFor<T>(Func<T> find) where T : class
        {
            for (int i = 0; i < 200; i++)
            {
                T found = find();
                if (found != null)
                    return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        public static void waitUntil(Func<bool> done)
        {
            waitFor(() => done() ? "" : null);
        }

        public static Tag asset(string id, string group, string name)
        {
            Tag t = new Tag(id, group);
            t.AssetName = name;
            return t;
        }

        [Fact]
        public void StartShowsTheStoredConfigurationAndSavesTheStoreOnClose()
        {
            using (ProgramRun run = new ProgramRun(new List<Tag> { asset("00001234", "ABCDEF", "Pump") },
                new List<Group> { new Group("ABCDEF", "00A") }, new List<Zone>()))
            {
                TagListForm form = run.start();
                Assert.Single(form.LastTagList);
                Assert.Equal("Pump", form.LastTagList[0].AssetName);
                Assert.Equal("Offline", run.statusText());
                // Diagnostics before any status event shows the status the start handed over.
                UI.menu(form, 1, 1);
                DiagnosticsForm diagnostics = UI.form<DiagnosticsForm>();
                Thread.Sleep(1500);
                Assert.Equal("-1", UI.get(diagnostics, () => UI.control<Label>(diagnostics, "tagUseLabel").Text));
                UI.on(diagnostics, diagnostics.Close);

                File.Delete(ProgramRun.StorePath);
                run.close();

                Store saved = new Store(Program.StoreFile);
                saved.deserialize();
                Assert.Equal("Pump", saved.Tags[0].AssetName);
                Assert.Equal(1, saved.Options.SortBy);
            }
        }

        [Fact]
        public void StartWithANetworkReaderListsWhatTheReaderHears()
        {
            string[] heard = {
                "M,00001001,GMOTION,S80,P0",
                "H,00001002,GSIGNPT,S60,P012",
                "H,00001003,GTEMPER,S70,P431",
                "H,00001003,GTEMPER,S70,P000",
            };
            using (ReaderStandIn standIn = new ReaderStandIn(heard))
            using (ProgramRun run = new ProgramRun(
                new List<Tag> { asset("00001001", "MOTION", "Forklift"), asset("00001002", "SIGNPT", "Cart"), asset("00001003", "TEMPER", "Fridge") },
                new List<Group> { new Group("MOTION", "00A"), new Group("SIGNPT", "04A"), new Group("TEMPER", "04D") },
                new List<Zone> { new Zone("Dock", "012") }))
            {
                TagListForm form = run.start("127.0.0.1", standIn.Port.ToString());
                Tag forklift = form.LastTagList.Find(t => t.Id == "00001001");
                Tag cart = form.LastTagList.Find(t => t.Id == "00001002");
                Tag fridge = form.LastTagList.Find(t => t.Id == "00001003");
                waitUntil(() => forklift.Motion && cart.ZoneName == "Dock" && fridge.Temp == 25.0);
                Assert.Equal("Online", run.statusText());
                Assert.Equal(80, forklift.SSID);
                // A sighting of a tag no longer configured, as the engine may still hand on
                // after a delete, is taken without error.
                form.onReaderTagEvent(new TagEvent { Id = "00001009", Group = "MOTION", SSI = 80 });
            }
        }
    }
}
