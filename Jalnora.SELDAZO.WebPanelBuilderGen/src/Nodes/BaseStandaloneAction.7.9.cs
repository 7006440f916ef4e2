/*
 * Supplies part of the standalone action node's generation logic. A nested resolver exposes
 * activity log values for property editing by forwarding each call to ActivityLog, limiting the
 * value list to actions. GetMandatoryVariables lazily yields the form variables the action needs.
 * It first yields one control variable, typed by where the action sits and by its action type,
 * under VariableInternalId. It then yields an activity variable when security is enabled.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.PanelLayout.Grid;
using Jalnora.SELDAZO.ObjectDesigner.Generator.PanelLayout.Grid.Columns;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Grid;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_ConfirmNo({InternalName})'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Normal, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Normal, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Stateless adapter in which every member forwards to ActivityLog.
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
				// Passing PropertiesOwner.Action scopes the offered values to the action owner.
				return ActivityLog.GetValues(properties, PropertiesOwner.Action);
			}
		}

		/// <summary>
		/// Iterator: nothing runs until it is enumerated, and at most two variables come out, with
		/// the control variable before the activity variable.
		/// </summary>
		private IEnumerable<FormVariable> GetMandatoryVariables(Jalnora.Genexus.Common.Parts.VariablesPart variablesPart)
		{
			if (base.Parent is ActionGroupNode)
			{
				// Inside an action group, a variable is made only when the node is inside grid
				// columns. Otherwise this branch yields nothing, and the else branches below are
				// still skipped.
				if (IsInsideParentType<GridColumnsNode>())
				{
					Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
					// Text and Button map to VARCHAR, and any other type, such as Image, gets
					// BITMAP.
					variable.Type = ((Type == ActionTypeEnum.Text || Type == ActionTypeEnum.Button) ? eDBType.VARCHAR : eDBType.BITMAP);
					yield return new FormVariable(variable, VariableInternalId);
				}
			}
			else if (Type == ActionTypeEnum.Text)
			{
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
				variable.Type = eDBType.VARCHAR;
				yield return new FormVariable(variable, VariableInternalId);
			}
			else if ((Type == ActionTypeEnum.Image && base.Parent is GridColumnsNode) || base.Parent is LayoutContentNode)
			{
				// Reached for an Image under grid columns, or for any non-Text action directly
				// under layout content.
				Jalnora.Genexus.Common.Variable variable = new Jalnora.Genexus.Common.Variable(variablesPart);
				variable.Type = eDBType.BITMAP;
				yield return new FormVariable(variable, VariableInternalId);
			}
			// Checked independently of the branches above, so a secured action with no control
			// variable still yields the activity variable.
			if (HasSecurityEnabled)
			{
				Jalnora.Genexus.Common.Variable activity = new Jalnora.Genexus.Common.Variable(variablesPart);
				// The variable's type is parsed from the standard activity type against the model.
				Jalnora.Genexus.Common.Types.DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, activity);
				yield return new FormVariable(activity, StandardVariables.Activity.NameNoAmp);
			}
		}
	}
}
