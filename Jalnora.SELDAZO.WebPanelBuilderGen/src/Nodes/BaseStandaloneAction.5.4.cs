/*
 * Supplies the form variables that a standalone action node adds to a web panel, and a values
 * resolver for its activity-log property. GetVariables picks at most one variable from the node's
 * parent and action type. It then adds the activity variable whenever security is enabled, so a
 * node yields zero to two variables.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Parts.WebForm;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Types;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Other, ControlVisibilityType_Enum.DesingerInternal, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.DesingerInternal, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.DesingerInternal, "{InternalName}_Action", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.DesingerInternal, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.DesingerInternal, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// This is a lazy iterator, so nothing is built until the caller enumerates it. Every
		/// variable is named by VariableInternalId except the activity one.
		/// </summary>
		public virtual IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Inside a group, a variable exists only when the action also sits somewhere under
			// grid columns; group actions anywhere else add none here.
			if (Parent is ActionGroupNode)
			{
				// It is a "regular action" inside a group.
				if (IsInsideParentType<GridColumnsNode>())
				{
					Jalnora.Genexus.Common.Variable groupVariable = new Jalnora.Genexus.Common.Variable(varPart);
					// Text actions and links with a confirmation dialog hold a string, and every
					// other type in a grid column gets a Boolean. For example, an Image action
					// inside a grouped grid column becomes a Boolean variable.
					if (((this.Type == ActionTypeEnum.Text) || (this.Type == ActionTypeEnum.LinkWithConfirmationDialog)))
					{
						groupVariable.Type = eDBType.VARCHAR;
					}
					else
					{
						groupVariable.Type = eDBType.Boolean;
					}
					yield return new FormVariable(groupVariable, VariableInternalId);
				}
			}
			else if (Type == ActionTypeEnum.Text)
			{
				Jalnora.Genexus.Common.Variable textVariable = new Jalnora.Genexus.Common.Variable(varPart);
				textVariable.Type = eDBType.VARCHAR;
				yield return new FormVariable(textVariable, VariableInternalId);
			}
			else if ((Type == ActionTypeEnum.Image && Parent is GridColumnsNode) || Parent is LayoutContentNode)
			{
				// Because && binds before ||, any non-Text action whose direct parent is
				// LayoutContentNode gets a Boolean, while an Image action needs a GridColumnsNode
				// parent. A non-Image action directly under GridColumnsNode gets no variable from
				// this branch.
				Jalnora.Genexus.Common.Variable visibleVariable = new Jalnora.Genexus.Common.Variable(varPart);
				visibleVariable.Type = eDBType.Boolean;
				yield return new FormVariable(visibleVariable, VariableInternalId);
			}

			// This check is independent of the branches above, so a secured Text action yields
			// both its text variable and the activity variable.
			if (HasSecurityEnabled)
			{
				Jalnora.Genexus.Common.Variable activityVariable = new Jalnora.Genexus.Common.Variable(varPart);
				// The type is parsed from the standard activity definition into the new variable
				// rather than assigned directly.
				DataType.ParseInto(varPart.Model, StandardVariables.Activity.Type, activityVariable);
				yield return new FormVariable(activityVariable, StandardVariables.Activity.NameNoAmp);
			}
		}


		/// <summary>
		/// Lets property editors list and convert activity-log choices. Every lookup is forwarded
		/// to ActivityLog, so the resolver keeps no state of its own.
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

			/// <summary>
			/// The property bag is ignored. The offered items always come from the Action
			/// owner's activity-log list.
			/// </summary>
			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				return ActivityLog.GetValues(PropertiesOwner.Action);
			}
		}


	}
}
