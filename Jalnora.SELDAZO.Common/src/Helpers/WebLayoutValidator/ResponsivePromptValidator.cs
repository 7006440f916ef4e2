/*
 * Prompt layouts reuse the grid validator unchanged, inheriting its lists and checks. GetInstance
 * returns a new validator on each call, because nothing assigns the static field.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{
    class ResponsivePromptValidator : ResponsiveGridLayoutValidator
    {
        static ResponsivePromptValidator _responsivePromptLayoutValidator = null;

        public static ResponsivePromptValidator GetInstance()
        {
            if (_responsivePromptLayoutValidator == null)
                return new ResponsivePromptValidator();
            else
                return _responsivePromptLayoutValidator;
        }
    }
}
