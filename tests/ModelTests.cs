using System;
using System.Collections.Generic;
using System.Threading;
using solrilin.minicooper.model;
using solrilin.minicooper.reader;
using Xunit;

namespace MobileTrakLite.Tests
{
    public class ModelTests
    {
        public static Tag tag(string id, string name, int ssi)
        {
            Tag t = new Tag(id, "ONE");
            t.AssetName = name;
            t.SSID = ssi;
            return t;
        }

        /// <summary>
        /// Sorts as the list's timer does, with the program's TagComparer.
        /// </summary>
        public static string sorted(List<Tag> tags, short sortBy, bool byName = true)
        {
            Options o = new Options();
            o.SortBy = sortBy;
            o.TagName = byName;
            IComparer<Tag> comparer = (IComparer<Tag>)Activator.CreateInstance(
                typeof(Tag).Assembly.GetType("solrilin.minicooper.model.TagComparer"), o);
            for (int i = 0; i < tags.Count; i++)
                tags[i].SortIndex = i;
            tags.Sort(comparer);
            return string.Join(",", tags.ConvertAll(t => t.Id));
        }

        [Fact]
        public void TagComparerSortRules()
        {
            Tag a = tag("3", "Alpha", 90), b = tag("1", "Bravo", 50), c = tag("2", "Charlie", 70), weak = tag("4", "Delta", 30);
            List<Tag> tags = new List<Tag> { c, a, b };
            Assert.Equal("3,1,2", sorted(tags, 1));                  // by asset name
            Assert.Equal("1,2,3", sorted(tags, 1, false));           // by id when the label is the id
            tags.Add(weak);
            Assert.Equal("1,2,3,4", sorted(tags, 4));               // signal: 40 and up ascending, weaker after
            b.Enabled = false;
            Assert.Equal("2,3,4,1", sorted(tags, 4));               // disabled tags last
            Assert.Equal("2,3,4,1", sorted(tags, 0));               // no order keeps the list, disabled last
            b.Enabled = true;
            a.beacon(true);
            Thread.Sleep(20);
            c.beacon(true);
            Assert.Equal("2,3,4,1", sorted(tags, 3));               // newest beacon first, never heard after
        }

        [Fact]
        public void AFlagClearsOnTheThirdFalseReading()
        {
            // A tag built from a sighting with motion counts down like one that saw it later.
            Tag t = new Tag(new TagEvent { Id = "00000001", Group = "ONE", Motion = true });
            Assert.False(t.setMotion(false));
            Assert.False(t.setMotion(false));
            Assert.True(t.setMotion(false));
            Assert.False(t.Motion);
        }

        [Fact]
        public void ConfigurationAddAndDeleteRules()
        {
            Tag a = new Tag("0001", "G"), same = new Tag("0001", "G"), other = new Tag("0002", "G");
            Configuration c = new Configuration(new List<Tag> { a, same, new Tag("", "") }, null,
                new List<Zone> { new Zone("Dock", "012"), new Zone("Yard", "012"), new Zone("Hall") }, null, "", "M");
            Assert.Single(c.Tags);                                   // one tag per id and group, none without a key
            Assert.Equal("Dock", ((Zone)c.ZoneHash["012"]).Name);   // the first zone of a signpost wins
            Assert.Equal(3, c.Zones.Count);

            c.addTag(same);
            c.addTag(other);
            Assert.Equal(2, c.Tags.Count);
            c.deleteTag(same);                                       // not listed: nothing changes
            Assert.Same(a, c.TagHash["0001G"]);
            c.deleteTag(a);
            Assert.False(c.TagHash.Contains("0001G"));
            Assert.Single(c.Tags);

            Zone yard = c.Zones[1];
            c.deleteZone(yard);                                      // the signpost stays with the zone it names
            Assert.Equal("Dock", ((Zone)c.ZoneHash["012"]).Name);
            c.addZone(new Zone("Gate", "012"));                      // a named signpost keeps its zone, as in an import
            Assert.Equal("Dock", ((Zone)c.ZoneHash["012"]).Name);
            Assert.Equal(3, c.Zones.Count);
            c.clearTags();
            Assert.Empty(c.TagHash);
        }
    }
}
