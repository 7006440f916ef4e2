/*
 * Defines the designer's root node for a web form: the class attributes declare the fixed
 * variables, events and controls the form brings, and the methods answer questions about the
 * form's grids, wizard membership, layout and pop-overs. The main path is GetDynamicVariables. It
 * first checks wizard membership through WizardMainPanel and WorkingModel, then passes two
 * collections to GetWizardSDTFields. It then walks every grid from SelectGrids and adds one
 * ConstantPage variable for each grid that ShouldGenerateSelectionInitialization accepts.
 * GetMainWizardSDT resolves the wizard's main SDT through the same panel. Pop-over generation is
 * split so that top-level grids and pop-overs outside any grid are each returned by their own
 * method.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Util;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using LanviRa.Utils;
using LanviRa.Resources;
using System.Resources;
using System.Windows.Forms;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.DesignProperties;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.UserControls;
using Artech.Architecture.Common.Properties;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Registers the node under the name "WebForm", with an icon from the Icons resource and its
    // caption taken from the Title property, and hides the internal name. The attributes after it
    // declare the node's fixed variables, methods and controls, each by an internal name, a
    // visibility kind and a pattern name. A few pattern names (MultipleFilterItem, the
    // SELDAZOFilterValuesSDT pair) carry an {InternalName} token where the others have a plain
    // name. Some variables (ActivityLogProperties, Session, Guid, OutFile) give only the internal
    // name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]

    [VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.ConstantPage, "ConfirmMessage", true)]
    [VariableDefAttribute("ModalEventProgramName", VariableVisibilityType_Enum.ConstantPage, "ModalEventProgramName", true)]
    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.ConstantPage, "ConfirmationRequired", true)]

    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.ConstantPage, "ServerNowVariable", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.ConstantPage, "WizardData", true)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.ConstantPage, "ServerDateVariable", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.Standard, "GridState", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.ConstantPage, "GridStateFilterValue", true)]
    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.ConstantPage, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.ConstantPage, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.ConstantPage, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDefAttribute("GridConfiguration", VariableVisibilityType_Enum.ConstantPage, "GridConfiguration", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.ConstantPage, "GridColumn", true)]
    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.ConstantPage, "GridColumns", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.ConstantPage, "ColumnTitle", true)]
    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.ConstantPage, "FoundColumn", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.ConstantPage, "CurrentColumn", true)]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.ConstantPage, "AttributeName", true)]
    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.ConstantPage, "GridColumnSelectedByDefault", true)]

    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.ConstantPage, "WizardStepCompleted", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.ConstantPage, "SavedGridView", true)]

    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.Standard, "ActivityList", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.Standard, "ActivityListItem", true)]
    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [VariableDefAttribute("Session")]
    [VariableDefAttribute("Guid")]
    [VariableDefAttribute("OutFile")]

    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.ConstantPage, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.ConstantPage, "WizardMainSDT", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.ConstantPage, "WizardItemInCollection", true)]

    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.ConstantPage, "GridStateKey", true)]

    [VariableDefAttribute("Message", VariableVisibilityType_Enum.ConstantPage, "Message", false)]
    [VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.Standard, "ConfirmationSubId", true)]

    [VariableDefAttribute("Window", VariableVisibilityType_Enum.ConstantPage, "Window", false)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.Standard, "InCollection", true)]
    [VariableDefAttribute("ModalWindowOrigin", VariableVisibilityType_Enum.ConstantPage, "ModalWindowOrigin", true)]
    [VariableDefAttribute("ModalEventReturnValues", VariableVisibilityType_Enum.ConstantPage, "ModalEventReturnValues", true)]

    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.ConstantPage, "HttpRequest", false)]

    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.Standard, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.ConstantPage, "LineSeparatorControlsListItem", true)]

    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.Standard, "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.ConstantPage, "ControlsListItem", true)]

    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.Standard, "MultiRowCurrentIndex", true)]

    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.ConstantPage, "TrnContext", false)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.ConstantPage, "TrnContextAtt", false)]

    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.ConstantPage, "PopOverSelectedUrl", true)]

    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.ConstantPage, "PopOverControls", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.ConstantPage, "PopOverControlsItem", true)]

    [MethodDefAttribute("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.ConstantPage, "Start", false)]

    [MethodDefAttribute("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.ConstantPage, "Refresh", false)]

    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, "GlobalEvents.SELDAZO_WizardConfirm", true)]

    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandler, "'U_WizardConfirm'")]

    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.ConstantPage, "PopOver_UC.ActivateComponent")]

    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.ConstantPage, "PopOver_UC.ClearComponent")]

    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, "'ConfirmYes'")]

    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, "'ConfirmNo'")]

    [MethodDefAttribute("RefreshPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandler, "'U_RefreshPage'", false)]

    [MethodDefAttribute("OpenPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandler, "'U_OpenPage'", false)]

    [MethodDefAttribute("StartPage", MethodType_Enum.EventHandler, MethodVisibilityType_Enum.EventHandler, "'U_StartPage'", false)]

    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.ConstantPage, "GlobalEvents.K2BT_ModalCancelled")]

    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.ConstantPage, "GlobalEvents.K2BT_ModalConfirmed")]

    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.ConstantPage, "K2BT_ModalWindow.OnClose")]

    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, "K2BT_ConfirmDialog.OnOKClicked")]

    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Standard, MethodVisibilityType_Enum.Standard, "K2BT_ConfirmDialog.OnCancelClicked")]

    [ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "K2BT_ConfirmDialog", true)]

    [ControlDefAttribute("ModalWindow", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "K2BT_ModalWindow", true)]

    [ControlDefAttribute("ModalWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "K2BT_ModalWindowComponent", true)]

    [ControlDefAttribute("PopOverSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "PopOver_Section", true)]

    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "PopOver_UC", true)]

    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "PopOver_WC", true)]

    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Standard, ControlVisibilityType_Enum.Standard, "ContextHelpUserControl", true)]


    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator
                                , IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator
                                , ISelectWebFormGenerator
                                , INodeIsVisibleProperty
                                , ILanviRaPreview
                                , IHTMLFormProcessor
                                , IDynamicVariablesGenerator
                                , IPopOverGenerator
                                , IForm
    {
        #region IDynamicVariables

        // Builds the variables that depend on the form's content rather than on the fixed class
        // attributes. It returns an empty collection unless the page belongs to a wizard. Inside a
        // wizard, it adds one variable for each qualifying grid, named from that grid's internal
        // name.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ICollection<VariableDefAttribute> GetDynamicVariables()
        {
            // Returned as is when nothing qualifies, so callers always get a collection and never
            // null.
            Collection<VariableDefAttribute> result = new Collection<VariableDefAttribute>();

            if (IsInsideWizard())
            {
                // Both collections start empty and go to GetWizardSDTFields together. Only the
                // second one is read below, as the filter that
                // ShouldGenerateSelectionInitialization receives for every grid.
                BaseCollection<string> wizardSDTFields = new BaseCollection<string>();
                BaseCollection<string> wizardSDTFieldsWithSelectionsGenerated = new BaseCollection<string>();

                GetWizardSDTFields(wizardSDTFields, wizardSDTFieldsWithSelectionsGenerated);

                // SelectGrids covers Grid, FreeStyleGrid and LayoutGrid elements at any depth, so
                // a grid nested inside another grid is checked too.
                foreach (BaseGridNode grid in SelectGrids())
                {
                    if (ShouldGenerateSelectionInitialization(grid, wizardSDTFieldsWithSelectionsGenerated))
                    {
                        // The internal name and the pattern name come out identical. For a grid
                        // named "Grid1", both are "WizardSDT_Grid1".
                        string internalName = GetWizardSDTItemInternalName(grid.InternalName);
                        string patternName = GetWizardSDTItemPatternName(grid.InternalName);

                        // ConstantPage visibility matches the class-level wizard variables such as
                        // WizardMainSDT and WizardItemIndex.
                        VariableDefAttribute variableDef = new VariableDefAttribute(internalName, VariableVisibilityType_Enum.ConstantPage, patternName, true);
                        result.Add(variableDef);
                    }
                }
            }

            return result;
        }

        // Prefixes the given name with "WizardSDT_". A null argument yields just "WizardSDT_"
        // under C# string concatenation. It gives the same result as GetWizardSDTItemPatternName,
        // so a caller that needs both names calls both.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWizardSDTItemInternalName(string sdtItemName)
        {
            return "WizardSDT_" + sdtItemName;
        }

        // Produces the pattern name paired with GetWizardSDTItemInternalName, using the same
        // "WizardSDT_" prefix.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetWizardSDTItemPatternName(string sdtItemName)
        {
            return "WizardSDT_" + sdtItemName;
        }
        #endregion

        #region CodeParse
        // Returns true when some Action element has its Confirm attribute set exactly to
        // "Conditional". The leading // in the XPath searches from the document root, not just
        // below this node.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasConditionalConfirm()
        {
            return SelectSingleNode("//Action[@Confirm = \"Conditional\"]") != null;
        }
        #endregion

        #region Private methods

        // Returns true as soon as one grid from SelectGrids reports a semantic date-range filter.
        // A form with no grids gives false.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool IncludesSemanticDateRangeFilter()
        {
            return SelectGrids().Any(g => g.IncludesSemanticDateRangeFilter());
        }

        // Only GridNode instances among the Grid elements count; the other grid kinds are not
        // asked. The three out lists from ShouldGenerateRuntimeColumnSelection are discarded, and
        // only its boolean result decides. FirstOrDefault stops at the first grid that matches.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool FoundGridWithRuntimeSelection()
        {
            BaseDesignerNode foundGrid = SelectElements(@".//Grid").FirstOrDefault(grid =>
            {
                IEnumerable<AttributeNode> selectableAttributes;
                IEnumerable<VariableNode> selectableVariables;
                IEnumerable<SDTVariableNode> selectableSDTVariables;

                return grid is GridNode && ((GridNode)grid).ShouldGenerateRuntimeColumnSelection(out selectableAttributes, out selectableVariables, out selectableSDTVariables);
            });

            return foundGrid != null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool FoundGridWithGridConfiguration()
        {
            // Uses the typed selection, so each candidate is already a GridNode, and it returns
            // true when any Grid element has UseGridConfiguration set.
            GridNode foundGrid = SelectElements<GridNode>(@".//Grid").FirstOrDefault(grid => { return grid is GridNode && grid.UseGridConfiguration; });

            return foundGrid != null;
        }

        // Reads the string property "WebUX" from the main web panel's properties and compares it
        // without case, so "smooth" and "Smooth" both count.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasSmoothUX()
        {
            return (((PropertiesObject)this.GetWebMainWebPanel().Properties).GetPropertyValue<string>("WebUX")
                                 ).EqualsIgnoreCase("SMOOTH");
        }

        // Returns true when the main web panel's AutomaticRefresh setting equals "VARS_CHANGE",
        // compared without case.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool HasAutomaticRefresh()
        {
            return (this.GetWebMainWebPanel().AutomaticRefreshProperties().AutomaticRefresh
                                 ).EqualsIgnoreCase("VARS_CHANGE");
        }

        // The XPath union is relative (.//), so it returns only descendants of this node, of all
        // three grid element kinds, nested grids included.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal IEnumerable<BaseGridNode> SelectGrids()
        {
            return SelectElements<BaseGridNode>(@".//Grid | .//FreeStyleGrid | .//LayoutGrid");
        }

        // Drops every grid that has a BaseGridNode ancestor. For example, a Grid placed inside a
        // FreeStyleGrid is excluded, and only the outer FreeStyleGrid is kept.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
        {
            return SelectGrids().Where(selectedGridNode => !selectedGridNode.IsInsideParentType<BaseGridNode>());
        }

        // Return the layout object of the web form.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal LayoutObject GetLayoutObject()
        {
            // The SD generator uses the LayoutObject reference; every other generator value uses
            // ResponsiveLayoutObject.
            KBObjectReference layoutObject = (WebFormGenerator == WebFormGenerators_Enum.SD) ? LayoutObject : ResponsiveLayoutObject;

            // A null reference or a null resolved target both fall back to the model's
            // WebLayoutObject.
            return layoutObject?.GetTarget<LayoutObject>() ?? Model.WebLayoutObject;
        }

        // Returns true only when a wizard main panel is set, its form is a WebFormNode with a
        // wizard main node, and that node lists this node's KBObject among its related panels.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal bool IsInsideWizard()
        {
            if (WizardMainPanel != null)
            {
                // Resolves the wizard main panel within WorkingModel, the same model
                // GetMainWizardSDT uses, and takes that panel's form designer part.
                FormDesignerPart wizardDesignerPart = WizardMainPanel.GetTarget(WorkingModel).Parts.Get<FormDesignerPart>();

                if (wizardDesignerPart != null && wizardDesignerPart.RootNode is WebFormNode)
                {
                    // A form without a wizard main node means this page is not inside a wizard.
                    var wizardMainNode = (wizardDesignerPart.RootNode as WebFormNode).GetWizardMainNode();

                    // KBObject is cast with "as". If it is not a WebPanel, the Contains test
                    // receives null.
                    return wizardMainNode != null && wizardMainNode.GetWizardRelatedPanels().Contains(KBObject as WebPanel);
                }
            }
            return false;
        }
        #endregion

        #region IHTMLFormProcessor Members
        // Returns the wizard's main SDT, or null when no wizard main node can be found.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal SDT GetMainWizardSDT()
        {
            // First case: this form holds the wizard main node itself, so its own MainSDTReference
            // supplies the SDT.
            if (GetWizardMainNode() != null)
            {
                return GetWizardMainNode().MainSDTReference.GetTarget(WorkingModel) as SDT;
            }

            // Second case: the SDT comes from the form of WizardMainPanel. This repeats the lookup
            // in IsInsideWizard but skips the check that this page is one of the wizard's related
            // panels.
            FormDesignerPart wizardDesignerPart = WizardMainPanel.GetTarget(WorkingModel).Parts.Get<FormDesignerPart>();

            if (wizardDesignerPart != null && wizardDesignerPart.RootNode is WebFormNode)
            {
                WebFormNode wizardWebForm = wizardDesignerPart.RootNode as WebFormNode;

                if (wizardWebForm.GetWizardMainNode() != null)
                {
                    return wizardWebForm.GetWizardMainNode().MainSDTReference.GetTarget(WorkingModel) as SDT;
                }
            }

            // Reached when neither this form nor the wizard main panel's form has a wizard main
            // node, or when that panel's root node is not a WebFormNode.
            return null;
        }

        // Returns the top-level grids from SelectFirstLevelGrids, each cast to IPopOverGenerator.
        // The cast happens lazily, as the result is enumerated.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
        {
            return SelectFirstLevelGrids().Cast<IPopOverGenerator>();
        }

        // Returns the pop-overs that are not inside any grid. Pop-overs inside grids are left to
        // GetPopOverGenerators, which returns the grids.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<IPopOverNode> GetPopOverDirectElements()
        {
            // "//PopOver" searches from the document root, unlike the ".//" used for grids.
            // IsInsideParentType filters out any pop-over that has a BaseGridNode ancestor at any
            // depth.
            return SelectElements(@"//PopOver").Where(popOver => !popOver.IsInsideParentType<BaseGridNode>()).Cast<IPopOverNode>();
        }
        #endregion
    }
}
