/*
 * Generates code for a web form node in a designer. It supplies parameter lists for the modal
 * global events and writes wizard-related source text into a StringBuilder. Wizard lookups find
 * the WizardMain element by the //WizardMain path and hand start code to it, while step pages
 * deserialize the shared wizard data into the main SDT variable. Loading wizard data first splits
 * the wizard SDT's fields into plain and collection names, then gathers the main SDT and the SDTs
 * nested in it. It then appends load code in a fixed order: plain variables, plain SDT references,
 * layout variables and finally grids. Grid refresh reuses the same field split to decide which
 * grids get a Refresh call.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Extensions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Generator.OutFile;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutAttributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Variables;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The attributes declare the controls, events and variables this node contributes to the
    // generated object. The first argument of each is the key the code passes to lookups such as
    // GetVariableName, for example WizardMainSDT, WizardData, ModalEventProgramName and
    // ModalEventReturnValues, and the string argument that follows is a generated name.
    [ControlDef("PopOverUserControlName", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Control, "GlobalEvents.K2B_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.ScriptGeneralEvent, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Global, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Control, "'ConfirmYes'", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Control, "WizardStepCompleted", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Control, "WizardData", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Control, "'ConfirmNo'", true)]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Control, "WizardMainSDT", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Global, "K2BT_ModalWindow.OnClose", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Global, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Global, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Global, "GlobalEvents.K2BT_ModalCancelled", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Control, "Window", false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Private, "InCollection", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Control, "Message", false)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Private, "GridState", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Control, "TrnContext", false)]
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Control, "GridStateKey", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Control, "TrnContextAtt", false)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Control, "ServerNowVariable", true)]
    [ControlDef("ModalWindow", ControlType_Enum.Method, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Control, "GridStateFilterValue", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Control, "ServerDateVariable", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Private, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Control, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Control, "LineSeparatorControlsListItem", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Control, "ConfirmationRequired", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Private, "ConfirmationSubId", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Control, "ConfirmMessage", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Control, "ModalWindowOrigin", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Private, "ActivityList", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Private, "ActivityListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Private, "ControlsList", true)]
    [MethodDef("Refresh", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Global, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.ScriptGeneralEvent, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [MethodDef("StartPage", MethodType_Enum.ScriptGeneralEvent, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Control, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Control, "ModalEventProgramName", true)]
    [MethodDef("Start", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Global, "Start", false)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Control, "GridColumns", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Control, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Control, "CurrentColumn", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Control, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Control, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Control, "FoundColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Control, "AttributeName", true)]
    [VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Control, "K2BFilterValuesSDT_{InternalName}", true)]
    [VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Control, "K2BFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Control, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Control, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Control, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Control, "GridColumn", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Control, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Control, "PopOverControls", true)]
    [VariableDef("Session")]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Private, "LineSeparatorControlsList", true)]
    [MethodDef("RefreshPage", MethodType_Enum.ScriptGeneralEvent, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.SystemEvent, MethodVisibilityType_Enum.Control, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Control, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Control, "WizardItemIndex", true)]
    [VariableDef("OutFile")]
    [VariableDef("Guid")]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Control, "WizardItemInCollection", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Control, "ControlsListItem", true)]
    [VariableDef("ActivityLogProperty")]
    public partial class WebFormNode : BaseDesignerRootNode,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IRulesGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IVariablesDefinitionGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ISelectWebFormGenerator,
        Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty,
        Jalnora.SELDAZO.ObjectDesigner.Interop.ILanviRaPreview,
        IHTMLFormProcessor,
        Jalnora.SELDAZO.ObjectDesigner.Interop.IDynamicVariablesGenerator,
        Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator,
        IForm
    {
        /// <summary>
        /// Gets the parameters received by the modal global events.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            string methodName = method.Name;
            // Only the two modal global events receive parameters. The confirmed event gets the
            // program-name and return-values variables as a comma-separated list of
            // ampersand-prefixed names: if they resolve to P and R, the result is "&P, &R".
            if (methodName == "TransactionConfirmedGlobalEvent")
                return "&" + GetVariableName("ModalEventProgramName") + ", &" + GetVariableName("ModalEventReturnValues");
            // The cancelled event receives only the program-name variable, for example "&P".
            if (methodName == "ModalCancelledGlobalEvent")
                return "&" + GetVariableName("ModalEventProgramName");
            // Every other declared method gets null from this method.
            return null;
        }

        public bool KeepUserParameters(MethodDefAttribute method)
        {
            // This holds for every method passed in: user-supplied parameters are not kept.
            return false;
        }

        private void AppendWizardMainStartCode(StringBuilder sb)
        {
            // When the form has no WizardMain node, no start code is appended.
            WizardMainNode wizardMainNode = GetWizardMainNode();
            if (wizardMainNode != null)
                wizardMainNode.AppendStartCode(sb);
        }

        internal int GetWizardNodesQuantity()
        {
            // Counts every element matched by the //WizardMain path, so a result above one means
            // several wizard definitions were found under this node.
            return SelectElements("//WizardMain").Count();
        }

        internal WizardMainNode GetWizardMainNode()
        {
            // The "as" cast yields null both when nothing matches and when the match is not a
            // WizardMainNode, so callers must check for null.
            return SelectSingleElement("//WizardMain") as WizardMainNode;
        }

        private string GetWizardSDTVariableName()
        {
            // A page inside a wizard step stores the wizard data in its own WizardMainSDT
            // variable.
            if (IsInsideWizard())
                return GetVariableName("WizardMainSDT");
            // The page that hosts the wizard reads the variable name from the WizardSDT property
            // of its WizardMain node. Each call to GetWizardMainNode repeats the search.
            if (GetWizardMainNode() != null)
                return GetWizardMainNode().GetPropertyValueAsString("WizardSDT");
            // Null is returned when the page is neither a wizard step nor hosts a WizardMain node.
            return null;
        }

        private void AppendWizardStepStartCode(StringBuilder sb)
        {
            // Step pages only. If the two variables resolve to S and D, this emits
            // "&S.FromJSon(&D)", which fills the step's SDT from the serialized wizard data.
            if (IsInsideWizard())
                AppendCommandString(sb, String.Concat(new string[] { "&", GetVariableName("WizardMainSDT"), ".FromJSon(&", GetVariableName("WizardData"), ")" }));
        }

        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            // These two lists are filled by GetWizardSDTFields, which splits the wizard SDT fields
            // into plain names and collection names.
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();

            GetWizardSDTFields(plainFields, collectionFields);

            // Plain variables are loaded from the field names alone, before any SDT references are
            // gathered.
            AppendPlainVariablesWizardSDTLoad(sb, plainFields);

            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();

            // The main wizard SDT goes into the plain list, and its nested SDT-typed items go into
            // the plain or collection list depending on their root.
            GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);

            AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
            // Layout variables need both the plain field names and the plain SDT references, so
            // this step runs after both lists are filled.
            AppendPlainLayoutVariablesWizardSDTLoad(sb, plainFields, plainSDTReferences);

            // Grids are handled last, using the collection field names and the SDTs whose root is
            // a collection.
            AppendGridsVariablesWizardSDTLoad(sb, collectionFields, collectionSDTReferences);
        }

        /// <summary>
        /// Refreshes all the Grids that has the be autorefreshed because some relation.
        /// </summary>
        /// <param name="sb">StringBuilder housing the code to be generated</param>
        internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
        {
            // The same field and SDT collection as in AppendWizardSDTLoad is repeated here, so
            // that the refresh and the load agree on which names are collections.
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> referenceCollectionSDT = new BaseCollection<ReferencedSDT>();

            GetWizardSDTFields(plainFields, collectionFields);
            GetAllReferencedSDTs(plainSDTReferences, referenceCollectionSDT);

            // Only the collection field names decide which grids are refreshed.
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                if (collectionFields.Contains(gridNode.InternalName))
                {
                    // For a grid whose InternalName is among the collection fields, this emits
                    // "<name>.Refresh()", where the name comes from the grid's "Grid" control.
                    AppendCommandString(sb, gridNode.GetControlName("Grid") + ".Refresh()");
                }
            }
        }

        /// <summary>
        /// Collects the main wizard SDT and the SDTs referenced by its items
        /// </summary>
        private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
        {
            // The main wizard SDT always becomes the first entry of the plain list, ahead of any
            // nested SDT.
            SDT sdt = GetMainWizardSDT();
            plainSDTReferences.Add(new ReferencedSDT("", sdt));

            // Only the root's direct items are examined. The Where filter keeps SDTItem instances,
            // so the explicit cast in the foreach holds for each element.
            foreach (SDTItem item in sdt.SDTStructure.Root.Items.Where(item => item is SDTItem))
            {
                // Items that are themselves collections are skipped. Only single items typed as an
                // SDT can point at a nested SDT.
                if (!item.IsCollection && item.Type == eDBType.GX_SDT)
                {
                    // The referenced SDT is resolved through the designer part's model. When
                    // nothing resolves, the result is null and the item adds no entry.
                    Jalnora.Genexus.Common.Objects.SDT childSDT = CommonHelpers.GetReferencedSDTFromSDTItem(item, FormDesignerPart.Model);
                    if (childSDT != null)
                    {
                        // A nested SDT is classed by its own root: a collection root goes to the
                        // collection list, anything else to the plain list. Both lists record the
                        // item's name alongside the SDT.
                        if (!childSDT.SDTStructure.Root.IsCollection)
                            plainSDTReferences.Add(new ReferencedSDT(item.Name, childSDT));
                        else
                            collectionSDTReferences.Add(new ReferencedSDT(item.Name, childSDT));
                    }
                }
            }
            // Returns the same plain list instance that was passed in. The callers here ignore the
            // return value and read both lists directly.
            return plainSDTReferences;
        }

        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                // SDT-based grids always take the SDT path, whatever their name. Other grids get
                // load code only when their InternalName is among the collection fields, so a grid
                // matching neither gets no load code.
                if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    AppendGridsBasedOnSDTWizardSDTLoad(sb, gridNode, referenceCollectionSDT);
                else if (collectionFields.Contains(gridNode.InternalName))
                    AppendGridsAttVarsWizardSDTLoad(sb, gridNode, collectionFields);
            }
        }
    }
}
