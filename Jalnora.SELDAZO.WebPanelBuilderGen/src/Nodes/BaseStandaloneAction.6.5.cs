/*
 * Declares part of an abstract action node for a web panel designer, whose attributes give name
 * templates, built from the node's internal name, for its control, events, subroutines and
 * variables. A nested resolver hands the property system its activity log choices by passing each
 * call to ActivityLog. GetFormVariables lazily yields the form variables the node needs, choosing
 * a character or image variable from the node's type and parent, plus a shared activity variable
 * when security is enabled.
 */
using System;
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each template's {InternalName} placeholder is filled with the node's internal name, so a
	// node named Save gets a variable Save_Action and a click event &Save_Action.Click.
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ActionControl", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.None, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Protected, "{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ClickEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.StandardEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Activity")]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("Action", Jalnora.SELDAZO.ObjectDesigner.Generator.VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ConfirmNo", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserSub, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SetRowPosition", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserSub, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.StandardEvent, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Protected, "'E_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("UserSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserSub, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.Common.Properties.IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty
	{
		// Every member passes its call straight to ActivityLog, so the values offered here are the
		// ones ActivityLog defines.
		public class ActivityLogDefaultItemsResolver : Jalnora.Common.Properties.IValuesResolver, Jalnora.Common.Properties.IResolver
		{
			public bool GetNonExclusiveValuesSupported()
			{
				return LanviRa.Utils.ActivityLog.GetNonExclusiveValuesSupported();
			}
			public string GetNameFromValue(object value)
			{
				return (string)(LanviRa.Utils.ActivityLog.GetNameFromValue(value));
			}
			public object GetValueFromName(string name)
			{
				return LanviRa.Utils.ActivityLog.GetValueFromName((string)(name));
			}
			public System.Collections.Generic.IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(Jalnora.Common.Properties.IPropertyBag properties)
			{
				// The property bag argument is not read; the list always comes from ActivityLog
				// for the web panel owner.
				return LanviRa.Utils.ActivityLog.GetValues(LanviRa.Utils.PropertiesOwner.WebPanel);
			}
		}

		// Being an iterator, this runs only when enumerated, and it yields zero, one or two
		// variables. At most one comes from the type and parent checks and is keyed by
		// VariableInternalId. An activity variable may follow.
		public System.Collections.Generic.IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetFormVariables(VariablesPart varPart)
		{
			// Inside an action group, a variable is made only when the node also sits somewhere
			// under a grid column set. Otherwise nothing is yielded for the action itself.
			if (this.Parent is ActionGroupNode)
			{
				if (this.IsInsideParentType<GridColumnsNode>())
				{
					Jalnora.Genexus.Common.Variable actionVariable = new Jalnora.Genexus.Common.Variable(varPart);
					// Text and button actions show a caption, so they get a VARCHAR variable;
					// every other type gets an image BITMAP.
					actionVariable.Type = (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.Button) ? eDBType.VARCHAR : eDBType.BITMAP;
					yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(actionVariable, this.VariableInternalId);
				}
			}
			else if (this.Type == ActionTypeEnum.Text)
			{
				Jalnora.Genexus.Common.Variable actionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				actionVariable.Type = eDBType.VARCHAR;
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(actionVariable, this.VariableInternalId);
			}
			else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
			{
				// A Text action was caught by the branch above, so this branch covers an Image
				// under a grid column node and any other type directly under layout content. For
				// example, a Button with a GridColumnsNode parent yields no action variable.
				Jalnora.Genexus.Common.Variable actionVariable = new Jalnora.Genexus.Common.Variable(varPart);
				actionVariable.Type = eDBType.BITMAP;
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(actionVariable, this.VariableInternalId);
			}

			// This check runs whichever action branch was taken. The variable takes its definition
			// from the model's standard Activity variable and is keyed by that variable's name,
			// not by this node's id.
			if (this.HasSecurityEnabled)
			{
				Jalnora.Genexus.Common.Variable activityVariable = new Jalnora.Genexus.Common.Variable(varPart);
				LanviRa.Utils.StandardVariables.SetVariableDefinition(varPart.Model, LanviRa.Utils.StandardVariables.Activity.Name, activityVariable);
				yield return new Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable(activityVariable, LanviRa.Utils.StandardVariables.Activity.Name);
			}
		}
	}
}
