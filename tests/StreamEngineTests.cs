/*
 * Runs StreamEngine against ReaderStandIn over a loopback TCP port. EngineRun joins a Reader, a
 * ReaderStatus and a Configuration to the engine, starts the stream and records each TagEvent. The
 * tests then poll Status or those events with waitUntil. Tag lines carry an id, a G-prefixed
 * group, an S-prefixed signal and a P-prefixed payload. CircularQueue is tested on its own.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using solrilin.minicooper.model;
using solrilin.minicooper.reader;
using solrilin.minicooper.util;
using Xunit;

namespace MobileTrakLite.Tests
{
    /// <summary>
    /// A StreamEngine joined to a Reader and a ReaderStatus as Program joins them, reading from the
    /// reader stand-in.
    /// </summary>
    public class EngineRun : IDisposable
    {
        public readonly ReaderStatus Status = new ReaderStatus();
        public readonly StreamEngine Engine = new StreamEngine();
        /// <summary>
        /// Every TagEvent the engine raises, in arrival order, guarded by a lock on the list
        /// itself.
        /// </summary>
        private readonly List<TagEvent> _events = new List<TagEvent>();

        /// <summary>
        /// Handlers are attached before setNewDevice and startStream, so events from the first
        /// reads reach _events. inventory sets InventoryMode, and read also starts tag reading once
        /// the stream is on.
        /// </summary>
        public EngineRun(int port, Configuration config, bool inventory, bool read)
        {
            Reader reader = new Reader(config.ReaderFamily);
            reader.setReaderStatus(Status);
            Engine.setReader(reader, Status);
            Engine.setConfiguration(config);
            Engine.ReaderStatusEvent += s => { };
            // The lock keeps this add apart from last and forget, which the test thread calls
            // while events keep arriving.
            Engine.ReaderTagEvent += t => { lock (_events) _events.Add(t); };
            Engine.InventoryMode = inventory;
            Engine.setNewDevice(new ReaderInfo(DeviceType.network, StackType.unknown, null, "127.0.0.1", port));
            Engine.refreshTags(config.Tags);
            // ConnectsAndParsesVersionAndStatusReplies waits for RangeSetting to read back as this
            // 5.
            Engine.setRange(5);
            Engine.startStream();
            if (read)
                Engine.startReadingTags();
        }

        /// <summary>
        /// Gives the newest event for the id, or null while none has arrived; tests poll it inside
        /// waitUntil.
        /// </summary>
        public TagEvent last(string id)
        {
            lock (_events)
                return _events.FindLast(t => t.Id == id);
        }

        public void forget()
        {
            lock (_events)
                _events.Clear();
        }

        public void Dispose()
        {
            Engine.stopReadingTags();
            Engine.stopStream();
        }
    }

    public class StreamEngineTests
    {
        /// <summary>
        /// groups lists each name followed by its treat code, so {"ONE","00A"} makes one Group ONE
        /// with code 00A. The tags given become the configured tags, there are no zones, and the
        /// family is M.
        /// </summary>
        public static Configuration config(string[] groups, params Tag[] tags)
        {
            List<Group> g = new List<Group>();
            for (int i = 0; i < groups.Length; i += 2)
                g.Add(new Group(groups[i], groups[i + 1]));
            return new Configuration(new List<Tag>(tags), g, new List<Zone>(), null, "", "M");
        }

        [Fact]
        public void ConnectsAndParsesVersionAndStatusReplies()
        {
            using (ReaderStandIn standIn = new ReaderStandIn())
            using (EngineRun run = new EngineRun(standIn.Port, config(new string[0]), true, false))
            {
                // Online alone is not enough. A BatteryLevel of -1 is waited out as not yet
                // parsed, and the range has to echo the 5 that EngineRun set.
                ProgramTests.waitUntil(() => run.Status.Online && run.Status.BatteryLevel != -1 && run.Status.RangeSetting == 5);
                Assert.Equal("Mini Reader", run.Status.ProductName);
                Assert.Equal("BT-3.0c", run.Status.Version);
                Assert.Equal("40MHz", run.Status.DspVersion);
                Assert.Equal("ET5-106C8B", run.Status.MacAddress);
                Assert.Equal("08_06_02_25_06_26", run.Status.UbicomVersion);
                Assert.Equal("Mini Reader", run.Status.ModelName);
                Assert.Equal(97, run.Status.BatteryLevel);
            }
        }

        [Fact]
        public void ReportsTheConnectionErrorWhenNoReaderListens()
        {
            // The port comes from a ReaderStandIn that is disposed at once, so nothing listens
            // there when the engine connects.
            int port;
            using (ReaderStandIn standIn = new ReaderStandIn())
                port = standIn.Port;
            using (EngineRun run = new EngineRun(port, config(new string[0]), true, true))
            {
                // The failed connect turns the stream off by itself, and reading, which was
                // requested with true, is expected to be off as well.
                ProgramTests.waitUntil(() => !run.Engine.IsStreamOn);
                Assert.False(run.Status.Online);
                Assert.Equal("Could not connect to the network reader.", run.Status.Message);
                Assert.False(run.Engine.IsReadingTags);
            }
        }

        /// <summary>
        /// Each reply is the file's only line. 80% without charging gives 80, a charging reply
        /// gives -2 even though it carries 98%, and a voltage alone gives 97 for 6755 and 100 for
        /// 7200.
        /// </summary>
        [Theory]
        [InlineData("=,V,6000 (Volts),80%", 80)]
        [InlineData("=,V,6755 (Volts charging),98%,Charger enabled", -2)]
        [InlineData("=,V,6755 (Volts)", 97)]
        [InlineData("=,V,7200 (Volts)", 100)]
        public void ParsesTheBatteryReply(string reply, int level)
        {
            using (ReaderStandIn standIn = new ReaderStandIn(reply))
            using (EngineRun run = new EngineRun(standIn.Port, config(new string[0]), true, false))
            {
                ProgramTests.waitUntil(() => run.Status.BatteryLevel != -1);
                Assert.Equal(level, run.Status.BatteryLevel);
            }
        }

        [Fact]
        public void ReadsConfiguredTagsOfLoadedGroupsAndEveryTagInInventoryMode()
        {
            // Three tags in two groups, of which only ONE gets loaded below.
            string[] heard = {
                "H,00000001,GONE,S80,P0",   // configured
                "H,00000002,GONE,S80,P0",   // loaded group, not configured
                "H,00000003,GNONE,S80,P0",  // group not loaded
            };
            using (ReaderStandIn standIn = new ReaderStandIn(heard))
            {
                // Group ONE with code 00A is loaded and only 00000001 is configured; the first run
                // is not in inventory mode.
                Configuration c = config(new[] { "ONE", "00A" }, new Tag("00000001", "ONE"));
                using (EngineRun run = new EngineRun(standIn.Port, c, false, true))
                {
                    ProgramTests.waitUntil(() => run.last("00000001") != null);
                    // Waiting past another reread of the tag file gives tags 2 and 3 a chance to
                    // be reported before their absence is checked.
                    Thread.Sleep(1500);
                    Assert.Null(run.last("00000002"));
                    Assert.Null(run.last("00000003"));
                    // Loading group ONE reaches the reader as this command, which ReaderStandIn
                    // records from its stderr.
                    Assert.True(standIn.received("G,ONE,00,0,1,1"));
                }
                // In inventory mode the unconfigured tag of the loaded group is reported too,
                // while tag 3, whose group NONE was never loaded, is still not.
                using (EngineRun run = new EngineRun(standIn.Port, c, true, true))
                {
                    ProgramTests.waitUntil(() => run.last("00000001") != null && run.last("00000002") != null);
                    Assert.Null(run.last("00000003"));
                }
            }
        }

        [Fact]
        public void StopsTheStreamWhileATagIsParsed()
        {
            using (ReaderStandIn standIn = new ReaderStandIn("H,00000001,GONE,S80,P0", "H,00000002,GONE,S80,P0"))
            using (EngineRun run = new EngineRun(standIn.Port, config(new[] { "ONE", "00A" }, new Tag("00000001", "ONE"), new Tag("00000002", "ONE")), false, true))
            {
                // The list is closed while the parser is between the two lines of one read.
                Thread stop = null;
                // On the first event the handler starts stopStream on another thread and sleeps
                // 200 ms before returning, so the stop runs while the engine is still inside its
                // tag handling. Later events do nothing because stop is already set.
                run.Engine.ReaderTagEvent += t => { if (stop == null) { stop = new Thread(run.Engine.stopStream); stop.Start(); Thread.Sleep(200); } };
                ProgramTests.waitUntil(() => stop != null);
                stop.Join();
                ProgramTests.waitUntil(() => !run.Engine.IsStreamOn && !run.Engine.IsReadingTags);
            }
        }

        [Fact]
        public void AFullQueueDropsItsOldestItem()
        {
            // With capacity 2, adding c pushes out a and leaves b then c. peekLast shows the
            // newest item without taking it, remove takes the oldest, and an empty queue gives
            // null.
            CircularQueue q = new CircularQueue(2);
            q.add("a");
            q.add("b");
            q.add("c");
            Assert.Equal(2, q.Count);
            Assert.Equal("c", q.peekLast());
            Assert.Equal("b", q.remove());
            Assert.Equal("c", q.remove());
            Assert.Null(q.remove());
        }

        [Fact]
        public void IgnoresADeletedTag()
        {
            // No tags are configured, but inventory mode reports both tags of group ONE.
            using (ReaderStandIn standIn = new ReaderStandIn("H,00000001,GONE,S80,P0", "H,00000002,GONE,S80,P0"))
            using (EngineRun run = new EngineRun(standIn.Port, config(new[] { "ONE", "00A" }), true, true))
            {
                ProgramTests.waitUntil(() => run.last("00000002") != null);
                // Once deleted, 00000002 must stay unreported although it is still heard.
                run.Engine.addDeletedTag(new Tag("00000002", "ONE"));
                run.forget();
                // Seeing 00000001 again after forget proves a new pass of reads, and the sleep
                // covers another pass, so 00000002 had its chance to come back.
                ProgramTests.waitUntil(() => run.last("00000001") != null);
                Thread.Sleep(1500);
                Assert.Null(run.last("00000002"));
            }
        }

        [Fact]
        public void DecodesEachTreatCodesPayload()
        {
            // codes and payloads pair by index. Each code becomes a group named T plus the code,
            // and a tag whose id is the code itself.
            string[] codes = { "00A", "00B", "01A", "01B", "02A", "02B", "02C", "02D", "02E", "04A", "04C", "04D", "04E", "04F", "04I", "04H", "04J" };
            string[] payloads = { "2", "2", "034", "020", "40", "04", "01", "02", "74", "012", "761", "431", "012", "177", "761", "003", "741" };
            // A group written with a lower-case treat code, a 04J signpost, and a 04F temperature of
            // 50 C (count 2235) in its high and low halves.
            List<string> groups = new List<string> { "TLOW", "04c" };
            List<string> heard = new List<string> { "H,04c,GTLOW,S80,P761", "H,04JS,GT04J,S80,P012", "H,04FH,GT04F,S80,P242", "H,04FL,GT04F,S80,P566" };
            for (int i = 0; i < codes.Length; i++)
            {
                groups.Add("T" + codes[i]);
                groups.Add(codes[i]);
                // An 00A tag reports motion by a sighting of type M rather than by its payload.
                heard.Add((i == 0 ? "M," : "H,") + codes[i] + ",GT" + codes[i] + ",S80,P" + payloads[i]);
            }
            using (ReaderStandIn standIn = new ReaderStandIn(heard.ToArray()))
            using (EngineRun run = new EngineRun(standIn.Port, config(groups.ToArray()), true, true))
            {
                // Waits until an event has arrived for the id, the second field, of every heard
                // line, including the four extra ones.
                ProgramTests.waitUntil(() => heard.TrueForAll(h => run.last(h.Split(',')[1]) != null));
                Assert.True(run.last("00A").Motion);
                Assert.True(run.last("00B").Tamper);
                Assert.True(run.last("01A").Panic);
                Assert.True(run.last("01B").LowBattery);
                Assert.True(run.last("02A").Motion);
                Assert.True(run.last("02B").Motion);
                Assert.True(run.last("02C").LowBattery);
                Assert.True(run.last("02D").Tamper);
                Assert.True(run.last("02E").Tamper);
                Assert.Equal(10, run.last("04A").SignPost);
                Assert.True(run.last("04C").Door);
                Assert.Equal(400, run.last("04D").HighTemp);
                Assert.True(run.last("04E").SensorLowBattery);
                Assert.True(run.last("04E").LowBattery);
                Assert.Equal(254, run.last("04F").HighHum);
                Assert.True(run.last("04I").DryContact);
                Assert.Equal(384, run.last("04H").HighSignPost);
                Assert.True(run.last("04J").Fluid);
                foreach (string c in codes)
                    Assert.Equal(c, run.last(c).TreatCode);

                // The lower-case 04c of group TLOW is still decoded as a door, and its treat code
                // is reported in upper case.
                Assert.True(run.last("04c").Door);
                Assert.Equal("04C", run.last("04c").TreatCode);
                Assert.Equal(10, run.last("04JS").SignPost);
                // A fresh Tag combines the two readings through setTemperature04F, high then low,
                // and Temp must equal 50.0 to one decimal place.
                Tag agro = new Tag("04F", "T04F");
                foreach (string id in new[] { "04FH", "04FL" })
                    agro.setTemperature04F(run.last(id).HighTemp, run.last(id).LowTemp);
                Assert.Equal(50.0, agro.Temp, 1);
            }
        }
    }
}
