/*
 * Sets up sample mail folders and drives the main window by reflection, the way a user would. A
 * test calls Open, then Choose, then PressAndWait, and finally AssertHolds on the files the run
 * wrote. PressAndWait pumps this thread's messages while the worker thread started by the click
 * runs, and it closes each message box that appears.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    /// <summary>Opens the main window as the program does and drives it the way a user would.</summary>
    static class FormRun
    {
        /// <summary>
        /// Covers public and non-public instance members, so the helpers can reach the form's
        /// private fields and methods; static members are not found.
        /// </summary>
        const BindingFlags Members = BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance;

        public const string MailA = "From: Alice Example <alice@example.com>\nTo: Bob Example <bob@example.com>\nCc: Carol <carol@example.com>\n" +
            "Subject: Hello from Alice\nDate: Thu, 05 Mar 2009 09:05:07 +0000\nMIME-Version: 1.0\nContent-Type: text/html; charset=utf-8\n\n" +
            "<html><body><p>Hi Bob, this is <b>Alice</b>.</p></body></html>\n";
        public const string MailB = "From: Bob Example <bob@example.com>\nTo: Alice Example <alice@example.com>\nSubject: Report attached\n" +
            "Date: Fri, 06 Mar 2009 14:30:00 +0000\nMIME-Version: 1.0\nContent-Type: multipart/mixed; boundary=\"XYZ\"\n\n" +
            "--XYZ\nContent-Type: text/plain; charset=utf-8\n\nHere is the report.\n--XYZ\n" +
            "Content-Type: text/plain; name=\"report.txt\"\nContent-Disposition: attachment; filename=\"report.txt\"\n\nReport body line.\n--XYZ--\n";

        /// <summary>A new folder holding Mail\a.eml and Mail\Sub\b.eml (b with an attachment) and an empty Out.</summary>
        public static string MakeMailTree()
        {
            // The "N" format gives 32 hex digits with no dashes, so each call gets its own folder.
            // Nothing here deletes it.
            string root = Path.Combine(Path.GetTempPath(), "quaderio-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(root, "Mail", "Sub"));
            Directory.CreateDirectory(Path.Combine(root, "Out"));
            File.WriteAllText(Path.Combine(root, "Mail", "a.eml"), MailA);
            File.WriteAllText(Path.Combine(root, "Mail", "Sub", "b.eml"), MailB);
            return root;
        }

        /// <summary>
        /// Each entry is a file under the folder, "|", and a text it must hold (or, after "!",
        /// must not hold).
        /// </summary>
        public static void AssertHolds(string folder, string[] entries)
        {
            // An entry with no "|" throws at parts[1], and any text after a second "|" is ignored.
            // For example, "b.rtf|!Alice" asserts that b.rtf does not contain "Alice".
            foreach (string entry in entries)
            {
                string[] parts = entry.Split('|');
                // Code page 28591 maps each byte to one char, so any output, binary or not, reads
                // without decoding errors.
                string text = File.ReadAllText(Path.Combine(folder, parts[0]), System.Text.Encoding.GetEncoding(28591));
                if (parts[1].StartsWith("!"))
                    Assert.DoesNotContain(parts[1].Substring(1), text);
                else
                    Assert.Contains(parts[1], text);
            }
        }

        public static frmMainControl Open(bool blDemo = true, bool blProfessionalEd = false)
        {
            frmMainControl frm = Program.CreateMainForm();
            frm.blDemo = blDemo;
            frm.blProfessionalEd = blProfessionalEd;
            frm.Show();
            // Lets the messages queued by Show, such as the form's load handlers, run before the
            // test touches the controls.
            Application.DoEvents();
            return frm;
        }

        public static T Get<T>(this frmMainControl frm, string name)
        {
            // If no field has this name, GetField returns null and GetValue throws; a field of
            // another type makes the cast throw.
            return (T)typeof(frmMainControl).GetField(name, Members).GetValue(frm);
        }

        public static void Set(this frmMainControl frm, string name, object value)
        {
            typeof(frmMainControl).GetField(name, Members).SetValue(frm, value);
        }

        public static object Call(this frmMainControl frm, string method, params object[] args)
        {
            // An exception thrown by the method comes back wrapped in a TargetInvocationException.
            return typeof(frmMainControl).GetMethod(method, Members).Invoke(frm, args);
        }

        /// <summary>Fills in the source, destination and option as a user types and picks them.</summary>
        public static frmMainControl Choose(this frmMainControl frm, string source, string destination, int option)
        {
            frm.Get<TextBox>("txtSourcePath").Text = source;
            frm.Get<TextBox>("txtEMCFilePath").Text = destination;
            frm.Get<ComboBox>("cboConvertOption").SelectedIndex = option;
            return frm;
        }

        public static void Press(this frmMainControl frm, string control)
        {
            Control target = frm.Get<Control>(control);
            // Calls the protected OnClick, which raises the control's Click handlers directly.
            typeof(Control).GetMethod("OnClick", Members).Invoke(target, new object[] { EventArgs.Empty });
        }

        /// <summary>
        /// Clicks the control, then waits for the run on the worker thread to end, answering each
        /// message box it shows with OK. Returns the boxes' texts in order.
        /// </summary>
        public static List<string> PressAndWait(this frmMainControl frm, string control)
        {
            List<string> texts = new List<string>();
            List<Form> answered = new List<Form>();
            frm.Press(control);
            // Read after the click, so it is whichever thread the click left in this field.
            Thread worker = frm.Get<Thread>("ConversionThread");
            DateTime end = DateTime.Now.AddMinutes(2);
            // Stops when the worker ends or after two minutes; the assert below then fails if the
            // worker is still alive.
            while (worker.IsAlive && DateTime.Now < end)
            {
                // Pumping messages keeps this thread responsive while the worker runs.
                Application.DoEvents();
                List<Form> forms;
                try
                {
                    // The worker can add a form while the list is being copied, which throws; the
                    // loop then tries again.
                    forms = Application.OpenForms.Cast<Form>().ToList();
                }
                catch (InvalidOperationException)
                {
                    continue; // the worker thread opened a box meanwhile; look again
                }
                foreach (Form box in forms)
                {
                    // Only forms with a msgbox_text field count as message boxes. The answered
                    // list keeps a box from being recorded twice while its Close is still pending.
                    FieldInfo text = box.GetType().GetField("msgbox_text", Members);
                    if (text == null || !box.Visible || answered.Contains(box))
                        continue;
                    answered.Add(box);
                    texts.Add((string)text.GetValue(box));
                    // BeginInvoke runs Close on the thread that owns the box, which may be the
                    // worker thread rather than this one.
                    box.BeginInvoke(new MethodInvoker(box.Close));
                }
                Thread.Sleep(10);
            }
            Assert.False(worker.IsAlive, "the run did not end");
            return texts;
        }
    }
}
