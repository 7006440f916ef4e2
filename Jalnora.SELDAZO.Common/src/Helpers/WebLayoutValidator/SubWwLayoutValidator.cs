/*
 * Sub work-with validator built on GridLayoutValidator that adds no checks of its own. GetInstance
 * returns a new validator on each call, because the static field stays null.
 */
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class SubWwLayoutValidator : GridLayoutValidator
    {
        static SubWwLayoutValidator _SubWWLayoutValidator = null;

        public static SubWwLayoutValidator GetInstance()
        {
            if (_SubWWLayoutValidator == null)
                return new SubWwLayoutValidator();
            else
                return _SubWWLayoutValidator;
        }
    }
}
