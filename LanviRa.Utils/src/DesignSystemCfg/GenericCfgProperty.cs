/*
 * A generic-type property whose CSS name is derived once, in the constructor, from the given name
 * by GetCssPropertyName.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class GenericCfgProperty : CfgProperty
	{
		private readonly string cssPropertyName;
		public GenericCfgProperty(string gxPropertyName)
		{
			cssPropertyName = GetCssPropertyName(gxPropertyName);
		}

		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.Generic; }
		}

		public override string CssPropertyName
		{
			get { return cssPropertyName; }
		}
	}
}
