/*
 * Defines the grid property that exports to CSV. It defaults to false and is visible only for a
 * BaseGridNode whose root uses the GeneXusNET web form generator and whose grid type is one of the
 * three listed. It declares GridSDT as its dependency.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;

using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ExportToCsvProperty : Common.ExtendProperties.ExportToCsvProperty
	{
		protected ExportToCsvProperty()
		{
			DefaultValue = false;
			VisibleResolver = new MyVisibleResolver();
		}

		public static readonly ExportToCsvProperty Instance = new ExportToCsvProperty();

		private class MyVisibleResolver : IVisibleResolver
		{
			private static readonly GridType_Enum[] ValidGridTypes = new GridType_Enum[]
			{
				GridType_Enum.WithBaseTable,
				GridType_Enum.WithoutBaseTableForEachInfered,
				GridType_Enum.DataProviderGrid
			};
			private static readonly string[] dependencies = { "GridSDT" };

			public string[] GetDependencies()
			{
				return dependencies;
			}

			/// <summary>
			/// Any other owner node hides the property. For example, a DataProviderGrid under
			/// GeneXusNET shows it, while another generator hides it whatever the grid type.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				if (!(ObjectDesignerResolverHelper.GetOwnerNode(properties) is BaseGridNode node))
					return false;
				return node.RootNode.WebFormGenerator == ObjectDesigner.Interop.WebFormGenerators_Enum.GeneXusNET &&
						Array.IndexOf(ValidGridTypes, node.GridType) > -1;
			}
		}
	}
}
