/*
 * Groups family, size, style, weight and text transform into one composite font property with no
 * CSS name of its own; each component carries its own CSS name.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class FontCfgProperty : CfgProperty
	{
		public FontFamilyCfgProperty Family = new FontFamilyCfgProperty();
		public FontSizeCfgProperty Size = new FontSizeCfgProperty();
		public FontStyleCfgProperty Style = new FontStyleCfgProperty();
		public FontWeightCfgProperty Weight = new FontWeightCfgProperty();
		public TextTransformCfgProperty TextTransform = new TextTransformCfgProperty();
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.Font; }
		}

		public override string CssPropertyName
		{
			get { return null; }
		}

		protected override CfgProperty[] Components
		{
			get
			{
				// Builds a new array on every access, in the same order that ToString joins the
				// values.
				return new CfgProperty[] { Family, Size, Style, Weight, TextTransform };
			}
		}

		public override string ToString()
		{
			// Values are joined with commas in component order, and empty components keep their
			// commas, e.g. "Arial,,normal,bold,".
			return Family.Value + "," + Size.Value + "," + Style.Value + "," + Weight.Value + "," + TextTransform.Value;
		}

		public override CfgProperty Clone()
		{
			// Each component is cloned so the copy can be edited without touching this instance.
			FontCfgProperty c = (FontCfgProperty)base.Clone();
			c.Family = (FontFamilyCfgProperty)Family.Clone();
			c.Size = (FontSizeCfgProperty)Size.Clone();
			c.Style = (FontStyleCfgProperty)Style.Clone();
			c.Weight = (FontWeightCfgProperty)Weight.Clone();
			c.TextTransform = (TextTransformCfgProperty)TextTransform.Clone();
			return c;
		}
	}
}
