/*
 * Models a field's border style as one combo choice among Underline, Rectangle and None, standing
 * for eight underlying properties: four side borders and four paddings. In one direction,
 * InitializeCfgProperty lets the base load the components and then infers the choice from the
 * bottom and left borders. In the other, the option value's setter expands a choice into concrete
 * border and padding strings on its parent. Both directions compare and write the same border
 * strings, so a choice written by the setter is inferred back as the same choice.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class FieldBordersCfgProperty : ComboCfgProperty
	{
        /// <summary>
        /// Combo choices; the combo values are their names, which is also what the option setter
        /// parses.
        /// </summary>
        internal enum Variants
		{
			Underline = 1,
			Rectangle,
			None
		}

		/// <summary>
		/// Padding per side that goes with each choice: Underline uses PaddingNone, while Rectangle
		/// and None use PaddingMinimum.
		/// </summary>
		internal const string PaddingNone = "0px";
		internal const string PaddingMinimum = "5px";

		private CfgProperty[] m_components;

        /// <summary>
        /// Values come from the enum names, so they stay in step with what InitializeCfgProperty
        /// writes to Value and what the option setter parses.
        /// </summary>
        private static string[] BorderValues
		{
			get
			{
				return new string[] { Variants.Underline.ToString(), Variants.Rectangle.ToString(), Variants.None.ToString() };
			}
		}
		/// <summary>
		/// Display texts, kept in the same order as BorderValues.
		/// </summary>
		private static string[] BorderDescriptions
		{
			get
			{
				return new string[] { "Underline", "Rectangle", "None" };
			}
		}

		/// <summary>
		/// Components that hold the concrete CSS values; the option setter writes all eight, and
		/// InitializeCfgProperty reads back only the bottom and left borders.
		/// </summary>
		public BorderTopCfgProperty BorderTop = new BorderTopCfgProperty();
		public BorderRightCfgProperty BorderRight = new BorderRightCfgProperty();
		public BorderBottomCfgProperty BorderBottom = new BorderBottomCfgProperty();
		public BorderLeftCfgProperty BorderLeft = new BorderLeftCfgProperty();
		public PaddingTopCfgProperty TopPadding = new PaddingTopCfgProperty();
		public PaddingRightCfgProperty RightPadding = new PaddingRightCfgProperty();
		public PaddingBottomCfgProperty BottomPadding = new PaddingBottomCfgProperty();
		public PaddingLeftCfgProperty LeftPadding = new PaddingLeftCfgProperty();

        public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.FieldBorders; }
		}

        protected override DesignSystemOption GetDesignSystemOption()
        {
            return new FieldBordersDesignSystemOption(this);
        }

        protected override string[] ItemValues
		{
			get
			{
				return BorderValues;
			}
		}

		protected override string[] ItemDescriptions
		{
			get
			{
				return BorderDescriptions;
			}
		}

		public override bool EmptyItem
		{
            get
            {
                return false;
            }
		}

        /// <summary>
        /// The property has no CSS name of its own; each border and padding component in Components
        /// carries one.
        /// </summary>
        public override string CssPropertyName
		{
			get
			{
				return null;
			}
		}

		/// <summary>
		/// The choice is inferred from two borders only: bottom and left both "1px solid" gives
		/// Rectangle, a bottom of "none" gives None, and anything else gives Underline. For
		/// example, bottom "1px solid" with left "none" yields Underline; top, right and the
		/// paddings are not consulted.
		/// </summary>
		public override void InitializeCfgProperty(StyleObject styleObject, SizableItem item)
		{
			base.InitializeCfgProperty(styleObject, item);

			Variants variants;
			if ((BorderBottom.Value == "1px solid") && (BorderLeft.Value == "1px solid"))
				variants = Variants.Rectangle;
			else if (BorderBottom.Value == "none")
				variants = Variants.None;
			else
				variants = Variants.Underline;
			Value = variants.ToString();
		}

		protected override CfgProperty[] Components
		{
			get
			{
				// Built on first access and reused by this instance, listing the four borders and
				// then the four paddings.
				if (m_components == null)
					m_components = new CfgProperty[]
					{
						BorderTop, BorderRight, BorderBottom, BorderLeft,
						TopPadding, RightPadding, BottomPadding, LeftPadding
					};
				return m_components;
			}
		}

		/// <summary>
		/// The copy gets its own border components, so editing a border on the clone leaves this
		/// instance's borders untouched.
		/// </summary>
		public override CfgProperty Clone()
		{
			FieldBordersCfgProperty c = (FieldBordersCfgProperty)base.Clone();
			c.BorderTop = (BorderTopCfgProperty)BorderTop.Clone();
			c.BorderRight = (BorderRightCfgProperty)BorderRight.Clone();
			c.BorderBottom = (BorderBottomCfgProperty)BorderBottom.Clone();
			c.BorderLeft = (BorderLeftCfgProperty)BorderLeft.Clone();
			return c;
		}
	}

    public class FieldBordersDesignSystemOption : DesignSystemOption
    {
        public FieldBordersDesignSystemOption(FieldBordersCfgProperty parent)
            :base(parent)
        {
        }

        /// <summary>
        /// The cast throws InvalidCastException for any parent that is not a
        /// FieldBordersCfgProperty.
        /// </summary>
        public override DesignSystemConfigurationPropertyValueVariant DesignSystemOptionValue(CfgProperty parent, (string, string)[] optionValues)
        {
            return new FieldBordersDesignSystemOptionValue((FieldBordersCfgProperty) parent, optionValues);
        }
    }

    public class FieldBordersDesignSystemOptionValue: DesignSystemConfigurationPropertyValueVariant
    {
        public FieldBordersDesignSystemOptionValue(FieldBordersCfgProperty parent, (string OptionValueId, string OptionValueValue)[] options)
            : base(parent, options)
        {
        }

        public override string Value
        {
            get => base.Value;
            // Unparsable text falls back to Underline for the writes below, yet the raw text is
            // still what base.Value stores at the end. Rectangle sets all four borders to "1px
            // solid" with "5px" padding. Underline sets only the bottom border, with "0px"
            // padding. None clears every border and keeps "5px" padding. A numeric string that
            // parses to a value with no case here writes nothing to the parent.
            set
            {
                if (!Enum.TryParse(value, out FieldBordersCfgProperty.Variants variants))
                    variants = FieldBordersCfgProperty.Variants.Underline;
                var parent = (FieldBordersCfgProperty) Parent;
                string v;
                switch (variants)
                {
                    case FieldBordersCfgProperty.Variants.Rectangle:
                        parent.BorderTop.Value = parent.BorderRight.Value = parent.BorderBottom.Value = parent.BorderLeft.Value = "1px solid";
                        parent.TopPadding.Value = parent.RightPadding.Value = parent.BottomPadding.Value = parent.LeftPadding.Value = (v = FieldBordersCfgProperty.PaddingMinimum);
                        break;

                    case FieldBordersCfgProperty.Variants.Underline:
                        parent.BorderTop.Value = parent.BorderRight.Value = parent.BorderLeft.Value = "none";
                        parent.BorderBottom.Value = "1px solid";
                        parent.TopPadding.Value = parent.RightPadding.Value = parent.BottomPadding.Value = parent.LeftPadding.Value = (v = FieldBordersCfgProperty.PaddingNone);
                        break;

                    case FieldBordersCfgProperty.Variants.None:
                        parent.BorderTop.Value = parent.BorderRight.Value = parent.BorderBottom.Value = parent.BorderLeft.Value = (v = "none");
                        parent.TopPadding.Value = parent.RightPadding.Value = parent.BottomPadding.Value = parent.LeftPadding.Value = (v = FieldBordersCfgProperty.PaddingMinimum);
                        break;
                }
                base.Value = value;
            }
        }
    }
}
