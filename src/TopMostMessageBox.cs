using System.Drawing;
using System.Windows.Forms;

namespace QuadeRio
{
    /// <summary>
    /// A message box shown above every other window. It is called from the worker thread, so the
    /// box gets an owner window of its own, a topmost one.
    /// </summary>
    static class TopMostMessageBox
    {
        public static DialogResult Show(string strText, string strCaption)
        {
            return Show(strText, strCaption, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string strText, string strCaption, MessageBoxButtons buttons)
        {
            using (Form frmTopMost = new Form())
            {
                frmTopMost.FormBorderStyle = FormBorderStyle.None;
                frmTopMost.ShowInTaskbar = false;
                frmTopMost.StartPosition = FormStartPosition.CenterScreen;
                frmTopMost.Size = new Size(1, 1);
                frmTopMost.TopMost = true;
                frmTopMost.Show();
                return MessageBox.Show(frmTopMost, strText, strCaption, buttons);
            }
        }
    }
}
