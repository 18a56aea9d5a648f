// Stand-in for the Lotus Notes COM interop (Domino). The Notes client it drives is a host program
// that isn't on this machine, so a database here is a plain text file: each saved document is
// appended to it with its items, the body's content type and text, the embedded files' names and
// the folder it is put in.
using System.Collections.Generic;
using System.IO;

namespace Domino
{
    public enum ACLLEVEL { ACLLEVEL_READER }
    public enum MIME_ENCODING { ENC_IDENTITY_8BIT }
    public enum EMBED_TYPE { EMBED_ATTACHMENT }

    public interface NotesSession
    {
        void Initialize(string password);
        string NotesVersion { get; }
        NotesDatabase GetDatabase(string server, string fileName, bool createOnFail);
        NotesStream CreateStream();
    }

    public class NotesSessionClass : NotesSession
    {
        /// <summary>
        /// This stub ignores the password, so this call can't fail; the Notes interop's Initialize
        /// throws when the password doesn't open the user's ID.
        /// </summary>
        public void Initialize(string password)
        {
        }

        public string NotesVersion { get { return "Release 8.5.3"; } }

        public NotesDatabase GetDatabase(string server, string fileName, bool createOnFail)
        {
            return new NotesDatabase(fileName);
        }

        public NotesStream CreateStream()
        {
            return new NotesStream();
        }
    }

    public class NotesDatabase
    {
        internal readonly string FilePath;

        internal NotesDatabase(string filePath)
        {
            FilePath = filePath;
        }

        /// <summary>Creates the database file at the path; it fails where the file can't be made.</summary>
        public NotesDatabase CreateFromTemplate(string server, string fileName, bool inherit, int maxSize)
        {
            File.WriteAllText(fileName, "Notes database from template " + FilePath + "\n");
            return new NotesDatabase(fileName);
        }

        public void GrantAccess(string name, ACLLEVEL level)
        {
            File.AppendAllText(FilePath, "Access: " + name + " " + level + "\n");
        }

        public NotesDocument CreateDocument()
        {
            return new NotesDocument(this);
        }
    }

    public class NotesDocument
    {
        readonly NotesDatabase database;
        internal readonly List<string> Lines = new List<string>();

        internal NotesDocument(NotesDatabase database)
        {
            this.database = database;
        }

        public NotesItem ReplaceItemValue(string name, object value)
        {
            Lines.Add(name + ": " + value);
            return new NotesItem();
        }

        public NotesMIMEEntity CreateMIMEEntity(string name)
        {
            return new NotesMIMEEntity(this, name);
        }

        public NotesRichTextItem CreateRichTextItem(string name)
        {
            return new NotesRichTextItem(this, name);
        }

        /// <summary>
        /// This stub ignores all three arguments and always returns true. Each call appends the
        /// document again, so a document saved twice is listed twice, which Notes doesn't do.
        /// </summary>
        public bool Save(bool force, bool makeResponse, bool markRead)
        {
            File.AppendAllText(database.FilePath, "\nDocument\n" + string.Join("\n", Lines) + "\n");
            return true;
        }

        public void PutInFolder(string folder, bool createOnFail)
        {
            File.AppendAllText(database.FilePath, "Folder: " + folder + "\n");
        }
    }

    public class NotesItem
    {
    }

    public class NotesEmbeddedObject
    {
    }

    public class NotesStream
    {
        internal string Text = "";

        public int WriteText(string text)
        {
            Text += text;
            return text.Length;
        }
    }

    public class NotesMIMEEntity
    {
        readonly NotesDocument document;
        readonly string name;

        internal NotesMIMEEntity(NotesDocument document, string name)
        {
            this.document = document;
            this.name = name;
        }

        public void SetContentFromText(NotesStream stream, string contentType, MIME_ENCODING encoding)
        {
            document.Lines.Add(name + " (" + contentType + "): " + stream.Text);
        }
    }

    public class NotesRichTextItem : NotesItem
    {
        readonly NotesDocument document;
        readonly string name;

        internal NotesRichTextItem(NotesDocument document, string name)
        {
            this.document = document;
            this.name = name;
        }

        public NotesEmbeddedObject EmbedObject(EMBED_TYPE type, string className, string source, string objectName)
        {
            document.Lines.Add(name + ": " + source.Substring(source.LastIndexOfAny(new[] { '/', '\\' }) + 1));
            return new NotesEmbeddedObject();
        }
    }
}
