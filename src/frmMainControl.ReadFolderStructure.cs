/*
 * Exports one message file, read from strTreePath, into the format chosen by iSavingType. Value 0
 * adds it to the PST folder folderInfo_Write, and 1, 2 and 3 write MSG, EML, MHTML or
 * header-prefixed HTML files. Value 4 appends it to the shared MBOX writer, 5, 6, 7 and 8 turn an
 * intermediate HTML file into PDF, TIFF, DOC or RTF, and 10 creates a document in a Domino
 * database. Every format branch starts from the same loaded and interpreted message, and most file
 * branches choose their output name through GetFileName with a fallback to num. Form-level fields
 * carry state across calls, above all mboxWriter, which an earlier call for the same folder may
 * have opened. Failures inside the loading and saving code are shown through TopMostMessageBox
 * with the message path; failures outside it end the call silently.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime;
using System.IO;
using System.Text;
using Aspose.Email.Outlook;
using Aspose.Email.Outlook.Pst;
using Aspose.Email.Mail;
using Aspose.Email.Formats;
using Aspose.Email.Formats.Mbox;
using Aspose.Email.Printing;
using Aspose;
using static SautinSoft.UseOffice;
using iTextSharp.text.pdf;
using System.Drawing;
using System.Security.Cryptography;
using Domino;
using NReco.PdfGenerator;
using Microsoft.Win32;

namespace QuadeRio
{
    public partial class frmMainControl : System.Windows.Forms.Form
    {
        //Read folder structure and save emails
        public void ReadFolderStructure(int num, int iSavingType, FolderInfo folderInfo_Write, string folderPath, string strTreePath, string strCurrentFolder)
        {
            // Outer guard. An exception raised before the inner try is reached, such as one from
            // disposing or opening the MBOX writer, ends the call through the empty catch at the
            // bottom without any message. Errors from loading, converting and saving are caught
            // first by the inner handler or by a branch's own handler.
            try
            {
                if (iSavingType == 4) //MBOX
                {
                    string FolderNameOnly = "";
                    // Takes the last path segment as the MBOX file name. For folderPath
                    // C:\Out\Inbox the last backslash is at index 6, so FolderNameOnly is Inbox
                    // and the file is C:\Out\Inbox\Inbox.mbox. If folderPath has no backslash,
                    // FolderNameOnly stays empty and the path becomes folderPath followed by
                    // \.mbox.
                    int index = folderPath.LastIndexOf(@"\");
                    if (index != -1) FolderNameOnly = folderPath.Substring(index + 1);
                    string strMBOXPath = folderPath + @"\" + FolderNameOnly + ".mbox";
                    // A writer is opened only while the folder's .mbox file does not exist yet.
                    // The first message of a folder therefore creates the file, and later messages
                    // for that folder find it present and keep writing through the current
                    // mboxWriter. The MBOX save further down writes through this same field, so it
                    // must already hold a writer when that branch runs.
                    if (!(File.Exists(strMBOXPath)))
                    {
                        if (mboxWriter != null)
                        {
                            // The writer of the previous folder is disposed and cleared before a
                            // new one replaces it, so the form holds at most one open MBOX writer
                            // at a time.
                            mboxWriter.Dispose();
                            mboxWriter = null;
                        }
                        mboxWriter = new MboxrdStorageWriter(strMBOXPath, false);
                    }
                }


                // Inner guard. An exception from ProcessEmail, loading or interpreting, or from
                // branches without their own handler (PST, MSG, MHTML, EML and MBOX), is shown
                // with the message path. The method then returns normally, so the caller can go on
                // with the next message.
                try
                {
                    // ProcessEmail runs with num before the message file is loaded. If it throws,
                    // nothing is loaded or written for this message and the inner catch reports
                    // the error.
                    ProcessEmail(num);
                    // The message is loaded from strTreePath and converted to MAPI form.
                    // msgMapi_TMP feeds the PST branch and the Domino body and header items, while
                    // the interpreted mailMessage below feeds the other formats.
                    Aspose.Email.Mail.MailMessage msg_TMP = Aspose.Email.Mail.MailMessage.Load(strTreePath);
                    MapiMessage msgMapi_TMP = MapiMessage.FromMailMessage(msg_TMP);
                    // The interpreter is selected by the MAPI MessageClass of the loaded item, so
                    // the MailMessage rebuilt below depends on that class.
                    MailMessageInterpretor intrepretor = MailMessageInterpretorFactory.Instance.GetIntepretor(msgMapi_TMP.MessageClass);
                    // mailMessage, not msg_TMP, is what the MSG, MHTML, EML, MBOX and
                    // temporary-file steps save. A saving type that no branch matches, such as 9,
                    // loads and interprets the message but writes nothing.
                    MailMessage mailMessage = intrepretor.Interpret(msgMapi_TMP);


                    //Save as PST
                    if (iSavingType == 0)
                    {
                        //Use 'msgMapi_TMP' instead of 'mailMessage'. It solves the issue of missing some attachments.
                        folderInfo_Write.AddMessage(msgMapi_TMP);
                    }
                    else //Save as something else
                    {
                        //Save as MSG Unicode
                        if (iSavingType == 1)
                        {
                            // The naming scheme here is repeated in the EML, MHTML, HTML, PDF,
                            // TIFF, DOC and RTF branches. GetFileName gives a base name, an
                            // existing file gets _num appended, and a failed probe falls back to
                            // num alone. With folderPath C:\Out, base name Report and num 17, the
                            // candidates are C:\Out\Report.msg, then C:\Out\Report_17.msg, then
                            // C:\Out\17.msg.
                            string FileName = "";
                            string strFilePath = "";
                            FileName = GetFileName(mailMessage, num, strTreePath);
                            strFilePath = folderPath + @"\" + FileName + ".msg";

                            // Only one collision step is taken: the suffixed name Report_17.msg is
                            // not tested for existence again before it is used.
                            if ((File.Exists(strFilePath)) == true)
                            {
                                strFilePath = "";
                                strFilePath = folderPath + @"\" + FileName + "_" + num + ".msg";
                            }

                            // Probe: creating and immediately closing an empty file tests whether
                            // the chosen name can be created in this folder. An invalid or
                            // overlong name makes Create throw; the exception is discarded here,
                            // and the existence test below then finds no file.
                            try
                            {
                                File.Create(strFilePath).Close();
                            }
                            catch (Exception ex)
                            {

                            }
                            // A successful probe leaves an empty file, which is removed so the
                            // real save starts from nothing. A failed probe switches to the plain
                            // numeric name, for example C:\Out\17.msg.
                            if (File.Exists(strFilePath)) File.Delete(strFilePath);
                            else strFilePath = folderPath + @"\" + num.ToString() + ".msg";

                            // Writes the interpreted message as Unicode MSG. A failure here
                            // reaches the inner catch and is reported with strTreePath.
                            mailMessage.Save(strFilePath, SaveOptions.DefaultMsgUnicode);
                        }
                        else //Save as PDF, EML, MHTML, TIFF
                        {
                            //Save as MHTML
                            if (iSavingType == 3)
                            {
                                //Save as MHTML
                                if (iConvertOption == 8)
                                {
                                    // Saving type 3 writes MHTML only when iConvertOption is 8.
                                    // Any other value of that form field produces the
                                    // header-prefixed HTML file of the else branch instead.
                                    string FileName1 = "";
                                    string strFilePath1 = "";
                                    FileName1 = GetFileName(mailMessage, num, strTreePath);
                                    // Uses the same three-step naming as the MSG branch, with the
                                    // .mhtml extension.
                                    strFilePath1 = folderPath + @"\" + FileName1 + ".mhtml";

                                    if ((File.Exists(strFilePath1)) == true)
                                    {
                                        strFilePath1 = "";
                                        strFilePath1 = folderPath + @"\" + FileName1 + "_" + num + ".mhtml";
                                    }

                                    try
                                    {
                                        File.Create(strFilePath1).Close();
                                    }
                                    catch (Exception ex)
                                    {

                                    }

                                    if (File.Exists(strFilePath1)) File.Delete(strFilePath1);
                                    else strFilePath1 = folderPath + @"\" + num.ToString() + ".mhtml";

                                    // DefaultMhtml writes the message straight to its final path,
                                    // with no intermediate file and no added header block.
                                    mailMessage.Save(strFilePath1, SaveOptions.DefaultMhtml);
                                }
                                else //Save as HTML with email header info
                                {
                                    //Saving message as MSG first
                                    string strMSG_path_TMP1 = folderPath + @"\" + num.ToString() + ".msg";
                                    // The HTML branch goes through a temporary MSG named after
                                    // num, for example C:\Out\17.msg, and then reloads it. This
                                    // save sits outside the try below, so if it fails the inner
                                    // catch reports the error and no HTML file is written.
                                    mailMessage.Save(strMSG_path_TMP1, SaveOptions.DefaultMsgUnicode);

                                    //Saving sessage as HTML
                                    try
                                    {
                                        // The reloaded copy msg_TMP1 is what both the HTML export
                                        // and the header fields below read from.
                                        Aspose.Email.Mail.MailMessage msg_TMP1 = Aspose.Email.Mail.MailMessage.Load(strMSG_path_TMP1);
                                        string FileName1 = "";
                                        string strFilePath1 = "";
                                        // The output name still comes from mailMessage rather than
                                        // from the reloaded copy, just as in the MSG and EML
                                        // branches.
                                        FileName1 = GetFileName(mailMessage, num, strTreePath);
                                        strFilePath1 = folderPath + @"\" + FileName1 + ".html";

                                        // If the name exists, _num is appended once, for example
                                        // Report_17.html.
                                        if ((File.Exists(strFilePath1)) == true)
                                        {
                                            strFilePath1 = "";
                                            strFilePath1 = folderPath + @"\" + FileName1 + "_" + num + ".html";
                                        }

                                        try
                                        {
                                            File.Create(strFilePath1).Close();
                                        }
                                        catch (Exception ex)
                                        {

                                        }

                                        // An unusable name falls back to the numeric form, for
                                        // example C:\Out\17.html.
                                        if (File.Exists(strFilePath1)) File.Delete(strFilePath1);
                                        else strFilePath1 = folderPath + @"\" + num.ToString() + ".html";

                                        // The final output path doubles as the working file: the
                                        // exported body is written here first, and the header
                                        // block is then added by rewriting the same file.
                                        string strHTML_path_TMP1 = strFilePath1;
                                        // DefaultHtml writes only the converted message; the
                                        // header lines built below are added afterwards.
                                        msg_TMP1.Save(strHTML_path_TMP1, SaveOptions.DefaultHtml);

                                        //Remove temporary MSG message
                                        if (File.Exists(strMSG_path_TMP1)) File.Delete(strMSG_path_TMP1);

                                        //Adding email's header info to generic HTML
                                        byte[] fileBytes1 = System.IO.File.ReadAllBytes(strHTML_path_TMP1);
                                        // The reloaded message is converted to MAPI form only so
                                        // its attachments can be walked for the comma-separated
                                        // name list.
                                        MapiMessage mapiMessage1 = MapiMessage.FromMailMessage(msg_TMP1);

                                        string str_attachments = "";

                                        // Each name is taken from LongFileName, then DisplayName,
                                        // then FileName, and an attachment with none of them
                                        // contributes nothing. Every kept name is followed by a
                                        // comma, so attachments a.pdf and b.png give the list
                                        // "a.pdf,b.png," including its trailing comma.
                                        foreach (MapiAttachment attachment_TMP1 in mapiMessage1.Attachments)
                                        {
                                            string attName = "";
                                            if (attachment_TMP1.LongFileName != null) attName = attachment_TMP1.LongFileName;
                                            else if (attachment_TMP1.DisplayName != null) attName = attachment_TMP1.DisplayName;
                                            else if (attachment_TMP1.FileName != null) attName = attachment_TMP1.FileName;
                                            if (attName.Length > 0)
                                            {
                                                str_attachments += attName;
                                                str_attachments += ",";
                                            }
                                        }

                                        string strContent1 = "";

                                        string strClassification = "";
                                        try
                                        {
                                            // The classification text is a fixed dash line, and it
                                            // heads the header block above two line breaks.
                                            strClassification = @"-----------";
                                        }
                                        catch { }

                                        // The header block is a 10pt Calibri span that is later
                                        // put in front of the exported HTML. Each field below is
                                        // added in its own try, so a property that throws, such as
                                        // a null From or To calling ToString, drops only that one
                                        // line.
                                        string MHTML_mailInfo = @"<span style='font-size:10.0pt;font-family:""Calibri"",""sans-serif""'>" + strClassification + @"<br><br>";

                                        try
                                        {
                                            // The date is written as its default string without
                                            // encoding. The address and subject lines are
                                            // HTML-encoded so that characters such as < or & in
                                            // them cannot break the markup.
                                            if (msg_TMP1.Date.ToString().Length > 0) MHTML_mailInfo += @"<b>Sent: </b>" + msg_TMP1.Date.ToString() + @"<br>";
                                        }
                                        catch { }

                                        try
                                        {
                                            // A From address whose string form is empty adds no
                                            // line. A null From throws inside the try and is
                                            // skipped the same way.
                                            if (msg_TMP1.From.ToString().Length > 0) MHTML_mailInfo += @"<b>From: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.From.ToString()) + @"<br>";
                                        }
                                        catch { }

                                        try
                                        {
                                            if (msg_TMP1.To.ToString().Length > 0) MHTML_mailInfo += @"<b>To: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.To.ToString()) + @"<br>";
                                        }
                                        catch { }

                                        try
                                        {
                                            // CC and Bcc lines appear only when their collections
                                            // hold at least one address, while From, To and
                                            // Subject are tested on the length of their string
                                            // form.
                                            if (msg_TMP1.CC.Count > 0) MHTML_mailInfo += @"<b>CC: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.CC.ToString()) + @"<br>";
                                        }
                                        catch { }

                                        try
                                        {
                                            if (msg_TMP1.Bcc.Count > 0) MHTML_mailInfo += @"<b>Bcc: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Bcc.ToString()) + @"<br>";
                                        }
                                        catch { }

                                        try
                                        {
                                            if (msg_TMP1.Subject.ToString().Length > 0) MHTML_mailInfo += @"<b>Subject: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Subject.ToString()) + @"<br>";
                                        }
                                        catch { }

                                        // The attachment line keeps the list's trailing comma, for
                                        // example Attachments: a.pdf,b.png, and it is omitted when
                                        // no attachment had a usable name.
                                        if (str_attachments.Length > 0) MHTML_mailInfo += @"<b>Attachments: </b>" + System.Net.WebUtility.HtmlEncode(str_attachments.ToString()) + @"<br>";
                                        MHTML_mailInfo += @" </span>";

                                        //Convert email content to string
                                        strContent1 += MHTML_mailInfo;
                                        // The header span is concatenated in front of the whole
                                        // exported file text, so it comes before whatever markup
                                        // that file begins with. The bytes are decoded as UTF-8,
                                        // which matches the encoding used when the file is written
                                        // back.
                                        strContent1 += System.Text.Encoding.UTF8.GetString(fileBytes1);
                                        strContent1 += @" ";

                                        // Overwrites the output file in place with the header plus
                                        // the original content, encoded as UTF-8. GetBytes adds no
                                        // byte order mark.
                                        System.IO.File.WriteAllBytes(strHTML_path_TMP1, System.Text.Encoding.UTF8.GetBytes(strContent1));
                                    }
                                    catch (Exception ex) { TopMostMessageBox.Show(strTreePath + "\n" + ex.Message, strMessageBoxCaption); }
                                }
                            }
                            else //Save as PDF, EML
                            {
                                //Save as EML
                                if (iSavingType == 2)
                                {
                                    //Save as EML
                                    string FileName1 = "";
                                    string strFilePath1 = "";
                                    FileName1 = GetFileName(mailMessage, num, strTreePath);
                                    // Uses the same three-step naming as the MSG branch, with the
                                    // .eml extension.
                                    strFilePath1 = folderPath + @"\" + FileName1 + ".eml";

                                    if ((File.Exists(strFilePath1)) == true)
                                    {
                                        strFilePath1 = "";
                                        // The collision suffix uses num, for example
                                        // Report_17.eml.
                                        strFilePath1 = folderPath + @"\" + FileName1 + "_" + num + ".eml";
                                    }

                                    try
                                    {
                                        File.Create(strFilePath1).Close();
                                    }
                                    catch (Exception ex)
                                    {

                                    }
                                    // Removes the probe file or falls back to the numeric name,
                                    // for example C:\Out\17.eml.
                                    if (File.Exists(strFilePath1)) File.Delete(strFilePath1);
                                    else strFilePath1 = folderPath + @"\" + num.ToString() + ".eml";

                                    // Saves mailMessage as EML directly to its final path, with no
                                    // temporary file and no header block.
                                    mailMessage.Save(strFilePath1, SaveOptions.DefaultEml);
                                }
                                else // It is not EML
                                {
                                    //Save as MBOX
                                    if (iSavingType == 4) mboxWriter.WriteMessage(mailMessage);

                                    else // It is not MBOX
                                    {
                                        //Save as Clean PDF
                                        if (iSavingType == 5)
                                        {
                                            // The PDF pipeline runs in this order: temporary MSG,
                                            // reload, HTML with a header, PDF render, then
                                            // attachments stamped into the PDF. The temporary MSG
                                            // is named after num in the output folder and is saved
                                            // before the try, so its failure goes to the inner
                                            // catch.
                                            string strTMP_MSG_Path = folderPath + @"\" + num.ToString() + ".msg";
                                            mailMessage.Save(strTMP_MSG_Path, SaveOptions.DefaultMsgUnicode);

                                            try
                                            {
                                                // Everything from the reload onwards sits in this
                                                // branch's try, so any failure here shows a message
                                                // box and leaves whatever temporary files already
                                                // exist.
                                                Aspose.Email.Mail.MailMessage msg_TMP1 = Aspose.Email.Mail.MailMessage.Load(strTMP_MSG_Path);

                                                //Saving session as HTML
                                                string strHTML_path_TMP1 = folderPath + @"\" + num.ToString() + ".html";
                                                // The intermediate HTML uses the numeric name, for
                                                // example C:\Out\17.html, and is deleted at the end
                                                // of this branch.
                                                msg_TMP1.Save(strHTML_path_TMP1, SaveOptions.DefaultHtml);

                                                // The temporary MSG is no longer needed once the
                                                // HTML exists.
                                                if (File.Exists(strTMP_MSG_Path)) File.Delete(strTMP_MSG_Path);

                                                //Adding email's header info to generic HTML
                                                byte[] fileBytes1 = System.IO.File.ReadAllBytes(strHTML_path_TMP1);
                                                // mapiMessage1 drives three later steps: the
                                                // Attachments header line, the choice between
                                                // rendering to a temporary or the final PDF, and the
                                                // files embedded into it.
                                                MapiMessage mapiMessage1 = MapiMessage.FromMailMessage(msg_TMP1);

                                                string str_attachments = "";

                                                foreach (MapiAttachment attachment_TMP1 in mapiMessage1.Attachments)
                                                {
                                                    string attName = "";
                                                    // Attachment names are chosen in the same
                                                    // LongFileName, DisplayName, FileName order as in
                                                    // the HTML branch, and each kept name adds a
                                                    // trailing comma.
                                                    if (attachment_TMP1.LongFileName != null) attName = attachment_TMP1.LongFileName;
                                                    else if (attachment_TMP1.DisplayName != null) attName = attachment_TMP1.DisplayName;
                                                    else if (attachment_TMP1.FileName != null) attName = attachment_TMP1.FileName;
                                                    if (attName.Length > 0)
                                                    {
                                                        str_attachments += attName;
                                                        str_attachments += ",";
                                                    }
                                                }

                                                string strContent1 = "";
                                                string strClassification = "";

                                                try
                                                {
                                                    strClassification = @"-----------";
                                                }
                                                catch { }

                                                // The header block is built exactly as in the HTML
                                                // branch, and here the attachment line also has its
                                                // own try.
                                                string MHTML_mailInfo = @"<span style='font-size:10.0pt;font-family:""Calibri"",""sans-serif""'>" + strClassification + @"<br><br>";

                                                try
                                                {
                                                    if (msg_TMP1.Date.ToString().Length > 0) MHTML_mailInfo += @"<b>Sent: </b>" + msg_TMP1.Date.ToString() + @"<br>";
                                                }
                                                catch { }

                                                try
                                                {
                                                    if (msg_TMP1.From.ToString().Length > 0) MHTML_mailInfo += @"<b>From: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.From.ToString()) + @"<br>";
                                                }
                                                catch { }

                                                try
                                                {
                                                    if (msg_TMP1.To.ToString().Length > 0) MHTML_mailInfo += @"<b>To: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.To.ToString()) + @"<br>";
                                                }
                                                catch { }

                                                try
                                                {
                                                    if (msg_TMP1.CC.Count > 0) MHTML_mailInfo += @"<b>CC: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.CC.ToString()) + @"<br>";
                                                }
                                                catch { }

                                                try
                                                {
                                                    if (msg_TMP1.Bcc.Count > 0) MHTML_mailInfo += @"<b>Bcc: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Bcc.ToString()) + @"<br>";
                                                }
                                                catch { }

                                                try
                                                {
                                                    if (msg_TMP1.Subject.ToString().Length > 0) MHTML_mailInfo += @"<b>Subject: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Subject.ToString()) + @"<br>";
                                                }
                                                catch { }

                                                try
                                                {
                                                    if (str_attachments.Length > 0) MHTML_mailInfo += @"<b>Attachments: </b>" + System.Net.WebUtility.HtmlEncode(str_attachments.ToString()) + @"<br>";
                                                }
                                                catch { }
                                                MHTML_mailInfo += @" </span>";

                                                //Convert email content to string
                                                strContent1 += MHTML_mailInfo;
                                                // The header is put in front of the exported HTML
                                                // and written back as UTF-8. The result is the input
                                                // for the PDF converter below.
                                                strContent1 += System.Text.Encoding.UTF8.GetString(fileBytes1);
                                                strContent1 += @" ";

                                                System.IO.File.WriteAllBytes(strHTML_path_TMP1, System.Text.Encoding.UTF8.GetBytes(strContent1));

                                                //Save as PDF
                                                string FileName2 = "";
                                                string strFilePath2 = "";
                                                // Here the PDF name comes from the reloaded
                                                // msg_TMP1, whereas the HTML branch takes it from
                                                // mailMessage.
                                                FileName2 = GetFileName(msg_TMP1, num, strTreePath);
                                                strFilePath2 = folderPath + @"\" + FileName2 + ".pdf";

                                                if ((File.Exists(strFilePath2)) == true)
                                                {
                                                    strFilePath2 = "";
                                                    // If the name exists, _num is appended once, for
                                                    // example Report_17.pdf.
                                                    strFilePath2 = folderPath + @"\" + FileName2 + "_" + num + ".pdf";
                                                }

                                                try
                                                {
                                                    File.Create(strFilePath2).Close();
                                                }
                                                catch (Exception ex)
                                                {

                                                }
                                                // Removes the probe file or falls back to the
                                                // numeric name, for example C:\Out\17.pdf. The
                                                // removal matters because the final copy below must
                                                // not find an existing file.
                                                if (File.Exists(strFilePath2)) File.Delete(strFilePath2);
                                                else strFilePath2 = folderPath + @"\" + num.ToString() + ".pdf";

                                                //Emails with attachments are converted into a temporary PDF first
                                                string strPDF_path_TMP1 = strFilePath2;
                                                // If the message has attachments, the HTML is
                                                // rendered first to TMP_HTML_PDF.pdf in the output
                                                // folder, and the stamper later produces the final
                                                // file. If it has none, the HTML is rendered
                                                // straight to strFilePath2 and the stamped copy is
                                                // thrown away.
                                                if (mapiMessage1.Attachments.Count > 0) strPDF_path_TMP1 = folderPath + @"\" + "TMP_HTML_PDF" + ".pdf";

                                                // NReco's HtmlToPdfConverter turns an HTML file into
                                                // a PDF file. The same instance serves the first
                                                // attempt and the retry.
                                                var htmlToPdf_TMP1 = new HtmlToPdfConverter();

                                                try
                                                {
                                                    // A failed first conversion is swallowed here; the
                                                    // existence check below decides whether to retry.
                                                    htmlToPdf_TMP1.GeneratePdfFromFile(strHTML_path_TMP1, null, strPDF_path_TMP1);
                                                }
                                                catch { }

                                                // Retry path: the HTML is copied into the system
                                                // temp folder as TMP_HTML_PDF.html, converted there
                                                // to TMP_HTML_PDF.pdf, and copied back to
                                                // strPDF_path_TMP1. This second conversion has no
                                                // catch of its own, so a failure ends the branch
                                                // with a message box.
                                                if (!File.Exists(strPDF_path_TMP1))
                                                {
                                                    string strGoogleHTML = System.IO.Path.GetTempPath();
                                                    string strGooglePDF = System.IO.Path.GetTempPath();
                                                    strGooglePDF = strGooglePDF + "TMP_HTML_PDF" + ".pdf";
                                                    strGoogleHTML = strGoogleHTML + "TMP_HTML_PDF" + ".html";

                                                    // The copy overwrites any earlier temp file of the
                                                    // same fixed name, so repeated calls reuse the two
                                                    // names in the temp folder.
                                                    if (File.Exists(strHTML_path_TMP1)) File.Copy(strHTML_path_TMP1, strGoogleHTML, true);

                                                    htmlToPdf_TMP1.GeneratePdfFromFile(strGoogleHTML, null, strGooglePDF);

                                                    // The result is copied back only if the retry
                                                    // produced a file; otherwise the PdfReader below
                                                    // fails on the missing PDF and the branch reports
                                                    // the error.
                                                    if (File.Exists(strGooglePDF)) File.Copy(strGooglePDF, strPDF_path_TMP1, true);

                                                    // Both temp copies are removed. File.Delete does not
                                                    // throw for a file that was never created.
                                                    File.Delete(strGoogleHTML);
                                                    File.Delete(strGooglePDF);
                                                }

                                                // The stamped result goes to a separate file,
                                                // TMP_HTML_to_PDF.pdf, while the reader still reads
                                                // strPDF_path_TMP1.
                                                string strFilePath3 = folderPath + @"\" + "TMP_HTML_to_PDF" + ".pdf";

                                                //Adding attachments to PDF file start
                                                PdfReader pdfReader = new PdfReader(strPDF_path_TMP1);
                                                // FileMode.Create creates the stamped file, or
                                                // truncates a leftover one from an earlier message.
                                                FileStream stream = new FileStream(strFilePath3, FileMode.Create);
                                                // The stamper copies the rendered pages into the
                                                // stream, and its writer receives the embedded
                                                // attachments.
                                                PdfStamper stamper = new PdfStamper(pdfReader, stream);
                                                PdfWriter writer = stamper.Writer;

                                                foreach (MapiAttachment attachment_TMP1 in mapiMessage1.Attachments)
                                                {
                                                    // Each attachment's name is picked in the
                                                    // LongFileName, DisplayName, FileName order used for
                                                    // the header list.
                                                    MapiAttachment mapiAttachment = attachment_TMP1;
                                                    string fileName = "";

                                                    //Attachment's Name Details
                                                    if (mapiAttachment.LongFileName != null) fileName = mapiAttachment.LongFileName;
                                                    else if (mapiAttachment.DisplayName != null) fileName = mapiAttachment.DisplayName;
                                                    else if (mapiAttachment.FileName != null) fileName = mapiAttachment.FileName;
                                                    // An attachment that fails to save or embed is
                                                    // skipped silently and the loop moves on, so the PDF
                                                    // is still produced with the others.
                                                    try
                                                    {
                                                        if (fileName != null)
                                                        {
                                                            // Replacing backslashes with slashes and then taking
                                                            // GetFileName strips any directory part, so
                                                            // C:\tmp\a.txt becomes a.txt and the file is saved
                                                            // directly in folderPath.
                                                            fileName = Path.GetFileName(fileName.Replace('\\', '/'));
                                                            // Each attachment is written next to the output,
                                                            // embedded from that file, and deleted straight
                                                            // afterwards.
                                                            attachment_TMP1.Save(folderPath + @"\" + fileName);
                                                            string strFilePamAttachment = folderPath + @"\" + fileName;

                                                            // The file is embedded from disk with no byte array
                                                            // supplied. The full folder path serves as both the
                                                            // file path and the display name, and it is also
                                                            // used as the attachment description on the next
                                                            // line.
                                                            PdfFileSpecification pdfFile = PdfFileSpecification.FileEmbedded(writer, strFilePamAttachment, strFilePamAttachment, null);
                                                            writer.AddFileAttachment(strFilePamAttachment, pdfFile);

                                                            // The embedded copy no longer needs the file on
                                                            // disk, so it is removed.
                                                            if (File.Exists(strFilePamAttachment)) File.Delete(strFilePamAttachment);
                                                        }
                                                    }
                                                    catch { }
                                                }

                                                // Closing the stamper finishes writing the stamped
                                                // PDF and closes the file stream; only after this is
                                                // TMP_HTML_to_PDF.pdf complete.
                                                stamper.Close();

                                                if (File.Exists(strFilePath3))
                                                {
                                                    // With attachments, the stamped file becomes the
                                                    // output: the temporary render is deleted and the
                                                    // stamped copy is moved into strFilePath2. Without
                                                    // attachments, the PDF already rendered at
                                                    // strFilePath2 is final, and the stamped duplicate
                                                    // is just removed.
                                                    if (mapiMessage1.Attachments.Count > 0)
                                                    {
                                                        if (File.Exists(strPDF_path_TMP1)) File.Delete(strPDF_path_TMP1);
                                                        // File.Copy without the overwrite flag throws if
                                                        // strFilePath2 exists. The probe step above deleted
                                                        // that file, so it is normally absent here.
                                                        File.Copy(strFilePath3, strFilePath2);
                                                        File.Delete(strFilePath3);
                                                    }
                                                    else
                                                    {
                                                        if (File.Exists(strFilePath3)) File.Delete(strFilePath3);
                                                    }
                                                }

                                                // The intermediate HTML is removed only when every
                                                // step above succeeded.
                                                if (File.Exists(strHTML_path_TMP1)) File.Delete(strHTML_path_TMP1);
                                            }
                                            catch (Exception ex) { TopMostMessageBox.Show(strTreePath + "\n" + ex.Message, strMessageBoxCaption); }
                                        }
                                        else //It is not PDF
                                        {
                                            //Save as Image (TIFF)
                                            if (iSavingType == 6)
                                            {
                                                //Saving seesion as EML
                                                string strTMP_EML_Path = folderPath + @"\" + num.ToString() + ".eml";
                                                // The TIFF, DOC and RTF pipelines go through a
                                                // temporary EML, for example C:\Out\17.eml, rather
                                                // than the MSG used by the PDF and HTML branches.
                                                // This save sits outside the try, so its failure
                                                // reaches the inner catch.
                                                mailMessage.Save(strTMP_EML_Path, SaveOptions.DefaultEml);

                                                try
                                                {
                                                    // The reloaded EML copy supplies the HTML export,
                                                    // the header fields and, after its HtmlBody is
                                                    // replaced, the content that is printed.
                                                    Aspose.Email.Mail.MailMessage msg_TMP1 = Aspose.Email.Mail.MailMessage.Load(strTMP_EML_Path);

                                                    //Saving session as HTML
                                                    string strHTML_path_TMP1 = folderPath + @"\" + num.ToString() + ".html";
                                                    // The intermediate HTML gets the numeric name and is
                                                    // deleted after printing.
                                                    msg_TMP1.Save(strHTML_path_TMP1, SaveOptions.DefaultHtml);

                                                    if (File.Exists(strTMP_EML_Path)) File.Delete(strTMP_EML_Path);

                                                    //Adding email's header info to generic HTML
                                                    byte[] fileBytes1 = System.IO.File.ReadAllBytes(strHTML_path_TMP1);
                                                    // In the TIFF, DOC and RTF branches each attachment
                                                    // is also saved as a real file in the
                                                    // Images_of_Attachments subfolder of folderPath.
                                                    // That folder is created on first need and is kept
                                                    // after the call.
                                                    MapiMessage mapiMessage1 = MapiMessage.FromMailMessage(msg_TMP1);

                                                    string str_attachments = "";

                                                    foreach (MapiAttachment attachment_TMP1 in mapiMessage1.Attachments)
                                                    {
                                                        string attName = "";
                                                        if (attachment_TMP1.LongFileName != null) attName = attachment_TMP1.LongFileName;
                                                        else if (attachment_TMP1.DisplayName != null) attName = attachment_TMP1.DisplayName;
                                                        else if (attachment_TMP1.FileName != null) attName = attachment_TMP1.FileName;
                                                        // Directory parts are stripped before the name is
                                                        // used, both for the saved file and for the
                                                        // Attachments header line.
                                                        attName = Path.GetFileName(attName.Replace('\\', '/'));

                                                        string strFileTIFFFolderPath1 = folderPath + @"\Images_of_Attachments\";

                                                        if (!(Directory.Exists(strFileTIFFFolderPath1)))
                                                        {
                                                            Directory.CreateDirectory(strFileTIFFFolderPath1);
                                                        }
                                                        string strFilePamTIFFAttach = strFileTIFFFolderPath1 + @"\" + attName;

                                                        // A name clash in the subfolder is resolved once by
                                                        // prefixing num: a second report.pdf from message 17
                                                        // becomes 17_report.pdf, and that prefixed name also
                                                        // appears in the header list.
                                                        if (File.Exists(strFilePamTIFFAttach))
                                                        {
                                                            string tiffAttach = num.ToString() + "_" + attName;
                                                            attName = tiffAttach;
                                                            strFilePamTIFFAttach = strFileTIFFFolderPath1 + @"\" + attName;
                                                        }
                                                        // The attachment is saved under the final, possibly
                                                        // prefixed name. A failure here ends the branch
                                                        // through its catch.
                                                        attachment_TMP1.Save(strFilePamTIFFAttach);

                                                        if (attName.Length > 0)
                                                        {
                                                            str_attachments += attName;
                                                            str_attachments += ",";
                                                        }
                                                    }

                                                    string strContent1 = "";

                                                    string strClassification = "";

                                                    try
                                                    {
                                                        strClassification = @"-----------";
                                                    }
                                                    catch { }
                                                    // The header is built directly in strContent1, with
                                                    // the same fields and per-field guards as the HTML
                                                    // branch.
                                                    strContent1 = @"<span style='font-size:10.0pt;font-family:""Calibri"",""sans-serif""'>" + strClassification + @"<br><br>";

                                                    try
                                                    {
                                                        if (msg_TMP1.Date.ToString().Length > 0) strContent1 += @"<b>Sent: </b>" + msg_TMP1.Date.ToString() + @"<br>";
                                                    }
                                                    catch { }

                                                    try
                                                    {
                                                        if (msg_TMP1.From.ToString().Length > 0) strContent1 += @"<b>From: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.From.ToString()) + @"<br>";
                                                    }
                                                    catch { }

                                                    try
                                                    {
                                                        if (msg_TMP1.To.ToString().Length > 0) strContent1 += @"<b>To: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.To.ToString()) + @"<br>";
                                                    }
                                                    catch { }

                                                    try
                                                    {
                                                        if (msg_TMP1.CC.Count > 0) strContent1 += @"<b>CC: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.CC.ToString()) + @"<br>";
                                                    }
                                                    catch { }

                                                    try
                                                    {
                                                        if (msg_TMP1.Bcc.Count > 0) strContent1 += @"<b>Bcc: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Bcc.ToString()) + @"<br>";
                                                    }
                                                    catch { }

                                                    try
                                                    {
                                                        if (msg_TMP1.Subject.ToString().Length > 0) strContent1 += @"<b>Subject: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Subject.ToString()) + @"<br>";
                                                    }
                                                    catch { }

                                                    try
                                                    {
                                                        if (str_attachments.Length > 0) strContent1 += @"<b>Attachments: </b>" + System.Net.WebUtility.HtmlEncode(str_attachments.ToString()) + @"<br>";
                                                    }
                                                    catch { }
                                                    strContent1 += @" </span>";

                                                    //Convert email content to string
                                                    strContent1 += System.Text.Encoding.UTF8.GetString(fileBytes1);
                                                    // A single space is appended after the exported
                                                    // content, as in the other HTML-based branches.
                                                    strContent1 += @" ";

                                                    //Changing HTML file's content - because with .eml - sometimes the selected HTML file's content disappears
                                                    msg_TMP1.HtmlBody = strContent1;
                                                    // The combined HTML is also written back to the
                                                    // intermediate file, which this branch deletes after
                                                    // printing.
                                                    System.IO.File.WriteAllBytes(strHTML_path_TMP1, System.Text.Encoding.UTF8.GetBytes(strContent1));

                                                    //Save as TIFF
                                                    string FileName2 = "";
                                                    string strFilePath2 = "";
                                                    // The TIFF name comes from the reloaded msg_TMP1.
                                                    FileName2 = GetFileName(msg_TMP1, num, strTreePath);
                                                    strFilePath2 = folderPath + @"\" + FileName2 + ".tiff";

                                                    if ((File.Exists(strFilePath2)) == true)
                                                    {
                                                        strFilePath2 = "";
                                                        // If the name exists, _num is appended once, for
                                                        // example Report_17.tiff.
                                                        strFilePath2 = folderPath + @"\" + FileName2 + "_" + num + ".tiff";
                                                    }

                                                    try
                                                    {
                                                        File.Create(strFilePath2).Close();
                                                    }
                                                    catch (Exception ex)
                                                    {

                                                    }

                                                    // Removes the probe file or falls back to the
                                                    // numeric name, for example C:\Out\17.tiff.
                                                    if (File.Exists(strFilePath2)) File.Delete(strFilePath2);
                                                    else strFilePath2 = folderPath + @"\" + num.ToString() + ".tiff";

                                                    // MailPrinter renders msg_TMP1, whose HtmlBody now
                                                    // includes the header block, into a TIFF at
                                                    // strFilePath2. The formatting flags are set to None
                                                    // before Print runs.
                                                    MailPrinter mailPrinter_TMP1 = new MailPrinter();
                                                    mailPrinter_TMP1.FormattingFlags = MessageFormattingFlags.None;
                                                    mailPrinter_TMP1.Print(msg_TMP1, strFilePath2, PrintFormat.Tiff);

                                                    // The intermediate HTML is removed once printing has
                                                    // succeeded.
                                                    if (File.Exists(strHTML_path_TMP1)) File.Delete(strHTML_path_TMP1);
                                                }
                                                catch (Exception ex) { TopMostMessageBox.Show(strTreePath + "\n" + ex.Message, strMessageBoxCaption); }
                                            }
                                            else //Not TIFF
                                            {
                                                //Save as DOC
                                                if (iSavingType == 7)
                                                {
                                                    //Saving session as EML
                                                    string strTMP_EML_Path = folderPath + @"\" + num.ToString() + ".eml";
                                                    // The DOC branch builds the same intermediate chain
                                                    // as TIFF: a temporary EML named after num, a
                                                    // reload, and an HTML file with the header block.
                                                    mailMessage.Save(strTMP_EML_Path, SaveOptions.DefaultEml);

                                                    try
                                                    {
                                                        Aspose.Email.Mail.MailMessage msg_TMP1 = Aspose.Email.Mail.MailMessage.Load(strTMP_EML_Path);

                                                        //Saving session as HTML
                                                        string strHTML_path_TMP1 = folderPath + @"\" + num.ToString() + ".html";
                                                        // The HTML written here is the actual input to the
                                                        // DOC conversion below, so it must carry the header
                                                        // before that conversion runs.
                                                        msg_TMP1.Save(strHTML_path_TMP1, SaveOptions.DefaultHtml);

                                                        if (File.Exists(strTMP_EML_Path)) File.Delete(strTMP_EML_Path);

                                                        //Adding email's header info to generic HTML
                                                        byte[] fileBytes1 = System.IO.File.ReadAllBytes(strHTML_path_TMP1);
                                                        // The attachment walk saves each file into
                                                        // Images_of_Attachments and builds the name list,
                                                        // exactly as in the TIFF branch.
                                                        MapiMessage mapiMessage1 = MapiMessage.FromMailMessage(msg_TMP1);

                                                        string str_attachments = "";

                                                        foreach (MapiAttachment attachment_TMP1 in mapiMessage1.Attachments)
                                                        {
                                                            string attName = "";
                                                            if (attachment_TMP1.LongFileName != null) attName = attachment_TMP1.LongFileName;
                                                            else if (attachment_TMP1.DisplayName != null) attName = attachment_TMP1.DisplayName;
                                                            else if (attachment_TMP1.FileName != null) attName = attachment_TMP1.FileName;
                                                            // Directory parts are stripped from the attachment
                                                            // name before it is used.
                                                            attName = Path.GetFileName(attName.Replace('\\', '/'));

                                                            // DOC shares the Images_of_Attachments subfolder
                                                            // with the TIFF and RTF branches, so the collision
                                                            // check below also sees files left there by other
                                                            // messages.
                                                            string strFileDOCFolderPath1 = folderPath + @"\Images_of_Attachments\";

                                                            if (!(Directory.Exists(strFileDOCFolderPath1)))
                                                            {
                                                                Directory.CreateDirectory(strFileDOCFolderPath1);
                                                            }
                                                            string strFilePamDOCAttach = strFileDOCFolderPath1 + @"\" + attName;

                                                            // A clash is resolved once by prefixing num, for
                                                            // example 17_report.pdf.
                                                            if (File.Exists(strFilePamDOCAttach))
                                                            {
                                                                string docAttach = num.ToString() + "_" + attName;
                                                                attName = docAttach;
                                                                strFilePamDOCAttach = strFileDOCFolderPath1 + @"\" + attName;
                                                            }
                                                            attachment_TMP1.Save(strFilePamDOCAttach);

                                                            if (attName.Length > 0)
                                                            {
                                                                str_attachments += attName;
                                                                str_attachments += ",";
                                                            }
                                                        }

                                                        string strContent1 = "";

                                                        string strClassification = "";

                                                        try
                                                        {
                                                            strClassification = @"-----------";
                                                        }
                                                        catch { }
                                                        // The header block is assembled in strContent1, with
                                                        // each field in its own try.
                                                        strContent1 = @"<span style='font-size:10.0pt;font-family:""Calibri"",""sans-serif""'>" + strClassification + @"<br><br>";

                                                        try
                                                        {
                                                            if (msg_TMP1.Date.ToString().Length > 0) strContent1 += @"<b>Sent: </b>" + msg_TMP1.Date.ToString() + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.From.ToString().Length > 0) strContent1 += @"<b>From: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.From.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.To.ToString().Length > 0) strContent1 += @"<b>To: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.To.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.CC.Count > 0) strContent1 += @"<b>CC: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.CC.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.Bcc.Count > 0) strContent1 += @"<b>Bcc: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Bcc.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.Subject.ToString().Length > 0) strContent1 += @"<b>Subject: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Subject.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (str_attachments.Length > 0) strContent1 += @"<b>Attachments: </b>" + System.Net.WebUtility.HtmlEncode(str_attachments.ToString()) + @"<br>";
                                                        }
                                                        catch { }
                                                        strContent1 += @" </span>";

                                                        //Convert email content to string
                                                        strContent1 += System.Text.Encoding.UTF8.GetString(fileBytes1);
                                                        strContent1 += @" ";

                                                        // HtmlBody is updated as in the TIFF branch. The
                                                        // DOC, however, is produced from the HTML file
                                                        // written next, so that file must hold the combined
                                                        // content before conversion.
                                                        msg_TMP1.HtmlBody = strContent1;
                                                        System.IO.File.WriteAllBytes(strHTML_path_TMP1, System.Text.Encoding.UTF8.GetBytes(strContent1));

                                                        //Save as DOC
                                                        string FileName2 = "";
                                                        string strFilePath2 = "";
                                                        // The DOC name comes from the reloaded msg_TMP1.
                                                        FileName2 = GetFileName(msg_TMP1, num, strTreePath);
                                                        strFilePath2 = folderPath + @"\" + FileName2 + ".doc";

                                                        if ((File.Exists(strFilePath2)) == true)
                                                        {
                                                            strFilePath2 = "";
                                                            strFilePath2 = folderPath + @"\" + FileName2 + "_" + num + ".doc";
                                                        }

                                                        try
                                                        {
                                                            File.Create(strFilePath2).Close();
                                                        }
                                                        catch (Exception ex)
                                                        {

                                                        }

                                                        // Removes the probe file or falls back to the
                                                        // numeric name, for example C:\Out\17.doc.
                                                        if (File.Exists(strFilePath2)) File.Delete(strFilePath2);
                                                        else strFilePath2 = folderPath + @"\" + num.ToString() + ".doc";

                                                        // ulibAspose.ConvertFile is called with the HTML
                                                        // file as input, the chosen .doc path as output and
                                                        // the direction HTML_to_DOC.
                                                        ulibAspose.ConvertFile(strHTML_path_TMP1, strFilePath2, eDirection.HTML_to_DOC);

                                                        // The intermediate HTML is removed only after the
                                                        // conversion returns without throwing.
                                                        if (File.Exists(strHTML_path_TMP1)) File.Delete(strHTML_path_TMP1);
                                                    }
                                                    catch (Exception ex) { TopMostMessageBox.Show(strTreePath + "\n" + ex.Message, strMessageBoxCaption); }
                                                }
                                                //Save as RTF
                                                else if (iSavingType == 8)
                                                {
                                                    //Saving session as EML
                                                    string strTMP_EML_Path = folderPath + @"\" + num.ToString() + ".eml";
                                                    // The RTF branch repeats the DOC pipeline and
                                                    // differs only in its extension and conversion
                                                    // direction.
                                                    mailMessage.Save(strTMP_EML_Path, SaveOptions.DefaultEml);

                                                    try
                                                    {
                                                        Aspose.Email.Mail.MailMessage msg_TMP1 = Aspose.Email.Mail.MailMessage.Load(strTMP_EML_Path);

                                                        //Saving session as HTML
                                                        string strHTML_path_TMP1 = folderPath + @"\" + num.ToString() + ".html";
                                                        // The intermediate HTML gets the numeric name and is
                                                        // the input to the RTF conversion.
                                                        msg_TMP1.Save(strHTML_path_TMP1, SaveOptions.DefaultHtml);

                                                        if (File.Exists(strTMP_EML_Path)) File.Delete(strTMP_EML_Path);

                                                        //Adding email's header info to generic HTML
                                                        byte[] fileBytes1 = System.IO.File.ReadAllBytes(strHTML_path_TMP1);
                                                        // Attachments are walked through the MAPI form of
                                                        // the reloaded message.
                                                        MapiMessage mapiMessage1 = MapiMessage.FromMailMessage(msg_TMP1);

                                                        string str_attachments = "";

                                                        foreach (MapiAttachment attachment_TMP1 in mapiMessage1.Attachments)
                                                        {
                                                            string attName = "";
                                                            if (attachment_TMP1.LongFileName != null) attName = attachment_TMP1.LongFileName;
                                                            else if (attachment_TMP1.DisplayName != null) attName = attachment_TMP1.DisplayName;
                                                            else if (attachment_TMP1.FileName != null) attName = attachment_TMP1.FileName;
                                                            // Directory parts are stripped from the attachment
                                                            // name before it is used.
                                                            attName = Path.GetFileName(attName.Replace('\\', '/'));

                                                            // RTF uses the same Images_of_Attachments subfolder
                                                            // as the DOC and TIFF branches.
                                                            string strFileRTFFolderPath1 = folderPath + @"\Images_of_Attachments\";

                                                            if (!(Directory.Exists(strFileRTFFolderPath1)))
                                                            {
                                                                Directory.CreateDirectory(strFileRTFFolderPath1);
                                                            }
                                                            string strFilePamRTFAttach = strFileRTFFolderPath1 + @"\" + attName;

                                                            // A clash is resolved once by prefixing num, for
                                                            // example 17_report.pdf.
                                                            if (File.Exists(strFilePamRTFAttach))
                                                            {
                                                                string rtfAttach = num.ToString() + "_" + attName;
                                                                attName = rtfAttach;
                                                                strFilePamRTFAttach = strFileRTFFolderPath1 + @"\" + attName;
                                                            }
                                                            attachment_TMP1.Save(strFilePamRTFAttach);

                                                            if (attName.Length > 0)
                                                            {
                                                                str_attachments += attName;
                                                                str_attachments += ",";
                                                            }
                                                        }

                                                        string strContent1 = "";

                                                        string strClassification = "";

                                                        try
                                                        {
                                                            strClassification = @"-----------";
                                                        }
                                                        catch { }
                                                        // The header block is assembled in strContent1 with
                                                        // the same per-field guards.
                                                        strContent1 = @"<span style='font-size:10.0pt;font-family:""Calibri"",""sans-serif""'>" + strClassification + @"<br><br>";

                                                        try
                                                        {
                                                            if (msg_TMP1.Date.ToString().Length > 0) strContent1 += @"<b>Sent: </b>" + msg_TMP1.Date.ToString() + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.From.ToString().Length > 0) strContent1 += @"<b>From: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.From.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.To.ToString().Length > 0) strContent1 += @"<b>To: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.To.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.CC.Count > 0) strContent1 += @"<b>CC: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.CC.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.Bcc.Count > 0) strContent1 += @"<b>Bcc: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Bcc.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (msg_TMP1.Subject.ToString().Length > 0) strContent1 += @"<b>Subject: </b>" + System.Net.WebUtility.HtmlEncode(msg_TMP1.Subject.ToString()) + @"<br>";
                                                        }
                                                        catch { }

                                                        try
                                                        {
                                                            if (str_attachments.Length > 0) strContent1 += @"<b>Attachments: </b>" + System.Net.WebUtility.HtmlEncode(str_attachments.ToString()) + @"<br>";
                                                        }
                                                        catch { }
                                                        strContent1 += @" </span>";

                                                        //Convert email content to string
                                                        strContent1 += System.Text.Encoding.UTF8.GetString(fileBytes1);
                                                        strContent1 += @" ";

                                                        // The combined HTML is stored in HtmlBody and also
                                                        // written to the file that ConvertFile reads.
                                                        msg_TMP1.HtmlBody = strContent1;
                                                        System.IO.File.WriteAllBytes(strHTML_path_TMP1, System.Text.Encoding.UTF8.GetBytes(strContent1));

                                                        //Save as RTF
                                                        string FileName2 = "";
                                                        string strFilePath2 = "";
                                                        // The RTF name comes from the reloaded msg_TMP1.
                                                        FileName2 = GetFileName(msg_TMP1, num, strTreePath);
                                                        strFilePath2 = folderPath + @"\" + FileName2 + ".rtf";

                                                        if ((File.Exists(strFilePath2)) == true)
                                                        {
                                                            strFilePath2 = "";
                                                            strFilePath2 = folderPath + @"\" + FileName2 + "_" + num + ".rtf";
                                                        }

                                                        try
                                                        {
                                                            File.Create(strFilePath2).Close();
                                                        }
                                                        catch (Exception ex)
                                                        {

                                                        }

                                                        // Removes the probe file or falls back to the
                                                        // numeric name, for example C:\Out\17.rtf.
                                                        if (File.Exists(strFilePath2)) File.Delete(strFilePath2);
                                                        else strFilePath2 = folderPath + @"\" + num.ToString() + ".rtf";

                                                        // ulibAspose.ConvertFile is called with the HTML
                                                        // file as input, the chosen .rtf path as output and
                                                        // the direction HTML_to_RTF.
                                                        ulibAspose.ConvertFile(strHTML_path_TMP1, strFilePath2, eDirection.HTML_to_RTF);

                                                        // The intermediate HTML is removed after a
                                                        // successful conversion.
                                                        if (File.Exists(strHTML_path_TMP1)) File.Delete(strHTML_path_TMP1);
                                                    }
                                                    catch (Exception ex) { TopMostMessageBox.Show(strTreePath + "\n" + ex.Message, strMessageBoxCaption); }
                                                }
                                                //Save into Domino (NSF)
                                                else if (iSavingType == 10)
                                                {
                                                    //Saving session as MSG into Temp folder
                                                    string strTMP_Folder = System.IO.Path.GetTempPath();
                                                    // For Domino, the temporary MSG and HTML live in the
                                                    // system temp folder instead of folderPath, both
                                                    // named with num, for example 17.msg and
                                                    // TMP_MHTML_17.html. No output file is written to
                                                    // folderPath.
                                                    string strTMP_MSG_Path = strTMP_Folder + @"\" + num.ToString() + ".msg";
                                                    mailMessage.Save(strTMP_MSG_Path, SaveOptions.DefaultMsgUnicode);


                                                    try
                                                    {
                                                        // The reloaded copy is used to export HTML and to
                                                        // supply the From item.
                                                        Aspose.Email.Mail.MailMessage msg_TMP1 = Aspose.Email.Mail.MailMessage.Load(strTMP_MSG_Path);

                                                        //Saving session as HTML
                                                        string strHTML_path_TMP1 = strTMP_Folder + @"\TMP_MHTML_" + num.ToString() + ".html";
                                                        // This export's file serves as the body fallback
                                                        // when the MAPI message has no HTML body.
                                                        msg_TMP1.Save(strHTML_path_TMP1, SaveOptions.DefaultHtml);

                                                        // All Domino work runs only when the HTML export
                                                        // produced a file. Its own catch swallows any Domino
                                                        // or attachment failure, after which the two
                                                        // temporary files are still deleted.
                                                        if (File.Exists(strHTML_path_TMP1))
                                                        {
                                                            try
                                                            {
                                                                //Saving all resources embedded in the email
                                                                //Listing embedded attachments
                                                                System.Collections.Generic.ICollection<LinkedResource> LinkedResourcesList = mailMessage.LinkedResources;
                                                                // em_TMP collects the paths written to
                                                                // TMP_Attachments_fromEML so that they can be
                                                                // embedded and later removed.
                                                                ArrayList em_TMP = new ArrayList();
                                                                string strTMP_Path_email = System.IO.Path.GetTempPath() + @"\TMP_Attachments_fromEML\";

                                                                // The shared temp subfolder is created on demand and
                                                                // is removed as a whole at the end of this block.
                                                                if (!(Directory.Exists(strTMP_Path_email))) Directory.CreateDirectory(strTMP_Path_email);
                                                                // Linked resources of mailMessage are saved under
                                                                // the name from their ContentType, with directory
                                                                // parts stripped. A resource whose name is missing
                                                                // throws inside the try and is skipped.
                                                                foreach (LinkedResource attEach in LinkedResourcesList)
                                                                {
                                                                    try
                                                                    {
                                                                        string strResourcePath = strTMP_Path_email + Path.GetFileName(attEach.ContentType.Name.Replace('\\', '/'));
                                                                        attEach.Save(strResourcePath);
                                                                        em_TMP.Add(strResourcePath);
                                                                    }
                                                                    catch { }
                                                                }

                                                                //Creating new Domino email with attachments
                                                                NotesDocument docEmbedded_DOMINO = DestNSFDatabase.CreateDocument();
                                                                // The stream obtained from DominoSession carries the
                                                                // body text into the document's MIME entity.
                                                                NotesStream domino_Stream = DominoSession.CreateStream();

                                                                // The body comes from the MAPI HTML body when that
                                                                // has text. Otherwise the exported HTML file,
                                                                // decoded as UTF-8, is written into the stream
                                                                // instead.
                                                                if (msgMapi_TMP.BodyHtml.Length == 0)
                                                                {
                                                                    byte[] fileBytes1 = System.IO.File.ReadAllBytes(strHTML_path_TMP1);
                                                                    string strContent1 = System.Text.Encoding.UTF8.GetString(fileBytes1);
                                                                    domino_Stream.WriteText(strContent1);
                                                                }
                                                                else
                                                                {
                                                                    domino_Stream.WriteText(msgMapi_TMP.BodyHtml);
                                                                }

                                                                // The stream becomes a MIME Body entity of type
                                                                // text/html in UTF-8 with identity 8-bit encoding,
                                                                // so the text is stored without any transfer
                                                                // encoding.
                                                                docEmbedded_DOMINO.CreateMIMEEntity("Body").SetContentFromText(domino_Stream, "text/html;charset=UTF-8", Domino.MIME_ENCODING.ENC_IDENTITY_8BIT);

                                                                //Adding #DOMDOCCODEPAGE=1252 - otherwise notes shows me Arabic email header names (If body is saved from email instead of MailClient, subject and sender name are Arabic)
                                                                docEmbedded_DOMINO.ReplaceItemValue("$$HeaderCodePage", "#DOMDOCCODEPAGE=1252");

                                                                //Setting Subject - searching Email by "Subject" works after adding this line
                                                                try
                                                                {
                                                                    // Each item is set in its own try, so a null value
                                                                    // or a Domino error drops only that item and the
                                                                    // document is still saved.
                                                                    docEmbedded_DOMINO.ReplaceItemValue("Subject", msgMapi_TMP.Subject);
                                                                }
                                                                catch { }

                                                                //Setting Recipient - searching Email by "Recipient" works after adding this line
                                                                try
                                                                {
                                                                    // Recipient, CopyTo and BlindCopyTo receive the MAPI
                                                                    // display strings of the To, CC and BCC fields, each
                                                                    // as one text value.
                                                                    docEmbedded_DOMINO.ReplaceItemValue("Recipient", msgMapi_TMP.DisplayTo);
                                                                }
                                                                catch { }

                                                                //Setting CC - searching Email by "CC" works after adding this line
                                                                try
                                                                {
                                                                    docEmbedded_DOMINO.ReplaceItemValue("CopyTo", msgMapi_TMP.DisplayCc);
                                                                }
                                                                catch { }

                                                                //Setting BCC - searching Email by "BlindCopyTo" works after adding this line
                                                                try
                                                                {
                                                                    docEmbedded_DOMINO.ReplaceItemValue("BlindCopyTo", msgMapi_TMP.DisplayBcc);
                                                                }
                                                                catch { }

                                                                //Setting Sender - searching Email by "Sender" works after adding this line
                                                                try
                                                                {
                                                                    // From is taken from the reloaded msg_TMP1 rather
                                                                    // than from the MAPI message used for the other
                                                                    // header items.
                                                                    docEmbedded_DOMINO.ReplaceItemValue("From", msg_TMP1.From.ToString());
                                                                }
                                                                catch { }

                                                                //Setting Date
                                                                try
                                                                {
                                                                    // $PubDate receives the date of the interpreted
                                                                    // mailMessage.
                                                                    docEmbedded_DOMINO.ReplaceItemValue("$PubDate", mailMessage.Date);
                                                                }
                                                                catch { }

                                                                //Embedding attachments to new Domino email
                                                                Domino.NotesRichTextItem rtfBody_DOMINO = docEmbedded_DOMINO.CreateRichTextItem("Attachments");

                                                                // Linked resources are embedded first into the
                                                                // Attachments rich-text item. Their list is then
                                                                // cleared, so only the regular attachment files
                                                                // collected next are deleted one by one.
                                                                foreach (string strRTF_DOMINO in em_TMP)
                                                                {
                                                                    try
                                                                    {
                                                                        rtfBody_DOMINO.EmbedObject(Domino.EMBED_TYPE.EMBED_ATTACHMENT, "", strRTF_DOMINO, "Attachments");
                                                                    }
                                                                    catch { }
                                                                }
                                                                // The linked-resource files stay on disk after this
                                                                // clear until the whole temp folder is deleted
                                                                // below.
                                                                em_TMP.Clear();

                                                                foreach (Attachment attEach in mailMessage.Attachments)
                                                                {
                                                                    try
                                                                    {
                                                                        // Regular attachments are saved into the same temp
                                                                        // folder under their stripped names and then
                                                                        // embedded at once. A failure for one attachment
                                                                        // skips only that attachment.
                                                                        string strAttachPath = strTMP_Path_email + Path.GetFileName(attEach.Name.Replace('\\', '/'));
                                                                        attEach.Save(strAttachPath);

                                                                        em_TMP.Add(strAttachPath);

                                                                        rtfBody_DOMINO.EmbedObject(Domino.EMBED_TYPE.EMBED_ATTACHMENT, "", strAttachPath, "Attachments");
                                                                    }
                                                                    catch { }
                                                                }

                                                                // The document is stored first. PutInFolder then
                                                                // files it under strCurrentFolder, with true
                                                                // allowing that folder to be created when it is
                                                                // missing.
                                                                docEmbedded_DOMINO.Save(true, true, false);
                                                                docEmbedded_DOMINO.PutInFolder(strCurrentFolder, true);

                                                                // Only the regular attachment files remain in em_TMP
                                                                // at this point, and each is deleted on its own.
                                                                foreach (string strEmbedAttachmentEach in em_TMP)
                                                                {
                                                                    try
                                                                    {
                                                                        File.Delete(strEmbedAttachmentEach);
                                                                    }
                                                                    catch { }
                                                                }

                                                                try
                                                                {
                                                                    // Deleting the whole TMP_Attachments_fromEML folder
                                                                    // recursively also removes the linked-resource files
                                                                    // whose paths were cleared from em_TMP.
                                                                    string strTmpAttachmentPath = System.IO.Path.GetTempPath() + "TMP_Attachments_fromEML";
                                                                    Directory.Delete(strTmpAttachmentPath, true);
                                                                }
                                                                catch { }
                                                            }
                                                            catch { }

                                                            // The temporary HTML and MSG are deleted even when
                                                            // the Domino block failed, but only when the HTML
                                                            // export had produced a file.
                                                            File.Delete(strHTML_path_TMP1);
                                                            File.Delete(strTMP_MSG_Path);
                                                        }
                                                    }
                                                    catch (Exception ex) { TopMostMessageBox.Show(strTreePath + "\n" + ex.Message, strMessageBoxCaption); }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Shows the message path with the error text; the method then returns normally
                    // so the caller can continue.
                    TopMostMessageBox.Show(strTreePath + "\n" + ex.Message, strMessageBoxCaption);
                }
            }
            catch
            {
                // Ends silently for failures outside the inner handler, such as opening the MBOX
                // writer, with no message shown.
                return;
            }
        }
    }
}
