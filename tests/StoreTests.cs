/*
 * Saves a Store with one record of each kind and every option changed. It then loads the file into
 * a second Store and compares the values field by field. Finally it cuts the file short and breaks
 * a save, expecting both to be reported as nonzero codes. The assembly-wide CollectionBehavior
 * attribute turns off parallel runs, so the tests in this assembly, which write files and start
 * processes, run one at a time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using solrilin.minicooper.model;
using solrilin.minicooper.reader;
using solrilin.minicooper.util;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MobileTrakLite.Tests
{
    public class StoreTests
    {
        [Fact]
        public void SaveThenLoadKeepsOptionsTagsZonesGroupsAndReader()
        {
            // The result of this first load is not checked, so a file left from an earlier run
            // does not fail the test; every value checked below is set again before saving.
            Store store = new Store("store-test.dat");
            store.deserialize();
            Tag tag = new Tag("00001234", "ABCDEF");
            tag.AssetName = "Pump";
            tag.Description = "Bay 2";
            tag.setMotion(true);
            store.Tags = new List<Tag> { tag };
            store.Zones = new List<Zone> { new Zone("Dock", "012") };
            store.Groups = new List<Group> { new Group("ABCDEF", "04D") };
            store.FileName = "site.xml";
            store.ReaderFamily = "M";
            store.Options.Sound = 2;
            store.Options.SortBy = 4;
            store.Options.Units = 1;
            store.Options.StatusBar = false;
            store.Reader.copy(new ReaderInfo(DeviceType.network, StackType.unknown, "reader", "127.0.0.1", 7000));
            Assert.Equal(0, store.serialize());

            // A fresh Store over the same name shows that the values come back from the file and
            // not from objects shared in memory.
            Store loaded = new Store("store-test.dat");
            Assert.Equal(0, loaded.deserialize());

            Assert.Equal("site.xml", loaded.FileName);
            Assert.Equal("M", loaded.ReaderFamily);
            Assert.Equal(2, loaded.Options.Sound);
            Assert.Equal(4, loaded.Options.SortBy);
            Assert.Equal(1, loaded.Options.Units);
            Assert.False(loaded.Options.StatusBar);
            Assert.Equal("00001234", loaded.Tags[0].Id);
            Assert.Equal("ABCDEF", loaded.Tags[0].Group);
            Assert.Equal("Pump", loaded.Tags[0].AssetName);
            Assert.Equal("Bay 2", loaded.Tags[0].Description);
            // A stored flag clears on the third reading without it.
            Assert.True(loaded.Tags[0].Motion);
            loaded.Tags[0].setMotion(false);
            loaded.Tags[0].setMotion(false);
            Assert.True(loaded.Tags[0].setMotion(false));
            Assert.Equal("Dock", loaded.Zones[0].Name);
            Assert.Equal("012", loaded.Zones[0].RlVal);
            Assert.Equal("04D", loaded.Groups[0].TreatCode);
            Assert.Equal(DeviceType.network, loaded.Reader.DeviceType);
            Assert.Equal("127.0.0.1", loaded.Reader.Address);
            Assert.Equal(7000, loaded.Reader.Port);

            // A file cut short, and a save that fails, are reported.
            string path = Path.Combine(Path.GetDirectoryName(ProgramRun.StorePath), "store-test.dat");
            byte[] bytes = File.ReadAllBytes(path);
            // Removing the last 4 bytes leaves a short file, which deserialize has to report with
            // a nonzero code.
            Array.Resize(ref bytes, bytes.Length - 4);
            File.WriteAllBytes(path, bytes);
            Assert.NotEqual(0, new Store("store-test.dat").deserialize());
            // With FileName null the save is expected to fail.
            loaded.FileName = null;
            Assert.NotEqual(0, loaded.serialize());
        }
    }
}
