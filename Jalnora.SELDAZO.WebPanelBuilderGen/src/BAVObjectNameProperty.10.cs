/*
 * Supplies a single shared string property whose default value comes from the designer node that
 * owns the property bag. The nested resolver gives a default only when the bag is a
 * PropertyManager whose owner is a BaseDesignerNodeAttributes wrapping a BusinessAnalysisViewNode.
 * In that case it fills the "<ObjectName>" keyword of the global name structure with the object
 * name followed by the parent grid's internal name. Any other bag gets no default.
 */
using System;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;


namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class BAVObjectNameProperty : LanviRa.Utils.Property<String>
    {
        private static BAVObjectNameProperty instance;

        /// <summary>
        /// The static constructor runs before the first use of the class, so Instance is never null
        /// once read.
        /// </summary>
        static BAVObjectNameProperty()
        {
            instance = new BAVObjectNameProperty();
        }

        private class LocalDefaultResolver : IDefaultResolver
        {
            public string[] GetDependencies()
            {
                return EmptyStringArray;
            }
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                PropertyManager pm;
                if ((pm = properties as PropertyManager) != null && pm.Owner is BaseDesignerNodeAttributes)
                {
                    BusinessAnalysisViewNode bavNode = ((BaseDesignerNodeAttributes)pm.Owner).Node as BusinessAnalysisViewNode;
                    if (bavNode != null)
                    {
                        string nameStructure = GlobalSettings.BusinessAnalysisComponentNameStructure;

                        // For example, object name "Orders" and grid internal name "Grid1" replace
                        // "<ObjectName>" with "OrdersGrid1". The parent is cast directly, so a
                        // parent that is not a GridNode throws InvalidCastException.
                        nameStructure = Strings.ReplaceKeyword(nameStructure, "<ObjectName>", bavNode.KBObject.Name + ((GridNode)bavNode.Parent).InternalName)
;

                        value = nameStructure;
                        return true;
                    }
                }
                // The out value must be set on every path, and returning false tells the caller no
                // default applies.
                value = null;
                return false;
            }
        }
        public static BAVObjectNameProperty Instance
        {
            get { return instance;}
        }

        public static PropDefinition PropertyDefinition
        {
            get { return Instance.Definition; }
        }
    }
}
