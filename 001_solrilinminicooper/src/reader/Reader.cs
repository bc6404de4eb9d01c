using System;

namespace solrilin.minicooper.reader {

  /// <summary>
  /// Wraps one RFID reader device: picks the serial or network transport from a ReaderInfo, sends
  /// CR-terminated text commands and parses the replies into the ReaderStatus set through
  /// setReaderStatus. setReaderStatus must be called before setCurrentDevice, disconnect, any send
  /// or read, or any parse, because those dereference _readerStatus without a null check.
  /// </summary>
  public class Reader {

    // Fields
    private RFDevice _currentDevice = null;
    private RFReaderCollection _devices = null;
    private ReaderInfo _currentReaderInfo = null;
    private ReaderStatus _readerStatus = null;
    private short _rangeSetting;          // 0 - 8, 0 means no change, entire range is 1-8
    private string _readerFamily;         // Which family of Mini reader we are, M,D,J

    // Accessors
    public string ReaderFamily {
      get { return _readerFamily; }
      set { _readerFamily = value; }
    }

    /// <summary>
    /// True from the moment a device exists and has left the stopped and unknown states, including
    /// while it is still starting; CanTalk is the stricter test used before any I/O.
    /// </summary>
    public bool IsOpen {
      get {
        if (_currentDevice==null) {
          return false;
        }
        if (_currentDevice.State==DeviceState.stopped ||
          _currentDevice.State==DeviceState.unknown)
        {
          return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Every send and read goes through this gate and returns 0 when it is false, so commands
    /// issued while the device is starting are dropped rather than queued.
    /// </summary>
    public bool CanTalk {
      get {
        if (_currentDevice==null) {
          return false;
        }
        if (_currentDevice.State==DeviceState.stopped ||
          _currentDevice.State==DeviceState.unknown ||
          _currentDevice.State==DeviceState.starting)
        {
          return false;
        }
        return true;
      }
    }

    public bool Active {
      get {
        if (_currentDevice==null) {
          return false;
        }
        if (_currentDevice.State==DeviceState.active) {
          return true;
        }
        return false;
      }
    }

    public RFReaderCollection Devices { get { return _devices; } }
    public RFDevice CurrentDevice { get { return _currentDevice; } }

    /// <summary>
    /// Values outside 1-8 are ignored without error, so the setter can never store 0 or a negative
    /// value; the field is 0 only until a valid value is assigned, and setup() then sends "R,0".
    /// </summary>
    public short Range {
      get { return _rangeSetting; }
      set {
        if (value>0 && value<=8) {
          _rangeSetting = value;
        }
      }
    }

    // Methods
    public Reader(string readerFamily) {
      _readerFamily = readerFamily;
    }

    public void setReaderInfo(ReaderInfo info) {
      _currentReaderInfo = info;
    }

    public void setReaderStatus(ReaderStatus status) {
      _readerStatus = status;
    }

    /// <summary>
    /// A null ReaderInfo leaves the current device untouched. A DeviceType with no case below also
    /// leaves the previous device in place, yet the status is still reset and renamed.
    /// </summary>
    public void setCurrentDevice(ReaderInfo ri) {
      if (ri==null) {
        return;
      }
      switch (ri.DeviceType) {
        // Every Bluetooth stack gets baud rate 0, while wired serial uses 115200 and PCMCIA uses
        // 38400.
        case DeviceType.bluetooth:
          switch (ri.StackType) {
            case StackType.Microsoft:
              // With a device address the reader is reached over a Bluetooth socket, otherwise
              // through the stack's virtual serial port.
              if (ri.BdAddr!=null) {
                _currentDevice = new solrilin.minicooper.readerwm.BluetoothReader(ri);
              }
              else {
                _currentDevice = new SerialReader(ri, 0);
              }
              break;
            case StackType.Widcomm:
              _currentDevice = new SerialReader(ri, 0);
              break;
            default:
              _currentDevice = new SerialReader(ri, 0);
              break;
          }
          break;
        case DeviceType.serial:
          _currentDevice = new SerialReader(ri, 115200);
          break;
        case DeviceType.pcmcia:
          _currentDevice = new SerialReader(ri, 38400);
          break;
        case DeviceType.network:
          _currentDevice = new NetworkReader(ri);
          break;
      }
      // Clears all parsed fields from the previous reader before the new name is recorded, so
      // version and address data never carry over between devices.
      _readerStatus.reset();
      _readerStatus.ReaderName = ri.Name;
    }

    /// <summary>
    /// Returns false when no device is open. The name and address comparisons ignore case, and
    /// Bluetooth addresses are compared byte by byte. The last group treats one side having a
    /// Bluetooth address and the other not as different readers.
    /// </summary>
    public bool isSameReader(ReaderInfo ri) {
      bool same = true;

      if ((_currentDevice==null) ||
          (!_currentDevice.Name.Equals(ri.Name, StringComparison.InvariantCultureIgnoreCase)) ||
          (!_currentDevice.Address.Equals(ri.Address, StringComparison.InvariantCultureIgnoreCase)) ||
          (_currentDevice.DeviceType!=ri.DeviceType) ||
          ((_currentDevice.BdAddr!=null && ri.BdAddr!=null && BitConverter.ToString(_currentDevice.BdAddr)!=BitConverter.ToString(ri.BdAddr)) ||
          (_currentDevice.BdAddr!=null && ri.BdAddr==null) ||
          (_currentDevice.BdAddr==null && ri.BdAddr!=null)))
      {
        same = false;
      }
      return same;
    }

    /// <summary>
    /// Returns 0 without opening anything when no device has been chosen; any other value comes
    /// straight from the device's open().
    /// </summary>
    public long connect() {
      long res = 0;

      if (_currentDevice==null) {
        return res;
      }
      res = _currentDevice.open();
      return res;
    }

    /// <summary>
    /// Marks the status offline whatever close() returns.
    /// </summary>
    public long disconnect() {
      long res = 0;

      if (_currentDevice==null) {
        return res;
      }
      res = _currentDevice.close();
      _readerStatus.Online = false;
      return res;
    }

    /// <summary>
    /// The order of these steps matters: the module is switched off with "M,0" first, which also
    /// moves the state to started, then range and discover mode are set while it is idle. Each
    /// write is followed by a 200 ms pause. resume() relies on "S,1" having been sent here.
    /// </summary>
    public long setup() {
      if (!CanTalk) {
        return 0;
      }
      this.sendLineCR("M,0", 200);                  // Turn off module
      this.sendLineCR("R," + Range, 200);           // Set tag read range
      this.sendLineCR("S,1", 200);                  // Start 'discover' tags processing mode
      this.sendLineCR("O,0,256,0,0", 200);          // Disable output by default
      return 1;
    }

    /// <summary>
    /// Tries the whole query set at most twice and stops after the first pass that yields any
    /// reply. The result is a bit mask: 1 means DSP version, 2 version, 4 MAC address, 8 Ubicom
    /// version and 16 model. For example, 0x1D means everything except the V/J version was parsed.
    /// </summary>
    public long getVersion() {
      long res = 0;

      if (!CanTalk) {
        return res;
      }
      for (int i=0; i<2; i++) {
        // Readers in the JP region are queried with "J" instead of "V"; both replies are handled
        // by parseVersion.
        if (System.Globalization.RegionInfo.CurrentRegion.Name.Equals("JP", StringComparison.InvariantCultureIgnoreCase)) {
          this.sendLineCR("J", 200);
        }
        else {
          this.sendLineCR("V", 200);
        }
        this.sendLineCR("VV", 200);                 // Read DSP version
        this.sendLineCR("YB", 200);                 // Read ubicom MAC address
        this.sendLineCR(":ver", 200);               // Ubicom version
        this.sendLineCR(":get,model", 200);         // Ubicom model name
        string rx = "";
        // Keeps reading until readLine returns 0 or less, so each pass ends only after a read that
        // waits up to 5000 ms for data.
        while (this.readLine(ref rx, 5000)>0) {
          // Expect DSP version information back which starts with "VV,"
          if (rx.StartsWith("VV,") && parseDspVersion(rx)>0) {
            res |= 1;
          }
          // Expect version information back which starts with "V,"
          else if (rx.StartsWith("V,") && parseVersion(rx)>0) {
            res |= 2;
          }
          // Expect MAC address information back in format "=,YB,NAME,0030,ET5-106C8B,123456C8B,1,Override"
          else if (rx.StartsWith("=,YB,") && parseMac(rx)>0) {
            res |= 4;
          }
          // Expect Ubicom firmware version back in format "=,ver,M310,920,Ubicom_08_06_02_25_06_26"
          else if (rx.StartsWith("=,ver,") && parseUbicomVersion(rx)>0) {
            res |= 8;
          }
          // Expect model name back in format "=,get,model,<model name>"
          else if (rx.StartsWith("=,get,model,") && parseModelName(rx)>0) {
            res |= 16;
          }
        }
        if (res>0) {
          break;
        }
      }
      return res;
    }

    public long resume() {
      long res = 0;
      if (!CanTalk) {
        return res;
      }
      // Restart reader, if locked in manual mode 0, 
      // otherwise interface had to restart if so inclined.
      // Note: Make sure driver is set to mode 2 auto simple (S,1) before doing this.
      if ((_readerFamily==null)||(_readerFamily=="")||(_readerFamily=="M")) {
        res = this.sendLineCR("M,433", 400);
      }
      else if (_readerFamily=="J") {
        res = this.sendLineCR("M,40", 400);
      }
      else if (_readerFamily=="D") {
        res = this.sendLineCR("M,20", 400);
      }
      if (res>0) {
        // Only a successful write marks the device active; any positive write result is reported
        // to the caller as 1.
        _currentDevice.State = DeviceState.active;
        return 1;
      }
      return res;
    }

    public long sendLineCR(string data) {
      long res = 0;

      if (!CanTalk) {
        return res;
      }
      // Sending "M,0" (module off) is the one command that changes local state: it moves the
      // device to started so the status reflects that reading has stopped.
      if (data=="M,0") {
        _currentDevice.State = DeviceState.started;
      }
      // The reader expects every command to end with a carriage return.
      data += (char)13;
      res = _currentDevice.write(data);
      // Any negative result from the device marks the reader offline; a result of 0 does not.
      if (res<0) {
        _readerStatus.Online = false;
      }
      return res;
    }

    /// <summary>
    /// Same as the single-argument overload, plus a sleep after the write so the reader has time to
    /// process the command before the next one. A pause of 0 or less skips the sleep.
    /// </summary>
    public long sendLineCR(string data, int pause) {
      long res = 0;

      if (!CanTalk) {
        return res;
      }
      if (data=="M,0") {
        _currentDevice.State = DeviceState.started;
      }
      data += (char)13;
      res = _currentDevice.write(data);
      if (res<0) {
        _readerStatus.Online = false;
      }
      if (pause>0) {
        System.Threading.Thread.Sleep(pause);
      }
      return res;
    }

    public long readLine(ref string data, int timeo) {
      long res = 0;

      if (!CanTalk) {
        return 0;
      }
      res = _currentDevice.readLine(ref data, timeo);
      if (res<0) {
        _readerStatus.Online = false;
      }
      return res;
    }

    public long read(ref string data, int length, int timeo) {
      long res = 0;

      if (!CanTalk) {
        return 0;
      }
      res = _currentDevice.read(ref data, length, timeo);
      if (res<0) {
        _readerStatus.Online = false;
      }
      return res;
    }

    public long readExisting() {
      long res = 0;

      if (!CanTalk) {
        return 0;
      }
      res = _currentDevice.readExisting();
      if (res<0) {
        _readerStatus.Online = false;
      }
      return res;
    }

    // Parsing
    // Look for valid V or J type ID
    // Example "V,Module,M,3.0c,DSP_?MHz,L"
    // Begins with V or J type ID
    // then comma then product name 
    // then comma then product version(major.minor)
    // zero or 
    // more characters follow the second comma terminator(optional not parsed here)
    public long parseVersion(string data) {
      string token;
      int prev = 0;
      int curr = 0;

      // get first token
      if ((curr = data.IndexOf(",", prev)) >= 0) {
        token = data.Substring(prev, curr-prev);
        // A match anywhere in the first field is enough, so a "VV" field also passes this test.
        if (token.IndexOf("V")>=0 || token.IndexOf("J")>=0) {
          prev = curr + 1;
          // get second token
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            _readerStatus.ProductName = data.Substring(prev, curr-prev);
            prev = curr + 1;
            // get third token (note: expect more after this for RP-2000 versions)
            if ((curr = data.IndexOf(",", prev)) >= 0) {
              _readerStatus.Version = data.Substring(prev, curr-prev).Trim();
              return 1;
            }
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// Expects "VV,version,dspfield[,freq]". "DSP_" and anything before it are removed from the
    /// third field; for example, "DSP_40MHz" becomes "40MHz". The fourth field keeps only the text
    /// after its first underscore.
    /// </summary>
    public long parseDspVersion(string data) {
      int prev = 0;
      int curr = 0;
      string token;

      // get first token
      if ((curr = data.IndexOf(",", prev)) >= 0) {
        token = data.Substring(prev, curr-prev);
        if (token.IndexOf("VV")>=0) {
          prev = curr + 1;
          // get second token
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            // Overwrites any Version already set by parseVersion when both replies arrive in the
            // same pass.
            _readerStatus.Version = data.Substring(prev, curr-prev);
            prev = curr + 1;
            // get third token - if present
            if ((curr = data.IndexOf(",", prev)) >= 0) {
              _readerStatus.DspVersion = data.Substring(prev, curr-prev).Trim();
              if (_readerStatus.DspVersion.Length>0) {
                int i = _readerStatus.DspVersion.IndexOf("DSP_");
                if (i>=0) {
                  i = i + 4;
                  _readerStatus.DspVersion =
                    (i<_readerStatus.DspVersion.Length)?_readerStatus.DspVersion.Substring(i):"";
                }
              }
              prev = curr + 1;
              if (prev<data.Length) {
                // Frequency is set only when it is still empty; when it is already set and
                // trailing text is present, the method returns 0 even though Version and
                // DspVersion were updated.
                if (_readerStatus.Frequency.Length==0) {
                  _readerStatus.Frequency = data.Substring(prev).Trim();
                  if (_readerStatus.Frequency.Length>0) {
                    int i = _readerStatus.Frequency.IndexOf("_");
                    if (i>=0) {
                      i++;    // advance the char
                    }
                    // A frequency field with no underscore is kept whole; one ending in an
                    // underscore becomes empty.
                    _readerStatus.Frequency = (i>=0 && i<_readerStatus.Frequency.Length)?
                      _readerStatus.Frequency.Substring(i):"";
                  }
                  return 1;
                }
              }
              else {
                return 1;
              }
            }
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// From "=,YB,NAME,0030,ET5-106C8B,...", the name is "NAME", the second field is skipped and
    /// the MAC is "ET5-106C8B". The MAC is also taken when it is the last field with no trailing
    /// comma.
    /// </summary>
    public long parseMac(string data) {
      int prev = 0;
      int curr = 0;
      string token = "";

      // Expect MAC address information back in format "=,YB,NAME,0030,ET5-106C8B,123456C8B,1,Override"
      if ((curr = data.IndexOf("=,YB,", prev)) >= 0) {
        prev = curr + 5;
        // get reader name
        if ((curr = data.IndexOf(",", prev)) >= 0) {
          token = data.Substring(prev, curr-prev);
          prev = curr + 1;
          // get ports, ignore for now
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            prev = curr + 1;
            // get MAC
            if ((curr = data.IndexOf(",", prev))>=0) {
              _readerStatus.MacAddress = data.Substring(prev, curr-prev);
            } else if (prev<data.Length) {
              _readerStatus.MacAddress = data.Substring(prev);
            }
            // A non-empty name from the reply renames the open device as well as the status, so a
            // later isSameReader compares against this name.
            if (token.Length>0) {
              _readerStatus.ReaderName = token;
              _currentDevice.Name = token;
            }
            return 1;
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// Only "DD," replies with exactly 4 or 6 commas in the whole line are parsed; other replies
    /// change nothing. The method returns 1 only for the 4-comma form. Int32.Parse throws on a
    /// non-numeric field, and this method does not catch it.
    /// </summary>
    public long parseDiagnostic(string data) {
      int prev = 0;
      int curr = 0;
      string token = "";

      // tag action limit, tag reads
      if ((curr = data.IndexOf("DD,", prev)) >= 0) {
        prev = curr + 3;
        int commaCount = 0;
        for (int i=0; i<data.Length; i++) {
          if (data[i]==',') {
            commaCount++;
          }
        }
        if (commaCount==4) {
          int a,b;
          a = b = 0;
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            token = data.Substring(prev, curr-prev);
            prev = curr + 1;
            _readerStatus.NoiseA = Int32.Parse(token);
          }
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            token = data.Substring(prev, curr-prev);
            prev = curr + 1;
            _readerStatus.EventsA = Int32.Parse(token);
          }
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            token = data.Substring(prev, curr-prev);
            prev = curr + 1;
            a = Int32.Parse(token);
            // The last value runs to the end of the line; a=3 and b=4 gives 75.
            token = data.Substring(prev, data.Length - prev);
            b = Int32.Parse(token);
            _readerStatus.TagUse = (int)((float)a/(float)b*100);
            return 1;
          }
        }
        else if (commaCount==6) {
          int a,b;
          a = b = 0;
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            token = data.Substring(prev, curr-prev);
            prev = curr + 1;
            _readerStatus.NoiseA = Int32.Parse(token);
          }
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            token = data.Substring(prev, curr-prev);
            prev = curr + 1;
            _readerStatus.NoiseB = Int32.Parse(token);
          }
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            token = data.Substring(prev, curr-prev);
            prev = curr + 1;
            _readerStatus.EventsA = Int32.Parse(token);
          }
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            token = data.Substring(prev, curr-prev);
            prev = curr + 1;
            _readerStatus.EventsB = Int32.Parse(token);
          }
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            token = data.Substring(prev, curr-prev);
            prev = curr + 1;
            a = Int32.Parse(token);
            // The last value runs to the end of the line. In float arithmetic a=3 and b=4 gives
            // 75.
            token = data.Substring(prev, data.Length - prev);
            b = Int32.Parse(token);
            _readerStatus.TagUse = (int)((float)a/(float)b*100);
          }
        }
      }
      return 0;
    }

    /// <summary>
    /// With "=,ver,M310,920,Ubicom_08_06_02_25_06_26", the first field is skipped, Frequency is
    /// taken from "920" starting at the index from getDigitSuffix, and UbicomVersion becomes
    /// "08_06_02_25_06_26". The method returns 0 unless something follows the third comma.
    /// </summary>
    public long parseUbicomVersion(string data) {
      int prev = 0;
      int curr = 0;

      if ((curr = data.IndexOf("=,ver,", prev)) >= 0) {
        prev = curr + 6;
        // ver - XxXx  - RP2000 comes back with value "module" instead
        if ((curr = data.IndexOf(",", prev)) >= 0) {
          prev = curr + 1;
          if ((curr = data.IndexOf(",", prev)) >= 0) {
            // Work with the RP500 firmware naming convention
            _readerStatus.Frequency = data.Substring(prev, curr-prev).Trim();
            if (_readerStatus.Frequency.Length>0) {
              int i = solrilin.minicooper.util.Validation.getDigitSuffix(_readerStatus.Frequency);
              _readerStatus.Frequency = (i>=0)?_readerStatus.Frequency.Substring(i):"";
            }
            prev = curr + 1;
            if (prev<data.Length) {
              _readerStatus.UbicomVersion = data.Substring(prev).Trim();
              if (_readerStatus.UbicomVersion.Length>0) {
                int i = _readerStatus.UbicomVersion.IndexOf("Ubicom_");
                if (i>=0) {
                  i += 7;   // point past header and underscore to the version data/value
                }
                // A version without the "Ubicom_" header becomes empty rather than being kept
                // whole.
                _readerStatus.UbicomVersion = (i>=0 && i<_readerStatus.UbicomVersion.Length)?
                  _readerStatus.UbicomVersion.Substring(i):"";
              }
              return 1;
            }
          }
        }
      }
      return 0;
    }

    public long parseModelName(string data) {
      int prev = 0;
      int curr = 0;

      // A match with nothing after the prefix still returns 1 but leaves ModelName unchanged.
      if ((curr = data.IndexOf("=,get,model,", prev)) >= 0) {
        prev = curr + 12;
        if (prev<data.Length) {
          _readerStatus.ModelName = data.Substring(prev);
        }
        return 1;
      }
      return 0;
    }

    // Other processing
    public long refreshReaderList() {
      long count = 0;

      // Clear existing readers collection
      if (_devices==null) {
        _devices = new RFReaderCollection();
      }
      else {
        _devices.Clear();
      }

      // Sector 1: Serial, comm port enum
      long serialCount;
      if ((serialCount=findSerialDevices())>0) {
        count = (count>=0)?count+serialCount:serialCount;
      }
      else {
        count = (count>=0)?count:serialCount;
      }
      return count;
    }

    /// <summary>
    /// Builds one ReaderInfo for each string value under SERIALCOMM. The per-stack lookup tables
    /// are filled first so that each port can be tagged with its device type and name, and they are
    /// cleared afterwards. Any registry exception is swallowed and the count reached so far is
    /// returned.
    /// </summary>
    private long findSerialDevices() {
      long count = 0;
      Microsoft.Win32.RegistryKey regCommMap = null;

      //[HKEY_LOCAL_MACHINE\HARDWARE\DEVICEMAP\SERIALCOMM]
      //"COM5"="Serial0"                <-- built in serial device
      //"COM20"="BTHModem Virtual Serial Port (COM20)"
      //"COM7"="1949 - Widcomm BTConfig Serial Port (COM7)"

      System.Collections.Hashtable pcmciaPorts = null;
      System.Collections.Hashtable msPorts = null;
      System.Collections.Hashtable widcommPorts = null;
      System.Collections.Hashtable toshibaPorts = null;
      searchPcmciaDevice(ref pcmciaPorts);
      searchMicrosoftStack(ref msPorts);
      searchWidcommStack(ref widcommPorts);
      searchToshibaStack(ref toshibaPorts);

      try {
        if ((regCommMap = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("HARDWARE\\DEVICEMAP\\SERIALCOMM"))!=null) {
          foreach (string valueName in regCommMap.GetValueNames()) {
            if (regCommMap.GetValueKind(valueName)==Microsoft.Win32.RegistryValueKind.String) {
              string devName = "";
              string port = "";
              port = (string)regCommMap.GetValue(valueName);
              // Trim trailing invalid com port characters
              port = trimInvalidCommChars(port);
              if (port!=null && port.Length>0) {
                // Otherwise, proceed checking for device type
                System.Collections.Hashtable ports = null;
                StackType stackType = StackType.unknown;
                DeviceType devType = DeviceType.serial;
                solrilin.minicooper.readerxp.BthPort bthPort = null;
                // The registry value name, not its data, decides the stack, and the first matching
                // substring wins.
                string valueLwr = valueName.ToLower();
                // Check for the "Microsoft Bluetooth Stack Virtual Serial Port"
                // followups checked first because they're more specific/restrictive
                // in what they allow
                if (valueLwr.IndexOf("bthmodem")>=0) {
                  ports = msPorts;
                  stackType = StackType.Microsoft;
                  devType = DeviceType.bluetooth;
                }
                // Check for the "Widcomm Bluetooth Serial Port (Standard Windows COM port drivers)"
                else if (valueLwr.IndexOf("widcomm")>=0) {
                  ports = widcommPorts;
                  stackType = StackType.Widcomm;
                  devType = DeviceType.bluetooth;
                }
                // Check for the Toshiba COM port
                else if (valueLwr.IndexOf("tosporte")>=0) {
                  ports = toshibaPorts;
                  stackType = StackType.Toshiba;
                  devType = DeviceType.bluetooth;
                }
                // Check for the Serial/CF COM port
                else if (valueLwr.IndexOf("serial")>=0) {
                  ports = pcmciaPorts;
                }
                // The tables are keyed by the port string's hash, so the stored PortName is
                // compared as well to guard against hash collisions.
                if (ports!=null && ports.ContainsKey(port.GetHashCode())) {
                  bthPort = (solrilin.minicooper.readerxp.BthPort)ports[port.GetHashCode()];
                  // A "serial" entry found in the PCMCIA table becomes a pcmcia device; Bluetooth
                  // entries keep their type.
                  if (devType==DeviceType.serial) {
                    devType = DeviceType.pcmcia;
                  }
                  if (bthPort!=null && bthPort.PortName==port) {
                    devName = bthPort.DeviceName;
                  }
                }
                // Create a ReaderInfo for every com port found
                ReaderInfo ri = new ReaderInfo(devType, stackType, devName, null, port);
                if (ri!=null) {
                  _devices.Add(ri);
                  count++;
                }
              }
            }
          }
        }
      }
      catch {}
      finally {
        if (regCommMap!=null) {
          regCommMap.Close();
        }
        if (pcmciaPorts!=null) {
          pcmciaPorts.Clear();
        }
        if (msPorts!=null) {
          msPorts.Clear();
        }
        if (widcommPorts!=null) {
          widcommPorts.Clear();
        }
        if (toshibaPorts!=null) {
          toshibaPorts.Clear();
        }
      }
      return count;
    }

    //[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\Serial\Enum]
    //"1"="PCMCIA\CF_BUFFER\1&3EC6A7B&2&7"
    //"Count"=dword:00000001
    //"NextInstance"=dword:00000002
    //[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\PCMCIA\CF_BUFFER\1&3EC6A7B&2&7\Device Parameters]
    //"PortName"="COM3"
    //[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\BTHMODEM\Enum]
    //"0"="BTHENUM\{00001101-0000-1000-8000-00805f9b34fb}_LOCALMFG&0000\8&21aa57b8&0"
    //"Count"=dword:00000001
    //"NextInstance"=dword:00000001
    //[HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\BTHENUM\
    //  {00001101-0000-1000-8000-00805f9b34fb}_LOCALMFG&0000\8&21aa57b8&0\Device Parameters]
    //"Bluetooth_UniqueID"="0000110100001000800000805f9b34fb#0030ECC710AE_e08#{00001101-0000-1000-8000-00805f9b34fb}"
    //"PortName"="COM20"
    // Unique ID formula:
    //  idServiceClass + "#" + hexString(baMAC) + "_" + sInstance + "#" + idServiceClass
    // Supported service class formula:
    //  "{00001101-0000-1000-8000-00805f9b34fb}" + "#" + hexString(baMAC) + "_" + "e08" + "#" + "{00001101-0000-1000-8000-00805f9b34fb}"

    private long searchPcmciaDevice(ref System.Collections.Hashtable ports) {
      long count = 0;
      Microsoft.Win32.RegistryKey reg = null;
      Microsoft.Win32.RegistryKey regDev = null;

      try {
        if ((reg=Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\Serial\\Enum"))!=null && reg.ValueCount>0) {
          foreach (string valueName1 in reg.GetValueNames()) {
            if (valueName1.Length>0 && reg.GetValueKind(valueName1)==Microsoft.Win32.RegistryValueKind.String) {
              // reg query path HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\
              //   PCMCIA\CF_BUFFER\1&3BC9DBE&2&7
              string keyValue1 =  (string)reg.GetValue(valueName1);
              if (keyValue1.Length>0 && keyValue1.StartsWith("PCMCIA")) {
                // Search for the port name for this instance of the serial driver
                string path = "SYSTEM\\CurrentControlSet\\Enum\\" + keyValue1 + "\\Device Parameters";
                regDev = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
                if (regDev!=null && regDev.ValueCount>0) {
                  // Find port name
                  string portName = "";
                  string deviceName = "";
                  foreach (string valueName in regDev.GetValueNames()) {
                    if (regDev.GetValueKind(valueName)==Microsoft.Win32.RegistryValueKind.String &&
                      valueName.Equals("PortName", StringComparison.InvariantCultureIgnoreCase))
                    {
                      // Found it
                      portName = (string)regDev.GetValue(valueName);
                      if (portName.Length>0) {
                        // Find device name
                        // example: PCMCIA\CF_BUFFER\1&3EC6A7B&2&7 where CF_BUFFER is device name
                        int startLoc = 0;
                        int len = 0;
                        // The device name is the text between the first and last backslash; for
                        // "PCMCIA\CF_BUFFER\1&3EC6A7B&2&7" it is "CF_BUFFER".
                        int loc = keyValue1.IndexOf("\\");
                        int loc1 = keyValue1.LastIndexOf("\\");
                        startLoc = (loc==-1)?0:loc+1;
                        len = (loc1==-1)?keyValue1.Substring(startLoc).Length:loc1-startLoc;
                        if (len>0) {
                          deviceName = keyValue1.Substring(startLoc, len);
                        }
                      }
                    }
                  }
                  // If portName is empty, don't bother
                  if (portName.Length==0) {
                    // The key is closed here, as the continue skips the Close below.
                    regDev.Close();
                    regDev = null;
                    continue;
                  }
                  // Create the port
                  solrilin.minicooper.readerxp.BthPort port =
                    new solrilin.minicooper.readerxp.BthPort();
                  if (port!=null) {
                    port.PortName = portName;
                    port.DeviceName = deviceName;
                    if (ports==null) {
                      ports = new System.Collections.Hashtable();
                    }
                    if (ports!=null) {
                      // hashtable uses HashCodes when Get, Add, or Contains are called on it
                      ports.Add(port.PortName.GetHashCode(), port);
                    }
                  }
                  // done with this device - close its reg entry
                  regDev.Close();
                  regDev = null;
                }
              }
            }
          }
          reg.Close();
          reg = null;
        }
        count = 1;
      }
      catch (Exception) {
        count = -1;
      }
      finally {
        if (regDev!=null) {
          regDev.Close();
        }
        if (reg!=null) {
          reg.Close();
        }
      }
      return count;
    }

    /// <summary>
    /// Maps Microsoft-stack Bluetooth serial instances to their COM ports and peer addresses.
    /// Returns 1 on success and -1 on any exception.
    /// </summary>
    private long searchMicrosoftStack(ref System.Collections.Hashtable ports) {
      long count = 0;
      Microsoft.Win32.RegistryKey reg = null;
      Microsoft.Win32.RegistryKey regDev = null;

      try {
        // search services start with this 'existing Microsoft Bluetooth Stack service enumerator'
        // reg query HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\BTHMODEM\Enum
        if ((reg=Microsoft.Win32.Registry.LocalMachine.OpenSubKey("SYSTEM\\CurrentControlSet\\Services\\BTHMODEM\\Enum"))!=null && reg.ValueCount>0) {
          if (reg.ValueCount>0) {
            foreach (string valueName1 in reg.GetValueNames()) {
              if (valueName1.Length>0 && reg.GetValueKind(valueName1)==Microsoft.Win32.RegistryValueKind.String) {
                // reg query path
                // HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Enum\BTHENUM\
                // {00001101-0000-1000-8000-00805f9b34fb}_LOCALMFG&0000\8&21aa57b8&0
                string keyValue1 =  (string)reg.GetValue(valueName1);
                if (keyValue1.Length>0) {
                  // Search for the port name for this particular instance of Ms Bts service
                  string path = "SYSTEM\\CurrentControlSet\\Enum\\" + keyValue1 + "\\Device Parameters";
                  regDev = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
                  if (regDev!=null && regDev.ValueCount>0) {
                    // Find ID, PORT
                    string deviceKey = "";
                    string serviceType = "";
                    string serviceName = "";
                    string portName = "";
                    foreach (string valueName in regDev.GetValueNames()) {
                      // We're only interested in 'service class UUID' (ServiceType) and 'unique id' (ServiceName)
                      if (regDev.GetValueKind(valueName)==Microsoft.Win32.RegistryValueKind.String) {
                        if (valueName.Equals("Bluetooth_UniqueID", StringComparison.InvariantCultureIgnoreCase)) {
                          // It is the unique id
                          serviceName = (string)regDev.GetValue(valueName);
                          // Some types of Pocket PC devices have a configuration that returns another
                          // service for Bluetooth ActiveSync.  When that serivce is returned, configtest
                          // still finds this entry, but it should not be returned by this sometimes mangled key
                          // ex: serviceName=
                          // 0030ecc710ae#e08#00001101-0000-1000-8000-00805f9b34fb#0030ecc710ae#e08#
                          // 00004100-0000-1000-8000-00805f9b34fb
                          if (serviceName.Length>0) {
                            // Strip off ID and service class type
                            int uLoc = serviceName.LastIndexOf("#");
                            int idLoc = serviceName.LastIndexOf("_");
                            // Ignore issues... worst case is a zero length deviceKey and/or serviceType
                            if (uLoc!=-1 && idLoc!=-1) {
                              // When the last '#' falls after the last '_', as in the mangled form
                              // above, the device key stays empty and the entry is skipped below.
                              if (uLoc<idLoc) {
                                deviceKey = serviceName.Substring(uLoc+1, idLoc-uLoc-1);
                              }
                              idLoc++;
                              // Only move it forward if we can
                              if (idLoc<serviceName.Length) {
                                serviceType = serviceName.Substring(idLoc);
                              }
                              // Remove ID and service class type from this name and report it as our serviceName
                              serviceName = serviceName.Remove(uLoc);
                            }
                          }
                        }
                        else if (valueName.Equals("PortName", StringComparison.InvariantCultureIgnoreCase)) {
                          // Found the com port for this service
                          portName = (string)regDev.GetValue(valueName);
                        }
                      }
                    }
                    // If serviceName or deviceKey is empty do not create our port, however the service remains usable
                    // Most likely it is not paired, i.e. authenticated, so do not create the port
                    // connect() will fail ...
                    if (serviceName.Length==0 || deviceKey.Length==0 || portName.Length==0) {
                      // An entry is skipped when the key, the name or the port is missing; its
                      // key is closed first, as the continue skips the Close below.
                      regDev.Close();
                      regDev = null;
                      continue;
                    }
                    // Populate port info
                    solrilin.minicooper.readerxp.BthPort port = new solrilin.minicooper.readerxp.BthPort();
                    if (port!=null) {
                      port.DeviceKey = deviceKey;
                      port.PortName = portName;
                      port.ServiceName = serviceName;
                      port.ServiceType = serviceType;
                      port.DeviceName = findMsDeviceName(serviceName, deviceKey);
                      if (ports==null) {
                        ports = new System.Collections.Hashtable();
                      }
                      // hashtable uses HashCodes when Get, Add, or Contains are called on it
                      if (ports!=null) {
                        // The port name allows multiple instances of a 'service', a must 4 PPC
                        ports.Add(port.PortName.GetHashCode(), port);
                      }
                    }
                    // done with this service instance - close its registry entry
                    regDev.Close();
                    regDev = null;
                  }
                }
              }
            }
          }
          reg.Close();
          reg = null;
        }
        count = 1;
      }
      catch (Exception) {
        count = -1;
      }
      finally {
        if (regDev!=null) {
          regDev.Close();
        }
        if (reg!=null) {
          reg.Close();
        }
      }
      return count;
    }

    private long searchWidcommStack(ref System.Collections.Hashtable ports) {
      long count = 0;
      return count;
    }

    private long searchToshibaStack(ref System.Collections.Hashtable ports) {
      long count = 0;
      return count;
    }

    /// <summary>
    /// Returns the ServiceName of the LocalServices subkey whose AssocBdAddr matches deviceKey, or
    /// an empty string. When several subkeys match, the last one wins, and registry errors are
    /// swallowed.
    /// </summary>
    private string findMsDeviceName(string serviceName, string deviceKey) {
      Microsoft.Win32.RegistryKey regKey = null;
      Microsoft.Win32.RegistryKey regSubKey = null;
      string friendlyName = "";
      try {
        // reg query HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\LocalServices
        string path = "SYSTEM\\CurrentControlSet\\Services\\BTHPORT\\Parameters\\LocalServices" + "\\" + serviceName;
        regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(path);
        if (regKey!=null && regKey.SubKeyCount>0) {
          foreach (string subKeyName in regKey.GetSubKeyNames()) {
            // reg query HKEY_LOCAL_MACHINE\SYSTEM\CurrentControlSet\Services\BTHPORT\Parameters\
            //  LocalServices\{00001101-0000-1000-8000-00805f9b34fb}_LOCALMFG&0000\
            //  0e6f0cac24f5d80e53aa0276320509a9
            regSubKey = regKey.OpenSubKey(subKeyName);
            if (regSubKey!=null && regSubKey.ValueCount>0) {
              string name = "";
              byte[] deviceBytes = null;
              foreach (string valueName in regSubKey.GetValueNames()) {
                if (valueName.Equals("AssocBdAddr", StringComparison.InvariantCultureIgnoreCase))
                {
                  // Save off AssocBdAddr, which contains the Bluetooth device address
                  deviceBytes = (byte[])regSubKey.GetValue(valueName);
                }
                else if (valueName.Equals("ServiceName", StringComparison.InvariantCultureIgnoreCase))
                {
                  // Save off ServiceName
                  name = (string)regSubKey.GetValue(valueName);
                }
              }
              // Note: If ServiceName OR AssocBdAddr is not set, then this device was removed
              // from the AVailable Bluetooth Devices list and cannot be included for use!
              if (deviceBytes!=null && name!=null) {
                // Convert the device bytestring to a string
                string key = getBdAddrString(deviceBytes);
                // Compare the deviceKey against the AssocBdAddr converted to string
                if (key==deviceKey) {
                  // Save off the ServiceName as the actual friendly name
                  friendlyName = name;
                }
              }
              regSubKey.Close();
              regSubKey = null;
            }
          }
        }
      }
      catch {}
      finally {
        if (regSubKey!=null) {
          regSubKey.Close();
        }
        if (regKey!=null) {
          regKey.Close();
        }
      }
      return friendlyName;
    }

    /// <summary>
    /// Always produces 12 hex digits: the first six bytes in reverse order, padded with "00" when
    /// fewer are present. For example, bytes AE 10 C7 EC 30 00 give "0030ECC710AE".
    /// </summary>
    private string getBdAddrString(byte[] addr) {
      string sAddr = "";
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      if (sb!=null && addr!=null) {
        // Reverse the bytes while converting them to hex strings
        for (int i=0; i<6; i++) {
          string temp = "";
          if (i<addr.Length) {
            temp = addr[i].ToString("X2");
          }
          else {
            temp = "00";
          }
          sb.Insert(0, temp);
        }
        sAddr = sb.ToString();
      }
      return sAddr;
    }

    /// <summary>
    /// Keeps the text from the first letter or digit through the last digit; for example, "COM7:\0"
    /// becomes "COM7". An input with no digit makes the substring length negative and throws.
    /// </summary>
    private string trimInvalidCommChars(string data) {
      // clip beginning junk
      int start = 0;
      int finish = data.Length-1;
      for (; start<data.Length; start++) {
        if (char.IsLetterOrDigit(data[start])) {
          break;
        }
      }
      // clip ending junk
      for (; finish>=0; finish--) {
        if (char.IsDigit(data[finish])) {
          break;
        }
      }
      return data.Substring(start, finish-start+1);
    }
  }
}
