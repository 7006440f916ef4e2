/*
 * Decides, for a standalone action node in the web panel designer, which of its properties are
 * shown and valid, and generates the variables and event code it adds to the panel. Visibility and
 * validity read sibling values from the property bag, and the parent node decides several answers:
 * an actions container, combo, columns node or grid. Code generation returns null when the node
 * adds nothing, and a code string otherwise. The grid row-position code walks the grid's key
 * columns to find the selected row. Any property name not handled in the two switches throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Language.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.GXplorer.Common;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UI.Designers.Impl.WebStandardDesign;
using Jalnora.SELDAZO.WebPanelBuilderGen.UserControls;
using Jalnora.SELDAZO.ObjectDesigner.UI.Managers;
using Artech.Common.Controls;
using Artech.Common.UI.Framework;
using Artech.Common.UI.Framework.Wizards;
using Jalnora.SELDAZO.WebPanelBuilderGen.Enum;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilder.Parsing;
using Jalnora.SELDAZO.ObjectDesigner.UI.Exceptions;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Nodes;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Entities;
using Artech.Common.Language.Code;
using Artech.Udm.Framework.References;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Language;
using Artech.Genexus.Common.Messages;
using Artech.Architecture.Common.Collections;
using Artech.Common;
using Artech.Common.Diagnostics.Log;
using Artech.Genexus.Common.Objects;
using Artech.GXplorer.Common.Interrogators;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UI.Designers.Representation;
using ActionsChangedEventArgs = Jalnora.SELDAZO.ObjectDesigner.UI.Designers.Representation.Native.ActionsChangedEventArgs;
using Jalnora.SELDAZO.ObjectDesigner.UI.Designers.Representation.Native;
using Jalnora.SELDAZO.GenexusExtensions;
using Object = Artech.Architecture.Common.Objects.Object;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true)]
	[MethodDef("UserSub", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Finds the owning ActionsNode at the parent or grandparent level, then answers from the
		/// property bag's current values and the parent type. Each new property must get a case
		/// here, or the final throw fires.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ActionsNode actionsNode = null;
			if (this.GetParent() is ActionsNode)
			{
				actionsNode = (ActionsNode)this.GetParent();
			}
			else if (this.GetParent().GetParent() is ActionsNode)
			{
				actionsNode = (ActionsNode)this.GetParent().GetParent();
			}
			switch (propertyName)
			{
				case "AlternateText":
					return propertyBag.GetPropertyValue<BaseStandaloneAction.ActionTypeEnum>("Type") == BaseStandaloneAction.ActionTypeEnum.Image;
				case "Caption":
					return propertyBag.GetPropertyValue<BaseStandaloneAction.ActionTypeEnum>("Type") != BaseStandaloneAction.ActionTypeEnum.Image;
				case "Tooltip":
					// Tooltip shows when the actions container shows tooltips; otherwise it shows
					// for any parent except a ComboNode.
					if (actionsNode != null && ActionsInterrogator.ShowsTooltips(actionsNode))
					{
						return true;
					}
					return !(this.GetParent() is ComboNode);
				case "Image":
					// Image is forced visible when the container shows images; otherwise it shows
					// only for the Image action type.
					if (actionsNode != null && ActionsInterrogator.ShowsImages(actionsNode))
					{
						return true;
					}
					return propertyBag.GetPropertyValue<BaseStandaloneAction.ActionTypeEnum>("Type") == BaseStandaloneAction.ActionTypeEnum.Image;
				case "DisableType":
					// Inside columns or combos the disable behaviour can't be chosen; elsewhere it
					// shows only once a Condition is set.
					if (this.GetParent() is ColumnsNode || this.GetParent() is ComboNode)
					{
						return false;
					}
					return propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<BaseStandaloneAction.ConfirmTypeEnum>("Confirm") != BaseStandaloneAction.ConfirmTypeEnum.None;
				case "DisableImage":
					// All three must hold: Type is Image, DisableType is Disable, and the
					// Condition is non-null with a non-empty string form. For example, an Image
					// action with DisableType Disable and no condition hides this property.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.ActionTypeEnum>("Type") != BaseStandaloneAction.ActionTypeEnum.Image)
					{
						return false;
					}
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return false;
					}
					if (propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") == null)
					{
						return false;
					}
					return !string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition")));
				case "RowSelection":
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "RowSelectionScope":
					// Scope applies only to Multiple selection, and the root web form must also
					// allow it.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Multiple)
					{
						return false;
					}
					return WebFormInterrogator.AllowsSelectionScope(this.Instance.Root as WebFormNode);
				case "ErrorNoSelectLineMessage":
					// This message shows for both Single and Multiple selection, while the next
					// one shows only for Single.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.None)
					{
						return false;
					}
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.Single)
					{
						return false;
					}
					return this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ActivityLogItems":
				case "ActivityLogDefaultItems":
					// Both item lists depend on this node's own ActivityLogValue, not on the bag
					// passed in.
					return !string.IsNullOrEmpty(this.ActivityLogValue);
				case "ActivityLogValue":
					// Actions bound to the Enter event never show the activity log value.
					if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter)
					{
						return false;
					}
					return ActivityLogInterrogator.IsEnabled(ActivityLogInterrogator.GetModel(propertyBag));
			}
			throw new WebPanelDesignerException(string.Format(WebPanelBuilderGenMessages.UnknownPropertyForNode, propertyName, this.Name));
		}

		/// <summary>
		/// Returns false only for the specific bad combinations checked below; a listed property
		/// outside them is valid, and an unlisted one throws.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// An image is required (non-null) only when the action type is Image.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.ActionTypeEnum>("Type") == BaseStandaloneAction.ActionTypeEnum.Image)
					{
						return value != null;
					}
					return true;
				case "DisableImage":
					// The disabled image is required under the same three conditions that make it
					// visible.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.ActionTypeEnum>("Type") != BaseStandaloneAction.ActionTypeEnum.Image)
					{
						return true;
					}
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return true;
					}
					if (propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") == null)
					{
						return true;
					}
					if (string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition"))))
					{
						return true;
					}
					return value != null;
				case "DisableType":
					// Only Text actions are checked; the Image type returns true here whatever the
					// value.
					if (propertyBag.GetPropertyValue<BaseStandaloneAction.ActionTypeEnum>("Type") != BaseStandaloneAction.ActionTypeEnum.Text)
					{
						return true;
					}
					// The value must be a boxed DisableTypeEnum, or the unboxing cast throws.
					if ((BaseStandaloneAction.DisableTypeEnum)value != BaseStandaloneAction.DisableTypeEnum.Disable)
					{
						return true;
					}
					// Traced: Text type, Disable value and a non-null Condition returns false;
					// with a null Condition, Convert.ToString gives an empty string, so the result
					// is true.
					if (propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition") != null)
					{
						return false;
					}
					return string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType>("Condition")));
			}
			throw new WebPanelDesignerException(string.Format(WebPanelBuilderGenMessages.UnknownProperty, propertyName));
		}

		/// <summary>
		/// Defaults to false; subclasses that act inside combos can override it.
		/// </summary>
		public virtual bool IsComboAction
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// A lazy iterator: nothing is evaluated until enumerated, and no variables are yielded
		/// when the Condition evaluates to false.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			if (this.ExpressionEvaluator.EvaluateExpressions<bool>((IEnumerable<BaseDataItem>)this.Condition, (Func<string, bool?>)null, new Func<IEnumerable<string>>(this.GetRule)))
			{
				IEnumerable<VariableNode> result;
				// Outside a web form, every VariableNode child is returned in child order. Inside
				// one, children are filtered by MustExportVariable and ordered by CreatedDateTime
				// through OrderByDateDescending.
				if (base.GetParent<WebFormNode>() == null)
				{
					result = from node in this.GetChildren()
						where node is VariableNode
						select (VariableNode)node;
				}
				else
				{
					result = (from node in this.GetChildren()
						where node is VariableNode
						select (VariableNode)node).Where(new Func<VariableNode, bool>(base.MustExportVariable))
						.OrderByDateDescending((VariableNode cmp) => cmp.CreatedDateTime);
				}
				foreach (VariableNode v in result)
				{
					// Each yielded variable wraps the node, takes its accessor flag from
					// UseDataProvider, which must hold a bool for the cast, and records this
					// node's instance as its user.
					FormVariable variable = new FormVariable();
					variable.BaseObject = v;
					variable.ForcedAccessor = (bool)this.UseDataProvider;
					variable.UsingNode = this.Instance;
					yield return variable;
				}
			}
		}

		/// <summary>
		/// Null means no Click event is emitted. The checks run in order: Enter-type actions, combo
		/// children and button-group members return null, then any parent that isn't a
		/// LayoutContentNode.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter)
			{
				return null;
			}
			if (this.GetParent() is ComboNode)
			{
				return null;
			}
			if (this.GetParent() is ActionsNode && ActionsInterrogator.IsButtonGroup((ActionsNode)this.GetParent()))
			{
				return null;
			}
			if (!(this.GetParent() is LayoutContentNode))
			{
				return null;
			}
			// Image and Text actions produce the same body; any other action type yields no code.
			if (this.GetAction() == ActionTypeEnum.Image)
			{
				return GenerateMainMethodContentForAction();
			}
			if (this.GetAction() != BaseStandaloneAction.ActionTypeEnum.Text)
			{
				return null;
			}
			return GenerateMainMethodContentForAction();
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The early return runs before the grid lookup, so the code below assumes a
			// BaseGridNode ancestor exists whenever the subroutine is needed.
			if (!this.NeedSetRowPositionSubrutine)
			{
				return null;
			}
			BaseGridNode parent = base.GetParent<BaseGridNode>();
			// Builds a loop over the grid rows whose If line ANDs one condition per key column.
			// Two keys give "If c1 and c2"; with no key columns the line is just "If ". Only this
			// base-table branch emits Exit after the user event, so it stops at the first matching
			// row, while the SDT and variable branches keep iterating.
			if (parent.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
				IEnumerable<string> enumerable = parent.GridAttributes
					.Where((IGridAttributeNode attribute) => attribute.IsKey)
					.Select((IGridAttributeNode attribute) => this.GetAttributeRowCondition(attribute));
				stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
				stringBuilder.AppendLine("If " + string.Join(" and ", enumerable.ToArray()));
				DoUserEvent(stringBuilder);
				stringBuilder.AppendLine("Exit");
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
			}
			else if (parent.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				IEnumerable<string> enumerable2 = parent.GridSDTVariables
					.Where((IGridSDTVariableNode variable) => variable.IsKey)
					.Cast<SDTVariableNode>()
					.Select((SDTVariableNode variable) => BaseStandaloneAction.GetSDTVariableRowCondition(variable));
				stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
				stringBuilder.AppendLine("If " + string.Join(" and ", enumerable2.ToArray()));
				DoUserEvent(stringBuilder);
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
			}
			else
			{
				IEnumerable<string> enumerable3 = parent.GridVariables
					.Where((IGridVariableNode variable) => variable.IsKey)
					.Select((IGridVariableNode variable) => BaseStandaloneAction.GetVariableRowCondition(variable));
				stringBuilder = new StringBuilder();
				stringBuilder.AppendLine("For Each line in " + base.GetParent<BaseGridNode>().GetControlName("Grid"));
				stringBuilder.AppendLine("If " + string.Join(" and ", enumerable3.ToArray()));
				DoUserEvent(stringBuilder);
				stringBuilder.AppendLine("EndIf");
				stringBuilder.AppendLine("EndFor");
			}
			return stringBuilder.ToString();
		}

		/// <summary>
		/// Only Conditional confirmation produces code. It emits two commented-out assignment lines
		/// as a template, then an active line setting the form's confirmation flag to True. Lines
		/// are joined with CRLF, and variable names come from the root web form.
		/// </summary>
		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			if (this.Confirm != BaseStandaloneAction.ConfirmTypeEnum.Conditional)
			{
				return null;
			}
			WebFormNode webForm = this.Instance.Root as WebFormNode;
			return string.Format("//&{0} = True\r\n//&{1} = \".........\"", webForm.GetVariableName("ConfirmationRequired"), webForm.GetVariableName("ConfirmMessage"))
				+ string.Format("\r\n&{0} = True", webForm.GetVariableName("ConfirmationRequired"));
		}
	}
}
