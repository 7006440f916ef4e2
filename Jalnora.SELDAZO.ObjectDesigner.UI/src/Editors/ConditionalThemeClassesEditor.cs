/*
 * Supplies the data a conditional theme classes property editor needs, taken from the designer
 * node that owns the edited property. Both overrides continue only when context.Instance is a
 * BaseDesignerNodeAttributes wrapper. Otherwise GetAvailableClasses throws a
 * FormDesignerUIException and GetStyleObject returns null.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    internal class ConditionalThemeClassesEditor : global::SELDAZO.Packages.Editors.UI.ConditionalThemeClassesAbstractEditor
    {
        protected override string[] GetAvailableClasses(ITypeDescriptorContext context)
        {
            if (context.Instance is BaseDesignerNodeAttributes)
            {
                BaseDesignerNode node = ((BaseDesignerNodeAttributes)context.Instance).Node;
                // The node itself decides which classes are offered. A node without this interface
                // has no list, so editing is stopped with an exception.
                if (node is IGetAvailableConditionalColumnClasses)
                {
                    return (node as IGetAvailableConditionalColumnClasses).GetAvailableClasses();
                }
                else
                {
                    throw new FormDesignerUIException(string.Format(LanviRa.Resources.Messages.NodeDoesNotImplementIGetDefaultSemanticDateRangeSetCollection, node.InternalName));
                }
            }
            else
            {
                throw new FormDesignerUIException(LanviRa.Resources.Messages.SemanticDateSetPropertyNotInNodeContainer);
            }
        }

        public override LanviRa.Utils.StyleObject GetStyleObject(ITypeDescriptorContext context)
        {
            if (context.Instance is BaseDesignerNodeAttributes)
            {
                BaseDesignerNode designerNode = ((BaseDesignerNodeAttributes)context.Instance).Node;
                // The theme comes from the owning object's "Theme" property and is resolved in the
                // node's model to build the style object.
                ThemeWebReference theme = designerNode.FormDesignerPart.KBObject.GetPropertyValue<ThemeWebReference>("Theme");
                return new StyleObject(theme.GetKBObject(designerNode.Model));
            }
            return null;
        }
    }
}
