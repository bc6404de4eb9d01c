/*
 * Describes one reader endpoint: a display name, an address string, a port or a byte device
 * address, device and stack types, and two timestamps. The constructors take either a byte address
 * or a port, and fall back to the address as the name when no name is given. copy makes a deep
 * copy. save and load use matching orders, with the byte address written behind a length prefix.
 */
using System;
using System.IO;

namespace solrilin.minicooper.reader
{
    [Serializable]
    public class ReaderInfo
    {
        private string _name = "";
        private string _address = "";
        private int _port;
        private byte[] _bdAddr;
        protected long _creationTime;
        protected long _lastConnect; 
        private DeviceType _dtype;
        private StackType _stack;

        public ReaderInfo()
        {
        }

        public ReaderInfo(ReaderInfo ri)
        {
            copy(ri);
        }

        /// <summary>
        /// commport must not be null, because ToCharArray is called on it. baddr is copied into an
        /// 8-byte array, so a shorter input leaves trailing zero bytes and a longer one makes
        /// CopyTo throw. The port stays 0.
        /// </summary>
        public ReaderInfo(DeviceType devtype, StackType stack, string name,
            byte [] baddr, string commport)
        {
            _dtype = devtype;
            _stack = stack;

            _address = new string( commport.ToCharArray());

            if(name != null && name.Length > 0)
                _name = string.Copy(name);
            else
                _name = _address;

            if(baddr != null)
            {
                _bdAddr = new byte[8];
                baddr.CopyTo(_bdAddr, 0);
            }
        }

        /// <summary>
        /// address must not be null. port is assigned directly, which bypasses the Port setter's
        /// check, so zero or negative values can be stored here.
        /// </summary>
        public ReaderInfo(DeviceType devtype, StackType stack, string name,
            string address, int port)
        {
            _dtype = devtype;
            _stack = stack;

            _address = new string( address.ToCharArray());

            if(name != null && name.Length > 0)
                _name = string.Copy(name);
            else
                _name = _address;

            _port = port;
        }

        public string Name
        {
            get{return _name;}
            set{_name = value;}
        }

        public string Address
        {
            get{return _address;}
            set{_address = value;}
        }

        public int Port
        {
            get{return _port;}
            // Zero or negative values are ignored and the previous port is kept.
            set{if (value > 0)
                    _port = value;}
        }

        public DeviceType DeviceType
        {
            get { return _dtype; }
            set { _dtype = value; }
        }

        public StackType StackType
        {
            get { return _stack; }
            set { _stack = value; }
        }

        public byte[] BdAddr
        {
            // Returns and stores the array reference itself, unlike copy, which clones it.
            get { return _bdAddr; }
            set { _bdAddr = value; }
        }

        public long CreationTime
        {
            get { return _creationTime; }
            set { _creationTime = value; }
        }

        public long LastConnect
        {
            get { return _lastConnect; }
            set { _lastConnect = value; }
        }

        // copy from info to this
        public void copy(ReaderInfo info)
        {
            // info.Name and info.Address must not be null. The byte address is cloned so that the
            // two objects do not share one array.
            _dtype = info.DeviceType;
            _stack = info.StackType;
            _name = new string( info.Name.ToCharArray() );
            _address = new string( info.Address.ToCharArray() );
            _port = info.Port;

            if (info.BdAddr != null)
                _bdAddr = (byte[])info.BdAddr.Clone();
            else
                _bdAddr = null;

            _creationTime = info.CreationTime;
            _lastConnect = info.LastConnect;
        }


        /// <summary>
        /// Reads name, address, port, device type, stack type, creation time and last connect, then
        /// a length and that many bytes. A length of 0 leaves _bdAddr as it was rather than
        /// clearing it. On any exception the reader is closed and null is returned.
        /// </summary>
        public BinaryReader load(BinaryReader r)
        {
            try
            {
                _name = r.ReadString();
                _address = r.ReadString();
                _port = r.ReadInt32();
                _dtype = (DeviceType)r.ReadInt32();
                _stack = (StackType)r.ReadInt32();
                _creationTime = r.ReadInt64();
                _lastConnect = r.ReadInt64();

                int byteLength = r.ReadInt32();

                if (byteLength > 0)
                {
                    _bdAddr = r.ReadBytes(byteLength);
                }
            }
            catch (Exception)
            {
                r.Close(); r = null;
            }

            return r;
        }

        public BinaryWriter save(BinaryWriter w)
        {
            try
            {
                w.Write(_name);
                w.Write(_address);
                w.Write(_port);
                w.Write((int)_dtype);
                w.Write((int)_stack);
                w.Write(_creationTime);
                w.Write(_lastConnect);

                // A null or empty byte address is written as length 0 with no bytes, which load
                // then skips.
                int byteLength = (_bdAddr != null) ? _bdAddr.Length : 0;
                w.Write(byteLength);

                if( byteLength > 0)
                    w.Write(_bdAddr, 0, byteLength);

            }
            catch (Exception)
            {
                w.Close(); w = null;
            }

            return w;
        }


    }
}
