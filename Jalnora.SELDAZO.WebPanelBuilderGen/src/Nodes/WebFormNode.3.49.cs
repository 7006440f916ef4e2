/*
 * Checks a web form node's settings before generation and reports problems as errors or warnings
 * in an output list. The class attributes register the methods, variables and controls this node
 * brings to the generated panel, each under a generated name. InternalValidateData first checks
 * the chosen layout object and the multirow setting. It then runs a chain of wizard checks that
 * return early. The last of these, ValidateParmRuleInsideSlot, reads the parent web panel's rules
 * source and flags any parm call found in it.
 */
using System;
using System.Text.RegularExpressions;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils.Constants;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using SELDAZO.Packages.SELDAZOCommonProperties;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
		// Each attribute registers one method, variable or control under a designer name, with its
		// kind, its visibility and the name used in generated code. A name with {InternalName} is
		// expanded per node, so two nodes get distinct variables such as SELDAZOFilterValuesSDT_A
		// and SELDAZOFilterValuesSDT_B.
		[MethodDefAttribute("StartPage", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
		[MethodDefAttribute("RefreshPage", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
		[MethodDefAttribute("OpenPage", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
		[MethodDefAttribute("Start", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.PublicAPI, "Start", false)]
		[MethodDefAttribute("Refresh", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.PublicAPI, "Refresh", false)]
		[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.UserDefinedMethod, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
		[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.PublicAPI, "PopOver_UC.ActivateComponent", true)]	
		[MethodDefAttribute("ConfirmNo", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
		[MethodDefAttribute("ConfirmYes", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
		[VariableDefAttribute("Message", VariableVisibilityType_Enum.Public, "Message", false)]
		[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.Public, "TrnContext", false)]
		[VariableDefAttribute("Window", VariableVisibilityType_Enum.Public, "Window", false)]
		[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.UserDefinedPrivate, "MultiRowCurrentIndex", true)]
		[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.UserDefinedPrivate, "InCollection", true)]
		[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.Public, "GridStateFilterValue", true)]
		[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.Public, "ServerDateVariable", true)]
		[VariableDefAttribute("GridState", VariableVisibilityType_Enum.UserDefinedPrivate, "GridState", true)]
		[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.Public, "TrnContextAtt", false)]
		[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.Public, "GridStateKey", true)]
		[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.Public, "HttpRequest", false)]
		[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.Public, "ConfirmationRequired", true)]
		[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.UserDefinedPrivate, "ConfirmationSubId", true)]
		[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.UserDefinedPrivate, "ActivityListItem", true)]
		[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.UserDefinedPrivate, "ActivityList", true)]
		[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "ContextHelpUserControl", true)]
		[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "I_ButtonConfirmYes", true)]
		[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "LineSeparatorUserControl", true)]
		[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "TableConditionalConfirm", true)]
		[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "Confirm_Hidden_ActionsTable", true)]
		[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "Table_LineSeparator_ContextHelp_Container", true)]
		[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "Section_CondConf_Dialog_Inner", true)]
		[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "I_ButtonConfirmNo", true)]
		[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "Section_CondConf_Dialog", true)]

		// Enable the Pop-Over logic //
		[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "PopOver_UC", true)]
		[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "PopOver_WC", true)]
		[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.PublicAPI, "PopOver_UC.ClearComponent", true)]	
		[ControlDefAttribute("PopOverSection", ControlType_Enum.Primitive, ControlVisibilityType_Enum.UserOnLayout, "PopOver_Section", true)]
		
		// Enable the wizard logic //
		[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.SystemMethod, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
		
		[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.UserDefinedPrivate, "LineSeparatorControlsList", true)]
		[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Public, "LineSeparatorControlsListItem", true)]
		[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Public, "ControlsListItem", true)]
		[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.Public, "ConfirmMessage", true)]
		[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.UserDefinedPrivate, "ControlsList", true)]

		[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.Public, "CurrentColumn", true)]
		[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.Public, "ColumnTitle", true)]
		[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.Public, "AttributeName", true)]
		[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.Public, "GridColumns", true)]
		[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.Public, "PopOverSelectedUrl", true)]
		[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.Public, "FoundColumn", true)]

		[VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
		[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.Public, "MultipleFilterItem_{InternalName}", true)]
		[VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Public, "SELDAZOFilterValuesSDT_{InternalName}", true)]
		[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.Public, "GridColumnSelectedByDefault", true)]
		[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.Public, "GridColumn", true)]

		[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.Public, "ServerNowVariable", true)]
		
		[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.Public, "WizardItemInCollection", true)]
		[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.Public, "WizardMainSDT", true)]
		[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.Public, "WizardData", true)]
		[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.Public, "WizardStepCompleted", true)]
		
		// Enable the Pop-Over logic //
		[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.Public, "PopOverControls", true)]
		[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.Public, "PopOverControlsItem", true)]
		
		[VariableDefAttribute("ActivityLogProperty")]
		[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.Public, "WizardItemIndex", true)]
		[VariableDefAttribute("ActivityLogProperties")]
		
		[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
		public partial class WebFormNode :
BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, Common.Helpers.PopOver.IPopOverGenerator
		{
			        // Builds its result from a fixed order of checks. The layout and multirow
			        // checks only add errors and do not stop the method, so it can still return
			        // true with errors in output. The wizard checks return false at the first
			        // failure.
			        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
protected override bool InternalValidateData(OutputMessages output)
{ 
            // Picks the layout reference that matches the generator: ResponsiveLayoutObject when
            // the generator is Responsive, LayoutObject in every other case.
            KBObjectReference layoutObjectReference = LayoutObject;
            if (WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                layoutObjectReference = ResponsiveLayoutObject;
            }
            
            // With no reference, or a reference that resolves to no object, every layout check is
            // skipped without a message.
            if (layoutObjectReference != null)
            {
                KBObject layout = layoutObjectReference.GetObject();
                if (layout != null)
                {
                    // An object flagged as a layout must have the Classic layout type, or an error
                    // is added. An object that is not flagged as a layout gets a different error.
                    // Both messages end with a hyperlink to the object and carry a help link
                    // position.
                    if (layout.GetPropertyValue<bool>(PropertiesConstants.IsLayout))
                    {
                        if (layout.GetPropertyValue<LayoutType_Enum>("LanviRa_LayoutType") != LayoutType_Enum.Classic)
                        {
                            output.Add(new OutputError(LanviRa.Resources.Messages.MenuLayoutNotSupported + MakeHyperlink(layout), MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.FollowLinkBlogEntry)));
                        }   
                     }
                    else
                    {
                        output.Add(new OutputError(LanviRa.Resources.Messages.MenuObjectNotAMenu + MakeHyperlink(layout), MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?20802", LanviRa.Resources.Messages.FollowLinkBlogEntry)));
                    }
                }
            }

 // The deprecated multirow logic is reported as an error, but validation goes on to the wizard
 // checks.
 if (UseDeprecatedMultirowLogic)
    {
      output.Add(new OutputError(LanviRa.Resources.Messages.MultiRowsNotSupported, MessageLevel.Error, new FormDesignerPosition(this), new UrlPosition("http://wiki.example/servlet/hwikibypageid?21032", "Follow the link to see how to do this")));
        }
        
        // More than one wizard node in the form is a warning and ends validation with false. Zero
        // or one node passes on to the next check.
        if (GetWizardNodesQuantity() > 1)
        {
            output.Add(new OutputError(LanviRa.Resources.Messages.Activity_OnlyOnePerWebPanel, MessageLevel.Warning));
            return false;
        }

        // Without a wizard main panel, none of the later wizard checks apply and the form is valid
        // at this point.
        if (WizardMainPanel == null)
        {
            return true;
        }
        
        // The later checks need the parent to be a web panel node. Any other parent, or none,
        // gives a warning and false.
        WebPanelNode webPanel = Parent as WebPanelNode;
        if (webPanel == null)
        {
            output.Add(new OutputError(LanviRa.Resources.Messages.ParentNodeShouldBeAWebPanel, MessageLevel.Warning));
            return false;
        }
        
        // A failed reference check returns false at once, so the slot parm check never runs for
        // that node.
        if (!ValidateWizardReferences(output))
        {
            return false;
        }

      // Only a node inside a wizard has its result decided by the parm rule check. Every other
      // node that reached this point is valid.
      if (IsInsideWizard())
    {
            return ValidateParmRuleInsideSlot(output);
        }

        return true;
    }

        // Called only from InternalValidateData after the parent was confirmed to be a
        // WebPanelNode. It returns false and adds one warning naming the panel when the cleaned
        // rules source contains a parm call, and returns true otherwise.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
private bool ValidateParmRuleInsideSlot(OutputMessages output)
{ 
    // The parent cast is not null-checked here because the caller already returned before this
    // call when the parent was not a WebPanelNode.
    WebPanel webPanel = (Parent as WebPanelNode).Object as WebPanel;
    
    // check if there is a parm rule
    string rule = webPanel.Rules.Source;
	// The match below runs on the text returned by RemoveTextsAndComments, not on the raw rules
	// source.
	rule = LanviRa.Utils.LanguageUtils.RemoveTextsAndComments(rule);

    // The C# string "parm\\(" is the regex parm\( with an escaped literal parenthesis, matched
    // anywhere and in any case. For example, "Parm(&Id);" and "myparm(x)" both match, because
    // there is no word boundary, while "parms(x)" and "parm (x)" do not, because the parenthesis
    // must follow immediately.
    if (Regex.IsMatch(rule, "parm\\(", RegexOptions.IgnoreCase))
        {
            // The warning text is the resource message followed directly by the panel's qualified
            // name, and it carries a help link position but no designer position.
            output.Add(new OutputError(LanviRa.Resources.Messages.Activity_SlotWithoutParmRule + webPanel.QualifiedName.ToString(), MessageLevel.Warning, new UrlPosition("http://wiki.example/servlet/wiki?21515", LanviRa.Resources.Messages.FollowLinkBlogEntry)));
            return false;
        }
    
            // Reached only when no parm call was found.
            return true;
    }
}
}
