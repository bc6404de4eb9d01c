/*
 * Holds one loaded setup: tags, tag groups, zones, reader entries, a file name and a reader
 * family. Tags and zones are each kept twice, once in a list and once in a Hashtable for lookup.
 * Tags are keyed by Id joined with Group, and zones by RlVal. The add, delete and clear methods
 * keep each list and its hash in step, but replacing a list through its setter leaves the matching
 * hash untouched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using solrilin.minicooper.reader;

namespace solrilin.minicooper.model
{
	[Serializable]
	public class Configuration
	{
		/// <summary>
		/// Tags, groups and zones are copied into new lists, while readers is stored as passed. A
		/// tag whose key is empty, or repeats an earlier key, is left out of both the list and the
		/// hash. Every zone enters the list, but only the first zone with a given non-empty RlVal
		/// enters the hash.
		/// </summary>
		public Configuration( List<Tag> tags, List<Group> groups, List<Zone> zones, List<ReaderInfo> readers, string fileName, string readerFamily )
		{
			_tags = new List<Tag>();
			_groups = new List<Group>();
			_zones = new List<Zone>();
			_readers = readers;
			_fileName = fileName;
			_readerFamily = readerFamily;
			_tagHash = new Hashtable();

			string key;
			if( tags != null )
			{
				foreach( Tag t in tags )
				{
					key = t.Id + t.Group;
					if( key.Length > 0 && !_tagHash.Contains( key ) )
					{
						_tags.Add( t );
						_tagHash.Add( key, t );
					}
				}
			}
			if( groups != null )
			{
				foreach( Group g in groups )
				{
					_groups.Add( g );
				}
			}

			_zoneHash = new Hashtable();
			if( zones != null )
			{
				foreach( Zone z in zones )
				{
					_zones.Add( z );
					if( z.RlVal != "" && !_zoneHash.Contains( z.RlVal ) )
					{
						_zoneHash.Add( z.RlVal, z );
					}
				}
			}
		}

		/// <summary>
		/// ReaderFamily stays null here.
		/// </summary>
		public Configuration()
		{
			_tags = new List<Tag>();
			_groups = new List<Group>();
			_zones = new List<Zone>();
			_readers = new List<ReaderInfo>();
			_fileName = "";
			_tagHash = new Hashtable();
			_zoneHash = new Hashtable();
		}


		List<Tag> _tags;
		public List<Tag> Tags
		{
			get{ return _tags; }
			set{ _tags = value; }
		}
		string _readerFamily;
		public string ReaderFamily
		{
			get{ return _readerFamily; }
			set{ _readerFamily = value; }
		}
		Hashtable _tagHash;
		public Hashtable TagHash
		{
			get{ return _tagHash; }
		}
		
		List<Group> _groups;
		public List<Group> Groups
		{
			get{ return _groups; }
			set{ _groups = value; }
		}
		List<Zone> _zones;
		public List<Zone> Zones
		{
			get{ return _zones; }
			set{ _zones = value; }
		}
		Hashtable _zoneHash;
		public Hashtable ZoneHash
		{
			get{ return _zoneHash; }
		}
		
		List<ReaderInfo> _readers;
		public List<ReaderInfo> Readers
		{
			get{ return _readers; }
		}
		
		string _fileName;
		public string FileName
		{
			get{ return _fileName; }
			set{ _fileName = value; }
		}

		public void addTag( Tag t )
		{
			// The tag is ignored if it equals one already listed, if its key is empty, or if its
			// key is already taken.
			if( !_tags.Contains( t ) )
			{
				string key = t.Id + t.Group;
				if( key.Length > 0 && !_tagHash.Contains( key ) )
				{
					_tags.Add( t );
					_tagHash.Add( key, t );
				}
			}
		}

		public void deleteTag( Tag t )
		{
			if( _tags.Contains( t ) )
			{
				string key = t.Id + t.Group;
				if( key.Length > 0 )
				{
					int index = _tags.IndexOf( t );
					if( index >= 0 )
					{
						_tags.RemoveAt( index );
					}
					// The hash entry is removed only if it maps to this same instance, so a
					// different tag holding the same key keeps it.
					if( _tagHash[key] == t )
					{
						_tagHash.Remove( key );
					}
				}
			}
		}
		
		public void clearTags()
		{
			_tags.Clear();
			_tagHash.Clear();
		}

		public void addZone( Zone z )
		{
			if( !_zones.Contains( z ) )
			{
				_zones.Add( z );
				// As in the constructor, for duplicate RlVal values the hash keeps the first zone.
				if( z.RlVal != "" && !_zoneHash.Contains( z.RlVal ) )
				{
					_zoneHash.Add( z.RlVal, z );
				}
			}
		}

		public void deleteZone( Zone z )
		{
			if( _zones.Contains( z ) )
			{
				int index = _zones.IndexOf( z );
				if( index >= 0 )
				{
					_zones.RemoveAt( index );
				}
				if( z.RlVal != "" && _zoneHash[z.RlVal] == z )
				{
					_zoneHash.Remove( z.RlVal );
				}
			}
		}
		
		public void clearZones()
		{
			_zones.Clear();
			_zoneHash.Clear();
		}
	}
}
