/*
 * Converts text to a StandardActivityType, falling back to None, and exposes a single shared
 * StandardActivityTypeProperty created by its static constructor.
 */
using System;
using Artech.Common.Properties;
using LanviRa.Utils;
using Artech.Architecture.UI.Framework.Destinations;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using GxControls = Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils.Helpers;
using Artech.Architecture.Common;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract partial class StandardActivityTypePropertyBase : Property<StandardActivityType>
    {


        /// <summary>
        /// Uses Enum.TryParse, which is case-sensitive here, so null, empty or unmatched text such
        /// as "Foo" returns None instead of throwing.
        /// </summary>
        public static StandardActivityType ConvertFrom(String value)
        {
            StandardActivityType ConvertedValue;
            if (Enum.TryParse<StandardActivityType>(value, out ConvertedValue))
                return ConvertedValue;

            return StandardActivityType.None;
        }
    }

    public partial class StandardActivityTypeProperty : StandardActivityTypePropertyBase
    {
        public static StandardActivityTypeProperty Instance
        {
            get { return _Instance; }
        }

        /// <summary>
        /// Private so that the static constructor's instance is the only one; "item\\Security" is
        /// passed through to the base constructor unchanged.
        /// </summary>
        private StandardActivityTypeProperty()
            : base("item\\Security")
        {

        }

        /// <summary>
        /// Runs once, before the first use of the type, so Instance never returns an unset value.
        /// </summary>
        static StandardActivityTypeProperty()
        {
            _Instance = new StandardActivityTypeProperty();
        }
    }
}
