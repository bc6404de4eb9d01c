/*
 * Keeps saved state (last email, file name, reader family, current reader info, options, and lists
 * of tags, zones, groups and readers) in one binary file under the common application data folder.
 * The file holds three header strings, then six sections in a fixed order: each list is an Int32
 * count followed by that many records, and reader info and options are an Int32 flag followed by
 * the object. Every section helper returns the stream on success, or closes it and returns null,
 * and the caller stops at the first null.
 */
using System;
using System.IO;
using solrilin.minicooper;
using solrilin.minicooper.model;
using solrilin.minicooper.reader;
using System.Collections.Generic;

namespace solrilin.minicooper.util
{
	public class Store
	{
		String _lastEmail = "";
		String _fileName = "";
		String _readerFamily = "";

		List<Tag> _tags;
		List<Group> _groups;
		List<Zone> _zones;
		List<ReaderInfo> _readers;
		ReaderInfo _readerInfo;
		Options _options;
		string _path;

		public Store(string path)
		{
			// The directory is created if absent, so later opens of the file never fail for lack
			// of a folder.
			string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
			dir = dir + "\\" + "RF Code" + "\\" + "MobileTrak Lite";
			if (!Directory.Exists(dir))
				Directory.CreateDirectory(dir);
			_path = dir + "\\" + path;
		}

		public List<Tag> Tags
		{
			get { return _tags; }
			set { _tags = value; }
		}
		public List<Zone> Zones
		{
			get { return _zones; }
			set { _zones = value; }
		}
		public List<Group> Groups
		{
			get { return _groups; }
			set { _groups = value; }
		}
		public List<ReaderInfo> Readers
		{
			get { return _readers; }
			set { _readers = value; }
		}
		public ReaderInfo Reader
		{
			get { return _readerInfo; }
		}
		public Options Options
		{
			get { return _options; }
		}
		public string LastEmail
		{
			get { return _lastEmail; }
			set { _lastEmail = value; }
		}
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}
		public string ReaderFamily
		{
			get { return _readerFamily; }
			set 
			{
				// Null becomes empty so that serialize never passes a null string to
				// BinaryWriter.Write, which would throw.
				if (value == null)
					_readerFamily = "";
				else
					_readerFamily = value; 
			}
		}


