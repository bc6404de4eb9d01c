/*
 * Holds a reader's last known status in plain settable fields with no checks on the values. reset
 * puts every field back to the same value its initializer gives, and toString formats six of the
 * fields into one line.
 */
using System;

namespace solrilin.minicooper.reader
{
	/// <summary>
	/// Summary description for ReaderStatus.
	/// </summary>
	public class ReaderStatus {
		bool _online = false;
		String _readerName = "";
		String _version = "";
		/// <summary>
		/// The range setting starts at 8, not at a -1 marker like the other numeric fields, and
		/// reset restores 8 as well.
		/// </summary>
		short _rangeSetting = 8;
		/// <summary>
		/// -1 is both the starting value and the reset value for battery level and for the noise,
		/// event and tag-use fields below.
		/// </summary>
		short _batteryLevel = -1;
		String _msg = "";
		String _productName = "";
		String _dspVersion = "";
		String _frequency = "";
		String _macAddress = "";
		String _ubicomVersion = "";
		String _modelName = "";
		int _noiseA = -1;
		int _noiseB = -1;
		int _eventsA = -1;
		int _eventsB = -1;
		int _tagUse = -1;

		public ReaderStatus() { }

		public String ReaderName {
			get { return _readerName; }
			set { _readerName = value; }
		}

		public String Version {
			get { return _version; }
			set { _version = value; }
		}

		public short RangeSetting {
			get { return _rangeSetting; }
			set { _rangeSetting = value; }
		}

		public short BatteryLevel {
			get { return _batteryLevel; }
			set { _batteryLevel = value; }
		}

		public bool Online {
			get { return _online; }
			set { _online = value; }
		}

		public String Message {
			get { return _msg; }
			set { _msg = value; }
		}

		public String ProductName {
			get { return _productName; }
			set { _productName = value; }
		}

		public String DspVersion {
			get { return _dspVersion; }
			set { _dspVersion = value; }
		}

		public String Frequency {
			get { return _frequency; }
			set { _frequency = value; }
		}

		public String MacAddress {
			get { return _macAddress; }
			set { _macAddress = value; }
		}

		public String UbicomVersion {
			get { return _ubicomVersion; }
			set { _ubicomVersion = value; }
		}

		public String ModelName {
			get { return _modelName; }
			set { _modelName = value; }
		}

		public int NoiseA {
			get { return _noiseA; }
			set { _noiseA = value; }
		}

		public int NoiseB {
			get { return _noiseB; }
			set { _noiseB = value; }
		}

		public int EventsA {
			get { return _eventsA; }
			set { _eventsA = value; }
		}

		public int EventsB {
			get { return _eventsB; }
			set { _eventsB = value; }
		}

		public int TagUse {
			get { return _tagUse; }
			set { _tagUse = value; }
		}
		
		/// <summary>
		/// Resets the status.
		/// </summary>
		public void reset() {
			// This list must match the field initializers one for one. A field added above but
			// left out here keeps its old value across a reset.
			this._readerName = "";
			this._version = "";
			this._rangeSetting = 8;
			this._batteryLevel = -1;
			this._online = false;
			this._msg = "";
			this._productName = "";
			this._dspVersion = "";
			this._frequency = "";
			this._macAddress = "";
			this._ubicomVersion = "";
			this._modelName = "";
			this._noiseA = -1;
			this._noiseB = -1;
			this._eventsA = -1;
			this._eventsB = -1;
			this._tagUse = -1;
		}

		/// <summary>
		/// Returns a string representing the current reader state.
		/// 
		/// Readername, ModelName, Version, Battery Level, Online Status and
		/// Message will all be included in the string.
		/// </summary>
		/// <returns>string representing the state of this reader.</returns>
		public String toString() {
			// This is a lowercase method, not an override of Object.ToString, so string
			// concatenation with this object does not call it. A fresh object gives "reader name:
			// model name:  version:  battery: -1 online: False message: ", with the bool shown as
			// False or True.
			return "reader name: " + _readerName + 
				" model name: " + _modelName + 
				" version: " + _version + 
				" battery: " + _batteryLevel + 
				" online: " + _online + 
				" message: " + _msg;
		}

	}
} // end namespace
