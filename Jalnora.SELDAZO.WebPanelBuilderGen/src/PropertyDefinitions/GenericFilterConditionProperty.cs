/*
 * Defines the generic filter's search condition. It is visible only while the generic filter is
 * included, and its default is a string-search condition built from the filter variable and the
 * chosen condition attributes.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class GenericFilterConditionProperty : Property<ConditionType>
	{
		public static readonly GenericFilterConditionProperty Instance = new GenericFilterConditionProperty();
		/// <summary>
		/// The resolver reads this only when called, so the default condition is computed again
		/// whenever the condition attributes change.
		/// </summary>
		private static string[] dependencies = { GenericFilterConditionAttributesProperty.Instance.Name };

		private GenericFilterConditionProperty()
			: base("GenericFilterCondition", "Generic filter condition")
		{
			Category = "item\\Generic filter";
			VisibleResolver = IncludeGenericFilterProperty.GenericFilterPropertyVisibility;
			DefaultResolver = new MyDefaultResolver();
		}

		private class MyDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}

			/// <summary>
			/// With no FiltersNode owner the value stays null and false is returned. With the
			/// filter excluded the default is an empty string.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				FiltersNode node = ObjectDesignerResolverHelper.GetOwnerNode(properties) as FiltersNode;
				if (node != null)
					value = node.IncludeGenericFilter ?
						ConditionsHelper.GetDefaultConditionForStringSearch(PropertyBag.Model(properties), node.GenericFilterVariableName, node.GenericFilterConditionAttributes) :
						string.Empty;
				return value != null;
			}
		}
	}
}
