/*
 * Defines the property that stores a standard activity type on an object, filed under the security
 * category. It is shown only when the object's Security flag is on. A string helper turns stored
 * text back into the enum. The concrete class is a singleton with a private constructor, so every
 * caller shares one definition.
 */
using System;
using System.ComponentModel;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public abstract class StandardActivityTypePropertyBase : Property<StandardActivityType>
    {
        protected StandardActivityTypePropertyBase(string category) : base("standardActivityType", "Standard activity type")
        {
            Category = category;
            Description = "Standard Activity Type";
            DefaultValue = StandardActivityType.None;
            VisibleResolver = SecurityProperty.VisibleWhenHasSecurity;
        }

        /// <summary>
        /// Parses the enum name and falls back to None instead of throwing. For example, "Foo"
        /// yields None, and so do null and empty text, because TryParse returns false for them.
        /// </summary>
        public static StandardActivityType ConvertFrom(string value)
        {
            if (Enum.TryParse(value, out StandardActivityType type)) return type;
            return StandardActivityType.None;
        }
    }

    public class StandardActivityTypeProperty : StandardActivityTypePropertyBase
	{
        /// <summary>
        /// Shared single instance. The private constructor below stops any other copies from being
        /// made.
        /// </summary>
        public static StandardActivityTypeProperty Instance { get; } = new StandardActivityTypeProperty();
        private StandardActivityTypeProperty() : base(@"item\Security")
        {
        }
	}
}
