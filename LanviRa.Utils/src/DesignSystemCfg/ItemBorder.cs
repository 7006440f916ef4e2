/*
 * Gives each side border a two-entry combo, none or thin, where thin is the CSS text "1px solid";
 * the four subclasses differ only in property type and CSS name. FieldBordersCfgProperty compares
 * and writes these same strings, so changing them changes which field-border choice is inferred.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public abstract class ItemBorder : ComboCfgProperty
	{
		/// <summary>
		/// Stored values are the CSS text itself, paired by position with the descriptions None and
		/// Thin.
		/// </summary>
		public const string BorderNone = "none";
		public const string Border1pxSolid = "1px solid";

		private static readonly string[] m_itemValues = new string[] { BorderNone, Border1pxSolid };
		private static readonly string[] m_itemDescriptions = new string[] { "None", "Thin" };

		protected override string[] ItemValues
		{
			get
			{
				return m_itemValues;
			}
		}

		protected override string[] ItemDescriptions
		{
			get
			{
				return m_itemDescriptions;
			}
		}
    }

    public class BorderTopCfgProperty : ItemBorder
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.BorderTop; }
		}

		public override string CssPropertyName
		{
			get { return "border-top"; }
		}
	}

    public class BorderRightCfgProperty : ItemBorder
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.BorderRight; }
		}

		public override string CssPropertyName
		{
			get { return "border-right"; }
		}
	}

    public class BorderBottomCfgProperty : ItemBorder
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.BorderBottom; }
		}

		public override string CssPropertyName
		{
			get { return "border-bottom"; }
		}
	}

    public class BorderLeftCfgProperty : ItemBorder
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.BorderLeft; }
		}

		public override string CssPropertyName
		{
			get { return "border-left"; }
		}
	}
}
