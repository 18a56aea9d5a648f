// Stand-in for Aspose.Email, a paid library whose licence can't be used here. It holds only the
// members QuadeRio calls. A message is a MimeKit message: MimeKit reads and writes MIME, MsgKit
// writes .msg files and MsgReader reads them. PersonalStorage and MailPrinter are plain stand-ins:
// no served package writes a PST file, and a printer is a renderer.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Aspose.Email.Outlook;
using MimeKit;
using MsgReader.Outlook;

namespace Aspose.Email.Mail
{
    public enum SaveOptions { DefaultEml, DefaultMsgUnicode, DefaultHtml, DefaultMhtml }

    public class MailMessage
    {
        internal readonly MimeMessage Mime;

        internal MailMessage(MimeMessage mime)
        {
            Mime = mime;
        }

        /// <summary>Reads a .msg (an OLE compound file) through MsgReader, anything else as MIME.</summary>
        public static MailMessage Load(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            {
                byte[] signature = new byte[4];
                stream.Read(signature, 0, 4);
                stream.Position = 0;
                if (signature.SequenceEqual(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }))
                    return FromMsg(stream);
                return new MailMessage(MimeMessage.Load(stream));
            }
        }

        static MailMessage FromMsg(Stream stream)
        {
            using (Storage.Message msg = new Storage.Message(stream, FileAccess.Read, true))
            {
                MimeMessage mime = new MimeMessage();
                mime.Subject = msg.Subject ?? "";
                if (msg.Sender != null)
                    mime.From.Add(new MailboxAddress(msg.Sender.DisplayName, msg.Sender.Email ?? ""));
                foreach (Storage.Recipient recipient in msg.Recipients)
                {
                    InternetAddressList list = recipient.Type == RecipientType.Cc ? mime.Cc : recipient.Type == RecipientType.Bcc ? mime.Bcc : mime.To;
                    list.Add(new MailboxAddress(recipient.DisplayName, recipient.Email ?? ""));
                }
                if (msg.SentOn.HasValue)
                    mime.Date = msg.SentOn.Value;
                BodyBuilder body = new BodyBuilder { HtmlBody = msg.BodyHtml, TextBody = msg.BodyText };
                foreach (Storage.Attachment attachment in msg.Attachments.OfType<Storage.Attachment>())
                {
                    if (attachment.IsInline && attachment.ContentId != null)
                        body.LinkedResources.Add(attachment.FileName, attachment.Data).ContentId = attachment.ContentId;
                    else
                        body.Attachments.Add(attachment.FileName, attachment.Data);
                }
                mime.Body = body.ToMessageBody();
                return new MailMessage(mime);
            }
        }

        public void Save(string path, SaveOptions options)
        {
            if (options == SaveOptions.DefaultEml)
                Mime.WriteTo(path);
            else if (options == SaveOptions.DefaultMsgUnicode)
            {
                using (MemoryStream eml = new MemoryStream())
                using (FileStream msg = File.Create(path))
                {
                    Mime.WriteTo(eml);
                    eml.Position = 0;
                    MsgKit.Converter.ConvertEmlToMsg(eml, msg);
                }
            }
            else if (options == SaveOptions.DefaultHtml)
                File.WriteAllText(path, HtmlOrText);
            else
            {
                // MHTML: a MIME document whose root is the HTML body, followed by its linked resources.
                MultipartRelated related = new MultipartRelated();
                related.Root = new TextPart("html") { Text = HtmlOrText };
                foreach (LinkedResource resource in LinkedResources)
                    related.Add(resource.Part);
                MimeMessage document = new MimeMessage();
                document.From.AddRange(Mime.From);
                document.To.AddRange(Mime.To);
                document.Cc.AddRange(Mime.Cc);
                document.Subject = Mime.Subject;
                document.Date = Mime.Date;
                document.Body = related;
                document.WriteTo(path);
            }
        }

        string HtmlOrText
        {
            get { return HtmlBody ?? WebUtility.HtmlEncode(Mime.TextBody ?? "").Replace("\n", "<br>\n"); }
        }

        public string Subject { get { return Mime.Subject; } }
        public MailboxAddress From { get { return Mime.From.Mailboxes.FirstOrDefault(); } }
        public InternetAddressList To { get { return Mime.To; } }
        public InternetAddressList CC { get { return Mime.Cc; } }
        public InternetAddressList Bcc { get { return Mime.Bcc; } }
        public DateTime Date { get { return Mime.Date.DateTime; } }

        /// <summary>Setting it replaces the HTML body; the attachments stay.</summary>
        public string HtmlBody
        {
            get { return Mime.HtmlBody; }
            set
            {
                BodyBuilder body = new BodyBuilder { HtmlBody = value };
                foreach (MimeEntity attachment in Mime.Attachments)
                    body.Attachments.Add(attachment);
                Mime.Body = body.ToMessageBody();
            }
        }

