/*
 * Keeps a log as one XML file with a root element holding one element per entry, and rewrites the
 * whole file on every write. WriteEntry loads the file, appends the entry and saves it. When the
 * entry count has reached AutoArchiveMaxLimit, it first moves the file to a time-stamped name,
 * starts a new file and retries. InitializeLog runs before every read and write and recreates the
 * directory and an empty file when the path is missing, so a deleted log reappears on next use.
 * Reads parse every entry into a LogEntryCollection sorted newest first, and the filter overload
 * narrows that result. A lazily created static default log backs the static helpers.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;


namespace Elderix.Logging
{
	public class Log : ILog
	{
		private const string DefaultLogName = "EventLog";
		private const string DefaultLogSource = "Application";
		private const string DateFormat = "yyyy-MM-dd";
		private const string TimeFormat = "HH:mm";
		/// <summary>
		/// Resolves to EventLog.xml in the application's startup folder, computed once when the
		/// type is first used.
		/// </summary>
		private static readonly string DefaultLogPath = System.IO.Path.Combine(Application.StartupPath, DefaultLogName + ".xml");
		private const int DefaultAutoarchivemaxlimit = 1000;
		private static Log _defaultLog;
		/// <summary>
		/// Set while WriteEntry recovers from a failed write, so a failure in the nested WriteEntry
		/// of that recovery is absorbed instead of starting another recovery.
		/// </summary>
		private bool _errorFailSafe;
		private readonly string _path;
		private string _source;
		/// <summary>
		/// When true, failures while creating, recovering or reading the file are swallowed rather
		/// than rethrown.
		/// </summary>
		private readonly bool _suppressExceptions;
		private string _user;
		private string _database;
		private int _autoArchiveMaxLimit;


		/// <summary>
		/// Nothing touches the file until the first call; user and database start empty and are
		/// written as empty attributes on each entry.
		/// </summary>
		public Log(string name, string path, string source, bool suppressExceptions = false)
		{
			Name = name;
			_path = path;
			_source = source;
			_suppressExceptions = suppressExceptions;
			_user = string.Empty;
			_database = string.Empty;
			_autoArchiveMaxLimit = DefaultAutoarchivemaxlimit;
		}

		/// <summary>
		/// Same as the other constructor, but stamps the given database and user on every entry.
		/// </summary>
		public Log(string name, string path, string source, string database, string user, bool suppressExceptions = false)
		{
			Name = name;
			_path = path;
			_source = source;
			_user = user;
			_suppressExceptions = suppressExceptions;
			_database = database;
			_autoArchiveMaxLimit = DefaultAutoarchivemaxlimit;
		}

		public int AutoArchiveMaxLimit
		{
			get { return _autoArchiveMaxLimit; }
			set
			{
				// A freshly auto-archived file already holds three entries before the pending one:
				// the creation note, the archive note and the auto-archive note. With a limit of 3
				// or less, the retried write would find the file full again and archive forever,
				// so 4 is the smallest working value.
				if (value <= 3)
				{
					throw new LogException("AutoArchiveMaxLimit cannot be below 4");
				}
				else
				{
					_autoArchiveMaxLimit = value;
				}
			}
		}

		public string Name { get; set; }

		public string Source {
			get { return _source; }
			set { _source = value; }
		}

		public string Database {
			get { return _database; }
			set { _database = value; }
		}

		public string User {
			get { return _user; }
			set { _user = value; }
		}

		/// <summary>
		/// File.Delete does nothing if the file is absent; afterwards the log holds only the
		/// creation note written by InitializeLog.
		/// </summary>
		public void Clear()
		{
			File.Delete(Path);
			InitializeLog();
		}

		/// <summary>
		/// Returns the archive path even when no file existed to move. The new file gets the
		/// creation note and then a note naming the archive.
		/// </summary>
		public string Archive()
		{
			string archivePath = ArchiveFile();
			Thread.Sleep(100);
			InitializeLog();
			WriteEntry("Previous log file is now archived to " + archivePath);

			return archivePath;
		}

		public void WriteEntry(string message)
		{
			// Defaults used by the shorter overloads: Information, event id 0, category 0.
			WriteEntry(message, LogEntryType.Information, 0, 0);
		}

		public void WriteEntry(string message, LogEntryType type)
		{
			WriteEntry(message, type, 0, 0);
		}

		public void WriteEntry(string message, LogEntryType type, int eventId)
		{
			WriteEntry(message, type, eventId, 0);
		}

		/// <summary>
		/// Every overload ends here. The lock is per instance and reentrant, so the nested
		/// WriteEntry calls made from InitializeLog, Archive and the recovery path run on the same
		/// thread without blocking. It does not coordinate separate Log instances or processes
		/// using the same file.
		/// </summary>
		public void WriteEntry(string message, LogEntryType type, int eventId, int category)
		{
			// Make sure only one entry is written at the same time
			lock (this)
			{
				try {
					// Initialize log in case it has been deleted.
					InitializeLog();

					// Time when entry is written
					DateTime dt = DateTime.Now;

					// Convert log file in XmlDataDocument
					XmlDataDocument doc = new XmlDataDocument();
					doc.XmlResolver = null;
					// The whole file is parsed on each write, and its Event count then picks the
					// branch. For example, with the default limit of 1000, a file with 999 entries
					// takes the new one, while one with 1000 is archived first.
					doc.Load(Path);

					// Write-archive information
					if (doc.GetElementsByTagName(LogXmlStructure.Events.Event.Uid).Count < _autoArchiveMaxLimit || _autoArchiveMaxLimit <= 0)
					{
						// Log-entry attributes
						// Date
						XmlAttribute attrDate = doc.CreateAttribute(LogXmlStructure.Events.Event.AttDate);
						// Local time at minute precision; entries in the same minute compare equal
						// by time and are ordered by Id when read.
						attrDate.Value = dt.ToString(DateFormat);

						// Time
						XmlAttribute attrTime = doc.CreateAttribute(LogXmlStructure.Events.Event.AttTime);
						attrTime.Value = dt.ToString(TimeFormat);

						// Type
						XmlAttribute attrType = doc.CreateAttribute(LogXmlStructure.Events.Event.AttType);
						// Stored as the enum name, which GetEntries maps back to the enum.
						attrType.Value = type.ToString();

						// Source
						XmlAttribute attrSource = doc.CreateAttribute(LogXmlStructure.Events.Event.AttSource);
						attrSource.Value = _source;

						// EventID
						XmlAttribute attrEventId = doc.CreateAttribute(LogXmlStructure.Events.Event.AttEventId);
						attrEventId.Value = eventId.ToString();

						// Category
						XmlAttribute attrCategory = doc.CreateAttribute(LogXmlStructure.Events.Event.AttCategory);
						attrCategory.Value = category.ToString();

						// User
						XmlAttribute attrUser = doc.CreateAttribute(LogXmlStructure.Events.Event.AttUser);
						attrUser.Value = _user;

						// Database
						XmlAttribute attrDatabase = doc.CreateAttribute(LogXmlStructure.Events.Event.AttDatabase);
						attrDatabase.Value = _database;

						// Create log-entry-tag
						XmlElement xmlElem = doc.CreateElement(LogXmlStructure.Events.Event.Uid);

						// Create message-element
						XmlElement xmlMessage = doc.CreateElement(LogXmlStructure.Events.Event.Message.Uid);

						// Add message as CDATA
						XmlCDataSection xmlCData = doc.CreateCDataSection(message);

						// Append attributes
						xmlElem.Attributes.Append(attrDate);
						// Attribute order has no effect on reading, because GetEntries matches
						// attributes by name.
						xmlElem.Attributes.Append(attrTime);
						xmlElem.Attributes.Append(attrType);
						xmlElem.Attributes.Append(attrSource);
						xmlElem.Attributes.Append(attrEventId);
						xmlElem.Attributes.Append(attrCategory);
						xmlElem.Attributes.Append(attrDatabase);
						xmlElem.Attributes.Append(attrUser);

						// Append message to message-element
						xmlMessage.AppendChild(xmlCData);

						// Append message-element to log-entry-tag
						xmlElem.AppendChild(xmlMessage);

						// Append new log-entry to document
						if (doc.DocumentElement != null) doc.DocumentElement.AppendChild(xmlElem);

						// Try to save, if file is locked then wait and try again.
						try {
							// Up to three attempts, 100 ms apart. If the third also fails, its
							// exception (an XmlException is rewrapped with a short message)
							// reaches the outer catch, which treats the file as damaged.
							doc.Save(Path);
						}
						catch {
							Thread.Sleep(100);
							try {
								doc.Save(Path);
							}
							catch {
								Thread.Sleep(100);
								try {
									doc.Save(Path);
								}
								catch (XmlException e) {
									throw new XmlException("Unable to write to log: " + e.Message);
								}
							}
						}
					}
					else {
						// Archive moves the full file aside and starts a new one; the recursive
						// call then writes the original entry into the fresh file, which is below
						// the limit.
						Archive();
						WriteEntry("Auto-Archive due to over " + _autoArchiveMaxLimit + " entries. Please see previous log", LogEntryType.Information);
						WriteEntry(message, type, eventId, category);
					}

				}
				catch (Exception ex) {
					// Do not enter an infinite loop if the recovery below fails also => raise boolean "_errorFailSafe"
					if (!_errorFailSafe) {
						// Recovery moves the current file aside, creates a new one and records the
						// exception there; the entry that failed is not written. If the flag was
						// already set, the exception is dropped silently.
						_errorFailSafe = true;

						try {

							// Move old log-file and create a new
							string archivedFilePath = ArchiveFile();
							InitializeLog();

							// Write entry about the exception
							WriteEntry("Previous log file was damaged (" + ex + ")." + Environment.NewLine +
									   "A copy of the file was taken (" + archivedFilePath + "), and this new log-file was created." +
									   " Please note that the event that caused the error was not written to the eventlog.");
						}
						catch {
							// Reached only when archiving or recreating the file fails; the
							// finally below clears the flag either way, so later failures can
							// recover again.
							if (!_suppressExceptions) {
								throw;
							}
						}
						finally {
							_errorFailSafe = false;
						}
					}
				}
			}
		}

		/// <summary>
		/// Builds a sibling name by inserting a timestamp before the extension, e.g.
		/// Logs\EventLog.xml becomes Logs\EventLog.yyyyMMdd-HHmmss-fff.xml; the milliseconds keep
		/// archives made within one second apart.
		/// </summary>
		private string ArchiveFile()
		{
			string directoryName = System.IO.Path.GetDirectoryName(Path);
			// A path with no directory part yields a bare file name, relative to the current
			// directory.
			if (!string.IsNullOrEmpty(directoryName)) {
				directoryName = directoryName + System.IO.Path.DirectorySeparatorChar;
			}
			string filename = System.IO.Path.GetFileNameWithoutExtension(Path);
			string extension = System.IO.Path.GetExtension(Path);
			string archivePath = directoryName + filename + "." + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff") + extension;

			if (System.IO.File.Exists(Path)) System.IO.File.Move(Path, archivePath);

			return archivePath;
		}

		/// <summary>
		/// Recreates the folder and file if either was deleted between calls. After writing the
		/// empty root, it logs a creation note; that nested WriteEntry calls back here, finds the
		/// file and returns, so there is no loop.
		/// </summary>
		private void InitializeLog()
		{
			string path = Path;

			// Create directory if not existing
			string directoryName = System.IO.Path.GetDirectoryName(path);
			if (directoryName != null && !Directory.Exists(directoryName) && directoryName != string.Empty) Directory.CreateDirectory(directoryName);

			// Create log-file if not existing
			if (!System.IO.File.Exists(path))
			{
				try
				{
					using (XmlTextWriter xtw = new XmlTextWriter(path, System.Text.Encoding.UTF8))
					{
						xtw.WriteStartDocument();
						xtw.WriteStartElement(LogXmlStructure.Events.Uid);
						xtw.WriteAttributeString(LogXmlStructure.Events.AttLogName, Name);
						// WriteEndDocument closes the still-open root element, leaving a valid
						// document with zero entries.
						xtw.WriteEndDocument();
						xtw.Close();
					}

					WriteEntry("Log-file created");

				}
				catch (Exception ex)
				{
					if (!_suppressExceptions)
					{
						// When suppressed, the method returns without a usable file, so the
						// caller's following Load fails and is handled there.
						throw new LogException("Failed to initialize new logfile", ex);
					}
				}
			}
		}


		/// <summary>
		/// Entry Ids are positions in file order, starting at 0, so they change after an archive or
		/// clear.
		/// </summary>
		public LogEntryCollection GetEntries()
		{
			LogEntryCollection entries = new LogEntryCollection();

			try
			{
				// Make sure the log-file exists and it is initialized
				InitializeLog();

				XmlDataDocument xmlDoc = new XmlDataDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(Path);

				XmlNodeList nodes = xmlDoc.GetElementsByTagName(LogXmlStructure.Events.Event.Uid);

				for (int i = 0; i < nodes.Count; i++)
				{
					// Event
					XmlNode n = nodes[i];

					// The element's whole text content, which is the message CDATA.
					string message = n.InnerText;
					string date = string.Empty;
					string time = string.Empty;
					string source = string.Empty;
					string type = string.Empty;
					string user = string.Empty;
					string database = string.Empty;
					int eventId = 0;
					int category = 0;

					if (n.Attributes != null)
					{
						for (int j = 0; j < n.Attributes.Count; j++)
						{
							switch (n.Attributes[j].Name)
							{
								case LogXmlStructure.Events.Event.AttDate:
									date = date + n.Attributes[j].Value;
									break;

								case LogXmlStructure.Events.Event.AttTime:
									time = time + n.Attributes[j].Value;
									break;

								case LogXmlStructure.Events.Event.AttSource:
									source = n.Attributes[j].Value;
									break;

								case LogXmlStructure.Events.Event.AttType:
									type = n.Attributes[j].Value;
									break;

								case LogXmlStructure.Events.Event.AttEventId:
									// An absent or unparsable value leaves 0, as TryParse sets its
									// output to 0 on failure.
									int.TryParse(n.Attributes[j].Value, out eventId);
									break;

								case LogXmlStructure.Events.Event.AttCategory:
									int.TryParse(n.Attributes[j].Value, out category);
									break;

								case LogXmlStructure.Events.Event.AttUser:
									user = n.Attributes[j].Value;
									break;

								case LogXmlStructure.Events.Event.AttDatabase:
									database = n.Attributes[j].Value;
									break;
							}
						}
					}

					DateTime dt;
					// Date and time are joined and parsed as one string with the format
					// yyyy-MM-ddHH:mm; if either is missing or malformed, the result is
					// DateTime.MinValue.
					DateTime.TryParseExact(date + time, DateFormat + TimeFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dt);

					LogEntryType lt = LogEntryType.Unknown;
					// IsDefined matches names case-sensitively, so only exact names such as Error
					// are accepted; any other text, including an absent attribute, gives Unknown.
					if (Enum.IsDefined(typeof(LogEntryType), type))
					{
						lt = (LogEntryType)Enum.Parse(typeof(LogEntryType), type, true);
					}

					LogEntry le = new LogEntry(i, dt, source, message, lt, eventId, category, user, database);
					entries.InnerList.Add(le);
				}

				// Sorts by LogEntry.CompareTo: newest first, and among equal times the entry later
				// in the file comes first.
				entries.InnerList.Sort();
				return entries;
			}
			catch
			{
				// With suppression on, returns the entries read before the failure, unsorted.
				if (!_suppressExceptions)
				{
					throw;
				}

				return entries;
			}
		}

		/// <summary>
		/// Starts from the sorted full list and keeps its order. Each criterion is skipped at its
		/// neutral value: MinValue for Date, empty string for User, Database and Source, and -1 for
		/// Category and EventId.
		/// </summary>
		public LogEntryCollection GetEntries(LogFilter filter)
		{
			LogEntryCollection originalEntries = GetEntries();
			LogEntryCollection filteredEntries = new LogEntryCollection();

			for (int i = 0; i < originalEntries.Count; i++)
			{
				LogEntry entry = originalEntries[i];

				// Compares only the calendar day, so any time of day in the filter is ignored.
				if (filter.Date != DateTime.MinValue)
				{
					if (entry.DateTime.Date != filter.Date.Date)
					{
						continue;
					}
				}

				if (filter.User != string.Empty)
				{
					// An entry with no user passes a user filter only when
					// IncludeNoValueUserEntries is set; the database and source checks below
					// follow the same rule.
					if (entry.User == string.Empty)
					{
						if (!filter.IncludeNoValueUserEntries)
						{
							continue;
						}
					}
					else if (entry.User != filter.User)
					{
						continue;
					}
				}

				if (filter.Database != string.Empty)
				{
					if (entry.Database == string.Empty)
					{
						if (!filter.IncludeNoValueDatabaseEntries)
						{
							continue;
						}
					}
					else if (entry.Database != filter.Database)
					{
						continue;
					}
				}

				if (filter.Source != string.Empty)
				{
					if (entry.Source == string.Empty)
					{
						if (!filter.IncludeNoValueSourceEntries)
						{
							continue;
						}
					}
					else if (entry.Source != filter.Source)
					{
						continue;
					}
				}

				if (filter.Category != -1)
				{
					if (entry.Category != filter.Category)
					{
						continue;
					}
				}

				if (filter.EventId != -1)
				{
					if (entry.EventId != filter.EventId)
					{
						continue;
					}
				}

				// Type is checked last; an entry that passed every earlier check is added only if
				// the include flag for its type is on.
				switch (entry.Type)
				{

					case LogEntryType.Error:
						if (filter.IncludeEventTypeError)
						{
							filteredEntries.InnerList.Add(entry);
						}
						continue;

					case LogEntryType.Information:
						if (filter.IncludeEventTypeInformation)
						{
							filteredEntries.InnerList.Add(entry);
						}
						continue;

					case LogEntryType.Warning:
						if (filter.IncludeEventTypeWarning)
						{
							filteredEntries.InnerList.Add(entry);
						}
						continue;

					case LogEntryType.Unknown:
						if (filter.IncludeEventTypeUnknown)
						{
							filteredEntries.InnerList.Add(entry);
						}
						continue;
				}

				filteredEntries.InnerList.Add(entry);
			}

			return filteredEntries;
		}


		public string Path
		{
			get { return _path; }
		}


		 #region Static

		/// <summary>
		/// Created on first read with the default name, path and source unless a log was assigned;
		/// assigning null makes the next read build a new default.
		/// </summary>
		public static Log DefaultLog
		{
			get
			{
				// Create a default log-path and name if needed
				return _defaultLog ?? (_defaultLog = new Log(DefaultLogName, DefaultLogPath, DefaultLogSource));
			}
			set
			{
				_defaultLog = value;
			}
		}

		/// <summary>
		/// These helpers forward to DefaultLog, creating it on first use.
		/// </summary>
		public static void WriteDefaultLogEntry(string message)
		{
			DefaultLog.WriteEntry(message);
		}

		public static void WriteDefaultLogEntry(string message, LogEntryType type)
		{
			DefaultLog.WriteEntry(message, type);
		}

		public static void WriteDefaultLogEntry(string message, LogEntryType type, int eventId)
		{
			DefaultLog.WriteEntry(message, type, eventId);
		}

		public static void WriteDefaultLogEntry(string message, LogEntryType type, int eventId, int category)
		{
			DefaultLog.WriteEntry(message, type, eventId, category);
		}


		/// <summary>
		/// Takes the log name from the root element's LogName attribute and leaves the source
		/// empty. Only XML parse errors become LogException; other failures, such as a missing
		/// file, propagate unchanged.
		/// </summary>
		public static Log GetLogFromFile(string path)
		{
			try
			{
				XmlDataDocument xmlDoc = new XmlDataDocument();
				xmlDoc.XmlResolver = null;
				xmlDoc.Load(path);

				return new Log(xmlDoc.DocumentElement.Attributes[LogXmlStructure.Events.AttLogName].Value, path, string.Empty);
			}
			catch (XmlException)
			{
				throw new LogException();
			}
		}

		#endregion
	}
}
