/*
 * Defines whether a filters node includes a generic filter, along with the visibility rule shared
 * by all the generic filter properties. The flag is shown only when the web form uses the
 * BootstrapX generator and the filter context's layout object supports generic filters. Its
 * default is true only if, in addition, the designer settings enable generic filters and the
 * parent grid is neither a data provider grid nor an SDT grid. The other generic filter properties
 * use GenericFilterPropertyVisibility, which reads the flag from the owning node.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class IncludeGenericFilterProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.IncludeGenericFilterPropertyBase
	{
		public static readonly IncludeGenericFilterProperty Instance = new IncludeGenericFilterProperty();
		public static readonly GenericFilterPropertyVisibleResolver GenericFilterPropertyVisibility = new GenericFilterPropertyVisibleResolver();
		private static readonly string[] dependencies = { Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.DependencyProperties.OnParentChange };
		/// <summary>
		/// For these grid types the default is always false.
		/// </summary>
		private static readonly BaseGridNode.GridType_Enum[] InvalidGridTypes = { BaseGridNode.GridType_Enum.DataProviderGrid, BaseGridNode.GridType_Enum.SDTGrid };

		private IncludeGenericFilterProperty()
			: base("IncludeGenericFilter")
		{
			ReturnDefault = ReturnDefaultOption.OnResolverSet;
			DefaultResolver = new MyDefaultResolver();
			VisibleResolver = new MyVisibleResolver();
		}

		private class MyDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}
			/// <summary>
			/// Always returns true, so false becomes the resolved default whenever any condition
			/// fails. For example, an SDTGrid parent gives false even when the settings enable
			/// generic filters.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = false;
				FiltersNode filtersNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as FiltersNode;
				if (filtersNode != null && LayoutSupportsGenericFilters(filtersNode) &&
				filtersNode.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().IncludeGenericFilter)
				{
					BaseGridNode parentGridNode = filtersNode?.Parent as BaseGridNode;
					if (parentGridNode != null)					
						value = !InvalidGridTypes.Contains(parentGridNode.GridType);					
				}
				return true;
			}
		}

		private class MyVisibleResolver : IVisibleResolver
		{
			public string[] GetDependencies()
			{
				return dependencies;
			}
			public bool IsVisible(IPropertyBag properties)
			{
				FiltersNode node = ObjectDesignerResolverHelper.GetOwnerNode(properties) as FiltersNode;
				return LayoutSupportsGenericFilters(node);
			}
		}

		public class GenericFilterPropertyVisibleResolver : IVisibleResolver
		{
			/// <summary>
			/// Lists parent changes, layout type changes and each generic filter property name, so
			/// visibility is checked again when any of them changes.
			/// </summary>
			static readonly string[] genericFilterPropertyDependencies = new[]
			{
				Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.DependencyProperties.OnParentChange,
				"LayoutTypeChange",
				"GenericFilterInviteMessage", "GenericFilterVariableName",
				"GenericFilterCondition",
				"GenericFilterAutoSearchDataOnOpen",
				"GenericFilterTooltip",
				"GenericFilterSaveState",
				"GenericFilterConditionAttributes"
			};

			public string[] GetDependencies() => genericFilterPropertyDependencies;

			/// <summary>
			/// Equivalent to the owner being a FiltersNode whose IncludeGenericFilter is true. Any
			/// other owner hides the property.
			/// </summary>
			public bool IsVisible(IPropertyBag properties) => !(!(ObjectDesignerResolverHelper.GetOwnerNode(properties) is FiltersNode node) || !node.IncludeGenericFilter);
		}

		private static bool LayoutSupportsGenericFilters(FiltersNode node)
		{			
			// Assumes the form part's root element is a WebFormNode. A null node, a different
			// generator or a missing layout object all give false.
			if (node != null && ((WebFormNode)node.FormDesignerPart.RootElement).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.BootstrapX)
			{
				var layout = node.FilterContext.GetLayoutObject();
				return layout?.SupportsGenericFilters ?? false;
			}
			return false;
		}
	}
}
