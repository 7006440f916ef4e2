/*
 * Supplies the designer with default values and visibility for the WebForm root node's properties,
 * chosen by property name. The attribute list on the class declares the variables, methods and
 * controls the node contributes, each with a visibility and the name used for it in the generated
 * object. GetDefaultValue reads defaults from the node's designer settings, its form part or the
 * supplied property bag. IsVisibleProperty decides which editors to show, and it ties the two
 * layout properties to the current generation type. Both methods throw for any property name they
 * do not handle, so each property routed to them needs its own case here.
 */
using System;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Navigation;
using Artech.Common.Framework.RuleEditor.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Fx;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.StructureViewer;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Outputs.Structures;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.DesignOptions;
using Jalnora.SELDAZO.ObjectDesigner.Editors.Parameters.NodeTypeEditors;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Navigation.NodeSelectors;
using Jalnora.SELDAZO.ObjectDesigner.Navigation.NodeSelectors.KbQuery;
using Jalnora.SELDAZO.ObjectDesigner.NewObject.Workers;
using Jalnora.SELDAZO.ObjectDesigner.RulesEditor.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Visualizer.Commands;
using Jalnora.SELDAZO.VisualizerInfo;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.WebFormByGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.AirPattern;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.ContextualHelp;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DataProvider;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DynamicProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.DynamicProperties.DynamicPropertyCreator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.EmptyGridProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.FormValidations;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.GxImage;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.ModalWindow;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.NewPageController;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.Renderers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.SdtGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.UserControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.UWPGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.InteropServices;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.ExtendModel;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model.ItemCollection;
using Jalnora.SELDAZO.WebPanelBuilderGen.Model.WizardService;
using Jalnora.SELDAZO.WebPanelBuilderGen.ModelGeneration;
using Jalnora.SELDAZO.WebPanelBuilderGen.ModelGeneration.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Exceptions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.PropertiesEditors;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Outputs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Utils.UI.Controls.NodeProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
  // Declarative list of what this node adds to the generated object: VariableDef, MethodDef and
  // ControlDef entries pair a logical name with a visibility and the name used in the output. A
  // name containing {InternalName}, such as MultipleFilterItem_{InternalName}, carries that
  // placeholder rather than a fixed name. Single-argument VariableDef entries such as Guid or
  // Session give only the logical name.
  [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
  [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
  [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
  [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
  [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
  [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
  [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
  [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
  [MethodDef("RefreshPage", MethodType_Enum.U_Method, MethodVisibilityType_Enum.U_Private, "'U_RefreshPage'", false)]
  [MethodDef("StartPage", MethodType_Enum.U_Method, MethodVisibilityType_Enum.U_Private, "'U_StartPage'", false)]
  [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
  [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
  [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
  [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
  [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
  [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
  [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
  [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
  [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
  [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
  [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
  [VariableDef("Guid")]
  [VariableDef("ActivityLogProperty")]
  [VariableDef("ActivityLogProperties")]
  [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
  [VariableDef("Session")]
  [VariableDef("OutFile")]
  [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
  [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
  [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
  [MethodDef("Start", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOSharedMethod, "Start", false)]
  [MethodDef("Refresh", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOSharedMethod, "Refresh", false)]
  [MethodDef("OpenPage", MethodType_Enum.U_Method, MethodVisibilityType_Enum.U_Private, "'U_OpenPage'", false)]
  [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
  [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
  [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
  [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
  [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
  [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
  [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
  [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
  [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
  [ControlDef("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "PopOver_WC", true)]
  [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
  [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
  [ControlDef("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "K2BT_ModalWindow", true)]
  [ControlDef("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "K2BT_ModalWindowComponent", true)]
  [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
  [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
  [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
  [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
  [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
  [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
  [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
  [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
  [ControlDef("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "PopOver_UC", true)]
  [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOSharedMethod, "GlobalEvents.K2BT_ModalConfirmed", true)]
  [MethodDef("PopOverClearComponent", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOSharedMethod, "PopOver_UC.ClearComponent", true)]
  [MethodDef("PopOverActivateComponent", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOSharedMethod, "PopOver_UC.ActivateComponent", true)]
  [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOSharedMethod, "GlobalEvents.K2BT_ModalCancelled", true)]
  [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
  [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "K2BT_ConfirmDialog", true)]
  [MethodDef("ModalWindowCloseEvent", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOSharedMethod, "K2BT_ModalWindow.OnClose", true)]
  [MethodDef("ConfirmDialogCancel", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOCoreMethod, "K2BT_ConfirmDialog.OnCancelClicked", true)]
  [MethodDef("ConfirmDialogOK", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOCoreMethod, "K2BT_ConfirmDialog.OnOKClicked", true)]
  [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
  [MethodDef("UserWizardConfirm", MethodType_Enum.U_Method, MethodVisibilityType_Enum.U_Private, "'U_WizardConfirm'", true)]
  [MethodDef("GlobalWizardConfirm", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOCoreMethod, "GlobalEvents.SELDAZO_WizardConfirm", true)]
  [MethodDef("ConfirmYes", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOCoreMethod, "'ConfirmYes'", true)]
  [MethodDef("ConfirmNo", MethodType_Enum.MasterMethod, MethodVisibilityType_Enum.SELDAZOCoreMethod, "'ConfirmNo'", true)]
  [ControlDef("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "ContextHelpUserControl", true)]
  [ControlDef("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "LineSeparatorUserControl", true)]
  [ControlDef("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "PopOver_Section", true)]
  [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.SELDAZOCoreControl, "Table_LineSeparator_ContextHelp_Container", true)]
  public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
  {    
    #region INodeGetDefaultValue Members    
    
    // Sets the default for a known property and returns true. Every handled case returns true, and
    // an unknown name throws instead of returning false, so callers never see a false result from
    // this method.
    public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
    {
      // Each case must assign value before returning, because it is an out parameter. A new
      // defaultable property needs a case here or it reaches the throw below.
      switch(propertyName)
      {
        case "SetMasterPage":
        {
          // Taken from the node's designer settings, so the default follows those settings rather
          // than the property bag passed in.
          value = this.WebFormDesignerSettings.SetMasterPage;
          return true;
        }

        case "WebFormGenerator":
        {
          // GeneratorOutdated selects between the two generators. When it is true the default is
          // HTML_Based, and when it is false the default is Responsive_Layout. That choice also
          // controls which layout property IsVisibleProperty shows.
          var isCurrentLayoutOutdated = GeneratorOutdated;

          value = isCurrentLayoutOutdated ? WebFormGenerators_Enum.HTML_Based : WebFormGenerators_Enum.Responsive_Layout;
          return true;
        }

        case "LayoutObject":
        {  
          // The HTML-based layout default, taken from the designer settings. IsVisibleProperty
          // shows this property only under the HTML_Based generator.
          value = this.WebFormDesignerSettings.Layout;          
          return true;
        } 

        case "ResponsiveLayoutObject":
        {  
          // The responsive layout default, also taken from the designer settings.
          // IsVisibleProperty shows it only under the Responsive_Layout generator.
          value = this.WebFormDesignerSettings.ResponsiveLayout;          
          return true;
        } 

        case "ActivityLogDefaultItems":
        {
          // The default for this property is the None member of ActivityLogDefaultItems.
          value = ActivityLogDefaultItems.None;
          return true;
        }

        case "ActivityLogValue":
        {
          // Read from the form part's property bag, cast to IPropertyBag, rather than from the
          // properties argument. The default therefore mirrors whatever the form part already
          // holds.
          value = ActivityLogHelper.ActivityLogValueProperty.GetValue((IPropertyBag)FormPart);          
          return true;
        }

        case "IncludeInMenu":
        {
          // Goes through WebPanel so the code can reach the panel's rules and their signatures.
          var part = FormPart as WebPanel;
          // The panel defaults to being in the menu only when it declares no signatures: Rules is
          // null, Signatures is null, or the count is 0. The || chain short-circuits, so each null
          // check runs before the next member access. A panel with one signature yields false, and
          // a panel with none yields true.
          value = part.Rules == null || part.Rules.Signatures == null || part.Rules.Signatures.Count == 0;
          return true;
        }

        case "TransactionName":
        {
          // Defaults the transaction name to the EntityName value held in the same property bag,
          // so the two start out equal.
          var entityName = properties.GetPropertyValue<string>("EntityName");
          value = entityName;
          return true;
        }
      }

      // Any property name not handled above ends here. The message includes both the requested
      // property name and this node's Name, so it is clear which lookup failed.
      throw new WebPanelDesignerException(string.Format(WebPanelDesignerExceptionsMessages.PROPERTY_XXXXX_NOT_FOUND_BY_THE_GET_DEFAULT_VALUE_METHOD_IN_NODE_OF_TYPE_YYYYY, propertyName, this.Name));
    }
    #endregion

    #region INodeIsVisibleProperty Members

    // Returns whether the designer shows the editor for the named property. As with
    // GetDefaultValue, a name without a case throws rather than returning a default.
    public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
    {
      switch(propertyName)
      {
        case "ActivityLogValue":
          // The activity log value editor appears only when ActivityLogHelper reports the log as
          // enabled for the given property bag.
          return ActivityLogHelper.IsActivityLogEnabled(propertyBag);
        case "LayoutObject":
          // Compared against the generation type currently reported by WebFormNodeHelper. Because
          // this case and the next test for different enum values, at most one of the two layout
          // editors is visible at a time.
          return (WebFormNodeHelper.GetGenerationType(this) == WebFormGenerators_Enum.HTML_Based);
        case "ResponsiveLayoutObject":
          // The counterpart of the case above. Under the responsive generator only this editor is
          // visible, and under the HTML generator only LayoutObject is.
          return (WebFormNodeHelper.GetGenerationType(this) == WebFormGenerators_Enum.Responsive_Layout);
        case "ActivityLogItems":
          // Both activity log item properties follow ActivityLogValue_IsVisible, so they are shown
          // and hidden together with the activity log value.
          return ActivityLogValue_IsVisible;
        case "ActivityLogDefaultItems":
          return ActivityLogValue_IsVisible;
        case "WizardMainPanel":
          // Shown only once a wizard main panel has been assigned. A null value hides the
          // property.
          return WizardMainPanel != null;
      }

      // Same failure path as in GetDefaultValue, using a separate message for the visibility
      // lookup. It formats in the property name and this node's Name.
      throw new WebPanelDesignerException(string.Format(WebPanelDesignerExceptionsMessages.PROPERTY_XXXXX_NOT_FOUND_BY_THE_IS_VISIBLE_METHOD_IN_NODE_OF_TYPE_YYYYY, propertyName, this.Name));
    }
    #endregion
  }
}
