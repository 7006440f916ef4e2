/*
 * Describes an abstract action node that is shown as its own control, via class attributes and
 * generated form variables. Its form variables depend on where it sits in the tree and on its
 * action type. When security is on, it also gets an Activity variable. It reports a variables name
 * only when placed under grid columns, and accepts the mobile positioning property only when
 * generating for mobile.
 */
using System;
using System.Collections.Generic;
using Artech.Udm.Framework;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Collections;
using Artech.Common.Collections;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each attribute pairs a definition name with a template holding {InternalName}, so every
	/// generated control, event, subroutine and variable name follows the node's internal name.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Image, ControlVisibilityType_Enum.BaseCls, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.BaseCls, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.BaseCls, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Branch, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.BaseCls, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.BaseCls, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Branch, "'U_{InternalName}'", false)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		string IVariablesGenerator.VariablesInternalName
		{
			get
			{
				// Any GridColumnsNode ancestor counts, not only the direct parent; elsewhere the
				// name is an empty string.
				if (this.IsInsideParentType<GridColumnsNode>())
					return this.VariableInternalId;
				else
					return string.Empty;
			}
		}

		bool INodeValidProperty.IsValidProperty(IProperty p)
		{
			// Every other property is accepted.
			if (p == Properties.RTMPAR.MobilePositioningSupported)
				return Generator.IsMobile;
			return true;
		}
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Inside a group, only actions within grid columns get a variable: VARCHAR for Text or
			// None, BITMAP otherwise. Outside a group, Text gives VARCHAR, and BITMAP needs an
			// Image directly under grid columns or any non-Text action under LayoutContentNode.
			// For example, a None action under LayoutContentNode gets BITMAP.
			if (this.Parent is ActionGroupNode)
			{
				if (this.IsInsideParentType<GridColumnsNode>())
					yield return new FormVariable(new Variable(varPart) { Type = (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.None) ? eDBType.VARCHAR : eDBType.BITMAP }, this.VariableInternalId);
			}
			else if (this.Type == ActionTypeEnum.Text)
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.VARCHAR }, this.VariableInternalId);
			else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
				yield return new FormVariable(new Variable(varPart) { Type = eDBType.BITMAP }, this.VariableInternalId);

			// This check runs regardless of the branches above, so a node yields zero, one or two
			// variables.
			if (this.HasSecurityEnabled)
			{
				Variable activity = new Variable(varPart);
				// The Activity type text is parsed into the new variable, which is then named
				// without its ampersand.
				DataType.ParseInto(varPart.Model, StandardVariables.Activity.Type, activity);
				yield return new FormVariable(activity, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}
