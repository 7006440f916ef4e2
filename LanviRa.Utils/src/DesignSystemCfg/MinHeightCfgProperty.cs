/*
 * Maps a minimum height to CSS min-height, taking tokens from the spacing set.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class MinHeightCfgProperty : SizeCfgProperty
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.MinHeight; }
		}

		public override string CssPropertyName
		{
			get { return "min-height"; }
		}

		public override string TokenSet
		{
			get { return "spacing"; }
		}
	}
}
