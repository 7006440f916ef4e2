/*
 * Supplies the nested resolver that the variable-name properties use for defaults and validation.
 * GetDefaultValue asks the owning designer node for the name of the variable with the stored id
 * and reports success only when a name comes back.
 */
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public abstract partial class VariableNamePropertyBase : Property<string>
	{
		class LocalDefaultResolver : IDefaultResolver, IValidResolver
		{
			string VariableId;

			public LocalDefaultResolver(string variableId)
			{
				VariableId = variableId;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				BaseDesignerNode node = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties);

				if (node != null)
					value = node.GetVariableNameFromId(VariableId);
				else
					value = null;

				return value != null;
			}

			public bool IsValid(IPropertyBag propertyBag, object value)
			{
				// The value must be a letter followed by at least one letter, digit or underscore:
				// "Axes1" and "a_" pass, while "A" and "_x" fail.
				return Regex.IsMatch((string)value, @"^[a-zA-Z][a-zA-Z0-9_]+$");
			}

			public string[] GetDependencies()
			{
				return _dependencies;
			}
		}

		static string[] _dependencies = new string[0];
	}
}
