/*
 * Drives the main window end to end: each test builds a mail tree on disk, hands Choose a source
 * folder, a destination and an option number, presses a button and checks the message boxes the
 * run shows. The asserts then read the form's fields, its grid, or the files written under the
 * destination. Option numbers follow the order of cboConvertOption's items, from 0 for Lotus Notes
 * (NSF) to 11 for RTF, as the expected outputs show. Reordering that list would change what every
 * test here exercises.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>The jobs of the window: source listing, each output option, cancel, the demo limit.</summary>
    public class JobTests
    {
        /// <summary>
        /// Builds Mail with a.eml, z.eml and notes.txt, Mail\Sub with b.eml, and Mail\Sub\Deep with
        /// c.eml. The expected order a, z, Sub\b, Sub\Deep\c shows that a folder's own files come
        /// before any of its subfolders' files, and notes.txt is left out because only .eml files
        /// count.
        /// </summary>
        [Fact]
        public void TheSourceListHoldsEveryEmlBelowTheFolderAFoldersFilesBeforeItsSubfolders()
        {
            string root = FormRun.MakeMailTree();
            Directory.CreateDirectory(Path.Combine(root, "Mail", "Sub", "Deep"));
            File.WriteAllText(Path.Combine(root, "Mail", "Sub", "Deep", "c.eml"), FormRun.MailA);
            File.WriteAllText(Path.Combine(root, "Mail", "z.eml"), FormRun.MailA);
            File.WriteAllText(Path.Combine(root, "Mail", "notes.txt"), "not a message");
            using (frmMainControl frm = FormRun.Open(false, false))
            {
                frm.Choose(Path.Combine(root, "Mail"), Path.Combine(root, "Out"), 3).PressAndWait("cmdOK");

                // The form reports paths with backslashes, so the expected paths are built from
                // the root with every '/' turned into '\'. The same list must appear in
                // srcMboxFiles and, row by row, in the grid's first column.
                string source = root.Replace('/', '\\') + @"\Mail";
                string[] expected = { source + @"\a.eml", source + @"\z.eml", source + @"\Sub\b.eml", source + @"\Sub\Deep\c.eml" };
                Assert.Equal(source, frm.strSourceDirectory);
                Assert.Equal(expected, frm.srcMboxFiles.Cast<string>());
                Assert.Equal(expected, frm.Get<DataGridView>("dgvSourceFiles").Rows.Cast<DataGridViewRow>().Select(row => (string)row.Cells[0].Value));

                // With the text box pointing at a folder that doesn't exist, listing again must
                // leave srcMboxFiles empty rather than keep the four files from the run above.
                frm.Get<TextBox>("txtSourcePath").Text = Path.Combine(root, "Missing");
                frm.Call("ListSourceFiles");
                Assert.Empty(frm.srcMboxFiles);
            }
        }

        /// <summary>Each entry: a file under the destination and a text it holds (see FormRun.AssertHolds).</summary>
        [Theory]
        [InlineData(0, "x.nsf|Subject: Hello from Alice", "x.nsf|Recipient: Bob Example", "x.nsf|CopyTo: Carol", "x.nsf|From: \"Alice Example\" <alice@example.com>",
            "x.nsf|Body (text/html;charset=UTF-8): <html><body><p>Hi Bob", "x.nsf|Folder: Mail\n", "x.nsf|Subject: Report attached", "x.nsf|Attachments: report.txt\nFolder: Mail\\Sub\n")]
        [InlineData(1, "x.pst|Folder: Mail\n  Message: Hello from Alice", "x.pst|Folder: Mail\\Sub\n  Message: Report attached")]
        [InlineData(2, "Mail/a.msg|\u00d0\u00cf\u0011\u00e0", "Mail/Sub/b.msg|\u00d0\u00cf\u0011\u00e0")]
        [InlineData(3, "Mail/a.eml|Subject: Hello from Alice", "Mail/Sub/b.eml|filename=\"report.txt\"")]
        [InlineData(4, "Mail/a.eml|Subject: Hello from Alice", "Mail/Sub/b.eml|filename=\"report.txt\"")]
        [InlineData(5, "Mail/a.html|<b>From: </b>&quot;Alice Example&quot; &lt;alice@example.com&gt;<br><b>To: </b>", "Mail/a.html|<b>Subject: </b>Hello from Alice<br> </span><html>",
            "Mail/Sub/b.html|<b>Attachments: </b>report.txt,<br>", "Mail/a.html|!Content-Type")]
        [InlineData(6, "Mail/Mail.mbox|From alice@example.com Thu Mar 5 09:05:07 2009\n", "Mail/Mail.mbox|!Report attached",
            "Mail/Sub/Sub.mbox|Subject: Report attached", "Mail/Sub/Sub.mbox|!Hello from Alice")]
        [InlineData(7, "Mail/a.pdf|%PDF", "Mail/Sub/b.pdf|/EmbeddedFile", "Mail/Sub/b.pdf|report.txt")]
        [InlineData(8, "Mail/a.mhtml|Content-Type: multipart/related", "Mail/a.mhtml|<p>Hi Bob, this is <b>Alice</b>.</p>", "Mail/Sub/b.mhtml|Here is the report.")]
        [InlineData(9, "Mail/a.tiff|II*", "Mail/Sub/b.tiff|II*", "Mail/Sub/Images_of_Attachments/report.txt|Report body line.")]
        [InlineData(10, "Mail/a.doc|{\\rtf1", "Mail/a.doc|Subject: Hello from Alice", "Mail/Sub/b.doc|Attachments: report.txt",
            "Mail/Sub/Images_of_Attachments/report.txt|Report body line.")]
        [InlineData(11, "Mail/a.rtf|{\\rtf1", "Mail/a.rtf|Sent: 03/05/2009 09:05:07\\par From: \"Alice Example\" <alice@example.com>", "Mail/Sub/b.rtf|Here is the report.",
            "Mail/Sub/Images_of_Attachments/report.txt|Report body line.")]
        public void EachOptionWritesItsOutput(int option, params string[] expected)
        {
            string root = FormRun.MakeMailTree();
            // Options 0 and 1 each write one store file, so their destination is a file path:
            // Out/x.nsf or Out/x.pst. Every other option takes the Out folder and recreates the
            // source tree under it, which is why the expected paths read Mail/a.eml,
            // Mail/Sub/b.eml and so on. Option 6 instead writes one mbox per folder, named after
            // that folder: Mail/Mail.mbox and Mail/Sub/Sub.mbox.
            string destination = Path.Combine(root, "Out") + (option == 0 ? "/x.nsf" : option == 1 ? "/x.pst" : "");
            using (frmMainControl frm = FormRun.Open(false, true))
            {
                List<string> boxes = frm.Choose(Path.Combine(root, "Mail"), destination, option).PressAndWait("cmdOK");

                // Exactly one message box may appear, and its text must start with one of the two
                // completion wordings; an error box, or a second box, makes Single or Matches
                // fail.
                Assert.Matches("^Conversion (Process Complete|is complete)", boxes.Single());
                FormRun.AssertHolds(Path.Combine(root, "Out"), expected);
            }
        }

        [Fact]
        public void CancelDuringARunStopsBeforeTheNextFileAndTheNextRunGoesThrough()
        {
            string root = FormRun.MakeMailTree();
            using (frmMainControl frm = FormRun.Open(false, false))
            {
                Label current = frm.Get<Label>("lblCurrentMessage");
                System.EventHandler cancel = null;
                // The handler removes itself before pressing Cancel, so Cancel is pressed only
                // once, on the first change of lblCurrentMessage during the run; if the handler
                // stayed attached, it would press Cancel again on each later message.
                cancel = (sender, e) => { current.TextChanged -= cancel; frm.Press("btnCancel"); };
                current.TextChanged += cancel;

                List<string> boxes = frm.Choose(Path.Combine(root, "Mail"), Path.Combine(root, "Out"), 3).PressAndWait("cmdOK");

                Assert.StartsWith("Conversion has been aborted because of a user choice.", boxes.Single());
                // a.eml is still written but b.eml is not, so the cancel takes effect between
                // files rather than in the middle of one. The form also stays open with Convert
                // enabled again.
                Assert.True(File.Exists(Path.Combine(root, "Out", "Mail", "a.eml")));
                Assert.False(File.Exists(Path.Combine(root, "Out", "Mail", "Sub", "b.eml")));
                Assert.True(frm.Visible);
                Assert.True(frm.Get<Button>("cmdOK").Enabled);

                // A second run with the same settings must not be stopped by the earlier cancel
                // and converts through to Mail\Sub\b.eml; pressing Cancel while idle then hides
                // the window.
                boxes = frm.PressAndWait("cmdOK");

                Assert.StartsWith("Conversion is complete.", boxes.Single());
                Assert.True(File.Exists(Path.Combine(root, "Out", "Mail", "Sub", "b.eml")));
                frm.Press("btnCancel");
                Assert.False(frm.Visible);
            }
        }

        [Fact]
        public void TheDemoConvertsTwentyFiveFilesThenShowsTheDemoMessage()
        {
            string root = FormRun.MakeMailTree();
            // Mail now holds a.eml plus m00 to m29, which makes 31 files, and Mail\Sub holds
            // b.eml, for 32 in all. The demo stops after 25 writes, all of them from Mail because
            // a folder's own files come first, so b.eml is never reached.
            for (int i = 0; i < 30; i++)
                File.WriteAllText(Path.Combine(root, "Mail", "m" + i.ToString("00") + ".eml"), FormRun.MailA);
            using (frmMainControl frm = FormRun.Open())
            {
                // picDemoInfo is wired to the same cmdOK_Click handler as Convert, so pressing it
                // starts the run. The demo limit then gives two boxes: the completion message
                // first and the purchase offer second.
                List<string> boxes = frm.Choose(Path.Combine(root, "Mail"), Path.Combine(root, "Out"), 3).PressAndWait("picDemoInfo");

                Assert.Equal(2, boxes.Count);
                Assert.StartsWith("Conversion is complete.", boxes[0]);
                Assert.Equal("Would you like up to migrate up to 1000 items per folders? Purchase Non Demo Version", boxes[1]);
                Assert.Equal(25, Directory.GetFiles(Path.Combine(root, "Out"), "*.eml", SearchOption.AllDirectories).Length);
                Assert.False(File.Exists(Path.Combine(root, "Out", "Mail", "Sub", "b.eml")));
            }
        }
    }
}
