/*
 * Defines the name of the object that CSV import generates for a grid. It binds to this builder's
 * import flag, and the shared helper computes the default from the owning object's name and the
 * grid's internal name.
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
	public class ImportFromCsvGeneratedObjectNameProperty : Common.PropertyDefinitions.ImportFromCsvGeneratedObjectNameProperty
	{
		public static ImportFromCsvGeneratedObjectNameProperty Instance { get; } = new ImportFromCsvGeneratedObjectNameProperty();

		protected override Common.PropertyDefinitions.ImportFromCsvProperty ImportFromCsvProperty => PropertyDefinitions.ImportFromCsvProperty.Instance;

		protected ImportFromCsvGeneratedObjectNameProperty() => DefaultResolver = new LocalDefaultResolver();

		private class LocalDefaultResolver : IDefaultResolver
		{
			/// <summary>
			/// Always reports a resolved default, even when the owner is not a GridNode and the
			/// value stays null. The form part is cast to KBObjectPart to reach the owning object's
			/// name.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				GridNode gridNode = ObjectDesignerResolverHelper.GetOwnerNode<GridNode>(properties);
				if (gridNode != null)
					value = Common.PropertyDefinitions.ImportFromCsvGeneratedObjectNameProperty.GetDefaultValue(ResolverHelper.GetModel(properties), ((KBObjectPart)gridNode.FormDesignerPart).KBObject.Name, gridNode.InternalName);
				return true;
			}

			public string[] GetDependencies() => EmptyStringArray;
		}
	}
}
