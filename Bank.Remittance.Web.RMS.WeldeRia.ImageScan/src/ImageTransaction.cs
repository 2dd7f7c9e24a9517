namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    /// <summary>
    /// One item of an ImageTransactionList.
    /// </summary>
    public class ImageTransaction
    {
    }
}
