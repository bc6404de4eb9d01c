/*
 * Base class for reader devices. It holds the connection state and a ReaderInfo record, and its
 * type, name, address and port properties read or write that record's fields. Every I/O method
 * here does nothing and returns 0, so a concrete device must override the ones it supports.
 */
namespace solrilin.minicooper.reader
{
    public class RFDevice
    {
        protected DeviceState _state;
        protected ReaderInfo _info;
        protected System.Text.StringBuilder _leftOver;

        public RFDevice()
        {
            _leftOver = new System.Text.StringBuilder();
            _leftOver.Remove(0, _leftOver.Length);
        }

        public DeviceType DeviceType
        {
            get { return _info.DeviceType; }
            set { _info.DeviceType = value; }
        }
        public DeviceState State
        {
            get { return _state; }
            set { _state = value; }
        }
        public string Name
        {
            get { return _info.Name; }
            set { _info.Name = value; }
        }
        public string Address
        {
            get { return _info.Address; }
        }
        public int Port
        {
            get { return _info.Port; }
        }
        public byte[] BdAddr
        {
            get { return _info.BdAddr; }
        }
        /// <summary>
        /// Any state other than stopped or unknown counts as open.
        /// </summary>
        public bool IsOpen
        {
            get
            {
                return _state != DeviceState.stopped &&
                        _state != DeviceState.unknown;
            }
        }

        /// <summary>
        /// The default I/O methods do nothing and return 0; a device class overrides the ones it
        /// supports.
        /// </summary>
        public virtual long open() { return 0; }

        public virtual long close() { return 0; }

        public virtual long write(string data) { return 0; }

        public virtual long read(ref string data, int length, int timeout){ return 0; }

        public virtual long readLine(ref string data, int timeout){ return 0; }

        public virtual long readExisting() { return 0; }
    }
}
