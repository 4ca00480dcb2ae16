/*
 * Keeps a list of database file paths and a most recent database file, stored as XML beside the
 * executing assembly. The constructor loads the file, callers add paths or set the recent file,
 * and Save writes the whole state back. Both fields are static, so every instance shares them, and
 * each new instance resets and rereads them. Read and write errors are swallowed, leaving whatever
 * was loaded or written up to that point.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using System.Collections;

namespace iAnywhere.VSPackage.UltraLite
{
	internal class Configuration
	{
		static private ArrayList	_databaseFiles  = null;
		static private string		_recentDatabaseFile = null;

		public Configuration()
		{
			ReadConfigFile();
		}

		public string RecentDatabaseFile
		{
			set { _recentDatabaseFile = value; }
			get { return _recentDatabaseFile; }
		}

		public ArrayList GetDatabaseFiles()
		{
			return _databaseFiles;
		}

		public void AddDatabaseFile(string newDatabaseFile)
		{
			foreach (string file in _databaseFiles)
			{
				// The comparison ignores case, so a path differing only in letter case counts as a
				// duplicate and is not added. The path is not checked for existence here.
				if(0 == string.Compare(file, newDatabaseFile, true))
					return;
			}

			_databaseFiles.Add(newDatabaseFile);
		}

		public void Save()
		{
			XmlTextWriter writer = null;

			try
			{
				// A null encoding makes XmlTextWriter write UTF-8.
				writer = new XmlTextWriter(Configuration.GetConfigFileName(), null);
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 1;
				writer.IndentChar = '\t';
				writer.WriteStartDocument();
				// Layout: Configuration holds DatabaseFiles with one DatabaseFile per path and
				// RecentSettings with RecentDatabaseFile, each value in a Value attribute.
				writer.WriteStartElement("Configuration");
                writer.WriteStartElement("DatabaseFiles");
                foreach (string file in _databaseFiles)
                {
                    writer.WriteStartElement("DatabaseFile");
                    writer.WriteAttributeString("Value", file);
                    writer.WriteEndElement();
                }

                writer.WriteEndElement();
                writer.WriteStartElement("RecentSettings");
                writer.WriteStartElement("RecentDatabaseFile");
                writer.WriteAttributeString("Value", _recentDatabaseFile);
                writer.WriteEndElement();
                writer.WriteEndElement();
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
			catch
			{
			}
			finally
			{
				if (writer != null)
				{
					writer.Close();
				}
			}
		}

		private void ReadConfigFile()
		{
			_databaseFiles = new ArrayList();
			_recentDatabaseFile = string.Empty;
			XmlTextReader reader = null;
			string tempVal		= string.Empty;

			try
			{
				// If the file is missing or malformed, the exception lands in the empty catch,
				// leaving an empty list and empty string, or whatever was read before the error.
				reader = new XmlTextReader(GetConfigFileName());
				reader.XmlResolver = null;
				while (true == reader.Read())
				{
					if (XmlNodeType.Element == reader.NodeType)
					{
						// Every element in the file is tested, whatever its nesting. A path is
						// kept only if it exists locally or Utility.IsWCEPath accepts it.
						if (true == ReadXmlNode(reader, "DatabaseFile", out tempVal)
							&& (File.Exists(tempVal) || Utility.IsWCEPath(tempVal)))
						{
							_databaseFiles.Add(tempVal);
						}
						else if (true == ReadXmlNode(reader, "RecentDatabaseFile", out tempVal)
							&& (File.Exists(tempVal) || Utility.IsWCEPath(tempVal)))
						{
							_recentDatabaseFile = tempVal;
						}	
					}
				}
			}
			catch
			{
			}
			finally
			{
				if (reader != null)
				{
					reader.Close();
				}
			}
		}

		private bool ReadXmlNode(XmlTextReader reader, string nodeName, out string val)
		{
			val = string.Empty;
			// This returns true on any name match, even with no Value attribute, in which case val
			// stays empty. If Value appears twice, the last one wins.
			if (0 == string.Compare(reader.Name, nodeName, true))
			{
				if (reader.HasAttributes)
				{
					while(reader.MoveToNextAttribute())
					{
						if (0 == string.Compare(reader.Name, "Value", true) && null != reader.Value)
						{
							val = reader.Value.Trim();
						}
					}
				}
			
				return true;
			}

			return false;
		}

		private bool ReadXmlNode(XmlTextReader reader, string nodeName, out string key, out string val)
		{
			key = string.Empty;
			val = string.Empty;
			if (0 == string.Compare(reader.Name, nodeName, true))
			{
				if (reader.HasAttributes)
				{
					while(reader.MoveToNextAttribute())
					{
						if (0 == string.Compare(reader.Name, "Key", true) && null != reader.Value)
						{
							key = reader.Value.Trim();
						}
						else if (0 == string.Compare(reader.Name, "Value", true) && null != reader.Value)
						{
							val = reader.Value.Trim();
						}
					}
				}
			
				return true;
			}

			return false;
		}

		static private string GetConfigFileName()
		{
			// For example, an assembly at Pkg.dll gives Pkg.dll.config in the same folder.
			return Assembly.GetExecutingAssembly().Location + ".config";
		}

	}
}
