/*
 * Turns a single corner-style choice into four border-radius values and back. The option value's
 * setter clears every corner's Important flag and writes the one radius string for the chosen
 * variant to all four corners. InitializeCfgProperty reads only the top corner and maps its string
 * back to a variant. Field corners add a step: after the generic setter runs, non-square choices
 * mark the right and bottom corners Important. A value survives a round trip only while the radius
 * strings in the setter and in InitializeCfgProperty match.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class AbstractCornersCfgProperty : ComboCfgProperty
	{
		private static readonly string[] m_values;
		private static readonly string[] m_descriptions;

		/// <summary>
		/// Combo values are the enum names ordered by underlying value; each description is
		/// SplitCamelCase of the name at the same position, so the two arrays always have equal
		/// length.
		/// </summary>
		static AbstractCornersCfgProperty()
		{
			m_values = Enum.GetNames(typeof(Variants));
			m_descriptions = new string[m_values.Length];
			for (var i = 0; i < m_values.Length; i++)
				m_descriptions[i] = LanviRa.Utils.Helpers.Strings.SplitCamelCase(m_values[i]);
		}

		/// <summary>
		/// The four corner radii. Their CSS names are top-left, top-right, bottom-right and
		/// bottom-left, so Top, Right, Bottom and Left here name the corners clockwise from
		/// top-left.
		/// </summary>
		public BorderTopCornerCfgProperty TopCorner = new BorderTopCornerCfgProperty();
		public BorderRightCornerCfgProperty RightCorner = new BorderRightCornerCfgProperty();
		public BorderBottomCornerCfgProperty BottomCorner = new BorderBottomCornerCfgProperty();
		public BorderLeftCornerCfgProperty LeftCorner = new BorderLeftCornerCfgProperty();

		protected DesignSystemOption m_option;

		protected override string[] ItemValues
		{
			get
			{
				return m_values;
			}
		}

		protected override string[] ItemDescriptions
		{
			get
			{
				return m_descriptions;
			}
		}

		public override bool EmptyItem
		{
			get
			{
				return false;
			}
		}

		public override string CssPropertyName
		{
			get
			{
				return null;
			}
		}

		private CfgProperty[] m_components;
		protected override CfgProperty[] Components
		{
			get
			{
				// Built on first access and reused by this instance.
				if (m_components == null)
					m_components = new CfgProperty[]
					{
						TopCorner, RightCorner, BottomCorner, LeftCorner
					};
				return m_components;
			}
		}

		/// <summary>
		/// Only TopCorner decides the variant; the other three corners are not consulted. Matching
		/// is by exact string: "0.5em" gives RoundedMedium and "2px" gives RoundedXSmall, while
		/// "0px", empty or any unlisted value such as "4px" gives Square.
		/// </summary>
		public override void InitializeCfgProperty(StyleObject styleObject, SizableItem item)
		{
			base.InitializeCfgProperty(styleObject, item);

			Variants variants;
			switch (TopCorner.Value)
			{
				case "0.25em": variants = Variants.RoundedSmall; break;
				case "0.5em": variants = Variants.RoundedMedium; break;
				case "1em": variants = Variants.RoundedLarge; break;
				case "3em": variants = Variants.RoundedXLarge; break;
				case "50%": variants = Variants.Eliptical; break;
				case "2px": variants = Variants.RoundedXSmall; break;
				default: variants = Variants.Square; break;
			}
			Value = variants.ToString();
		}

		/// <summary>
		/// Corner components are cloned so the copy's radii can change without touching this
		/// instance.
		/// </summary>
		public override CfgProperty Clone()
		{
			AbstractCornersCfgProperty c = (AbstractCornersCfgProperty)base.Clone();
			c.TopCorner = (BorderTopCornerCfgProperty)TopCorner.Clone();
			c.RightCorner = (BorderRightCornerCfgProperty)RightCorner.Clone();
			c.BottomCorner = (BorderBottomCornerCfgProperty)BottomCorner.Clone();
			c.LeftCorner = (BorderLeftCornerCfgProperty)LeftCorner.Clone();
			return c;
		}
	}

    public class FieldCornersCfgProperty : GenericCornersCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.FieldCorners; }
		}

        /// <summary>
        /// Returns the field-specific option, whose values also set the Important flags.
        /// </summary>
        protected override DesignSystemOption GetDesignSystemOption()
        {
            return new FieldCornersDesignSystemOption(this);
        }


    }

    public class FieldCornersDesignSystemOption : DesignSystemOption
    {
        public FieldCornersDesignSystemOption(GenericCornersCfgProperty parent)
            :base(parent)
        {
        }

        public override DesignSystemConfigurationPropertyValueVariant DesignSystemOptionValue(CfgProperty parent, (string, string)[] optionValues)
        {
            return new FieldCornersDesignSystemOptionValue((GenericCornersCfgProperty) parent, optionValues);
        }
    }

    public class FieldCornersDesignSystemOptionValue : GenericCornersDesignSystemOptionValue
    {
        public FieldCornersDesignSystemOptionValue(GenericCornersCfgProperty parent, (string OptionValueId, string OptionValueValue)[] options)
            :base(parent, options)
        {
        }

        public override string Value
        {
            get => base.Value;
            set
            {
                // base.Value must run first because it resets all four Important flags, which
                // would undo the flags set below if the order were swapped. For example,
                // RoundedLarge leaves top and left unflagged and right and bottom Important, while
                // Square leaves all four unflagged.
                base.Value = value;
                if (VariantsValue != Variants.Square)
                {
                    var parent = (GenericCornersCfgProperty)Parent;
                    parent.RightCorner.Important = parent.BottomCorner.Important = true;
                }
            }
        }
    }

    public class GenericCornersCfgProperty : AbstractCornersCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.GenericCorners; }
		}

        protected override DesignSystemOption GetDesignSystemOption()
        {
            return new GenericCornersDesignSystemOption(this);
        }
    }

    public class GenericCornersDesignSystemOption : DesignSystemOption
    {
        public GenericCornersDesignSystemOption(GenericCornersCfgProperty parent)
            :base(parent)
        {
        }

        public override DesignSystemConfigurationPropertyValueVariant DesignSystemOptionValue(CfgProperty parent, (string, string)[] optionValues)
        {
            return new GenericCornersDesignSystemOptionValue((GenericCornersCfgProperty) parent, optionValues);
        }
    }

    public class GenericCornersDesignSystemOptionValue: DesignSystemConfigurationPropertyValueVariant
    {
        /// <summary>
        /// Variant parsed by the last Value assignment; FieldCornersDesignSystemOptionValue reads
        /// it after calling this setter.
        /// </summary>
        internal Variants VariantsValue { get; private set; }

        public GenericCornersDesignSystemOptionValue(AbstractCornersCfgProperty parent, (string OptionValueId, string OptionValueValue)[] options)
            : base(parent, options)
        {
        }

        public override string Value
        {
            get => base.Value;
            // Unparsable text becomes Square, and the stored value is the normalized enum name
            // rather than the raw input, so "bogus" is stored as "Square"; parsing is
            // case-sensitive. Important flags are cleared before any radius is written. Each known
            // variant then writes one radius to all four corners, e.g. RoundedSmall writes
            // "0.25em", and a parsed value with no case reaches default and leaves the radii as
            // they were.
            set
            {
                if (!Enum.TryParse(value, out Variants variants))
                    variants = Variants.Square;
                VariantsValue = variants;

                var parent = (AbstractCornersCfgProperty)Parent;
                variants = VariantsValue;

                base.Value = variants.ToString();
                parent.TopCorner.Important = parent.RightCorner.Important = parent.BottomCorner.Important = parent.LeftCorner.Important = false;
                variants = VariantsValue;

                switch (variants)
                {
                    default:
                        return;

                    // "0px" is read back as Square through the default branch of
                    // InitializeCfgProperty.
                    case Variants.Square:
                        parent.TopCorner.Value = parent.RightCorner.Value = parent.BottomCorner.Value = parent.LeftCorner.Value = "0px";
                        return;

                    case Variants.RoundedSmall:
                        parent.TopCorner.Value = parent.RightCorner.Value = parent.BottomCorner.Value = parent.LeftCorner.Value = "0.25em";
                        return;

                    case Variants.RoundedXSmall:
                        parent.TopCorner.Value = parent.RightCorner.Value = parent.BottomCorner.Value = parent.LeftCorner.Value = "2px";
                        return;

                    case Variants.RoundedMedium:
                        parent.TopCorner.Value = parent.RightCorner.Value = parent.BottomCorner.Value = parent.LeftCorner.Value = "0.5em";
                        return;

                    case Variants.RoundedLarge:
                        parent.TopCorner.Value = parent.RightCorner.Value = parent.BottomCorner.Value = parent.LeftCorner.Value = "1em";
                        return;

                    case Variants.RoundedXLarge:
                        parent.TopCorner.Value = parent.RightCorner.Value = parent.BottomCorner.Value = parent.LeftCorner.Value = "3em";
                        return;

                    // A percentage radius scales with the element's box; "50%" maps back to
                    // Eliptical.
                    case Variants.Eliptical:
                        parent.TopCorner.Value = parent.RightCorner.Value = parent.BottomCorner.Value = parent.LeftCorner.Value = "50%";
                        return;
                }
            }
        }
    }
}
