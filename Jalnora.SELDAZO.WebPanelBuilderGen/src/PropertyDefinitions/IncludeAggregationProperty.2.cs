/*
 * Shows the include-aggregation option for an attribute node only when the node sits under grid
 * columns and its attribute resolves, in the node's model, to a numeric type. The static
 * constructor attaches that visibility check to this class's own Instance, which hides the base
 * class's Instance.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using Jalnora.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class IncludeAggregationProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.IncludeAggregationProperty
	{
		public static new IncludeAggregationProperty Instance { get; private set; }

		static IncludeAggregationProperty()
		{
			Instance = new IncludeAggregationProperty();
			Instance.VisibleResolver = new LocalVisibleResolver();
		}

		private class LocalVisibleResolver : IVisibleResolver
		{
			/// <summary>
			/// Visibility depends on the node's Parent, so the check is tied to OnParentChange.
			/// </summary>
			private static readonly string[] dependencies = new string[] { "OnParentChange" };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			public bool IsVisible(IPropertyBag properties)
			{
				AttributeNode sourceNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as AttributeNode;
				if (sourceNode.Parent is GridColumnsNode)
				{
					KBObjectReference attributeReference = sourceNode.Attribute;
					// A null reference and an object that is not an Attribute both leave
					// sourceAttribute null, which makes the result false.
					Attribute sourceAttribute = (attributeReference != null ? attributeReference.GetKBObject(PropertyBag.Model(properties)) : null) as Attribute;
					// Only numeric attributes qualify.
					return ((sourceAttribute != null) && (sourceAttribute.Type == eDBType.NUMERIC));
				}

				return false;
			}
		}
	}
}
