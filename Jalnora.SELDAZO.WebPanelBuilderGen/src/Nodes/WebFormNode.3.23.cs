/*
 * Registers, through class attributes, the controls, variables and events that the designer
 * generates into a web panel, and checks a web form node before generation. InternalValidateData
 * runs its checks in a fixed order: layout reference, deprecated multirow flag, wizard node count,
 * then wizard references. It writes its findings into the shared OutputMessages. It returns false
 * only for the wizard-related failures. Layout problems and the deprecated multirow flag add
 * errors but still let the method return true. For a wizard step that sits inside a wizard,
 * ValidateParmRuleInsideSlot makes a last check on the object's rules.
 */
using Artech.Common.Location;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects.Categories;
using Artech.Architecture.UI.Framework.SourceEditors;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generation.Nodes.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Generation.Nodes;
using Artech.Common.Controls.Helpers;
using Artech.Udm.Framework.Common.Querys;
using Jalnora.SELDAZO.ObjectDesigner.Generation.Nodes.UIKnowledge.UserControls;
using Jalnora.SELDAZO.ObjectDesigner.Generation.Nodes.EventOptions;
using Jalnora.SELDAZO.Common.UI.Interfaces.Events;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Menu;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.Constants;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Common Nodes
	// Each ControlDef declares a private user control for the node. It pairs the key used by the
	// node with the control name given as the last argument, so renaming either side changes what
	// generation looks up.
	[ControlDef("ContextHelpUserControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "ContextHelpUserControl")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.UserControl , ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.UserControl , ControlVisibilityType_Enum.Private, "LineSeparatorUserControl")]
	[ControlDef("ModalWindow", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow")]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_WC")]
  [ControlDef("PopOverUserControlName", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_UC")]
	[ControlDef("PopOverSection", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "PopOver_Section")]
	[ControlDef("ModalWebComponent", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent")]
	#endregion
  [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

  #region Variables

  #region VariableDef Attributes

  #region Common variables
  [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
  [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
  [VariableDef("Session")]
  [VariableDef("OutFile")]
  [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
  [VariableDef("Guid")]
  [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
  [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
  [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
  [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
  //ACTIVITY LOG
  [VariableDef("ActivityLogProperties")]
  [VariableDef("ActivityLogProperty")]
	#endregion Common variables

  #region Wizard variables
  [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
  [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]  
	#endregion Wizard variables

  #region Modal variables
  [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]
  [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
  [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName")]
  [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]
  [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
  [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	#endregion Modal variables

  #region PopOver variables
  [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
  [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
  [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
	#endregion PopOver variables
	
  #region Multirow Grid variables
  [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
  [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
  [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
  [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
  [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
  [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
  [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
  [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
  [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
  [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
  [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
  [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
  [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
  [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]  
  [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
  [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
  [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
  #endregion Multirow Grid variables

  #region Contextual ContextHelp variables
  [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
  [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
  #endregion Contextual ContextHelp variables

  #region Contextual Line Separator variables
  [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
  [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
  #endregion Contextual Line Separator variables

  #region GxFilter multiple actions variables
  [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}")]
  [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}")]
  [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
  #endregion GxFilter multiple actions variables

  [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
	#endregion VariableDef Attributes

  #region Properties
  [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	#endregion Properties

  #endregion

  #region Methods

  #region MethodDef Attributes

  #region Common Methods
  [MethodDef("Start", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Private, "Start", false)]
  [MethodDef("UserWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'")]
  [MethodDef("RefreshPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
  [MethodDef("OpenPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
  [MethodDef("StartPage", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
  [MethodDef("Refresh", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Private, "Refresh", false)]
  [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed")]
  [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled")]
  #endregion Common Methods

  #region Modal Window Methods
  [MethodDef("ModalWindowCloseEvent", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose")]
  #endregion Modal Window Methods

  #region Wizard Methods
  [MethodDef("GlobalWizardConfirm", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Unspecified, "GlobalEvents.K2B_WizardConfirm")]
  #endregion Wizard Methods

  #region ConfirmDialog Methods
  [MethodDef("ConfirmNo", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Unspecified, "'ConfirmNo'")]
  [MethodDef("ConfirmYes", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Unspecified, "'ConfirmYes'")]
  [MethodDef("ConfirmDialogOK", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Unspecified, "K2BT_ConfirmDialog.OnOKClicked")]
  [MethodDef("ConfirmDialogCancel", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Unspecified, "K2BT_ConfirmDialog.OnCancelClicked")]
  #endregion ConfirmDialog Methods

  #region PopOver Methods
  [MethodDef("PopOverActivateComponent", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
  [MethodDef("PopOverClearComponent", MethodType_Enum.UserHidden, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
  #endregion PopOver Methods
	#endregion MethodDef Attributes
	
  #endregion
  /// <summary>
  /// Genexus Web Form Node.
  /// </summary>
  public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator,
    IRulesGenerator,
    IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator,
    INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator,
    IPopOverGenerator, IForm
  {
		#region Internal Custom IsValid Method
		// Validation returns early at the first failing wizard check, so later checks may not run.
		// A web panel that is not a wizard step stops at the WizardMainPanel test and returns
		// true. This happens even when earlier layout or multirow errors were already added to
		// output.
		protected override bool InternalValidateData(OutputMessages output)
		{      
      // The layout that must be checked depends on the chosen generator: the responsive layout
      // configuration generator uses ResponsiveLayoutObject, and any other generator uses
      // LayoutObject. A null reference skips both layout checks with no message.
      KBObjectReference layoutObjRef = WebFormGenerator == WebFormGenerators_Enum.ResponsiveLayoutConfigurationGenerator ? ResponsiveLayoutObject : LayoutObject;
      if (layoutObjRef != null)
      {
        // The reference is resolved against the current model. When it yields no object, nothing
        // is reported and validation moves on to the multirow and wizard checks.
        Jalnora.Architecture.Common.Objects.KBObject pobj = layoutObjRef.GetKBObject(Instance.Model);
        if (pobj != null)
        {
          //The referenced object must be a layout
          if (!pobj.GetPropertyValue<bool>(global::SELDAZO.Packages.K2BCommonProperties.PropertiesConstants.IsLayout))
          {
            // The message is formatted with the referenced object's name. Its positions include a
            // FormDesignerPosition for this node, so the error leads back to the designer, and a
            // help link. Because of the else-if, the layout type below is read only for objects
            // already marked as layouts, so at most one layout error is added.
            output.Add(new OutputError(string.Format(GetMessages().GetMessage("m_ObjectIsNotLayout"), pobj.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", "Follow the link to see how to do this") }));
          }
          //The referenced layout must be of the right type
          else if (pobj.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.WebPanelBuilder)
          {
            // A layout whose LanviRa_LayoutType is anything other than WebPanelBuilder is
            // rejected, even though IsLayout is true. The object name is formatted into the
            // message in the same way as above.
            output.Add(new OutputError(string.Format(GetMessages().GetMessage("m_InvalidLayoutType"), pobj.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?20802", "Follow the link to see how to do this") }));
          }
        }
      }

      // The deprecated multirow setting is reported as an Error-level message but does not end
      // validation. The wizard checks below still run, and the result can still be true.
      if (UseDeprecatedMultirowLogic)
      {
        output.Add(new OutputError(GetMessages().GetMessage("m_DeprecatedMultirowLogic"), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this), new UrlPosition("http://wiki.vendor.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this") }));
      }

      // Two or more wizard nodes give a warning and an immediate false. None of the checks below
      // run. Zero or one wizard node passes.
      if (GetWizardNodesQuantity() > 1)
      {
        output.Add(new OutputError(GetMessages().GetMessage("m_MultipleWizardNodes"), MessageLevel.Warning));
        return false;
      }

      // A node without a WizardMainPanel is not part of a wizard. It passes here, and the
      // reference and parm checks below apply only to wizard steps.
      if (WizardMainPanel == null) return true;

      //Wizard: Missing Wizard Reference
      if (!IsWizardStep(Instance.RootNode as WebFormNode))
      {
        // A WizardMainPanel was set, but the root node is not recognised as a step of that wizard,
        // so the warning is added and false is returned before the references are examined.
        output.Add(new OutputError(GetMessages().GetMessage("m_NoReferenceToWizard"), MessageLevel.Warning));
        return false;
      }

      // References are validated first. The parm rule check runs only when they are valid and the
      // node is inside a wizard. A step outside a wizard returns true after this line.
      if (!ValidateWizardReferences(output)) return false;
      if (IsInsideWizard()) return ValidateParmRuleInsideSlot(output);
			return true;
		}
    // Gets its result by searching the combined rule text for a block that starts with "parm(" and
    // ends at the next ";", scanning from offset 0. Any match adds a warning that names the
    // object's qualified name, with a help link, and returns false. For example, rules
    // "parm(in:&Id);" produce a match and false. Empty rules produce no match and return true.
    private bool ValidateParmRuleInsideSlot(OutputMessages output)
    {
      // The object's hand-written rules are read from the KBObject cast to WebPanel.
      string rulesSource = (Instance.KBObject as WebPanel).Rules.Source;
      // Generated rules are placed before the hand-written ones. A parm rule in either source is
      // then found by the single search below.
      rulesSource = Instance.GeneratedRules.Source + rulesSource;

      // Only whether a block was found matters here. The block's content and position are not
      // used.
      if (new BasicParser(rulesSource).GetFirstBlock(new string[] { "parm(" }, new string[] { ";" }, 0, true) != null)
      {
        // The qualified name is formatted into the message so the warning identifies which object
        // holds the parm rule.
        output.Add(new OutputError(string.Format(GetMessages().GetMessage("m_MultipleRuleParmNotInSlot"), Instance.KBObject.QualifiedName.ToString()), MessageLevel.Warning, new IPosition[] { new UrlPosition("http://wiki.vendor.example/servlet/wiki?21515", "Follow the link to see how to do this") }));
        return false;
      }
      return true;
    }
    #endregion Internal IsValid method
  }
}
