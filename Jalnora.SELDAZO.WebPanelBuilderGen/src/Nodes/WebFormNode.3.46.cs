/*
 * Builds the generated web form for this node by taking a copy of the layout object's matching web
 * form and filling or removing its placeholder sections. GetWebForm first checks that the layout
 * and its form exist and are not default, then works section by section on the cloned XmlDocument:
 * title, error viewer, conditional confirm dialog, grid container, generated data and hidden
 * items. Each child node that implements IWebFormGenerator adds its own markup into the data
 * section, so the order of Children is the order of the output. Placeholders are found by DIV id,
 * so a layout must contain these ids for the matching steps to change anything.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Xml;
using System.Linq;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.EditorClasificationHelper;
using Jalnora.SELDAZO.Common.Security;
using Jalnora.SELDAZO.Packages.Editors.UI;
using LanviRa.Utils;
using SELDAZOGenHelper.Library.Conversion;
using Jalnora.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Cleaner;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Data;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.Common.Services.ExtensionMethods;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common.Nodes.Data;
using WebPanelBuilderGen.Helpers.VariableCoercion;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The class attributes declare the controls, methods and variables the node works with; the
    // keys passed below to GetControlName, GetVariableName and GetMethodName, such as
    // TableConditionalConfirm, ConfirmationSubId, ConfirmMessage, ContextualHelpControlsList,
    // ConfirmYes and ConfirmNo, all appear among these declarations.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    [ControlDef("Confirm_Hidden_ActionsTable", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "Confirm_Hidden_ActionsTable", true)]
    [ControlDef("ButtonConfirmYes", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "I_ButtonConfirmYes", true)]
    [ControlDef("ButtonConfirmNo", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "I_ButtonConfirmNo", true)]
    [ControlDef("Section_CondConf_Dialog", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "Section_CondConf_Dialog", true)]
    [ControlDef("Section_CondConf_DialogInner", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "Section_CondConf_Dialog_Inner", true)]
    [ControlDef("TableConditionalConfirm", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "TableConditionalConfirm", true)]
    [ControlDef("LineSeparatorUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "PopOver_Section", true)]
    [ControlDef("PopOverWebComponent", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", default(ControlType_Enum), ControlVisibilityType_Enum.NotDefined, "PopOver_UC", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Void, MethodVisibilityType_Enum.NotDefined, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.AssignedToEvent, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.Void, MethodVisibilityType_Enum.NotDefined, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Void, MethodVisibilityType_Enum.NotDefined, "'ConfirmNo'", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.AssignedToEvent, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.AssignedToEvent, "'U_RefreshPage'", false)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.NotDefined, "GridState", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NotDefined, "ConfirmationSubId", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NotDefined, "ControlsList", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NotDefined, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.NotDefined, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.NotDefined, "ActivityListItem", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NotDefined, "MultiRowCurrentIndex", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.NotDefined, "InCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [MethodDef("Refresh", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "Refresh", false)]
    [MethodDef("Start", MethodType_Enum.Void, MethodVisibilityType_Enum.Private, "Start", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.AssignedToEvent, "'U_OpenPage'", false)]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        // Returns the whole form markup as a string; webFormPart is not read here except to pass
        // it on to each child generator, so children receive the same part this node was asked
        // for.
        public string GetWebForm(WebFormPart webFormPart)
        {
            // Holds the working copy of the layout form; every later step edits this document in
            // place.
            XmlDocument data = null;
            // Reused for several sections, and replaced with a fresh builder before each one so
            // earlier markup never leaks into the next section.
            var stb = new StringBuilder();

            //LAYOUT
            if (LayoutObject == null)
                throw new WebPanelDesignerException(Messages.LayoutObjectNotFound);

            // Looks up the layout part of the same type as this node's own part, so the layout
            // must define a web form of that type or generation stops here.
            WebFormPart layoutWebForm = LayoutObject.Parts.Get(this.Part.Type) as WebFormPart;
            // A missing part is reported with the same message as a missing layout object.
            if (layoutWebForm == null)
                throw new WebPanelDesignerException(Messages.LayoutObjectNotFound);
            // A layout whose web form is still the default one is refused, because its placeholder
            // sections are not expected to be present.
            if (layoutWebForm.Default)
                throw new WebPanelDesignerException(Messages.LayoutWebFormIsDefault);

            // Works on a deep copy so the layout object's own document is left untouched by the
            // replacements and deletions below.
            data = (XmlDocument)layoutWebForm.Document.Clone();

            //TITLE
            if (!string.IsNullOrEmpty(this.Title))
            {
                // With a non-empty title, the title placeholder is swapped for a text block
                // showing the title; with an empty or null title, a differently named placeholder
                // ending in Delete is removed instead.
                XmlDocument titleContainerData = new XmlDocument();
                titleContainerData.SetData(Controls.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));
                HTMLFormHelper.ReplaceNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_TitleContainer\"]"), titleContainerData, data, true);
            }
            else
                HTMLFormHelper.DeleteNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_TitleContainerDelete\"]"), data);

            //SERVER ERROR
            if (NeedErrorView)
            {
                // The error viewer section follows the same pattern as the title, driven by
                // NeedErrorView rather than by a property value.
                XmlDocument errorContainerData = new XmlDocument();
                errorContainerData.SetData(Controls.ErrorViewer("ErrorViewer", "ErrorViewer"));
                HTMLFormHelper.ReplaceNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]"), errorContainerData, data, true);
            }
            else
                HTMLFormHelper.DeleteNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_ErrorViewerContainerDelete\"]"), data);

            //CONDITIONAL CONFIRM
            if (this.HasConditionalConfirm())
            {
                // Button captions and theme classes for the confirm dialog come from the designer
                // settings of the owning part, which is cast to FormDesignerPart.
                WebPanelDesignerSettings settings = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();

                stb = new StringBuilder();
                // The dialog is wrapped in a table whose name comes from the
                // TableConditionalConfirm declaration, with a single centred cell holding
                // everything else.
                stb.Append(Controls.Table(this.GetControlName("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                stb.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // The ConfirmationSubId variable is written hidden, so it sits on the form without
                // being shown to the user.
                var dictionary = new Dictionary<string, object>();
                dictionary.Add("visible", false);
                stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableName("ConfirmationSubId"), string.Empty, null, dictionary));

                // A new dictionary is needed because the hidden flag must not carry over; the
                // confirm message field is read-only instead.
                dictionary = new Dictionary<string, object>();
                dictionary.Add("ReadOnly", true);

                // Three sections are opened here, the dialog, its inner part and the button row,
                // and the three SectionEnd calls that follow close them in reverse order; changing
                // one count without the other leaves the markup unbalanced.
                stb.Append(Controls.Section("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                stb.Append(Controls.Section("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                stb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableName("ConfirmMessage"), "Attribute_ConditionalConfirm", null, dictionary));
                stb.Append(Controls.Section("ConditionalConfirmButtons", "Section_CondConf_Buttons"));
                // Each button is wired to the generated method name for ConfirmYes or ConfirmNo,
                // so its click runs that method.
                stb.Append(Controls.Button("I_ButtonConfirmYes", settings.ButtonConfirmYesCaption, settings.ButtonConfirmYesThemeClass, this.GetMethodName("ConfirmYes")));
                stb.Append(Controls.Button("I_ButtonConfirmNo", settings.ButtonConfirmNoCaption, settings.ButtonConfirmNoThemeClass, this.GetMethodName("ConfirmNo")));
                stb.Append(Controls.SectionEnd());
                stb.Append(Controls.SectionEnd());
                stb.Append(Controls.SectionEnd());
                stb.Append("</TD></TR>");
                stb.Append(Controls.TableEnd());

                XmlDocument conditionalConfirmContainerData = new XmlDocument();
                conditionalConfirmContainerData.SetData(stb.ToString());
                // Unlike the title and error sections, the same DIV id is used both for the
                // replacement and for the deletion in the else branch.
                HTMLFormHelper.ReplaceNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), conditionalConfirmContainerData, data, false);
            }
            else
                HTMLFormHelper.DeleteNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]"), data);

            //GRID CONTAINER
            if (data.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]") == null)
                throw new WebPanelDesignerException(Messages.AllGridContainerNotFound);

            // The grid container is checked first and then removed, so a layout without it fails
            // with a clear message instead of the deletion silently matching nothing.
            HTMLFormHelper.DeleteNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]"), data);

            //DATA
            stb = new StringBuilder();
            // Child markup is wrapped in one section so several children's output forms a single
            // node for the replacement below.
            stb.Append(Controls.SectionStart());
            // Children that do not implement IWebFormGenerator add nothing; the rest are appended
            // in child order.
            foreach (BaseDesignerNode node in this.Children)
            {
                IWebFormGenerator generator = node as IWebFormGenerator;
                if (generator != null)
                    stb.Append(generator.GetWebForm(webFormPart));
            }
            stb.Append(Controls.SectionEnd());

            XmlDocument dataGenContainerData = new XmlDocument();
            dataGenContainerData.SetData(stb.ToString());
            // The generated data replaces the layout's DataGen placeholder.
            HTMLFormHelper.ReplaceNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_DataGen\"]"), dataGenContainerData, data, false);

            //HIDDEN ITEMS
            stb = new StringBuilder();
            // Hidden items get their own document and section wrapper, filled only by the
            // contextual help control for now.
            XmlDocument hiddenItemsContainerData = new XmlDocument();
            stb.Append(Controls.SectionStart());

            //CONTEXTUAL HELP
            Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> contextualHelpCollection = this.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            // Counts Variable and SDTVariable elements with a non-empty ContextualHelpValue; for
            // example one Variable and no SDTVariable give 1 + 0 = 1, so the help control is
            // added, while zero of each leaves an empty section.
            if (contextualHelpCollection.Count() + this.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]").Count() > 0)
            {
                // The help user control is bound to the ContextualHelpControlsList variable, which
                // lists the controls that carry help.
                stb.Append(Controls.ContextHelpUserControl("I_ContextualHelpUserContol", this.GetVariableName("ContextualHelpControlsList")));
            }

            stb.Append(Controls.SectionEnd());
            hiddenItemsContainerData.SetData(stb.ToString());
            // The hidden section replaces its placeholder even when empty, so the placeholder DIV
            // is always consumed.
            HTMLFormHelper.ReplaceNode(HTMLFormHelper.ToXPath("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]"), hiddenItemsContainerData, data, false);

            // Serialises the edited copy; the layout's own document was never changed.
            return data.AsString();
        }
    }
}
