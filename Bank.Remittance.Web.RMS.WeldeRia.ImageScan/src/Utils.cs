/*
 * Reports errors by showing a modal message box that stays above other windows and then throwing
 * an ApplicationException carrying the same text, so each call both informs the user and aborts
 * the caller unless it catches. TopMostMessageBox gets the topmost behavior by owning each box
 * with a temporary one-pixel form that is disposed once the box closes.
 */
using System;
using System.Windows.Forms;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
	public static class Utils
	{
		static Utils()
		{
		}

		/// <summary>
		/// MessageBox.Show blocks until the user dismisses the box, so the throw happens only after
		/// that.
		/// </summary>
		public static void DisplayErrorMsgBox(string txt, string caption, MessageBoxButtons  bottons)
		{            
            TopMostMessageBox.Show(txt, caption, bottons);
            throw new ApplicationException(txt);
		}
		public static void DisplayErrorMsgBox(string txt, string caption)
		{
            TopMostMessageBox.Show(txt, caption);
            throw new ApplicationException(txt);
		}
		public static void DisplayErrorMsgBox(string txt, string caption, MessageBoxButtons  bottons, MessageBoxIcon icon)
		{
            TopMostMessageBox.Show(txt, caption, bottons, icon);
            throw new ApplicationException(txt);
		}

        public static void DisplayErrorMsgBox(string txt)
        {
            TopMostMessageBox.Show(txt);
            throw new ApplicationException(txt);
        }
    }

    public static class TopMostMessageBox
    {
        public static DialogResult Show(string message)
        {
            return Show(message, string.Empty, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string message, string title)
        {
            return Show(message, title, MessageBoxButtons.OK);
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons)
        {
            using (Form topmostForm = GetTopmostForm())
            {
                var result = MessageBox.Show(topmostForm, message, title, buttons);
                return result;
            }
        }

        /// <summary>
        /// Shows a 1 by 1 form with no icon and marks it TopMost so a message box owned by it opens
        /// in front; callers must dispose it, as the Show overloads do with using.
        /// </summary>
        private static Form GetTopmostForm()
        {
            Form tempForm = new Form();
            tempForm.Size = new System.Drawing.Size(1, 1);
            tempForm.StartPosition = FormStartPosition.Manual;
            System.Drawing.Rectangle rectangle = SystemInformation.VirtualScreen;
            // Position is computed from the virtual screen bounds plus 10 pixels, and
            // StartPosition Manual makes the form use it.
            tempForm.Location = new System.Drawing.Point(rectangle.Bottom + 10, rectangle.Right + 10);
            tempForm.ShowIcon = false;
            tempForm.Show();
            tempForm.Focus();
            tempForm.BringToFront();
            tempForm.TopMost = true;
            return tempForm;
        }

        public static DialogResult Show(string message, string title, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            using (Form topmostForm = GetTopmostForm())
            {
                var result = MessageBox.Show(topmostForm, message, title, buttons, icon);
                return result;
            }
        }
    }
}
