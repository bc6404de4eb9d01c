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
            Store store = new Store("store-test.dat");
            store.deserialize();
            Tag tag = new Tag("00001234", "ABCDEF");
            tag.AssetName = "Pump";
            tag.Description = "Bay 2";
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
            store.serialize();

            Store loaded = new Store("store-test.dat");
            loaded.deserialize();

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
            Assert.Equal("Dock", loaded.Zones[0].Name);
            Assert.Equal("012", loaded.Zones[0].RlVal);
            Assert.Equal("04D", loaded.Groups[0].TreatCode);
            Assert.Equal(DeviceType.network, loaded.Reader.DeviceType);
            Assert.Equal("127.0.0.1", loaded.Reader.Address);
            Assert.Equal(7000, loaded.Reader.Port);
        }
    }
}
