/*
 * Provides one shared string-valued property and a resolver for its default value. The resolver
 * reads the designer node behind a property bag. For a business analysis view node, it joins the
 * node's object name with its parent grid's internal name and places the result in the globally
 * configured naming structure.
 */
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class BAVObjectNameProperty : Property<string>
    {
        private static BAVObjectNameProperty ik;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static BAVObjectNameProperty()
        {
            // The static constructor sets the field before Instance or PropertyDefinition is first
            // read, so both return the same object.
            BAVObjectNameProperty.ik = new BAVObjectNameProperty();
        }

        public static BAVObjectNameProperty Instance
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return BAVObjectNameProperty.ik;
            }
        }

        public static PropDefinition PropertyDefinition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return BAVObjectNameProperty.Instance.Definition;
            }
        }

        private class LocalDefaultResolver : IDefaultResolver, IResolver
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string[] GetDependencies()
            {
                // The resolver declares no dependencies because the default comes from the node
                // alone, not from other property values.
                return Property<string>.EmptyStringArray;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                PropertyManager propertyManager = properties as PropertyManager;
                if (propertyManager != null)
                {
                    if (propertyManager.Owner is BaseDesignerNodeAttributes owner)
                    {
                        BusinessAnalysisViewNode node = owner.Node as BusinessAnalysisViewNode;
                        if (node != null)
                        {
                            // The node's parent must be a GridNode. For object name "Customer" and
                            // grid internal name "Grid1", this gives "CustomerGrid1".
                            string pattern = node.KBObject.Name + ((GridNode) node.Parent).InternalName;
                            // The joined name is passed in for the "<ObjectName>" keyword of the
                            // configured structure.
                            value = Strings.ReplaceKeyword(GlobalSettings.BusinessAnalysisComponentNameStructure, "<ObjectName>", pattern);
                            return true;
                        }
                    }
                }
                // Any other bag, owner or node type returns false with a null value, so no default
                // is supplied.
                value = null;
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public LocalDefaultResolver()
            {
            }
        }
    }
}
