/*
 * Declares a string property with one shared instance, and a default resolver that builds the
 * property's default name from the business-analysis-view node whose attributes own the property
 * bag.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Utils.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class BAVObjectNameProperty : Property<string>
	{
		public static BAVObjectNameProperty Instance { get; private set; }
		public static PropDefinition PropertyDefinition => (PropDefinition)Instance.Definition;

		static BAVObjectNameProperty()
		{
			// The static constructor sets Instance before any static member is read, so
			// PropertyDefinition can use Instance.Definition directly.
			Instance = new BAVObjectNameProperty();
		}

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				return EmptyStringArray;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				PropertyManager propertyManager;
				propertyManager = properties as PropertyManager;
				BusinessAnalysisViewNode currentTable;
				// Returns false with a null value unless the bag is a PropertyManager whose owner
				// is a BaseDesignerNodeAttributes wrapping a BusinessAnalysisViewNode.
				if (propertyManager == null || !(propertyManager.Owner is BaseDesignerNodeAttributes) || (currentTable = ((BaseDesignerNodeAttributes)propertyManager.Owner).Node as BusinessAnalysisViewNode) == null)
				{
					value = null;
					return false;
				}

				// For example, object name Sales and parent internal name Grid give SalesGrid,
				// which then replaces the <ObjectName> keyword in the model's component-name
				// structure.
				string defaultName = currentTable.KBObject.Name + currentTable.Parent.InternalName;
				value = Strings.ReplaceKeyword(GlobalSettings.GetBusinessAnalysisComponentNameStructure(ResolverHelper.GetModel(properties)), "<ObjectName>", defaultName);
				return true;
			}
		}
	}
}
