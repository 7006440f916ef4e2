/*
 * Narrows the enum choices a property grid offers for a disable-type setting. When the edited node
 * sits under an ActionsNode, every enum value is offered. Anywhere else, the list holds only
 * Disable.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.TypeConverters
{
    public class DisableTypeEnumConverter : EnumConverter
    {
        public DisableTypeEnumConverter(System.Type type)
            : base(type)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            TypeConverter.StandardValuesCollection standardValues = base.GetStandardValues(context);
            Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNodeAttributes baseDesignerNodeAttributes = context.Instance as Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNodeAttributes;
            // context.Instance is read as designer node attributes, and the check looks only at
            // the immediate parent of its node.
            return baseDesignerNodeAttributes.Node.Parent is ActionsNode ? standardValues : new TypeConverter.StandardValuesCollection((ICollection) new List<BaseStandaloneAction.DisableTypeEnum>()
            {
                BaseStandaloneAction.DisableTypeEnum.Disable
            });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            // Returning true makes the list exclusive, so the editor accepts only the listed
            // values and no free text.
            return true;
        }
    }
}
