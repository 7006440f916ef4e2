/*
 * Supplies the form variables a standalone action needs, plus a resolver for activity-log property
 * values. The resolver forwards every call to ActivityLog. GetVariables picks an optional display
 * variable from the parent node and action type, then adds an activity variable when security is
 * enabled.
 */
using System.Collections.Generic;

using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Normal, ControlVisibilityType_Enum.Protected ,"{InternalName}",true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Protected, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Normal, MethodVisibilityType_Enum.Protected, "'E_SetRowPosition({InternalName})'",true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'",false)]
	[MethodDef("UserSub", MethodType_Enum.Normal, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Protected, "'E_{InternalName}'",true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Only GetValues adds context, passing PropertiesOwner.ActionProperties so the listed
		/// values fit action properties.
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
				return ActivityLog.GetValues(properties, PropertiesOwner.ActionProperties);
			}
		}

		/// <summary>
		/// As an iterator it builds nothing until enumerated, and it yields zero, one or two
		/// variables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			Variable variable;

			// Under an action group, a display variable exists only when the group sits inside
			// grid columns; the type-based branches below never run here.
			if (Parent is ActionGroupNode)
			{
				if (this.IsInsideParentType<GridColumnsNode>())
				{
					variable = new Variable(variablesPart);
					// For example, a Text or Button action gets VARCHAR, while an Image action
					// gets BITMAP.
					variable.Type = (Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Button) ? eDBType.VARCHAR : eDBType.BITMAP;
					yield return new FormVariable(variable, VariableInternalId);
				}
			}
			else if (Type == ActionTypeEnum.Text)
			{
				variable = new Variable(variablesPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, VariableInternalId);
			}
			else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
			{
				variable = new Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, VariableInternalId);
			}

			// This check is separate from the branches above, so a secured Text action yields both
			// a display variable and an activity variable.
			if (HasSecurityEnabled)
			{
				variable = new Variable(variablesPart);
				// The type comes from parsing the standard Activity type into the new variable
				// against the part's model.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variable);
				yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}
