/*
 * Radius size with an empty CSS name and tokens from the radius set, the same set the corner radii
 * use.
 */
using System;

namespace LanviRa.Utils.DesignSystemCfg
{
    public class RadiusCfgProperty : SizeWithSpecialValues
	{
		public override CfgPropertyTypes Type
		{
			get { return CfgPropertyTypes.Radius; }
		}

		public override string CssPropertyName
		{
			get { return string.Empty; }
		}

		public override string TokenSet
		{
			get { return "radius"; }
		}
	}
}
