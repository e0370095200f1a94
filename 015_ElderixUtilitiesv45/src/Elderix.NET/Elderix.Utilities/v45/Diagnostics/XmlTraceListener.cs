/*
 * Appends each trace record as an XML fragment to an events file. It also keeps a small wrapper
 * file whose DOCTYPE declares that events file as an external entity, so the wrapper reads as one
 * document holding every fragment. Settings come from initializeData or a settings object;
 * InitSettings validates them and sets the two paths and the byte limit. Every trace override
 * builds an element with GetElement and writes it synchronously under one lock. When the events
 * file grows past the limit, Archive renames it with a timestamp and gives it its own wrapper.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Trace listener, which writes to a file (eventlog.xml by default)
    /// </summary>
    public class XmlTraceListener : ElderixTraceListener
    {
        /// <summary>
        /// Points at _LogToFile. LogToFile invokes it directly on the caller's thread.
        /// </summary>
        private readonly LogToFileDelegate _logToFile;
        private readonly object _lockObject = new object();
        /// <summary>
        /// _filePath is the wrapper document, and _eventsFilePath is the fragment file that the
        /// wrapper includes through the entity.
        /// </summary>
        private string _eventsFilePath;
        private string _filePath;
        /// <summary>
        /// Holds the limit in bytes: InitSettings multiplies the configured kilobytes by 1024, so
        /// the default of 256 becomes 262144.
        /// </summary>
        private int _fileSizeInKb;

        public XmlTraceListener(string initializeData)
            : base(null)
        {
            _logToFile = _LogToFile;

            // Uses the same "key=value;..." parsing as DbTraceListener, so pairs with more or
            // fewer than one '=' are dropped.
            var values = initializeData.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(new[] { '=' })).Where(x => x.Length == 2).ToDictionary(x => x[0], x => x[1]);

            var path = values.ContainsKey("Path") ? values["Path"] : @"C:\";
            var fileName = values.ContainsKey("FileName") ? values["FileName"] : "EventLog.xml";
            var eventsFileName = values.ContainsKey("EventsFileName") ? values["EventsFileName"] : "EventlogDetails";
            // Math.Abs turns a negative size positive, so "-300" is accepted as 300. Results below
            // 128 are rejected in InitSettings.
            var fileSizeInKb = values.ContainsKey("FileSizeInKb") ? Math.Abs(values["FileSizeInKb"].ToInt(256)) : 256;

            var settings = new XmlTraceListernerSettings(path, fileName, eventsFileName, fileSizeInKb);

            // Validation runs before Settings is assigned, so a bad configuration fails
            // construction.
            InitSettings(settings);

            Settings = settings;
        }

        public XmlTraceListener(XmlTraceListernerSettings settings)
            : base(null)
        {
            _logToFile = _LogToFile;

            InitSettings(settings);

            Settings = settings;
        }

        public override bool IsThreadSafe => true;

        public XmlTraceListernerSettings Settings { get; }
        private static void GenerateFile(string fileName, string eventsFileName)
        {
            var builder = new StringBuilder();

            // The wrapper holds only the DOCTYPE and a <logfile> root containing the &events;
            // reference; the fragments themselves are never copied into it.
            builder.AppendLine(@"<?xml version=""1.0""?>");
            builder.AppendLine(@"<!DOCTYPE logfile [");
            builder.AppendLine(@"<!ENTITY events");
            // The name is written as given. A name without a directory resolves relative to the
            // wrapper's own folder.
            builder.AppendFormat(@"SYSTEM ""{0}"">", eventsFileName);
            builder.AppendLine();
            builder.AppendLine(@"]>");
            builder.AppendLine(@"<logfile>");
            builder.AppendLine(@"&events;");
            builder.AppendLine(@"</logfile>");

            File.AppendAllText(fileName, builder.ToString());
        }

        private void _LogToFile(string text)
        {
            lock (_lockObject)
            {
                ExecuteActionAndIgnoreAnyExceptions(() =>
                {
                    if (!File.Exists(_filePath))
                    {
                        // The wrapper is recreated whenever it is missing, so a deleted wrapper is
                        // restored on the next write.
                        GenerateFile(_filePath, Settings.EventsFileName);
                    }
                    string archiveFileName = null;
                    if (File.Exists(_eventsFilePath))
                    {
                        var eventsFileInfo = new FileInfo(_eventsFilePath);
                        // The size is checked before appending, so the file can exceed the limit
                        // by about one record before it is archived.
                        if (eventsFileInfo.Length > _fileSizeInKb)
                        {
                            archiveFileName = Archive();
                        }
                    }
                    if (archiveFileName != null)
                    {
                        // The archive note goes first, so it heads the new events file.
                        text = GetElement(null, null, null, 0, $"Previous log file is now archived to {archiveFileName}", Guid.Empty) + "\n" + text;
                    }
                    // A newline ends each record. The events file has no root element of its own
                    // and forms a document only through the wrapper.
                    File.AppendAllText(_eventsFilePath, text + "\n");
                });
            }
        }

        private string Archive()
        {
            // Local time to the millisecond keeps successive archive names distinct.
            var timestamp = DateTime.Now.ToString("yyyyMMdd-HHmmss-fff");
            var newEventsFileName = timestamp + Path.GetExtension(_eventsFilePath);
            // ChangeExtension replaces the extension with the stamp plus the old extension.
            // EventLog.xml becomes EventLog.<stamp>.xml, and an events file without an extension
            // gains .<stamp>.
            var archivedEventsFilePath = Path.ChangeExtension(_eventsFilePath, newEventsFileName);
            File.Move(_eventsFilePath, archivedEventsFilePath);
            var newFileName = timestamp + Path.GetExtension(_filePath);
            var archivedFilePath = Path.ChangeExtension(_filePath, newFileName);
            // The archived wrapper names its events file without a directory, so the two archived
            // files must stay side by side.
            GenerateFile(archivedFilePath, Path.GetFileName(archivedEventsFilePath));
            // Returns only the file name of the archived wrapper, which _LogToFile puts in its
            // note.
            return Path.GetFileName(archivedFilePath);
        }

        private void InitSettings(XmlTraceListernerSettings settings)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (string.IsNullOrWhiteSpace(settings.Path))
            {
                throw new ArgumentNullException(nameof(settings.Path));
            }

            if (string.IsNullOrWhiteSpace(settings.FileName))
            {
                throw new ArgumentNullException(nameof(settings.FileName));
            }

            if (string.IsNullOrWhiteSpace(settings.EventsFileName))
            {
                throw new ArgumentNullException(nameof(settings.EventsFileName));
            }

            // The names are compared ignoring case because both files live in the same folder, and
            // the wrapper must not be the events file itself.
            if (string.Compare(settings.FileName, settings.EventsFileName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                throw new System.Configuration.ConfigurationErrorsException($"{nameof(settings.FileName)} and {nameof(settings.EventsFileName)} cannot be the same.");
            }

            // The limit is checked in kilobytes, before the conversion to bytes below.
            if (settings.FileSizeInKb < 128)
            {
                throw new System.Configuration.ConfigurationErrorsException($"{nameof(settings.FileSizeInKb)} cannot be less than {128}.");
            }

            // CreateDirectory returns normally for a directory that already exists.
            var directoryInfo = Directory.CreateDirectory(settings.Path);
            if (!directoryInfo.Exists)
            {
                throw new Exception($"Unable to create directory: {settings.Path}");
            }

            _filePath = Path.Combine(settings.Path, settings.FileName);
            _eventsFilePath = Path.Combine(settings.Path, settings.EventsFileName);
            _fileSizeInKb = settings.FileSizeInKb * 1024;
        }

        private void LogToFile(string text)
        {
            _logToFile(text);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id)
        {
            TraceEvent(eventCache, source, eventType, id, string.Empty);
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
        {
            if (Filter != null)
            {
                if (!Filter.ShouldTrace(eventCache, source, eventType, id, message, null, null, null))
                {
                    return;
                }
            }

            var element = GetElement(eventCache, source, eventType.ToString(), id, message, Guid.Empty);
            LogToFile(element.ToString());
        }

        public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string format, params object[] args)
        {
            if (Filter != null)
            {
                if (!Filter.ShouldTrace(eventCache, source, eventType, id, format, args, null, null))
                {
                    return;
                }
            }

            // string.Format runs outside any try block, so a format that does not fit args throws
            // to the tracing caller.
            var element = GetElement(eventCache, source, eventType.ToString(), id, args == null ? format : string.Format(format, args), Guid.Empty);
            LogToFile(element.ToString());
        }

        public override void TraceTransfer(TraceEventCache eventCache, string source, int id, string message, Guid relatedActivityId)
        {
            var element = GetElement(eventCache, source, null, id, message, relatedActivityId);
            LogToFile(element.ToString());
        }

        public override void WriteLine(string message, string category)
        {
            // The category serves as the source; the id is -1 and no event cache is passed.
            var element = GetElement(null, category, TraceEventType.Verbose.ToString(), -1, message, Guid.Empty);
            LogToFile(element.ToString());
        }
        internal delegate void LogToFileDelegate(string text);
    }
}
