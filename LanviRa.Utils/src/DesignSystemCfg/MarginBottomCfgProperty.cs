/*
 * Maps a bottom margin size to the CSS margin-bottom property.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class MarginBottomCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.MarginBottom; }
		}

		public override string CssPropertyName
		{
			get { return "margin-bottom"; }
		}
	}
}
