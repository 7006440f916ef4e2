/*
 * Defines the name of the preview object that CSV import generates for a grid. It binds to this
 * builder's import flag and gets its default from the shared preview helper, using the owning
 * object's name and the grid's internal name.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	public class ImportFromCsvPreviewGeneratedObjectNameProperty : Common.PropertyDefinitions.ImportFromCsvPreviewGeneratedObjectNameProperty
	{
		public static ImportFromCsvPreviewGeneratedObjectNameProperty Instance { get; } = new ImportFromCsvPreviewGeneratedObjectNameProperty();

		protected override Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty => PropertyDefinitions.ImportFromCsvProperty.Instance;

		protected ImportFromCsvPreviewGeneratedObjectNameProperty() => DefaultResolver = new LocalDefaultResolver();

		private class LocalDefaultResolver : IDefaultResolver
		{
			/// <summary>
			/// Always reports a resolved default, even when the owner is not a GridNode and the
			/// value stays null. The form part is cast to KBObjectPart so the owning object's name
			/// can be passed on.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				GridNode gridNode = ObjectDesignerResolverHelper.GetOwnerNode<GridNode>(properties);
				if (gridNode != null)
					value = Common.PropertyDefinitions.ImportFromCsvPreviewGeneratedObjectNameProperty.GetDefaultValue(ResolverHelper.GetModel(properties), ((KBObjectPart)gridNode.FormDesignerPart).KBObject.Name, gridNode.InternalName);
				return true;
			}

			public string[] GetDependencies() => EmptyStringArray;
		}
	}
}
