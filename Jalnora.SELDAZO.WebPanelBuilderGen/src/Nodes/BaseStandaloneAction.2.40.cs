/*
 * Defines how a standalone action node behaves in the designer. It decides which of its properties
 * are shown, based on the Type, DisableType, Condition, Confirm and RowSelection values in the
 * property bag, and checks whether a value entered for a property is valid. It also produces
 * generated code. When the node's condition references variables, it emits an "Activity" variable
 * definition. The methods tagged with BaseDesignerNodeMethodImplementer return code text for the
 * method names declared in the class attributes, and they return null when no code is needed for
 * the current parent, event type or settings.
 */
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UI.Constants;
using Jalnora.SELDAZO.ObjectDesigner.BusinessHelper;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Common.Helpers.Structure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Helper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [VariableDef("Activity")]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", isAddParameterListAndComma: true)]
    [MethodDef("SetRowPosition", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", isAddParameterListAndComma: true)]
	[MethodDef("UserSub", MethodType_Enum.UserSub, MethodVisibilityType_Enum.Hide, "'U_{InternalName}'")]
    [ControlDef("ActionControl", ControlType_Enum.Event, ControlVisibilityType_Enum.Public, "{InternalName}", isAddParameterListAndComma: true)]
    [MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", isAddParameterListAndComma: true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		public virtual bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			// Stays null unless the parent or grandparent is an ActionsNode; the Image and Tooltip
			// cases then fall back to rules based only on the property bag.
			ActionsNode actionsNode = null;
			if (this.Parent is ActionsNode)
				actionsNode = this.Parent as ActionsNode;
			else if (this.Parent.Parent is ActionsNode)
				actionsNode = this.Parent.Parent as ActionsNode;

			switch (propertyName)
			{
				case "Caption":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
				case "DisableImage":
					// All three conditions must hold: Type is Image, DisableType is Disable, and a
					// Condition with a non-empty expression exists. With Type=Image,
					// DisableType=Disable and an empty expression, the result is false.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable)
					{
						ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						return condition != null && !String.IsNullOrEmpty(condition.Expression);
					}
					else
						return false;
				case "Image":
					if (actionsNode != null && actionsNode.IsImageEditor)
						return true;
					else
						return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.NoConfirm;
				case "ErrorNoSelectLineMessage":
					// Both row-selection error messages also require the action to be related to a
					// grid or freestyle; the "more than one line" message only applies to Single
					// selection.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None && IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single && IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// Scope is offered only for Multiple selection and only when the root form,
					// cast to WebFormNode, reports support for it.
					return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Multiple && (this.Instance.Root as WebFormNode).SupportsRowSelectionScope;
				case "DisableType":
					// Actions placed under columns or a combo never show DisableType; elsewhere it
					// is shown whenever a condition object exists, even if its expression is
					// empty.
					if (Parent is ColumnsNode || Parent is ComboNode)
						return false;
					return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case "AlternateText":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "Tooltip":
					// An actions node with ShowTooltips forces the tooltip on; otherwise it is
					// hidden only for actions inside a combo.
					if (actionsNode != null && actionsNode.ShowTooltips)
						return true;
					else
						return !(this.Parent is ComboNode);
				case "RowSelection":
					return IsStandaloneActionRelatedToGridOrFreestyle;
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					return ActivityLogValue.Enabled;
				case "ActivityLogValue":
					// Enter-type events never offer activity logging; the other events follow
					// whether the model has activity logging enabled.
					if (EventType == EventTypeEnum.Enter)
						return false;
					else
						return ActivityLogHelper.IsActivityLogEnabled(ActivityLogHelper.GetModel(propertyBag));
			}
			// Reached only when no case matched; the exception message includes both the property
			// name and the node name.
			throw new WebPanelDesignerException(String.Format(WebPanelBuilderGeneratorMessages.SProperty_0_NotFound_ForNode_1, propertyName, Name));
		}

		public virtual bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			// Only Image, DisableImage and DisableType are validated; any other name throws.
			switch (propertyName)
			{
				case "Image":
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return value != null;
					else
						return true;
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") == DisableTypeEnum.Disable)
					{
						ConditionType condition = propertyBag.GetPropertyValue<ConditionType>("Condition");
						// A disable image is required only in the same situation in which
						// IsVisibleProperty shows it; in every other case any value is accepted.
						if (condition != null && !String.IsNullOrEmpty(condition.Expression))
							return value != null;
					}
					return true;
				case "DisableType":
					// The cast runs only when Type is Text, because && short-circuits, so in that
					// case value must be a boxed DisableTypeEnum. Choosing Disable on a text
					// action is valid only while no condition is set.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text && (DisableTypeEnum)value == DisableTypeEnum.Disable)
						return propertyBag.GetPropertyValue<ConditionType>("Condition") == null;
					else
						return true;
				default: 
					throw new WebPanelDesignerException(String.Format(WebPanelBuilderGeneratorMessages.SProperty_0_NotFound, propertyName));
			}	
	    }

		public virtual bool IsComboAction
		{
			get
			{
				return false;
			}
		}

		#region VariablesGenerator
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Yields nothing when there is no condition code or its variables string is empty, so
			// at most one variable is produced.
			if (ConditionCode != null)
			{
				if (ConditionCode.VariablesString.Length != 0)
				{
					FormVariable variable = new FormVariable();
					variable.Type = 1001;
					// Field 0 carries the name "Activity", matching the VariableDef on the class;
					// field 1 carries the variable declarations taken from the condition code.
					variable.Fields.Add(new FormVariableField() { Id = 0, Value = "Activity" });
					variable.Fields.Add(new FormVariableField() { Id = 1, Value = ConditionCode.VariablesString });
					yield return variable;
				}
			}
		}
		#endregion VariablesGenerator

		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Click code is produced only for non-Enter events whose parent is a LayoutContentNode
			// that is neither a combo nor an ActionsNode skipping click events. Even then, the
			// action type must be Image or Text.
			if (EventType == EventTypeEnum.Enter)
				return null;

			if (this.Parent is ComboNode)
				return null;
			else if (this.Parent is ActionsNode && ((ActionsNode)this.Parent).SkipClickEvents)
				return null;
			else if (!(this.Parent is LayoutContentNode))
				return null;
			
			if (Action == ActionTypeEnum.Image || Action == ActionTypeEnum.Text)
				return GenerateMainMethodContentForAction();
			else
				return null;			
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			if (!NeedSetRowPositionSubrutine)
				return null;

			StringBuilder sb = new StringBuilder();

			// Generates a loop over the enclosing grid's lines that runs the user event on each
			// matching line; the match test depends on the grid type.
			BaseGridNode relatedGrid = this.GetParent<BaseGridNode>();

			if (relatedGrid.GridTypeValue == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				// Builds one "Attr_N=&Var" test per key attribute, so the loop stops on the row
				// whose key matches the stored value. With keys A and B this yields "A_N=&A
				// and B_N=&B".
				IEnumerable<string> keyConditions = relatedGrid.GridAttributes.Where(x => x.IsKey).Select(x => {
					// The right-hand side comes from AttributeVariableCodeBuilder, which is passed
					// the inverse of the attribute's ordered flag.
					return String.Format("{0}_N={1}{0}", x.AttributeName, AttributeVariableCodeBuilder.GetAttributeVariableCode(x.AttributeReference, !x.IsOrdered, false, LoadMode.False));
				});

				sb.AppendLine("For Each line in " + relatedGrid.GetProperty("Grid"));
				sb.AppendLine("If " + String.Join(" and ", keyConditions.ToArray()));
				DoUserEvent(sb);
				// Only the base-table loop exits after the first match, because keys identify a
				// single row. The SDT and variable branches keep iterating and run the event on
				// every line that matches.
				sb.AppendLine("Exit");
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				return sb.ToString();
			}
			else if (relatedGrid.GridTypeValue == BaseGridNode.GridType_Enum.SDTGrid)
			{
				// Uses only non-output SDT variables. For a property "Amount" whose reference is
				// "&Item", the condition is "Amount(Mode) = &Item.gxTpr_Mode".
				IEnumerable<string> sdtVariablesConditions = relatedGrid.GridSDTVariables.Where(v => !v.Variable.IsOutput).Cast<SDTVariableNode>().Select(v => {
					return string.Format("{0}(Mode) = {1}.gxTpr_Mode", v.PropertyName, v.VariableReference.PropertyValue);
				});

				sb = new StringBuilder();
				sb.AppendLine("For Each line in " + relatedGrid.GetProperty("Grid"));
				sb.AppendLine("If " + String.Join(" and ", sdtVariablesConditions.ToArray()));
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");
				
				return sb.ToString();
			}
			else
			{
				IEnumerable<string> variablesConditions = relatedGrid.GridVariables.Where(v => !v.Variable.IsOutput).Select(v => {
					// Each non-output variable is compared with its "_M" counterpart; a variable
					// "Qty" yields "Qty = Qty_M".
					return string.Format("{0} = {1}_M", v.VariableName, v.VariableName);
				});

				sb = new StringBuilder();
				sb.AppendLine("For Each line in " + relatedGrid.GetProperty("Grid"));
				sb.AppendLine("If " + String.Join(" and ", variablesConditions.ToArray()));
				DoUserEvent(sb);
				sb.AppendLine("EndIf");
				sb.AppendLine("EndFor");

				return sb.ToString();
			}
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// Only Conditional confirmation gets helper code. It emits two commented sample lines,
			// using the form's ConfirmationRequired and ConfirmMessage names, followed by an
			// active line that sets ConfirmationRequired to True. The lines are joined with CRLF.
			if (Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webForm = this.Instance.Root as WebFormNode;
				return String.Format("//&{0} = True\r\n//&{1} = \".........\"", webForm.GetProperty("ConfirmationRequired"), webForm.GetProperty("ConfirmMessage")) + String.Format("\r\n&{0} = True", webForm.GetProperty("ConfirmationRequired"));
			}
			return null;
		}
	}
}
