/*
 * Supplies the designer rules for a standalone action node: which properties it shows, which
 * values it accepts, which form variables it declares, and which code fragments it emits for click
 * handling, grid row positioning and conditional confirmation. Visibility and validation read
 * sibling values such as Type, Condition, DisableType, RowSelection and Confirm from the property
 * bag, so changing one property can show, hide or invalidate others. The generator methods carry
 * an attribute naming the method definition they implement. Each generator returns null when its
 * code is not needed.
 */
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.Collections;
using Jalnora.SELDAZO.ObjectDesigner.EditorUtils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.ExtensionMethods;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("ClickEvent", MethodType_Enum.Constant, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Constant, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.Evaluated, MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Evaluated, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Looks for the actions container at the parent and then the grandparent; when neither
			// is an ActionsNode, actions stays null and the version checks below take their
			// older-component branch.
			ActionsNode actions = (this.GetParent() as ActionsNode) ?? (this.GetParent().GetParent() as ActionsNode);
			switch (propertyName)
			{
				case "Image":
					// From component version 5 the image is always shown; before that only
					// image-type actions show it, so version 4 with a Text type hides it.
					return (actions != null && actions.ComponentVersion >= 5) ? true : (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

				case "DisableImage":
					{
						Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType condition = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");
						// Shown only for an image action that disables under a condition whose
						// text is not empty.
						return (
							propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image &&
							propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable &&
							condition != null &&
							!string.IsNullOrEmpty(condition.ToString()));
					}

				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;

				case "ErrorNoSelectLineMessage":
					// Hidden when no row selection is chosen; otherwise visible only for actions
					// tied to a grid or freestyle grid.
					return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None) ? false : IsStandaloneActionRelatedToGridOrFreestyle;

				case "ErrorSelectMoreThanOneLineMessage":
					// Applies only to single-row selection, where picking several rows is an
					// error.
					return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single) ? IsStandaloneActionRelatedToGridOrFreestyle : false;
				case "RowSelectionScope":
					// For multiple selection, visibility follows whether the enclosing web form
					// supports a selection scope.
					return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple) ? (GetParent<FormNode>() as WebFormNode).SupportsRowSelectionScope : false;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;

				case "DisableType":
					// Actions inside columns or combos never show DisableType; elsewhere it
					// appears once a Condition object exists, even if its text is empty.
					return (this.GetParent() is ColumnsNode) ? false : ((this.GetParent() is ComboNode) ? false : (propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null));

				case "Caption":
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

				case "Tooltip":
					// From component version 18 the tooltip is always shown; earlier versions hide
					// it inside a combo.
					return (actions != null && actions.ComponentVersion >= 18) ? true : !(this.GetParent() is ComboNode);

				case "ActivityLogValue":
					// Enter events never offer activity logging.
					return EventType != EventTypeEnum.Enter && IsActivityLogEnabled();

				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					// Both item lists follow this node's own ActivityLogValue, not the value in
					// the bag.
					return ActivityLogValue;
			}

			// Any property name not listed above is a design error and throws.
			throw new WebPanelDesignerException(string.Format(Constants.INVALID_PROPERTY, propertyName, GetQualifiedName()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// An image is required only for image-type actions; any value passes for other
					// types.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) ? (value != null) : true;
				case "DisableImage":
					{
						Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType condition = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");
						return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image &&
							propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable &&
							condition != null &&
							!string.IsNullOrEmpty(condition.ToString())) ? (value != null) : true;
					}
				case "DisableType":
					{
						Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType condition = propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition");
						// A text action set to Disable is rejected whenever a Condition object is
						// present; for example Type Text, Disable and a non-null condition returns
						// false.
						return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text &&
							(DisableTypeEnum)value == DisableTypeEnum.Disable &&
							(condition != null || !string.IsNullOrEmpty(condition?.ToString()))) ? false : true;
					}
			}

			// Unknown names throw; this message is built from the property name only.
			throw new WebPanelDesignerException(string.Format(Constants.INVALID_PROPERTY, propertyName));
		}

		/// <summary>
		/// Returns false here; being virtual, derived action kinds can report themselves as combo
		/// actions.
		/// </summary>
		public virtual bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// The iterator is lazy, so Type is read only when enumeration starts. An image action
			// yields the Action variable plus the DisableType activity variable, and the
			// DisableEvent one when a disable event is defined; a text action yields only the
			// Action variable.
			if (((ActionTypeEnum)GetPropertyValue(Jalnora.SELDAZO.ObjectDesigner.Constants.TYPE_PROPERTY)) == ActionTypeEnum.Image)
			{
				yield return new FormVariable(this.GetInternalName() + "_Action", "Action", "Image");
				yield return new FormVariable(this.GetInternalName() + "_Action_DisableType", "Activity", Common.DISABLE_CHANGE_ATTRIBUTE_NAME, ComponentObject: variablesPart);

				if (IsDisableEventDefined)
				{
					yield return new FormVariable(this.GetInternalName() + "_Action_DisableEvent", "Activity", Common.DISABLE_EVENT_ATTRIBUTE_NAME, ComponentObject: variablesPart);
				}
			}
			else
			{
				yield return new FormVariable(this.GetInternalName() + "_Action", "Action", "Text");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// No click code for Enter events, for actions inside a combo, or when ClickEventUsage
			// reports true for the parent actions node.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (this.GetParent() is ComboNode)
				return null;

			if (this.GetParent() is ActionsNode && ClickEventUsage((ActionsNode)this.GetParent()))
				return null;

			// Only actions placed directly in layout content, and only Image or Text types, get
			// the main method body; every other case falls through to null.
			if (this.GetParent() is LayoutContentNode) {
				switch (GetActionType(this))
				{
					case ActionTypeEnum.Image:
					case ActionTypeEnum.Text:
						return GenerateMainMethodContentForAction();
				}
			}

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			StringBuilder sFoundCode = new StringBuilder();
			// Skips the routine when no row-position subroutine is needed.
			if (!NeedSetRowPositionSubrutine)
				return null;

			// The nearest grid ancestor decides where the row-matching values come from.
			BaseGridNode base_grid = this.GetParent<BaseGridNode>();
			switch (base_grid.GetGridType())
			{
				case BaseGridNode.GridType_Enum.WithBaseTable:
					{
						// Each primary-key grid attribute is compared with the Value of its
						// column, and the comparisons are joined with " and " into one If.
						var sCollPrimKeyConditions = from prim_key_att in base_grid.GridAttributes where prim_key_att.IsGridPrimKeyVariable() select prim_key_att.GetQualifiedName() + "=" + prim_key_att.GetParent<ColumnNode>().GetQualifiedName() + ".Value";
						sFoundCode.AppendLine("For Each line in " + base_grid.GetQualifiedName("Grid"));
						sFoundCode.AppendLine("If " + string.Join(" and ", sCollPrimKeyConditions.ToArray()));
						// Inserts the user event call inside the If, so it runs only on the
						// matching row.
						DoUserEvent(sFoundCode);
						// Only the base-table branch leaves the loop after the first match; the
						// other branches keep scanning every line.
						sFoundCode.AppendLine("Exit");
						sFoundCode.AppendLine("EndIf");
						sFoundCode.AppendLine("EndFor");
					}
					return sFoundCode.ToString();
				case BaseGridNode.GridType_Enum.SDTGrid:
					// Keeps the SDT variables valid for the condition and compares each one's
					// source with the variable itself.
					var sCollGridAttConditions = (from grid_att in base_grid.GridSDTVariables where grid_att.IsValidForRowPositionCondition() select grid_att).Cast<SDTVariableNode>().Select(grid_att => grid_att.Source.GetQualifiedName() + "=" + grid_att.GetQualifiedName());
					sFoundCode.AppendLine("For Each line in " + base_grid.GetQualifiedName("Grid"));
					sFoundCode.AppendLine("If " + string.Join(" and ", sCollGridAttConditions.ToArray()));
					DoUserEvent(sFoundCode);
					sFoundCode.AppendLine("EndIf");
					sFoundCode.AppendLine("EndFor");
					return sFoundCode.ToString();
				default:
					// Other grid types match rows by comparing each flagged grid variable's source
					// with the variable.
					var sCollGridVarConditions = from grid_var in base_grid.GridVariables where grid_var.IsGridVariableInRowPositionCondition() select grid_var.Source.GetQualifiedName() + "=" + grid_var.GetQualifiedName();
					sFoundCode.AppendLine("For Each line in " + base_grid.GetQualifiedName("Grid"));
					sFoundCode.AppendLine("If " + string.Join(" and ", sCollGridVarConditions.ToArray()));
					DoUserEvent(sFoundCode);
					sFoundCode.AppendLine("EndIf");
					sFoundCode.AppendLine("EndFor");
					return sFoundCode.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// Only a Conditional confirm needs helper code.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode parent_form = GetParent<FormNode>() as WebFormNode;
				// Emits two commented-out template lines for the required flag and message, then
				// an active line setting ConfirmationRequired to True, separated by CRLF.
				return string.Format("//&{0} = True\r\n//&{1} = \".........\"",
					parent_form.GetQualifiedName("ConfirmationRequired"),
					parent_form.GetQualifiedName("ConfirmMessage")) +
					string.Format("\r\n&{0} = True", parent_form.GetQualifiedName("ConfirmationRequired"));
			}
			// Returns null for every other confirm type.
			return null;
		}
	}
}
