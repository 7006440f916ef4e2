/*
 * Generates code that applies design system options to a panel using a design system style without
 * a master page. Callers check RequiresSetOptionsCode first, since SetOptionsCode reads the
 * options object it requires, then define the variable from DefineOptionsCodeVariables so the
 * emitted loop compiles.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using LanviRa.Utils;
using System.Collections.Generic;
using System.Text;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.Common
{
    public static class DesignSystemManagement
    {
        public static bool RequiresSetOptionsCode(KBModel model, KBObjectReference styleReference, WebPanelReference masterPage)
        {
            // All three must hold: the KB design model has an options object, the style is a
            // DesignSystem, and the master page key is empty; a null masterPage also counts as
            // empty.
            if (PropertyDefinitions.GetDesignSystemOptionsObjectProperty.Instance.GetValue(model.KB.DesignModel) != null
                && styleReference?.Type == ObjClass.DesignSystem && EntityKey.IsNullOrEmpty(masterPage?.ObjKey))
            {
                return true;
            }
            return false;
        }

        public static void SetOptionsCode(StringBuilder sb, KBModel model)
        {
            // Used when used in a pop-up when no master page is setted.
            sb.AppendLine();
            sb.AppendLine("// Set design system options. Required when used in a pop up.");
            // Calls the options object by qualified name and passes each returned item's name and
            // value to DesignSystem.SetOption.
            sb.AppendLine("for " + StandardVariables.AttributeValueItem.Name + " in " + PropertyDefinitions.GetDesignSystemOptionsObjectProperty.Instance.GetValue(model.KB.DesignModel).GetFullQualifiedName(model) + "()");
            sb.AppendLine( "DesignSystem.SetOption(" + StandardVariables.AttributeValueItem_Name + ", " + StandardVariables.AttributeValueItem_Value + ")");
            sb.AppendLine("endfor");
        }

        public static IEnumerable<VariableDefinition> DefineOptionsCodeVariables()
        {
            // Yields the loop variable that SetOptionsCode uses.
            yield return StandardVariables.AttributeValueItem;
        }

    }
}
