/*
 * Defines the four single-value font properties that FontCfgProperty combines, each naming the CSS
 * property it maps to. Family and size also name a token set, fonts and fontSizes, and family
 * values may be quoted or not. Style and weight instead restrict their values to a fixed list.
 */
using Artech.Common.Properties;
using System;
using System.Linq;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class FontFamilyCfgProperty : CfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.FontFamily; }
		}
        public override DelimitOptions ValueIsDelimited { get; } = DelimitOptions.QuotesOptional;
		public override string CssPropertyName
		{
			get { return "font-family"; }
		}

		public override string TokenSet
		{
			get { return "fonts"; }
		}
	}

    public class FontSizeCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.FontSize; }
		}

		public override string CssPropertyName
		{
			get { return "font-size"; }
		}

		public override string TokenSet
		{
			get { return "fontSizes"; }
		}
	}

    public class FontStyleCfgProperty : CfgProperty
	{
		public static readonly string[] Values = { "normal", "italic", "oblique" };

		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.FontStyle; }
		}

		public override string CssPropertyName
		{
			get { return "font-style"; }
		}

		/// <summary>
		/// Null or empty passes; otherwise the match is exact and case-sensitive, so "Italic" is
		/// rejected.
		/// </summary>
		public override bool IsValidValue(string value)
		{
			return string.IsNullOrEmpty(value) || Values.Contains(value);
		}
	}

    public class FontWeightCfgProperty : CfgProperty
	{
		public static readonly string[] Values = { "normal", "bold" };

		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.FontWeight; }
		}

		public override string CssPropertyName
		{
			get { return "font-weight"; }
		}

		/// <summary>
		/// Same rule as for style: empty passes, otherwise only "normal" or "bold", so a numeric
		/// weight such as "700" fails.
		/// </summary>
		public override bool IsValidValue(string value)
		{
			return string.IsNullOrEmpty(value) || Values.Contains(value);
		}
	}

}
