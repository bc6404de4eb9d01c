using System;
using System.IO;
using System.Reflection;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.Devices;

namespace solrilin.minicooper.util
{
	public class Sound
	{
		// These pitches are 3 octaves higher than middle C (261.26 Hz).
		public enum Pitch
		{
			C = 2093,
			Csharp = 2217,
			Dflat = 2217,
			D = 2349,
			Dsharp = 2489,
			Eflat = 2489,
			E = 2637,
			F = 2794,
			Fsharp = 2960,
			Gflat = 2960,
			G = 3136,
			Gsharp = 3322,
			Aflat = 3322,
			A = 3520,
			Asharp = 3729,
			Bflat = 3729,
			B = 3951,
			Rest = 0
		}

		// This Duration enumeration assumes a tempo of 60 beats per minute => quarter-note gets one beat.
		public enum Duration
		{
			DottedWhole = 6000,
			Whole = 4000,
			DottedHalf = 3000,
			Half = 2000,
			DottedQuarter = 1500,
			Quarter = 1000,
			DottedEighth = 750,
			Eighth = 500,
			DottedSixteenth = 375,
			Sixteenth = 250,
			DottedThirtySecond = 187,
			ThirtySecond = 125
		}
		
		private uint _tempo = 60;


		public Sound()
		{
			// Ten slots; indexes outside 0-9 are ignored by every add and play method. The backing
			// arrays are static, so a new Sound resets the slots shared by all instances.
			_fileNames = new string[10];
			_soundBytes = new byte[10][];
			_alertBytes = null;
		}

		private static string[] _fileNames;

		public void addSoundFile( string fileName, int index )
		{
			if( index >= 0 && index < 10 )
			{
				_fileNames[index] = fileName;
			}
		}
		
		private static byte[] _alertBytes;
		private static byte[][] _soundBytes;

		public bool addSoundBytes( string path, int index )
		{
			using( Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream( path ) )
			{
				if( s != null )
				{
					if( index >= 0 && index < 10 )
					{
						_soundBytes[index] = new byte[s.Length];
						if( _soundBytes[index] != null )
						{
							// One Read call is assumed to fill the whole buffer; the resource length
							// must fit in an int.
							s.Read( _soundBytes[index], 0, ( int )s.Length );
							return true;
						}
					}
				}
			}
			return false;
		}

		public bool addAlertBytes( string path )
		{
			using( Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream( path ) )
			{
				if( s != null )
				{
					_alertBytes = new byte[s.Length];
					if( _alertBytes != null )
					{
						s.Read( _alertBytes, 0, ( int )s.Length );
						return true;
					}
				}
			}
			return false;
		}
		
		public uint Tempo
		{
			get{ return _tempo; }
			
			set
			{
				if( value >= 30 && value <= 180 )	// limit from 180 beats/min to 30 beats/min
				{
					_tempo = value;
				}
			}
		}
		
		public void alert()
		{
			if( _alertBytes != null && _alertBytes.Length > 0 )
			{
				Audio mp3 = new Audio();
				mp3.Play( _alertBytes, AudioPlayMode.Background );
			}
		}
		
		/// <summary>
		/// Slot 5 is used as the beep; a file name there is preferred over embedded bytes.
		/// </summary>
		public void play()				// plays the "beep" sound
		{
			if( _fileNames[5] != null && _fileNames[5].Length > 0 )
			{
				Audio mp3 = new Audio();
				mp3.Play( _fileNames[5], AudioPlayMode.Background );
			}
			else if( _soundBytes[5] != null && _soundBytes[5].Length > 0 )
			{
				Audio mp3 = new Audio();
				mp3.Play( _soundBytes[5], AudioPlayMode.Background );
			}
		}
		
		/// <summary>
		/// A file name in a slot is preferred over embedded bytes for that slot.
		/// </summary>
		public void play( int index )	// plays one of the sound files
		{
			if( index >=0 && index < 10 )
			{
				if( _fileNames[index] != null && _fileNames[index].Length > 0 )
				{
					Audio mp3 = new Audio();
					mp3.Play( _fileNames[index], AudioPlayMode.Background );
				}
				else if( _soundBytes[index] != null && _soundBytes[index].Length > 0 )
				{
					Audio mp3 = new Audio();
					mp3.Play( _soundBytes[index], AudioPlayMode.Background );
				}
			}
		}
		
		public void play( Pitch pitch, int octave, int duration )
		{
			uint pch = ( uint )pitch;
			// Pitches are given for octave 7; each octave lower halves the frequency and each
			// octave higher doubles it, e.g. A (3520) at octave 4 gives 3520 >> 3 = 440 Hz.
			if( octave > 7 )
				pch <<= ( octave - 7 );
			else
				pch >>= ( 7 - octave );		// adjust the output to the specified octave
			// A rest, or a pitch outside the 37 to 32767 Hz that Console.Beep sounds, is silence
			// for the duration.
			if( pch >= 37 && pch <= 32767 )
				Console.Beep( ( int )pch, duration );
			else
				System.Threading.Thread.Sleep( duration );
		}
	}
}
