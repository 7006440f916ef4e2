/*
 * Layout validator for classic Work With web panels: it keeps the grid layout checks and adds
 * three required container divs in the constructor. GetInstance returns the cached field when it
 * is set and otherwise builds a new instance.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    internal class WWLayoutValidator : GridLayoutValidator
    {
        protected WWLayoutValidator()
        {
            _containerItems.Add(ControlToFindHtmlDiv("K2BSectionPgmDescriptionContainer"));
            _containerItems.Add(ControlToFindHtmlDiv("K2BSectionFirstRowFixedDataContainer"));
            _containerItems.Add(ControlToFindHtmlDiv("K2BSectionBottomFixedDataContainer"));
        }

        private static WWLayoutValidator _WWLayoutValidator;

        public static WWLayoutValidator GetInstance()
        {
            if (_WWLayoutValidator == null)
                return new WWLayoutValidator();
            else
                return _WWLayoutValidator;
        }
    }
}