		/// <summary>
		/// Returns at once when no file exists. Reader info and options are then fresh defaults,
		/// and the lists keep whatever they held before. Returns 0, or non-zero when a section
		/// failed to load.
		/// </summary>
		public int deserialize()
		{
			int failures = 0;
			FileStream fs = null;

			// Defaults are made before the file check, so reader info and options are reset even
			// when nothing is read, and loadReaderInfo and loadOptions have objects to fill.
			_readerInfo = new ReaderInfo();
			_options = new Options();

			if (File.Exists(_path))
			{
				fs = new FileStream(_path, FileMode.Open, FileAccess.Read);
			}
			else
				return failures;

			BinaryReader br = new BinaryReader(fs);
			try
			{
				_lastEmail = br.ReadString();
				_fileName = br.ReadString();
				_readerFamily = br.ReadString();

				// Shifting zero changes nothing here. Each section shifts the mask and sets the
				// low bit on failure, but loading stops at the first failure, so the result is 0
				// or 1: e.g. reader info and options succeed (0, 0), tags fail giving (0 << 1) | 1
				// = 1, and zones, groups and readers are skipped.
				failures <<= 1;
				br = loadReaderInfo(br);

				failures = (failures << 1) | (br == null ? 1 : 0);

				if (br != null)
				{
					br = loadOptions(br);
					failures = (failures << 1) | (br == null ? 1 : 0);
				}
				if (br != null)
				{
					// Loaded entries are appended to any list already present rather than
					// replacing it.
					br = loadTags(br);
					failures = (failures << 1) | (br == null ? 1 : 0);
				}
				if (br != null)
				{
					br = loadZones(br);
					failures = (failures << 1) | (br == null ? 1 : 0);
				}
				if (br != null)
				{
					br = loadGroups(br);
					failures = (failures << 1) | (br == null ? 1 : 0);
				}
				if (br != null)
				{
					br = loadReaders(br);
					failures = (failures << 1) | (br == null ? 1 : 0);
				}
			}
			catch (EndOfStreamException ex)
			{
				// Section helpers catch their own errors, so this is reached when the file is too
				// short for the three header strings; it sets the low failure bit.
				Console.WriteLine("{0} caught and ignored. Using default values.", ex.GetType().Name);
				failures |= 1;
			}
			finally
			{
				// A helper that failed has already closed the stream and returned null, so only a
				// stream still held is closed here.
				if (br != null)
					br.Close();
			}

			return failures;
		}
		/// <summary>
		/// Writes sections in the exact order deserialize reads them. Any change to one side needs
		/// the same change to the other. Returns 0, or non-zero when the file could not be written
		/// whole.
		/// </summary>
		public int serialize()
		{
			int failures = 0;
			BinaryWriter bw = null;

			try
			{
				// FileMode.Create replaces any existing file, so a write that fails partway leaves
				// a short file that deserialize then reports as failed.
				bw = new BinaryWriter(File.Open(_path, FileMode.Create));

				bw.Write(_lastEmail);
				bw.Write(_fileName);
				bw.Write(_readerFamily);

				failures <<= 1;
				bw = saveReaderInfo(bw);
				failures = (failures << 1) | (bw == null ? 1 : 0);

				if (bw != null)
				{
					bw = saveOptions(bw);
					failures = (failures << 1) | (bw == null ? 1 : 0);
				}
				if (bw != null)
				{
					bw = saveTags(bw);
					failures = (failures << 1) | (bw == null ? 1 : 0);
				}
				if (bw != null)
				{
					bw = saveZones(bw);
					failures = (failures << 1) | (bw == null ? 1 : 0);
				}
				if (bw != null)
				{
					bw = saveGroups(bw);
					failures = (failures << 1) | (bw == null ? 1 : 0);
				}
				if (bw != null)
				{
					bw = saveReaders(bw);
					failures = (failures << 1) | (bw == null ? 1 : 0);
				}
			}
			catch (Exception ex)
			{
				// Any exception, including failure to open the file, is logged and flagged; if the
				// open failed bw is still null and finally has nothing to close.
				Console.WriteLine("{0} caught and ignored. {1}: {2}", ex.GetType().Name, ex.StackTrace, ex.Message);
				failures |= 1;
			}
			finally
			{
				if (bw != null)
					bw.Close();
			}

			return failures;
		}



		
		#region private movers
		/// <summary>
		/// Reads a count, then that many records; a count of zero or less leaves _tags as it was,
		/// possibly null. A record that fails ends the loop and is not added, while earlier ones
		/// stay.
		/// </summary>
		private BinaryReader loadTags(BinaryReader r)
		{
			try
			{
				int n = r.ReadInt32();
				if (n > 0)
				{
					for (int i = 0; i < n; i++)
					{
						Tag tag = new Tag("", "");
						r = tag.load(r);
						if (r == null)
							break;
						if (_tags == null)
							_tags = new List<Tag>();
						_tags.Add(tag);
					}
				}
			}
			catch (Exception ex)
			{
				r.Close();
				r = null;
			}

			return r;
		}
		private BinaryReader loadZones(BinaryReader r)
		{
			try
			{
				int n = r.ReadInt32();
				if (n > 0)
				{
					for (int i = 0; i < n; i++)
					{
						Zone zone = new Zone();
						r = zone.load(r);
						if (r == null)
							break;
						if (_zones == null)
							_zones = new List<Zone>();
						_zones.Add(zone);
					}
				}
			}
			catch (Exception ex)
			{
				r.Close();
				r = null;
			}

			return r;
		}
		private BinaryReader loadGroups(BinaryReader r)
		{
			try
			{
				int n = r.ReadInt32();
				if (n > 0)
				{
					for (int i = 0; i < n; i++)
					{
						Group group = new Group("");
						r = group.load(r);
						if (r == null)
							break;
						if (_groups == null)
							_groups = new List<Group>();
						_groups.Add(group);
					}
				}
			}
			catch (Exception ex)
			{
				r.Close();
				r = null;
			}

			return r;
		}
		private BinaryReader loadReaders(BinaryReader r)
		{
			try
			{
				int n = r.ReadInt32();
				if (n > 0)
				{
					for (int i = 0; i < n; i++)
					{
						ReaderInfo info = new ReaderInfo();
						r = info.load(r);
						if (r == null)
							break;
						if (_readers == null)
							_readers = new List<ReaderInfo>();
						_readers.Add(info);
					}
				}
			}
			catch (Exception ex)
			{
				r.Close();
				r = null;
			}

			return r;
		}
		private BinaryReader loadReaderInfo(BinaryReader r)
		{
			try
			{
				// The flag written by saveReaderInfo says whether a record follows; with 0 the
				// default from deserialize is kept.
				int n = r.ReadInt32();
				if (n > 0)
				{
					r = _readerInfo.load(r);
				}
			}
			catch (Exception ex)
			{
				r.Close();
				r = null;
			}

			return r;
		}
		private BinaryReader loadOptions(BinaryReader r)
		{
			try
			{
				int n = r.ReadInt32();
				if (n > 0)
				{
					r = _options.load(r);
				}
			}
			catch (Exception ex)
			{
				r.Close();
				r = null;
			}

			return r;
		}

