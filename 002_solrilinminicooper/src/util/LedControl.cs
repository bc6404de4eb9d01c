using System.Runtime.InteropServices;

namespace solrilin.minicooper.util
{
	/// <summary>
	/// Switches the device's notification LEDs through the native calls in CoreDll.
	/// </summary>
	public class LedControl
	{
		#region Structures
		public enum LedState
		{
			Off             = 0,
			On              = 1,
			Blink           = 2
		}; 

		/// <summary>
		/// These structs are passed to native code by reference. Reordering or retyping fields
		/// changes what the native side reads or writes.
		/// </summary>
		public struct NLED_COUNT_INFO
		{
			public uint  cLeds; // returns count of leds in device
		};

		public struct NLED_SUPPORTS_INFO 
		{
			private uint ledNum;                                // Do not modify ledNum
			private long lCycleAdjust;                          // Do not modify lCycleAdjust
			private bool fAdjustTotalCycleTime;                 // Do not modify fAdjustTotalCycleTime
			private bool fAdjustOnTime;                         // Do not modify fAdjustOnTime
			private bool fAdjustOffTime;                        // Do not modify fAdjustOffTime
			private bool fMetaCycleOn;                          // Do not modify fMetaCycleOn
			private bool fMetaCycleOff;                        // Do not modify fMetaCycleOff
		};

		public struct NLED_SETTINGS_INFO
		{
			public  uint    ledNum;                             // LED number to set, each LED is independent
			public  int     offOnBlink;                         // Set to LedState.Off, LedState.On, or LedState.Blink
			public  long    totalCycleTime;                     // Blink cycle time in uSec, typical value is 1000000 for 1 sec.
			public  long    onTime;                             // uSec of a blink cycle when led is "on"
			public  long    offTime;                            // uSec of a blink cycle when led is "off"
			public  int     metaCycleOn;                        // Number of blink cycles to repeat before going into metacyle off
			public  int     metaCycleOff;                       // Number of blink cycles to stay off before repeating metacyle
		};
		#endregion

		#region Constants
		// Used as nDeviceIds by NLedGetDeviceInfo
		public const int NLED_COUNT_INFO_ID                  = 0;   // pOutput is a pointer to NLED_COUNT_INFO
		public const int NLED_SUPPORTS_INFO_ID               = 1;   // pOutput is a pointer to NLED_SUPPORTS_INFO
		public const int NLED_SETTINGS_INFO_ID               = 2;   // pInput is a pointer to NLED_SETTINGS_INFO
		#endregion

		#region Variable declarations
		private uint _devCount;
		#endregion

		#region library access
		/// <summary>
		/// Both imports bind to the same native entry. nDeviceId selects which struct it fills, and
		/// must match the struct type passed.
		/// </summary>
		[DllImport("CoreDll.DLL", EntryPoint="NLedGetDeviceInfo", SetLastError=true)]
		public static extern bool NLedGetDeviceCount(uint nDeviceId, ref NLED_COUNT_INFO pOutput);

		[DllImport("CoreDll.DLL", EntryPoint="NLedGetDeviceInfo", SetLastError=true)]
		public static extern bool NLedGetDeviceSupports(uint nDeviceId, ref NLED_SUPPORTS_INFO pOutput);

		[DllImport("CoreDll.DLL", EntryPoint="NLedSetDevice", SetLastError=true)]
		public static extern bool NLedSetDevice(uint nDeviceId, ref NLED_SETTINGS_INFO pInput);
		#endregion

		/// <summary>
		/// If the count query fails, _devCount stays 0, so LedCount reports 0.
		/// </summary>
		public LedControl()
		{
			NLED_COUNT_INFO info = new NLED_COUNT_INFO();
			if(NLedGetDeviceCount(NLED_COUNT_INFO_ID, ref info))
				_devCount = info.cLeds;
		}

		/// <summary>
		/// Only ledNum and offOnBlink are set; the blink timing fields stay zero. Returns the
		/// native call's result.
		/// </summary>
		public bool SetLedStatus(uint led, LedState newState)
		{
			NLED_SETTINGS_INFO info = new NLED_SETTINGS_INFO();

			info.ledNum = led;
			info.offOnBlink = (int)newState;

			return NLedSetDevice(NLED_SETTINGS_INFO_ID, ref info);
		}

        int _duration = 400;

		public void play(int duration)
		{
		}
        public uint LedCount
        {
            get { return _devCount; }
        }

		public int Duration
		{
			get{return _duration;}
			set{_duration = value;}
		}
	}
}
