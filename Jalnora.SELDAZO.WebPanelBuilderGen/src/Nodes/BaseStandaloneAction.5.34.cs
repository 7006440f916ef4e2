/*
 * Abstract base for standalone action nodes: its attributes declare the methods, variables and a
 * control tied to each action, with names built from the node's InternalName. A nested resolver
 * answers activity-log value lookups for these actions. GetVariables lazily yields the form
 * variables an action needs, chosen by its parent node, its action type and its security setting.
 */
using System.Collections.Generic;
using Jalnora.Common.Properties;
using Jalnora.Elderen.Common;
using Jalnora.Elderen.Common.Parts;
using Jalnora.Elderen.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDefAttribute("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Visible, "'U_{InternalName}'", false)]
	[MethodDefAttribute("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "&{InternalName}_Action.Click", true)]
	[VariableDefAttribute("Activity")]
	[ControlDefAttribute("ActionControl", ControlType_Enum.Base, ControlVisibilityType_Enum.Hidden, "{InternalName}", true)]
	[MethodDefAttribute("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Hidden, "'E_{InternalName}'", true)]
	[VariableDefAttribute("Action", VariableVisibilityType_Enum.Hidden, "{InternalName}_Action", true)]
	[MethodDefAttribute("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.Hidden, "'E_SetRowPosition({InternalName})'", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Forwards every call to ActivityLog unchanged, except that GetValues also passes
		/// PropertiesOwner.Action as the owner.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : IValuesResolver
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
				return ActivityLog.GetValues(properties, PropertiesOwner.Action);
			}
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// An action under a ComboNode gets no value variable, though it can still get the
			// activity variable below.
			if (!(Parent is ComboNode))
			{
				if (Type == ActionTypeEnum.Text)
				{
					yield return new FormVariable(
						new Variable(variablesPart) { Type = eDBType.VARCHAR },
						VariableInternalId);
				}
				else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
				{
					yield return new FormVariable(
						new Variable(variablesPart) { Type = eDBType.BITMAP },
						VariableInternalId);
				}
			}

			// Runs whatever the parent, so an action can yield zero, one or two variables.
			if (HasSecurityEnabled)
			{
				Variable activityVariable = new Variable(variablesPart);
				// Sets the new variable's type by parsing the standard Activity type against the
				// model.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, activityVariable);
				yield return new FormVariable(
					activityVariable,
					StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}