		private BinaryWriter saveTags(BinaryWriter w)
		{
			try
			{
				// A null list is written as count 0, which loadTags reads back as no entries
				// without creating the list.
				int n = _tags != null ? _tags.Count : 0;
				w.Write(n);

				if (n > 0)
				{
					foreach (Tag tag in _tags)
					{						
						w = tag.save(w);
						if (w == null)
							break;
					}
				}
			}
			catch (Exception ex)
			{
				w.Close();
				w = null;
			}
			return w;
		}
		private BinaryWriter saveZones(BinaryWriter w)
		{
			try
			{
				int n = _zones != null ? _zones.Count : 0;
				w.Write(n);

				if (n > 0)
				{
					foreach (Zone zone in _zones)
					{
						w = zone.save(w);
						if (w == null)
							break;
					}
				}
			}
			catch (Exception ex)
			{
				w.Close();
				w = null;
			}
			return w;
		}
		private BinaryWriter saveGroups(BinaryWriter w)
		{
			try
			{
				int n = _groups != null ? _groups.Count : 0;
				w.Write(n);

				if (n > 0)
				{
					foreach (Group group in _groups)
					{
						w = group.save(w);
						if (w == null)
							break;
					}
				}
			}
			catch (Exception ex)
			{
				w.Close();
				w = null;
			}
			return w;
		}
		private BinaryWriter saveReaders(BinaryWriter w)
		{
			try
			{
				int n = _readers != null ? _readers.Count : 0;
				w.Write(n);

				if (n > 0)
				{
					foreach (ReaderInfo info in _readers)
					{
						w = info.save(w);
						if (w == null)
							break;
					}
				}
			}
			catch (Exception ex)
			{
				w.Close();
				w = null;
			}
			return w;
		}
		private BinaryWriter saveReaderInfo(BinaryWriter w)
		{
			try
			{
				// Flag 1 and the record are written when reader info exists, else flag 0 alone;
				// _readerInfo and _options have no setters, so serialize before any deserialize
				// writes both flags as 0.
				int n = _readerInfo == null ? 0 : 1;
				w.Write(n);
				if (n > 0)
				{
					w = _readerInfo.save(w);
				}
			}
			catch (Exception ex)
			{
				w.Close();
				w = null;
			}
			return w;
		}
		private BinaryWriter saveOptions(BinaryWriter w)
		{
			try
			{
				int n = _options == null ? 0 : 1;
				w.Write(n);
				if (n > 0)
				{
					w = _options.save(w);
				}
			}
			catch (Exception ex)
			{
				w.Close();
				w = null;
			}
			return w;
		}
		#endregion
	}
}
