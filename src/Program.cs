using System;
using System.Windows.Forms;

namespace QuadeRio
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(CreateMainForm());
        }

        /// <summary>
        /// The main window as the program starts it: the unpaid state, which is the demo edition
        /// with the standard option list. No licence code exists to change that.
        /// </summary>
        public static frmMainControl CreateMainForm()
        {
            frmMainControl frm = new frmMainControl();
            frm.strApplicationTitle = "QuadeRio";
            frm.strMessageBoxCaption = "QuadeRio";
            frm.blDemo = true;
            frm.blProfessionalEd = false;
            return frm;
        }
    }
}
