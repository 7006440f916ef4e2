/*
 * Supplies the designer-side behaviour of a standalone action node in a web panel: default values,
 * visibility and validity for its named properties, plus the code for its click event. Each
 * property callback walks an if-chain on the property name and throws WebPanelDesignerException
 * for any name it does not handle. Answers depend on the action's Type, the kind of parent node it
 * sits under, its EventType and the WebPanelDesignerSettings of the owning FormDesignerPart. The
 * class attributes declare the methods, variables and control generated for the node, with names
 * templated on InternalName.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.NodeDefinitions.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commons;
using Jalnora.Udm.Framework;
using LanviRa.ComponentsCommon;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils;
using SELDAZO.Packages.Editors.UI.RuntimeActivityLog;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Framework;
using Jalnora.Common.Properties.Types;
using Jalnora.Core.UI;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Functions.ObjectInterface;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Components.Action;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commons.Extensions;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  [MethodDef("ClickEvent", MethodType_Enum.AdHoc, MethodVisibilityType_Enum.Implemented, "&{InternalName}_Action.Click", true)]
  [VariableDef("Activity")]
  [ControlDef("ActionControl", ControlType_Enum.Rich, ControlVisibilityType_Enum.Implemented, "{InternalName}", true)]
  [VariableDef("Action", VariableVisibilityType_Enum.Implemented, "{InternalName}_Action", true)]
  [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.NotImplemented, "'U_ConfirmNo({InternalName})'", false)]
  [MethodDef("SetRowPosition", MethodType_Enum.Event, MethodVisibilityType_Enum.Implemented, "'E_SetRowPosition({InternalName})'", true)]
  [MethodDef("Event", MethodType_Enum.AdHoc, MethodVisibilityType_Enum.Implemented, "'E_{InternalName}'", true)]
  [MethodDef("UserSub", MethodType_Enum.Event, MethodVisibilityType_Enum.NotImplemented, "'U_{InternalName}'", false)]
  public abstract partial class BaseStandaloneAction : NoSkipAction, IMethodsGenerator, IInitialize, IBaseDesignerNode, IVariablesGenerator, INodeValidProperty
  {
    /// <summary>
    /// Every handled name sets value and returns true, and any other name throws, so this method
    /// never returns false.
    /// </summary>
    public virtual bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      if (propertyName == "Caption")
      {
        // The regex inserts a space wherever a lowercase letter is directly followed by an
        // uppercase one, so "SaveChanges" becomes "Save Changes" while "HTMLExport" stays
        // unchanged. A missing InternalName yields an empty caption.
        value = (object) Regex.Replace(properties.GetPropertyValue<string>("InternalName") ?? string.Empty, "([a-z])([A-Z])", "$1 $2");
      }
      else if (propertyName == "Tooltip" || propertyName == "AlternateText")
      {
        // Only Image actions get a caption-like tooltip and alternate text by default, because
        // they show no visible caption. Every other type defaults to an empty string.
        switch (properties.GetPropertyValue<ActionTypeEnum>("Type"))
        {
          case ActionTypeEnum.Image:
            // As in the Caption branch, a missing InternalName becomes an empty string.
            value = (object) Regex.Replace(properties.GetPropertyValue<string>("InternalName") ?? string.Empty, "([a-z])([A-Z])", "$1 $2");
            break;
          default:
            value = (object) string.Empty;
            break;
        }
      }
      else if (propertyName == "DisableType")
      {
        // Disable is the default only for non-Text actions whose direct parent is a
        // GridColumnsNode. In every other case the default is Hide.
        value = properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text && this.GetParentNode(this) is GridColumnsNode ? (object) BaseStandaloneAction.DisableTypeEnum.Disable : (object) BaseStandaloneAction.DisableTypeEnum.Hide;
      }
      else if (propertyName == "TransactionName")
        value = (object) properties.GetPropertyValue<string>("EntityName");
      else if (propertyName == "RowSelectionScope")
        value = (object) ((FormDesignerPart) this.Part).GetSettingsProperties<WebPanelDesignerSettings>().RowSelectionScope;
      else if (propertyName == "ErrorSelectMoreThanOneLineMessage")
        value = (object) ((FormDesignerPart) this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ErrorSelectMoreThanOneLineMessage;
      else if (propertyName == "ErrorNoSelectLineMessage")
        value = (object) ((FormDesignerPart) this.Part).GetSettingsProperties<WebPanelDesignerSettings>().ErrorNoSelectLineMessage;
      else if (propertyName == "ActivityLogValue")
        value = (object) (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter ? LanviRa.Utils.ActivityLogValue.None : ((Property<LanviRa.Utils.ActivityLogValue>) RuntimeActivityLogPreferences.ActivityLogValueProperty).GetValue((IPropertyBag) RuntimeActivityLogPreferences.GetPreferences(this.Part)));
      else if (propertyName == "ActivityLogDefaultItems")
      {
        // An action with no container grid defaults to Outdated, and one inside a grid defaults to
        // Inserted.
        value = this.GetContainerGrid(this) == null ? (object) ActivityLogDefaultItems.Outdated : (object) ActivityLogDefaultItems.Inserted;
      }
      else
        throw new WebPanelDesignerException(Resources.GetResource("P0011", "(Default Value)") + propertyName + this.FullyQualifiedName);
      return true;
    }

    /// <summary>
    /// Visibility rules for the property editor, keyed on the property name. Like GetDefaultValue,
    /// it throws on any name it does not list.
    /// </summary>
    public virtual bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      // Takes the ActionsNode as the direct parent, or as the grandparent when the action is
      // nested one level deeper, for example inside a group. It is null otherwise.
      ActionsNode actionsNode = this.GetParentNode(this) is ActionsNode ? (ActionsNode) this.GetParentNode(this) : this.GetParentNode(this).ParentNode as ActionsNode;
      if (propertyName == "Caption")
        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image;
      if (propertyName == "Tooltip")
        return actionsNode != null && BaseStandaloneAction.HasTooltipActions(actionsNode) || !(this.GetParentNode(this) is ActionGroupNode);
      if (propertyName == "Image")
        return actionsNode != null && BaseStandaloneAction.HasImageActions(actionsNode) || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
      if (propertyName == "AlternateText")
        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image;
      // DisableImage is shown only when all three hold: the type is Image, DisableType is Disable
      // and the condition text is not blank. IsValid checks the same three conditions.
      if (propertyName == "DisableImage")
        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") == BaseStandaloneAction.DisableTypeEnum.Disable && !string.IsNullOrWhiteSpace(this.GetConditionText(propertyBag));
      if (propertyName == "DisableType")
      {
        // Without a condition the action can never be disabled, so DisableType is hidden. It is
        // also hidden inside columns or groups.
        if (string.IsNullOrEmpty(this.GetConditionText(propertyBag)) || this.GetParentNode(this) is ColumnsNode || this.GetParentNode(this) is ActionGroupNode)
          return false;
        // Directly under an ActionsNode it is always shown. Elsewhere Text actions do not get it.
        return this.GetParentNode(this) is ActionsNode || propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Text;
      }
      if (propertyName == "RowSelection")
        return this.IsStandaloneActionRelatedToGridOrFreestyle;
      // Scope only matters when several rows can be selected, and it also needs the root
      // WebFormNode to support it.
      if (propertyName == "RowSelectionScope")
        return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Multiple && BaseStandaloneAction.IsRowSelectionScopeAvailable(((FormDesignerPart) this.Part).RootNode as WebFormNode);
      // The "more than one line" error only applies to Single selection, where picking several
      // rows is the error case.
      if (propertyName == "ErrorSelectMoreThanOneLineMessage")
        return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") == BaseStandaloneAction.RowSelectionEnum.Single && this.IsStandaloneActionRelatedToGridOrFreestyle;
      if (propertyName == "ErrorNoSelectLineMessage")
        return propertyBag.GetPropertyValue<BaseStandaloneAction.RowSelectionEnum>("RowSelection") != BaseStandaloneAction.RowSelectionEnum.None && this.IsStandaloneActionRelatedToGridOrFreestyle;
      // Enter events never log activity, which matches the None default in GetDefaultValue.
      if (propertyName == "ActivityLogValue")
        return this.EventType != BaseStandaloneAction.EventTypeEnum.Enter && RuntimeActivityLogPreferences.IsActivityLogEnabled(RuntimeActivityLogPreferences.GetModelPreferences(propertyBag));
      // Both item lists follow the node's current ActivityLogValue rather than the value in
      // propertyBag.
      if (propertyName == "ActivityLogDefaultItems" || propertyName == "ActivityLogItems")
        return BaseStandaloneAction.IsActivityLogItemsVisible(this.ActivityLogValue);
      throw new WebPanelDesignerException(Resources.GetResource("P0012", "(Default Value)") + propertyName + this.FullyQualifiedName);
    }

    /// <summary>
    /// Returns false only when a required image is missing. Image is required for Image actions,
    /// and DisableImage is required exactly when it would be visible.
    /// </summary>
    public virtual bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
    {
      if (propertyName == "Image")
        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image || value != null;
      if (propertyName == "DisableImage")
        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image || propertyBag.GetPropertyValue<BaseStandaloneAction.DisableTypeEnum>("DisableType") != BaseStandaloneAction.DisableTypeEnum.Disable || string.IsNullOrWhiteSpace(this.GetConditionText(propertyBag)) || value != null;
      if (propertyName == "DisableType")
        return true;
      // Only Image, DisableImage and DisableType are validated here, so any other name throws.
      throw new WebPanelDesignerException(Resources.GetResource("P0013", "(IsValid)") + propertyName);
    }

    /// <summary>
    /// Base default for actions that are not combo actions. Subclasses may override it.
    /// </summary>
    public virtual bool IsComboAction
    {
      get => false;
    }

    /// <summary>
    /// A null result means no click-event code is emitted for this node.
    /// </summary>
    [BaseDesignerNodeMethodImplementer("ClickEvent")]
    public string GenerateClickEventCode()
    {
      // Enter events and actions inside an ActionGroupNode produce no click code of their own.
      if (this.EventType == BaseStandaloneAction.EventTypeEnum.Enter || this.GetParentNode(this) is ActionGroupNode)
        return (string) null;
      ActionsNode actionsNode = this.GetParentNode(this) as ActionsNode;
      // When the parent ActionsNode holds action-type actions, no per-action click code is
      // generated.
      if (actionsNode != null && BaseStandaloneAction.IsActionTypeActions(actionsNode))
        return (string) null;
      // Code is produced only for Image or Text actions placed directly in a LayoutContentNode.
      // Any other parent or type falls through to null.
      if (this.GetParentNode(this) is LayoutContentNode && (this.eActionType == ActionTypeEnum.Image || this.eActionType == ActionTypeEnum.Text))
        return this.GenerateMainMethodContentForAction();
      return (string) null;
    }
  }
}
