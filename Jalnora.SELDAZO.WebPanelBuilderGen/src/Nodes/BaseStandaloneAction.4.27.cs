/*
 * Abstract base for standalone action nodes in a web panel generator. Its attributes declare the
 * subroutines, variables, events, button control and row-position subroutine the action
 * contributes. GetVariables supplies the action's form variables according to its type and parent.
 * The protected helpers append generated source text for activity logging and multi-row selection
 * to a StringBuilder owned by the caller. Every logging helper builds the grid key the same way: a
 * real key only when a grid item exists and reports a selected key, otherwise
 * ActivityLog.GridKey.Empty.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.BoundProperty;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIProperties;
using LanviRa.Utils;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Each attribute pairs a role name with a member type, a visibility and a name template that
	/// embeds {InternalName}.
	/// </summary>
	[MethodDef("UserSub", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RF_Private, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RF_Private, "'U_ConfirmNo({InternalName})'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.RF_PublicInternal, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.RF_PublicInternal, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.RF_PublicInternal, "'E_{InternalName}'", true)]
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.RF_PublicInternal, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.RF_PublicInternal, "'E_SetRowPosition({InternalName})'", true)]
	public abstract class BaseStandaloneAction : NoSkipAction
	{
		/// <summary>
		/// Adapter that forwards each IValuesResolver call to the matching ActivityLog static
		/// member, so the resolver keeps no state of its own.
		/// </summary>
		public class ActivityLogDefaultItemsResolver: IValuesResolver
		{
			public bool GetNonExclusiveValuesSupported()
			{
				return ActivityLog.GetNonExclusiveValuesSupported();
			}
			public string GetNameFromValue(object value)
			{
				// A direct cast: a non-null result that is not a string throws
				// InvalidCastException.
				return (string)ActivityLog.GetNameFromValue(value);
			}

			public object GetValueFromName(string name)
			{
				return ActivityLog.GetValueFromName(name);
			}

			public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
			{
				// The owner is fixed to PropertiesOwner.Action, so the values offered are the ones
				// ActivityLog returns for actions.
				return ActivityLog.GetValues(properties, PropertiesOwner.Action);
			}
		}

		private bool IsComboAction { get { return this.Type == ActionTypeEnum.Combo; } }

		/// <summary>
		/// Yields at most two variables: a display variable keyed by VariableInternalId, which is
		/// never produced inside a ComboNode, and the Activity variable when security is enabled.
		/// </summary>
		public override IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart variablesPart)
		{
			if (!(this.Parent is ComboNode))
			{
				if (this.Type == ActionTypeEnum.Text)
				{
					Variable variable = new Variable(variablesPart);
					variable.Type = eDBType.VARCHAR;
					yield return new FormVariable(variable, this.VariableInternalId);
				}
				else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
				{
					Variable variable = new Variable(variablesPart);
					variable.Type = eDBType.BITMAP;
					yield return new FormVariable(variable, this.VariableInternalId);
				}
			}

			// This check sits outside the ComboNode test, so actions inside a combo still get the
			// Activity variable.
			if (this.HasSecurityEnabled)		// Activity
			{
				Variable variable = new Variable(variablesPart);
				// The variable's data type comes from parsing the standard Activity type string
				// against the variables part's model.
				DataType.ParseInto(variablesPart.Model, StandardVariables.Activity.Type, variable);
				yield return new FormVariable(variable, StandardVariables.Activity.NameNoAmp);
			}
		}

		/// <summary>
		/// Emits one complete log entry in a fixed order: start the entry, add any custom logging
		/// properties and items, record the user-defined action access, then add the entry under
		/// the same action key name.
		/// </summary>
		protected void GenerateActivityLog(StringBuilder methodBody, ActivityLogDefaultItems defaultLogItems = ActivityLogDefaultItems.LogsArguments)
		{
			IGridItem gridItem = this.GetGridItem();
			ActivityLog.GridKey gridKey = (gridItem != null && gridItem.IsSelectedKey()) ? new ActivityLog.GridKey(
				gridItem.InternalName,
				gridItem.TypeInfo.Type
			) : ActivityLog.GridKey.Empty;
			string actionKey = ActivityUtility.GetActionKey(this);
			ActivityLog.StartLogEntry(defaultLogItems, ActivityLog.GetActionKeyName(this), ActivityLog.Parameters.Empty, ActivityLog.EntryTypeInformation, methodBody);

			// With no logging pairs, no properties or items are emitted, and the entry holds only
			// the access record.
			if (this.Logging.Count > 0)
			{
				foreach (KeyValuePair<string, string> par in this.Logging)
					ActivityLog.AddLogProperty(par.Key, par.Value, methodBody);

				ActivityLog.AddActivityLogItems(this.Logging, methodBody);
			}

			ActivityLog.LogActionAccess(this.Name, ActivityLogValue.UserDefined, defaultLogItems, this.Logging, actionKey, gridKey, methodBody);
			ActivityLog.AddLogEntry(ActivityLog.GetActionKeyName(this), null, methodBody);
		}

		/// <summary>
		/// Delivered variant: it emits only the access record, with an empty action key and no
		/// surrounding start or add entry calls.
		/// </summary>
		protected void GenerateActivityLogDelivered(StringBuilder methodBody, ActivityLogDefaultItems defaultLogItems = ActivityLogDefaultItems.LogsArguments)
		{
			IGridItem gridItem = this.GetGridItem();
			ActivityLog.GridKey gridKey = (gridItem != null && gridItem.IsSelectedKey()) ? new ActivityLog.GridKey(
				gridItem.InternalName,
				gridItem.TypeInfo.Type
			) : ActivityLog.GridKey.Empty;

			ActivityLog.LogActionAccess(this.Name, ActivityLogValue.Delivered, defaultLogItems, this.Logging, String.Empty, gridKey, methodBody);
		}

		/// <summary>
		/// The first LogActionAccess overload takes no methodBody. The second appends a
		/// user-defined access record with ActivityLogDefaultItems.NoLogs.
		/// </summary>
		protected void GenerateActivityHeaderComment(StringBuilder methodBody)
		{
			IGridItem gridItem = this.GetGridItem();
			ActivityLog.GridKey gridKey = (gridItem != null && gridItem.IsSelectedKey()) ? new ActivityLog.GridKey(
				gridItem.InternalName,
				gridItem.TypeInfo.Type
			) : ActivityLog.GridKey.Empty;
			string actionKey = ActivityUtility.GetActionKey(this);
			ActivityLog.LogActionAccess(gridItem?.TypeInfo.Type, this.Name, actionKey, this.ConditionExpression);
			ActivityLog.LogActionAccess(this.Name, ActivityLogValue.UserDefined, ActivityLogDefaultItems.NoLogs, this.Logging, actionKey, gridKey, methodBody);
		}

		/// <summary>
		/// Writes the continuation placeholder token on its own line, with line breaks before and
		/// after it.
		/// </summary>
		protected void GenerateActivityLineContinuation(StringBuilder methodBody)
		{
			methodBody.Append(Environment.NewLine);
			methodBody.Append("{Activity-Log.Continuation}");
			methodBody.Append(Environment.NewLine);
		}

		/// <summary>
		/// Emits one line per selected-key node. SDT nodes assign the key variable to the current
		/// item's field. Grid variable nodes are passed one at a time to GenerateMultiRowSelection.
		/// </summary>
		protected void GenerateMultiRowSelectionIteration(StringBuilder methodBody, string actionVariableName)
		{
			foreach (IGridSDTVariableNode node in MultiRowSelection.GetGridSDTVariableNodes(this))
			{
				if (!node.IsSelectedKey())
					continue;

				if (node is SDTVariableNode)
				{
					methodBody.Append("&" + ((SDTVariableNode)node).GetVariableSDT() + ".CurrentItem." + ((SDTVariableNode)node).Field + "= &" + ((SDTVariableNode)node).GridKeyVariableName);
					methodBody.Append(Environment.NewLine);
				}
				else if (node is IGridVariableNode)
					GenerateMultiRowSelection(methodBody, new[] { (IGridVariableNode)node }, actionVariableName);
			}
		}

		/// <summary>
		/// Builds a single assignment that joins the key variables with " + '' + ". Two nodes A and
		/// B give "&amp;Action = &amp;A + '' + &amp;B", one node gives "&amp;Action = &amp;A", and
		/// an empty sequence leaves "&amp;Action = " followed by a line break.
		/// </summary>
		private void GenerateMultiRowSelection(StringBuilder methodBody, IEnumerable<IGridVariableNode> gridVariables, string actionVariableName)
		{
			methodBody.Append("&" + actionVariableName + " = ");
			string separator = string.Empty;
			foreach (IGridVariableNode variableNode in gridVariables)
			{
				string gridVariableName = "&" + variableNode.GridKeyVariableName;
				methodBody.Append(separator + gridVariableName);
				separator = " + '' + ";
			}
			methodBody.Append(Environment.NewLine);
		}
	}
}
