/*
 * Decides which designer properties of a standalone action are shown and which values are
 * accepted. It also lists the extra form variables the action needs and emits generated source
 * text for its click event, its row-positioning subroutine and a conditional-confirm helper. The
 * class attributes declare variables, a control and methods whose name templates contain
 * {InternalName}. The BaseDesignerNodeMethodImplementer attribute ties each generator method to
 * one of those declared method names. A generator returns null when the node should emit nothing
 * for that method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Drawing.Other;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Xpz;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LayoutContent.Grid;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wrappers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Xpz.WebPanel;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Wrappers.Api;
using Artech.Udm.Framework;
using static Jalnora.SELDAZO.ObjectDesigner.Types.Xpz.ExtendedColumn;
using Column = Jalnora.SELDAZO.ObjectDesigner.Types.Xpz.Column;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("Action", VariableVisibilityType_Enum.PublicAndPrivate, "{InternalName}_Action", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.BodyAndPopup, ControlVisibilityType_Enum.PublicAndPrivate, "{InternalName}", true)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "&{InternalName}_Action.Click", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.PublicAndPrivate, "'E_{InternalName}'", true)]
	[MethodDef("UserSub", MethodType_Enum.Sub, MethodVisibilityType_Enum.Public, "'U_{InternalName}'")]
	[MethodDef("SetRowPosition", MethodType_Enum.Sub, MethodVisibilityType_Enum.PublicAndPrivate, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		#region Properties

		/// <summary>
		/// Answers visibility for a fixed set of property names, and any other name throws, so a
		/// new property on the node needs its own case here. The enclosing actions container is
		/// looked up at parent or grandparent level and may be null. Only the Image and Tooltip
		/// cases use it.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ActionsNode actionsNode = this.GetParent() as ActionsNode ?? this.GetParent().GetParent() as ActionsNode;

			switch (propertyName)
			{
				case "RowSelection":
					return this.IsStandaloneActionRelatedToGridOrFreestyle;

				case "RowSelectionScope":
					// RowSelectionScope is shown only for Multiple selection, and then only when
					// BaseUtils.IsWorkWithDevices holds for the root form.
					return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple) ? false : BaseUtils.IsWorkWithDevices(this.Document.RootNode as WebFormNode);

				case "ErrorNoSelectLineMessage":
					// The no-selection message applies to both Single and Multiple modes, while
					// the more-than-one message below applies only to Single.
					return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.None) && this.IsStandaloneActionRelatedToGridOrFreestyle;
				case "ErrorSelectMoreThanOneLineMessage":
					return (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.Single) && this.IsStandaloneActionRelatedToGridOrFreestyle;

				case "ActivityLogValue":
					// Enter events never show the activity log value; for other events it depends
					// on whether activity logging is enabled for the model taken from the bag.
					return (this.EventType == EventTypeEnum.Enter) ? false : BaseUtils.IsActivityLogEnabled(BaseUtils.GetModel(propertyBag));
				case "ActivityLogDefaultItems":
				case "ActivityLogItems":
					// Both item lists stay hidden while the node's own ActivityLogValue is empty;
					// this reads the node, not the property bag.
					return this.ActivityLogValue.Count == 0 ? false : true;
				case "ConfirmMessage":
					return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;

				case "AlternateText":
					// Equivalent to Type == Image, so alternate text shows only for image actions;
					// Caption below is its exact complement.
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image);

				case "Image":
					// A container that allows image actions shows Image for every action type;
					// otherwise only image actions show it.
					if (actionsNode != null && actionsNode.AllowImageActions)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
				case "DisableType":
					// Actions inside columns or combos never offer DisableType; elsewhere it
					// appears once a Condition exists.
					if (this.GetParent() is ColumnsNode || this.GetParent() is ComboNode)
					{
						return false;
					}
					return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
				case "DisableImage":
					// DisableImage needs all of these: an image action, DisableType set to
					// Disable, and a non-null Condition whose string form is non-empty. IsValid
					// applies the same test, so a value is demanded only when the property is
					// visible.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return false;
					}

					if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
					{
						return false;
					}

					if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null)
					{
						return false;
					}
					return !string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<ConditionType>("Condition")));

				case "Caption":
					return !(propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);
				case "Tooltip":
					// Combo children hide tooltips unless the containing actions node allows them.
					if (actionsNode != null && actionsNode.AllowTooltips)
					{
						return true;
					}
					return !(this.GetParent() is ComboNode);

				default:
					throw new WebPanelDesignerException(string.Format(Resources.InvalidPropertyName, propertyName, this.Description));
			}
		}

		/// <summary>
		/// Checks a candidate value against the other values in the bag; unknown property names
		/// throw.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Image":
					// An image is required only for image actions; any value, including null,
					// passes for other types.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						return value != null;
					}
					return true;
				case "DisableImage":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image
						|| propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable
						|| propertyBag.GetPropertyValue<ConditionType>("Condition") == null
						|| string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<ConditionType>("Condition"))))
					{
						return true;
					}
					return value != null;
				case "DisableType":
					// A text action may be set to Disable only without a Condition. With a
					// condition present it is rejected. With none, Convert.ToString of null gives
					// an empty string, so the result is true.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Text && (DisableTypeEnum)value == DisableTypeEnum.Disable)
					{
						if (propertyBag.GetPropertyValue<ConditionType>("Condition") != null)
						{
							return false;
						}
						return string.IsNullOrEmpty(Convert.ToString(propertyBag.GetPropertyValue<ConditionType>("Condition")));
					}
					return true;
				default:
					throw new WebPanelDesignerException(string.Format(Resources.InvalidValidationPropertyName, propertyName));
			}
        }

		public virtual bool IsComboAction
		{
			get { return false; }
		}

		#endregion

        #region IVariablesGenerator method

        /// <summary>
        /// Yields variables lazily, so nothing is evaluated until the caller enumerates.
        /// </summary>
        public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
        {
			if (Type == ActionTypeEnum.Image)
			{
				// An image action with a disable condition gets a Boolean {InternalName}_Enabled
				// variable carrying the condition text.
				if(this.Condition != null && this.DisableType == DisableTypeEnum.Disable)
				{
					yield return new FormVariable(variablesPart.Design.PropertiesObject, this.Condition.ToString(KBObjectPart.KBObjectWriter), "Boolean", "{InternalName}_Enabled");
				}
				// The DISABLED flag is added only when the UI disable image is registered as an
				// images variable at WPGlobal scope.
				if (UI.WebPanelDisableImage != null && VariablesPartHandler.Has(VariablesPart.Variable_Type.Images, variablesPart.Design.PropertiesObject, UI.WebPanelDisableImage.Name, VariablesPart.VariableScope_Enum.WPGlobal))
				{
					yield return new FormVariable(variablesPart.Design.PropertiesObject, this.UI.WebPanelDisableImage.KBName, "Boolean", "{InternalName}" + "_" + "DISABLED");
				}
			}

			// Runs only when attributes are included and at least one parameter is user defined.
			// Then every parameter with a non-null Parameter is considered, not just the
			// user-defined ones.
			if (variablesPart.IncludeAttributes && this.SDActionParameters.Count(WebPanelAttributeUtils.IsUserDefined) > 0)
				{
					foreach (ActionParameter parameter in this.SDActionParameters)
					{
						if (parameter.Parameter != null)
						{
							// Skips a parameter that some grid attribute node under the
							// grandparent already maps. The position passed is one-based, so Index
							// 0 is checked as 1.
							if (!this.GetParent().GetParent().GetNodes().Any((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node) => node is IGridAttributeNode && ((IGridAttributeNode)node).IsAttributeFromActionParmeter("{InternalName}", parameter.Index + 1)))
						{
							yield return new FormVariable(variablesPart.Design.PropertiesObject, parameter.Parameter.Type.ToExternalName(), "{InternalName}_" + parameter.Parameter.Name, DefaultAttributeRequired(parameter));
						}
					}
				}
			}
        }

        #endregion

        #region Code Generator

		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
			// Click code is produced only for actions placed directly in layout content.
			// Enter-type, combo and in-grid actions get none, and Image and Text actions generate
			// the same content.
			if (this.EventType == EventTypeEnum.Enter)
			{
				return null;
			}
			if (this.GetParent() is ComboNode)
			{
				return null;
			}
			if (this.GetParent() is ActionsNode && ((ActionsNode)this.GetParent()).IsInsideGrid)
			{
				return null;
			}
			if (this.Type == ActionTypeEnum.Image && this.GetParent() is LayoutContentNode)
			{
				return this.GenerateMainMethodContentForAction();
			}
			if (this.Type == ActionTypeEnum.Text && this.GetParent() is LayoutContentNode)
			{
				return this.GenerateMainMethodContentForAction();
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			// When the subroutine is not needed the method returns null, so no code is emitted.
			if (NeedSetRowPositionSubrutine)
			{
				StringBuilder codeContent = new StringBuilder();
				BaseGridNode gridNode = GetParent<BaseGridNode>();
				if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
				{
					// For base-table grids the If joins each grid attribute that is not a Column
					// with " and ". Two such variables A and B give "If A and B". Only this branch
					// writes Exit, leaving the loop after the first matching line.
					IEnumerable<string> constConditions = from gVar in gridNode.GridAttributes
														  where !(gVar.Attribute is Column)
														  select ((IGridVariableNode)gVar).GetVariableName("Grid");
					codeContent.AppendLine(String.Format("For Each line in {0}", GetParent<BaseGridNode>().Name("Grid")));
					codeContent.AppendLine(String.Format("If {0}", string.Join(" and ", constConditions.ToArray())));
					DoUserEvent(codeContent);
					codeContent.AppendLine("Exit");
					codeContent.AppendLine("EndIf");
					codeContent.AppendLine("EndFor");
					return codeContent.ToString();
				}
				if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					// SDT grids match on the GridOccurrence of SDT variables whose RowSize exceeds
					// 1. The Cast throws if such a node is not an SDTVariableNode.
					IEnumerable<string> conditons = from sdtVar in (from gVar in gridNode.GridSDTVariables where gVar.RowSize>1 select gVar).Cast<SDTVariableNode>()
													select sdtVar.GridOccurrence ;
					codeContent.AppendLine(String.Format("For Each line in {0}", GetParent<BaseGridNode>().Name("Grid")));
					codeContent.AppendLine(String.Format("If {0}", string.Join(" and ", conditons.ToArray())));
					DoUserEvent(codeContent);
					codeContent.AppendLine("EndIf");
					codeContent.AppendLine("EndFor");
					return codeContent.ToString();
				}
				// Any other grid type matches on its key grid variables.
				IEnumerable<string> variableConditions = from gVar in gridNode.GridVariables
														 where gVar.IsKey
														 select gVar.GetVariableName("Grid");
				codeContent.AppendLine(String.Format("For Each line in {0}", GetParent<BaseGridNode>().Name("Grid")));
				codeContent.AppendLine(String.Format("If {0}", string.Join(" and ", variableConditions.ToArray())));
				DoUserEvent(codeContent);
				codeContent.AppendLine("EndIf");
				codeContent.AppendLine("EndFor");
				return codeContent.ToString();
			}
			else
			{
				return null;
			}
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// Only Conditional confirmation emits code. It writes two commented-out assignments as
			// a template, then a live assignment setting the root form's ConfirmationRequired
			// variable to True, with CRLF between lines.
			if (this.Confirm == ConfirmTypeEnum.Conditional)
			{
				WebFormNode webFormNode = this.Document.RootNode as WebFormNode;
				return String.Format("//&{0} = True\r\n//&{1} = \".........\"", webFormNode.GetVariableName("ConfirmationRequired"), webFormNode.GetVariableName("ConfirmMessage"))
					+ String.Format("\r\n&{0} = True", webFormNode.GetVariableName("ConfirmationRequired"));
			}
			return null;
		}

		#endregion
	}
}
