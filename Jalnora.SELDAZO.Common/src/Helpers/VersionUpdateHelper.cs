/*
 * Builds license update errors for two known product codes, and checks whether a license of an
 * earlier version exists by trying each listed protection code in turn.
 */
using Artech.Common.Diagnostics;
using LanviRa.Resources;
using Artech.Common.Location;


namespace Jalnora.SELDAZO.Common.Helpers
{
    public static class VersionUpdateHelper
    {
        public static OutputError LanviRaNeedsToBeUpdatedError(byte productCode)
        {
            // Any other product code yields null, so callers must handle a missing error.
            switch (productCode)
            {
                case 222: //LanviRaWeb
                    return LanviRaWebNeedsToBeUpdatedError("LanviRa Web");
                case 233: //LanviRaSD
                    return LanviRaWebNeedsToBeUpdatedError("LanviRa SD");
                default:
                    return null;
            }
        }

        public static OutputError LanviRaWebNeedsToBeUpdatedError(string productName)
        {
            // The message is formatted with the product name and carries a link position to the
            // license upgrade documentation.
            return new OutputError(
                            string.Format(Messages.LicenceNeedsToBeUpdated,
	                            productName),
                            new UrlPosition("https://wiki.example/servlet/wiki?20363",
                                Messages.LanviRaLicenseUpgradeDocumentationLink));
        }

        public static OutputError LanviRaWebNeedsToBeUpdatedError()
        {
            return LanviRaNeedsToBeUpdatedError(222);
        }

        static byte[] _LanviRaWebPreviousVersionProtectionCodes = new byte[] { 23, 22, 21, 20, 19, 18, 11, 10, 9 };
        static byte[] _LanviRaSDPreviousVersionProtectionCodes = new byte[] { 23, 22, 21, 20, 19 };

        public static bool HasLicenseOfPreviosVersion(byte product)
        {
            switch (product)
            {
                //LanviRaWeb
                case 222:
                    return HasLicenseOfPreviosVersion(product, _LanviRaWebPreviousVersionProtectionCodes);

                case 233: //LanviRaSD
                    return HasLicenseOfPreviosVersion(product, _LanviRaSDPreviousVersionProtectionCodes);
            }
            // Product codes other than the two handled ones have no earlier-version list and
            // return false.
            return false;
        }

        static bool HasLicenseOfPreviosVersion(byte product, byte[] oldVersionProtectionCodes)
        {
            // Codes are tried in array order, and the search stops at the first one for which
            // StartProtBatch returns nonzero; the batch it opened is closed before returning true.
            foreach (byte productVersionCode in oldVersionProtectionCodes)
            {
                if (HelperPol.StartProtBatch(product, productVersionCode, 1, out byte Hbat) != 0)
                {
                    HelperPol.CloseProtBatch(Hbat);
                    return true;
                }
            }

            return false;
        }
    }
}
