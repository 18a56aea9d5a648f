/*
 * Opens the main form and checks the state it starts in. In the demo edition that means a default
 * NSF path on the desktop, four convert options and a hidden OK button; in the professional
 * edition, twelve options with OK shown.
 */
using System;
using System.Windows.Forms;
using Xunit;

namespace QuadeRio.Tests
{
    public class StartTests
    {
        [Fact]
        public void TheWindowStartsAsTheDemoEditionWithItsDefaults()
        {
            using (frmMainControl frm = FormRun.Open())
            {
                string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                // The default name carries the date, AM or PM and the time. The separator is
                // passed through Regex.Escape because '\' would otherwise start a regex escape.
                Assert.Matches("^" + desktop + System.Text.RegularExpressions.Regex.Escape(System.IO.Path.DirectorySeparatorChar.ToString()) + @"eMClient_Wizard_\d{4}-\d\d-\d\d-(AM|PM)-\d\d-\d\d-\d\d\.nsf$", frm.Get<TextBox>("txtEMCFilePath").Text);
                Assert.Equal(new[] { "Lotus Notes (NSF)", "Outlook (PST)", "MSG", "EML" }, System.Linq.Enumerable.Cast<string>(frm.Get<ComboBox>("cboConvertOption").Items));
                Assert.Equal(0, frm.Get<ComboBox>("cboConvertOption").SelectedIndex);
                // The message-type box starts disabled, showing EML.
                Assert.False(frm.Get<ComboBox>("cboMayiMessageType").Enabled);
                Assert.Equal("EML", frm.Get<ComboBox>("cboMayiMessageType").Text);
                Assert.False(frm.Get<Button>("cmdOK").Visible);
                Assert.True(frm.Get<PictureBox>("picDemoInfo").Enabled);
                Assert.Equal("QuadeRio", frm.Text.Trim());
                // The title is padded with leading spaces, so the exact text is checked after Trim
                // and the padding separately.
                Assert.StartsWith("  ", frm.Text);
            }
        }

        [Fact]
        public void TheProfessionalEditionKeepsAllTwelveOptionsAndTheFullOneShowsOk()
        {
            using (frmMainControl frm = FormRun.Open(false, true))
            {
                Assert.Equal(12, frm.Get<ComboBox>("cboConvertOption").Items.Count);
                Assert.Equal("RTF", frm.Get<ComboBox>("cboConvertOption").Items[11]);
                Assert.True(frm.Get<Button>("cmdOK").Visible);
                Assert.False(frm.Get<PictureBox>("picDemoInfo").Enabled);
            }
        }
    }
}
