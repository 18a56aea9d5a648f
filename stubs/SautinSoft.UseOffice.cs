// Stand-in for SautinSoft.UseOffice, which drives Microsoft Word, a host program that isn't on
// this machine. Whichever direction is asked, it writes an RTF document holding the HTML's text.
using System.IO;
using System.Text;
using Aspose.Email.Printing;

namespace SautinSoft
{
    public class UseOffice
    {
        public enum eDirection { HTML_to_DOC, HTML_to_RTF }

        public string Serial { get; set; }

        public int InitWord()
        {
            return 0;
        }

        public void CloseWord()
        {
        }

        public int ConvertFile(string source, string destination, eDirection direction)
        {
            StringBuilder rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Calibri;}}\fs20 ");
            foreach (char c in HtmlText.ToText(File.ReadAllText(source)))
            {
                if (c == '\\' || c == '{' || c == '}')
                    rtf.Append('\\').Append(c);
                else if (c == '\n')
                    rtf.Append(@"\par ");
                else if (c > 127)
                    rtf.Append(@"\u" + (short)c + "?");
                else if (c != '\r')
                    rtf.Append(c);
            }
            File.WriteAllText(destination, rtf.Append('}').ToString());
            return 0;
        }
    }
}
