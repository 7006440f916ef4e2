/*
 * Maps a top margin size to the CSS margin-top property.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class MarginTopCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.MarginTop; }
		}

		public override string CssPropertyName
		{
			get { return "margin-top"; }
		}
	}
}
