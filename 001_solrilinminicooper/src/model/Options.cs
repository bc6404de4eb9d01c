/*
 * Holds display and alert settings and moves them between instances and a binary stream. update
 * copies another instance field by field and reports which fields changed as a bit mask. load and
 * save read and write the same nine fields in the same order, and that order is the stream format.
 */
using System;
using System.IO;

namespace solrilin.minicooper.model
{
	[Serializable]
	public class Options
	{
		private int _sound = 0;
		private int _vibrate = 0;
		/// <summary>
		/// Defaults to 8 until update or load replaces it.
		/// </summary>
		private short _range = 8;
		private short _sortBy = 0;
		private bool _tagName = true; // show tag name
		private bool _showZone = true; // show zone
		private short _color = 0;
		private bool _statusBar = true; // show status bar
		private int _units = 0; // 0 = metric, 1 = english

		public Options()
		{
		}

		public int Sound
		{
			get { return _sound; }
			set { _sound = value; }
		}

		public int Units
		{
			get { return _units; }
			set { _units = value; }
		}

		public int Vibrate
		{
			get { return _vibrate; }
			set { _vibrate = value; }
		}

		public short Range
		{
			get { return _range; }
			set { _range = value; }
		}

		public short SortBy
		{
			get { return _sortBy; }
			set { _sortBy = value; }
		}

		public bool TagName
		{
			get { return _tagName; }
			set { _tagName = value; }
		}

		public bool ShowZone
		{
			get { return _showZone; }
			set { _showZone = value; }
		}

		public short Color
		{
			get { return _color; }
			set { _color = value; }
		}

		public bool StatusBar
		{
			get { return _statusBar; }
			set { _statusBar = value; }
		}

		/// <summary>
		/// Each differing field sets one bit, in field order: sound 1, vibrate 2, range 4, sortBy
		/// 8, tagName 16, showZone 32, color 64, statusBar 128, units 256. For example, if only
		/// Range and Units differ, the result is 4 | 256 = 260. A result of 0 means nothing
		/// changed. op must not be null.
		/// </summary>
		public uint update(Options op)
		{
			uint changed = 0;
			if (_sound != op.Sound)
			{
				_sound = op.Sound;
				changed |= 1u;
			}
			if (_vibrate != op.Vibrate)
			{
				_vibrate = op.Vibrate;
				changed |= 2u;
			}
			if (_range != op.Range)
			{
				_range = op.Range;
				changed |= 4u;
			}
			if (_sortBy != op.SortBy)
			{
				_sortBy = op.SortBy;
				changed |= 8u;
			}
			if (_tagName != op.TagName)
			{
				_tagName = op.TagName;
				changed |= 16u;
			}
			if (_showZone != op.ShowZone)
			{
				_showZone = op.ShowZone;
				changed |= 32u;
			}
			if (_color != op.Color)
			{
				_color = op.Color;
				changed |= 64u;
			}
			if (_statusBar != op.StatusBar)
			{
				_statusBar = op.StatusBar;
				changed |= 128u;
			}
			if (_units != op.Units)
			{
				_units = op.Units;
				changed |= 256u;
			}
			return changed;
		}

		/// <summary>
		/// Reads 21 bytes: three Int32 (12), three Int16 (6) and three Boolean (3). On success it
		/// returns the same reader so the caller can keep reading. If any read throws, for example
		/// at end of stream, it closes the reader and returns null. Fields read before the failure
		/// keep their new values.
		/// </summary>
		public BinaryReader load(BinaryReader inp)
		{
			// load from buffer

			try
			{
				_sound = inp.ReadInt32();
				_vibrate = inp.ReadInt32();
				_range = inp.ReadInt16();
				_sortBy = inp.ReadInt16();
				_tagName = inp.ReadBoolean();
				_showZone = inp.ReadBoolean();
				_color = inp.ReadInt16();
				_statusBar = inp.ReadBoolean();
				_units = inp.ReadInt32();
			}
			catch (Exception)
			{
				inp.Close();
				inp = null;
			}
			return inp;
		}

		/// <summary>
		/// Writes the fields in exactly the order load reads them, so any added or reordered field
		/// must change both methods. On failure it closes the writer and returns null.
		/// </summary>
		public BinaryWriter save(BinaryWriter outp)
		{
			//  save onto buffer

			try
			{
				outp.Write(_sound);
				outp.Write(_vibrate);
				outp.Write(_range);
				outp.Write(_sortBy);
				outp.Write(_tagName);
				outp.Write(_showZone);
				outp.Write(_color);
				outp.Write(_statusBar);
				outp.Write(_units);
			}
			catch (Exception)
			{
				outp.Close();
				outp = null;
			}
			return outp;
		}
	}
}
