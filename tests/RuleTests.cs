/*
 * Drives the main form through the FormRun helpers to check how output names are built, where
 * converted files land and how failures show up as message boxes. The first test writes a message
 * whose subject holds characters a file name can't hold, then calls GetFileName directly once for
 * each pattern. The other tests choose a source folder, a destination and an option, press OK, and
 * check the files written and the box texts returned. Every test builds its own mail tree with
 * MakeMailTree, so none relies on another's output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Aspose.Email.Mail;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>The rules and error paths the jobs rest on: output names, folders, failures.</summary>
    public class RuleTests
    {
        /// <summary>
        /// The odd subject written below holds nine characters a name can't hold (: * ? &lt; &gt; |
        /// " \ /), and each one becomes '_'.
        /// </summary>
        const string Subject = "a_b_c_d_e_f_g_h_i_j";
        const string Sender = "_Alice Example_ _alice@example.com_";

        /// <summary>
        /// intForm 0 keeps the source file name minus its last extension, so "a.b.eml" gives "a.b".
        /// A path with no '\' gives an empty name. Patterns 1 to 9 arrange the same date, sender
        /// and subject parts in different orders. Pattern 10 gives back the file number passed in
        /// (42), and 11 gives an empty name.
        /// </summary>
        [Theory]
        [InlineData(0, @"\x\Mail\a.b.eml", "a.b")]
        [InlineData(0, "a.eml", "")]
        [InlineData(1, "", Subject + "_5_3_2009")]
        [InlineData(2, "", Sender + "_" + Subject + "_2009_3_5")]
        [InlineData(3, "", Sender + "_" + Subject + "_5_3_2009")]
        [InlineData(4, "", "5_3_2009_" + Sender + "_" + Subject)]
        [InlineData(5, "", "2009_3_5 9_5_7_" + Sender + "_" + Subject)]
        [InlineData(6, "", "2009_3_5_95")]
        [InlineData(7, "", Sender + "_2009_3_5_95")]
        [InlineData(8, "", "3_5_2009_" + Subject + "_" + Sender)]
        [InlineData(9, "", "2009_3_5_" + Sender + "_" + Subject)]
        [InlineData(10, "", "42")]
        [InlineData(11, "", "")]
        public void GetFileNameFollowsThePatternIntFormSelectsWithoutCharactersANameMayNotHold(int intForm, string sourceFile, string expected)
        {
            string path = Path.Combine(FormRun.MakeMailTree(), "odd.eml");
            File.WriteAllText(path, FormRun.MailA.Replace("Subject: Hello from Alice", "Subject: a:b*c?d<e>f|g\"h\\i/j"));
            using (frmMainControl frm = FormRun.Open())
            {
                // Set and Call reach the form's members by name, so a renamed field or method
                // breaks these tests.
                frm.Set("intForm", intForm);
                Assert.Equal(expected, frm.Call("GetFileName", MailMessage.Load(path), 42, sourceFile));
            }
        }

        [Fact]
        public void AClashingNameGetsTheFileNumberAndANameThatCantBeCreatedIsTheNumber()
        {
            string root = FormRun.MakeMailTree();
            // 251 x's plus ".eml" fill 255 characters. Adding '_' and a file number pushes the
            // name past that length, and the expected entry is then the bare number.
            string longName = new string('x', 251);
            File.WriteAllText(Path.Combine(root, "Mail", "Sub", longName + ".eml"), FormRun.MailA);
            using (frmMainControl frm = FormRun.Open(false, true))
            {
                // Running the same tree twice makes the second run's names clash with those
                // already written. The expected entries carry the file number after '_' (a_0,
                // b_1).
                frm.Choose(Path.Combine(root, "Mail"), Path.Combine(root, "Out"), 3).PressAndWait("cmdOK");
                frm.PressAndWait("cmdOK");
                FormRun.AssertHolds(Path.Combine(root, "Out", "Mail"), new[] { "a_0.eml|Hello from Alice", "Sub/b_1.eml|Report attached", "Sub/2.eml|Hello from Alice" });
            }
        }

        /// <summary>
        /// A source path with no '\' (here a relative one) rebuilds no folders: every file lands
        /// in the destination root, and the PST gets one fixed folder.
        /// </summary>
        [Theory]
        [InlineData(3, "a.eml|Hello from Alice", "b.eml|Report attached")]
        [InlineData(5, "a.html|<b>Subject: </b>Hello from Alice", "b.html|<b>Subject: </b>Report attached")]
        [InlineData(1, "x.pst|Folder: Lotus_Outlook_PST\n  Message: Hello from Alice | ", "x.pst|>\n  Message: Report attached | ")]
        public void ASourceWithoutABackslashPutsEveryFileInTheDestinationRoot(int option, params string[] expected)
        {
            string root = FormRun.MakeMailTree();
            string working = Environment.CurrentDirectory;
            // Makes "Mail" a relative source path. The finally block restores the working folder
            // so later tests see the usual one.
            Environment.CurrentDirectory = root;
            try
            {
                using (frmMainControl frm = FormRun.Open(false, true))
                    frm.Choose("Mail", Path.Combine(root, "Out") + (option == 1 ? "/x.pst" : ""), option).PressAndWait("cmdOK");
            }
            finally
            {
                Environment.CurrentDirectory = working;
            }
            FormRun.AssertHolds(Path.Combine(root, "Out"), expected);
            // With no '\' in the source path, no copy of the Mail folder is rebuilt under the
            // destination.
            Assert.False(Directory.Exists(Path.Combine(root, "Out", "Mail")));
        }

        [Fact]
        public void WhenTheFirstNsfCantBeCreatedTheRunSaysSoAndWritesNothing()
        {
            string root = FormRun.MakeMailTree();
            using (frmMainControl frm = FormRun.Open(false, false))
            {
                // The NSF sits in a folder that doesn't exist, so even the first NSF can't be
                // created.
                List<string> boxes = frm.Choose(Path.Combine(root, "Mail"), Path.Combine(root, "Missing", "x.nsf"), 0).PressAndWait("cmdOK");

                Assert.Equal("Conversion failed\nError while trying to create very first NSF File", boxes.Single());
                Assert.False(Directory.Exists(Path.Combine(root, "Missing")));
                // OK is enabled again after the failure, so the user can try another run.
                Assert.True(frm.Get<Button>("cmdOK").Enabled);
            }
        }

        [Fact]
        public void AMessageThatCantBeReadIsNamedInABoxAndTheRunGoesOn()
        {
            string root = FormRun.MakeMailTree();
            // An empty .eml gives a message that can't be loaded.
            File.WriteAllText(Path.Combine(root, "Mail", "Sub", "empty.eml"), "");
            using (frmMainControl frm = FormRun.Open(false, false))
            {
                List<string> boxes = frm.Choose(Path.Combine(root, "Mail"), Path.Combine(root, "Out"), 3).PressAndWait("cmdOK");

                Assert.Equal(2, boxes.Count);
                // The box names the file with backslashes, so the expected root has its '/'
                // swapped for '\'.
                Assert.StartsWith(root.Replace('/', '\\') + @"\Mail\Sub\empty.eml" + "\n", boxes[0]);
                Assert.StartsWith("Conversion is complete.", boxes[1]);
                Assert.True(File.Exists(Path.Combine(root, "Out", "Mail", "Sub", "b.eml")));
            }
        }

        [Fact]
        public void AnExceptionInARunShowsItsMessageAndSkipsTheRemainingFiles()
        {
            string root = FormRun.MakeMailTree();
            Directory.CreateDirectory(Path.Combine(root, "Out", "Mail"));
            // A plain file named Sub blocks the output folder Sub from being created.
            File.WriteAllText(Path.Combine(root, "Out", "Mail", "Sub"), "a file where the folder should go");
            File.WriteAllText(Path.Combine(root, "Mail", "Sub", "c.eml"), FormRun.MailA);
            using (frmMainControl frm = FormRun.Open(false, false))
            {
                List<string> boxes = frm.Choose(Path.Combine(root, "Mail"), Path.Combine(root, "Out"), 3).PressAndWait("cmdOK");

                Assert.DoesNotMatch("^Conversion", boxes.Single());
                Assert.Contains("Sub", boxes.Single());
                Assert.True(File.Exists(Path.Combine(root, "Out", "Mail", "a.eml")));
                // Out/Mail holds only a.eml and the blocking file, so nothing from Sub (b.eml or
                // c.eml) was written once the exception hit.
                Assert.Equal(new[] { "a.eml", "Sub" }, Directory.GetFileSystemEntries(Path.Combine(root, "Out", "Mail")).Select(Path.GetFileName).OrderBy(n => n));
            }
        }
    }
}
