/*
 * Defines the base for action nodes that stand on their own in a generated web panel. Its
 * attributes declare the variable, subroutines, events and control each action adds, with names
 * built from {InternalName}. A nested resolver hands activity-log value lookups to ActivityLog. A
 * private iterator picks the form variables an action needs from its parent node and action type.
 */
using System;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Properties;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Local, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// GetValues is the only member that passes an extra argument,
		/// PropertiesOwner.ValidProperty, along with the property bag.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : IValuesResolver, IResolver
		{
			public bool GetNonExclusiveValuesSupported()
			{
				return ActivityLog.GetNonExclusiveValuesSupported();
			}

			public string GetNameFromValue(object value)
			{
				return ActivityLog.GetNameFromValue(value);
			}

			public object GetValueFromName(string name)
			{
				return ActivityLog.GetValueFromName(name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(properties, PropertiesOwner.ValidProperty);
			}
		}

		/// <summary>
		/// Lazy iterator, so nothing runs until it is enumerated. It yields at most two variables:
		/// one from the type and parent chain below, and one for security.
		/// </summary>
		private IEnumerable<FormVariable> CollectDynamicVariables(VariablesPart variablesPart)
		{
			BaseStandaloneAction node = this;
			// Inside an action group, a variable is made only when the group sits within grid
			// columns. Text and button actions get VARCHAR and any other type gets BITMAP.
			if (node.Parent is ActionGroupNode)
			{
				if (node.IsInsideParentType<GridColumnsNode>())
				{
					Variable dynamicActionVariable = new Variable(variablesPart);
					dynamicActionVariable.Type = (node.Type == ActionTypeEnum.Text || node.Type == ActionTypeEnum.Button) ? eDBType.VARCHAR : eDBType.BITMAP;
					yield return new FormVariable(dynamicActionVariable, node.VariableInternalId);
				}
			}
			else if (node.Type == ActionTypeEnum.Text)
			{
				Variable dynamicActionVariable = new Variable(variablesPart);
				dynamicActionVariable.Type = eDBType.VARCHAR;
				yield return new FormVariable(dynamicActionVariable, node.VariableInternalId);
			}
			else if ((node.Type == ActionTypeEnum.Image && node.Parent is GridColumnsNode) || node.Parent is LayoutContentNode)
			{
				Variable dynamicActionVariable = new Variable(variablesPart);
				dynamicActionVariable.Type = eDBType.BITMAP;
				yield return new FormVariable(dynamicActionVariable, node.VariableInternalId);
			}

			// This is checked apart from the branches above, so a secured action adds this
			// variable whether or not it got a display one.
			if (node.HasSecurityEnabled)
			{
				Variable dynamicSecurityPermissionVariable = new Variable(variablesPart);
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, dynamicSecurityPermissionVariable);
				yield return new FormVariable(dynamicSecurityPermissionVariable, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}
