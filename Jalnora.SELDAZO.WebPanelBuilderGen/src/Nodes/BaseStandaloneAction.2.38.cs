/*
 * Decides which properties of a standalone action node the web panel designer shows and which
 * values it accepts, and produces generated source text for the action's click event, a
 * row-positioning subroutine and a conditional-confirmation helper. Visibility and validation read
 * sibling values from the property bag and look at the node's place in the tree, its Parent and
 * grandparent, so the same property can be shown in one container and hidden in another. Each
 * generator returns null when the action should emit nothing for that slot; otherwise it builds
 * the text line by line. The ClickEvent and SetRowPosition implementer keys match MethodDef
 * entries declared on the class.
 */
using System;
using System.Text;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Interfaces;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using CommonMethods = Jalnora.Common.Helpers.Methods;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  [VariableDef("Activity")]
  [VariableDef("Action", VariableVisibilityType_Enum.Public, "{InternalName}_Action", true), Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("Event", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'E_{InternalName}'", true), ControlDef("ActionControl", ControlType_Enum.Action, ControlVisibilityType_Enum.Public, "{InternalName}", true), Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("ClickEvent", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "&{InternalName}_Action.Click", true), Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("SetRowPosition", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserSubroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Public, "'E_SetRowPosition({InternalName})'", true), Jalnora.SELDAZO.Common.CodeParseHelper.MethodDefAttribute("UserSub", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.UserSubroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Private, "'U_{InternalName}'", false)]
  public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
  {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      // Takes the parent when it is an ActionsNode, otherwise tries the grandparent; actionsNode
      // stays null when neither is one, and the Image and Tooltip cases then fall back to the
      // action's own settings.
      ActionsNode actionsNode = Parent is ActionsNode ? (ActionsNode)Parent : Parent.Parent as ActionsNode;
      switch (propertyName)
      {
        // DisableType is hidden under column and combo parents; elsewhere it appears only once a
        // Condition object exists.
        case "DisableType":
          if (Parent is ColumnsNode)
          {
            return false;
          }
          if (Parent is ComboNode)
          {
            return false;
          }
          return propertyBag.GetPropertyValue<ConditionType>("Condition") != null;
        // All four checks must pass, for example Type Image, DisableType Disable, and a Condition
        // whose text is non-empty; a Condition object with empty text still hides the property.
        case "DisableImage":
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
          return !string.IsNullOrEmpty((string)propertyBag.GetPropertyValue<ConditionType>("Condition"));
        // An enclosing actions group that shows images exposes Image for every action, whatever
        // its Type.
        case "Image":
          if (actionsNode != null && actionsNode.ShowImages)
          {
            return true;
          }
          return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
        // Caption and AlternateText are mutually exclusive: Image actions get alternate text, all
        // other types get a caption.
        case "Caption":
          return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
        case "AlternateText":
          return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
        // A group that shows tooltips overrides the combo rule below, so a combo child inside such
        // a group still shows Tooltip.
        case "Tooltip":
          if (actionsNode != null && actionsNode.ShowTooltips)
          {
            return true;
          }
          return !(Parent is ComboNode);
        case "ConfirmMessage":
          return propertyBag.GetPropertyValue<ConfirmTypeEnum>("Confirm") != ConfirmTypeEnum.None;
        case "RowSelection":
          return IsStandaloneActionRelatedToGridOrFreestyle;
        // The selection error messages follow from RowSelection: the "none selected" message needs
        // any selection mode, the "more than one" message only Single.
        case "ErrorNoSelectLineMessage":
          if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") == RowSelectionEnum.None)
          {
            return false;
          }
          return IsStandaloneActionRelatedToGridOrFreestyle;
        case "ErrorSelectMoreThanOneLineMessage":
          if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Single)
          {
            return false;
          }
          return IsStandaloneActionRelatedToGridOrFreestyle;
        // Scope matters only for Multiple selection and only when the form pages its rows; the
        // cast chain expects the grandparent to be a WebFormNode.
        case "RowSelectionScope":
          if (propertyBag.GetPropertyValue<RowSelectionEnum>("RowSelection") != RowSelectionEnum.Multiple)
          {
            return false;
          }
          return ((Parent as DesignerNode).Parent as WebFormNode).HasPaging;
        // Enter events never offer an activity log value; for others, availability depends on the
        // web form resolved from the property bag.
        case "ActivityLogValue":
          if (EventType == EventTypeEnum.Enter)
          {
            return false;
          }
          return IsActivityLogAvailable(GetWebFormNode(propertyBag));
        case "ActivityLogItems":
        // Both item lists share one rule, driven by the node's current ActivityLogValue rather
        // than the property bag.
        case "ActivityLogDefaultItems":
          return IsCustomActivityLog(ActivityLogValue);
        default:
          // Any property name not listed here throws, so every property the designer asks about
          // must have a case.
          throw new WebPanelDesignerException(String.Format(CommonMethods.GetString("It was not possible to determine visibility of {0} from {1}"), propertyName, this.DefaultDescriptor.CausedBy));
      }
    }

    /// <summary>
    /// Returns true when value is acceptable; each case accepts anything unless the property is
    /// actually required in the current configuration.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
    {
      switch (propertyName)
      {
        // An image is mandatory only for Image actions.
        case "Image":
          if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
          {
            return value != null;
          }
          return true;
        // Mirrors the visibility rule for DisableImage: a value is required exactly when that
        // property would be shown.
        case "DisableImage":
          if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
          {
            return true;
          }
          if (propertyBag.GetPropertyValue<DisableTypeEnum>("DisableType") != DisableTypeEnum.Disable)
          {
            return true;
          }
          if (propertyBag.GetPropertyValue<ConditionType>("Condition") == null)
          {
            return true;
          }
          if (string.IsNullOrEmpty((string)propertyBag.GetPropertyValue<ConditionType>("Condition")))
          {
            return true;
          }
          return value != null;
        // Only Text actions set to Disable are checked further; value must be a boxed
        // DisableTypeEnum for the cast to succeed.
        case "DisableType":
          if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text)
          {
            return true;
          }
          if ((DisableTypeEnum)value != DisableTypeEnum.Disable)
          {
            return true;
          }
          // With a Condition object present, Disable is rejected for Text actions, even when its
          // text is empty.
          if (propertyBag.GetPropertyValue<ConditionType>("Condition") != null)
          {
            return false;
          }
          return string.IsNullOrEmpty((string)propertyBag.GetPropertyValue<ConditionType>("Condition"));
        default:
          throw new WebPanelDesignerException(String.Format(CommonMethods.GetString("It was not possible to validate {0}"), propertyName));
      }
    }

    /// <summary>
    /// The base node never counts as a combo action; the property is virtual so subclasses can
    /// override it.
    /// </summary>
    public virtual bool IsComboAction
    {
      [MethodImpl(MethodImplOptions.NoInlining)]
      get
      {
        return false;
      }
    }

    [BaseDesignerNodeMethodImplementer("ClickEvent")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GenerateClickEventCode()
    {
      // Click code is skipped for Enter events, for combo parents, for action groups rendered as a
      // combo, and for any parent that is not a LayoutContentNode.
      if (EventType == EventTypeEnum.Enter)
      {
        return null;
      }
      if (Parent is ComboNode)
      {
        return null;
      }
      if (Parent is ActionsNode && ((ActionsNode)Parent).RenderAsCombo)
      {
        return null;
      }
      if (!(Parent is LayoutContentNode))
      {
        return null;
      }
      // Image and Text actions share the same generated body; any other ActionType yields null.
      if (ActionType == ActionTypeEnum.Image)
      {
        return GenerateMainMethodContentForAction();
      }
      if (ActionType != ActionTypeEnum.Text)
      {
        return null;
      }
      return GenerateMainMethodContentForAction();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    [BaseDesignerNodeMethodImplementer("SetRowPosition")]
    public string GenerateSetRowPositionCode()
    {
      StringBuilder stringBuilder = new StringBuilder();
      // When no subroutine is needed the method returns before touching the grid, so no grid
      // ancestor is required in that case.
      if (!NeedSetRowPositionSubrutine)
      {
        return null;
      }
      // A grid ancestor is expected here; how the rows are matched depends on how the grid loads
      // its data.
      BaseGridNode baseGridNode = base.GetParent<BaseGridNode>();
      if (baseGridNode.GridLoadType == BaseGridNode.GridType_Enum.WithBaseTable)
      {
        // Conditions from the flagged attributes are joined with " and "; two conditions c1 and c2
        // give "If c1 and c2", and none gives a bare "If ".
        IEnumerable<string> enumerable = ((IEnumerable<IGridAttributeNode>)baseGridNode.GridAttributes)
          .Where(IsRowPositionAttribute)
          .Select(GetRowPositionCondition);
        stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("For Each line in " + CommonMethods.GetInternalPropertyValue(base.GetParent<BaseGridNode>(), "Grid"));
        stringBuilder.AppendLine("If " + string.Join(" and ", enumerable.ToArray()));
        // The user event text is written inside the If, so it runs for a line that matches all
        // conditions.
        DoUserEvent(stringBuilder);
        // Only this branch leaves the loop at the first match; the other two keep iterating and
        // run the event for every matching line.
        stringBuilder.AppendLine("Exit");
        stringBuilder.AppendLine("EndIf");
        stringBuilder.AppendLine("EndFor");
        return stringBuilder.ToString();
      }
      if (baseGridNode.GridLoadType == BaseGridNode.GridType_Enum.SDTGrid)
      {
        // Cast throws InvalidCastException if a filtered SDT variable is not an SDTVariableNode.
        IEnumerable<string> enumerable2 = ((IEnumerable<IGridSDTVariableNode>)baseGridNode.GridSDTVariables)
          .Where(IsRowPositionSDTVariable)
          .Cast<SDTVariableNode>()
          .Select(GetSDTVariableRowPositionCondition);
        stringBuilder = new StringBuilder();
        stringBuilder.AppendLine("For Each line in " + CommonMethods.GetInternalPropertyValue(base.GetParent<BaseGridNode>(), "Grid"));
        stringBuilder.AppendLine("If " + string.Join(" and ", enumerable2.ToArray()));
        DoUserEvent(stringBuilder);
        stringBuilder.AppendLine("EndIf");
        stringBuilder.AppendLine("EndFor");
        return stringBuilder.ToString();
      }
      // Any other load type matches rows on plain grid variables.
      IEnumerable<string> enumerable3 = ((IEnumerable<IGridVariableNode>)baseGridNode.GridVariables)
        .Where(IsRowPositionVariable)
        .Select(GetVariableRowPositionCondition);
      stringBuilder = new StringBuilder();
      stringBuilder.AppendLine("For Each line in " + CommonMethods.GetInternalPropertyValue(base.GetParent<BaseGridNode>(), "Grid"));
      stringBuilder.AppendLine("If " + string.Join(" and ", enumerable3.ToArray()));
      DoUserEvent(stringBuilder);
      stringBuilder.AppendLine("EndIf");
      stringBuilder.AppendLine("EndFor");
      return stringBuilder.ToString();
    }

    [BaseDesignerNodeMethodImplementer("RequiredConfirm")]
    [MethodImpl(MethodImplOptions.NoInlining)]
    public string GenerateRequiredConfirmHelperCode()
    {
      // Only Conditional confirmation produces a helper; every other confirm type returns null.
      if (Confirm == ConfirmTypeEnum.Conditional)
      {
        // Variable names come from internal property values of the grandparent web form, which
        // must be a WebFormNode.
        WebFormNode webFormNode = (Parent as DesignerNode).Parent as WebFormNode;
        // Emits two commented-out template lines for the flag and the message, then one live line
        // setting the ConfirmationRequired variable to True, all separated by CRLF.
        return String.Format("//&{0} = True\r\n//&{1} = \".........\"", CommonMethods.GetInternalPropertyValue(webFormNode, "ConfirmationRequired"), CommonMethods.GetInternalPropertyValue(webFormNode, "ConfirmMessage"))
          + String.Format("\r\n&{0} = True", CommonMethods.GetInternalPropertyValue(webFormNode, "ConfirmationRequired"));
      }
      return null;
    }
  }
}
