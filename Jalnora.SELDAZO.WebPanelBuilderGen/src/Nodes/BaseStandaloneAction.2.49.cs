/*
 * Supplies the designer-side behaviour of a standalone action node: which properties the designer
 * shows, whether a property value is valid, and the generated code for the node's templated
 * methods and variables. The class attributes declare methods, variables and a control whose names
 * are built from the node's internal name. Methods tagged with BaseDesignerNodeMethodImplementer
 * return the body text for the matching declared method, or null when nothing should be emitted.
 * IsVisibleProperty and IsValid both read related values from the property bag, not from the node,
 * so they reflect pending edits.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Xml.Serialization;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Types;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Helpers.Controls;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Commands.Instructions;
using Jalnora.SELDAZO.ObjectDesigner.Constants;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Interop;
using Jalnora.Genexus.Common.Converters;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.DefinitionExtensions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types.Enums;
using Jalnora.SELDAZO.WebPanelBuilderGen.Descriptors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef(name: "ClickEvent", type: MethodType_Enum.Sub, visibility: MethodVisibilityType_Enum.Protected, template: "&{InternalName}_Action.Click", instantiate: true)]
	[MethodDef(name: "Event", type: MethodType_Enum.Sub, visibility: MethodVisibilityType_Enum.Protected, template: "'E_{InternalName}'", instantiate: true)]
	[MethodDef(name: "UserSub", type: MethodType_Enum.Function, visibility: MethodVisibilityType_Enum.Private, template: "'U_{InternalName}'", instantiate: false)]
	[MethodDef(name: "SetRowPosition", type: MethodType_Enum.Function, visibility: MethodVisibilityType_Enum.Protected, template: "'E_SetRowPosition({InternalName})'", instantiate: true)]
	[VariableDef(name: "Action", visibility: VariableVisibilityType_Enum.Protected, template:"{InternalName}_Action", instantiate: true)]
	[VariableDef(name: "Activity")]
	[ControlDef(name: "ActionControl", type: ControlType_Enum.Action, visibility: ControlVisibilityType_Enum.Protected, template: "{InternalName}", instantiate: true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IVariablesGenerator, INodeValidProperty
	{
		#region Properties
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// The owning actions node is either the direct parent or the grandparent; in any other
			// position actionsNode is null, which the Image and Tooltip cases check before use.
			ActionsNode actionsNode = this.GetParent() is ActionsNode ? (ActionsNode)this.GetParent() : this.GetParent().GetParent() as ActionsNode;
			switch (propertyName)
			{
				case nameof(Caption):
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>(nameof(Type)) == ActionTypeEnum.Image);
				case nameof(Image):
					return (actionsNode != null && actionsNode.ShowsImages) || propertyBag.GetPropertyValue<ActionTypeEnum>(nameof(Type)) == ActionTypeEnum.Image;
				case nameof(AlternateText):
					return propertyBag.GetPropertyValue<ActionTypeEnum>(nameof(Type)) == ActionTypeEnum.Image;
				case nameof(Tooltip):
					// Inside a combo the tooltip depends only on ShowsTooltips; under any other
					// parent it is always shown.
					return (actionsNode != null && actionsNode.ShowsTooltips) || !(this.GetParent() is ComboNode);
				case nameof(DisableImage):
					// A disable image is offered only for an image action that is disabled, rather
					// than handled another way, by a condition whose text is non-empty; IsValid
					// applies the same four tests in negated form.
					return propertyBag.GetPropertyValue<ActionTypeEnum>(nameof(Type)) == ActionTypeEnum.Image
						&& propertyBag.GetPropertyValue<DisableTypeEnum>(nameof(DisableType)) == DisableTypeEnum.Disable
						&& propertyBag.GetPropertyValue<ConditionType>("Condition") != null
						&& !String.IsNullOrEmpty(propertyBag.GetPropertyValue<ConditionType>("Condition").ToString());
				case nameof(DisableType):
					// DisableType only needs a Condition object to exist, even with empty text,
					// while DisableImage also requires that text to be non-empty.
					return !(this.GetParent() is ColumnsNode) && !(this.GetParent() is ComboNode) && propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case nameof(ActivityLogItems):
				case nameof(ActivityLogDefaultItems):
					return !String.IsNullOrEmpty(this.ActivityLogValue);
				case nameof(RowSelection):
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case nameof(RowSelectionScope):
					// Scope is offered only for multiple selection and only when the enclosing web
					// form allows it.
					return propertyBag.GetPropertyValue<RowSelectionEnum>(nameof(RowSelection)) == RowSelectionEnum.Multiple && this.ToParentObjectNode<WebFormNode>().IsRowSelectionScopeAvailable;
				case nameof(ErrorSelectMoreThanOneLineMessage):
					return propertyBag.GetPropertyValue<RowSelectionEnum>(nameof(RowSelection)) == RowSelectionEnum.Single && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case nameof(ErrorNoSelectLineMessage):
					// The no-selection message applies to both Single and Multiple, while the
					// more-than-one message applies only to Single.
					return propertyBag.GetPropertyValue<RowSelectionEnum>(nameof(RowSelection)) != RowSelectionEnum.None && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case nameof(ConfirmMessage):
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>(nameof(Confirm)) != ConfirmTypeEnum.None;
				case nameof(ActivityLogValue):
					return this.EventType != EventTypeEnum.Enter && this.ActionEvent != null;
				default:
					// Any property name without a case is a design error, so every property routed
					// here needs its own case.
					throw new WebPanelDesignerException(String.Format(WebPanelBuilderGen.ResourceManager.GetString(Constants.WebPanel.InvalidPropertyVisibilityCondition), propertyName, this.Name));
			}
		}

		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, Object value)
		{
			switch (propertyName)
			{
				case nameof(Image):
					// Only image actions require an image; for Text or other types any value,
					// including null, is accepted.
					return propertyBag.GetPropertyValue<ActionTypeEnum>(nameof(Type)) == ActionTypeEnum.Image ? (value != null) : true;
				case nameof(DisableImage):
					if (propertyBag.GetPropertyValue<ActionTypeEnum>(nameof(Type)) != ActionTypeEnum.Image
						|| propertyBag.GetPropertyValue<DisableTypeEnum>(nameof(DisableType)) != DisableTypeEnum.Disable
						|| propertyBag.GetPropertyValue<ConditionType>("Condition") == null
						|| String.IsNullOrEmpty(propertyBag.GetPropertyValue<ConditionType>("Condition").ToString()))
						return true;
					// Reached only when all four conditions for showing DisableImage hold, so a
					// shown disable image must be filled in.
					return value != null;
				case nameof(DisableType):
					// For text actions, choosing Disable needs a non-empty condition: Disable with
					// no Condition is invalid, while any other DisableType passes. Non-text
					// actions accept every value.
					return propertyBag.GetPropertyValue<ActionTypeEnum>(nameof(Type)) == ActionTypeEnum.Text
						? ((DisableTypeEnum)value != DisableTypeEnum.Disable || (propertyBag.GetPropertyValue<ConditionType>("Condition") != null && !String.IsNullOrEmpty(propertyBag.GetPropertyValue<ConditionType>("Condition").ToString())))
						: true;
				default:
					throw new WebPanelDesignerException(String.Format(WebPanelBuilderGen.ResourceManager.GetString(Constants.WebPanel.InvalidPropertyValidCondition), propertyName));
			}
		}
		#endregion

		#region Generation
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			// Yields at most one variable, and only for combo actions whose combo is enabled.
			if (IsComboAction && this.IsComboActionEnabled())
				yield return new FormVariable("lineCombo", ComboNode.DefaultComboItemTypeName);
		}

		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode() 
		{
			// Enter-type events produce no click handler body.
			if (this.EventType == EventTypeEnum.Enter)
				return null;

			// Actions inside a combo, or in an actions node flagged as an image freestyle action,
			// get no click body from this method.
			if (this.GetParent() is ComboNode || ((this.GetParent() is ActionsNode parent) && parent.IsImageFreestyleAction))
				return null;

			// Only image or text actions placed directly in layout content produce a click body;
			// every other case falls through to null.
			if (this.GetParent() is LayoutContentNode && (this.Type == ActionTypeEnum.Image || this.Type == ActionTypeEnum.Text))
				return GenerateMainMethodContentForAction();

			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			var sb = new StringBuilder();

			// Returns null before touching the grid, so GetParent<BaseGridNode> is only called
			// when the subroutine is needed.
			if (!this.NeedSetRowPositionSubrutine)
				return null;

			var grid = this.GetParent<BaseGridNode>();
			IEnumerable<string> matchingConditions;
			// Builds one equality test per grid item that has a control, comparing the item with
			// its grid control variable. Base-table grids use the attribute name plus its control
			// index, SDT grids use an SDT-prefixed data item path, and variable grids prefix the
			// name with an ampersand.
			if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				matchingConditions = grid.GridAttributes.Where(a => a.HasControl).Select(a => $"{a.Name}{a.GridControlIndex} = {a.GridControlVariable.PrettyName}");
			else if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				matchingConditions = grid.GridSDTVariables.Where(v => v.HasControl).Cast<SDTVariableNode>().Select(v => $"SDT{v.PrettyName}.{v.DataItemProperty.Name} = {v.GridControlVariable.PrettyName}");
			else
				matchingConditions = grid.GridVariables.Where(v => v.HasControl).Select(v => $"&{v.Name}{v.GridControlIndex} = {v.GridControlVariable.PrettyName}");

			sb = new StringBuilder();
			sb.AppendLine($"For Each line in {this.GetParent<BaseGridNode>().GetControlName("Grid")}");
			// The tests are joined with " and ", so two controlled items A and B give "If <A test>
			// and <B test>"; with no controlled items the If line carries no condition.
			sb.AppendLine($"If {String.Join(" and ", matchingConditions.ToArray())}");
			// The user event code is placed inside the matching row's If block.
			this.DoUserEvent(sb);

			// Only base-table grids leave the loop after the first matching row; other grid types
			// keep iterating and run the user event for every matching row.
			if (grid.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				sb.AppendLine("Exit");

			sb.AppendLine("EndIf");
			sb.AppendLine("EndFor");

			return sb.ToString();
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// A conditional confirm emits two commented-out template lines followed by the active
			// assignment of ConfirmationRequired, joined with CRLF; the property or variable names
			// come from the web form. Other confirm types yield null.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webform = this.ToParentObjectNode<WebFormNode>();
				return $"//&{webform.GetPropertyNameOrVariableName("ConfirmationRequired")} = True\r\n//&{webform.GetPropertyNameOrVariableName("ConfirmMessage")} = \".........\""
					+ $"\r\n&{webform.GetPropertyNameOrVariableName("ConfirmationRequired")} = True";
			}
			return null;
		}

		/// <summary>
		/// Defaults to false; a combo action type overrides this to enable the combo line variable
		/// in GetVariables.
		/// </summary>
		public virtual bool IsComboAction => false;
		#endregion
	}
}
