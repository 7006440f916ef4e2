/*
 * Maps a height to CSS height and draws its tokens from the spacing set.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class HeightCfgProperty : SizeWithSpecialValues
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.Height; }
		}

		public override string CssPropertyName
		{
			get { return "height"; }
		}

		public override string TokenSet
		{
			get { return "spacing"; }
		}
	}
}
