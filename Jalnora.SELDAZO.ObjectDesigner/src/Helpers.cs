/*
 * Shared static helpers for the designer. They cache the web panel generator manager, set the
 * properties that mark objects as dynamic layouts or layout web panels, read ChildDefinition
 * attributes from node types, and test whether a node has an ancestor of a given type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public static class Helpers
    {
        private static IGeneratorManager wpgm;

        public static IGeneratorManager WebPanelGeneratorManager
        {
            get 
            {
                // The manager is looked up on first access and kept. If the lookup returns null,
                // it is retried on the next access.
                if (wpgm == null)
                {
                    wpgm = Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(Constants.WebPanelDesignerGeneratorGUID);
                }
                return wpgm;
            }
        }
        #region CommonHelpers

        /// <summary>
        /// Sets the flag that DynamicLayoutFinderHelper.GetDynamicLayouts(model, generator)
        /// searches for, turns off code generation and sets integrated security to none.
        /// </summary>
        public static void SetDynamicLayoutProperties(KBObject result)
        {
            result.SetPropertyValue("SELDAZOObjectDesigner_IsDesignerDynamicLayout", true);
            result.SetPropertyValue("GenerateObject", false);
            result.SetPropertyValue("IntegratedSecurityLevel", "SecurityNone");
        }

        /// <summary>
        /// Marks the panel as a layout with the given layout type. Like dynamic layouts, it is
        /// neither generated nor secured.
        /// </summary>
        public static void SetAsLayoutObject(WebPanel panel, Constants.LayoutType_Enum type)
        {
            panel.SetPropertyValue(global::SELDAZO.Packages.SELDAZOCommonProperties.PropertiesConstants.IsLayout,true);
            panel.SetPropertyValue("LanviRa_LayoutType", type);
            panel.SetPropertyValue("GenerateObject",false);
            panel.SetPropertyValue("IntegratedSecurityLevel", "SecurityNone");
        }

        #endregion

        internal static class NodesHelpers
        {
            //Returns list of all ChildDefinition attributes
            internal static IEnumerable<ChildDefinitionAttribute> GetChildDefinition(Type type)
            {
                IList<ChildDefinitionAttribute> attributesList = new List<ChildDefinitionAttribute>();
                // Passing true includes attributes inherited from base classes. The result is
                // collected into a list up front instead of being yielded.
                foreach (ChildDefinitionAttribute att in type.GetCustomAttributes(typeof(ChildDefinitionAttribute), true))
                {
                    attributesList.Add(att);
                }
                return attributesList;
            }
        }

        public static class CommonHelpers
        {
            /// <summary>
            /// Walks up the parent chain recursively and returns true at the first parent whose
            /// type is exactly TData, so a parent of a type derived from TData does not count. The
            /// node itself is not tested, and a node with no parent gives false.
            /// </summary>
            public static bool InsideParentType<TData>(BaseDesignerNode node) where TData : BaseDesignerNode
            {
                if (node.Parent == null) return false;
                if (node.Parent.GetType() == typeof(TData)) return true;
                else return InsideParentType<TData>(node.Parent);
            }
        }
    }
}
