/*
 * Keeps the latest known state of one tag: identity and asset details, alarm flags, a signpost
 * code and sensor readings, built from reader events and updated one reading at a time. Every
 * alarm setter holds its flag raised until three readings in a row say otherwise, and each setter
 * returns true only when the visible value changes, so callers can tell when to report. Sensor
 * values arrive as a high part and a low part in separate calls: a call whose low part is -1
 * stores the high part, and the next call ORs the two and converts them. reset, setOffline and
 * forceResetEvents clear different subsets of this state, while toXml, save and load turn it into
 * an asset element or a fixed-order binary record.
 */
using System;
using System.Globalization;
using System.Security;

namespace solrilin.minicooper.model
{
	/// <summary>
	/// Binary serialization carries every field except the [NonSerialized] counters, which come
	/// back as zero on deserialization.
	/// </summary>
	[Serializable()] public class Tag 
	{
		public int SortIndex
		{
			get{return _sortIndex;}
			set{_sortIndex=value;}
		}
		/// <summary>
		/// Hash of the id and group strings concatenated; both constructors set it and load
		/// restores it, but Equals does not read it.
		/// </summary>
		private int _uid;
		private string _id="";
		private string _group="";
		private string _assetName="";
		private string _description="";
		private string _zoneName="";
		private string _treatCode="";
		private bool _hasMotion=false;
		private bool _hasTamper=false;
		private bool _hasPanic=false;
		private bool _hasLowBattery=false;
		private bool _hasDoor=false;
		private bool _userSetZone=false;
		private bool _offline=false;

		/// <summary>
		/// In the high fields, -1 means no high part is waiting for its low part.
		/// </summary>
		private int _highTemp=-1;
		private int _lowTemp=-1;
        private int _highHum=-1;
        private int _lowHum=-1;
        private int _highPressure=-1;
        private int _lowPressure=-1;
        private int _highSignPost=-1;
        private int _lowSignPost=-1;
        private bool _hasTemp = false;
        private bool _hasHum = false;
        private bool _hasPressure = false;
        /// <summary>
        /// These stay 0 until the first complete high/low pair has been converted.
        /// </summary>
        private double _hum = 0;
        private double _temp = 0;
		private double _pressure=0;
        private bool _hasDryContact = false;
		private bool _hasSensorLowBattery=false;
		private bool _hasFluidDisconnect=false;
		private bool _hasFluid=false;
        /// <summary>
        /// Empty when no signpost is known; otherwise a three-digit octal code or a four-digit
        /// decimal one.
        /// </summary>
        private string _signpost="";
        private int _ssid=-1;
        private int _zoneId=-1;
		private int _sortIndex=-1;
		private bool _needUpdate=true;

		private long _lastBeacon=0;
		/// <summary>
		/// Counts beacon() calls since construction or reset; setOffline leaves it untouched.
		/// </summary>
		[NonSerialized]private int _beaconCount=0;
		/// <summary>
		/// Readings left before a raised flag clears; each raising reading rewinds the count to 3.
		/// </summary>
		[NonSerialized]private short _motionCount=0;
		[NonSerialized]private short _tamperCount=0;
		[NonSerialized]private short _panicCount=0;
		[NonSerialized]private short _lowBatteryCount=0;
        [NonSerialized]private short _signpostCount = 0;
		[NonSerialized]private short _doorCount = 0;
        [NonSerialized]private short _dryContactCount = 0;
		[NonSerialized]private short _fluidCount=0;
		[NonSerialized]private short _fluidDisconnectCount=0;
		[NonSerialized]private short _sensorLowBatteryCount=0;

		private bool _enabled=false;
    

		/// <summary>
		/// Creates an enabled tag with every flag cleared, no pending sensor parts and zone -1.
		/// </summary>
		public Tag (string id, string group)
		{
			string s=id+group;
			
			_id=id;
			_group=group;
			_ssid=-1;
			this._zoneId=-1;
			this._uid=s.GetHashCode();
			this._enabled=true;
		}

		/// <summary>
		/// Builds the tag's first state from a reader event: identity, SSI, treat code, flags and
		/// any signpost it carries.
		/// </summary>
		public Tag (solrilin.minicooper.reader.TagEvent te)
		{
			string s=te.Id+te.Group;
			
			_id=te.Id;
			_group=te.Group;
			_ssid=te.SSI;
			_treatCode=te.TreatCode;
			if (te.SignPost!=-1) 
			{
				setSignPost(te.SignPost);
			}
			_uid=s.GetHashCode();
			// The setters arm each raised flag's three-reading countdown.
			setLowBattery(te.LowBattery);
			setMotion(te.Motion);
			setPanic(te.Panic);
			setTamper(te.Tamper);
            setDoor(te.Door);
			this._enabled=true;
			// The event's high parts are stored as pending halves, so the next set...04x call that
			// brings a low part can complete them.
			_highTemp=te.HighTemp;
			_lowTemp=te.LowTemp;
            _highPressure = te.HighPressure;
            _lowPressure = te.LowPressure;
			setSensorLowBattery(te.SensorLowBattery);
            _highHum = te.HighHum;
            _lowHum = te.LowHum;
            setDryContact(te.DryContact);
            _highSignPost = te.HighSignPost;
            _lowSignPost = te.LowSignPost;
			setFluid(te.Fluid);
			setFluidDisconnect(te.FluidDisconnect);
		}

        public bool NeedUpdate 
			{get{return _needUpdate;}set{_needUpdate=value;}}
		public string Group{ get{return _group;}set{_group=value;}}
		public string Id{get{return _id;}set{_id=value;}}
		public bool UserSetZone 
			{get{return _userSetZone;}set{_userSetZone=value;}}
		public string TreatCode{ get{return _treatCode;}set{_treatCode=value;}}		
		public bool Offline{get{return _offline;}}
		public bool HasTemp{get{return _hasTemp;}}
		public bool HasHum{get{return _hasHum;}}
		public bool HasPressure{get{return _hasPressure;}}    
		/// <summary>
		/// Falls back to the id when no name is set, so a null or empty name never shows. valid()
		/// and toXml read the field itself instead.
		/// </summary>
		public string AssetName
		{
			get
			{
				if (_assetName!=null && _assetName.Length>0) return _assetName;
				return _id;
			}
			set{_assetName=value;}
		}
		public bool Motion{get{return _hasMotion;}}
		public bool Tamper{get{return _hasTamper;}}
		public bool Panic{get{return _hasPanic;}}
		public bool LowBattery{get{return _hasLowBattery;}}
		public bool SensorLowBattery{get{return _hasSensorLowBattery;}}
		public bool Door{get{return _hasDoor;}}
		public bool DryContact { get { return _hasDryContact; } }
		public bool Fluid { get { return _hasFluid; } }
		public bool FluidDisconnect { get { return _hasFluidDisconnect; } }
		public int SSID{ get{return _ssid;} set{_ssid=value;} }
		public double Temp{ get{return _temp;} }
		public double Humidity{ get{return _hum;} }
		public double Pressure{ get{return _pressure;} }
		public int ZoneId{ get{return _zoneId;}set{_zoneId=value;} }
		public string ZoneName{ get{return _zoneName;}set{_zoneName=value;} }        
		public string SignPost{get{return _signpost;}}

		/// <summary>
		/// Formats the value in octal, left-padded to three digits; for example 10 gives "12", then
		/// "012". A -1 counts as a missed reading, and the third miss in a row clears the code.
		/// </summary>
		public bool setSignPost(int value)
		{
			string ss=Convert.ToString(value,8);
			if (ss.Length==1) ss="00"+ss;
			else if (ss.Length==2) ss="0"+ss;			

			bool changed=false;
			if (value!=-1)
			{
				if (_signpost!=ss) 
				{
					changed=true;
					_signpost=ss;
				}
				// Any real reading, changed or not, rewinds the three-miss countdown.
				_signpostCount=3;
			}
			else if (value==-1 && _signpost!="")	
			{
				_signpostCount--;
				if (_signpostCount==0) 
				{
					changed=true;
					_signpost="";
				}
			}
			
			return changed;
		}


		/// <summary>
		/// Completes a signpost split over two calls. A call with low -1 only stores the high part;
		/// the next call with a low part ORs the two, formats the result and clears the stored high
		/// part.
		/// </summary>
		public bool setSignPost04H(int highSignPost,int lowSignPost)
		{
			bool changed=false;

			if (lowSignPost!=-1)
			{
				if (_highSignPost!=-1)
				{
					int n=_highSignPost|lowSignPost;
					string ss="";
					// Values in this range are shifted down by 15872 and written in octal; for
					// example 15882 gives 10, then "12", then "012".
					if (n>=15873 && n<=16367)
					{
						ss=Convert.ToString(n-15872,8);
						if (ss.Length==1) ss="00"+ss;
						else if (ss.Length==2) ss="0"+ss;
					}
					else if (n<=9999)
					{
						// Values up to 9999 are written in decimal, padded to four digits; for
						// example 42 gives "0042".
						ss=Convert.ToString(n);
						if (ss.Length==1) ss="000"+ss;
						else if (ss.Length==2) ss="00"+ss;
						else if (ss.Length==3) ss="0"+ss;
					}					

					// When n falls in neither range, ss stays empty, so a known signpost is
					// cleared and reported as changed.
					if (_signpost!=ss) 
					{
						changed=true;
						_signpost=ss;
					}
				}
				_highSignPost=-1;
			}
			else
				_highSignPost=highSignPost;

			return changed;
		}

        /// <summary>
        /// Returns true only on the rising edge or on the clearing step. For the readings true,
        /// false, false, false it returns true, false, false, true.
        /// </summary>
        public bool setLowBattery(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasLowBattery) changed=true;
				_lowBatteryCount=3;			
				_hasLowBattery=true;
			}
			else if (_hasLowBattery)
			{
				_lowBatteryCount--;
				if (_lowBatteryCount==0)
				{
					_hasLowBattery=false;
					changed=true;
				}
			}
			return changed;
		}

		/// <summary>
		/// Follows the same three-reading rule as setLowBattery.
		/// </summary>
		public bool setSensorLowBattery(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasSensorLowBattery) changed=true;
				_sensorLowBatteryCount=3;			
				_hasSensorLowBattery=true;
			}
			else if (_hasSensorLowBattery)
			{
				_sensorLowBatteryCount--;
				if (_sensorLowBatteryCount==0)
				{
					_hasSensorLowBattery=false;
					changed=true;
				}
			}
			return changed;
		}


		/// <summary>
		/// Follows the same three-reading rule as setLowBattery.
		/// </summary>
		public bool setPanic(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasPanic) changed=true;
				_panicCount=3;			
				_hasPanic=true;
			}
			else if (_hasPanic)
			{
				_panicCount--;
				if (_panicCount==0)
				{
					_hasPanic=false;
					changed=true;
				}
			}
			return changed;
		}
		public bool setMotion(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasMotion) changed=true;
				_motionCount=3;			
				_hasMotion=true;
			}
			else if (_hasMotion)
			{
				_motionCount--;
				if (_motionCount==0)
				{
					_hasMotion=false;
					changed=true;
				}
			}
			return changed;
		}
		public bool setTamper(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasTamper) changed=true;
				_tamperCount=3;			
				_hasTamper=true;
			}
			else if (_hasTamper)
			{
				_tamperCount--;
				if (_tamperCount==0)
				{
					_hasTamper=false;
					changed=true;
				}
			}
			return changed;
		}
		/// <summary>
		/// Follows the same three-reading rule as setLowBattery. toXml reports this flag as open or
		/// closed only for treat code 04C.
		/// </summary>
		public bool setDoor(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasDoor) changed=true;
				_doorCount=3;			
				_hasDoor=true;
			}
			else if (_hasDoor)
			{
				_doorCount--;
				if (_doorCount==0)
				{
					_hasDoor=false;
					changed=true;
				}
			}
			return changed;
		}
		public bool setDryContact(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasDryContact) changed=true;
				_dryContactCount=3;			
				_hasDryContact=true;
			}
			else if (_hasDryContact)
			{
				_dryContactCount--;
				if (_dryContactCount==0)
				{
					_hasDryContact=false;
					changed=true;
				}
			}
			return changed;
		}
		/// <summary>
		/// Follows the same three-reading rule as setLowBattery. toXml reports this flag as wet or
		/// dry only for treat code 04J.
		/// </summary>
		public bool setFluid(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasFluid) changed=true;
				_fluidCount=3;			
				_hasFluid=true;
			}
			else if (_hasFluid)
			{
				_fluidCount--;
				if (_fluidCount==0)
				{
					_hasFluid=false;
					changed=true;
				}
			}
			return changed;
		}

		public bool setFluidDisconnect(bool value)
		{
			bool changed=false;
			if (value)
			{
				if (!_hasFluidDisconnect) changed=true;
				_fluidDisconnectCount=3;			
				_hasFluidDisconnect=true;
			}
			else if (_hasFluidDisconnect)
			{
				_fluidDisconnectCount--;
				if (_fluidDisconnectCount==0)
				{
					_hasFluidDisconnect=false;
					changed=true;
				}
			}
			return changed;
		}


        /// <summary>
        /// Completes a temperature from two calls and returns true when the converted value differs
        /// from the stored one.
        /// </summary>
        public bool setTemperature04D(int highTemp, int lowTemp)
		{
			bool changed=false;

            // Becomes true once a stored high part meets a low part, and then stays true until
            // reset or setOffline.
            if (!_hasTemp)
            {
                _hasTemp = ((_highTemp != -1) && (lowTemp != -1));
            }
            if (lowTemp != -1)
            {
				if (_highTemp!=-1)
				{
					int n=_highTemp|lowTemp;
					// For example, n = 4095 becomes -1 after the OR.
					if (n>2047) n=n|unchecked((int)0xfffff000); // convert to signed integer
					// Each count is 1/16 degree; for example n = 400 gives 25.0 and n = -1 gives
					// -0.0625.
					double dd=0.0625d*n;
					
					if (this._temp!=dd) 
					{
						changed=true;
						_temp=dd;
					}
				}
				_highTemp=-1;
			}
			else
				_highTemp=highTemp;

			return changed;
		}
        /// <summary>
        /// Same two-call assembly as setTemperature04D, but the count is treated as unsigned and
        /// converted linearly.
        /// </summary>
        public bool setTemperature04F(int highTemp, int lowTemp)
		{
			bool changed=false;
            if (!_hasTemp)
            {
                _hasTemp = ((_highTemp != -1) && (lowTemp != -1));
            }
            if (lowTemp != -1)
            {
                if (_highTemp != -1)
                {
					int n=_highTemp|lowTemp;
					// Linear conversion of the unsigned 12-bit count at 0.04 degrees per count from
					// -39.4; for example 1610 gives 25.0.
					double dd=-39.4d+0.04d*n;
					
					if (this._temp!=dd) 
					{
						changed=true;
						_temp=dd;
					}
				}
				_highTemp=-1;
			}
			else
				_highTemp=highTemp;

			return changed;
		}
        /// <summary>
        /// Completes a humidity from two calls. The formula corrects for the current _temp, so no
        /// value is produced until a temperature has been assembled.
        /// </summary>
        public bool setHumidity04F(int highHum, int lowHum)
		{
			bool changed=false;
            if (!_hasHum)
            {
                _hasHum = (_hasTemp && (_highHum != -1) && (lowHum != -1));
            }
            if (lowHum != -1)
            {
                // When no temperature is known yet, the pending high part is still dropped below,
                // so that pair is lost.
                if (_highHum != -1 && _hasTemp)
                {
                    int n = _highHum | lowHum;
                    // For example, n = 100 at 25 degrees gives -2.0468 + 58.72 - 4.0845 = 52.5887,
                    // since the temperature term is zero.
                    double dd = -2.0468d + 0.5872d * n - 0.00040845d * n * n
						+ (this._temp - 25d) * (0.01d + 0.00128d * n);
                    // The result is clamped to 0 through 100; for example n = 1000 at 25 degrees
                    // works out to about 176.7 and is stored as 100.
                    if (dd < 0f) dd = 0f;
                    else if (dd > 100f) dd = 100f;

                    if (this._hum != dd) 
					{
						changed=true;
                        this._hum = dd;
					}
                }
                _highHum = -1;
            }
            else
                _highHum = highHum;

			return changed;
		}
		/// <summary>
		/// Stores the combined count as the pressure with no scaling, using the same high/low call
		/// pattern as the temperature setters.
		/// </summary>
		public bool setPressure04E(int highPressure, int lowPressure)
		{
			bool changed=false;
            if (!_hasPressure)
            {
				_hasPressure=(_highPressure != -1 && lowPressure != -1);
            }
            if (lowPressure != -1)
            {
				if (_highPressure!=-1)
				{
					int n=_highPressure|lowPressure;
					if (this._pressure!=n) 
					{
						changed=true;
						this._pressure=n;
					}
				}
                _highPressure = -1;
            }
            else
                _highPressure = highPressure;

			return changed;
		}
		
		public int BeaconCount{get{return _beaconCount;}}
		/// <summary>
		/// Stamps the last-beacon time in milliseconds of the local clock and marks the tag online
		/// again.
		/// </summary>
		public void beacon(bool isNormal)
		{
			long ts=DateTime.Now.Ticks/TimeSpan.TicksPerMillisecond;
			this._beaconCount++;
			this._lastBeacon=ts;
			this._offline=false;
		}

		public long LastBeacon { get { return _lastBeacon; } }
		public string Description{get{return _description;}set{_description=value;}}
		public bool Enabled{get{return _enabled;}set{_enabled=value;}}

		/// <summary>
		/// Returns the tag to its starting state while keeping its identity, name, description and
		/// treat code; enable sets whether it is active afterwards.
		/// </summary>
		public void reset(bool enable)
		{
			_enabled=enable;
			_offline=false;
			_hasMotion=false;
			_hasTamper=false;
			_hasPanic=false;
			_hasLowBattery=false;
			_hasSensorLowBattery=false;
			_hasDoor=false;
            _hasDryContact = false;
			_signpost="";
			_ssid=-1;
			_zoneName="";
			// reset sets the zone to 0, whereas the constructors and setOffline use -1, which
			// toXml treats as no zone.
			_zoneId=0;
			_beaconCount=0;
			_lastBeacon=0;
		    _motionCount=0;
			_tamperCount=0;
			_panicCount=0;
			_lowBatteryCount=0;
			_signpostCount=0;
			_fluidCount=0;
			_fluidDisconnectCount=0;
			_sensorLowBatteryCount=0;
			_hasTemp=false;
		    _hasHum=false;
		    _hasPressure=false;
		    _temp=0;
		    _hum=0;
			_pressure=0;
			_lowTemp=-1;
			_highTemp=-1;
			_lowHum=-1;
			_highHum=-1;
			_lowPressure=-1;
			_highPressure=-1;
			_lowSignPost=-1;
			_highSignPost=-1;
			_hasFluid=false;
			_hasFluidDisconnect=false;
		}
		/// <summary>
		/// Clears flags, signpost, sensor values, pending parts and zone, and marks the tag for
		/// update. Unlike reset, it keeps the beacon count, last-beacon time, enabled state and
		/// countdowns.
		/// </summary>
		public void setOffline()
		{
			_offline=true;
			_ssid=-1;
			_hasMotion=false;
			_hasTamper=false;
			_hasPanic=false;
			_hasLowBattery=false;
			_hasSensorLowBattery=false;
			_hasDoor=false;
            _hasDryContact = false;
			_signpost="";
			_hasTemp=false;
		    _hasHum=false;
		    _hasPressure=false;
			_hasFluidDisconnect=false;
			_hasFluid=false;
		    _temp=0;
		    _hum=0;
			_pressure=0;
			_lowTemp=-1;
			_highTemp=-1;
			_lowHum=-1;
			_highHum=-1;
			_lowPressure=-1;
			_highPressure=-1;
			_lowSignPost=-1;
			_highSignPost=-1;
			_zoneName="";
			_zoneId=-1;
			_needUpdate=true;
		}
		/// <summary>
		/// Drops alarm flags and countdowns at once, without waiting for three clear readings.
		/// Signpost, sensors and zone are left as they are.
		/// </summary>
		public void forceResetEvents()
		{
			_hasMotion=false;
			_hasTamper=false;
			_hasPanic=false;
			_hasLowBattery=false;
			_hasSensorLowBattery=false;
			_hasDoor=false;
            _hasDryContact = false;
			_hasFluid=false;
			_hasFluidDisconnect=false;

		    _motionCount=0;
			_tamperCount=0;
			_panicCount=0;
			_lowBatteryCount=0;
			_sensorLowBatteryCount=0;
			_fluidDisconnectCount=0;
			_fluidCount=0;
		}
		/// <summary>
		/// Two tags are equal when both id and group match, compared ordinally; a different runtime
		/// type is never equal.
		/// </summary>
		public bool Equals(Object that)
		{
			if (that==null) return false;
			if (this.GetType()!=that.GetType()) return false;
			return (this._id.Equals(((Tag)that)._id) && this._group.Equals(((Tag)that)._group));
		}
		
		/// <summary>
		/// Builds one asset element wrapping a tag element, with the name, description and text
		/// fields escaped by SecurityElement.Escape and numbers in invariant culture.
		/// </summary>
		public string toXml()
		{
		  System.Text.StringBuilder XmlString=new System.Text.StringBuilder("        <asset");
          
		  if (_assetName!=null)
			  XmlString.Append(" name=\"" + SecurityElement.Escape(_assetName) + "\"");
		  if (_description!=null)
			  XmlString.Append(" desc=\"" + SecurityElement.Escape(_description) + "\"");
		  if (_zoneId!=-1)
			  XmlString.Append(" zoneid=\"" + _zoneId + "\"");
          
          // lastseen is the last-beacon time in whole seconds, for example 1500 ms gives 1.
          XmlString.Append(">\n            <tag id=\""+SecurityElement.Escape(_id)+"\" taggroupid=\""+SecurityElement.Escape(_group)+"\" lastseen=\""+_lastBeacon/1000+"\"");
		  if (LowBattery) XmlString.Append(" battery=\"yes\"");
		  if (Motion) XmlString.Append(" motion=\"yes\"");
		  if (Panic) XmlString.Append(" panic=\"yes\"");
		  // For the matching treat codes, the door, dry-contact and fluid attributes are always
		  // written, showing both states; the other flags appear only when raised.
		  if (TreatCode=="04C") XmlString.Append(" door=\""+(Door?"open":"closed")+"\"");
          if (TreatCode == "04I") XmlString.Append(" drycontact=\"" + (DryContact ? "open" : "closed") + "\"");
		  if (TreatCode=="04J") XmlString.Append(" fluid=\""+(Fluid?"wet":"dry")+"\"");
		  if (FluidDisconnect) XmlString.Append(" fluiddisconnect=\"yes\"");
		  if (Tamper) XmlString.Append(" tamper=\"yes\"");
		  if (HasTemp) XmlString.Append(" temp=\""+Temp.ToString(CultureInfo.InvariantCulture)+"\"");
		  if (HasHum) XmlString.Append(" humidity=\""+Humidity.ToString(CultureInfo.InvariantCulture)+"\"");
		  if (HasPressure) XmlString.Append(" pressure=\""+Pressure.ToString(CultureInfo.InvariantCulture)+"\"");
		  // bool.ToString writes "True" here, not the "yes" used by the other flags.
		  if (SensorLowBattery) XmlString.Append(" sensorlowbattery=\""+SensorLowBattery.ToString()+"\"");
		  XmlString.Append("/>\n        </asset>\n");

		  return XmlString.ToString();
		}

		/// <summary>
		/// Requires a non-empty id, group and stored asset name; the id fallback of AssetName does
		/// not count.
		/// </summary>
		public bool valid()
		{
			if (this._id==null || this._id=="" || this._group==null ||this._group=="" || this._assetName==null || this._assetName=="") return false;
			return true;
		}
		
		/// <summary>
		/// Matches the names case-insensitively; any other name is ignored.
		/// </summary>
		public void setValue(string name, string value)
		{
			try
			{
				// A zoneid that is not a number raises FormatException, which is logged below and
				// leaves the zone unchanged.
				if (name.Equals("name",StringComparison.CurrentCultureIgnoreCase))
					this._assetName=value;
				else if (name.Equals("desc",StringComparison.CurrentCultureIgnoreCase))
					this._description=value;
				else if (name.Equals("zoneid",StringComparison.CurrentCultureIgnoreCase))
					this._zoneId=Convert.ToInt32(value);
			} 
			catch (System.ArgumentException e)
			{
				System.Console.WriteLine("{0} caught and ignored. {1}: {2}",e.GetType().Name, e.StackTrace, e.Message);
			}
			catch (System.FormatException e)
			{
				System.Console.WriteLine("{0} caught and ignored. {1}: {2}",e.GetType().Name, e.StackTrace, e.Message);
			}
		}


		/// <summary>
		/// Reads fields in exactly the order save writes them, so both methods must change
		/// together.
		/// </summary>
		public System.IO.BinaryReader load (System.IO.BinaryReader r)
		{
			try
			{
				this._id=r.ReadString();
				_group=r.ReadString();
				_assetName=r.ReadString();
				_description=r.ReadString();
				this._uid=r.ReadInt32();
				// The setters arm the countdowns, which are not part of the record.
				setMotion(r.ReadBoolean());
				setTamper(r.ReadBoolean());
				setPanic(r.ReadBoolean());
				setLowBattery(r.ReadBoolean());
				setDoor(r.ReadBoolean());
				this._signpost=r.ReadString();
				// Gives a restored signpost the full three-miss countdown, as a fresh reading
				// would.
				_signpostCount=3;
				this._ssid=r.ReadInt32();
				this._zoneId=r.ReadInt32();
				this._lastBeacon=r.ReadInt64();
				this._enabled=r.ReadBoolean();
			}
			catch (System.Exception)
			{
				// On any read failure the reader is closed and null is returned, so callers must
				// check the result before reading the next record.
				r.Close();
				r=null;
			}
			return r;
		}

		/// <summary>
		/// Writes the identity, five flags, signpost, SSI, zone, last beacon and enabled state;
		/// sensor values, treat code and countdowns are not stored.
		/// </summary>
		public System.IO.BinaryWriter save (System.IO.BinaryWriter w)
		{
			try
			{
				w.Write(this._id);
				w.Write(_group);
				w.Write(_assetName);
				w.Write(_description);
				w.Write(this._uid);
				w.Write(_hasMotion);
				w.Write(_hasTamper);
				w.Write(_hasPanic);
				w.Write(_hasLowBattery);
				w.Write(_hasDoor);
				w.Write(this._signpost);
				w.Write(this._ssid);
				w.Write(this._zoneId);
				w.Write(this._lastBeacon);
				w.Write(this._enabled);
			}
			catch (System.Exception)
			{
				// BinaryWriter throws on a null string, so a null name or description also ends
				// here, with the writer closed and null returned.
				w.Close();
				w=null;
			}
			return w;
		}

		/// <summary>
		/// The group and id are joined with no separator, followed by the stored name in
		/// parentheses.
		/// </summary>
		public override string ToString()
		{
			return _group+_id+" ("+_assetName+")";
		}
	}
}
