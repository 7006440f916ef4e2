/*
 * Decides which design-time properties of a standalone action are shown and whether their values
 * are valid, and emits generator source for the action's click event, its row-position subroutine
 * and a conditional-confirm helper. The property checks read related values such as Type,
 * DisableType, Condition, RowSelection and Confirm from the property bag, and look at the parent
 * node in the tree. Each generator method returns null when nothing applies. The class attributes
 * declare the control, events, subroutines and variables, with names built from {InternalName},
 * and GetVariables yields one log variable for each referenced activity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("ActionControl", ControlType_Enum.Panel, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The action may sit directly under an ActionsNode or one level deeper, so the
			// grandparent is tried as well; the result is null for any other placement.
			var actionsNode = GetParent() as ActionsNode ?? GetParent().GetParent() as ActionsNode;

			switch (propertyName)
			{
				// Image-only actions show no caption.
				case "Caption": return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "Image":
					{
						// A parent ActionsNode flag shows the image for every action type;
						// otherwise only image actions show it.
						if (actionsNode != null && actionsNode.IsImageVisible)
							return true;

						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
					}
				case "Tooltip":
					{
						if (actionsNode != null && actionsNode.IsTooltipVisible)
							return true;

						// Without the parent flag, a tooltip is hidden only for actions inside a
						// combo.
						return !(GetParent() is ComboNode);
					}
				case "AlternateText": return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "DisableImage":
					{
						// A disabled image is shown only when all three hold: the action is an
						// image, DisableType is Disable, and the condition converts to non-empty
						// text.
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							return false;

						if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
							return false;

						var condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						return condition != null && !string.IsNullOrEmpty(Convert.ToString(condition));
					}
				case "DisableType":
					{
						if (GetParent() is ColumnsNode || GetParent() is ComboNode)
							return false;

						// Column and combo parents never show DisableType; elsewhere it needs a
						// Condition value.
						return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
					}
				case "RowSelection":
					{
						return IsStandaloneActionRelatedToGridOrFreestyle;
					}
				case "ConfirmMessage":
					{
						return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
					}
				case "RowSelectionScope":
					{
						if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
							return false;

						// Scope only matters for multiple-row selection, and the form node decides
						// whether it is offered at all.
						WebFormNode formNode = Root.Form as WebFormNode;
						return formNode.AllowsRowSelectionScope;
					}
				case "ErrorNoSelectLineMessage":
					{
						return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;
					}
				case "ErrorSelectMoreThanOneLineMessage":
					{
						return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
					}
				case "ActivityLogValue":
					{
						// Enter events hide the activity log value, whatever the log setting.
						if (this.EventType == EventTypeEnum.Enter)
							return false;

						return ActivityLogHelper.IsEnabled();
					}
				case "ActivityLogDefaultItems":
					{
						return ActivityLogValue == ActivityLogValueType.Selected;
					}
				case "ActivityLogItems":
					{
						return ActivityLogValue == ActivityLogValueType.Selected;
					}
				default:
					{
						// Any property name without a case throws, so every property the node asks
						// about must be listed here.
						throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Exception_InvalidPropertyWithParent, propertyName, GetFullyQualifiedName()));
					}
			}
		}

		/// <summary>
		/// Checks a proposed value against the other values already in the bag; properties not
		/// listed throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					{
						// An image is required only when the action type is Image.
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
							return value != null;

						return true;
					}
				case "DisableImage":
					{
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
							return true;

						if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
							return true;

						var condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						// The disabled image is required only under the same three conditions that
						// make it visible.
						if (condition == null || string.IsNullOrEmpty(Convert.ToString(condition)))
							return true;

						return value != null;
					}
				case "DisableType":
					{
						if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
							return true;

						// Here the proposed value is tested, not the one stored in the bag.
						if ((DisableTypeEnum)value != DisableTypeEnum.Disable)
							return true;

						// For a text action, choosing Disable is accepted only while no Condition
						// is set.
						return propertyBag.GetPropertyValue<ConditionType>("Condition") == null;
					}
				default:
					{
						throw new WebPanelDesignerException(string.Format(Jalnora.SELDAZO.WebPanelBuilderGen.Resources.Exception_InvalidProperty, propertyName));
					}
			}
		}

		/// <summary>
		/// Base actions are never combo actions; the getter is virtual so derived nodes can report
		/// otherwise.
		/// </summary>
		public virtual bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Evaluated lazily; each referenced activity adds one log variable keyed by its Guid.
			foreach (Activity activity in GetReferenceActivities())
				yield return new ActionLogFormVariable(this, variablesPart, activity.Guid);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			//Standalone action for Freestyle Grid and Grid with BT, do not generate any piece of code in the Click Event
			//Standalone action for Freestyle Grid and Grid with BT operate over the line (where inside the For Each).
			//Standalone actions for Grid with SDTGrids operate over the object, which must be loaded with each line for the click event work properly.

			if (this.EventType == EventTypeEnum.Enter)
				return null;

			// Actions tied to a grid or freestyle grid get no click code here, because they
			// operate over the current line.
			var actionsNode = GetParent() as ActionsNode;
			if (actionsNode != null && actionsNode.StandaloneActionRelatedToGridOrFreestyle)
				return null;

			if (GetParent() is ComboNode)
				return null;

			// Only actions placed in layout content produce click code, and only for Image or Text
			// types; every other case returns null.
			if (GetParent() is LayoutContentNode)
			{
				if (Type == ActionTypeEnum.Image)
					return GenerateMainMethodContentForAction();

				if (Type == ActionTypeEnum.Text)
					return GenerateMainMethodContentForAction();
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// Returns null unless the row-position subroutine is needed.
			if (!NeedSetRowPositionSubrutine)
				return null;

			var sb = new StringBuilder();
			var gridNode = GetParent<BaseGridNode>();
			// Each branch loops over the grid lines and joins the key names with " and " into one
			// If condition; keys A and B give "If A and B".
			if (gridNode.Type == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				var attributes = from attribute in gridNode.GridAttributes
								where attribute.IsKey
								select attribute.Name;
				sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetControlInternalName("Grid"));
				sb.AppendLine("If " + String.Join(" and ", attributes.ToArray()));
				DoUserEvent(sb);
				// Only the base-table branch stops at the first matching line; the other branches
				// keep scanning every line.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else if (gridNode.Type == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// SDT grids match on the variables loaded on scroll; Cast throws if one of them is
				// not an SDTVariableNode.
				var sdtVariables = gridNode.GridSDTVariables
								   .Where(variable => variable.LoadOnScroll)
								   .Cast<SDTVariableNode>()
								   .Select(variable => variable.Name);
				sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetControlInternalName("Grid"));
				sb.AppendLine("If " + String.Join(" and ", sdtVariables.ToArray()));
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}
			else
			{
				var variables = from variable in gridNode.GridVariables
								where variable.IsKey
								select variable.Name;
				sb.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetControlInternalName("Grid"));
				sb.AppendLine("If " + String.Join(" and ", variables.ToArray()));
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
			}

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// A conditional confirm yields two commented sample assignments for the confirmation
			// flag and message, followed by an active line that sets the flag to True, joined with
			// CRLF; other confirm types return null.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode formNode = Root.Form as WebFormNode;
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"", formNode.GetControlInternalName("ConfirmationRequired"), formNode.GetControlInternalName("ConfirmMessage"))
					+ string.Format("\r\n&{0} = True", formNode.GetControlInternalName("ConfirmationRequired"));
			}
			return null;
		}
	}
}
