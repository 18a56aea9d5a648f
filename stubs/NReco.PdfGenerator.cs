// Stand-in for NReco.PdfGenerator, which no registry here serves. Like that library, it hands the
// work to wkhtmltopdf, here Debian's package of it.
using System;
using System.Diagnostics;

namespace NReco.PdfGenerator
{
    public class HtmlToPdfConverter
    {
        public void GeneratePdfFromFile(string htmlFilePath, string coverHtml, string outputPdfFilePath)
        {
            ProcessStartInfo start = new ProcessStartInfo("wkhtmltopdf", "-q \"" + htmlFilePath.Replace('\\', '/') + "\" \"" + outputPdfFilePath.Replace('\\', '/') + "\"");
            start.UseShellExecute = false;
            start.EnvironmentVariables["QT_QPA_PLATFORM"] = "offscreen";
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new Exception("wkhtmltopdf exited with code " + process.ExitCode);
            }
        }
    }
}
