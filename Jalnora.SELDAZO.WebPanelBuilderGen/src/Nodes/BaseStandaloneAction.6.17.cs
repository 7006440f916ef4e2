/*
 * Describes, through its attributes, the control, variables and event or subroutine methods that a
 * standalone action node adds to a generated web panel, and builds the form variables that back
 * the action. GetVariables picks from the parent node and action type whether to emit a VARCHAR or
 * BITMAP variable under VariableInternalId. It adds a standard Activity variable whenever security
 * is enabled. The nested resolver forwards activity log value lookups to ActivityLog, scoped to
 * the Action owner.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Main.UDM;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [ControlDef("ActionControl", ControlType_Enum.ActionVariable, ControlVisibilityType_Enum.InternalPrivate, "{InternalName}", true)]
    [VariableDef("Activity")]
    [MethodDef("UserSub", MethodType_Enum.Inline, MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalPrivate, "'E_{InternalName}'", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.InternalPrivate, "&{InternalName}_Action.Click", true)]
    [VariableDef("Action", VariableVisibilityType_Enum.InternalPrivate, "{InternalName}_Action", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Inline, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'")]
    [MethodDef("SetRowPosition", MethodType_Enum.Inline, MethodVisibilityType_Enum.InternalPrivate, "'E_SetRowPosition({InternalName})'", true)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
    {
        /// <summary>
        /// Every member delegates to LanviRa.Utils.ActivityLog; GetValues passes
        /// PropertiesOwner.Action so the offered values are those that apply to actions.
        /// </summary>
        public class ActivityLogDefaultItemsResolver : IValuesResolver
        {
            public bool GetNonExclusiveValuesSupported()
            {
                return LanviRa.Utils.ActivityLog.GetNonExclusiveValuesSupported();
            }

            public string GetNameFromValue(object value)
            {
                // The explicit cast throws InvalidCastException if the lookup returns a non-string
                // object.
                return (string)LanviRa.Utils.ActivityLog.GetNameFromValue(value);
            }

            public object GetValueFromName(string name)
            {
                return LanviRa.Utils.ActivityLog.GetValueFromName((string)name);
            }

            public System.Collections.Generic.IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                return LanviRa.Utils.ActivityLog.GetValues(properties, LanviRa.Utils.PropertiesOwner.Action);
            }
        }

        /// <summary>
        /// An iterator, so nothing runs until the result is enumerated; it yields zero, one or two
        /// variables. Example: a Text action directly under a layout, with security enabled, yields
        /// a VARCHAR variable followed by the Activity variable.
        /// </summary>
        public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart variablesPart)
        {
            // Inside an action group, a variable is produced only when the group lies within grid
            // columns, and the else-if chain below is skipped for every group.
            if (Parent is ActionGroupNode)
            {
                if (IsInsideParentType<GridColumnsNode>())
                {
                    Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
                    // A Type whose integer value is 0 is handled like Text and gets VARCHAR; any
                    // other type, Image for example, gets BITMAP.
                    variable.Type = Type == ActionTypeEnum.Text || (int)Type == 0 ? Jalnora.Genexus.Common.eDBType.VARCHAR : Jalnora.Genexus.Common.eDBType.BITMAP;
                    yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, VariableInternalId);
                }
            }
            else if (Type == ActionTypeEnum.Text)
            {
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
                variable.Type = Jalnora.Genexus.Common.eDBType.VARCHAR;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, VariableInternalId);
            }
            else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
            {
                Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
                variable.Type = Jalnora.Genexus.Common.eDBType.BITMAP;
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(variable, VariableInternalId);
            }

            // Checked apart from the branches above, so an action that yields no display variable
            // can still yield the Activity variable.
            if (HasSecurityEnabled)
            {
                Jalnora.Genexus.Common.Variable activityVariable = new Jalnora.Genexus.Common.Variable(variablesPart);
                // Parses the standard Activity type into the model and applies it to the new
                // variable, which is then named without its ampersand.
                DataType.ParseInto(variablesPart.Model, LanviRa.Utils.StandardVariables.Activity.Type, activityVariable);
                yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(activityVariable, LanviRa.Utils.StandardVariables.Activity.NameNoAmp);
            }
        }
    }
}
