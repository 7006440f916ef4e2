/*
 * Defines the include-aggregation option for grid column attributes. It is shown only for numeric
 * attributes placed directly under a grid columns node.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class IncludeAggregationProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.IncludeAggregationProperty
	{
		public const string Name = "IncludeAggregation";

		public static IncludeAggregationProperty Instance { get; } = new IncludeAggregationProperty();

		private IncludeAggregationProperty() : base(Name) => VisibleResolver = new LocalVisibleResolver();

		private class LocalVisibleResolver : IVisibleResolver
		{
			/// <summary>
			/// Visibility is checked again when the node's parent changes, such as when the
			/// attribute is moved into or out of the grid columns.
			/// </summary>
			private static readonly string[] dependencies = { Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.DependencyProperties.OnParentChange };
			public string[] GetDependencies() => dependencies;

			public bool IsVisible(IPropertyBag properties)
			{
				// The owner is expected to be an AttributeNode. A reference that does not resolve
				// to an Attribute in the model hides the property, and so does any non-numeric
				// type.
				AttributeNode gridColumnAttributeNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as AttributeNode;
				if (gridColumnAttributeNode.Parent is GridColumnsNode)
				{
					Attribute attribute = gridColumnAttributeNode.Attribute?.GetKBObject(PropertyBag.Model(properties)) as Attribute;
					if (attribute == null)
						return false;
					return attribute.Type == Artech.Genexus.Common.eDBType.NUMERIC;
				}
				return false;
			}
		}
	}
}
