/*
 * Builds a private NLog setup from the module's properties when Autofac calls Load: one file
 * target, one rule routing every logger at LoggingLevel or above to it, and a LogFactory whose
 * logger named Name is registered as the single NLog.ILogger. CrmLogger is registered as
 * ILogController, with one instance per lifetime scope. The properties are read only inside Load,
 * so they need to be set before it runs.
 */
using System.Text;
using Autofac;
using Common.Logging;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;

namespace Common.Autofac.Modules
{
    public class LogModule : Module
    {
        public LogModule(string filename)
        {
            Filename                     = filename;
        }

        /// <summary>
        /// Size in bytes at which the current file is archived. Once MaxArchiveFiles (100 by
        /// default) archives exist, NLog removes the oldest.
        /// </summary>
        public int     ArchiveAboveSize { get; set; } = 1_000_000;
        public string  Filename         { get; set; }

        public ArchiveNumberingMode ArchiveNumbering       { get; set; } = ArchiveNumberingMode.DateAndSequence;
        public bool                            AutoFlush       { get; set; } = true;
        public bool                            ConcurrentWrites { get; set; } = true;
        public bool                            CreateDirs       { get; set; } = true;
        public Encoding                        Encoding         { get; set; } = Encoding.UTF8;
        public FilePathKind                    FileNameKind     { get; set; } = FilePathKind.Absolute;
        public bool                            KeepFileOpen     { get; set; } = false;
        /// <summary>
        /// The time and thread columns come from the EventTime and ThreadInfo event properties
        /// rather than NLog's own timestamp, so they render empty unless the caller sets them.
        /// Padding with fixedLength left-aligns the thread to exactly 15 characters and the level
        /// to 5, cutting longer values.
        /// </summary>
        public string                          Layout           { get; set; } = "${event-properties:item=EventTime:format=yyyy-MM-dd HH\\:mm\\:ss.fff} | [${pad:padding=-15:fixedLength=true:inner=${event-properties:item=ThreadInfo}}] | ${pad:padding=-5:fixedLength=true:inner=${level:uppercase=true}} | [${logger}] - ${message}";
        public LogLevel                        LoggingLevel     { get; set; } = LogLevel.Info;
        public int                             MaxArchiveFiles  { get; set; } = 100;
        public string                          Name             { get; set; } = "Eventlog";

        protected override void Load(ContainerBuilder builder)
        {

            var config = new LoggingConfiguration();

            var fileTarget
                = new FileTarget
                {
                    Layout              = Layout,
                    Encoding            = Encoding,
                    ArchiveAboveSize    = ArchiveAboveSize,
                    MaxArchiveFiles     = MaxArchiveFiles,
                    FileNameKind        = FileNameKind,
                    FileName            = Filename,
                    CreateDirs          = CreateDirs,
                    ConcurrentWrites    = ConcurrentWrites,
                    AutoFlush           = AutoFlush,
                    KeepFileOpen        = KeepFileOpen,
                    ArchiveNumbering    = ArchiveNumbering,
                    Name                = Name
                };
            config.AddTarget(fileTarget);


            // The pattern * matches every logger name, and the rule passes only events at
            // LoggingLevel or above, so the Info default drops Debug and Trace.
            config.LoggingRules.Add(new LoggingRule("*", LoggingLevel, fileTarget));

            // A separate LogFactory keeps this configuration out of NLog's global LogManager, so
            // only loggers taken from this factory write to the file.
            var factory = new LogFactory(config);
            var logger  = factory.GetLogger(Name);

            // One logger instance, named Name, is shared by the whole container.
            builder
                .RegisterInstance(logger)
                .As<NLog.ILogger>()
                .SingleInstance();

            builder
                .RegisterType<CrmLogger>()
                .As<ILogController>()
                .InstancePerLifetimeScope();

        }

    }
}
