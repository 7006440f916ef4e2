/*
 * Declares, through attributes on a partial action-node class, a control, variables and event or
 * subroutine templates keyed by {InternalName}, and yields the form variables the node needs.
 * GetFormVariables is an iterator, so its checks on parent, action type and security run only as
 * the caller enumerates the result. It yields at most two variables: one holding the action's
 * value and one for the activity.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.UI.Framework.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using LanviRa.Utils;

using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The {InternalName} placeholder in each template stands for the node's internal name;
	// ConfirmNo and UserSub differ from the other methods by using WhenMethodHasCode and false.
	[ControlDef("ActionControl", ControlType_Enum.PushButtonChangePictureAndCaption,
	   ControlVisibilityType_Enum.WhenPropertyPresent, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.WhenPropertyPresent, "{InternalName}_Action", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ControlEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WhenPropertyPresent, "&{InternalName}_Action.Click", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserSubroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WhenMethodHasCode, "'U_ConfirmNo({InternalName})'", false)]
    [VariableDef("Activity")]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SetRowPosition", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserSubroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WhenPropertyPresent, "'E_SetRowPosition({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.ControlEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WhenPropertyPresent, "'E_{InternalName}'", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserSubroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.WhenMethodHasCode, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Variables

        #region Variables Generation

        // Children of a ComboNode get no value variable; any value variable is named by
        // VariableInternalId.
        public IEnumerable<FormVariable> GetFormVariables(VariablesPart variablesPart)
		{
			if (!(this.Parent is ComboNode))
			{
                if (this.Type == ActionTypeEnum.Text && !(this.Parent is ComboNode))
                {
                    // Text actions hold their value in a VARCHAR variable.
                    Variable variable = new Variable(variablesPart);
                    variable.Type = eDBType.VARCHAR;
                    yield return new FormVariable(variable, this.VariableInternalId);
                }
                else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
                {
                    // Reached for Image actions in a grid column, or for any non-Text action under
                    // a LayoutContentNode, since && binds tighter than ||.
                    Variable variable = new Variable(variablesPart);
                    variable.Type = eDBType.BITMAP;
                    yield return new FormVariable(variable, this.VariableInternalId);
                }
			}

            // This check is independent of the branches above, so a secured text action yields two
            // variables.
            if (this.HasSecurityEnabled)
			{
				Variable variable = new Variable(variablesPart);
				// The type is parsed from the standard Activity type against the model rather than
				// set as a fixed eDBType.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variable);
				yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
        }
		#endregion Variables Generation
		#endregion Variables
	}
}
