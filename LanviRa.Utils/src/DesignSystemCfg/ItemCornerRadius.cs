/*
 * Defines the four corner-radius properties. They share the radius token set and normalize values
 * before storing them, and each subclass maps one corner to its CSS longhand, clockwise from
 * top-left.
 */
using Artech.Common.Properties;
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class BorderRadiusCfgProperty : CfgProperty
	{
		public override string TokenSet
		{
			get { return "radius"; }
		}

		/// <summary>
		/// Old and current values both pass through AddLeadingZero, so they are stored in the same
		/// form.
		/// </summary>
		public override string OldValue
		{
			get
			{
				return base.OldValue;
			}
			set
			{
				base.OldValue = AddLeadingZero(value);
			}
		}

		public override string Value
		{
			get
			{
				return base.Value;
			}
			set
			{
				base.Value = AddLeadingZero(value);
			}
		}

		/// <summary>
		/// Prefixes "0" only when the first character is a dot: ".25em" becomes "0.25em", while
		/// "-.5em", "1em", null and empty come back unchanged. This lets input typed without the
		/// zero match "0.25em" in the corners' variant mapping.
		/// </summary>
		private string AddLeadingZero(string value)
		{
			if (!string.IsNullOrEmpty(value) && (value[0] == '.'))
				return "0" + value;
			return value;
		}
	}

    public class BorderTopCornerCfgProperty : BorderRadiusCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.BorderTopCorner; }
		}

		public override string CssPropertyName
		{
			get { return "border-top-left-radius"; }
		}
	}

    public class BorderRightCornerCfgProperty : BorderRadiusCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.BorderRightCorner; }
		}

		public override string CssPropertyName
		{
			get { return "border-top-right-radius"; }
		}
	}

    public class BorderBottomCornerCfgProperty : BorderRadiusCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.BorderBottomCorner; }
		}

		public override string CssPropertyName
		{
			get { return "border-bottom-right-radius"; }
		}
	}

    public class BorderLeftCornerCfgProperty : BorderRadiusCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.BorderLeftCorner; }
		}

		public override string CssPropertyName
		{
			get { return "border-bottom-left-radius"; }
		}
	}
}
