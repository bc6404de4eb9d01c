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
    public class ProgramTests
    {
        public static T waitFor<T>(Func<T> find) where T : class
        {
            for (int i = 0; i < 100; i++)
            {
                T found = find();
                if (found != null)
                    return found;
                Thread.Sleep(100);
            }
            throw new TimeoutException();
        }

        public static TagListForm openForm()
        {
            return waitFor(() => {
                foreach (Form f in Application.OpenForms)
                    if (f is TagListForm && f.Visible)
                        return (TagListForm)f;
                return null;
            });
        }

        [Fact]
        public void StartShowsTheStoredConfigurationAndSavesTheStoreOnClose()
        {
            Store store = new Store(Program.StoreFile);
            store.deserialize();
            store.Reader.copy(new ReaderInfo());
            Tag tag = new Tag("00001234", "ABCDEF");
            tag.AssetName = "Pump";
            store.Tags = new List<Tag> { tag };
            store.Groups = new List<Group> { new Group("ABCDEF", "00A") };
            store.Zones = new List<Zone>();
            store.Options.SortBy = 3;
            store.serialize();

            Thread main = new Thread(() => Program.Main(new string[0]));
            main.SetApartmentState(ApartmentState.STA);
            main.Start();
            TagListForm form = openForm();
            Assert.Single(form.LastTagList);
            Assert.Equal("Pump", form.LastTagList[0].AssetName);

            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "RF Code", "MobileTrak Lite", Program.StoreFile);
            File.Delete(path);
            form.Invoke(new MethodInvoker(form.Close));
            Assert.True(main.Join(10000));

            Store saved = new Store(Program.StoreFile);
            saved.deserialize();
            Assert.Equal("Pump", saved.Tags[0].AssetName);
            Assert.Equal(3, saved.Options.SortBy);
        }
    }
}
