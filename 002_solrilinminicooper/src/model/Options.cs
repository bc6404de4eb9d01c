/*
 * Holds user settings with defaults: range 8, with tag name, zone and status bar turned on. It can
 * take on another instance's values while reporting which fields changed, and it can write its
 * fields to a binary stream and read them back. save and load must keep the same field order and
 * widths. A null return from either one means the stream failed and has been closed.
 */
using System;
using System.IO;

using solrilin.minicooper.util;

namespace solrilin.minicooper.model
{
    [Serializable]
    public class Options
    {
        private int _sound;
        private int _vibrate;
        private short _range = 8;
        private short _sortBy;
        private bool _tagName = true;
        private bool _showZone = true;
        private short _color;
        private bool _statusBar = true;
        private int _units;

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
        /// Copies each field that differs in op and sets one bit per changed field: Sound 1,
        /// Vibrate 2, Range 4, SortBy 8, TagName 16, ShowZone 32, Color 64, StatusBar 128, Units
        /// 256. For example, an op that differs only in Range and Color returns 4|64 = 68, and 0
        /// means nothing changed. op must not be null.
        /// </summary>
        public uint update(Options op)
        {
            uint flags = 0;
            if (_sound != op.Sound)
            {
                _sound = op.Sound;
                flags |= 1u;
            }

            if (_vibrate != op.Vibrate)
            {
                _vibrate = op.Vibrate;
                flags |= 2u;
            }

            if (_range != op.Range)
            {
                _range = op.Range;
                flags |= 4u;
            }

            if (_sortBy != op.SortBy)
            {
                _sortBy = op.SortBy;
                flags |= 8u;
            }


            if (_tagName != op.TagName)
            {
                _tagName = op.TagName;
                flags |= 16u;
            }

            if (_showZone != op.ShowZone)
            {
                _showZone = op.ShowZone;
                flags |= 32u;
            }

            if (_color != op.Color)
            {
                _color = op.Color;
                flags |= 64u;
            }

            if (_statusBar != op.StatusBar)
            {
                _statusBar = op.StatusBar;
                flags |= 128u;
            }

            if (_units != op.Units)
            {
                _units = op.Units;
                flags |= 256u;
            }


            return flags;
        }


        /// <summary>
        /// Reads the fields in the exact order and widths that save writes: int32, int32, int16,
        /// int16, bool, bool, int16, bool, int32, which is 21 bytes in all. On any exception, such
        /// as the stream ending early, the reader is closed and null is returned. Fields read
        /// before the failure keep their new values.
        /// </summary>
        public BinaryReader load(BinaryReader r)
        {
            try
            {
                _sound = r.ReadInt32();
                _vibrate = r.ReadInt32();
                _range = r.ReadInt16();
                _sortBy = r.ReadInt16();
                _tagName = r.ReadBoolean();
                _showZone = r.ReadBoolean();
                _color = r.ReadInt16();
                _statusBar = r.ReadBoolean();
                _units = r.ReadInt32();
            }
            catch (Exception)
            {
                r.Close(); r = null;
            }

            return r;
        }

        /// <summary>
        /// Writes the same 21-byte layout that load expects, so a change to one method must be made
        /// in the other too. On failure the writer is closed and null is returned.
        /// </summary>
        public BinaryWriter save(BinaryWriter w)
        {
            try
            {
                w.Write(_sound);
                w.Write(_vibrate);
                w.Write(_range);
                w.Write(_sortBy);
                w.Write(_tagName);
                w.Write(_showZone);
                w.Write(_color);
                w.Write(_statusBar);
                w.Write(_units);
            }
            catch (Exception)
            {
                w.Close(); w = null;
            }
            return w;
        }
    }
}
