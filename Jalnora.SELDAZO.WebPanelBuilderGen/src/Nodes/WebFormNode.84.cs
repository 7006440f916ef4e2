/*
 * Declares, through attributes on the WebForm node class, the named variables, methods and
 * controls the node is tied to, and implements two property hooks keyed by property name.
 * IsVisibleProperty decides which properties are visible from the node's current state, and
 * GetDefaultValue supplies each property's initial value from the model, the designer settings or
 * the passed property bag. Both methods handle a fixed set of names and throw
 * WebPanelDesignerException for any other. Several names appear in both methods, so a property
 * added to one usually needs a matching case in the other.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Interop.Wizards;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Wizards;
using Jalnora.Architecture.Language.Attributes;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Events;
using Jalnora.Common.Framework.Interop.UI;
using Jalnora.Common.Framework.UIComponents;
using Jalnora.Common.Framework.Utils;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.UI;
using Jalnora.Core.UI.UIT;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Wizards;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   // Each attribute pairs a definition name with a visibility level and a target name, the last
   // argument being a boolean flag. Some target names embed {InternalName}, so each node gets its
   // own copy, such as MultipleFilterItem_{InternalName}. Method targets in quotes, such as
   // 'U_OpenPage', follow the quoted event-name form. The two ActivityLog variable attributes pass
   // only a name.
   [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.System, "MultipleFilterItem_{InternalName}", true)]
   [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
   [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDT_{InternalName}", true)]
   [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.System, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
   [MethodDef("PopOverClearComponent", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
   [MethodDef("PopOverActivateComponent", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
   [MethodDef("OpenPage", MethodType_Enum.PredefinedEventMethod, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
   [ControlDef("ContextHelpUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.System, "ContextHelpUserControl", true)]
   [ControlDef("LineSeparatorUserControl", ControlType_Enum.None, ControlVisibilityType_Enum.System, "LineSeparatorUserControl", true)]
   [MethodDef("UserWizardConfirm", MethodType_Enum.PredefinedEventMethod, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
   [MethodDef("RefreshPage", MethodType_Enum.PredefinedEventMethod, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
   [MethodDef("StartPage", MethodType_Enum.PredefinedEventMethod, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
   [MethodDef("ConfirmNo", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.System, "'ConfirmNo'", true)]
   [MethodDef("GlobalWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.System, "GlobalEvents.SELDAZO_WizardConfirm", true)]
   [MethodDef("ConfirmYes", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.System, "'ConfirmYes'", true)]
   [MethodDef("Start", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "Start", false)]
   [MethodDef("Refresh", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.Private, "Refresh", false)]
   [ControlDef("PopOverSection", ControlType_Enum.None, ControlVisibilityType_Enum.System, "PopOver_Section", true)]
   [ControlDef("PopOverWebComponent", ControlType_Enum.None, ControlVisibilityType_Enum.System, "PopOver_WC", true)]
   [ControlDef("PopOverUserControlName", ControlType_Enum.None, ControlVisibilityType_Enum.System, "PopOver_UC", true)]
   [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.None, ControlVisibilityType_Enum.System, "Table_LineSeparator_ContextHelp_Container", true)]
   [ControlDef("ButtonConfirmNo", ControlType_Enum.None, ControlVisibilityType_Enum.System, "I_ButtonConfirmNo", true)]
   [ControlDef("ButtonConfirmYes", ControlType_Enum.None, ControlVisibilityType_Enum.System, "I_ButtonConfirmYes", true)]
   [ControlDef("Section_CondConf_Dialog", ControlType_Enum.None, ControlVisibilityType_Enum.System, "Section_CondConf_Dialog", true)]
   [ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.None, ControlVisibilityType_Enum.System, "Confirm_Hidden_ActionsTable", true)]
   [ControlDef("Section_CondConf_DialogInner", ControlType_Enum.None, ControlVisibilityType_Enum.System, "Section_CondConf_Dialog_Inner", true)]
   [VariableDef("GridColumn", VariableVisibilityType_Enum.System, "GridColumn", true)]
   [VariableDef("Message", VariableVisibilityType_Enum.System, "Message", false)]
   [VariableDef("TrnContext", VariableVisibilityType_Enum.System, "TrnContext", false)]
   [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.SystemPublic, "MultiRowCurrentIndex", true)]
   [VariableDef("InCollection", VariableVisibilityType_Enum.SystemPublic, "InCollection", true)]
   [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.System, "TrnContextAtt", false)]
   [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.System, "GridStateFilterValue", true)]
   [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.System, "ServerDateVariable", true)]
   [VariableDef("GridStateKey", VariableVisibilityType_Enum.System, "GridStateKey", true)]
   [VariableDef("GridState", VariableVisibilityType_Enum.SystemPublic, "GridState", true)]
   [VariableDef("HttpRequest", VariableVisibilityType_Enum.System, "HttpRequest", false)]
   [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.System, "ConfirmationRequired", true)]
   [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.SystemPublic, "ConfirmationSubId", true)]
   [VariableDef("ActivityList", VariableVisibilityType_Enum.SystemPublic, "ActivityList", true)]
   [VariableDef("ActivityListItem", VariableVisibilityType_Enum.SystemPublic, "ActivityListItem", true)]
   [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.System, "ConfirmMessage", true)]
   [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.SystemPublic, "LineSeparatorControlsList", true)]
   [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.System, "LineSeparatorControlsListItem", true)]
   [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.SystemPublic, "ControlsList", true)]
   [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.System, "ControlsListItem", true)]
   [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.System, "ServerNowVariable", true)]
   [VariableDef("GridColumns", VariableVisibilityType_Enum.System, "GridColumns", true)]
   [VariableDef("CurrentColumn", VariableVisibilityType_Enum.System, "CurrentColumn", true)]
   [VariableDef("FoundColumn", VariableVisibilityType_Enum.System, "FoundColumn", true)]
   [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.System, "PopOverControlsItem", true)]
   [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.System, "PopOverSelectedUrl", true)]
   [ControlDef("TableConditionalConfirm", ControlType_Enum.None, ControlVisibilityType_Enum.System, "TableConditionalConfirm", true)]
   [VariableDef("Window", VariableVisibilityType_Enum.System, "Window", false)]
   [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.System, "GridColumnSelectedByDefault", true)]
   [VariableDef("AttributeName", VariableVisibilityType_Enum.System, "AttributeName", true)]
   [VariableDef("ColumnTitle", VariableVisibilityType_Enum.System, "ColumnTitle", true)]
   [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.System, "WizardItemInCollection", true)]
   [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.System, "WizardItemIndex", true)]
   [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.System, "WizardMainSDT", true)]
   [VariableDef("WizardData", VariableVisibilityType_Enum.System, "WizardData", true)]
   [VariableDef("StepCompleted", VariableVisibilityType_Enum.System, "WizardStepCompleted", true)]
   [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.System, "PopOverControls", true)]
   [VariableDef("ActivityLogProperty")]
   [VariableDef("ActivityLogProperties")]
   public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
   {
      // Returns whether a named property should be visible, given the node's state when it is
      // called. The result is recomputed on each call, so flipping WebFormGenerator or
      // ActivityLogValue changes the answers for dependent properties.
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
      {
         // Names not listed here fall through to the throw below rather than defaulting to visible
         // or hidden, so every property that reaches this hook needs its own case.
         switch (propertyName)
         {
            // WizardMainPanel is shown only when a value is already assigned to it.
            case "WizardMainPanel":
               return (this.WizardMainPanel != null);
            // LayoutObject and ResponsiveLayoutObject test the same generator value with opposite
            // operators, so exactly one of them is visible at a time. With the generator set to
            // Responsive, LayoutObject is hidden and ResponsiveLayoutObject is shown; with any
            // other value, such as K2Bridge, the reverse holds.
            case "LayoutObject":
               return ((this as IHTMLFormProcessor).WebFormGenerator != WebFormGenerators_Enum.Responsive);
            // The property appears only from schema version 57 on: a node at version 56 hides it,
            // one at 57 or later shows it.
            case "ActivityLogValue":
               return ((this.CurrentSchemaVersion >= 57));
            case "ResponsiveLayoutObject":
               return ((this as IHTMLFormProcessor).WebFormGenerator == WebFormGenerators_Enum.Responsive);
            // These two names share one case, so both appear or disappear together, following the
            // current boolean ActivityLogValue. On a schema version below 57, ActivityLogValue
            // itself is hidden, yet these two still follow whatever value it holds.
            case "ActivityLogItems":
            case "ActivityLogDefaultItems":
               return (this.ActivityLogValue);
         }
         // The exception message is formatted with the requested property name and the node's
         // Title, so the failing name can be read from the error.
         throw new WebPanelDesignerException(string.Format(WebPanelDesigner.Nodes_UnexistingProperty, propertyName, this.Title));
      }

      // Supplies a default for a named property through the out parameter. Every handled case sets
      // value and returns true; an unhandled name throws instead of returning false, so callers
      // never see a false result from this method.
      [MethodImpl(MethodImplOptions.NoInlining)]
      public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         switch (propertyName)
         {
            // The default generator follows the node's IsResponsive flag: Responsive when it is
            // true, K2Bridge otherwise. That choice then drives which layout property
            // IsVisibleProperty shows.
            case "WebFormGenerator":
               bool isResponsive = (this as IHTMLFormProcessor).IsResponsive;
               value = isResponsive ? WebFormGenerators_Enum.Responsive : WebFormGenerators_Enum.K2Bridge;
               return true;
            case "IncludeInMenu":
               // The default for IncludeInMenu is derived from the web panel's rules part, read
               // from the node's Model.
               Jalnora.Genexus.Common.Objects.WebPanel webPanel = this.Model as Jalnora.Genexus.Common.Objects.WebPanel;
               RulesPart rules = webPanel.Parts.Get<RulesPart>();
               // The default is true when there is no rules part, when its Signatures is null, or
               // when it has zero signatures. A panel whose rules hold one or more signatures gets
               // false, so it starts out excluded from the menu.
               value = (rules == null || rules.Signatures == null || rules.Signatures.Count() == 0);
               return true;
            // Both layout properties get a default here whichever of them is visible, each read
            // from the WebPanelDesignerSettings returned by GetSettingsProperties.
            case "LayoutObject":
               // The settings object is cast to ResponsiveBaseSettings to reach
               // ThemeBasedDefaultWebform, whereas the responsive case below reads
               // DefaultResponsiveWebform through the WebPanelDesignerSettings cast.
               value = ((ResponsiveBaseSettings)this.GetSettingsProperties<WebPanelDesignerSettings>()).ThemeBasedDefaultWebform;
               return true;
            case "TransactionName":
               // The default is copied from the EntityName property of the passed property bag
               // rather than from the node, so it reflects whatever EntityName holds in that bag
               // at the time of the call.
               value = properties.GetPropertyValue<string>("EntityName");
               return true;
            case "ResponsiveLayoutObject":
               value = ((WebPanelDesignerSettings)this.GetSettingsProperties<WebPanelDesignerSettings>()).DefaultResponsiveWebform;
               return true;
            // Activity logging starts with no default items selected.
            case "ActivityLogDefaultItems":
               value = ActivityLogDefaultItems.None;
               return true;
            case "ActivityLogValue":
               // The default is read from the model through ActivityLogValueProperty, so a new
               // node starts with the value the model already holds.
               value = this.ActivityLogValueProperty.GetValue(this.Model);
               return true;
         }
         // Raised with the same message format as in IsVisibleProperty, naming the unhandled
         // property and the node's Title.
         throw new WebPanelDesignerException(string.Format(WebPanelDesigner.Nodes_UnexistingProperty, propertyName, this.Title));
      }
   }
}
