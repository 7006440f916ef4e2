/*
 * Generates event code for a web form node. When the form is inside a wizard, it builds the
 * confirm event, which marks the step complete and copies the form's variables, SDT-based
 * attribute groups and grid contents into the wizard's main SDT variable. That event then runs the
 * user's confirm routine and, if the step is still complete, raises the wizard's next-step global
 * event with the SDT serialized to JSON. It also emits a comment-only body for that user routine,
 * passes the pop-over events on to helper generators, and emits a close handler for the modal
 * window when the form has a control with add-item. The class attributes declare the method,
 * control and variable ids, and the generators turn those ids into names through
 * GetVariableNameFromId, GetControlNameFromId and GetMethodGenerator.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using System.Runtime.Serialization.Json;
using System.Text;

using LanviRa.Resources;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Collections.Dynamic;
using Jalnora.Common.Collections.Sorted;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Framework.Organization;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Appearance;
using Jalnora.Genexus.Common.Collections;
using Jalnora.Genexus.Common.CompilationParts;
using Jalnora.Genexus.Common.Layers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Nodes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.ExtensionMethods;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.IO;
using Jalnora.SELDAZO.Common.Nodes;

//VariablesDef
using Jalnora.SELDAZO.ObjectDesigner.Generator.VariablesDef;


using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.ComponentModel.Design;
using Jalnora.Common.Diagnostics.Exception;
using Jalnora.Common.Framework;
using Jalnora.Architecture.Common.Types;
using Jalnora.Udm.Framework.Services;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Methods Definition
    // Each MethodDef pairs an id with a method kind, a visibility and the name used in the
    // generated code, for example "'U_WizardConfirm'" for the UserWizardConfirm id. The ControlDef
    // and VariableDef attributes below do the same for controls and variables, so the generator
    // methods refer only to ids and never to the final names.
    [MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Description, "Refresh", ShowInLanguages = false)]
    [MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Description, "Start", ShowInLanguages = false)]

    [MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmYes'", ShowInLanguages = true)]
    [MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ConfirmNo'", ShowInLanguages = true)]
    [MethodDef("OpenPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_OpenPage'", ShowInLanguages = false)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Description, "K2BT_ModalWindow.OnClose", ShowInLanguages = true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Description, "PopOver_UC.ClearComponent", ShowInLanguages = true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Description, "PopOver_UC.ActivateComponent", ShowInLanguages = true)]
    [MethodDef("RefreshPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_RefreshPage'", ShowInLanguages = false)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnCancelClicked", ShowInLanguages = true)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ConfirmDialog.OnOKClicked", ShowInLanguages = true)]
    [MethodDef("StartPage", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_StartPage'", ShowInLanguages = false)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.SELDAZO_WizardConfirm", ShowInLanguages = true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.User, MethodVisibilityType_Enum.Public, "'U_WizardConfirm'", ShowInLanguages = true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Description, "GlobalEvents.K2BT_ModalConfirmed", ShowInLanguages = true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Description, "GlobalEvents.K2BT_ModalCancelled", ShowInLanguages = true)]
    #endregion

    #region Controls Definition
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", ShowInLanguages = true)]
    [ControlDef("PopOverSection", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "PopOver_Section", ShowInLanguages = true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "PopOver_UC", ShowInLanguages = true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "PopOver_WC", ShowInLanguages = true)]
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", ShowInLanguages = true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", ShowInLanguages = true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", ShowInLanguages = true)]
    [ControlDef("ModalWindow", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", ShowInLanguages = true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.Internal, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", ShowInLanguages = true)]
    #endregion

    #region Properties Definition
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), CaptionProperties = "Title", InternalNameVisible = false)]
    #endregion

    #region Variables Definition
    // Main
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", ShowInLanguages = true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", ShowInLanguages = true)]	
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", ShowInLanguages = true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", ShowInLanguages = true)]

    // Wizard
    [VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", ShowInLanguages = true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", ShowInLanguages = true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", ShowInLanguages = true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", ShowInLanguages = true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", ShowInLanguages = true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", ShowInLanguages = true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", ShowInLanguages = true)]    
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", ShowInLanguages = true)]
    
    // LineSeparator
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", ShowInLanguages = true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", ShowInLanguages = false)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", ShowInLanguages = true)]
    
    // ContextHelp
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", ShowInLanguages = true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", ShowInLanguages = true)]

    //GridRows
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", ShowInLanguages = true)]
    
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", ShowInLanguages = false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", ShowInLanguages = false)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", ShowInLanguages = false)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", ShowInLanguages = true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", ShowInLanguages = false)]

    //Modal result variables
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", ShowInLanguages = true)]
    //K2BT_ConfirmDialog
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", ShowInLanguages = true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", ShowInLanguages = true)]
    //ActivityLog
    [VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", ShowInLanguages = true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", ShowInLanguages = true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    //LanviRaMultipleFilterCondition
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", ShowInLanguages = true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", ShowInLanguages = true)]
    
    //ModalEventReturnVariableName
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", ShowInLanguages = true)]		
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", ShowInLanguages = true)]
    
    //MultipleFilterValues
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", ShowInLanguages = true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", ShowInLanguages = true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", ShowInLanguages = true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", ShowInLanguages = true)]

    // PopOver
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", ShowInLanguages = true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", ShowInLanguages = true)]
    [VariableDef("Session")]
    [VariableDef("Guid")]
    [VariableDef("OutFile")]
    
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", ShowInLanguages = true)]
    
    // Grid generator
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", ShowInLanguages = true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", ShowInLanguages = true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", ShowInLanguages = true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", ShowInLanguages = true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", ShowInLanguages = true)]

    #endregion
    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {


        // Links this generator to the GlobalWizardConfirm id declared above, whose generated name
        // is the SELDAZO_WizardConfirm global event.
        [BaseDesignerNodeMethodImplementerAttribute("GlobalWizardConfirm")]
        public string GenerateGlobalWizardConfirm()
        {
            // Outside a wizard the method returns null instead of an empty string, so no body is
            // produced for this event.
            if (IsInsideWizard())
            {
                StringBuilder sb = new StringBuilder();
                // StepCompleted is set to True before the user routine runs. The user routine can
                // then veto the step by setting it to False, and the If below tests the value
                // after that call.
                sb.AppendLine("&" + GetVariableNameFromId("StepCompleted") + " = True");
                // Saving happens before the user routine is called, so that routine already sees
                // the form's current values in the main SDT and can read or adjust them.
                AppendWizardConfirmMainSDTVariablesSave(sb);
                sb.AppendLine("Do " + GetMethodGenerator("UserWizardConfirm"));
                sb.AppendLine("If &" + GetVariableNameFromId("StepCompleted"));
                // The whole main SDT goes to the next-step event as a JSON string built by ToJson
                // in the generated code.
                sb.AppendLine("GlobalEvents.SELDAZO_WizardNext(&" + GetVariableNameFromId("WizardMainSDT") + ".ToJson())");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }
            return null;
        }

        #region "Wizard Variables generation"

        // Emits every assignment into the main SDT in a fixed order: plain variables first, then
        // attribute groups based on a whole SDT, then grid data. Later assignments to the same SDT
        // path overwrite earlier ones.
        private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
        {
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            // GetWizardSDTFields splits the main SDT's fields into two lists. Plain fields feed
            // the variable copy, and collection fields decide which non-SDT grids save their
            // selection.
            GetWizardSDTFields(plainFields, collectionFields);
            AppendPlainVariablesWizardSDTSave(sb, plainFields);
            BaseCollection<ReferencedSDT> sdtReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            // The two reference lists are filled together. The first goes to the attribute-group
            // step and the second to the grid step.
            GetAllReferencedSDTs(sdtReferences, plainSDTReferences);
            AppendPlanAttributesSDTWizardSDTSave(sb, sdtReferences);
            AppendPlainLayoutVariablesWizardSDTSave(sb, sdtReferences);
            AppendGridsVariablesWizardSDTSave(sb, collectionFields, plainSDTReferences);
        }

        // Walks every grid from SelectGrids. An SDT grid copies its whole SDT variable. Any other
        // grid saves its selection only when ShouldGenerateSelectionInitialization accepts it
        // against the collection fields, and otherwise adds nothing.
        private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode grid in SelectGrids())
            {
                if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    AppendGridsBasedOnSDTWizardSDTSave(sb, grid, referenceCollectionSDT);
                }
                else if (ShouldGenerateSelectionInitialization(grid, collectionFields))
                {
                    // The grid writes its own selection code. It receives the main SDT variable
                    // name, the item variable named after the grid's internal name, the SDT level
                    // items for that grid, and the in-collection and index variables the generated
                    // loop uses.
                    grid.SaveSelectionToSDT(sb, GetVariableNameFromId("WizardMainSDT"), GetVariableNameFromId(GetWizardSDTItemInternalName(grid.InternalName)), grid.InternalName, GetSDTLevelItems(grid.InternalName), GetVariableNameFromId("WizardItemInCollection"), GetVariableNameFromId("WizardItemIndex"));
                }
            }
        }

        // Resolves a grid's GridSDT to a knowledge-base SDT through the form designer's model and
        // finds the reference entry for that SDT. It returns null when the grid has no GridSDT,
        // when the resolved object is not an SDT, or when no entry matches.
        private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            if (baseGridNode.GridSDT != null)
            {
                // The as-cast gives null for any object that is not an SDT, so the next check
                // covers both a missing object and an object of another type.
                SDT relatedSDT = baseGridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                if (relatedSDT != null)
                {
                    return referenceCollectionSDT.Find(x => relatedSDT.Equals(x.ReferencedSDT));
                }
            }
            return null;
        }

        // Emits at most one assignment. A grid whose SDT is not among the references adds nothing
        // to the confirm event.
        private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            ReferencedSDT reference = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);

            if (reference != null)
            {
                // No separator is added between the main SDT name and ItemPath, so ItemPath's text
                // is appended exactly as returned. The right side is the grid's own SDTVariable,
                // named through the grid node rather than this form.
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + reference.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));
            }
        }

        // Copies each variable returned by WizardMainSDTMatchVariables into the field of the same
        // name. For example, if CustomerId is returned and the main SDT variable is named
        // WizardMainSDT, the line is "&WizardMainSDT.CustomerId  = &CustomerId  ".
        private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
        {
            foreach (string variableName in WizardMainSDTMatchVariables(true, plainFields))
            {
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + variableName + "  = &" + variableName + "  ");
            }
        }

        // Maps each Attributes node below this form to the reference entry for its SDT. Only nodes
        // based on an SDT with no BasedOnSDTLevel qualify, which are groups bound to the SDT as a
        // whole.
        private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
        {
            Dictionary<AttributesNode, ReferencedSDT> attributesNodes = new Dictionary<AttributesNode, ReferencedSDT>();
            // The ".//Attributes" path selects Attributes nodes at any depth below this node, not
            // only its direct children.
            foreach (AttributesNode attributes in SelectElements(".//Attributes"))
            {
                if (attributes.BasedOnSDT != null && String.IsNullOrEmpty(attributes.BasedOnSDTLevel))
                {
                    SDT relatedSDT = attributes.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                    // If the SDT does not resolve, relatedSDT is null, the predicate rejects every
                    // entry, and the node is skipped.
                    ReferencedSDT referencedSDT = referencedSDTs.Find(x => relatedSDT != null && relatedSDT.Equals(x.ReferencedSDT));
                    if (referencedSDT != null)
                    {
                        // Dictionary.Add throws if the same node is added twice, so each
                        // Attributes node returned by SelectElements must be distinct.
                        attributesNodes.Add(attributes, referencedSDT);
                    }
                }
            }
            return attributesNodes;
        }

        // Writes one assignment per mapped attribute group, from the group's SDTVariable to the
        // ItemPath of its reference inside the main SDT.
        private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            Dictionary<AttributesNode, ReferencedSDT> attributesNodesMapped = GetAttributesSDTWizardRelated(plainSDTReferences);

            foreach (AttributesNode attributes in attributesNodesMapped.Keys)
            {
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attributesNodesMapped[attributes].ItemPath() + "= &" + attributes.GetVariableNameFromId("SDTVariable"));
            }
        }

        #endregion

        // Produces the starting body of the user's confirm routine, which the global confirm event
        // calls with Do. Outside a wizard it returns null, the same way the global event does.
        [BaseDesignerNodeMethodImplementerAttribute("UserWizardConfirm")]
        public string GenerateUserWizardConfirm()
        {
            if (IsInsideWizard())
            {
                StringBuilder sb = new StringBuilder();
                // These lines are comments in the generated code. They tell the form's author how
                // StepCompleted and the main SDT are meant to be used in this step.
                sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
                sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
                sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
                return sb.ToString();
            }
            return null;
        }

        // Both pop-over events delegate to helper generators, and this class adds no condition of
        // its own.
        [BaseDesignerNodeMethodImplementerAttribute("PopOverActivateComponent")]
        public string GeneratePopOverActivateComponent()
        {
            return GeneratePopOverActivateComponentAux();
        }

        [BaseDesignerNodeMethodImplementerAttribute("PopOverClearComponent")]
        public string GeneratePopOverClearComponent()
        {
            return GeneratePopOverClearComponentAux();
        }

        // The modal window's close handler is emitted only when the form has a control with
        // add-item. Otherwise the method returns null and no handler is produced.
        [BaseDesignerNodeMethodImplementerAttribute("ModalWindowCloseEvent")]
        public string GenerateModalOnCloseEvent()
        {
            if (ContainsSELDAZOControlWithAddItem())
            {
                StringBuilder sb = new StringBuilder();
                // AddClientLinkMethod writes the handler from the generated names of the modal
                // window control and its web component control.
                AddClientLinkMethod(sb, GetControlNameFromId("ModalWindow"), GetControlNameFromId("ModalWebComponent"));
                return sb.ToString();
            }
            return null;
        }
    }
}
