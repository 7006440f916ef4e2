/*
 * Computes a default name for a business analysis view object from the owning designer node. The
 * nested resolver walks from the property bag to its owner attributes, then to the node and its
 * parent grid, and returns false at the first step whose type does not match. The static Instance
 * holds one shared property object, and PropertyDefinition reads its definition.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Editors.UI;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class BAVObjectNameProperty : Property<string>
    {
        private class LocalDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Declares no dependencies, so the default is not tied to changes in other properties.
            /// </summary>
            public string[] GetDependencies()
            {
                return EmptyStringArray;
            }

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                value = null;

                PropertyManager propertyManager = properties as PropertyManager;
                if (propertyManager == null)
                    return false;

                BaseDesignerNodeAttributes attributes = propertyManager.Owner as BaseDesignerNodeAttributes;
                if (attributes == null)
                    return false;

                BusinessAnalysisViewNode node = attributes.Node as BusinessAnalysisViewNode;
                if (node == null)
                    return false;

                // The parent must be a GridNode, or the cast throws; for example, object
                // "Customer" with grid "Grid1" gives "CustomerGrid1".
                string objectName = node.KBObject.Name + ((GridNode)node.Parent).InternalName;
                // The combined name replaces the "<ObjectName>" keyword in the global naming
                // structure, and true marks the value as resolved.
                value = Strings.ReplaceKeyword(GlobalSettings.BusinessAnalysisComponentNameStructure, "<ObjectName>", objectName);
                return true;
            }
        }
        public static BAVObjectNameProperty Instance { get; } = new BAVObjectNameProperty();
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }
    }
}
