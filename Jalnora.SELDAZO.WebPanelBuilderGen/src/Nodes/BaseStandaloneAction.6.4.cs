/*
 * Yields the form variables a standalone action adds to its web panel. There is at most one action
 * variable, typed as text or image from the action's type and its place in the node tree. An
 * Activity variable is added when security is enabled. The class attributes name the generated
 * members from templates built on {InternalName}.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System.Collections.Generic;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
    [VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
    [ControlDef("ActionControl", ControlType_Enum.SubControl, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
    [MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
    [MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
    public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
    {
        /// <summary>
        /// This is a lazy iterator, so none of these checks run until the caller enumerates the
        /// result. It yields zero, one or two variables.
        /// </summary>
        private IEnumerable<FormVariable> AddedActionVariables(KBObjectPart varPart)
        {
            if (Parent is ActionGroupNode)
            {
                // In an action group, only a group nested somewhere under grid columns gets an
                // action variable. Otherwise only the Activity variable below can follow.
                if (IsInsideParentType<GridColumnsNode>())
                {
                    Variable variable = new Variable(varPart);
                    // An unset type, default(ActionTypeEnum), counts as text and gives VARCHAR.
                    // Any other type gives BITMAP.
                    variable.Type = Type == ActionTypeEnum.Text || Type == default(ActionTypeEnum) ? eDBType.VARCHAR : eDBType.BITMAP;
                    yield return new FormVariable(variable, VariableInternalId);
                }
            }
            else if (Type == ActionTypeEnum.Text)
            {
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.VARCHAR;
                yield return new FormVariable(variable, VariableInternalId);
            }
            else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
            {
                // This is reached for an image action directly under grid columns, or for any
                // non-text action directly under layout content, because && binds before ||.
                Variable variable = new Variable(varPart);
                variable.Type = eDBType.BITMAP;
                yield return new FormVariable(variable, VariableInternalId);
            }
            // This check runs apart from the branches above, so a secured action can yield its
            // Activity variable with or without an action variable.
            if (HasSecurityEnabled)
            {
                Variable activityVariable = new Variable(varPart);
                // The variable's type is parsed from the type text of the standard Activity
                // definition.
                DataType.ParseInto(varPart.Model, StandardVariables.Activity.Type, activityVariable);
                yield return new FormVariable(activityVariable, StandardVariables.Activity.NameNoAmp);
            }
        }
    }
}
