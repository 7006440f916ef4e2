/*
 * Yields the form variables a standalone action needs: one value variable whose type depends on
 * the action type and where the node sits, plus an activity variable when security is set. The
 * class attributes give name templates built from {InternalName} for the action's control, events,
 * subroutines and variables.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.ActionGroup, ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region IVariablesGenerator Members

		public IEnumerable<FormVariable> GetDeclVariables(VariablesPart varPart)
		{
			// Inside an action group, a variable is yielded only when a grid-columns node is also
			// an ancestor. Text and button actions get VARCHAR and all other types get BLOB, so an
			// image action there yields BLOB.
			if (Parent is ActionGroupNode)
			{
				if (IsInsideParentType<GridColumnsNode>())
				{
					Variable variable = new Variable(varPart);
					variable.Type = Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Button ? eDBType.VARCHAR : eDBType.BLOB;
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
				// Reached for an image directly under grid columns, or for any non-text action
				// under layout content, since text is matched first.
				Variable variable = new Variable(varPart);
				variable.Type = eDBType.BLOB;
				yield return new FormVariable(variable, VariableInternalId);
			}

			// This check is separate from the branches above, so a secured action can yield two
			// variables, or only this one.
			if (Security)
			{
				Variable actionVariable = new Variable(varPart);

				// The type comes from parsing the standard activity type into the new variable
				// rather than from a fixed type value.
				DataType.ParseInto(varPart.Model, StandardVariables.Activity.Type, actionVariable);

				yield return new FormVariable(actionVariable, StandardVariables.Activity.NameNoAmp);
			}
		}

		#endregion
	}
}
