/*
 * Describes, through class attributes, the controls, variables, events and subroutines that a
 * standalone action contributes to the generated web panel, with names built from an
 * {InternalName} template. Supplies the form variables the action needs: a variable named
 * ControlName whose type depends on the action type and its parent node, plus an Activity variable
 * when security is enabled. A nested resolver supplies the activity-log choices for a property by
 * delegating to ActivityLog.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Core.UIControls;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Instrumenter;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.DEFAULT, ControlVisibilityType_Enum.GENERATED_USED_RUNTIME, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GENERATED_USED_RUNTIME, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.EVENT, MethodVisibilityType_Enum.GENERATED_USED_RUNTIME, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.GENERATED_ONLY, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.GENERATED_ONLY, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.GENERATED_USED_RUNTIME, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.GENERATED_USED_RUNTIME, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Every member forwards to the matching static ActivityLog method, so this resolver keeps
		/// no state of its own.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : IValuesResolver, IResolver
		{
			#region IValuesResolver Members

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
				// The owner argument is fixed to PropertiesOwner.ActionOnWeb rather than taken
				// from the property bag.
				return ActivityLog.GetValues(properties, PropertiesOwner.ActionOnWeb);
			}

			#endregion
		}

		/// <summary>
		/// Lazy iterator yielding at most two variables: no more than one from the if/else-if
		/// chain, plus the optional Activity variable.
		/// </summary>
		private IEnumerable<FormVariable> GeneratedVariables()
		{
			if (Parent is ActionGroupNode)
			{
				// Inside an action group, a variable is produced only when
				// IsInsideParentType<GridColumnsNode>() holds; Text or unset type gives CHARACTER,
				// any other type gives IMAGE.
				if (this.IsInsideParentType<GridColumnsNode>())
				{
					Variable var = new Variable(variablesPart);
					var.ForceAttributeScope((Type == ActionTypeEnum.Text || Type == default(ActionTypeEnum)) ? eDBType.CHARACTER : eDBType.IMAGE);
					yield return new FormVariable(var, ControlName);
				}
			}
			else if (Type == ActionTypeEnum.Text)
			{
				Variable var = new Variable(variablesPart);
				var.ForceAttributeScope(eDBType.CHARACTER);
				yield return new FormVariable(var, ControlName);
			}
			else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
			{
				Variable var = new Variable(variablesPart);
				var.ForceAttributeScope(eDBType.IMAGE);
				yield return new FormVariable(var, ControlName);
			}

			// Checked independently of the chain above, so the Activity variable can be yielded
			// even when no control variable was.
			if (HasSecurityEnabled)
			{
				Variable def = new Variable(variablesPart);
				// The type is copied from the standard Activity definition instead of being forced
				// to an attribute scope.
				SELDAZOVariableHelper.SetType(variablesPart.Model, StandardVariables.Activity.Type, def);
				yield return new FormVariable(def, StandardVariables.Activity.Name);
			}
		}
	}
}
