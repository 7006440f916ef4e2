/*
 * Defines the grid property that exports to a spreadsheet. It is off by default, and its
 * visibility rule is the same as the CSV export property's: a BaseGridNode owner, the GeneXusNET
 * generator at the root, and one of three grid types. GridSDT is declared as the dependency.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;

using static Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ExportToSpreadsheetProperty : Common.ExtendProperties.ExportToSpreadsheetProperty
	{
		protected ExportToSpreadsheetProperty()
		{
			DefaultValue = false;
			VisibleResolver = new MyVisibleResolver();
		}

		public static readonly ExportToSpreadsheetProperty Instance = new ExportToSpreadsheetProperty();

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
			/// Returns false when the owner is not a BaseGridNode. Otherwise both conditions must
			/// hold; for example, WithBaseTable under GeneXusNET is visible, and any unlisted grid
			/// type is not.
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
