/*
 * Builds the HTML web form of a designer root node as an XML string. It renders a canvas page from
 * the linked layout web panel, then fills or removes placeholder DIVs, found by id, for the title,
 * the error viewer, a conditional-confirm dialog, the grid data area and the hidden items. Each
 * child node that implements IWebFormGenerator adds its own markup to the data area, in child
 * order. The grid container's markup is saved into GridLayout before that DIV is removed from the
 * form. The class attributes declare the controls, methods and variables that the generated form
 * refers to.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Framework.Actions;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Helpers.Types.Collections;
using Artech.Core.Persistence;
using Artech.Core.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.DesktopPlatform;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.WizardsExec;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Core;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Core.CodeModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Core.CodeModel.Expressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Core.CodeModel.Statements;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Helpers.Enum;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Rules;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Rules;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework.References;
using LanviRa.Resources;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef, MethodDef and VariableDef matches the keys that
	// GetWebForm passes to this.Control, this.Method and this.Variable, such as
	// "TableConditionalConfirm", "ConfirmYes" and "ContextualHelpControlsList"; renaming one side
	// without the other breaks that lookup.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "Section_CondConf_Dialog", true)]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "Section_CondConf_Dialog_Inner", true)]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "I_ButtonConfirmYes", true)]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "I_ButtonConfirmNo", true)]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "Confirm_Hidden_ActionsTable", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "ContextHelpUserControl", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Server, MethodVisibilityType_Enum.Always, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Server, MethodVisibilityType_Enum.Always, "'ConfirmYes'", true)]
	[MethodDef("StartPage", MethodType_Enum.Client, MethodVisibilityType_Enum.JavascriptFile, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Client, MethodVisibilityType_Enum.JavascriptFile, "'U_RefreshPage'", false)]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "TableConditionalConfirm", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.HTMLSection, ControlVisibilityType_Enum.Always, "LineSeparatorUserControl", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.OnlyInstance, "Window", false)]
	[VariableDef("Message", VariableVisibilityType_Enum.OnlyInstance, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Always, "MultiRowCurrentIndex", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Always, "InCollection", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.OnlyInstance, "TrnContext", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Always, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.OnlyInstance, "GridStateFilterValue", true)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.OnlyInstance, "TrnContextAtt", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.OnlyInstance, "GridStateKey", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.OnlyInstance, "HttpRequest", false)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.OnlyInstance, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Always, "ActivityListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.OnlyInstance, "ConfirmMessage", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Always, "ConfirmationSubId", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Always, "ActivityList", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Always, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.OnlyInstance, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Always, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.OnlyInstance, "ControlsListItem", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.OnlyInstance, "ServerDateVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.OnlyInstance, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.OnlyInstance, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.OnlyInstance, "ColumnTitle", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.OnlyInstance, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.OnlyInstance, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[MethodDef("Refresh", MethodType_Enum.Server, MethodVisibilityType_Enum.Protected, "Refresh", false)]
	[MethodDef("OpenPage", MethodType_Enum.Client, MethodVisibilityType_Enum.JavascriptFile, "'U_OpenPage'", false)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.OnlyInstance, "MultipleFilterItem_{InternalName}", true)]
	[MethodDef("Start", MethodType_Enum.Server, MethodVisibilityType_Enum.Protected, "Start", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.OnlyInstance, "AttributeName", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.OnlyInstance, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.OnlyInstance, "WizardMainSDT", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.OnlyInstance, "ServerNowVariable", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.OnlyInstance, "WizardData", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.OnlyInstance, "WizardItemInCollection", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.OnlyInstance, "GridColumns", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.OnlyInstance, "CurrentColumn", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.OnlyInstance, "WizardItemIndex", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.OnlyInstance, "FoundColumn", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Server, MethodVisibilityType_Enum.Always, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Client, MethodVisibilityType_Enum.JavascriptFile, "'U_WizardConfirm'", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands
	                                  , INodeGetDefaultValue, IAbstractWebFormGenerator
	                                  , ISelectWebFormGenerator , INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator
    {
        #region Methods
        // Returns the finished form markup and also sets GridLayout as a side effect. It throws
        // WebPanelDesignerException when there is no layout reference, when the reference does not
        // resolve to a WebPanel, when the rendered root is not GxMultiForm, or when the grid
        // container DIV is missing. Each of these checks runs before the placeholders it guards
        // are used.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetWebForm(WebFormPart webFormPart)
        {
            WebPanel webPanel = null;
            XmlDocument htmlForm;
            XmlNode gridsNode;
            StringBuilder gridSectionsBuilder;
            XmlDocument errorViewerDocument;
            XmlDocument hiddenItemsDocument;
            WebPanelDesignerSettings configuration;
            StringBuilder conditionalConfirmBuilder;
            Dictionary<string, object> attributes;
            XmlDocument dynamicVariablesDocument;

            // A null layout reference and a reference that fails to resolve raise the same
            // ERR_NoDesignModel error, so callers cannot tell the two cases apart.
            KBObjectReference layoutReference = LayoutObject;
            if (layoutReference == null)
                throw new WebPanelDesignerException(WebPanel.ERR_NoDesignModel);

            // The reference is resolved against the knowledge base of the part being generated;
            // the "as" cast turns any object that is not a WebPanel into null, which then fails
            // the check below.
            webPanel = layoutReference.Resolve(webFormPart.KBase) as WebPanel;
            if (webPanel == null)
                throw new WebPanelDesignerException(WebPanel.ERR_NoDesignModel);

            // The canvas page is parsed first because every later step edits placeholder elements
            // inside htmlForm; a root other than GxMultiForm stops generation before any of those
            // edits happen.
            htmlForm = new XmlDocument();
            htmlForm.AddElement(this.WriteCanvasPage(webPanel));
            if (htmlForm.DocumentElement.Name != "GxMultiForm")
                throw new WebPanelDesignerException(WebPanel.ERR_InvalidWebForm);

            // With a title, the title container DIV is replaced by a text block that carries it.
            // With an empty or null title, the element deleted is the one whose id ends in
            // "Delete", not the DIV targeted by the replacement.
            if (!string.IsNullOrEmpty(this.Title))
            {
                XmlDocument titleDocument = new XmlDocument();
                titleDocument.AddElement(WebForm.TextBlock("ED_TB_Title", "TextBlock_Title", this.Title));

                // The title and error-viewer replacements pass true as the last argument, while
                // the confirm, data and hidden-item replacements pass false.
                WebForm.ReplaceElement("//DIV[@id=\"SELDAZOSection_TitleContainer\"]", titleDocument, htmlForm, true);
            }
            else
                htmlForm.DeleteElementById("SELDAZOSection_TitleContainerDelete");

            // The error viewer follows the same pattern as the title: it is either inserted into
            // its container or the "Delete"-suffixed element is removed.
            if (this.NeedErrorView)
            {
                errorViewerDocument = new XmlDocument();
                errorViewerDocument.AddElement(WebForm.ErrorViewer("ErrorViewer", "ErrorViewer"));
                WebForm.ReplaceElement("//DIV[@id=\"SELDAZOSection_ErrorViewerContainer\"]", errorViewerDocument, htmlForm, true);
            }
            else
                htmlForm.DeleteElementById("SELDAZOSection_ErrorViewerContainerDelete");

            // The confirm dialog markup is built only when the node has a conditional confirm;
            // otherwise its placeholder DIV is removed, so no confirm controls reach the form.
            if(this.HasConditionalConfirm())
            {
                XmlDocument confirmDataRowsDocument;

                // The button type and caption options come from the designer settings of the part.
                // The cast throws InvalidCastException if Part is not a FormDesignerPart, but this
                // only happens on this branch.
                configuration = ((FormDesignerPart)this.Part).GetSettingsProperties<WebPanelDesignerSettings>();
                conditionalConfirmBuilder = new StringBuilder();
                conditionalConfirmBuilder.Append(WebForm.BeginTable(this.Control("TableConditionalConfirm"), "Table_ConditionalConfirm"));
                conditionalConfirmBuilder.Append("<TR align=\"center\" valign=\"middle\"><TD>");

                // A fresh attribute dictionary is made for each control, so the hidden "visible"
                // flag on ConfirmationSubId does not carry over to ConfirmMessage, which gets only
                // "ReadOnly".
                attributes = new Dictionary<string, object>();
                attributes.Add("visible", false);
                conditionalConfirmBuilder.Append(WebForm.Variable(this.Variable("ConfirmationSubId"), string.Empty, null, attributes));

                attributes = new Dictionary<string, object>();
                attributes.Add("ReadOnly", true);
                conditionalConfirmBuilder.Append(WebForm.Section("Section_CondConf_Dialog", "Section_CondConf_Dialog"));
                conditionalConfirmBuilder.Append(WebForm.Section("Section_CondConf_DialogInner", "Section_CondConf_DialogInner"));
                conditionalConfirmBuilder.Append(WebForm.Variable(this.Variable("ConfirmMessage"), "Attribute_ConditionalConfirm", null, attributes));

                conditionalConfirmBuilder.Append(WebForm.Section("ConditionalConfirmButtons","Section_CondConf_Buttons"));
                // The Yes and No buttons are bound to the ConfirmYes and ConfirmNo server methods
                // that the class attributes declare.
                conditionalConfirmBuilder.Append(WebForm.BeginButton("I_ButtonConfirmYes", configuration.ButtonTypeOption, configuration.ButtonCaptionTypeOption, this.Method("ConfirmYes")));
                conditionalConfirmBuilder.Append(WebForm.BeginButton("I_ButtonConfirmNo", configuration.ButtonTypeOption, configuration.ButtonCaptionTypeOption, this.Method("ConfirmNo")));

                // Three RowEndTag appends follow the three Section calls above. After them, the
                // cell, the row and the table are closed in the reverse of the order in which they
                // were opened.
                conditionalConfirmBuilder.Append(WebForm.RowEndTag);
                conditionalConfirmBuilder.Append(WebForm.RowEndTag);
                conditionalConfirmBuilder.Append(WebForm.RowEndTag);
                conditionalConfirmBuilder.Append("</TD></TR>");
                conditionalConfirmBuilder.Append(WebForm.EndTable);

                // The built string must parse as XML in AddElement before it can replace the
                // confirm placeholder.
                confirmDataRowsDocument = new XmlDocument();
                confirmDataRowsDocument.AddElement(conditionalConfirmBuilder.ToString());

                WebForm.ReplaceElement("//DIV[@id=\"SELDAZOSection_ConditionalConfirm\"]", confirmDataRowsDocument, htmlForm, false);
            }
            else
            {
                htmlForm.DeleteElementById("SELDAZOSection_ConditionalConfirm");
            }

            // The grid container must exist in the canvas page. Its outer XML is copied into
            // GridLayout before the deletion below; reversing these two steps would lose the
            // layout, because the node would already be gone from the document.
            gridsNode = (XmlNode)htmlForm.SelectSingleNode("//DIV[@id=\"SELDAZOSection_AllGridContainer\"]");
            if (gridsNode == null)
                throw new WebPanelDesignerException(WebPanel.ERR_NoGridContainer);

            this.GridLayout = gridsNode.OuterXml;
            htmlForm.DeleteElementById("SELDAZOSection_AllGridContainer");

            // The data area is wrapped in one row begin/end pair. Children are visited in Children
            // order, and those that do not implement IWebFormGenerator add nothing. With no
            // generating children, the data placeholder receives only the empty row pair.
            gridSectionsBuilder = new StringBuilder();
            gridSectionsBuilder.Append(WebForm.RowBeginTag);
            foreach (BaseDesignerNode childNode in this.Children)
            {
                IWebFormGenerator webFormGenerator = childNode as IWebFormGenerator;
                if (webFormGenerator != null)
                    gridSectionsBuilder.Append(webFormGenerator.GetWebForm(webFormPart));
            }

            gridSectionsBuilder.Append(WebForm.RowEndTag);

            dynamicVariablesDocument = new XmlDocument();
            dynamicVariablesDocument.AddElement(gridSectionsBuilder.ToString());

            // The concatenated child markup replaces the DataGen placeholder. It must form
            // well-formed XML, or the AddElement call above fails first.
            WebForm.ReplaceElement("//DIV[@id=\"SELDAZOSection_DataGen\"]", dynamicVariablesDocument, htmlForm, false);

            // A new builder is used so that the hidden-items row does not contain the grid markup
            // built above.
            gridSectionsBuilder = new StringBuilder();
            hiddenItemsDocument = new XmlDocument();
            gridSectionsBuilder.Append(WebForm.RowBeginTag);

            // Both queries use "//", so they select variables with a non-empty ContextualHelpValue
            // anywhere in the node tree, not only among direct children. The help user control is
            // added once if either kind exists; for example, 0 plain variables and 2 SDT variables
            // still give a total of 2, so the control is added.
            IBaseCollection<BaseDesignerNode> helpVariables = base.SelectElements("//Variable[@ContextualHelpValue!=\"\"]");
            IBaseCollection<BaseDesignerNode> helpSDTVariables = base.SelectElements("//SDTVariable[@ContextualHelpValue!=\"\"]");
            if (helpVariables.Count + helpSDTVariables.Count > 0)
                gridSectionsBuilder.Append(WebForm.UserControl("I_ContextualHelpUserContol", this.Variable("ContextualHelpControlsList")));

            gridSectionsBuilder.Append(WebForm.RowEndTag);
            hiddenItemsDocument.AddElement(gridSectionsBuilder.ToString());

            // The hidden-items placeholder is always replaced, even when the row is empty because
            // no variable has contextual help.
            WebForm.ReplaceElement("//DIV[@id=\"SELDAZOSection_HiddenItemsContainer\"]", hiddenItemsDocument, htmlForm, false);

            // The result is the whole document, including every replacement and deletion made
            // above.
            return htmlForm.OuterXml;
        }
        #endregion
        #region properties
        #endregion
    }
}
