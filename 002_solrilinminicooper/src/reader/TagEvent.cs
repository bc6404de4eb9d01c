/*
 * Carries the values of one tag report as a plain mutable record: each value lives in a private
 * field behind a get/set property that stores whatever it is given. The code that fills an
 * instance can set properties in any order and leave any of them out. Whatever is left out keeps
 * its start value: false for flags, an empty string for text and -1 for numbers.
 */
using System;

namespace solrilin.minicooper.reader {
  /*
  * Each message we get back from the M-series hardware contains information about
  * a tag. Each TagEvent instance contains that same data in a nicely packaged form.
  */
  public class TagEvent {		
		/// <summary>
		/// Flags start false, so an instance reports none of these conditions until a setter turns
		/// them on.
		/// </summary>
		private bool _motion = false;
		private bool _lowBattery = false;
        private bool _sensorLowBattery = false;
		private bool _tamper = false;
		private bool _panic = false;
		private bool _door = false;
		private bool _drycontact = false;
		private bool _fluid = false;
		private bool _fluidDisconnect = false;
		private bool _clear = false;
		/// <summary>
		/// Strings start empty rather than null, but a null can still be stored through the
		/// setters, and toString then prints it as empty.
		/// </summary>
		private String _id = "";
		private String _group = "";
		private String _treatCode = "";
		/// <summary>
		/// Every number starts at -1, which is what the getters return for any reading that was
		/// never set.
		/// </summary>
		private int _signPost = -1;
		private int _ssi = -1;
		private int _ssi1 = -1;
		private int _ssi2 = -1;
		
		/// <summary>
		/// The readings come in High/Low pairs, and nothing here ties one to the other or checks
		/// that high is not below low.
		/// </summary>
		private int _hightemp = -1;
		private int _lowtemp = -1;
		private int _highhum = -1;
		private int _lowhum = -1;
		private int _highpressure = -1;
		private int _lowpressure = -1;
        private int _highSignPost = -1;
		private int _lowSignPost = -1;

        private String _payload = "";

    // public properties per good coding practices
		public String Id {
			get { return _id; }
			set { _id = value; }
		}
		public String Group {
			get { return _group; }
			set { _group = value; }
        }
        public String TreatCode
        {
            get { return _treatCode; }
            set { _treatCode = value; }
        }
		public int SignPost {
			get { return _signPost; }
			set { _signPost = value; }
		}
		public bool Motion {
			get { return _motion; }
			set { _motion = value; }
		}
		public bool LowBattery {
			get { return _lowBattery; }
			set { _lowBattery = value; }
        }
        public bool SensorLowBattery
        {
            get { return _sensorLowBattery; }
            set { _sensorLowBattery = value; }
        }
        public bool Tamper {
			get { return _tamper; }
			set { _tamper = value; }
		}
		public bool Panic {
			get { return _panic; }
			set { _panic = value; }
		}
		public bool Door {
			get { return _door; }
			set { _door = value; }
		}
		public bool DryContact {
			get { return _drycontact; }
			set { _drycontact = value; }
		}
		public bool Fluid {
			get { return _fluid; }
			set { _fluid = value; }
		}
		public bool FluidDisconnect {
			get { return _fluidDisconnect; }
			set { _fluidDisconnect = value; }
		}
		public bool Clear {
			get { return _clear; }
			set { _clear = value; }
		}
		public int SSI {
			get { return _ssi; }
			set { _ssi = value; }
		}
		public int SSI1 {
			get { return _ssi1; }
			set { _ssi1 = value; }
		}
		public int SSI2 {
			get { return _ssi2; }
			set { _ssi2 = value; }
		}
		public int HighTemp {
			get { return _hightemp; }
			set { _hightemp = value; }
		}
		public int LowTemp {
			get { return _lowtemp; }
			set { _lowtemp = value; }
		}
		public int HighHum {
			get { return _highhum; }
			set { _highhum = value; }
		}
		public int LowHum {
			get { return _lowhum; }
			set { _lowhum = value; }
		}
		public int HighPressure {
			get { return _highpressure; }
			set { _highpressure = value; }
		}
		public int LowPressure {
			get { return _lowpressure; }
			set { _lowpressure = value; }
        }
        public int HighSignPost
        {
            get { return _highSignPost; }
            set { _highSignPost = value; }
        }
        public int LowSignPost
        {
            get { return _lowSignPost; }
            set { _lowSignPost = value; }
        }
        public String Payload
        {
            get { return _payload; }
            set { _payload = value; }
        }


    //Tostring method - Primarily used for debugging. Printing out the entire content
    //of the TagEvent instance.
    public String toString() {
			// Named toString rather than overriding Object.ToString, so string concatenation or
			// formatting of a TagEvent does not use it. It prints only the id, group, sign post,
			// motion, low battery, tamper and the three SSI values, leaving out the remaining
			// flags, the High/Low pairs, the treat code and the payload.
			return "id: " + _id + " grp: " + _group + " sp: " + _signPost + " motion: " + _motion + 
							" lowBattery: " + _lowBattery + " tamper: " + _tamper + " ssi: " + _ssi + " ssi1: " + _ssi1 + " ssi2: " + _ssi2;
		}
	}
}
