/*
 * Supplies the default for a string property naming a business analysis view's generated object,
 * exposed through one static instance and its definition. The nested resolver builds that name
 * from the designer node owning the property bag, and reports no default when that owner is not
 * such a view.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class BAVObjectNameProperty : Property<string>
    {
        private static BAVObjectNameProperty instance;

        public static BAVObjectNameProperty Instance { get { return instance; } }
        static BAVObjectNameProperty() { instance = new BAVObjectNameProperty(); }

        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

        private class LocalDefaultResolver : IDefaultResolver
        {
            public string[] GetDependencies() { return Property<string>.EmptyStringArray; }
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                PropertyManager propMgr = properties as PropertyManager;
                // Returning false with a null value means no default whenever the bag is not a
                // PropertyManager owned by designer node attributes.
                if (propMgr == null || !(propMgr.Owner is BaseDesignerNodeAttributes))
                {
                    value = null;
                    return false;
                }

                BusinessAnalysisViewNode baView = ((BaseDesignerNodeAttributes)propMgr.Owner).Node as BusinessAnalysisViewNode;
                if (baView == null)
                {
                    value = null;
                    return false;
                }

                // The view's parent is cast to GridNode unchecked, so any other parent throws;
                // e.g. object Customers and grid Grid1 give CustomersGrid1.
                string gridName = baView.KBObject.Name + ((GridNode)baView.Parent).InternalName;
                // The grid name is passed as the replacement for the <ObjectName> keyword in the
                // global naming structure.
                value = Strings.ReplaceKeyword(GlobalSettings.BusinessAnalysisComponentNameStructure, "<ObjectName>", gridName);
                return true;
            }
        }
    }
}
