/*
 * Generates event source for a web form node that acts as one step of a wizard, from controls,
 * variables and methods declared in the class attributes. Each generated name is looked up by id
 * through GetVariableNameFromId or GetEventSingleQuotedNameFromId, so the text follows whatever
 * name each id resolves to. GenerateGlobalWizardConfirm builds the confirm event body and hands
 * one shared StringBuilder to a chain of helpers. Those helpers append lines in a fixed order:
 * plain variables, SDT-based attributes, layout variables, then grids. GenerateUserWizardConfirm
 * supplies the editable subroutine that the confirm body calls between saving the values and
 * moving on. Both return null when the form is not inside a wizard.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Design;

using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Properties;
using Artech.Core.Helpers;
using Artech.Core.Forms;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Udm.Framework.Commands;
using Artech.Udm.Framework.Attributes;
using Artech.Common.Collections;
using Artech.Common.Util.File;
using Artech.Common.Util.Xml;
using Artech.Common.Framework;

using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Components;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UserControls;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.GxSdtsImportWrapper;

using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Parts.FormDesigner;
using Jalnora.SELDAZO.Common.Properties;

using LanviRa.Messages;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using KBDataBaseColumn = Artech.Genexus.Common.Objects.KBDataBaseColumn;
using KBDataBaseTable = Artech.Genexus.Common.Objects.KBDataBaseTable;
using Artech.Genexus.Common.Objects.Types;
using Jalnora.SELDAZO.Common.Messages;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.UserControls.Admin;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Helpers.Structure;
using Artech.Common.Xml.Navigator;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Jalnora.SELDAZO.ObjectDesigner.Wizards.Export.PropertyMapping;
using Jalnora.SELDAZO.Common.RunObject;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // These attributes declare the ids that the generator methods resolve into real control, event
    // and variable names; a method whose implementer attribute names one of these ids supplies
    // that member's generated body. Several generated names include an {InternalName} placeholder.
    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDef("PopOverSection", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "PopOver_Section", true)]
    [ControlDef("LineSeparatorUserControl", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "LineSeparatorUserControl", true)]
    [ControlDef("ContextHelpUserControl", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "ContextHelpUserControl", true)]
    [MethodDef("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
    [MethodDef("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDef("UserWizardConfirm", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
    [MethodDef("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
    [MethodDef("ConfirmDialogOK", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDef("ConfirmDialogCancel", MethodType_Enum.EVENT, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDef("ModalWindowCloseEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.MainProgram, "K2BT_ModalWindow.OnClose", true)]
    [NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "K2BT_ConfirmDialog", true)]
    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
    [MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.MainProgram, "GlobalEvents.K2BT_ModalCancelled", true)]
    [MethodDef("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.MainProgram, "PopOver_UC.ActivateComponent", true)]
    [MethodDef("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.MainProgram, "PopOver_UC.ClearComponent", true)]
    [MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.MainProgram, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [ControlDef("PopOverUserControlName", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "PopOver_UC", true)]
    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.ForWebForm, "LineSeparatorControlsList", true)]
    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.ForWebForm, "InCollection", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.ForWebForm, "ControlsList", true)]
    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.ForWebForm, "MultiRowCurrentIndex", true)]
    [VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
    [ControlDef("ModalWebComponent", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "K2BT_ModalWindowComponent", true)]
    [ControlDef("ModalWindow", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "K2BT_ModalWindow", true)]
    [VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
    [VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.DIV, ControlVisibilityType_Enum.RESTRICTED, "PopOver_WC", true)]
    [VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.ForWebForm, "ConfirmationSubId", true)]
    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("ActivityList", VariableVisibilityType_Enum.ForWebForm, "ActivityList", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
    [MethodDef("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.MainProgram, "Start", false)]
    [MethodDef("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.MainProgram, "Refresh", false)]
    [MethodDef("OpenPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
    [VariableDef("OutFile")]
    [VariableDef("Session")]
    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
    [VariableDef("ActivityLogProperties")]
    [VariableDef("ActivityLogProperty")]
    [VariableDef("Guid")]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
    [VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
    [MethodDef("StartPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
    [MethodDef("RefreshPage", MethodType_Enum.SUBROUTINE, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.ForWebForm, "GridState", true)]
    [VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.ForWebForm, "ActivityListItem", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
    public partial class WebFormNode : BaseDesignerRootNode,
                                       IVariablesGenerator,
                                       IMethodsGenerator,
                                       IWebFormGenerator,
                                       IRulesGenerator,
                                       IVariablesDefinitionGenerator,
                                       IGetCommands,
                                       INodeGetDefaultValue,
                                       IAbstractWebFormGenerator,
                                       ISelectWebFormGenerator, 
                                       INodeIsVisibleProperty,
                                       ILanviRaPreview,
                                       IHTMLFormProcessor,
                                       IDynamicVariablesGenerator,
                                       IPopOverGenerator,
                                       IForm
    {
        // Writes the body of the SELDAZO_WizardConfirm global event for a wizard step. The order
        // is fixed: mark the step done, copy the page's values into WizardMainSDT, run the user
        // subroutine, then fire WizardNext only if the step is still done.
        [BaseDesignerNodeMethodImplementerAttribute("GlobalWizardConfirm")]
        public string GenerateGlobalWizardConfirm()
        {
            // sb stays null unless the form is inside a wizard, so the method returns null and not
            // an empty string in that case.
            StringBuilder sb = null;
            if (IsInsideWizard())
            {
                sb = new StringBuilder();

                // StepCompleted is set to True before the user subroutine runs, so user code only
                // has to set it to False to keep the user on the current step.
                AppendLine(sb, "&" + GetVariableNameFromId("StepCompleted") + " = True");
                // The page values are copied into WizardMainSDT before the user subroutine is
                // called, so the user code sees the filled SDT and can still change it before it
                // is sent on.
                AppendWizardConfirmMainSDTVariablesSave(sb);
                // The user subroutine is invoked by its single-quoted event name, which is
                // resolved from the UserWizardConfirm id declared in the attributes.
                AppendLine(sb, "Do " + GetEventSingleQuotedNameFromId("UserWizardConfirm"));
                // This check reads StepCompleted after the user code has run, so validation done
                // there decides whether the wizard advances.
                AppendLine(sb, "If &" + GetVariableNameFromId("StepCompleted"));
                // WizardMainSDT is serialized with ToJson and passed as the only argument of the
                // WizardNext global event.
                AppendLine(sb, "GlobalEvents.SELDAZO_WizardNext(&" + GetVariableNameFromId("WizardMainSDT") + ".ToJson())");
                AppendLine(sb, "EndIf");
            }

            // The null-conditional call turns the null builder of the non-wizard case into a null
            // result.
            return sb?.ToString();
        }

        // Fills WizardMainSDT from the page in four passes that share one builder. Plain fields
        // and collection fields are split by GetWizardSDTFields, and plain SDT references and all
        // referenced SDTs are split by GetAllReferencedSDTs.
        private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
        {
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            // GetWizardSDTFields fills both lists. plainFields drives the simple variable copy,
            // and collectionFields is only used later to decide which grids save their selection.
            GetWizardSDTFields(plainFields, collectionFields);
            AppendPlainVariablesWizardSDTSave(sb, plainFields);

            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            var referencedSDTs = new BaseCollection<ReferencedSDT>();
            // plainSDTReferences is used by the attribute and layout passes, while referencedSDTs
            // is only used by the grid pass.
            GetAllReferencedSDTs(plainSDTReferences, referencedSDTs);
            AppendPlanAttributesSDTWizardSDTSave(sb, plainSDTReferences);
            AppendPlainLayoutVariablesWizardSDTSave(sb, plainSDTReferences);
            // Grids are handled last, after all non-collection values have been written.
            AppendGridsVariablesWizardSDTSave(sb, collectionFields, referencedSDTs);
        }

        // Each grid takes one of two paths. An SDT grid copies its whole SDT variable into the
        // matching path. Any other grid writes its selection only when
        // ShouldGenerateSelectionInitialization accepts it against the collection fields. A grid
        // that fits neither case adds no lines.
        private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                if ( baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid )
                {
                    AppendGridsBasedOnSDTWizardSDTSave(sb, baseGridNode, referenceCollectionSDT);
                }
                else if ( ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
                {
                    // The selection save is delegated to the grid. It receives the main SDT name,
                    // the per-grid item variable, the grid's level items, and the InCollection and
                    // Index helper variables that the generated loop uses.
                    baseGridNode.SaveSelectionToSDT(sb,
                                                    GetVariableNameFromId("WizardMainSDT"),
                                                    GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)),
                                                    baseGridNode.InternalName,
                                                    GetSDTLevelItems(baseGridNode.InternalName),
                                                    GetVariableNameFromId("WizardItemInCollection"),
                                                    GetVariableNameFromId("WizardItemIndex"));
                }
            }
        }

        // Returns null in three cases: the grid has no GridSDT, the KB object it resolves to is
        // not an SDT, or no reference in the collection has that SDT's Guid.
        private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            if (baseGridNode.GridSDT != null)
            {
                var relatedSDT = baseGridNode.GridSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;

                // The match is made by comparing the reference Id with the SDT's Guid; the first
                // match found is used.
                return relatedSDT is null ? null : referenceCollectionSDT.Find(rs => relatedSDT is null ? false : rs.Id == relatedSDT.Guid);
            }
            return null;
        }

        private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            ReferencedSDT referenceSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
            // A grid whose SDT is not among the wizard's referenced SDTs produces no line.
            if (referenceSDT != null)
            {
                // Writes a line of the form &<main SDT><item path>= &<grid SDT variable>. No dot
                // is added here, unlike the plain field copy below.
                sb.AppendLine($"&" + GetVariableNameFromId("WizardMainSDT") + referenceSDT.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));
            }
        }

        private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
        {
            // Each name that comes back is used both as the WizardMainSDT member and as the page
            // variable. For example, a field named Total produces &<main SDT>.Total  = &Total.
            var matchingVariables = WizardMainSDTMatchVariables(true, plainFields );
            foreach (var fieldName in matchingVariables)
            {
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + fieldName + "  = &" + fieldName + "  ");
            }
        }

        // Walks every Attributes node under this form at any depth. It keeps only nodes based on
        // an SDT with an empty BasedOnSDTLevel, and only when that SDT's Guid matches one of the
        // given references.
        private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
        {
            Dictionary<AttributesNode, ReferencedSDT> wizardAttributesSDTRelated = new Dictionary<AttributesNode, ReferencedSDT>();
            foreach (AttributesNode att in SelectElements(@".//Attributes"))
            {
                if (att.BasedOnSDT != null && String.IsNullOrEmpty(att.BasedOnSDTLevel))
                {
                    // The as cast yields null when the KB object is not an SDT; the Find predicate
                    // below then matches nothing, so the node is skipped.
                    var relatedSDT = att.BasedOnSDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
                    ReferencedSDT wizardSDTRef = referencedSDTs.Find(rs => relatedSDT is null ? false : rs.Id == relatedSDT.Guid);
                    if (wizardSDTRef != null)
                    {
                        // Each AttributesNode is added at most once, as the key that maps to its
                        // wizard reference.
                        wizardAttributesSDTRelated.Add(att, wizardSDTRef);
                    }
                }
            }
            return wizardAttributesSDTRelated;
        }

        // Writes one assignment for each attributes node found above, copying that node's
        // SDTVariable into its reference's path in WizardMainSDT.
        private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            var attributesWizardRelated = GetAttributesSDTWizardRelated(plainSDTReferences);
            foreach (var att in attributesWizardRelated.Keys)
            {
                // The item path comes from the matched reference and is joined without a
                // separator, like the SDT grid case.
                sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attributesWizardRelated[att].ItemPath() + "= &" + att.GetVariableNameFromId("SDTVariable"));
            }
        }

        // Outside a wizard this returns null. Inside one, it returns a body made only of generated
        // comments for the user to fill in. Those comments describe the StepCompleted contract
        // that GenerateGlobalWizardConfirm checks after calling this subroutine.
        [BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
        public string GenerateUserWizardConfirm()
        {
            if ( IsInsideWizard() )
            {
                StringBuilder sb = new StringBuilder();

                // Each line is appended through AppendLine, so the body holds no executable
                // statements until the user adds them.
                AppendLine(sb, "// This method will be invoked on SELDAZO_WizardConfirm.");
                AppendLine(sb, "// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
                AppendLine(sb, "// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");

                return sb.ToString();
            }
            return null;
        }

        // The implementer attribute binds this method to the PopOverActivateComponent event
        // declared above; the body itself is produced entirely by the base implementation.
        [BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
        public string GeneratePopOverActivateComponent()
        {
            return base.GeneratePopOverActivateComponent();
        }
    }
}
