/*
 * Supplies generated form variables and method code for a standalone action node in a web panel.
 * GenerateVariables chooses a CHARACTER or BOOLEAN variable from the action's type and parent
 * node, and adds an Activity variable when security is enabled. GetMethodBody fills in only the
 * "UserSub" macro, writing lines that copy the selected grid key variables into SDT fields or
 * plain variables. The class attributes declare the events, subroutines, variables and control
 * that the generator expects this node to have.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Language.Serialization;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.UC.ProjectTreeView;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Design;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Editor;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Types;
using LanviRa.Utils;
using Jalnora.SELDAZO.ObjectDesigner.UI.Dialogs;
using Jalnora.Architecture.UI.Framework.UC;
using Jalnora.SELDAZO.Common.UI.Dialogs;
using Jalnora.Common.Collections;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[ControlDef("ActionControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract class BaseStandaloneAction: NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		IEnumerable<FormVariable> IVariablesGenerator.GenerateVariables(WebVariablesPart variablesPart)
		{
			if (this.Parent is ActionGroupNode)
			{
				// Inside an action group, a variable is produced only when the node sits under a
				// GridColumnsNode. A Text or unset (0) type gives CHARACTER and any other type
				// gives BOOLEAN.
				if (this.IsInsideParentType<GridColumnsNode>())
				{
					Variable variable = new Variable(variablesPart);
					variable.Type = (Type == ActionTypeEnum.Text || Type == 0) ? eDBType.CHARACTER : eDBType.BOOLEAN;
					yield return new FormVariable(variable, VariableInternalId);
				}
			}
			else if (Type == ActionTypeEnum.Text)
			{
				Variable variable = new Variable(variablesPart);
				variable.Type = eDBType.CHARACTER;
				yield return new FormVariable(variable, VariableInternalId);
			}
			else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
			{
				{
					// A LayoutContentNode parent gets a BOOLEAN variable whatever the type, but an
					// Image action gets one only directly under grid columns.
					Variable variable = new Variable(variablesPart);
					variable.Type = eDBType.BOOLEAN;
					yield return new FormVariable(variable, VariableInternalId);
				}
			}
			// This check is independent of the branches above, so a secured action can yield two
			// variables.
			if (HasSecurityEnabled)
			{
				Variable variable = new Variable(variablesPart);
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variable);
				yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
		}

		private IEnumerable<SDTVariableNode> getSDTList(IEnumerable<IGridAttributeNode> gridAttributes)
		{            
			// Keeps grid SDT members marked as selected keys. The type test before Cast ensures
			// only concrete SDTVariableNode instances reach the cast.
			return gridAttributes.OfType<IGridSDTVariableNode>().Where(item => item.IsSelectedKey() && item is SDTVariableNode).Cast<SDTVariableNode>();
		}

		private IEnumerable<IGridVariableNode> getVariableList(IEnumerable<IGridAttributeNode> gridAttributes)
		{
			return gridAttributes.OfType<IGridVariableNode>().Where(item => item.IsSelectedKey());
		}

		string IMethodsGenerator.GetMethodBody(PartMethodInstance method, IMethodParser parser, int indentSize)
		{
			string body = "";
			string macroToReplace = "";
			switch (method.MacroName)
			{
				case "UserSub":
					macroToReplace = "{HIDDENVARS}";
					// Each selected SDT key becomes one indented line. For example, SDT "Items",
					// field "Id" and key "KeyId" give "&Items.CurrentItem.Id= &KeyId", with no
					// space before the "=".
					foreach (string line in getSDTList(this.getComposedGridAttributes()).Select(item =>
						string.Concat("&", item.GetVariableSDT(), ".CurrentItem.", item.Field,
						"= &", item.GridKeyVariableName)))
					{
						body += new string(' ', indentSize) + line + Environment.NewLine;
					}
					// Plain variable keys come after all SDT lines, for example "&Code =
					// &KeyCode".
					foreach (string line in getVariableList(this.getComposedGridAttributes()).Select(item =>
						string.Concat("&", item.GetEffectiveVariableName(), " = &", item.GridKeyVariableName)))
					{
						body += new string(' ', indentSize) + line + Environment.NewLine;
					}
					break;
			}
			// For UserSub, any "{HIDDENVARS}" text in the generated lines is removed before the
			// body is returned.
			return body.Replace(macroToReplace, "");
		}

	}
}
