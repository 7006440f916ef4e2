/*
 * A singleton string property whose nested resolver builds a default name for a business analysis
 * view node by filling a model-wide name template. The single instance comes from a static field,
 * and PropertyDefinition exposes that instance's Definition.
 */
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class BAVObjectNameProperty : LanviRa.Utils.Property<string>
	{
		/// <summary>
		/// Created once during type initialization, so Instance always returns this same object.
		/// </summary>
		private static readonly BAVObjectNameProperty instance = new BAVObjectNameProperty();

		public static BAVObjectNameProperty Instance
		{
			get { return instance; }
		}

		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition
		{
			get { return Instance.Definition; }
		}

		private class LocalDefaultResolver : Jalnora.Common.Properties.IDefaultResolver
		{
			public string[] GetDependencies()
			{
				// Declares no other properties that this default depends on.
				return LanviRa.Utils.Property<string>.EmptyStringArray;
			}

			/// <summary>
			/// Yields null and false when the bag is not a PropertyManager, its owner is not
			/// designer node attributes, or the node is not a BusinessAnalysisViewNode; otherwise
			/// it sets the value and returns true.
			/// </summary>
			public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out object value)
			{
				Jalnora.Common.Properties.PropertyManager propertyManager = properties as Jalnora.Common.Properties.PropertyManager;
				if (propertyManager == null)
				{
					value = null;
					return false;
				}
				if (propertyManager.Owner is Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNodeAttributes)
				{
					Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BusinessAnalysisViewNode BAVNode = ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNodeAttributes)propertyManager.Owner).Node as Nodes.BusinessAnalysisViewNode;
					if (BAVNode == null)
					{
						value = null;
						return false;
					}
					string bavComponentNameStructure = Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetBusinessAnalysisComponentNameStructure(Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties));
					// Example: object "Customer" under a parent with InternalName "Grid1" gives
					// "CustomerGrid1", which replaces the <ObjectName> keyword in the template.
					string viewListName = BAVNode.KBObject.Name + BAVNode.Parent.InternalName;
					value = LanviRa.Utils.Strings.ReplaceKeyword(bavComponentNameStructure, "<ObjectName>", viewListName);

					return true;
				}
				value = null;
				return false;
			}

			public LocalDefaultResolver()
			{ }
		}

	}

}
