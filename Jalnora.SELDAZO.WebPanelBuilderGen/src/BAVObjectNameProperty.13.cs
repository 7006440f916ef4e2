/*
 * Supplies a computed default for a string property through a nested resolver, and exposes one
 * shared instance that the static constructor creates. The resolver produces a value only when the
 * property bag is a PropertyManager whose owner is designer node attributes wrapping a
 * BusinessAnalysisViewNode. In every other case it reports that no default applies.
 */
using System;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Exceptions;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public partial class BAVObjectNameProperty : Property<String>
    {
        private class LocalDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Returns the shared empty array, so this default is declared as depending on no other
            /// property.
            /// </summary>
            public String[] GetDependencies()
            {
                return Property<String>.EmptyStringArray;
            }

            public Boolean GetDefaultValue(IPropertyBag properties, out Object value)
            {
                PropertyManager pm = properties as PropertyManager;

                if (pm != null && pm.Owner is BaseDesignerNodeAttributes)
                {
                    BusinessAnalysisViewNode webNode = ((BaseDesignerNodeAttributes)pm.Owner).Node as BusinessAnalysisViewNode;
                    if (webNode != null)
                    {
                        // The name structure's <ObjectName> keyword becomes the KB object's name
                        // followed by the parent grid's internal name: "Orders" and "Grid1" give
                        // "OrdersGrid1".
                        value = Strings.ReplaceKeyword(GlobalSettings.BusinessAnalysisComponentNameStructure,  "<ObjectName>", (String)(webNode.KBObject.Name + ((GridNode)webNode.Parent).InternalName));
                        return true;
                    }
                }

                // Null plus false tells the caller that no default could be computed.
                value = null;
                return false;
            }
        }

        public static BAVObjectNameProperty Instance
        {
            get { return ip; }
        }
    

        static BAVObjectNameProperty()
        {
            ip = new BAVObjectNameProperty();
        }

        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }
    }
}
