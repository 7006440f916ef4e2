/*
 * Generates the GeneXus event code that a web panel runs when its wizard step is confirmed. The
 * emitted text sets the step-completed flag, copies form variables and grid contents into the
 * wizard's main SDT variable, and runs the user's confirm event. Only if the flag is still true
 * afterwards does it pass that SDT as JSON to the global SELDAZO_WizardNext event.
 * GenerateGlobalWizardConfirm drives the pass, and AppendWizardConfirmMainSDTVariablesSave splits
 * the main SDT's top-level members into plain and collection fields for the appenders. Every
 * appender writes into one shared StringBuilder, so the order of calls is the order of the emitted
 * lines.
 */
using System;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // Each VariableDef, ControlDef and MethodDef pairs an id, as passed to GetVariableNameFromId
    // or GetMethodNameFromId, with a visibility and a declared name. For example, the id
    // StepCompleted carries the name WizardStepCompleted, and names holding {InternalName} include
    // a placeholder for the node's internal name.
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
    [VariableDef("Session")]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]

    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "K2BT_ConfirmDialog", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "PopOver_WC", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "PopOver_UC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "PopOver_Section", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "ContextHelpUserControl", true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.InternalControl, ControlVisibilityType_Enum.Invisible, "K2BT_ModalWindow", true)]

    [MethodDef("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "Refresh", false)]
    [MethodDef("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", false)]
    [MethodDef("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", true)]
    [MethodDef("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_StartPage'", false)]
    [MethodDef("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'U_OpenPage'", false)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Private, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "PopOver_UC.ClearComponent", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Protected, "K2BT_ModalWindow.OnClose", true)]
    public partial class WebFormNode :
        BaseDesignerRootNode,
        IVariablesGenerator, IRulesGenerator,
        IVariablesDefinitionGenerator, IMethodsGenerator,
        IWebFormGenerator, IGetCommands,
        INodeGetDefaultValue, IAbstractWebFormGenerator,
        ISelectWebFormGenerator, INodeIsVisibleProperty,
        ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
    {
        #region Wizard

        // Collects the effective names of form variables that equal a field of the main wizard
        // SDT, so each can be assigned one to one. Variables inside filters, grids or free-style
        // grids are skipped because grid contents go through the grid appenders instead. The
        // result keeps the order of the element selection, and a name held by two variable nodes
        // is added twice.
        private BaseCollection<string> WizardMainSDTMatchVariables(bool filterReadOnly, BaseCollection<string> sdtFields)
        {
            BaseCollection<string> matchVariables = new BaseCollection<string>();
            // The ".//Variable" selection reaches variables at any depth under this form, which is
            // why the three parent-type checks below are needed.
            foreach (VariableNode variableNode in SelectElements<VariableNode>(".//Variable"))
            {
                if (!variableNode.IsInsideParentType<FiltersNode>() && !variableNode.IsInsideParentType<GridNode>() && !variableNode.IsInsideParentType<FreeStyleGridNode>() && sdtFields.Contains(variableNode.GetEffectiveVariableName()))
                {
                    // With filterReadOnly false every match passes. With true only editable
                    // variables do, so a read-only variable never produces an assignment into the
                    // SDT.
                    if (!filterReadOnly || !variableNode.Readonly)
                    {
                        matchVariables.Add(variableNode.GetEffectiveVariableName());
                    }
                }
            }
            return matchVariables;
        }

        // Reads only the root-level members of the main wizard SDT: leaf items go to plainFields
        // and collection levels go to collectionFields. A level that is not a collection lands in
        // neither list, and nested members are not visited. Both lists are filled in place and
        // must be created by the caller.
        private void GetWizardSDTFields(BaseCollection<string> plainFields, BaseCollection<string> collectionFields)
        {
            foreach (ISDTStructureItem structureItem in GetMainWizardSDT().Parts.Get<SDTStructurePart>().Root.Items)
            {
                if (structureItem.IsLeafItem)
                {
                    plainFields.Add(structureItem.Name);
                }
                else if (structureItem is SDTLevel && (structureItem as SDTLevel).IsCollection)
                {
                    // The is-check guarantees the as-cast is not null here. IsCollection separates
                    // repeating levels from single compound levels.
                    collectionFields.Add(structureItem.Name);
                }
            }
        }

        // Supplies the body of the method whose MethodDef id is GlobalWizardConfirm, bound to
        // GlobalEvents.SELDAZO_WizardConfirm. Returns null, so nothing is generated, when the
        // panel is not part of a wizard.
        [BaseDesignerNodeMethodImplementer("GlobalWizardConfirm")]
        public string GenerateGlobalWizardConfirm()
        {
            if (!IsInsideWizard())
            {
                return null;
            }
            StringBuilder stringBuilder = new StringBuilder();
            // Because the flag is set before the user event runs, U_WizardConfirm can stop the
            // step by setting it to False. The If below reads it back.
            stringBuilder.AppendLine("&" + this.GetVariableNameFromId("StepCompleted") + " = True");
            // The SDT is filled before the user event, so the user's code sees the collected
            // values and can change them before they are sent.
            AppendWizardConfirmMainSDTVariablesSave(stringBuilder);
            stringBuilder.AppendLine("Do " + this.GetMethodNameFromId("UserWizardConfirm"));
            stringBuilder.AppendLine("If &" + this.GetVariableNameFromId("StepCompleted"));
            // With the default variable name this emits a call like
            // GlobalEventsObject.SELDAZO_WizardNext(&WizardMainSDT.ToJson()), where
            // GlobalEventsObject is whatever GetGlobalEventsObjectName returns for the KB.
            stringBuilder.AppendLine(string.Format("{0}.{1}(&{2}.ToJson())", GetGlobalEventsObjectName(KB), "SELDAZO_WizardNext", this.GetVariableNameFromId("WizardMainSDT")));
            stringBuilder.AppendLine("EndIf");
            return stringBuilder.ToString();
        }

        // Emits the assignments that copy this step's data into the main wizard SDT, in a fixed
        // order: plain variables, attribute-based SDTs, layout variables, then grids. Later lines
        // can overwrite a member set by earlier ones, so reordering the calls can change the
        // generated result.
        private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
        {
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            GetWizardSDTFields(plainFields, collectionFields);
            AppendPlainVariablesWizardSDTSave(sb, plainFields);
            BaseCollection<ReferencedSDT> plainReferencedSDTs = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> collectionReferencedSDTs = new BaseCollection<ReferencedSDT>();
            // Referenced SDTs are split in the same plain-versus-collection way. The plain ones
            // feed the next two appenders, and the collection ones are used only for SDT-based
            // grids.
            GetAllReferencedSDTs(plainReferencedSDTs, collectionReferencedSDTs);
            AppendPlanAttributesSDTWizardSDTSave(sb, plainReferencedSDTs);
            AppendPlainLayoutVariablesWizardSDTSave(sb, plainReferencedSDTs);
            AppendGridsVariablesWizardSDTSave(sb, collectionFields, collectionReferencedSDTs);
        }

        // Treats each grid in one of two ways. An SDT-based grid copies its whole SDT variable
        // into the matching main SDT member. Any other grid saves its selection only when
        // ShouldGenerateSelectionInitialization accepts it against the collection fields. A grid
        // that fits neither case emits nothing.
        private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode gridNode in SelectGrids())
            {
                if (gridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    AppendGridsBasedOnSDTWizardSDTSave(sb, gridNode, referenceCollectionSDT);
                }
                else if (ShouldGenerateSelectionInitialization(gridNode, collectionFields))
                {
                    // Passes the main SDT name, the per-grid item variable found through an id
                    // built from the grid's internal name, and that grid's level items. It also
                    // passes the shared WizardItemInCollection and WizardItemIndex variable names,
                    // so every grid reuses the same two variables.
                    gridNode.SaveSelectionToSDT(sb, this.GetVariableNameFromId("WizardMainSDT"), this.GetVariableNameFromId(GetWizardSDTItemInternalName(gridNode.InternalName)), gridNode.InternalName, GetSDTLevelItems(gridNode.InternalName), this.GetVariableNameFromId("WizardItemInCollection"), this.GetVariableNameFromId("WizardItemIndex"));
                }
            }
        }

        // Finds the referenced-SDT entry for a grid's SDT by resolving the grid's SDT reference
        // against the form designer part's model. It then returns the entry whose SDT compares
        // equal with ==. Null means the grid has no SDT, the reference does not resolve to an SDT,
        // or the caller finds no matching entry.
        private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            if (baseGridNode.GridSDT != null)
            {
                // The as-cast gives null when the resolved object is not an SDT, which the next
                // check catches.
                SDT relatedSDT = baseGridNode.GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                if (relatedSDT != null)
                {
                    return referenceCollectionSDT.Find(referencedSDT => referencedSDT.SDT == relatedSDT);
                }
            }
            return null;
        }

        // A grid whose SDT has no matching collection entry is skipped silently, so its rows are
        // not saved into the main SDT.
        private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            ReferencedSDT referencedSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
            if (referencedSDT != null)
            {
                // Assigns the whole grid collection in one line. If ItemPath returns ".Orders" and
                // the grid's SDT variable is GridSDT1, the line is "&WizardMainSDT.Orders=
                // &GridSDT1", with the wizard variable's actual name in place of WizardMainSDT.
                sb.AppendLine("&" + this.GetVariableNameFromId("WizardMainSDT") + referencedSDT.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));
            }
        }

        // Emits one assignment per editable form variable whose name equals a plain field.
        // Read-only variables are excluded because true is passed as filterReadOnly.
        private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
        {
            foreach (string variableName in WizardMainSDTMatchVariables(true, plainFields))
            {
                // For a plain field CustomerName matched by a variable of that name, this writes
                // "&WizardMainSDT.CustomerName  = &CustomerName  ". The extra spaces do not change
                // what the emitted assignment does.
                sb.AppendLine("&" + this.GetVariableNameFromId("WizardMainSDT") + "." + variableName + "  = &" + variableName + "  ");
            }
        }

        #endregion
    }

}
