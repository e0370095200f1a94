/*
 * Holds four values, a path, a file name, an events file name and a size in kilobytes, set once by
 * the constructor and exposed through get-only properties.
 */
namespace Elderix.Utilities.v45.Diagnostics
{
    public class XmlTraceListernerSettings
    {
        public XmlTraceListernerSettings(string path, string fileName, string eventsFileName, int fileSizeInKb)
        {
            Path = path;
            FileName = fileName;
            EventsFileName = eventsFileName;
            FileSizeInKb = fileSizeInKb;
        }

        public string EventsFileName { get; }
        public string FileName { get; }
        public int FileSizeInKb { get; }
        public string Path { get; }
    }
}
