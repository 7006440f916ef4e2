/*
 * Supplies a string property, reached through one shared static instance, whose default name is
 * derived from the designer node that owns the property bag. The nested resolver produces a value
 * only when the bag is a PropertyManager owned by designer node attributes wrapping a
 * BusinessAnalysisViewNode, and reports no default otherwise.
 */
using LanviRa.Utils;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	public class BAVObjectNameProperty : Property<string>
	{
		private static readonly BAVObjectNameProperty MySingleton = new BAVObjectNameProperty();

		public static BAVObjectNameProperty Instance { get { return MySingleton; } }
		public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

		private class LocalDefaultResolver : IDefaultResolver
		{
			public string[] GetDependencies()
			{
				// The default reads no other properties, so no dependencies are declared.
				return EmptyStringArray;
			}

			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{

				PropertyManager pm;
				BusinessAnalysisViewNode viewNode;
				if ((pm = properties as PropertyManager) == null)
				{
					value = null;
					return false;
				}
				if (!(pm.Owner is BaseDesignerNodeAttributes))
				{
					value = null;
					return false;
				}
				if ((viewNode = (pm.Owner as BaseDesignerNodeAttributes).Node as BusinessAnalysisViewNode) == null)
				{
					value = null;
					return false;
				}
                else
                {
                    // For example, object name "Customers" with grid internal name "Grid1" gives
                    // "CustomersGrid1". That string then replaces "<ObjectName>" in the global
                    // name structure.
                    string basePartName = viewNode.KBObject.Name + ((GridNode)viewNode.Parent).InternalName;
                    value = Strings.ReplaceKeyword(GlobalSettings.BusinessAnalysisComponentNameStructure,
                        "<ObjectName>", 
                        basePartName);
                    return true;
                }
			}
		}
	}
}
