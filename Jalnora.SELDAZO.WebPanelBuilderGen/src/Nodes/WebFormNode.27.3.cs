/*
 * Defines the web-form root node of a panel designer. Class attributes declare the variables,
 * controls and event methods it contributes to the generated panel. Members read those declared
 * names back through property and variable lookups so that popover, wizard and rule generation use
 * them consistently. The wizard's main SDT is found either on this form's own wizard main node or,
 * failing that, on the root form of the panel named by WizardMainPanel. Popovers are split into
 * those owned by first-level grids and those placed directly on the form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Interfaces;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Framework.Environment;
using Artech.Common.Helpers.Object;
using Artech.Common.Properties;
using Artech.Common.Helpers.SD;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Orderer;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Structure;
using LanviRa.Utils.SDT;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Customization;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Artech.Core.UI.Services;
using Artech.GXplorer.Common;
using Artech.Core.UI;
using SELDAZO.Packages.Editors.UI;
using SELDAZO.Packages.Editors.UI.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.View;
using Artech.Architecture.UI.Framework.Helper;
using Artech.Architecture.UI.Framework.PartView.PropertiesGrid;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common;
using Artech.Common.Framework.Errors;
using LanviRa.Resources.Common.Language;
using LanviRa.Resources.Common.Message;
using LanviRa.Resources.Common.Icons;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Edf.Model;
using LanviRa.Utils.Helpers;
using Artech.Udm.Framework.Description;
using Artech.Common.Edf.Data;
using Artech.Common.Edf.Data.ORM;
using Artech.Common.Edf.Extensions;
using Artech.Architecture.Language.Service;
using Artech.Common.Helpers.IO;
using System.Resources;
using System.Windows.Forms;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils.Serializer;
using Jalnora.SELDAZO.ObjectDesigner.Services.Libraries;
using LanviRa.Utils.UI.Wizard;
using Artech.Common.Framework.Diagnostics;
using Jalnora.SELDAZO.Common.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Udm.Framework;
using System.Dynamic;
using System.Runtime.InteropServices;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Associations;
using Jalnora.SELDAZO.ObjectDesigner.Commands.MultimediaFile;
using Jalnora.SELDAZO.ObjectDesigner.Customization.ToolTip;
using Jalnora.SELDAZO.ObjectDesigner.Filters;
using Jalnora.SELDAZO.ObjectDesigner.Generator.CSharp;
using Jalnora.SELDAZO.ObjectDesigner.Generator.HTMLGenerators;
using Jalnora.SELDAZO.ObjectDesigner.Generator.HTMLGenerators.PanelBuilder;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebPanelGenerators.WizardNodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop.GeneratorLibHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.PartView.Designer.Editors;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The node's caption comes from its Title property, and its internal name is hidden. Of the
    // variable names below, only MultipleFilterItem, K2BFilterValuesSDTItem and K2BFilterValuesSDT
    // embed the {InternalName} token; every other name is fixed text or left to the attribute's
    // default.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin")]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration")]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
    [VariableDef("Session")]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}")]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}")]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("OutFile")]
    [VariableDef("Guid")]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName")]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
    [ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent")]
    [ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog")]
    [ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_WC")]
    [ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_UC")]
    [ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "PopOver_Section")]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalConfirmed")]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "GlobalEvents.K2BT_ModalCancelled")]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "PopOver_UC.ClearComponent")]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "PopOver_UC.ActivateComponent")]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Protected, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'")]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "K2BT_ModalWindow.OnClose")]
    [MethodDef("OpenPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
    [MethodDef("Refresh", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "Refresh", false)]
    [MethodDef("StartPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
    [MethodDef("ConfirmNo", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'ConfirmNo'")]
    [MethodDef("ConfirmYes", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "'ConfirmYes'")]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked")]
    [MethodDef("RefreshPage", MethodType_Enum.Protected, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked")]
    [MethodDef("Start", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Public, "Start", false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm")]
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
        IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator,
        IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        // Runs once per type before first use, so every instance shares this expression and this
        // list.
        static WebFormNode()
        {
            // Relative to the context node, this matches every descendant element except row, cell
            // and table elements, so layout scaffolding is skipped and only content elements are
            // returned.
            NON_TABLE_XPATH_EXPRESSION = ".//*[not(self::row or self::cell or self::table)]";
            // _ndt starts as an empty list; being static, anything added to it is visible to every
            // WebFormNode.
            _ndt = new List<string>();
        }

        // Explicit interface member: it is reachable only through an IForm reference and returns
        // the model of the KB object that owns this node.
        KBModel IForm.Model
        {
            get { return KBObject.Model; }
        }

        // Finds the wizard's main SDT by two routes, tried in order. If no route succeeds, it
        // returns null. It also returns null when the resolved object is not an SDT, because the
        // as casts produce null instead of throwing.
        internal Jalnora.Genexus.Common.Objects.SDT GetMainWizardSDT()
        {
            // First route: this form has its own wizard main node. GetWizardMainNode is called
            // again on the next line, so both calls must return the same node.
            if (this.GetWizardMainNode() != null)
            {
                // The SDT reference is resolved against the model of this form's designer part.
                return this.GetWizardMainNode().WizardSDT.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
            }
            else
            {
                // Second route: follow WizardMainPanel to its KB object and take that object's
                // form designer part, which may be null if it has none.
                FormDesignerPart wizardMainPanel = this.WizardMainPanel.GetKBObject(base.FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
                // The type test guards the cast below. A panel whose root is some other node type
                // is skipped, and null is returned.
                if (wizardMainPanel != null && wizardMainPanel.RootNode is WebFormNode)
                {
                    WebFormNode webForm = wizardMainPanel.RootNode as WebFormNode;
                    if (webForm.GetWizardMainNode() != null)
                    {
                        // The other panel's SDT reference is still resolved against this form's
                        // model, not the other panel's.
                        return webForm.GetWizardMainNode().WizardSDT.GetKBObject(base.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
                    }
                }
            }
            // Reached when neither route finds a wizard main node.
            return null;
        }



        // Each first-level grid acts as a popover generator. Cast is lazy and checks each element
        // only when the sequence is enumerated, so a grid that does not implement
        // IPopOverGenerator raises InvalidCastException at that point, not here.
        public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
        {
            return this.SelectFirstLevelGrids().Cast<IPopOverGenerator>();
        }
        // Returns only PopOver elements that have no BaseGridNode ancestor, so popovers nested in
        // grids are not included.
        public IEnumerable<IPopOverNode> GetPopOverDirectElements()
        {
            return
                this
                .SelectElements<PopOverNode>("//PopOver")
                .Where(popOver => (popOver.IsInsideParentType<BaseGridNode>() == false))
                .Cast<IPopOverNode>();
        }

        // The key matches the ControlDef entry PopOverUserControlName, declared with the default
        // name PopOver_UC. The cast throws if the stored value is not a string.
        public string PopOverUCName
        {
            get { return (string)GetPropertyValue("PopOverUserControlName"); }
        }

        // Reads the value stored under the PopOverWebComponent key, which matches a ControlDef
        // entry declared with PopOver_WC.
        public string PopOverWebComponentName
        {
            get { return (string)GetPropertyValue("PopOverWebComponent"); }
        }

        // Reads the value stored under the PopOverSection key, which matches a ControlDef entry
        // declared with PopOver_Section.
        public string PopOverSectionName
        {
            get { return (string)GetPropertyValue("PopOverSection"); }
        }

        // Unlike the three getters above, these read variable values. Each key names a VariableDef
        // entry; PopOverControlsSDT, for example, is declared with the name PopOverControls.
        public String PopOverControlsSDT
        {
            get { return (string)GetVariableValue("PopOverControlsSDT"); }
        }

        // Key PopOverControlsSDTItem, declared with the name PopOverControlsItem.
        public string PopOverControlsSDTITem
        {
            get { return (string)GetVariableValue("PopOverControlsSDTItem"); }
        }

        // Key PopOverSelectedUrl, declared with the same name.
        public string PopOverSelectedUrl
        {
            get { return (string)GetVariableValue("PopOverSelectedUrl"); }
        }

        // Fixed at false for every instance, consistent with the node deriving from
        // BaseDesignerRootNode.
        public bool HasParent
        {
            get { return false; }
        }

        // Wraps this node in a web panel preview provider and passes it to the overload, which
        // does the opening.
        public void OpenPreviewWindow()
        {
            OpenPreviewWindow(new WebPanelDesignerPreviewProvider(this));
        }

        // A new empty list is built on each call, so callers always get zero node-specific
        // commands and may modify the list without affecting later calls.
        public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
        {
            List<IBaseDesignerNodeCommand> commands = new List<IBaseDesignerNodeCommand>();
            return commands;
        }

        // A form inside a wizard receives the wizard data as an input parameter. If the WizardData
        // variable resolves to WizardData, the result is parm(In:&WizardData);. Outside a wizard
        // the method returns null, not an empty string.
        public string GetRules()
        {
            if (this.IsInsideWizard())
            {
                return "parm(In:&" + this.GetVariableValue("WizardData") + ");";
            }
            return null;
        }

        // Every instance returns the same fixed help page identifier.
        public override int GetHelpPageId()
        {
            int generatorHelpPageId = 19947;
            return generatorHelpPageId;
        }
    }
}