        public List<Attachment> Attachments
        {
            get { return Mime.Attachments.OfType<MimePart>().Select(part => new Attachment(part)).ToList(); }
        }

        /// <summary>The parts the body shows inline: neither attachments nor the text bodies.</summary>
        public ICollection<LinkedResource> LinkedResources
        {
            get { return Mime.BodyParts.OfType<MimePart>().Where(part => !part.IsAttachment && !(part is TextPart)).Select(part => new LinkedResource(part)).ToList(); }
        }
    }

    public abstract class AttachmentBase
    {
        internal readonly MimePart Part;

        internal AttachmentBase(MimePart part)
        {
            Part = part;
        }

        public ContentType ContentType { get { return Part.ContentType; } }

        /// <summary>Writes the decoded content to the file.</summary>
        public void Save(string path)
        {
            using (FileStream stream = File.Create(path))
                Part.Content.DecodeTo(stream);
        }
    }

    public class Attachment : AttachmentBase
    {
        internal Attachment(MimePart part) : base(part) { }

        public string Name { get { return Part.FileName; } }
    }

    public class LinkedResource : AttachmentBase
    {
        internal LinkedResource(MimePart part) : base(part) { }
    }
}

namespace Aspose.Email.Outlook
{
    using Aspose.Email.Mail;

    public class MapiMessage
    {
        internal MailMessage Message;

        public static MapiMessage FromMailMessage(MailMessage message)
        {
            return new MapiMessage { Message = message };
        }

        /// <summary>
        /// This stub always gives IPM.Note, whatever the message; Aspose's MapiMessage reports the
        /// class stored in the message itself.
        /// </summary>
        public string MessageClass { get { return "IPM.Note"; } }
        public string Subject { get { return Message.Subject; } }
        public string BodyHtml { get { return Message.HtmlBody ?? ""; } }
        public string DisplayTo { get { return Display(Message.To); } }
        public string DisplayCc { get { return Display(Message.CC); } }
        public string DisplayBcc { get { return Display(Message.Bcc); } }

        public List<MapiAttachment> Attachments
        {
            get { return Message.Mime.Attachments.OfType<MimePart>().Select(part => new MapiAttachment(part)).ToList(); }
        }

        static string Display(InternetAddressList list)
        {
            return string.Join("; ", list.Mailboxes.Select(mailbox => string.IsNullOrEmpty(mailbox.Name) ? mailbox.Address : mailbox.Name));
        }
    }

    public class MapiAttachment : AttachmentBase
    {
        internal MapiAttachment(MimePart part) : base(part) { }

        public string LongFileName { get { return Part.FileName; } }
        public string DisplayName { get { return Part.FileName; } }
        public string FileName { get { return Part.FileName; } }
    }

    public class MailMessageInterpretor
    {
        /// <summary>
        /// This stub hands back the same MailMessage that the MapiMessage wraps, where Aspose
        /// builds a new one from the MAPI properties. So here a change to the result, such as
        /// setting HtmlBody, also shows in this MapiMessage's BodyHtml.
        /// </summary>
        public MailMessage Interpret(MapiMessage message)
        {
            return message.Message;
        }
    }

    public class MailMessageInterpretorFactory
    {
        public static readonly MailMessageInterpretorFactory Instance = new MailMessageInterpretorFactory();

        /// <summary>
        /// This stub ignores the class argument and makes a new interpretor on each call; Aspose
        /// chooses the interpretor by message class.
        /// </summary>
        public MailMessageInterpretor GetIntepretor(string messageClass)
        {
            return new MailMessageInterpretor();
        }
    }
}

namespace Aspose.Email.Outlook.Pst
{
    public enum FileFormatVersion { Unicode }
    public enum StandardIpmFolder { TopOfPersonalFolder }

    /// <summary>Plain stand-in: Dispose writes the store as a listing of its folders and messages.</summary>
    public class PersonalStorage : IDisposable
    {
        readonly string path;
        readonly FolderInfo top = new FolderInfo("");

        PersonalStorage(string path)
        {
            this.path = path;
        }

        public StoreInfo Store { get; } = new StoreInfo();

        /// <summary>
        /// This stub ignores the version argument and creates the file as empty text; Aspose
        /// creates a PST file in the chosen format.
        /// </summary>
        public static PersonalStorage Create(string path, FileFormatVersion version)
        {
            File.WriteAllText(path, "");
            return new PersonalStorage(path);
        }

        public FolderInfo GetPredefinedFolder(StandardIpmFolder folder)
        {
            return top;
        }

