/*
 * Holds the fields of one tag report as plain mutable properties with no validation. Strings start
 * empty rather than null, and booleans start false. The integer values start at -1, so one never
 * assigned reads as -1 rather than 0. These are the signal strengths, the sign post, and the high
 * and low temperature, humidity, pressure and sign post values. toString builds a one-line summary
 * of only some of the fields.
 */
using System.Xml.XPath;
using MobileTrak_Lite___Windows.Properties;

namespace solrilin.minicooper.reader
{
    public class TagEvent
    {
        /// <summary>
        /// Empty-string defaults let toString concatenate without null checks, but every setter
        /// accepts null and stores it as given.
        /// </summary>
        private string _id = "";
        private string _group = "";
        private string _treatCode = "";
        /// <summary>
        /// Stays -1 until a sign post is assigned, and toString prints it that way, e.g. "sp: -1".
        /// </summary>
        private int    _signPost = -1;
        private bool   _motion;
        private bool   _lowBattery;
        /// <summary>
        /// Kept separate from _lowBattery; the two flags are set and read independently.
        /// </summary>
        private bool _sensorLowBattery;
        private bool   _tamper;
        private bool   _panic;
        private bool _door;
        private bool _drycontact;
        private bool _fluid;
        /// <summary>
        /// Independent of _fluid; setting one does not change the other.
        /// </summary>
        private bool _fluidDisconnect;
        private bool   _clear;
        /// <summary>
        /// Three separate signal-strength values, each -1 until set. toString prints all three.
        /// </summary>
        private int _ssi = -1;
        private int _ssi1 = -1;
        private int _ssi2 = -1;
        /// <summary>
        /// High and low bounds for temperature, humidity, pressure and sign post follow, all -1
        /// until assigned. None of them appear in toString.
        /// </summary>
        private int _hightemp = -1;
        private int _lowtemp = -1;
        private int _highhum = -1;
        private int _lowhum = -1;
        private int _highpressure = -1;
        private int _lowpressure = -1;
        private int _highSignPost = -1;
        private int _lowSignPost = -1;
        /// <summary>
        /// Not included in toString.
        /// </summary>
        private string _payload = "";

        public TagEvent()
        {
        }

        public string Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string Group
        {
            get
            {
                return _group;
            }
            set
            {
                _group = value;
            }
        }

        public string TreatCode
        {
            get
            {
                return _treatCode;
            }
            set
            {
                _treatCode = value;
            }
        }

        public int SignPost
        {
            get
            {
                return _signPost;
            }
            set
            {
                _signPost = value;
            }
        }

        public bool Motion
        {
            get
            {
                return _motion;
            }
            set
            {
                _motion = value;
            }
        }

        public bool LowBattery
        {
            get
            {
                return _lowBattery;
            }
            set
            {
                _lowBattery = value;
            }
        }

        public bool SensorLowBattery
        {
            get
            {
                return _sensorLowBattery;
            }
            set
            {
                _sensorLowBattery = value;
            }
        }

        public bool Tamper
        {
            get
            {
                return _tamper;
            }
            set
            {
                _tamper = value;
            }
        }

        public bool Panic
        {
            get
            {
                return _panic;
            }
            set
            {
                _panic = value;
            }
        }

        public bool Door
        {
            get
            {
                return _door;
            }
            set
            {
                _door = value;
            }
        }

        public bool DryContact
        {
            get
            {
                return _drycontact;
            }
            set
            {
                _drycontact = value;
            }
        }

        public bool Fluid
        {
            get
            {
                return _fluid;
            }
            set
            {
                _fluid = value;
            }
        }

        public bool FluidDisconnect
        {
            get
            {
                return _fluidDisconnect;
            }
            set
            {
                _fluidDisconnect = value;
            }
        }

        /// <summary>
        /// A stored flag, not an operation: setting it resets none of the other fields.
        /// </summary>
        public bool Clear
        {
            get
            {
                return _clear;
            }
            set
            {
                _clear = value;
            }
        }

        public int SSI
        {
            get
            {
                return _ssi;
            }
            set
            {
                _ssi = value;
            }
        }

        public int SSI1
        {
            get
            {
                return _ssi1;
            }
            set
            {
                _ssi1 = value;
            }
        }

        public int SSI2
        {
            get
            {
                return _ssi2;
            }
            set
            {
                _ssi2 = value;
            }
        }

        public int HighTemp
        {
            get
            {
                return _hightemp;
            }
            set
            {
                _hightemp = value;
            }
        }

        public int LowTemp
        {
            get
            {
                return _lowtemp;
            }
            set
            {
                _lowtemp = value;
            }
        }

        public int HighHum
        {
            get
            {
                return _highhum;
            }
            set
            {
                _highhum = value;
            }
        }

        public int LowHum
        {
            get
            {
                return _lowhum;
            }
            set
            {
                _lowhum = value;
            }
        }

        public int HighPressure
        {
            get
            {
                return _highpressure;
            }
            set
            {
                _highpressure = value;
            }
        }

        public int LowPressure
        {
            get
            {
                return _lowpressure;
            }
            set
            {
                _lowpressure = value;
            }
        }

        public int HighSignPost
        {
            get
            {
                return _highSignPost;
            }
            set
            {
                _highSignPost = value;
            }
        }

        public int LowSignPost
        {
            get
            {
                return _lowSignPost;
            }
            set
            {
                _lowSignPost = value;
            }
        }

        public string Payload
        {
            get
            {
                return _payload;
            }
            set
            {
                _payload = value;
            }
        }

        /// <summary>
        /// Lowercase, so it is an ordinary method rather than an override of Object.ToString, and
        /// string conversion does not call it. It prints id, group, sign post, motion, low battery,
        /// tamper and the three signal values as True/False or numbers. It omits the other flags,
        /// the bounds and the payload.
        /// </summary>
        public string toString()
        {
            return "id: " + _id + " grp: " + _group + " sp: " + _signPost + " motion: " + _motion +
                " lowBattery: " + _lowBattery + " tamper: " + _tamper +
                " ssi: " + _ssi + " ssi1: " + _ssi1 + " ssi2: " + _ssi2;

        }
    }
}
