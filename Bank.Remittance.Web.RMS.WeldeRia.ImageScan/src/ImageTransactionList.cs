/*
 * Names a List of ImageTransaction items as its own type, kept hidden from COM.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    [ComVisible(false)]
    public class ImageTransactionList : List<ImageTransaction>
    {
        public ImageTransactionList()
        {
        }
    }
}
