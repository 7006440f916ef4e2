/*
 * Defines one size property per padding side, each tied to its CSS longhand, plus a vertical
 * padding that acts as one value for top and bottom together. The vertical property stores nothing
 * itself: reads come from its top copy and writes go to both copies.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class PaddingTopCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.PaddingTop; }
		}

		public override string CssPropertyName
		{
			get { return "padding-top"; }
		}
	}

    public class PaddingRightCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.PaddingRight; }
		}

		public override string CssPropertyName
		{
			get { return "padding-right"; }
		}
	}

    public class PaddingBottomCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.PaddingBottom; }
		}

		public override string CssPropertyName
		{
			get { return "padding-bottom"; }
		}
	}

    public class PaddingLeftCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.PaddingLeft; }
		}

		public override string CssPropertyName
		{
			get { return "padding-left"; }
		}
	}

    public class PaddingVerticalCfgProperty : SizeCfgProperty
	{
		/// <summary>
		/// Private copies used only through SameValueProperties; they are separate instances from
		/// any top or bottom padding held by other properties.
		/// </summary>
		private PaddingTopCfgProperty paddingTopProperty = new PaddingTopCfgProperty();
		private PaddingBottomCfgProperty paddingBottomProperty = new PaddingBottomCfgProperty();

		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.PaddingVertical; }
		}

		public override CfgProperty[] SameValueProperties
		{
			get
			{
				// A new array on each call, but over the same two fields, so writes through it
				// persist; index 0 is the top padding.
				return new CfgProperty[]
				{
					paddingTopProperty, paddingBottomProperty
				};
			}
		}

		/// <summary>
		/// Reports padding-top as its CSS name, since the top copy stands for both sides.
		/// </summary>
		public override string CssPropertyName
		{
			get { return SameValueProperties[0].CssPropertyName; }
		}

		public override string Value
		{
			get
			{
				return SameValueProperties[0].Value;
			}
			// Setting "8px" gives both top and bottom "8px", while the getter returns only the
			// top's value.
			set
			{
				foreach (CfgProperty property in SameValueProperties)
					property.Value = value;
			}
		}

		public override string OldValue
		{
			get
			{
				return SameValueProperties[0].OldValue;
			}
			set
			{
				foreach (CfgProperty property in SameValueProperties)
					property.OldValue = value;
			}
		}
	}
}