        public FolderInfo CreatePredefinedFolder(string name, StandardIpmFolder parent)
        {
            return top.GetSubFolder(name) ?? top.AddSubFolder(name);
        }

        public void Dispose()
        {
            StringBuilder listing = new StringBuilder("Personal storage: " + Store.DisplayName + "\n");
            top.Write(listing);
            File.WriteAllText(path, listing.ToString());
        }
    }

    public class StoreInfo
    {
        internal string DisplayName = "";

        public void ChangeDisplayName(string name)
        {
            DisplayName = name;
        }
    }

    public class FolderInfo
    {
        readonly string path;
        readonly List<FolderInfo> subFolders = new List<FolderInfo>();
        readonly List<string> messages = new List<string>();

        internal FolderInfo(string path)
        {
            this.path = path;
        }

        public FolderInfo GetSubFolder(string name)
        {
            return subFolders.FirstOrDefault(folder => folder.path.Substring(folder.path.LastIndexOf('\\') + 1) == name);
        }

        public FolderInfo AddSubFolder(string name)
        {
            FolderInfo folder = new FolderInfo(path.Length == 0 ? name : path + "\\" + name);
            subFolders.Add(folder);
            return folder;
        }

        /// <summary>
        /// This stub returns the folder path and a running count of messages in that folder; Aspose
        /// returns the new message's entry ID in the store.
        /// </summary>
        public string AddMessage(MapiMessage message)
        {
            messages.Add("  Message: " + message.Subject + " | From: " + message.Message.From);
            return path + "\\" + messages.Count;
        }

        internal void Write(StringBuilder listing)
        {
            if (path.Length > 0)
                listing.Append("Folder: " + path + "\n");
            foreach (string message in messages)
                listing.Append(message + "\n");
            foreach (FolderInfo folder in subFolders)
                folder.Write(listing);
        }
    }
}

namespace Aspose.Email.Formats.Mbox
{
    using Aspose.Email.Mail;

    /// <summary>Appends each message after a "From " line, quoting its own "From " lines the mboxrd way.</summary>
    public class MboxrdStorageWriter : IDisposable
    {
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        readonly StreamWriter writer;

        public MboxrdStorageWriter(string path, bool leaveOpen)
        {
            writer = new StreamWriter(File.Create(path), Latin1) { NewLine = "\n" };
        }

        public void WriteMessage(MailMessage message)
        {
            string sender = message.From == null ? "MAILER-DAEMON" : message.From.Address;
            writer.WriteLine("From " + sender + " " + message.Mime.Date.UtcDateTime.ToString("ddd MMM d HH:mm:ss yyyy", CultureInfo.InvariantCulture));
            MemoryStream mime = new MemoryStream();
            message.Mime.WriteTo(mime);
            using (StringReader reader = new StringReader(Latin1.GetString(mime.ToArray())))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    writer.WriteLine(Regex.IsMatch(line, "^>*From ") ? ">" + line : line);
            }
            writer.WriteLine();
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}

namespace Aspose.Email.Printing
{
    using Aspose.Email.Mail;

    public enum MessageFormattingFlags { None }
    public enum PrintFormat { Tiff }

    /// <summary>Plain stand-in for the renderer: one page with the subject, sender, date and the body's text.</summary>
    public class MailPrinter
    {
        public MessageFormattingFlags FormattingFlags { get; set; }

        /// <summary>
        /// This stub never reads FormattingFlags or the format argument, and it doesn't draw text
        /// beyond the 770 by 1020 frame on its single page; Aspose's printer applies the flags and
        /// renders the whole message.
        /// </summary>
        public void Print(MailMessage message, string path, PrintFormat format)
        {
            string body = message.Mime.TextBody ?? HtmlText.ToText(message.HtmlBody ?? "");
            string text = "Subject: " + message.Subject + "\nFrom: " + message.From + "\nDate: " + message.Date + "\n\n" + body;
            using (Bitmap page = new Bitmap(850, 1100))
            using (Graphics graphics = Graphics.FromImage(page))
            using (Font font = new Font(FontFamily.GenericSansSerif, 10))
            using (FileStream stream = new FileStream(path, FileMode.Create))
            {
                graphics.Clear(Color.White);
                graphics.DrawString(text, font, Brushes.Black, new RectangleF(40, 40, 770, 1020));
                page.Save(stream, ImageFormat.Tiff);
            }
        }
    }

    static class HtmlText
    {
        /// <summary>The text a browser would show: line breaks kept, tags dropped, entities decoded.</summary>
        internal static string ToText(string html)
        {
            string text = Regex.Replace(html, @"<(style|script)[^>]*>.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, @"<br\s*/?>|</p>|</div>", "\n", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
        }
    }
}
