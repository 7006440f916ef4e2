/*
 * Builds the form variables that a standalone action contributes, choosing the variable's type
 * from the action's parent node and action type. A second variable is added when security is
 * enabled.
 */
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.UserSub, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.None, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.EventPrivate, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Procedure, MethodVisibilityType_Enum.UserSub, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.EventPrivate, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Procedure, MethodVisibilityType_Enum.EventPrivate, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Procedure, MethodVisibilityType_Enum.UserSub, "'U_ConfirmNo({InternalName})'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Lazily yields between zero and two variables. Node properties are read only when the
		/// sequence is enumerated, not when the method is called.
		/// </summary>
		private IEnumerable<FormVariable> VariablesFromLayoutContent(VariablesPart varPart)
		{
			Variable variable;
			if (!(base.Parent is ActionGroupNode))
			{
				if (this.Type == ActionTypeEnum.Text)
				{
					variable = new Variable(varPart);
					variable.Type = eDBType.VARCHAR;
					yield return new FormVariable(variable, this.VariableInternalId);
				}
				else if ((this.Type == ActionTypeEnum.Image && base.Parent is GridColumnsNode) || base.Parent is LayoutContentNode)
				{
					// Because && binds tighter than ||, a LayoutContentNode parent takes this
					// branch for any non-text type, including None. An Image action takes it under
					// a GridColumnsNode parent.
					variable = new Variable(varPart);
					variable.Type = eDBType.BITMAP;
					yield return new FormVariable(variable, this.VariableInternalId);
				}
			}
			else if (this.IsInsideParentType<GridColumnsNode>())
			{
				variable = new Variable(varPart);
				// Unlike the direct-parent branch above, None is typed like Text here. Every other
				// type becomes a bitmap.
				variable.Type = (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.None) ? eDBType.VARCHAR : eDBType.BITMAP;
				yield return new FormVariable(variable, this.VariableInternalId);
			}
			// This check is independent of the branches above. An action can therefore yield its
			// own variable plus the activity variable, or only the activity variable.
			if (this.HasSecurityEnabled)
			{
				variable = new Variable(varPart);
				Jalnora.Genexus.Common.Types.DataType.ParseInto(varPart.Model, StandardVariables.Activity.Type, variable);
				yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}
