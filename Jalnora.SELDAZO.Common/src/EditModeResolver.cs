/*
 * Supplies a default edit mode by parsing the DefaultEditMode attribute of the model's settings
 * transaction node into EditMode_Enum, or Standard when no such node is found.
 */
using System;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using SELDAZO.Packages.SELDAZOCommonProperties;

namespace Jalnora.SELDAZO.Common
{
	public class EditModeResolver : IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			PatternInstanceElement node = ExtendTransaction.GetSettingsTransactionNode(Artech.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties));
			if (node != null)
				value = Enum.Parse(typeof(EditMode_Enum), node.Attributes["DefaultEditMode"].ToString());
			else
				value = EditMode_Enum.Standard;
			// Returns true on both paths, so a value is reported as set.
			return true;
		}

		public string[] GetDependencies()
		{
			return null;
		}
	}
}
