namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    /// <summary>
    /// What ImageValidator.ValidateCheck finds wrong with a scanned cheque image.
    /// </summary>
    public enum CheckImageError
    {
        NoErrors,
        NoDpi,
        TooLarge,
        TooSmall,
        WrongOrientation
    }
}
