/*
 * Offers a field's CSS width as a two-entry combo: "auto", shown as Field size, or "100%", shown
 * as Fill container.
 */
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using System;
using System.Xml.Serialization;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class FieldWidthCfgProperty : ComboCfgProperty
	{
		/// <summary>
		/// Values and descriptions pair by position; the stored value is the literal CSS text
		/// emitted under the width property.
		/// </summary>
		private static string[] m_values = { "auto", "100%" };
		private static string[] m_descriptions = { "Field size", "Fill container" };

		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.FieldWidth; }
		}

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

		public override string CssPropertyName
		{
			get
			{
				return "width";
			}
		}

		public override bool EmptyItem
		{
			get
			{
				return false;
			}
		}
	}
}
