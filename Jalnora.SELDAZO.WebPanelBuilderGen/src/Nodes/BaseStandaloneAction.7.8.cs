/*
 * Generates source text for an abstract designer node that represents a standalone action: the
 * form variables it needs, an event procedure that invokes the target object, a click event on its
 * action variable, a confirm-no subroutine and an optional row-position method. GenerateMethods
 * drives the work. It emits the event, click and user-name methods in that order, then the
 * row-position block, then the base GenerateCode. When the node sits under a grid, each generated
 * body is wrapped between a grid Start and a matching End call. The CommentedForeachSelected and
 * ForeachMultirowSelection flags are reset before those wrappers are written.
 */
using System;
using System.Text;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Udm.Framework;
using LanviRa.Utils;

using Genexus = Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The attributes declare the control, variables and methods this node contributes, each with a
	/// name template built around {InternalName}.
	/// </summary>
	[ControlDef("ActionControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[MethodDef("Event", MethodType_Enum.EventProcedure, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserDefinedSubroutine, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserDefinedSubroutine, MethodVisibilityType_Enum.Public, "'U_ConfirmNo({InternalName})'", false)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserDefinedSubroutine, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("ClickEvent", MethodType_Enum.EventProcedure, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	public abstract class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Every member forwards to ActivityLog. GetValues passes PropertiesOwner.Action, so the
		/// values offered are the ones for an action owner.
		/// </summary>
		public class ActivityLogDefaultItemsResolver : IValuesResolver, IResolver
		{
			public ActivityLogDefaultItemsResolver()
			{
			}

			#region IResolver Members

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
				return ActivityLog.GetValues(properties,PropertiesOwner.Action);
			}

			#endregion IResolver Members
		}

		#region IVariablesGenerator Members

		/// <summary>
		/// Inside an ActionGroupNode, a variable is made only when some ancestor is a
		/// GridColumnsNode: VARCHAR for Text or None, BOOLEAN otherwise. Outside a group, Text
		/// gives VARCHAR. An Image under a GridColumnsNode gives BOOLEAN, and so does any non-Text
		/// type whose parent is a LayoutContentNode, because the || binds outside the Image test.
		/// </summary>
		IEnumerable<FormVariable> IVariablesGenerator.GetFormVariables(KBObjectPart variablesPart)
		{
			if (this.Parent is ActionGroupNode)
			{
				if (this.IsInsideParentType<GridColumnsNode>())
				{
					Variable variable = new Variable(variablesPart);
					variable.DBType = (this.Type == ActionTypeEnum.Text || this.Type == ActionTypeEnum.None) ? eDBType.VARCHAR : eDBType.BOOLEAN;

					yield return new FormVariable(variable, this.InternalName);
				}
			}
			else if (this.Type == ActionTypeEnum.Text)
			{
				Variable variable = new Variable(variablesPart);
				variable.DBType = eDBType.VARCHAR;

				yield return new FormVariable(variable, this.InternalName);
			}
			else if ((this.Type == ActionTypeEnum.Image && this.Parent is GridColumnsNode) || this.Parent is LayoutContentNode)
			{
				Variable variable = new Variable(variablesPart);
				variable.DBType = eDBType.BOOLEAN;

				yield return new FormVariable(variable, this.InternalName);
			}

			// This test is independent of the branches above, so the method can yield zero, one or
			// two variables. For example, a secured Text action outside a group yields its VARCHAR
			// variable plus the Activity variable.
			if (this.HasSecurityEnabled)
			{
				Variable variable = new Variable(variablesPart);
				StandardVariables.SetVariableType(variablesPart.Model, StandardVariables.Activity.Name, variable);

				yield return new FormVariable(variable, StandardVariables.Activity.Name);
			}
		}
		
		#endregion

		/// <summary>
		/// The visual version handles the controls only when this node handles action invocation.
		/// </summary>
		protected override bool VisualVersionHandlesControls
		{
			get { return this.HandlesActionInvocation; }
		}

		internal ActionTypeEnum I_Type
		{
			get
			{
				return this.Type;
			}
		}

		#region IMethodsGenerator Members

		/// <summary>
		/// Emits a UserSub method titled Confirm_&lt;InternalName&gt;_No. For InternalName Delete,
		/// its body is 'U_ConfirmNo(Delete)'.
		/// </summary>
		void IMethodsGenerator.GenerateUserName(SourceAccessor accessor)
		{
			StringBuilder builder = accessor.GenerateMethod("[UserSub]", "", "", "Confirm_" + this.InternalName + "_No");
			builder.Append("'U_ConfirmNo(");
			builder.Append(this.InternalName);
			builder.AppendLine(")'");
			accessor.Source.Append(builder.ToString());
		}

		/// <summary>
		/// The body is written in this order: header, optional grid wrapper start, combo or
		/// invocation code, optional row-position call, grid wrapper end. Start and end are guarded
		/// by the same grid-ancestor test, so they always pair.
		/// </summary>
		void IMethodsGenerator.GenerateEventName(SourceAccessor accessor)
		{
			StringBuilder builder = accessor.GenerateMethod("[Event]", "", "", this.InternalName + ".Click");
			builder.Append("'E_");
			builder.Append(this.InternalName);
			builder.AppendLine("' <<::-- "+this.InternalName+".Click -->> const p_::-->");

			CommentedForeachSelected = false;
			if (DataSource.HasParentTypeOf(typeof(GridNode)))
			{
				GridNode grid = (GridNode)DataSource.GetParentOfType(typeof(GridNode));
				// Here invocation logging is written only for actions under a grid, and before the
				// commented wrapper opens.
				InvocationLogging(builder);
				grid.StartCommentedForeachSelected(builder);
					
			}

			// Combo actions load the parent control's internal values. If SelectedIndex is -1 and
			// SelectedItemPos is -2, the parent variable's ErrorMessage goes to gx_msg_str and
			// control jumps to Msg. If SelectedIndex is -1 with any other position, the parent
			// variable is cleared. Otherwise nothing runs.
			if (this.IsComboAction)
			{
				// This relies on the action having a ParentEventNode ancestor.
				ParentEventNode parentEvent = (ParentEventNode)this.DataSource.GetParentOfType(typeof(ParentEventNode));
				builder.Append(parentEvent.ControlName);
				builder.Append(".DataComboInternalValues(::<<");
				builder.Append(this.VariableInternalId);
				builder.AppendLine(">>:: )" + Constants.SEPARATOR);
                LocalUtils.AppendLine(builder, "if " + parentEvent.ControlName + ".SelectedIndex = -1");
                LocalUtils.AppendLine(builder, "if " + parentEvent.ControlName + ".SelectedItemPos = -2");
                LocalUtils.AppendLine(builder, "gx_msg_str = " + GetVariableNameFromId(parentEvent.VariableInternalId) + ".ErrorMessage " + Constants.SEPARATOR + " goto Msg");
                LocalUtils.AppendLine(builder, "else");
                LocalUtils.AppendLine(builder, GetVariableNameFromId(parentEvent.VariableInternalId) + " = \"\"");
                LocalUtils.AppendLine(builder, "endif");
                LocalUtils.AppendLine(builder, "endif");
			}
			else if (this.HandlesActionInvocation)
			{
				ActionParameters actionParameterNode = this.DataSource.GetChildOfType(typeof(ActionParameters)) as ActionParameters;
				// The call is skipped when an upload action is set, but the transaction check and
				// keep() below are still emitted.
				if (UploadFileAction == null)
				{
					builder.Append("call(");
					builder.Append(this.ObjectName);
					builder.Append(this.GetParameters());
					builder.AppendLine(")" + Constants.SEPARATOR);
				}

				// Transaction actions read ReturnValue from the ActionParameters child. When it is
				// true and the messages type is 'W', the KeepWorkingOnChanges label is shown;
				// otherwise the transaction is cancelled.
				if (this.Type == ActionTypeEnum.Transaction)
				{
					builder.AppendLine("if (" + GetVariableNameFromId(actionParameterNode.ReturnValue.ValueExpression) + " = true and " + this.VariableInternalId + ".MessagesType = 'W')");
					builder.AppendLine(Constants.TAB + "msg('" + Jalnora.SELDAZO.Resources.Labels.KeepWorkingOnChanges + "')" + Constants.SEPARATOR);
					builder.AppendLine("else");
					builder.AppendLine(Constants.TAB + this.VariableInternalId + ".Cancel()" + Constants.SEPARATOR);
					builder.AppendLine("endif");
				}

				// keep() is appended only when no rules exist for CancelActionRef.
				if (Rules.GetRules(this.DataSource.Model, this.CancelActionRef).Count == 0)
					builder.AppendLine(Constants.TAB + "keep()" + Constants.SEPARATOR);
			}

			// Grid actions that exit by another method also emit the row-position call and a
			// matching PERF directive naming the SetRowPosition event.
			if (this.IsInsideGrid && this.ExitByAnotherMethod)
			{
				builder.AppendLine("E_SetRowPosition(" + this.InternalName + ")" + Constants.SEPARATOR);
				builder.AppendLine("$PERF{PERFORM#TASK=Event#L=SetRowPosition#PARM=" + this.InternalName + "#PARMVAL=" + this.InternalName +"#END}");
			}
			CommentedForeachSelected = false;
			if (this.DataSource.HasParentTypeOf(typeof(GridNode)))
			{
				GridNode grid = (GridNode)this.DataSource.GetParentOfType(typeof(GridNode));
				grid.EndCommentedForeachSelected(builder);
			}
			accessor.Source.Append(builder.ToString());
		}

		/// <summary>
		/// The click handler for &lt;InternalName&gt;_Action is wrapped in the grid's
		/// foreach-selected block when a grid ancestor exists. Inside it, the code adds the
		/// selected keys, copies each selected-key grid item into a member of this node, logs, and
		/// calls the parent object.
		/// </summary>
		void IMethodsGenerator.GenerateClickEvent(SourceAccessor accessor)
		{
			StringBuilder builder = accessor.GenerateMethod("[ClickEvent]", "", "", this.InternalName + "_Action.Click");

			BaseGridNode grid = DataSource.GetParentOfType(typeof(GridNode)) as BaseGridNode;
			if(grid!=null)
				grid.StartForeachSelected(builder);
			ForeachMultirowSelection = false;
			SetSelectedKeysSource(builder);
			foreach (BaseDesignerNode node in this.DataSource.AllTreeNodes)
			{
				if (node is IGridItem && ((IGridItem)node).IsSelectedKey())
				{
					IGridItem parameter = (IGridItem)node;
					builder.Append(this.InternalName + "." + Helpers.GetSimpleName(parameter.InternalName));
					builder.Append(" = ");
					builder.AppendLine(parameter.InternalName + Constants.SEPARATOR);
				}
			}
			InvocationLogging(builder);
			// The call target is the control's ParentObject prefixed with '_', and its argument
			// comes from IntKeyIfCheck on the object.
			builder.AppendLine("call('_' + " + this.ControlName + ".ParentObject , " + this.ObjectName + ".IntKeyIfCheck())" + Constants.SEPARATOR);

			if (grid!=null)
				grid.EndForeachSelected(builder);
			
			accessor.Source.Append(builder.ToString());
		}


		/// <summary>
		/// Started ensures the gxSdt collection is built at most once per call. Inside a
		/// foreach-selected block, the collection is refilled from the control's JSON for each SDT
		/// key instead and Started stays false. A non-SDT key with a row selection variable also
		/// sets Started, so SDT keys after it skip building the collection.
		/// </summary>
		void SetSelectedKeysSource(StringBuilder builder)
		{
			bool Started = false;

			foreach (BaseDesignerNode node in this.DataSource.AllTreeNodes)
			{
				if (node is IGridItem && ((IGridItem)node).IsSelectedKey())
				{
					SDTVariableNode item = node as SDTVariableNode;
					if (item != null)
					{
						SDTItem sdtItem = item.Item as SDTItem;
						if (IsInsideGrid && !Started)
						{
							if (InsideForeachSelected)
							{
								builder.AppendLine("gxSdt" + this.GetControlNameFromId(item.ValueExpression) + ".fromJSonString(" + GetControlNameFromId(item.ValueExpression) + ".GetJsonValue())" + Constants.SEPARATOR);
							}
							else
							{
								Started = true;
								LocalUtils.AppendLine(builder, "gxSdt" + this.GetControlNameFromId(item.ValueExpression) + " = new '" + sdtItem.FullName + "'(" + this.Model.GetVersionContextName() + ")" + Constants.SEPARATOR);
								// The loop variable is gxSd<name>, which is kept separate from the
								// gxSdt<name> collection it fills.
								LocalUtils.AppendLine(builder, "for each gxSd" + this.GetControlNameFromId(item.ValueExpression) + " in " + item.ValueExpression + Constants.SEPARATOR);
								LocalUtils.AppendLine(builder, "gxSdt" + this.GetControlNameFromId(item.ValueExpression) + ".add(gxSd" + this.GetControlNameFromId(item.ValueExpression) + ")" + Constants.SEPARATOR);
								LocalUtils.AppendLine(builder, "endfor" + Constants.SEPARATOR);
							}
						}

						builder.AppendLine(this.InternalName + ".AddSelectedKeys(" + "gxSdt" + this.GetControlNameFromId(item.ValueExpression) + ", " + "'" + Helpers.GetSimpleName(node.InternalName) + "')" + Constants.SEPARATOR);
					}
					else
					{
						IGridItem itemGrid = (IGridItem)node;
						// Non-SDT keys are added only when the item generates a row selection
						// variable; other items contribute nothing.
						if (itemGrid.GenerateRowSelectionVariable)
						{
							if (!Started)
							{
								Started = true;
							}
							builder.AppendLine(this.InternalName + ".AddSelectedKeys(" + itemGrid.GridRowSelectionVariableName + ", " + "'" + itemGrid.InternalName + "')" + Constants.SEPARATOR);
						}
					}
				}

			}
		}

		/// <summary>
		/// The three named generators must run before GenerateCode, since each appends its method
		/// to the same accessor.Source.
		/// </summary>
		void IMethodsGenerator.GenerateMethods(SourceAccessor accessor)
		{
			((IMethodsGenerator)this).GenerateEventName(accessor);
			((IMethodsGenerator)this).GenerateClickEvent(accessor);
			((IMethodsGenerator)this).GenerateUserName(accessor);

			// The row-position method sits between EndOfLine and EndMethod markers. It records the
			// current control in &ControlInIteration, then sets the control's selected index only
			// when the control is visible.
			if (this.IsInsideGrid && this.ExitByAnotherMethod)
			{
				accessor.Source.Append("EndOfLine");
				accessor.Source.Append("E_SetRowPosition(" + this.InternalName + ")" + Constants.SEPARATOR);
				accessor.Source.Append("&ControlInIteration = " + this.InternalName + Constants.SEPARATOR);
				
				LocalUtils.AppendLine(accessor.Source, "if " + this.ControlName + ".Visible = 1 " + Constants.SEPARATOR);
                LocalUtils.AppendLine(accessor.Source, "this.executeusercontrolmethod(" + HResources.Singleton.LoadControlFunction((this.VariableInternalId)) + ", false, '" + this.VariableDBName + "', 'SetSelectedIndex', '', )" + Constants.SEPARATOR);
				LocalUtils.AppendLine(accessor.Source, "endif");
				accessor.Source.Append("EndMethod");
			}

			this.GenerateCode(accessor);
		}

		#endregion
	}
}
