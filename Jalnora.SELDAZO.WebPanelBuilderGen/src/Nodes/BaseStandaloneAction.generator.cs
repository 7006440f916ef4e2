/*
 * Supplies the GeneXus form variables and generated code fragments for a standalone action node,
 * in one part of a partial class whose attributes declare its events, variables and control
 * through name templates. GetVariables yields a value variable chosen by action type and parent
 * node, plus an Activity variable when security is enabled. A nested resolver forwards value
 * lookups to ActivityLog, and two helpers build statements that copy a grid key variable into a
 * target variable.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'")]
	[MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_{InternalName}'")]	
	[VariableDef("Action", VariableVisibilityType_Enum.Local, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Web, ControlVisibilityType_Enum.Local, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Web, MethodVisibilityType_Enum.Local, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Web, MethodVisibilityType_Enum.Local, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.Local, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{

		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Actions inside a combo get no value variable of their own; only the security
			// variable below can still be yielded for them.
			if (!(this.Parent is ComboNode))
			{
				if (this.Type == ActionTypeEnum.Text)
				{
					Variable v = new Variable(variablesPart);
					v.Type = eDBType.LONGVARCHAR;
					yield return new FormVariable(v, (string)this.VariableInternalId);
				}
				else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
				{
					// Reached for Image actions in grid columns and for any non-Text action under
					// a layout content node, because the || is outside the type test.
					Variable v = new Variable(variablesPart);
					v.Type = eDBType.BITMAP;
					yield return new FormVariable(v, (string)this.VariableInternalId);
				}
			}
			if (this.HasSecurityEnabled)
			{
				Variable v = new Variable(variablesPart);
				// The standard Activity type text is parsed into the variable against the model,
				// so its data type follows the standard definition.
				Artech.Genexus.Common.Types.DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, v);
				yield return new FormVariable(v, StandardVariables.Activity.NameNoAmp);
			}
		}
		
		public class ActivityLogDefaultItemsResolver : IValuesResolver
		{
			public bool GetNonExclusiveValuesSupported() { return ActivityLog.GetNonExclusiveValuesSupported(); }
			public string GetNameFromValue(object value) { return ActivityLog.GetNameFromValue(value); }
			public object GetValueFromName(string name) { return ActivityLog.GetValueFromName(name); }
			
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// Passing Action as owner limits the returned values to those that apply to action
				// properties.
				return ActivityLog.GetValues(properties, PropertiesOwner.Action);
			}
		}
		
		internal string ToStringGridKeyAssignment(SDTVariableNode item)
		{
			// For example, SDT variable S, field F and key K give "&S.CurrentItem.F= &K".
			return "&" + item.GetVariableSDT() + ".CurrentItem." + item.Field + "= &" + item.GridKeyVariableName;
		}
		internal string ToStringGridKeyAssignment(IGridVariableNode item)
		{
			// With variable V and key K this gives "&V = &K".
			return "&" + item.GetEffectiveVariableName() + " = &" + item.GridKeyVariableName;
		}		
	}
}
