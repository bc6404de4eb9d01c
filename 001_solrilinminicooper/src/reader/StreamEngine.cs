/*
 * Runs a reader connection on two background threads: a streamer thread that connects to a Reader,
 * keeps the connection alive and talks to it, and a parser thread that turns its output into tag
 * and status events. The streamer sends the command strings queued in _commandQueue. While tag
 * reading is on, it also pushes raw chunks into _dataQueue. The parser joins those chunks into
 * CR-terminated lines, filters tag lines against the registered and deleted tag tables, and
 * decodes each payload according to the group table that holds the reading's group id. Callers set
 * the reader with setReader and the configuration with setConfiguration before startStream, then
 * turn tag reading on and off with startReadingTags and stopReadingTags. Device changes reach the
 * streamer through a pending ReaderInfo guarded by a mutex, and a second mutex guards the tag
 * tables shared between callers and the parser.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using solrilin.minicooper.model;
using solrilin.minicooper.util;
using Resource1=MobileTrakLite.solrilin.minicooper.localisation.Resource1;


namespace solrilin.minicooper.reader
{
  public class StreamEngine
  {
    /// <summary>
    /// Used by the streamer on every pass, so setReader must run before startStream;
    /// startReadingTags and stopReadingTags do nothing while it is null.
    /// </summary>
    private Reader _reader;
    /// <summary>
    /// Shared status object that the connect, status-parsing and battery code update in place and
    /// that every ReaderStatusEvent subscriber receives; its Version also decides which extra
    /// commands checkStatus and checkVersions queue.
    /// </summary>
    private ReaderStatus _readerStatus;
    /// <summary>
    /// Only its Groups list is used, by setupGroups; while it is null setupGroups returns at once
    /// and no group tables are built.
    /// </summary>
    private Configuration _config;
    /// <summary>
    /// Pending device selection written by setNewDevice and read by the streamer, always under
    /// _mutexDevice; the streamer clears it only after it has switched to that device.
    /// </summary>
    private ReaderInfo _newDeviceInfo;
    /// <summary>
    /// When false, the streamer disconnects an open port and, while the port is closed, idles 2 s
    /// per pass without reconnecting; the thread itself keeps running, and startStream resets the
    /// flag to true.
    /// </summary>
    private volatile bool _keepReaderAlive = true;
    /// <summary>
    /// Chooses the tag filter in parseTagEvent: true passes every reading not in _deletedTags, and
    /// false passes only readings registered in _tags.
    /// </summary>
    private bool _inventoryMode = false;
    /// <summary>
    /// While true, the streamer queues a DD request at most every 2 s.
    /// </summary>
    private bool _diagnosticMode = false;
    private Thread _inputStream = null;
    private Thread _inputParser = null;
    /// <summary>
    /// Raised on the parser thread for each tag reading that passes the filter and decodes with a
    /// positive result.
    /// </summary>
    private event ReaderTagHandler _readerTagEvent;
    /// <summary>
    /// Raised from both threads, always with the same _readerStatus instance, after the state
    /// changes.
    /// </summary>
    private event ReaderStatusHandler _readerStatusEvent;
    /// <summary>
    /// Raised by the streamer after a device switch, except for the first device it picks up.
    /// </summary>
    private event ReaderChangedHandler _readerChangedEvent;
    /// <summary>
    /// Loop flag of streamData. stopStream clears it, and so does the streamer itself when it
    /// cannot connect, so IsStreamOn can turn false without a stopStream call.
    /// </summary>
    private volatile bool _runStreamer;
    /// <summary>
    /// Loop flag of parseData; startParser sets it and stopParser clears it.
    /// </summary>
    private volatile bool _runParser;
    /// <summary>
    /// Set before the parser starts; while it is true the streamer reads tag data into _dataQueue
    /// instead of parsing status lines itself.
    /// </summary>
    private volatile bool _isReading;
    /// <summary>
    /// Raw chunks handed from the streamer thread to the parser thread; the parser treats a null
    /// from remove as an empty queue and drains the queue when it stops.
    /// </summary>
    public CircularQueue _dataQueue;
    /// <summary>
    /// Command lines for the device; any caller can add to it, only the streamer sends from it, and
    /// the streamer discards whatever is left when it exits.
    /// </summary>
    public CircularQueue _commandQueue;
    /// <summary>
    /// Guards _tags and _deletedTags between refreshTags or addDeletedTag and the parser's lookups;
    /// stopStream and cleanupStream close it and set it to null.
    /// </summary>
    private Mutex _mutexTags;
    private Mutex _mutexDevice;
    /// <summary>
    /// Enabled tags keyed by the hash code of Id + Group, rebuilt by setupTags and discarded by
    /// stopParser; while it is null, no reading passes outside inventory mode.
    /// </summary>
    private Hashtable _tags;
    /// <summary>
    /// Tags removed by the user, keyed like _tags; a match here blocks a reading in both modes, and
    /// setupTags empties it.
    /// </summary>
    private Hashtable _deletedTags;
    /// <summary>
    /// One table per device index and treat letter, keyed by group id and holding the Group.
    /// addGroup creates the tables on demand, clearGroups sets them all back to null, and decodeP
    /// picks a payload parser by the table that holds the reading's group.
    /// </summary>
    private Hashtable _00A = null;
    private Hashtable _00B = null;
    private Hashtable _01A = null;
    private Hashtable _01B = null;
    private Hashtable _02A = null;
    private Hashtable _02B = null;
    private Hashtable _02C = null;
    private Hashtable _02D = null;
    private Hashtable _02E = null;
    private Hashtable _04A = null;
    private Hashtable _04C = null;
    private Hashtable _04D = null;
    private Hashtable _04E = null;
    private Hashtable _04F = null;
    private Hashtable _04I = null;
    private Hashtable _04H = null;
    private Hashtable _04J = null;

    /// <summary>
    /// constructor
    /// </summary>
    public StreamEngine()
    {
      _inputStream = null;
      _inputParser = null;
      _mutexTags = new Mutex();
      _mutexDevice = new Mutex();
      // Capacities are fixed here: 1000 data chunks and 50 commands.
      _dataQueue = new CircularQueue(1000);
      _commandQueue = new CircularQueue(50);
    }

    /// <summary>
    /// event to receive tag data
    /// </summary>
    public event ReaderTagHandler ReaderTagEvent
    {
      add { _readerTagEvent += value; }
      remove { _readerTagEvent -= value; }
    }

    /// <summary>
    /// event to receive status data
    /// </summary>
    public event ReaderStatusHandler ReaderStatusEvent
    {
      add { _readerStatusEvent += value; }
      remove { _readerStatusEvent -= value; }
    }

    /// <summary>
    /// event to notify a device change
    /// </summary>
    public event ReaderChangedHandler ReaderChangedEvent
    {
      add { _readerChangedEvent += value; }
      remove { _readerChangedEvent -= value; }
    }

    /// <summary>
    /// property to set inventory mode
    /// </summary>
    public bool InventoryMode
    {
      set { _inventoryMode = value; }
    }

    /// <summary>
    /// property to set diagnostic mode
    /// </summary>
    public bool DiagnosticMode
    {
      set { _diagnosticMode = value; }
    }

    /// <summary>
    /// property to confirm reader's ability to read tags
    /// </summary>
    public bool IsReadingTags
    {
      get { return _isReading; }
    }

    /// <summary>
    /// property to confirm stream status
    /// </summary>
    public bool IsStreamOn
    {
      get { return _runStreamer; }
    }

    /// <summary>
    /// setter for reader
    /// </summary>
    public void setReader(Reader reader, ReaderStatus status)
    {
      _reader = reader;
      _readerStatus = status;
    }

    /// <summary>
    /// closes the reader port
    /// </summary>
    public void closeReader()
    {
      // Only sets the flag; the streamer performs the disconnect on its next pass, so the port may
      // still be open when this returns.
      _keepReaderAlive = false;
    }

    /// <summary>
    /// reopens a closed reader port
    /// </summary>
    public void openReader()
    {
      // The streamer reconnects on a later pass, after at most its 2 s idle wait, provided a
      // current device is set.
      _keepReaderAlive = true;
    }

    /// <summary>
    /// setter for configuration - used for the group list
    /// </summary>
    public void setConfiguration(Configuration config)
    {
      _config = config;
    }

    /// <summary>
    /// starts the thread to send/receive data
    /// </summary>
    public int startStream()
    {
      // Returns 1 both when the streamer is already running and when it has just been started, so
      // the result does not tell the two cases apart.
      if (_runStreamer)
      {
        return 1;
      }

      _inputStream = new Thread(streamData);
      if (_inputStream != null)
      {
        // _keepReaderAlive is reset so that the new thread reconnects a reader closed earlier with
        // closeReader, and _runStreamer is set before Start so the loop does not exit on its first
        // test.
        _keepReaderAlive = true;
        _runStreamer = true;
        // stopStream closes the tags mutex and sets it to null, so it is recreated here for a
        // restart; refreshTags, addDeletedTag and the parser's filter all lock it.
        if (_mutexTags == null)
        {
          _mutexTags = new Mutex();
        }
        _inputStream.Start();
        return 1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// stops the thread to send/receive data
    /// </summary>
    public void stopStream()
    {
      if (!_runStreamer)
      {
        return;
      }
      // Clearing the flag ends the loop and cuts short any spinStreamer sleep within 100 ms; Join
      // then waits at most 500 ms for the shutdown steps at the end of streamData.
      _runStreamer = false;
      if (_inputStream != null)
      {
        _inputStream.Join(500);
      }
      // The mutex is taken and closed only once the streamer, which stops the parser on its way
      // out, has ended; a streamer still busy leaves it to cleanupStream.
      if (_mutexTags != null && (_inputStream == null || !_inputStream.IsAlive))
      {
        _mutexTags.WaitOne();
        _mutexTags.Close();
        _mutexTags = null;
      }
    }

    /// <summary>
    /// cleanup function to stop the thread and null variables
    /// </summary>
    public void cleanupStream()
    {
      // Unlike stopStream, it neither waits for the mutex nor joins the thread; it closes the tags
      // mutex first and then aborts the streamer if the thread object is still held.
      if (_mutexTags != null)
      {
        _mutexTags.Close();
        _mutexTags = null;
      }

      if (_inputStream != null)
      {
        _inputStream.Abort();
        _inputStream = null;
      }
    }

    /// <summary>
    /// starts the parser thread
    /// </summary>
    private int startParser()
    {
      // Called only from startReadingTags; returns 1 whether the parser was already running or has
      // just been started.
      if (_runParser)
      {
        return 1;
      }

      _inputParser = new Thread(parseData);
      if (_inputParser != null)
      {
        _runParser = true;
        _inputParser.Start();
        return 1;
      }
      else
      {
        return 0;
      }
    }

    /// <summary>
    /// stops the parser thread
    /// </summary>
    private void stopParser()
    {
      if (!_runParser)
      {
        return;
      }
      // Clearing the flag ends parseData's loop and its sleeps within 100 ms; a parser still
      // running after 500 ms is aborted.
      _runParser = false;
      if (_inputParser != null)
      {
        if (!_inputParser.Join(500))
        {
          _inputParser.Abort();
        }
        // The tag list and all group tables are dropped once the parser has stopped. The streamer
        // rebuilds the group tables on its own through isGroupsSet, but _tags stays null until
        // refreshTags runs, so outside inventory mode nothing passes until then.
        if (_tags != null)
        {
          _tags.Clear();
          _tags = null;
        }
        clearGroups();
      }
    }

    /// <summary>
    /// starts/resumes the receiving of tag data
    /// </summary>
    public int startReadingTags()
    {
      // Returns 0 only when no reader has been set, and otherwise 1, whether reading was already
      // on or is switched on now.
      if (_reader == null)
      {
        return 0;
      }

      if (_isReading)
      {
        return 1;
      }
      // _isReading is set before the parser starts, so the streamer may add chunks to _dataQueue a
      // moment before the parser runs; those chunks wait in the queue.
      _isReading = true;
      startParser();

      return 1;
    }

    /// <summary>
    /// stops/pauses the receiving of tag data
    /// </summary>
    public void stopReadingTags()
    {
      if (_reader == null || !_isReading)
      {
        return;
      }

      // The parser is stopped and its tables dropped before _isReading is cleared; the streamer
      // leaves tag mode on its first pass after the flag changes.
      stopParser();
      _isReading = false;
    }

    /// <summary>
    /// sets the new device 
    /// </summary>
    public void setNewDevice(ReaderInfo ri)
    {
      // The streamer notices the pending device at the top of its next pass or between connect
      // attempts, and closes the current port before it switches.
      _mutexDevice.WaitOne();
      _newDeviceInfo = ri;
      _mutexDevice.ReleaseMutex();
    }

    /// <summary>
    /// gets the new device
    /// </summary>
    public ReaderInfo getNewDevice()
    {
      // Returns the pending selection without clearing it; only the streamer clears it, once the
      // switch has been applied.
      ReaderInfo ri = null;
      _mutexDevice.WaitOne();
      ri = _newDeviceInfo;
      _mutexDevice.ReleaseMutex();
  
      return ri;
    }

    /// <summary>
    /// updates the tags based on form changes
    /// </summary>
    public void refreshTags(List<Tag> tags)
    {
      // Rebuilding the tag list also empties _deletedTags, because setupTags clears it, and the
      // whole rebuild runs under the tags mutex so the parser never sees a half-built table. The
      // mutex is used directly and stopStream sets it to null, so this needs a stream started at
      // least once since the last stop.
      _mutexTags.WaitOne();
      setupTags(tags);
      _mutexTags.ReleaseMutex();
    }

    /// <summary>
    /// stores the deleted tags
    /// </summary>
    public void addDeletedTag(Tag t)
    {
      _mutexTags.WaitOne();
      // The key is the hash code of Id + Group, the same key setupTags and parseTagEvent use; for
      // example, Id T1 and Group 7 give the string T17.
      String key = t.Id + t.Group;
      int hc = key.GetHashCode();
      // A tag whose Id and Group are both empty gives an empty key and is not stored.
      if (key.Length > 0)
      {
        if (_deletedTags == null)
        {
          _deletedTags = new Hashtable();
        }
        if (_deletedTags != null)
        {
          _deletedTags.Add(hc, t);
        }
      }
      _mutexTags.ReleaseMutex();
    }

    /// <summary>
    /// sets the radio range
    /// </summary>
    public void setRange(short range)
    {
      // The range is stored on the reader at once but reaches the device only when the streamer
      // drains the command queue; for example, range 5 queues R,5. parseReaderStatus also calls
      // this to push the reader's range back when the device reports a different one.
      if (_reader != null)
      {
        _reader.Range = range;
        String data = "R," + range;
        _commandQueue.add(data);
      }
    }

    /// <summary>
    /// parse the group information to determine the treatment code and device
    /// alternate is done to account for possible old style configurations
    /// </summary>
    public long addGroup(Group g)
    {
      // Every branch sets deviceIndex and treat together, so deviceIndex stays -1 exactly when no
      // treat letter was found, and -1 is what is returned for a group that is not stored.
      long deviceIndex = -1;
      String treat = "";
      // The upper-cased code is written back to the Group itself, so the caller's configuration
      // object changes; for example, 02c becomes 02C, and setupGroups then sends the first two
      // characters of this value.
      g.TreatCode = g.TreatCode.ToUpper();
      if (g.TreatCode.StartsWith("00"))
      {
        // A code with a third character picks the table by that letter; an unknown letter, for
        // example in 00C, leaves both values unset and falls through to the id lookup further
        // down.
        if (g.TreatCode.Length > 2)
        {
          if (g.TreatCode[2] == 'A')
          {
            deviceIndex = 0;
            treat = "A";
          }
          else if (g.TreatCode[2] == 'B')
          {
            deviceIndex = 0;
            treat = "B";
          }
        }
        else
        {
          // for old style ids where treat code is 0x00 w/out a letter
          if (g.Id.Equals("AVERYD", StringComparison.InvariantCultureIgnoreCase))
          {
            deviceIndex = 0;
            treat = "B";
          }
          else
          {
            deviceIndex = 0;
            treat = "A";
          }
        }
      }
      else if (g.TreatCode.StartsWith("01"))
      {
        if (g.TreatCode.Length > 2)
        {
          if (g.TreatCode[2] == 'A')
          {
            deviceIndex = 1;
            treat = "A";
          }
          else if (g.TreatCode[2] == 'B')
          {
            deviceIndex = 1;
            treat = "B";
          }
        }
        else
        {
          // for old style ids where treat code is 0x01 w/out a letter
          if (g.Id.Equals("GDRSAA", StringComparison.InvariantCultureIgnoreCase))
          {
            deviceIndex = 1;
            treat = "B";
          }
          else
          {
            deviceIndex = 1;
            treat = "A";
          }
        }
      }
      else if (g.TreatCode.StartsWith("02"))
      {
        if (g.TreatCode.Length > 2)
        {
          if (g.TreatCode[2] == 'A')
          {
            deviceIndex = 2;
            treat = "A";
          }
          else if (g.TreatCode[2] == 'B')
          {
            deviceIndex = 2;
            treat = "B";
          }
          else if (g.TreatCode[2] == 'C')
          {
            deviceIndex = 2;
            treat = "C";
          }
          else if (g.TreatCode[2] == 'D')
          {
            deviceIndex = 2;
            treat = "D";
          }
          else if (g.TreatCode[2] == 'E')
          {
            deviceIndex = 2;
            treat = "E";
          }
        }
        else
        {
          // for old style ids where treat code is 0x02 w/out a letter
          if (g.Id.Equals("GDASSI", StringComparison.InvariantCultureIgnoreCase))
          {
            deviceIndex = 2;
            treat = "B";
          }
          else if (g.Id.Equals("GDLOCK", StringComparison.InvariantCultureIgnoreCase))
          {
            deviceIndex = 2;
            treat = "C";
          }
          else if (g.Id.Equals("GDTAPR", StringComparison.InvariantCultureIgnoreCase))
          {
            deviceIndex = 2;
            treat = "D";
          }
          // RFCSPB was not enabled in v2.0
          else if (g.Id.Equals("RFCSPB", StringComparison.InvariantCultureIgnoreCase) ||
                   g.Id.Equals("IRDEMO", StringComparison.InvariantCultureIgnoreCase) ||
                   g.Id.Equals("SPDEMO", StringComparison.InvariantCultureIgnoreCase))
          {
            deviceIndex = 2;
            treat = "E";
          }
          else
          {
            deviceIndex = 2;
            treat = "A";
          }
        }
      }
      else if (g.TreatCode.StartsWith("04"))
      {
        if (g.TreatCode.Length > 2)
        {
          if (g.TreatCode[2] == 'A')
          {
            deviceIndex = 4;
            treat = "A";
          }
          else if (g.TreatCode[2] == 'C')
          {
            deviceIndex = 4;
            treat = "C";
          }
          else if (g.TreatCode[2] == 'D')
          {
            deviceIndex = 4;
            treat = "D";
          }
          else if (g.TreatCode[2] == 'E')
          {
            deviceIndex = 4;
            treat = "E";
          }
          else if (g.TreatCode[2] == 'F')
          {
            deviceIndex = 4;
            treat = "F";
          }
          else if (g.TreatCode[2] == 'I')
          {
            deviceIndex = 4;
            treat = "I";
          }
          else if (g.TreatCode[2] == 'H')
          {
            deviceIndex = 4;
            treat = "H";
          }
          else if (g.TreatCode[2] == 'J')
          {
            deviceIndex = 4;
            treat = "J";
          }
          else
          {
            // Any other letter, for example 04B or 04Z, lands in the 04A table, so a code starting
            // with 04 always resolves, unlike the other prefixes.
            deviceIndex = 4;
            treat = "A";
          }
        }
        else
        {
          // for old style ids where treat code is 0x04 w/out a letter
          if (g.Id.Equals("RFCLOC", StringComparison.InvariantCultureIgnoreCase) ||
              g.Id.Equals("AGILIT", StringComparison.InvariantCultureIgnoreCase))
          {
            deviceIndex = 4;
            treat = "A";
          }
          else
          {
            deviceIndex = 4;
            treat = "A";
          }
        }
      }

      // if we did not resolve the device type, use old device id to assert resolution
      if (deviceIndex < 0 || treat == "")
      {
        // This lookup is reached only for an unknown prefix or an unknown third letter after 00,
        // 01 or 02. Ids are compared case-insensitively, and an id not listed here leaves the
        // group unresolved.
        if (g.Id.Equals("RFCDAA", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 0;
          treat = "A";
        }
        else if (g.Id.Equals("AVERYD", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 0;
          treat = "B";
        }
        else if (g.Id.Equals("HITACH", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 1;
          treat = "A";
        }
        else if (g.Id.Equals("GDRSAA", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 1;
          treat = "B";
        }
        else if (g.Id.Equals("RFCMII", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("JPTHIN", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("JLPMII", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("TRTTWO", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("INTJDS", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("EDSAMS", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("CUBIXX", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("SMYLCM", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 2;
          treat = "A";
        }
        else if (g.Id.Equals("GDASST", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 2;
          treat = "B";
        }
        else if (g.Id.Equals("GDLOCK", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 2;
          treat = "C";
        }
        else if (g.Id.Equals("GDTAPR", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 2;
          treat = "D";
        }
        // RFCSPB was not enabled in v2.0 - use a 02e
        else if (g.Id.Equals("RFCSPB", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("IRDEMO", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("SPDEMO", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 2;
          treat = "E";
        }
        else if (g.Id.Equals("RFCLOC", StringComparison.InvariantCultureIgnoreCase) ||
                 g.Id.Equals("AGILIT", StringComparison.InvariantCultureIgnoreCase))
        {
          deviceIndex = 4;
          treat = "A";
        }
      }

      // add to group to it's appropriate device
      if (deviceIndex >= 0 || treat.Length > 0)
      {
        // Only 0, 1, 2 and 4 are ever assigned, so a resolved group always matches a case. A group
        // whose id is already in the chosen table is skipped, so the first Group with that id
        // stays. The same id given different treat codes can sit in several tables, and decodeP
        // then uses the first table in its own order.
        uint idx = (uint)deviceIndex;
        switch (idx)
        {
          case 0:
            {
              if (treat == "A")
              {
                if (_00A == null)
                {
                  _00A = new Hashtable();
                }
                if (_00A != null && !_00A.Contains(g.Id))
                {
                  _00A.Add(g.Id, g);
                }
              }
              else if (treat == "B")
              {
                if (_00B == null)
                {
                  _00B = new Hashtable();
                }
                if (_00B != null && !_00B.Contains(g.Id))
                {
                  _00B.Add(g.Id, g);
                }
              }
              break;
            }
          case 1:
            {
              if (treat == "A")
              {
                if (_01A == null)
                {
                  _01A = new Hashtable();
                }
                if (_01A != null && !_01A.Contains(g.Id))
                {
                  _01A.Add(g.Id, g);
                }
              }
              else if (treat == "B")
              {
                if (_01B == null)
                {
                  _01B = new Hashtable();
                }
                if (_01B != null && !_01B.Contains(g.Id))
                {
                  _01B.Add(g.Id, g);
                }
              }
              break;
            }
          case 2:
            {
              if (treat == "A")
              {
                if (_02A == null)
                {
                  _02A = new Hashtable();
                }
                if (_02A != null && !_02A.Contains(g.Id))
                {
                  _02A.Add(g.Id, g);
                }
              }
              else if (treat == "B")
              {
                if (_02B == null)
                {
                  _02B = new Hashtable();
                }
                if (_02B != null && !_02B.Contains(g.Id))
                {
                  _02B.Add(g.Id, g);
                }
              }
              else if (treat == "C")
              {
                if (_02C == null)
                {
                  _02C = new Hashtable();
                }
                if (_02C != null && !_02C.Contains(g.Id))
                {
                  _02C.Add(g.Id, g);
                }
              }
              else if (treat == "D")
              {
                if (_02D == null)
                {
                  _02D = new Hashtable();
                }
                if (_02D != null && !_02D.Contains(g.Id))
                {
                  _02D.Add(g.Id, g);
                }
              }
              else if (treat == "E")
              {
                if (_02E == null)
                {
                  _02E = new Hashtable();
                }
                if (_02E != null && !_02E.Contains(g.Id))
                {
                  _02E.Add(g.Id, g);
                }
              }
              break;
            }
          case 4:
            {
              if (treat == "A")
              {
                if (_04A == null)
                {
                  _04A = new Hashtable();
                }
                if (_04A != null && !_04A.Contains(g.Id))
                {
                  _04A.Add(g.Id, g);
                }
              }
              else if (treat == "C")
              {
                if (_04C == null)
                {
                  _04C = new Hashtable();
                }
                if (_04C != null && !_04C.Contains(g.Id))
                {
                  _04C.Add(g.Id, g);
                }
              }
              else if (treat == "D")
              {
                if (_04D == null)
                {
                  _04D = new Hashtable();
                }
                if (_04D != null && !_04D.Contains(g.Id))
                {
                  _04D.Add(g.Id, g);
                }
              }
              else if (treat == "E")
              {
                if (_04E == null)
                {
                  _04E = new Hashtable();
                }
                if (_04E != null && !_04E.Contains(g.Id))
                {
                  _04E.Add(g.Id, g);
                }
              }
              else if (treat == "F")
              {
                if (_04F == null)
                {
                  _04F = new Hashtable();
                }
                if (_04F != null && !_04F.Contains(g.Id))
                {
                  _04F.Add(g.Id, g);
                }
              }
              else if (treat == "I")
              {
                if (_04I == null)
                {
                  _04I = new Hashtable();
                }
                if (_04I != null && !_04I.Contains(g.Id))
                {
                  _04I.Add(g.Id, g);
                }
              }
              else if (treat == "H")
              {
                if (_04H == null)
                {
                  _04H = new Hashtable();
                }
                if (_04H != null && !_04H.Contains(g.Id))
                {
                  _04H.Add(g.Id, g);
                }
              }
              else if (treat == "J")
              {
                if (_04J == null)
                {
                  _04J = new Hashtable();
                }
                if (_04J != null && !_04J.Contains(g.Id))
                {
                  _04J.Add(g.Id, g);
                }
              }
              break;
            }
        }
      }

      // Returns 0, 1, 2 or 4 for a group that was stored or was already present, and -1 for an
      // unresolved one; setupGroups ignores the value.
      return deviceIndex;
    }

    /// <summary>
    /// main function to send/receive data for a reader port
    /// </summary>
    public void streamData()
    {
      // firstTime suppresses the status and device-changed events for the first device picked up,
      // since that is the initial selection rather than a switch.
      bool firstTime = true;
      // newDevice carries an aborted connect loop over to the next pass, so the switch is still
      // handled at the top of the loop.
      bool newDevice = false;
      // Both tick counters start at 0, so the status and diagnostic requests are queued on the
      // first pass.
      long statusTicks = 0;
      long diagTicks = 0;
      // Consecutive failure counts. A success resets its own counter, and reaching 5 send failures
      // or 60 read failures forces a disconnect at the end of a pass.
      int sendFailures = 0, readFailures = 0;
      string data = null;

      while (_runStreamer) 
      {
        // has the device been changed, ignore if first time through
        if (newDevice || getNewDevice() != null)
        {
          newDevice = false;
          // The old port is sent M,0 and closed before the device is swapped, so the connect block
          // below opens the new device on this same pass.
          if (_reader.IsOpen)
          {
            _reader.sendLineCR("M,0",200);
            _reader.disconnect();
          }
          ReaderInfo chosen = getNewDevice();
          _reader.setCurrentDevice(chosen);
          // The pending selection is cleared only after it has been applied, and only if no other
          // device was chosen meanwhile. This keeps getNewDevice non-null until the switch is done.
          _mutexDevice.WaitOne();
          if (_newDeviceInfo == chosen)
          {
            _newDeviceInfo = null;
          }
          _mutexDevice.ReleaseMutex();
          // After a real switch, subscribers get the status event first and then the
          // device-changed notice.
          if (!firstTime)
          {
            _readerStatusEvent(_readerStatus);

            if (_readerChangedEvent != null)
            {
              _readerChangedEvent();
            }
          }
          else
          {
            firstTime = false;
          }
        }
        
        // if device is disconnected, try to reconnect if reader is not closed
        // if closed, disconnect if still open
        if (_reader.IsOpen)
        {
          // The streamer does the closing itself, so closeReader takes effect within one pass, and
          // the status event reports the change.
          if (!_keepReaderAlive)
          {
            _reader.disconnect();
            _readerStatusEvent(_readerStatus);
          }
        }
        else
        {
          // Reconnecting needs both the keep-alive flag and a chosen device; otherwise the else
          // branch below idles for 2 s per pass.
          if (_keepReaderAlive && _reader.CurrentDevice != null)
          {
            long result = 0;
            // At most three attempts, one second apart; the loop also stops early when the stream
            // is stopped, the reader is closed or another device is chosen.
            for (int i=0; i<3 && _runStreamer && _keepReaderAlive; i++)
            {    
              // abort attempts if new device is selected
              if (getNewDevice() != null)
              {
                newDevice = true;
                break;
              }
              
              // wait before every attempt after the first
              if (i > 0)
              {
                spinStreamer(1000);
              }

              // result keeps the value of the last attempt; only -2 and -1 are turned into
              // messages below.
              result = _reader.connect();

              // successful connection: put it in msg mode and assert connection, then read any output
              if (_reader.IsOpen)
              {
                _reader.sendLineCR("M,0");                  // set to msg mode
                _reader.readExisting();                     // swallow any existing data

                String response = "";
                // Up to five probes. A reply of E,2 ends them early, but the code marks the reader
                // online even when none of the five answers is E,2.
                for (int j=0; j<5; j++)
                {
                  response = "";       
                  _reader.sendLineCR("boguscmd",100);       // assert existing connection
                  _reader.readLine(ref response,200);       // handles a busy reader
                  if (response.Length > 0 && response.Equals("E,2",StringComparison.InvariantCultureIgnoreCase))
                  {
                    break;
                  }
                }

                // Online is set, the version is requested and the reader is set up before a single
                // status event reports the connection.
                _readerStatus.Online = true;
                _reader.getVersion();                       // v->J
                _reader.setup();                            // R,S,.05 - values loaded from config
                _readerStatusEvent(_readerStatus);
                // Success skips the remaining attempts and carries on into the status, command and
                // read steps of this same pass.
                break; 
              }
            }
            
            // if device changed, outer loop will handle events (previous device may still be good)
            if (newDevice)
            {
              // A device chosen during the connect attempts restarts the pass without reporting a
              // failure, and the top of the loop performs the switch.
              continue;
            }

            // After failed attempts, tag reading is stopped, a message is shown if the stream is
            // still meant to run, and the streamer ends itself through the shutdown steps. This
            // also happens when closeReader or stopStream cut the attempts short, and only
            // startStream can try again.
            if (!_reader.IsOpen)
            {
              // stop readings
              stopReadingTags();

              // only update the form if streamer is still live 
              if (_runStreamer)
              {
                // -2 gets a message that depends on the device's connection type and -1 is
                // reported as unsupported; any other failed result ends the stream without a
                // message.
                if (result == -2)
                {
                  if (_reader.CurrentDevice.DeviceType == DeviceType.network)
                  {
                    updateStatus(false,Resource1.DeviceNetworkConnectErrorMsg);
                  }
                  else
                  {
                    updateStatus(false,Resource1.DeviceSerialConnectErrorMsg);
                  }
                }
                else if (result == -1)
                {
                  updateStatus(false,Resource1.DeviceUnsupportedErrorMsgXP);
                }
              }
              _runStreamer = false;
              break;
            }
          }
          else
          {
            // Idle wait while the reader is closed or has no device; continue skips all the I/O
            // below, which needs an open port.
            spinStreamer(2000);
            continue;
          }
        }
  
        // periodic update of statuses
        long diff = statusTicks > 0 ? DateTime.Now.Ticks - statusTicks : 0;
        // DateTime ticks are 100 ns, so 150000000 ticks is 15 s: status and version requests are
        // queued on the first pass and then at most every 15 s.
        if (statusTicks <= 0 || diff > 150000000L)
        {
          statusTicks = DateTime.Now.Ticks;
          checkStatus();
          // The full version check, including YB and :ver, runs only while tags are not being
          // read.
          checkVersions(!_isReading);
        }

        // periodic update to diagnostic data
        if (_diagnosticMode)
        {
          long dd_diff = diagTicks > 0 ? DateTime.Now.Ticks - diagTicks : 0;
          // 20000000 ticks is 2 s, so in diagnostic mode DD is queued at most every 2 s, on top of
          // the DD that checkVersions adds every 15 s.
          if (diagTicks <= 0 || dd_diff > 20000000L)
          {
            diagTicks = DateTime.Now.Ticks;
            _commandQueue.add("DD");
          }
        }

        // handle writes
        while ((data = (String)_commandQueue.remove()) != null)
        {
          // A negative result stops draining for this pass and leaves the remaining commands
          // queued; a zero result counts as a failure, but the next command is still tried.
          long sent = _reader.sendLineCR(data,100);
          if (sent <= 0)
          {
            sendFailures++;
            if (sent < 0)
            {
              break;
            }
          }
          else
          {
            sendFailures = 0;
          }
        }

        //
        // if port is good and we're doing tag reads, handle them
        //
        if (_reader.IsOpen && _isReading)
        {
          // assert in data mode - account for a mid-stream power cycle
          if (!_reader.Active)
          {
            // For an inactive reader in tag mode, the groups are reloaded before resume is called;
            // a resume result of 0 or less counts as a send failure.
            setupGroups();
            if ((_reader.resume()) <= 0)
            {
              sendFailures++;
            }
            else
            {
              sendFailures = 0;
            }
          }
          // assert groups loaded - account for a mid-stream power cycle
          else if (!isGroupsSet())
          {
            // Groups are reloaded whenever all the tables are null, which also covers stopParser
            // or clearGroups having dropped them.
            setupGroups();
          }

          // handle data
          string rcd = "";
          // A positive count means data arrived, and the chunk goes unparsed to the parser thread;
          // a line may be split across chunks, and parseData joins the pieces.
          long nbr = _reader.read(ref rcd,10000,200);
          if (nbr > 0)
          {
            readFailures = 0;
            _dataQueue.add(rcd);
          }
          else
          {
            readFailures++;

            // idle housekeeping 
            if (readFailures % 20 == 0)
            {
              // Every 20th consecutive failed read re-runs setup, reloads the groups and resumes,
              // that is at 20, 40 and 60 failures; the 60th also triggers the forced disconnect
              // below.
              _reader.setup();
              setupGroups();
              if ((_reader.resume()) <= 0)
              {
                sendFailures++;
              }
            }

            // anticipate serial port block when idle 
            if (nbr == 0)
            {
              // Only a zero count sleeps 500 ms; a negative count goes straight to the next pass.
              // When reads keep returning zero, the 60 failures that force a disconnect take at
              // least 30 s of sleeping.
              spinStreamer(500);
            }
          }
        }
        // else we're not doing tag reads, handle statuses
        else if (_reader.IsOpen)
        {
          // leave messages mode
          if (_reader.Active)
          {
            // Outside tag mode, M,0 is sent on every pass for as long as the reader stays active.
            _reader.sendLineCR("M,0",100);
            if (!_keepReaderAlive)
            {
              _reader.disconnect();
              _readerStatusEvent(_readerStatus);
            }
          }

          if (_runStreamer)
          {
            // handle reading of async info
            string rcd = "";
            // 500ms timeout hang read data
            while ((_reader.readLine(ref rcd,500)) > 0)
            {
              // Each line read with a 500 ms timeout is parsed here on the streamer thread; in tag
              // mode the parser thread does this instead.
              parseReaderStatus(rcd);
            }
            
            // if our read did not block, spin the streamer for our thread read timer (otherwise we're thrashing away for data)
            spinStreamer(500);
          }
        }

        // associate number of failures with a potentially bad port - force a disconnect
        if (sendFailures > 0 || readFailures > 0)
        {
          // A closed port only resets the counters. An open one is disconnected at 5 send or 60
          // read failures, and the reconnect block above opens it again on the next pass while the
          // reader is kept alive.
          if (!_reader.IsOpen || sendFailures >= 5 || readFailures >= 60)
          {
            if (_reader.IsOpen)
            {
              _reader.disconnect();
            }
            sendFailures = 0;
            readFailures = 0;
          }
        }
      }
      // Shutdown steps: send M,0, stop tag reading (which stops the parser and drops its tables),
      // close the port, and discard unsent commands so a restart begins with an empty queue.
      _reader.sendLineCR("M,0",200);
      stopReadingTags();
      _reader.disconnect();

      while ((data = (String)_commandQueue.remove()) != null)
      {
      }
    }

    /// <summary>
    /// parses tag data
    /// </summary>
    public void parseData()
    {
      // Holds text that has been received but not yet ended by a CR, across loop passes.
      StringBuilder buffer = new StringBuilder();
      string data = null;
      while (_runParser)
      {
        data = (String)_dataQueue.remove(); 

        if (data != null)
        {
          buffer.Append(data);

          int pos = 0;
          int ofs = 0;
          String s = buffer.ToString();
          // Each CR ends one line; for example, a buffer holding H,T1,GG1,S40\rS yields one tag
          // line and keeps S for the next chunk, and the empty line between two CRs in a row is
          // skipped.
          while ((ofs = s.IndexOf("\r", pos)) != -1)
          {
            String sub = s.Substring(pos, ofs - pos); 
            if (sub.Length > 0)
            {
              // Lines beginning with H or M are tag readings, and an M line sets the motion flag
              // in parseTagEvent; every other line goes to the status parser.
              if (sub[0] == 'H' || sub[0] == 'M')
              {
                parseTagEvent(sub);
              }
              else
              {
                parseReaderStatus(sub);
              }
            }
            pos = ofs + 1;  
          }

          // Only complete lines are removed, so a partial line stays at the front of the buffer.
          if (pos > 0)
          {
            buffer.Remove(0, pos);
          }

          // The pause is 100 ms after data and 200 ms when the queue is empty, each cut short once
          // the parser is stopped.
          spinParser(100);
        }
        else
        {
          spinParser(200);
        }
      }

      // On exit, the data queue is emptied without parsing, and the partial line in the local
      // buffer is dropped with it.
      do 
      {
        data = (String)_dataQueue.remove(); 
      } 
      while (data != null);
    }

    /// <summary>
    /// sleep function for streams: breaks into 100ms minimum sleep
    /// </summary>
    private void spinStreamer(int timeo)
    {
      // Sleeps in 100 ms slices so a stop is noticed within 100 ms; for example, 1250 ms is 12
      // slices plus 50 ms, and a stop also skips the remainder.
      int remainder = timeo % 100;
      int count = timeo / 100; 

      for (int i=0; i<count && _runStreamer; i++)
      {
        Thread.Sleep(100);
      }
      
      if (_runStreamer)
      {
        Thread.Sleep(remainder);
      }
    }

    /// <summary>
    /// sleep function for parsers: breaks into 100ms minimum sleep
    /// </summary>
    private void spinParser(int timeo)
    {
      // Same slicing as spinStreamer, but it watches the parser flag.
      int remainder = timeo % 100;
      int count = timeo /100; 

      for (int i=0; i<count && _runParser; i++)
      {
        Thread.Sleep(100);
      }

      if (_runParser)
      {
        Thread.Sleep(remainder);
      }
    }

    /// <summary>
    /// initiates inter-device comms to get the current reader status.
    /// </summary>
    private void checkStatus()
    {
      // Only queues requests; the replies arrive later as lines that parseReaderStatus handles on
      // whichever thread is parsing. WB is added only when the version contains BT.
      _commandQueue.add("R");
      _commandQueue.add("S");

      // blue tooth has battery %
      if (_readerStatus.Version.IndexOf("BT") >= 0 )
        _commandQueue.add("WB");
    }
    
    /// <summary>
    /// initiates inter-device comms to check the reader's versions.
    /// </summary>
    private void checkVersions(bool all)
    {
      // reqVersion stays true while the version is unknown, and because it is tested first in the
      // conditions below, Version.IndexOf is reached only for a non-empty version.
      bool reqVersion = false;

      // V and VV are requested only while those versions are still empty, so after the first
      // answers this adds only "DD", and on a full check YB or ":ver" while their answers are
      // still missing.
      if (_readerStatus.Version == null || _readerStatus.Version.Length <= 0)
      {
        reqVersion = true;
        _commandQueue.add("V");
      }

      if (_readerStatus.DspVersion == null || _readerStatus.DspVersion.Length <= 0)
      {
        _commandQueue.add("VV");
      }

      // these are checked on a manual read refresh
      if (all)
      {
        if (_readerStatus.MacAddress == null || _readerStatus.MacAddress.Length <= 0)
        {
          // YB and ":ver" are queued once the version that tells whether they apply is known.
          if (!reqVersion && _readerStatus.Version.IndexOf("BT") >= 0)
          {
            _commandQueue.add("YB");
          }
        }
      }

      if (all)
      {
        if (_readerStatus.UbicomVersion == null || _readerStatus.UbicomVersion.Length <= 0)
        {
          if (!reqVersion && _readerStatus.Version.IndexOf("F") >= 0)
          {
            _commandQueue.add(":ver");
          }
        }
      }

      // These are updated every time we check status in the background
      _commandQueue.add("DD");
    }

    /// <summary>
    /// add tags to our list for filtering purposes
    /// </summary>
    private void setupTags(List<Tag> tags)
    {
      // remove deleted list out of process
      if (_deletedTags != null)
      {
        _deletedTags.Clear();
      }

      if (_tags != null)
      {
        _tags.Clear();
      }

      // A null or empty list leaves _tags empty, or null if it never existed, so outside inventory
      // mode nothing passes.
      if (tags != null && tags.Count > 0)
      {
        if (_tags == null)
        {
          _tags = new Hashtable();
        }

        foreach (Tag t in tags)
        {
          // if enabled, add it to our list - add hashcode on combined id and group, like we do for readings
          if (t.Enabled)
          {
            // Disabled tags are left out, so in normal mode their readings are filtered out just
            // like unknown tags.
            String key = t.Id + t.Group;
            if (key.Length > 0)
            {
              if (_tags != null)
              {
                _tags.Add(key.GetHashCode(),t);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// setup groups to assert combining devices
    /// </summary>
    public void setupGroups()
    {
      if (_config == null)
      {
        return;
      }

      // GR is sent first, then the local tables are rebuilt while the groups are re-sent. addGroup
      // runs before each send so the treat code is already upper-cased; for example, id ABCDEF
      // with code 02c sends G,ABCDEF,02,0,1,1 and lands in the 02C table.
      _reader.sendLineCR("GR");
      clearGroups();
      if (_config.Groups != null)
      {
        foreach (Group g in _config.Groups)
        {
          addGroup(g);

          String data = "G," + g.Id + "," + g.TreatCode.Substring(0,2) + ",0,1,1";
          _reader.sendLineCR(data,100);
        }
      }
    }

    /// <summary>
    /// used to assert loaded groups - when reader looses power, it will not be loaded
    /// </summary>
    private bool isGroupsSet()
    {
      // True once any table exists. Tables are only created by addGroup, so a configuration with
      // no resolvable groups keeps this false, and the streamer calls setupGroups again on every
      // tag-reading pass.
      return _00A != null || _00B != null ||
             _01A != null || _01B != null ||
             _02A != null || _02B != null || _02C != null || _02D != null || _02E != null ||
             _04A != null || _04C != null || _04D != null || _04E != null || _04F != null || _04I != null  || _04H != null || _04J != null;
    }

    /// <summary>
    /// clear out our deviceids
    /// </summary>
    private void clearGroups()
    {
      // Each table is emptied and then set to null; isGroupsSet and decodeP test for that null
      // state.
      if (_00A != null)
      {
        _00A.Clear();
      }
      if (_00B != null)
      {
        _00B.Clear();
      }
      if (_01A != null)
      {
        _01A.Clear();
      }
      if (_01B != null)
      {
        _01B.Clear();
      }
      if (_02A != null)
      {
        _02A.Clear();
      }
      if (_02B != null)
      {
        _02B.Clear();
      }
      if (_02C != null)
      {
        _02C.Clear();
      }
      if (_02D != null)
      {
        _02D.Clear();
      }
      if (_02E != null)
      {
        _02E.Clear();
      }
      if (_04A != null)
      {
        _04A.Clear();
      }
      if (_04C != null)
      {
        _04C.Clear();
      }
      if (_04D != null)
      {
        _04D.Clear();
      }
      if (_04E != null)
      {
        _04E.Clear();
      }
      if (_04F != null)
      {
        _04F.Clear();
      }
      if (_04I != null)
      {
        _04I.Clear();
      }
      if (_04H != null)
      {
        _04H.Clear();
      }
      if (_04J != null)
      {
        _04J.Clear();
      }
      _00A = null;
      _00B = null;
      _01A = null;
      _01B = null;
      _02A = null;
      _02B = null;
      _02C = null;
      _02D = null;
      _02E = null;
      _04A = null;
      _04C = null;
      _04D = null;
      _04E = null;
      _04F = null;
      _04I = null;
      _04H = null;
      _04J = null;
    }

    /// <summary>
    /// parse the tag event data
    /// </summary>
    private void parseTagEvent(String data)
    {
      // parse CR terminated data
      TagEvent te = null;
      // Splits on commas; for example, H,T1,GG1,S40,P17 gives Id T1, Group G1, SSI 40 and Payload
      // 17. Fields after the id are told apart by their first letter, and unknown letters are
      // ignored.
      string[] datarr = data.Split(new char[] { ',','\r' });
      bool motion = false;
      bool error = false;

      // A line without an id field produces no event.
      if (datarr.Length > 1)
      {
        if (datarr[0] == "M")
        {
          motion = true;
        }

        te = new TagEvent();
        te.Id = datarr[1];
        try
        {
          for (int i=2; i<datarr.Length; i++)
          {
            // An empty field, for example from two commas in a row, marks the whole reading as an
            // error.
            if (datarr[i].Length <= 0)
            {
              error = true;
              break;
            }

            char c = datarr[i][0];
            if (c == 'G')
            {
              te.Group = datarr[i].Substring(1);
            }
            else if (c == 'A')
            {
              te.SSI1 = Int32.Parse(datarr[i].Substring(1));
            }
            else if (c == 'B')
            {
              te.SSI2 = Int32.Parse(datarr[i].Substring(1));
            }
            else if (c == 'S')
            {
              te.SSI = Int32.Parse(datarr[i].Substring(1));
            }
            else if (c == 'P' || c == 'p')
            {              
              // A bare P or p leaves Payload untouched.
              if (datarr[i].Length > 1)
              {
                te.Payload = datarr[i].Substring(1);
              }
            }
          }
        }
        catch (FormatException e)
        {
          // A non-numeric A, B or S value also marks the reading as an error, and the reading is
          // dropped rather than raised.
          error = true;
          Console.WriteLine("{0} caught and ignored. {1}: {2}", e.GetType().Name, e.StackTrace, e.Message);
        }

        // only allow positive snr/ssi readings
        if (!error && te.SSI > 0)
        {
          // Only readings with no error and a positive SSI reach the filter.
          bool pass = false;

          // filter X-type tags out depending on whether they are ignored (i.e. deleted) 
          if (_inventoryMode)
          {
            bool ignored = false;
            if (_deletedTags != null)
            {
              // Deleted-tag lookups use the same hash-code key as addDeletedTag and are taken
              // under the tags mutex.
              String key = te.Id + te.Group;
              _mutexTags.WaitOne();
              ignored = _deletedTags.Contains(key.GetHashCode());
              _mutexTags.ReleaseMutex();
            }

            if (!ignored)
            {
              pass = true;
            }
          }
          // filter A-type tags base on what is in our list
          else
          {
            // Outside inventory mode, a reading passes only when its key is registered and not
            // deleted; with no tag list loaded, nothing passes.
            if (_tags != null)
            {
              String key = te.Id + te.Group;
              bool addOK = false;
              bool deletedOK = false;
              _mutexTags.WaitOne();
              addOK = _tags.Contains(key.GetHashCode());
              _mutexTags.ReleaseMutex();
              if (_deletedTags != null)
              {
                _mutexTags.WaitOne();
                deletedOK = _deletedTags.Contains(key.GetHashCode());
                _mutexTags.ReleaseMutex();
              }

              if (addOK && !deletedOK)
              {
                pass = true;
              }
            }
          }

          if (pass)
          {
            // A reading is raised only if decodeP returns a positive value; a payload that fails
            // to parse, or a group found in no table, returns 0 and drops the reading.
            if (decodeP(te,motion) > 0)
            {
              if (_readerTagEvent != null)
              {
                _readerTagEvent(te);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// parse the device status data
    /// </summary>
    private long parseReaderStatus(String data)
    {
      long status = 0;
      try
      {
        // E,2, the reply to the connection probe in streamData, is ignored and returns 0.
        // Otherwise the result is 2 when a value changed, which raises the status event, 1 when a
        // range or battery value was read unchanged, 0 when nothing matched, and -1 when a number
        // fails to parse.
        if (data != "E,2")
        {
          int ofs = 0;
          int last = 0;

          // set rf setting
          if ((ofs = data.IndexOf("=,")) >= 0)
          {
            // For example, =,R,5 gives ofs 2, finds R, at 2 and parses the text from 4 on, so the
            // range is 5.
            ofs += 2;
            if ((last = data.IndexOf("R,",ofs)) >= 0)
            {
              last += 2;
              if (last < data.Length)
              {
                short range = short.Parse(data.Substring(last));

                // if there is a difference, send back to radio - no need to send settings out
                if (range != _readerStatus.RangeSetting)
                {
                  _readerStatus.RangeSetting = range;
                  status = 2;
                }
                else
                {
                  status = 1;
                }

                // if there is a world of difference reset the range with a radio command
                if (range != _reader.Range)
                {
                  // When the device reports a range other than the one set on the reader, the
                  // reader's range is queued again so the device is pushed back to it.
                  setRange(_reader.Range);
                }
              }
            }
            else if ((last = data.IndexOf("S,",ofs)) >= 0)
            {
              last += 2;
              if (last < data.Length)
              {
                short sens = short.Parse(data.Substring(last));
                status = 2;
                // A sensitivity of 0 or less queues S,1.
                if (sens <= 0)
                {
                  _commandQueue.add("S,1");
                }
              }
            }
            else if ((last = data.IndexOf("V,",ofs)) >= 0)
            {
              last += 2;
              if (last < data.Length)
              {
                // parseBatteryLevel returns -2 while charging, so BatteryLevel holds either a
                // percent or -2.
                short batt = (short)parseBatteryLevel(data.Substring(last));
                if (batt != _readerStatus.BatteryLevel)
                {
                  status = 2;
                  _readerStatus.BatteryLevel = batt;
                }
                else
                {
                  status = 1;
                }
              }
            }
            else if ((last = data.IndexOf("ver,",ofs)) >= 0)
            {
              if (_reader.parseUbicomVersion(data) > 0)
              {
                status = 2;
              }
            }
          }
          // set diagnostics
          else if ((last = data.IndexOf("DD,")) >= 0)
          {
            if (_reader.parseDiagnostic(data) > 0)
            {
              status = 2;
            }
          }
          // set dsp version
          else if ((last = data.IndexOf("VV,")) >= 0)
          {
            if (_reader.parseDspVersion(data) > 0)
            {
              status = 2;
            }
          }
          // set radio version when it's not set
          else if (((last = data.IndexOf("V,")) >= 0) ||
                   ((last = data.IndexOf("J,")) >= 0))
          {
            // This test comes after the VV, test because any line containing VV, also contains V,.
            // Only the first version seen is kept, since later lines are ignored once Version is
            // set.
            if (_readerStatus.Version == null || _readerStatus.Version.Length <= 0)
            {
              if (_reader.parseVersion(data) > 0)
              {
                status = 2;
              }
            }
          }
        }
      }
      catch (FormatException)
      {
        // Only FormatException is turned into -1, and that path skips the status event.
        status = -1;
      }

      if (status == 2)
      {
        _readerStatusEvent(_readerStatus);
      }

      return status;
    }

    /// <summary>
    /// update form based on status
    /// </summary>
    private void updateStatus(bool online, String msg)
    {
      // Used for connection failures, so the offline state and the message go out in one status
      // event.
      _readerStatus.Online = online;
      _readerStatus.Message = msg;
      _readerStatusEvent(_readerStatus);
    }

    /// <summary>
    /// Parse the battery level from a string representing voltage (V) data.
    /// ");V,6755 (Volts charging),98%,Charger enabled"
    /// </summary>
    private int parseBatteryLevel(String data)
    {
      int idx = 0;
      int vidx = 0;
      int ampvolt = 0;
      int ampvoltpct = 0;
      bool charging = false;

      // voltage
      vidx = data.IndexOf(" (");
      // Without " (" nothing is parsed, so the voltage stays 0 and the fallback below gives 0
      // percent.
      if (vidx != -1)
      {
        // The caller passes the text after V,, so for the example above 6755 is read as the
        // voltage and 98 as the percent, but the C of Charger then sets charging and the result is
        // -2 rather than 98.
        String val = data.Substring(idx,vidx-idx);
        try
        {
          ampvolt =  int.Parse(val);
        }
        catch (FormatException) {}
        idx = vidx + 1;

        // percent
        if ((vidx = data.IndexOf(",",idx)) != -1)
        {
          idx = vidx + 1;
          if ((vidx = data.IndexOf("%",idx)) != -1)
          {
            val = data.Substring(idx,vidx-idx);
            try
            {
              ampvoltpct =  int.Parse(val);
            }
            catch (FormatException) {}
          }
        }

        // charger indicator
        idx = vidx + 1;
        if ((vidx = data.IndexOf(",",idx)) != -1)
        {
          idx = vidx + 1;
          if ((vidx = data.IndexOf("C",idx)) != -1)
          {
            charging = true;
          }
        }
      }

      // A missing or zero percent falls back to the voltage mapping; for example, 6755 with no
      // percent gives 97.
      if (ampvoltpct <= 0)
      {
        ampvoltpct = getVoltagePercent(ampvolt);
      }
      
      if (charging)
      {
        return -2;
      }
      else
      { 
        return ampvoltpct;
      }
    }

    /// <summary>
    /// decode payload data to build tag information
    /// </summary>
    private long decodeP(TagEvent t, bool motion)
    {
      long treatCode = 0;
      if (t == null)
      {
        return 0;
      }

      // Tables are tried in a fixed order, and a reading with an empty group is decoded as 00A
      // without any table. For the two 00 types, the motion flag from an M line is applied after
      // the payload parser and overrides the payload's motion value; the other types ignore it.
      if (t.Group.Length <= 0 || (_00A != null && _00A.Contains(t.Group)) )
      {
        treatCode = parseTag00A(t);
        t.Motion = motion;
      }
      else if (_00B != null && _00B.Contains(t.Group))
      {
        treatCode = parseTag00B(t);
        t.Motion = motion;
      }
      else if (_01A != null && _01A.Contains(t.Group))
      {
        treatCode = parseTag01A(t);
      }
      else if (_01B != null && _01B.Contains(t.Group))
      {
        treatCode = parseTag01B(t);
      }
      else if (_02A != null && _02A.Contains(t.Group))
      {
        treatCode = parseTag02A(t);
      }
      else if (_02B != null && _02B.Contains(t.Group))
      {
        treatCode = parseTag02B(t);
      }
      else if (_02C != null && _02C.Contains(t.Group))
      {
        treatCode = parseTag02C(t);
      }
      else if (_02D != null && _02D.Contains(t.Group))
      {
        treatCode = parseTag02D(t);
      }
      else if (_02E != null && _02E.Contains(t.Group))
      {
        treatCode = parseTag02E(t);
      }
      else if (_04A != null && _04A.Contains(t.Group))
      {
        treatCode = parseTag04A(t);
      }
      else if (_04C != null && _04C.Contains(t.Group))
      {
        treatCode = parseTag04C(t);
      }
      else if (_04D != null && _04D.Contains(t.Group))
      {
        treatCode = parseTag04D(t);
      }
      else if (_04E != null && _04E.Contains(t.Group))
      {
        treatCode = parseTag04E(t);
      }
      else if (_04F != null && _04F.Contains(t.Group))
      {
        treatCode = parseTag04F(t);
      }
      else if (_04I != null && _04I.Contains(t.Group))
      {
        treatCode = parseTag04I(t);
      }
      else if (_04H != null && _04H.Contains(t.Group))
      {
        treatCode = parseTag04H(t);
      }
      else if (_04J != null && _04J.Contains(t.Group))
      {
        treatCode = parseTag04J(t);
      }

      // 0 means the group was found in no table or its payload failed to parse, and parseTagEvent
      // drops such readings.
      return treatCode;
    }

    /// <summary>
    /// parse MDS tag
    /// </summary>
    private long parseTag00A(TagEvent t)
    {
      // Motion Detection System (SignPost 12sec/20sec)
      t.TreatCode = "00A";

      // parse motion indicator
      int payload = 0;
      // The payload is decimal here: 2 sets motion and any other number clears it, though decodeP
      // then overwrites Motion with the line's M flag. An empty payload is accepted with no
      // change.
      if (t.Payload.Length > 0)
      {
        try
        {
          payload = Int32.Parse(t.Payload);
          t.Motion = (payload == 2);
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse DAS tag
    /// </summary>
    private long parseTag00B(TagEvent t)
    {
      t.TreatCode = "00B";

      // parse tamper indicator
      int payload = 0;
      // The payload is decimal: only 2 sets tamper, any other number clears it, and a non-number
      // drops the reading.
      if (t.Payload.Length > 0)
      {
        try
        {
          payload = Int32.Parse(t.Payload);
          t.Tamper = (payload == 2);
        }
        catch (FormatException) { return 0; }
      }
      return 1;
    }

    /// <summary>
    /// parse II-A tag
    /// </summary>
    private long parseTag01A(TagEvent t)
    {
      // no alarms
      t.TreatCode = "01A";

      // check for panic
      if (t.Payload.Length >= 3)
      {
        // The payload is compared as text: exactly 034 sets panic and 000 sets low battery, while
        // any other text of three or more characters, for example 0034 or 001, sets neither.
        if (t.Payload == "034")
        {
          t.Panic = true;
        }
        // check for low batt
        else if (t.Payload == "000")
        {
          t.LowBattery = true;
        }
      }

      return 1;
    }

    /// <summary>
    /// parse II-B tag
    /// </summary>
    private long parseTag01B(TagEvent t)
    {
      // B = '3', C = '4'
      t.TreatCode = "01B";

      // check for low batt flag
      if (t.Payload.Length >= 3)
      {
        try
        {
          // Only the second character is read, as a decimal digit, and its bit 1 is the
          // low-battery flag; for example, payload 130 gives 3, which has bit 1 set. The other
          // characters are not checked.
          int payload = Int32.Parse(t.Payload.Substring(1,1));
          t.LowBattery = (payload & 2) > 0;
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse II-A tag
    /// </summary>
    private long parseTag02A(TagEvent t)
    {
      t.TreatCode = "02A";
      if (t.Payload.Length >= 2)
      {
        try
        {
          // The payload is octal; for example, 74 is 60, binary 111100, which sets motion (bit 5),
          // tamper (4), panic (3) and low battery (2). A digit 8 or 9 makes Convert throw
          // FormatException, which drops the reading.
          int payload = Convert.ToInt32(t.Payload,8);
          // motion
          if ((payload & (1 << 5)) > 0)
          {
            t.Motion = true;
          }

          // tamper
          if ((payload & (1 << 4)) > 0)
          {
            t.Tamper = true;
          }

          // panic
          if ((payload & (1 << 3)) > 0)
          {
            t.Panic = true;
          }

          // low batt
          if ((payload & (1 << 2)) > 0)
          {
            t.LowBattery = true;
          }
        }
        catch (FormatException) { return 0; }
      }
      return 1;
    }

    /// <summary>
    /// parse II-B tag
    /// </summary>
    private long parseTag02B(TagEvent t)
    {
      t.TreatCode = "02B";

      // check for low batt or motion flags
      if (t.Payload.Length >= 2)
      {
        try
        {
          // Octal as in 02A, but only bit 2 (motion) and bit 0 (low battery) are read; for
          // example, 05 sets both.
          int payload = Convert.ToInt32(t.Payload,8);
          // motion
          if ((payload & (1 << 2)) > 0)
          {
            t.Motion = true;
          }

          // low batt
          if ((payload & (1 << 0)) > 0)
          {
            t.LowBattery = true;
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse II-C tag
    /// </summary>
    private long parseTag02C(TagEvent t)
    {
      t.TreatCode = "02C";

      // check for low batt flag
      // req for tempfolding SSI & TStat
      if (t.Payload.Length >= 2)
      {
        try
        {
          // Only bit 0 is read, so 01 sets low battery; a single-digit payload is ignored.
          int payload = Convert.ToInt32(t.Payload,8);
          // low batt
          if ((payload & (1 << 0)) > 0)
          {
            t.LowBattery = true;
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse II-D tag
    /// </summary>
    private long parseTag02D(TagEvent t)
    {
      t.TreatCode = "02D";
      if (t.Payload.Length >= 2)
      {
        try
        {
          // Bits 2, 1 and 0 give motion, tamper and low battery; for example, octal 06 sets motion
          // and tamper.
          int payload = Convert.ToInt32(t.Payload,8);
          // motion
          if ((payload & (1 << 2)) > 0)
          {
            t.Motion = true;
          }
          // tamper
          if ((payload & (1 << 1)) > 0)
          {
            t.Tamper = true;
          }
          // low batt
          if ((payload & (1 << 0)) > 0)
          {
            t.LowBattery = true;
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse II-E tag
    /// </summary>
    private long parseTag02E(TagEvent t)
    {
      // II SignPost
      t.TreatCode = "02E";
      if (t.Payload.Length >= 2)
      {
        try
        {
          // Unlike the other 02 types, this payload is read as decimal: 0 to 72 is a signpost
          // number, 73, 74, 75 and 77 each set one flag, and any other value sets nothing.
          int payload = Int32.Parse(t.Payload);

          // signpost
          if (payload >= 0 && payload <= 72)
          {
            t.SignPost = payload;
          }
          // motion
          else if (payload == 73)
          {
            t.Motion = true;
          }
          // tamper
          else if (payload == 74)
          {
            t.Tamper = true;
          }
          // panic
          else if (payload == 75)
          {
            t.Panic = true;
          }
          // low batt
          else if (payload == 77)    // OCT
          {
            t.LowBattery = true;
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    ///  parse IV-A 
    /// </summary>
    private long parseTag04A(TagEvent t)
    {
      t.TreatCode = "04A";
      if (t.Payload.Length >= 3)
      {
        try
        {
          // A three-digit octal payload is at most 777, which is 511. 0 to 495 is a signpost, 496
          // (octal 760) is clear, and values above 496 carry flags in the low four bits; for
          // example, 767 is 503, low bits 0111, giving motion, low battery and panic.
          int payload = Convert.ToInt32(t.Payload,8);
          if (payload >= 0 && payload <= 495)
          {
            t.SignPost = payload;
          }
          // clear indicator
          else if (payload == 496)
          {
            t.Clear = true;
          }
          // check for tamper
          else 
          {
            // tamper
            if ((payload & (1 << 3)) > 0)
            {
              t.Tamper = true;
            }

            // motion
            if ((payload & (1 << 2)) > 0)
            {
              t.Motion = true;
            }

            // low batt
            if ((payload & (1 << 1)) > 0)
            {
              t.LowBattery = true;
            }

            // panic
            if ((payload & (1 << 0)) > 0)
            {
              t.Panic = true;
            }
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse IV-C Tag
    /// </summary>
    private long parseTag04C(TagEvent t)
    {
      t.TreatCode = "04C";
      if (t.Payload.Length >= 3)
      {
        try
        {
          // Same layout as 04A, with bit 0 meaning door instead of panic; for example, 761 (497)
          // sets only door.
          int payload = Convert.ToInt32(t.Payload,8);
          if (payload >= 0 && payload <= 495)
          {
            t.SignPost = payload;
          }
          else if (payload == 496)
          {
            t.Clear = true; 
          }
          // check for tamper
          else
          {
            // tamper
            if ((payload & (1 << 3)) > 0)
            {
              t.Tamper = true;
            }

            // motion
            if ((payload & (1 << 2)) > 0)
            {
              t.Motion = true;
            }

            // low batt
            if ((payload & (1 << 1)) > 0)
            {
              t.LowBattery = true;
            }

            // door
            if ((payload & (1 << 0)) > 0)
            {
              t.Door = true;
            }
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse IV-D Tag
    /// </summary>
    private long parseTag04D(TagEvent t)
    {
      t.TreatCode = "04D";
      if (t.Payload.Length >= 3)
      {
        try
        {
          int payload = Convert.ToInt32(t.Payload,8);
          // Octal 400 (256) and above carry the high part: 412 is 266, 266 & 255 is 10, shifted to
          // 160. Below 256, the low four bits are flags and the upper bits give LowTemp 0 to 15;
          // for example, 123 is 83, giving LowTemp 5 with low battery and panic.
          if (payload >= 256)
          {
            t.HighTemp = (payload & 255) << 4;
          }
          else
          {
            t.Tamper = (payload & (1 << 3)) > 0;
            t.Motion = (payload & (1 << 2)) > 0;
            t.LowBattery = (payload & (1 << 1)) > 0;
            t.Panic = (payload & (1 << 0)) > 0;
            t.LowTemp = (payload >> 4);
          }
        }
        catch (FormatException) { return 0; }
      }
      return 1;
    }

    /// <summary>
    /// parse IV-E tag
    /// </summary>
    private long parseTag04E(TagEvent t)
    {
      // pressure + battery + tamper
      t.TreatCode = "04E";
      if (t.Payload.Length >= 3)
      {
        try
        {
          int payload = Convert.ToInt32(t.Payload,8);
          // Same split as 04D, for pressure; -1 marks the half this reading does not carry, and
          // only bits 3 and 1 are read as flags.
          if (payload >= 256)
          {
            t.HighPressure = (payload & 255) << 4;
            t.LowPressure = -1;
          }
          else
          {
            t.SensorLowBattery = (payload & (1 << 3)) > 0;
            t.LowBattery = (payload & (1 << 1)) > 0;
            t.HighPressure = -1;
            t.LowPressure = (payload >> 4);
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse IV-F tag
    /// </summary>
    private long parseTag04F(TagEvent t)
    {
      // humidity sensor + battery+ temperature
      // SHT75

      t.TreatCode = "04F";
      if (t.Payload.Length >= 3)
      {
        try
        {
          int payload = Convert.ToInt32(t.Payload,8);
          // Four bands by value: below 128, HighHum is the payload doubled; 128 to 255 give LowHum
          // from bit 6 and HighTemp from the low six bits shifted by 6, so 310 (200) gives LowHum
          // 1 and HighTemp 512; 256 to 383 give LowTemp from bits 1 to 6; higher values carry only
          // the low-battery bit.
          if (payload < 128)
          {
            t.HighHum = (payload << 1);
          }
          else if (payload < 256)
          {
            t.LowHum = ((payload & (1 << 6)) >> 6);
            t.HighTemp = ((payload & 0x3F) << 6);
          }
          else if (payload < 384)
          {
            t.LowTemp = ((payload & (0x3F << 1)) >> 1);
          }
          else
          {
            t.LowBattery = (payload & (1 << 2)) > 0;
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse IV-I Tag
    /// </summary>
    private long parseTag04I(TagEvent t)
    {
      // dry contact + battery + motion + tamper
      t.TreatCode = "04I";
      if (t.Payload.Length >= 3)
      {
        try
        {
          int payload = Convert.ToInt32(t.Payload,8);
          // Same layout as 04A, with bit 0 meaning dry contact.
          if (payload >= 0 && payload <= 495)
          {
            t.SignPost = payload;
          }
          else if (payload == 496)
          {
            t.Clear = true; 
          }
          // check for tamper
          else
          {
            // tamper
            if ((payload & (1 << 3)) > 0)
            {
              t.Tamper = true;
            }

            // motion
            if ((payload & (1 << 2)) > 0)
            {
              t.Motion = true;
            }

            // low batt
            if ((payload & (1 << 1)) > 0)
            {
              t.LowBattery = true;
            }

            // dry contact
            if ((payload & (1 << 0)) > 0)
            {
              t.DryContact = true;
            }
          }
        }
        catch (FormatException) { return 0; }
      }

      return 1;
    }

    /// <summary>
    /// parse IV-H Tag
    /// </summary>
    private long parseTag04H(TagEvent t)
    {
        t.TreatCode = "04H";
        if (t.Payload.Length >= 3)
        {
            try
            {
                int payload = Convert.ToInt32(t.Payload, 8);
                // Below 128, HighSignPost is the payload shifted left 7, so 001 gives 128; 128 to
                // 383 keep only the low seven bits, so 205 (133) gives LowSignPost 5; 384 (octal
                // 600) is clear, and higher values carry flags in the low four bits.
                if (payload < 128)
                {
                    t.HighSignPost = payload << 7;
                }
                else if (payload < 384)
                {
                    t.LowSignPost = payload & 127;
                }
                // clear indicator
                else if (payload == 384)
                {
                    t.Clear = true;
                }
                // check for tamper
                else
                {
                    // Panic
                    t.Panic = (payload & (1 << 0)) > 0;

                    // low batt
                    t.LowBattery = (payload & (1 << 1)) > 0;

                    // motion
                    t.Motion = (payload & (1 << 2)) > 0;

                    // tamper
                    t.Tamper = (payload & (1 << 3)) > 0;
                }
            }
            catch (FormatException) { return 0; }
        }

        return 1;
    }

    /// <summary>
    /// Parse IV-J
    /// </summary>
    private long parseTag04J(TagEvent t)
    {
        // SignPost + DryContact+Motion+Tamper (12)
        // SignPost + Door+Motion+Tamper (0)
        // SignPost + FluidDisconnect+Fluid+Tamper (12)
        // SignPost + Motion+Tamper+Button (6Sec)
        t.TreatCode = "04J";

        if (t.Payload.Length >= 3)
        {
            try
            {
                // The value picks a sub-type by range and may rewrite TreatCode to the matching
                // type; for example, 725 is 469, which falls in 464 to 479, so it becomes 04C with
                // low bits 0101 setting door and motion. 480 to 495 keep 04J, and values above 511
                // set nothing.
                int payload = Convert.ToInt32(t.Payload, 8);

                // 432 - 447 carry no data
                if (payload < 432 || payload > 447)
                {
                    // 0 - 431 (SignPost)
                    if (payload < 432)
                    {
                        t.SignPost = payload;
                    }
                    // 448 - 463 (Clear + DryContact + Motion + Tamper)
                    else if (payload >= 448 && payload <= 463)
                    {
                        t.TreatCode = "04I";
                        if (payload == 448)
                        {
                            t.Clear = true;
                        }
                        else
                        {
                            t.Tamper = (payload & (1 << 3)) > 0;
                            t.Motion = (payload & (1 << 2)) > 0;
                            t.LowBattery = (payload & (1 << 1)) > 0;
                            t.DryContact = (payload & (1 << 0)) > 0;
                        }
                    }
                    // 464 - 479 (Clear + Door + Motion + Tamper)
                    else if (payload >= 464 && payload <= 479)
                    {
                        t.TreatCode = "04C";
                        if (payload == 464)
                        {
                            t.Clear = true;
                        }
                        else
                        {
                            t.Tamper = (payload & (1 << 3)) > 0;
                            t.Motion = (payload & (1 << 2)) > 0;
                            t.LowBattery = (payload & (1 << 1)) > 0;
                            t.Door = (payload & (1 << 0)) > 0;
                        }
                    }
                    // 480 - 495 (Clear + FluidDisconnect + Fluid + Tamper)
                    else if (payload >= 480 && payload <= 495)
                    {
                        if (payload == 480)
                        {
                            t.Clear = true;
                        }
                        else
                        {
                            t.Tamper = (payload & (1 << 3)) > 0;
                            t.FluidDisconnect = (payload & (1 << 2)) > 0;
                            t.LowBattery = (payload & (1 << 1)) > 0;
                            t.Fluid = (payload & (1 << 0)) > 0;
                        }
                    }
                    // 496 - 511 (Clear + Motion + Tamper + Button)
                    else if (payload >= 496 && payload <= 511)
                    {
                        t.TreatCode = "04A";
                        if (payload == 496)
                        {
                            t.Clear = true;
                        }
                        else
                        {
                            t.Tamper = (payload & (1 << 3)) > 0;
                            t.Motion = (payload & (1 << 2)) > 0;
                            t.LowBattery = (payload & (1 << 1)) > 0;
                            t.Panic = (payload & (1 << 0)) > 0;
                        }
                    }
                }
            }
            catch (FormatException) { return 0; }
        }
        return 1;
    }

    /// <summary>
    /// map voltage to a percent: linear from 5000 mV (empty) to 6800 mV (full), so 6755 mV is 97
    /// </summary>
    private int getVoltagePercent(int mv)
    {
      // Integer division truncates, and results outside 0 to 100 are clamped; for example, 4000 mV
      // gives 0 and 7000 mV gives 100.
      int pct = (mv - 5000) * 100 / 1800;
      return Math.Max(0, Math.Min(100, pct));
    }
  }
}
