/*
 * Builds an unsent TWAIN capability holding one value; callers then pass it to
 * TwainSession.SetCapability.
 */
using System;
using Leadtools;
using Leadtools.Twain;

namespace Bank.Remittance.Web.RMS.WeldeRia.ImageScan
{
    public static class TwainHelper
    {
        public static TwainCapability SetCustomCapability(TwainCapabilityType capType, TwainContainerType contType, TwainItemType itemType, object objVal)
        {
            TwainCapability cap = new TwainCapability();

            cap.Information.Type = capType;
            cap.Information.ContainerType = contType;
            // The value always goes into OneValueCapability, whatever container type was passed.
            cap.OneValueCapability.ItemType = itemType;
            cap.OneValueCapability.Value = objVal;

            return cap;
        }
    }
}
