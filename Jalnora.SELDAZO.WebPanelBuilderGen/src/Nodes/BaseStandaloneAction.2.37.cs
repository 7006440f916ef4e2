/*
 * Part of an abstract partial class for standalone action nodes in a web panel designer. It
 * decides which properties the designer shows and whether their values are accepted, and it
 * produces source text for the action's events. The class attributes declare methods, a variable
 * and a control whose names are templates built from InternalName. IsVisibleProperty and IsValid
 * dispatch on the property name string and throw WebPanelDesignerException for names they do not
 * handle. Each Generate method returns code text, or null when nothing should be written,
 * depending on the parent node type and the action's settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.C1.Common.Nodes;
using Jalnora.ClassLibrary;
using Jalnora.SELDAZO.CodeModel.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.DomainModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.StaticHelpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.GXplorer.Common;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System.Text;
using Jalnora.Common;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.GridNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[MethodDef("UserSub", MethodType_Enum.ServerAction, MethodVisibilityType_Enum.Protected, "'U_{InternalName}'", false)]
	[MethodDef("ClickEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}_Action.Click", true)]
	[VariableDef("Activity")]
	[ControlDef("ActionControl", ControlType_Enum.ButtonOrImage, ControlVisibilityType_Enum.Private, "{InternalName}", true)]
	[MethodDef("Event", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_{InternalName}'", true)]
	[VariableDef("Action", VariableVisibilityType_Enum.Private, "{InternalName}_Action", true)]
	[MethodDef("SetRowPosition", MethodType_Enum.ServerAction, MethodVisibilityType_Enum.Private, "'E_SetRowPosition({InternalName})'", true)]
	public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
	{
		/// <summary>
		/// Each known name returns from its own branch. Type, RowSelection, Condition and Confirm
		/// are read from propertyBag, while EventType, ActivityLogValue and ParentGridNode come
		/// from the node itself.
		/// </summary>
		public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "ActivityLogValue")
				return (EventType == EventTypeEnum.Action);

			if (propertyName == "Image")
			{
				// When the parent is not a standalone action, CheckIsToolbarAction decides
				// visibility. When it is one, a boolean attribute on that parent hides Image;
				// otherwise Image shows only for the Image type.
				BaseStandaloneAction actionToCheck = ParentGridNode as BaseStandaloneAction;
				if (actionToCheck == null) return CheckIsToolbarAction ();
				if (ActionNodeContainsBooleanAttribute (actionToCheck)) return false;
				return (propertyBag.GetPropertyValue<ActionTypeEnum> ("Type") == ActionTypeEnum.Image);
			}
			if (propertyName == "ActivityLogItems")
				return ActivityLogValue != null && ActivityLogValue.IsBoolean ();
			if (propertyName == "Caption")
				return (propertyBag.GetPropertyValue<ActionTypeEnum> ("Type") != ActionTypeEnum.Image);

			if (propertyName == "Tooltip")
				return (propertyBag.GetPropertyValue<ActionTypeEnum> ("Type") == ActionTypeEnum.Image);
			if (propertyName == "DisableImage")
				return (propertyBag.GetPropertyValue<ActionTypeEnum> ("Type") == ActionTypeEnum.Image);

			// This message shows for any row selection other than None, while the "more than one
			// line" message below needs Single; both also require a grid or freestyle relation.
			if (propertyName == "ErrorNoSelectLineMessage")
				return (propertyBag.GetPropertyValue<RowSelectionEnum> ("RowSelection") != RowSelectionEnum.None) && IsStandaloneActionRelatedToGridOrFreestyle;
            
       		if (propertyName == "AlternateText")
                return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image);

			if (propertyName == "ErrorSelectMoreThanOneLineMessage")
				return (propertyBag.GetPropertyValue<RowSelectionEnum> ("RowSelection") == RowSelectionEnum.Single) && IsStandaloneActionRelatedToGridOrFreestyle;

			// DisableType is hidden under ColumnsNode or ComboNode parents; under any other parent
			// it shows only when a Condition is set.
			if (propertyName == "DisableType")
			{
				if (ParentGridNode is ColumnsNode)
					return false;
				if (ParentGridNode is ComboNode)
					return false;
				else
					return (propertyBag.GetPropertyValue<ConditionType> ("Condition") != null);
			}

			if (propertyName == "ConfirmMessage")
				return (propertyBag.GetPropertyValue<ConfirmTypeEnum> ("Confirm") != ConfirmTypeEnum.False);

			if (propertyName == "RowSelection" || propertyName == "RowSelectionScope")
				return IsStandaloneActionRelatedToGridOrFreestyle;

			// The null check guards IsBoolean here, as in the ActivityLogItems branch above.
			if (propertyName == "ActivityLogDefaultItems")
				return ActivityLogValue != null && ActivityLogValue.IsBoolean();

			// Any name not matched above ends here, so a new property needs its own branch or the
			// designer gets an exception.
			throw new WebPanelDesignerException(StringUtil.Format("Invalid property '{0}' in {1}", propertyName, browsableName));
		}

		/// <summary>
		/// For Image, a null value is rejected only when Type is Image. For DisableType and
		/// DisableImage, a set Condition returns false. With no Condition, DisableType is rejected
		/// only for Text, and DisableImage requires a non-null value only for Image.
		/// </summary>
		public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Image")
			{
				if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && value == null)
					return false;
				return true;
			}

			if (propertyName == "DisableType")
			{
				if (propertyBag.GetPropertyValue<ConditionType> ("Condition") == null)
				{
					if (propertyBag.GetPropertyValue<ActionTypeEnum> ("Type") == ActionTypeEnum.Text)
						return false;
					return true;
				}
				return false;
			}
			if (propertyName == "DisableImage")
			{
				if (propertyBag.GetPropertyValue<ConditionType> ("Condition") == null)
				{
					if (propertyBag.GetPropertyValue<ActionTypeEnum> ("Type") == ActionTypeEnum.Image)
						return (value != null);
					return true;
				}
				return false;
			}
			throw new WebPanelDesignerException(StringUtil.Format("Invalid property '{0}' in {1}", propertyName, browsableName));

		}

		/// <summary>
		/// Subclasses can override this; the base answer is false.
		/// </summary>
		public virtual bool IsComboAction
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Always returns a new empty list, so this class adds no form variables through this
		/// method.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart variablesPart)
		{
			List<FormVariable> vars = new List<FormVariable>();

			return vars;
		}

		[BaseDesignerNodeMethodImplementer("ClickEvent")]
		public string GenerateClickEventCode()
		{
            // No click code is written under command containers, actions, headers, footers or an
            // invisible layout group. Under a ComboNode, code is written only for a non-Enter
            // event with a non-Text type. Under a LayoutContentNode, code is written only for
            // Image actions; every other parent yields null.
            if (ParentGridNode is CommandContainerNode || ParentGridNode is ActionsNode || ParentGridNode is HeaderNode || ParentGridNode is FooterNode || (ParentGridNode is LayoutGroupNode && ((LayoutGroupNode)ParentGridNode).Visible == false))
			{
                //No code must be written
                return null;
			}
            else if (ParentGridNode is ComboNode)
            {
			    if (EventType == EventTypeEnum.Enter)
			    {
			        return null;
                }
                else
                {
                    if (Type == ActionTypeEnum.Text)
                    {
                        //no writes anything in this case
                        return null;
                    }
                    return GenerateMainMethodContentForAction();
                }
            }
		    else if (ParentGridNode is LayoutContentNode)
		    {
                if (ActionTypeEnum.Image == Type)
                {
                    return GenerateMainMethodContentForAction();
                }
			}
			return null;
		}

		[BaseDesignerNodeMethodImplementer("SetRowPosition")]
		public string GenerateSetRowPositionCode()
		{
			StringBuilder sBuilder;
			//Only if there's a subroutine there must be code
			if (!NeedSetRowPositionSubrutine)
			{
				return null;
			}
			// All three grid branches emit the same For Each / If / Exit loop and differ only in
			// how each visible column's condition is written.
			BaseGridNode gridNode = GetParent<BaseGridNode>();
			if (gridNode.GridType == BaseGridNode.GridType_Enum.WithBaseTable)
			{
                //Conditions to filter lines
                IEnumerable<string> conditions = gridNode.GridAttributes.Where(x => x.ColumnIsVisible == true).Select(x => x.GetParent<VariableNode>().Name + " = " + x.ValueVariable);

                // For a base-table grid, each condition uses the name of the column attribute's
                // parent VariableNode. For example, visible columns A and B give "If A = " + A's
                // ValueVariable + " and B = " + B's ValueVariable.
                sBuilder = new StringBuilder();
                sBuilder.AppendLine("For Each line in " + gridNode.GetParent<GridNode>().Name);
                sBuilder.AppendLine("If " + conditions.ToArray().Join<string>(" and "));
				// DoUserEvent writes its text inside the If, so it runs only for the line that
				// matches every condition.
				DoUserEvent(sBuilder);
				// Every variant leaves the loop with Exit after the first match.
				sBuilder.AppendLine("Exit");
				sBuilder.AppendLine("EndIf");
				sBuilder.AppendLine("EndFor");
				return sBuilder.ToString();
			}
			else if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
			{
				//Conditions to filter lines
				IEnumerable<string> conditions = gridNode.GridSDTVariables.Where(x => x.ColumnIsVisible == true).Cast<SDTVariableNode>().Select(x => x.Name + "." + x.FullNameInSDT + " = " + x.ValueVariable);

				// For an SDT grid, the condition names the SDT member as Name.FullNameInSDT. The
				// Cast throws InvalidCastException if a visible item is not an SDTVariableNode.
				sBuilder = new StringBuilder();
				sBuilder.AppendLine("For Each line in " + gridNode.GetParent<GridNode>().Name);
				sBuilder.AppendLine("If " + conditions.ToArray().Join<string>(" and "));
				DoUserEvent(sBuilder);
				sBuilder.AppendLine("Exit");
				sBuilder.AppendLine("EndIf");
				sBuilder.AppendLine("EndFor");
				return sBuilder.ToString();
			}
			else
			{
				//Conditions to filter lines
				IEnumerable<string> conditions = gridNode.GridVariables.Where(x => x.ColumnIsVisible == true).Select(x => x.Name + " = " + x.ValueVariable);

				// Any other grid type compares the grid variables' own names with their
				// ValueVariable.
				sBuilder = new StringBuilder();
				sBuilder.AppendLine("For Each line in " + gridNode.GetParent<GridNode>().Name);
				sBuilder.AppendLine("If " + conditions.ToArray().Join<string>(" and "));
				DoUserEvent(sBuilder);
				sBuilder.AppendLine("Exit");
				sBuilder.AppendLine("EndIf");
				sBuilder.AppendLine("EndFor");
				return sBuilder.ToString();
			}
		}

		[BaseDesignerNodeMethodImplementer("RequiredConfirm")]
		public string GenerateRequiredConfirmHelperCode()
		{
			// Only Conditional confirmation gets helper code. If the form node is not a
			// WebFormNode, the as cast yields null and the next line throws.
			if (this.Confirm == BaseStandaloneAction.ConfirmTypeEnum.Conditional)
			{
				WebFormNode formNode = Instances.Objects.GetFormNode(this) as WebFormNode;

				// There's a helper logic variable
				return StringUtil.Format("//&{0} = True\r\n//&{1} = \".........\"", formNode.ConfirmationRequired, formNode.ConfirmMessage)
					+ StringUtil.Format("\r\n&{0} = True", formNode.ConfirmationRequired);
			}
			// Other confirm types add no helper code.
			return null;
		}
	}
}
