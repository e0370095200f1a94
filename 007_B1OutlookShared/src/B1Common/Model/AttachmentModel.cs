/*
 * Describes one attachment file. The constructor splits the given file name into a base name and
 * an extension and stamps today's date.
 */
using System;
using System.IO;
using Common.Interfaces.Model;

namespace Common.Model
{
    public class AttachmentModel : IAttachmentModel
    {
        public AttachmentModel()
        {
        }

        public AttachmentModel(string filename, string attachmentPath, string database)
        {
            FullFilename = filename;
            Filename = Path.GetFileNameWithoutExtension(filename);
            // "report.v2.pdf" yields Filename "report.v2" and FileExtension "pdf"; Replace drops
            // every dot from the extension.
            FileExtension = Path.GetExtension(filename)?.Replace(".", "");
            AttachmentPath = attachmentPath;
            Database = database;
            AttachmentDate = DateTime.Today;
        }

        public int AbsEntry { get; set; }

        public DateTime AttachmentDate { get; set; }

        public string AttachmentPath { get; set; }

        public string Database { get; set; }

        public string FileExtension { get; set; }

        public string Filename { get; set; }

        public string FullFilename { get; set; }

        /// <summary>
        /// Joins AbsEntry and Line with a dot, so 12 and 3 give "12.3".
        /// </summary>
        public string Id => AbsEntry + "." + Line;

        public int Line { get; set; }

        public bool New { get; set; }
    }
}
