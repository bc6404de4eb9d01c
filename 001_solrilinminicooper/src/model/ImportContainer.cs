using System;
using System.IO;
using System.Xml;
using solrilin.minicooper.reader;

namespace solrilin.minicooper.model
{
	/// <summary>
	/// A data manipulation class. Used for converting a xml formatted 
	/// configuration. 
	/// 
	/// The text string that contains the configuration
	/// information in an xml format with define tags.  This container picks 
	/// on the important tags and discards all others.
	/// </summary>
	public class ImportContainer
	{
		private Configuration _configuration;
		private string _subject;
		private string _sender;
		private string _xmlError;

		/// <summary>
		/// Creates a new ImportContainer object.  It takes a Configuration object
		/// an a couple of optional Strings.
		/// </summary>
		/// <param name="configuration">the Configuatuon object which will be 
		/// filled by the import methods. </param>
		/// <param name="subject">Subject string which can be displayed to the 
		/// user when using a messaging portal. </param>
		/// <param name="sender">Sender string which can be displayed to the user 
		/// when portal based messaging is used.</param>
		public ImportContainer(Configuration configuration, string subject, string sender)
		{
			_configuration = configuration;
			_subject = subject;
			_sender = sender;
		}

		/// <summary>
		/// Creates a new empty ImportContainer object which has its own 
		/// Configuration container filled by the import methods. 
		/// </summary>
		public ImportContainer()
		{
			_configuration = new Configuration();
		}

		/// <summary>
		/// when load from string fails, the exception data can be accessed here.
		/// </summary>
		public string XmlError {
			get { return _xmlError; }
		}

		/// <summary>
		/// Get or SET the Configuration object of the ImportContainer.
		/// return the configuration object of this container
		/// </summary>
		public Configuration Configuration
		{
			get { return _configuration; }
			set { _configuration = value; }
		}

		/// <summary>
		/// Get or set the subject of this container
		/// </summary>
		public string Subject
		{
			get { return _subject; }
			set { _subject = value; } 
		}

		/// <summary>
		/// get or set the sender of this container
		/// </summary>
		public string Sender
		{
			get { return _sender; }
			set { _sender = value; }
		}


		/// <summary>
		/// Parse a configuration container from a string.
		/// </summary>
		/// <param name="str">the string contains the container information.
		/// </param>
		/// <returns>flags of the sections that were parsed: 1 assets, 
		/// 2 zones, 4 tag groups.</returns>
		public int loadFromString(string str)
		{
			if(str == null)
			{
				return 0;
			}
			
			// For string input, FileName holds the whole XML text and not a file name.
			Configuration.FileName = str;
			System.Xml.XmlTextReader reader = 
				new XmlTextReader(new StringReader(str));
			return loadFromReader(reader);
		}

		/// <summary>
		/// Parse a configuration container from an xml reader.
		/// </summary>
		/// <param name="reader">the xml reader where the container information is
		/// encoded.</param>
		/// <returns>flags of the sections that were parsed: 1 assets, 
		/// 2 zones, 4 tag groups.</returns>
		private int loadFromReader(XmlTextReader reader) {
			int retval = 0;
			// Whitespace nodes are skipped, so every Read lands on markup and the tag loops below
			// see element names directly.
			reader.WhitespaceHandling = WhitespaceHandling.None;
			// With no resolver, external entities and DTDs are not fetched.
			reader.XmlResolver = null;
			
			try {
				reader.Read();
				// Only the first attribute of the root is checked; a root without version, or with
				// version first set to 1.0, goes on parsing.
				if(reader.NodeType == XmlNodeType.Element && 
					reader.Name.Equals("mobiletrak",StringComparison.CurrentCultureIgnoreCase) &&
					reader.MoveToNextAttribute() &&
					reader.Name.Equals("version", StringComparison.CurrentCultureIgnoreCase) &&
					!reader.Value.Equals("1.0")) {
					// Caught below, so the message ends up in XmlError and the return value is 0.
					throw new Exception("Unsupported xml version");
				}
				while(reader.Read()) {
					switch(reader.NodeType) {
						case XmlNodeType.Element:
							if(reader.Name.Equals("assets", StringComparison.CurrentCultureIgnoreCase)) {
								// Each section adds its flag once, for example assets plus tag
								// groups gives 1 + 4 = 5.
								if(parseAsset(ref reader) > 0) {
									retval += 1;
								}
							}
							else if (reader.Name.Equals("zones", StringComparison.CurrentCultureIgnoreCase)) {
								if(parseZone(ref reader) > 0) {
									retval += 2;
								}
							} // groups
							else if (reader.Name.Equals("taggroups", StringComparison.CurrentCultureIgnoreCase)) {
								if(reader.HasAttributes) {
									// Only the first attribute of taggroups is read, so
									// readerfamily must come first to be picked up.
									reader.MoveToNextAttribute();
									if(reader.Name.Equals("readerfamily", StringComparison.CurrentCultureIgnoreCase)) {
										Configuration.ReaderFamily = 
											reader.Value;
									}
								}
								if(parseGroupCode(ref reader) > 0) {
									retval += 4;
								}
							}
							break;
					} // end switch
				} // end reader loop
			}
			catch(Exception e) {
				// Sections parsed before the error keep their flags and their data in
				// Configuration.
				_xmlError = e.Message;
			}
			finally {					
				if(reader != null) {
					reader.Close();
				}
			}
			return retval;
		}

