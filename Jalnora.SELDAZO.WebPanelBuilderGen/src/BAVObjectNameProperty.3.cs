/*
 * Supplies a single shared string property whose nested resolver computes a default name for
 * business analysis view nodes. The resolver walks from the property bag to its owner node, joins
 * the node's object name with its parent grid's internal name, and puts that into the model's
 * component naming template.
 */
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class BAVObjectNameProperty : Property<string>
	{
		public static BAVObjectNameProperty Instance { get; } = new BAVObjectNameProperty();
		public static PropDefinition PropertyDefinition => (PropDefinition)Instance.Definition;
		private class LocalDefaultResolver : IDefaultResolver
		{
			#region IResolver Members
			public string[] GetDependencies()
			{
				return EmptyStringArray;
			}

			/// <summary>
			/// Returns false with a null value when the bag isn't a PropertyManager, its owner
			/// isn't node attributes, or the node isn't a business analysis view.
			/// </summary>
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				PropertyManager propManager = properties as PropertyManager;
				if (propManager == null)
				{
					value = null;
					return false;
				}

				BaseDesignerNodeAttributes owner = propManager.Owner as BaseDesignerNodeAttributes;
				if (owner == null)
				{
					value = null;
					return false;
				}

				BusinessAnalysisViewNode node;
				if ((node = owner.Node as BusinessAnalysisViewNode) == null)
				{
					value = null;
					return false;
				}
				// For example, object "Orders" under grid "Grid1" gives "OrdersGrid1", which
				// replaces "<ObjectName>" in the template, so "BAV<ObjectName>" becomes
				// "BAVOrdersGrid1".
				string automanagedNaming = node.KBObject.Name + ((GridNode)node.Parent).InternalName;  
				value = Strings.ReplaceKeyword(
					GlobalSettings.GetBusinessAnalysisComponentNameStructure(ResolverHelper.GetModel(properties)), 
					"<ObjectName>", automanagedNaming);
				return true;
			}
			#endregion
		}
	}
}
