/*
 * Extension methods that decide how a web form variable is shown and how generated code resets it.
 * The control type and the empty-item flag are resolved in the same order: explicit control info
 * carrying a control-type node wins, then the property on the BasedOn element.
 * AppendClearVariableCode builds on SupportsEmptyValue, which builds on both of them.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using System;
using System.Text;

namespace Jalnora.SELDAZO.Common
{
    public static class IVariableInWebFormHelpers
    {
        /// <summary>
        /// Duplicate IVariableInWebForm GetControlType() method.
        /// </summary>
        public static LanviRaControlType_Enum GetControlType(this IVariableInWebForm filter)
        {
            if (filter.ControlInfo != null && filter.ControlInfo.HasControlTypeNode)
            {
                return filter.ControlInfo.ControlType;
            }
            else if (filter.BasedOn != null)
            {
                return filter.BasedOn.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
            }
            else
            {
                // With neither control info nor BasedOn, the variable counts as a plain edit
                // control.
                return LanviRaControlType_Enum.Edit;
            }
        }

        /// <summary>
        /// Duplicate IVariableInWebForm HasEmptyItem() method but working with IVariableInWebForm
        /// </summary>
        public static bool HasEmptyItem(this IVariableInWebForm filter)
        {
            if (filter.ControlInfo != null && filter.ControlInfo.HasControlTypeNode)
            {
                return filter.ControlInfo.EmptyItem;
            }
            else if (filter.BasedOn != null)
            {
                return filter.BasedOn.GetPropertyValue<bool>("AddEmptyItem");
            }
            else
            {
                // Unlike GetControlType there is no default here. SupportsEmptyValue never reaches
                // this throw: without control info and BasedOn the control type is Edit, so the
                // list cases are skipped.
                throw new ApplicationException(Messages.BasedOnCannotBeEmpty);
            }
        }
        /// <summary>
        /// Duplicate IVariableInWebForm SupportsEmptyValue() method but working with IVariableInWebForm
        /// </summary>
        public static bool SupportsEmptyValue(this IVariableInWebForm filter)
        {
            switch (filter.GetControlType())
            {
                case LanviRaControlType_Enum.CheckBox:
                    // A check box always holds a value, so it has no empty state.
                    return false;
                case LanviRaControlType_Enum.ComboBox:
                case LanviRaControlType_Enum.DynamicComboBox:
                case LanviRaControlType_Enum.ListBox:
                case LanviRaControlType_Enum.DynamicListBox:
                case LanviRaControlType_Enum.DynamicComboBoxLanviRa:
                case LanviRaControlType_Enum.DynamicListBoxLanviRa:
                    // List-like controls accept an empty value only when they offer an empty item.
                    return filter.HasEmptyItem();
                default:
                    return true;
            }
        }


        /// <summary>
        /// Duplicate IVariableInWebForm AppendClearVariableCode() method but working with IVariableInWebForm
        /// </summary>
        /// <param name="variable"></param>
        /// <param name="sb"></param>
        public static void AppendClearVariableCode(this IVariableInWebForm variable, StringBuilder sb)
        {
            // The checks run in order and only the first that matches writes a line, so for a
            // boolean variable Active the output is "&Active = False". A variable that matches
            // none of them gets nothing appended.
            if (variable.GetEDBType() == eDBType.BOOLEAN)
            {
                sb.AppendLine("&" + variable.Name + " = False");
            }
            else if (variable.IsCollection)
            {
                sb.AppendLine("&" + variable.Name + ".Clear()");
            }
            else if (variable.SupportsEmptyValue())
            {
                sb.AppendLine("&" + variable.Name + ".SetEmpty()");
            }
        }

    }
}