		/// <summary>
		/// get the configuration options from a xml encoded file.
		/// </summary>
		/// <param name="url">the path and name of the file.</param>
		/// <returns>flags of the sections that were parsed: 1 assets, 
		/// 2 zones, 4 tag groups; -1 if the file does not exist.</returns>
		public int loadFromFile(string url) {
			if(!File.Exists(url)) {
				return -1;
			}
			// Only the part after the last backslash is kept, for example "C:\\cfg\\site.xml"
			// gives "site.xml".
			Configuration.FileName = url.Substring(url.LastIndexOf("\\") + 1);
			XmlTextReader reader = new XmlTextReader(url);
			return loadFromReader(reader);
		}

		/// <summary>
		/// parse the asset tags and populate the configuration object.
		/// </summary>
		/// <param name="reader">The xmlreader being used to parse the configuration.
		/// </param>
		/// <returns>number of asset tags parsed</returns>
		private int parseAsset(ref XmlTextReader reader) {
			int count = 0;

			while(reader.Read()) {
				switch(reader.NodeType) {
					case XmlNodeType.Element: 
						if(reader.HasAttributes && reader.Name.Equals("asset",StringComparison.CurrentCultureIgnoreCase)) {
							// An empty asset element has no tag children, so the next node is not read
							// for them.
							bool empty = reader.IsEmptyElement;
							Tag t = new Tag("","");
							// Every asset attribute goes to Tag.setValue, which decides which
							// names it keeps.
							while(reader.MoveToNextAttribute()) {
								if(reader.Name != null && reader.Value != null) {
									t.setValue(reader.Name, reader.Value);
								}
							}
							while(!empty && reader.Read()) {
								// Child elements of an asset must all be tag elements in a row;
								// the first node that is not one ends the loop.
								if(!reader.Name.Equals("tag", StringComparison.CurrentCultureIgnoreCase)) {
									break;
								}
								while(reader.MoveToNextAttribute()) {
									if(reader.Name != null && reader.Value != null) {
										if(reader.Name.Equals("id", StringComparison.CurrentCultureIgnoreCase)) {
											t.Id = reader.Value;
										}
										else if(reader.Name.Equals("taggroupid", StringComparison.CurrentCultureIgnoreCase)) {
											t.Group = reader.Value;
										}
									}
								}
							}
							// Invalid assets are dropped without error and are not counted.
							if(t.valid()) {
								Configuration.addTag(t);
								count++;
							}
						}
					break;
					case XmlNodeType.EndElement: 
						// The end match ignores case, like the start-tag tests.
						if(reader.LocalName.Equals("assets", StringComparison.CurrentCultureIgnoreCase)) {
							return count;
						}
						break;
				} // end switch
			} // end reader loop
			return count;
		}

		/// <summary>
		/// parse the zone tags and populate the configuration object.
		/// </summary>
		/// <param name="reader">The xmlreader being used to parse the configuration.
		/// </param>
		/// <returns>number of zone tags parsed</returns>

		private int parseZone(ref XmlTextReader reader) {
			int count = 0;

			while(reader.Read()) {
				switch(reader.NodeType) {
					case XmlNodeType.Element:
						// Zones with no attributes are skipped before Zone.valid is even called.
						if(reader.HasAttributes && reader.Name.Equals("zone", StringComparison.CurrentCultureIgnoreCase)) {
							Zone t = new Zone();
							while(reader.MoveToNextAttribute()) {
								if(reader.Name != null && reader.Value != null) {
									t.setValue(reader.Name, reader.Value);
								}
							}
							if(t.valid()) {
								Configuration.addZone(t);
								count++;
							}
						}
						break;
					case XmlNodeType.EndElement: 
						if(reader.LocalName.Equals("zones", StringComparison.CurrentCultureIgnoreCase)) {
							return count;
						}
						break;
				} // end switch
			} // end reader loop
			return count;
		}

		/// <summary>
		/// parse the tag group tags and populate the configuration object.
		/// </summary>
		/// <param name="reader">The xmlreader being used to parse the configuration.
		/// </param>
		/// <returns>number of TagGroup tags parsed</returns>
		private int parseGroupCode(ref XmlTextReader reader) {
			int count = 0;

			while(reader.Read()) {
				switch(reader.NodeType) {
					case XmlNodeType.Element: 
						if(reader.HasAttributes && reader.Name.Equals("taggroup", StringComparison.CurrentCultureIgnoreCase)) {
							// Group elements go straight into Configuration.Groups, not through an
							// add method like tags and zones.
							Group tg = new Group("");
							while(reader.MoveToNextAttribute()) {
								if(reader.Name != null && reader.Value != null) {
									tg.setValue(reader.Name, reader.Value);
								}
							}
							if(tg.valid()) {
								Configuration.Groups.Add(tg);
								count++;
							}
						}
						break;
					case XmlNodeType.EndElement: 
						// As with assets, the closing tag ends the section whatever its case.
						if(reader.LocalName.Equals("taggroups", StringComparison.CurrentCultureIgnoreCase)) {
							return count;
						}
					break;
				} // end switch
			} // end reader loop
			return count;
		}
	}
} // end namespace
