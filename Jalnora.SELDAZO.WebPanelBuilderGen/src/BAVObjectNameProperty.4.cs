/*
 * Defines a string property whose default value names a business-analysis component from its
 * knowledge-base object and grid, reached through one shared instance and its definition.
 */
using Jalnora.SELDAZO.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public class BAVObjectNameProperty : LanviRa.Utils.Property<string>
    {
        #region Private Classses
        private class LocalDefaultResolver : Jalnora.Common.Properties.IDefaultResolver, Jalnora.Common.Properties.IResolver
        {
            public string[] GetDependencies()
            {
                return LanviRa.Utils.Property<string>.EmptyStringArray;
            }

            /// <summary>
            /// Supplies a default only when the bag is a PropertyManager owned by designer-node
            /// attributes whose node is a BusinessAnalysisViewNode; otherwise it returns false and
            /// leaves value null.
            /// </summary>
            public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out object value)
            {
                value = null;
                if (properties is Jalnora.Common.Properties.PropertyManager &&
                    ((Jalnora.Common.Properties.PropertyManager)properties).Owner is Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNodeAttributes)
                {
                    Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BusinessAnalysisViewNode bavNode = ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNodeAttributes)((Jalnora.Common.Properties.PropertyManager)properties).Owner).Node as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BusinessAnalysisViewNode;

                    if (bavNode != null)
                    {
                        // Joins the object name and the parent grid's internal name with no
                        // separator, so Customer and Grid1 give CustomerGrid1; the parent is cast
                        // directly to GridNode.
                        string valueStr = bavNode.KBObject.Name + ((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridNode)bavNode.Parent).InternalName;
                        // The joined name replaces the <ObjectName> keyword in the component name
                        // structure configured for the model.
                        value = LanviRa.Utils.Strings.ReplaceKeyword(GlobalSettings.GetBusinessAnalysisComponentNameStructure((Jalnora.Architecture.Common.Objects.KBModel)Jalnora.Genexus.Common.Resolvers.ResolverHelper.GetModel(properties)), "<ObjectName>", valueStr);
                        return true;
                    }
                }
                return false;
            }
        }
        #endregion

        /// <summary>
        /// Created once when the type loads, so Instance and PropertyDefinition refer to the same
        /// object.
        /// </summary>
        private static readonly BAVObjectNameProperty instance = new BAVObjectNameProperty();

        public static BAVObjectNameProperty Instance { get { return instance; } }
        public static Jalnora.Common.Properties.PropDefinition PropertyDefinition { get { return Instance.Definition; } }
    }
}
