/*
 * Describes one file by path, full name, name and extension, with a database and a New flag that
 * AddActivityController filters on.
 */
namespace Common.Interfaces.Model
{
    public interface IAttachmentModel
    {
        string AttachmentPath { get; set; }
        string Database { get; set; }
        string FullFilename { get; set; }
        bool New { get; set; }
        string Filename { get; set; }
        string FileExtension { get; set; }
    }
}
