/*
 * Part of an abstract action node class that supplies the form variables an action needs. A nested
 * resolver forwards value lookups to ActivityLog for the Action owner. GetVariables lazily yields
 * a display variable chosen by the action type and parent node, plus an Activity variable when
 * security is enabled.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	[MethodDef("UserSub", MethodType_Enum.Private, MethodVisibilityType_Enum.Blocking, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Public, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty {
		/// <summary>
		/// Lets property values be resolved through ActivityLog, limited to entries for actions.
		/// </summary>
		public class ActivityLogDefaultItemsResolver: IValuesResolver, IResolver {
			public bool GetNonExclusiveValuesSupported() {
				return ActivityLog.GetNonExclusiveValuesSupported();
			}
			public string GetNameFromValue(object value) {
				return (string)ActivityLog.GetNameFromValue(value);
			}
			public object GetValueFromName(string name) {
				return ActivityLog.GetValueFromName(name);
			}
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties) {
				return ActivityLog.GetValues(properties, PropertiesOwner.Action);
			}
		}

		/// <summary>
		/// Iterator: nothing is built until enumerated, and it yields zero, one or two variables.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables( VariablesPart variablesPart ) {
			// Actions inside a combo get no display variable of their own.
			if ( !(Parent is ComboNode) ) {
				if ( Type == ActionTypeEnum.Text ) {
					Variable variable = new Variable(variablesPart);
					variable.Type = eDBType.VARCHAR;
					yield return new FormVariable(variable, (string)VariableInternalId);
				} else if ( (Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode ) {
					Variable variable = new Variable(variablesPart);
					variable.Type = eDBType.BITMAP;
					yield return new FormVariable(variable, (string)VariableInternalId);
				}
			}
			if ( HasSecurityEnabled ) {
				Variable activityVariable = new Variable(variablesPart);
				// Reads the Activity type from its definition string and applies it to the new
				// variable.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, activityVariable);
				// Uses the name without the ampersand prefix.
				yield return new FormVariable(activityVariable, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}
