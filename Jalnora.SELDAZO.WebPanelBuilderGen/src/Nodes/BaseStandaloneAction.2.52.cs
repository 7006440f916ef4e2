/*
 * Decides which designer properties of a standalone action node are shown and whether their values
 * are accepted, and produces the node's condition variables and generated event and subroutine
 * code. IsVisibleProperty and IsValid compare the property name against a fixed set of cases, read
 * related values from the property bag, and inspect the node's parents (ActionsNode, ComboNode,
 * ColumnsNode, LayoutContentNode, WebFormNode, BaseGridNode). Unknown property names raise
 * WebPanelDesignerException. GetVariables is a lazy iterator over the condition's variables after
 * renaming those that start with "&Action.". The Generate methods return code text, or null when
 * there is nothing to emit for the current parent and settings.
 */
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts.Visual;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts.PC;
using Jalnora.SELDAZO.WebPanelBuilderGen.BusinessLogic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Intermediate;
using Jalnora.SELDAZO.WebPanelBuilderGen.Language;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionCapabilities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Capabilities.ActivityLog;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Capabilities.Confirm;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Capabilities.DisableCapability;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Capabilities.Event;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Capabilities.Visible;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.CommonActions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Standalone;
using SELDAZO.Packages.Editors.UI.Controls.Controls.ControlProperties.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents a Base Standalone Action
	/// </summary>
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, @"'E_{InternalName}'", true)]
	[VariableDef("Activity")]
	[MethodDef("UserSub", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Protected, @"'U_{InternalName}'", false)]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, @"{InternalName}", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.UserSubroutine, MethodVisibilityType_Enum.Public, @"'E_SetRowPosition({InternalName})'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, @"{InternalName}_Action", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region IPropertyVisible

		/// <summary>
		/// The first matching name returns, so the order of the checks only matters for names that
		/// appear in more than one test.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Looks one or two levels up for an ActionsNode; actions stays null when neither the
			// parent nor the grandparent is one, and only the Tooltip and Image checks use it.
			ActionsNode actions;
			if (Parent is ActionsNode)
				actions = Parent as ActionsNode;
			else
				actions = Parent.Parent as ActionsNode;

			if (propertyName == "ConfirmMessage")
				return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;

			if (propertyName == "AlternateText")
				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;

			// A Tooltip is shown whenever the enclosing actions enable tooltips; otherwise it is
			// hidden only when the parent is a combo.
			if (propertyName == "Tooltip")
			{
				if (actions != null && actions.IsTooltipEnabled)
					return true;

				return !(Parent is ComboNode);
			}

			// An enclosing ActionsNode with images enabled shows Image for every action type;
			// otherwise only Image-type actions show it.
			if (propertyName == "Image")
			{
				if (actions != null && actions.IsImageEnabled)
					return true;

				return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
			}

			if (propertyName == "Caption")
				return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

			// Columns and combo parents never show DisableType, even when a Condition is set.
			if (propertyName == "DisableType")
			{
				if (Parent is ColumnsNode || Parent is ComboNode)
					return false;

				return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
			}

			if (propertyName == "RowSelection")
				return IsStandaloneActionRelatedToGridOrFreestyle;

			// Needs Multiple row selection and, in addition, a web form ancestor that enables row
			// selection scope.
			if (propertyName == "RowSelectionScope")
			{
				if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
					return false;

				WebFormNode webform = GenerationUtilities.FindFirstParentOfType(this, typeof(WebFormNode)) as WebFormNode;
				return webform.IsRowSelectionScopeEnabled;
			}

			// Shown only for Single selection, while the "no line selected" message below is shown
			// for any selection other than None.
			if (propertyName == "ErrorSelectMoreThanOneLineMessage")
				return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single &&
							 IsStandaloneActionRelatedToGridOrFreestyle;

			if (propertyName == "ErrorNoSelectLineMessage")
				return propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None &&
							 IsStandaloneActionRelatedToGridOrFreestyle;

			// Visible only for an Image action whose DisableType is Disable and whose Condition
			// exists and is complete.
			if (propertyName == "DisableImage")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image ||
						propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
					return false;

				return (propertyBag.GetPropertyValue<ConditionType>("Condition") != null &&
								propertyBag.GetPropertyValue<ConditionType>("Condition").IsComplete);
			}

			// Depends on this node's ActivityLogValue, not on a value in the property bag.
			if (propertyName == "ActivityLogItems" || propertyName == "ActivityLogDefaultItems")
				return !string.IsNullOrEmpty(ActivityLogValue);

			if (propertyName == "ActivityLogValue")
				return EventType != EventTypeEnum.Enter;

			// Reached by any name not handled above; the message includes the node's qualified
			// name.
			throw new WebPanelDesignerException(
				string.Format("Undefined property: {0}. Review: {1}",
					propertyName,
					GenerationUtilities.GetQualifiedName(this)));
		}

		/// <summary>
		/// Returns true when value is acceptable for propertyName, judged against the other values
		/// already in the property bag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// An Image action requires a non-null image; the other action types accept any value,
			// null included.
			if (propertyName == "Image")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					return value != null;

				return true;
			}

			// Mirrors the DisableImage visibility rule: an image is required only for an Image
			// action with DisableType Disable and a complete Condition.
			if (propertyName == "DisableImage")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image ||
						propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
					return true;

				if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null ||
						!propertyBag.GetPropertyValue<ConditionType>("Condition").IsComplete)
					return true;

				return value != null;
			}

			// value is cast to DisableTypeEnum, so it must be that enum. For example, Type Text,
			// value Disable and a Condition that is set give false, while the same value with no
			// Condition gives true.
			if (propertyName == "DisableType")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text ||
						(DisableTypeEnum)value != DisableTypeEnum.Disable)
					return true;

				return propertyBag.GetPropertyValue<ConditionType>("Condition") == null;
			}

			// Property names not handled above raise an exception.
			throw new WebPanelDesignerException(
				string.Format("There was a problem trying to validate the Node {0}",
					propertyName));
		}

		#endregion IPropertyVisible

		/// <summary>
		/// Returns false here; subclasses may override it.
		/// </summary>
		public virtual bool IsComboAction
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}


		#region IVariablesGenerator Members

		/// <summary>
		/// Runs deferred, and yields nothing when the condition is not valid.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart variablesPart)
		{
			if (this.Condition.IsValidCondition())
			{
				/*
					When creating a LinkTarget{} we are checking for any &variable inside it. If that &variable belong
					to &Action we want it to output as &Action.Variable.
					We try to remove the &Action. and treat the variable as it was outputed correctly and as we will modify
					the ouput of the &variable, code will crash because it was decided that variable shouldn't be a VarSource
					but a ConditionValue (if we do that modification in the source code, then it won't be consider as a 
					VarSource and we don't want that.
				 */
				IEnumerable<FormVariable> variablesInside = this.Condition.GetVariables(variablesPart).
																											 Where
																											 (v =>
																												v.Name.StartsWith(
																													"&Action."));

				// Count() and the foreach each enumerate the deferred query, so
				// Condition.GetVariables is called once for each of them.
				if (variablesInside.Count() > 0)
				{
					foreach (FormVariable variableInside in variablesInside)
					{
						// Any exception raised while resolving one variable leaves that variable
						// unchanged, and the loop moves on to the next.
						try
						{
							// The name without its "&Action." prefix is resolved against this
							// node. On a match, Method is cleared and the name and data type come
							// from the resolved info.
							VariableAndAttributeInfo info =
								GenerationUtilities.GetAttributeFromCondition(variableInside.Name.Replace("&Action.", ""), this);
							if (info != null)
							{
								variableInside.Method = "";
								variableInside.Name = "&Action." + info.Name;
								variableInside.DataType = info.DataTypeInfo;
							}
						}
						catch
						{
						}
					}
				}
				// The variables yielded come from a fresh call to Condition.GetVariables.
				foreach (FormVariable variable in this.Condition.GetVariables(variablesPart))
					yield return variable;
			}
		}

		#endregion IVariablesGenerator Members

		#region IMethodsGenerator Members

		/// <summary>
		/// A null result means no click event code for this action.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateClickEventCode()
		{
			// Enter events, combo parents and ActionsNode parents that generate their own click
			// events all return null before the layout check is reached.
			if (EventType == EventTypeEnum.Enter)
			{
				return null;
			}

			if (Parent is ComboNode)
				return null;

			if (Parent is ActionsNode && ((ActionsNode)Parent).GeneratesClickEvents)
				return null;

			// If action is created as LayoutSectionAction, there won't be an ActionsNode parent but directly the Layout
			if (Parent is LayoutContentNode && (Type == ActionTypeEnum.Image || Type == ActionTypeEnum.Text))
				return this.GenerateMainMethodContentForAction();

			return null;
		}

		/// <summary>
		/// Emits a loop over the grid's lines with an If that joins the terms of the new-instance
		/// items with " and ". For example, items A and B give "If A and B", and DoUserEvent writes
		/// the body inside it.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateSetRowPositionCode()
		{
			StringBuilder builder = null;

			if (!this.NeedSetRowPositionSubrutine)
				return null;

			// The grid type selects where the If terms come from: attribute names, SDT expression
			// values, or variable names.
			BaseGridNode gridNode = GetParent<BaseGridNode>();

			switch (gridNode.GridType)
			{
				// Only this branch writes Exit before EndIf, so the loop ends at the first line
				// that matches.
				case BaseGridNode.GridType_Enum.WithBaseTable:
					var usedAttributes = gridNode.GridAttributes.Where(x => x.UseNewInstItem)
																											.Select(insertedNewAttr => insertedNewAttr.Name);

					builder = new StringBuilder();

					builder.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetFirstNameParent("Grid"));
					// When no attribute has UseNewInstItem, the join is empty and the line is just
					// "If ".
					builder.AppendLine("If " + String.Join(" and ", usedAttributes.ToArray()));
					DoUserEvent(builder);

					builder.AppendLine("Exit");
					builder.AppendLine("EndIf");

					builder.AppendLine("EndFor");
					return builder.ToString();

				// Cast throws if any SDT variable with UseNewInstItem is not an SDTVariableNode.
				case BaseGridNode.GridType_Enum.SDTGrid:
					var vars = gridNode.GridSDTVariables.Where(x => x.UseNewInstItem)
																				.Cast<SDTVariableNode>()
																				.Select(insertedNewAttr => insertedNewAttr.Expression.Value);

					builder = new StringBuilder();

					builder.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetFirstNameParent("Grid"));
					builder.AppendLine("If " + String.Join(" and ", vars.ToArray()));
					DoUserEvent(builder);

					builder.AppendLine("EndIf");

					builder.AppendLine("EndFor");
					return builder.ToString();

				// Every grid type other than the two above uses the names of the grid variables.
				default:
					var usedVariables = gridNode.GridVariables.Where(x => x.UseNewInstItem)
																										.Select(insertedNewAttr => insertedNewAttr.Variable.Name);

					builder = new StringBuilder();

					builder.AppendLine("For Each line in " + GetParent<BaseGridNode>().GetFirstNameParent("Grid"));
					builder.AppendLine("If " + String.Join(" and ", usedVariables.ToArray()));
					DoUserEvent(builder);

					builder.AppendLine("EndIf");

					builder.AppendLine("EndFor");
					return builder.ToString();
			}
		}

		/// <summary>
		/// Produces code only for Conditional confirmation; every other confirm type gives null.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webform = GenerationUtilities.FindFirstParentOfType(this, typeof(WebFormNode)) as WebFormNode;

				// The first two lines, joined with \r\n, are commented-out assignments of the web
				// form's ConfirmationRequired and ConfirmMessage variables. The third line is
				// active and sets ConfirmationRequired to True.
				return string.Format(
					"//&{0} = True\r\n//&{1} = \".........\"", webform.GetVariableName("ConfirmationRequired"),
					webform.GetVariableName("ConfirmMessage")) + string.Format("\r\n&{0} = True",
						webform.GetVariableName("ConfirmationRequired"));
			}

			return null;
		}

		#endregion IMethodsGenerator Members
	}
}
