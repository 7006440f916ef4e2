/*
 * Writes &-prefixed assignment lines into a StringBuilder that copy data out of a wizard's main
 * SDT variable into the form's grids, plain-layout variables and attribute SDT variables; one
 * routine copies plain-layout SDT variables back into the wizard SDT. The grid path starts at
 * AppendGridsVariablesWizardSDTLoad. SDT-based grids get one whole-collection assignment, and
 * other grids get a selection load that is driven by the item names of the matching SDT level. The
 * plain-layout path keeps only content placed at the plain layout position, and it pairs SDT-based
 * content with a referenced SDT by comparing the resolved SDT objects. The lines written directly
 * here read "&target = &source" followed by "." plus a member name or by ReferencedSDT.ItemPath(),
 * and nothing is appended when no match is found.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Forms.Rules;
using Jalnora.Genexus.Common.Forms.Methods;
using Jalnora.Genexus.Common.Forms.Events;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Expressions;
using Jalnora.Genexus.Common.Procedures.VariablesCollectionDescriptor;
using Jalnora.Genexus.Common.Forms.UI;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Models;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UI;
using Jalnora.SELDAZO.ObjectDesigner.Configuration;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.Menu;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.UserControls;
using Jalnora.SELDAZO.Common.Helpers.Structure.Layouts;
using Jalnora.SELDAZO.Common.Helpers.SmartDevice.TabControl;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.GridNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.FilterControlNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Class Attributes
	// Class-level declarations of controls, variables and methods, each keyed by an id. The
	// "WizardMainSDT" id declared among them is the one passed to GetVariableNameFromId in
	// AppendPlainLayoutVariablesWizardSDTSave.
	[ControlDef("ModalWebComponent", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "PopOver_Section", true)]

	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Internal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Internal, "ColumnTitle", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Internal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Internal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Internal, "ModalWindowOrigin", true)]

	[MethodDef("Start", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Internal, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Internal, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.WebPublic, MethodVisibilityType_Enum.Private, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.WebPublic, MethodVisibilityType_Enum.Private, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "Refresh", false)]
	[NodeDefinitionAttribute("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "PopOver_UC.ActivateComponent", true)]
	[ControlDefAttribute("ConditionalConfirmDialog", ControlType_Enum.ControlUser, ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Standard, MethodVisibilityType_Enum.None, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.WebPublic, MethodVisibilityType_Enum.Private, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.WebPublic, MethodVisibilityType_Enum.Private, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Standard, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Internal, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Internal, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Internal, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Internal, "GridStateFilterValue", true)]
    [VariableDef("GridState", VariableVisibilityType_Enum.Automatic, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Internal, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Internal, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Internal, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Internal, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Internal, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Automatic, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Internal, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Internal, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Internal, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Internal, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Internal, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Internal, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Automatic, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Internal, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Internal, "ControlsListItem", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Internal, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Automatic, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Internal, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Automatic, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Automatic, "ActivityList", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Internal, "ConfirmMessage", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Internal, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Automatic, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Internal, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Internal, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Automatic, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Internal, "PopOverControls", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Internal, "GridConfiguration", true)]
	#endregion
	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator
						 , IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview
						 , IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, IForm
    {
        #region Deprecated nodes initialization
        /// <summary>
        /// Generates the wizard-SDT load code for every grid returned by SelectGrids. NoInlining
        /// keeps the JIT from inlining this method, and the same attribute is applied to each
        /// method below.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                // SDT grids are handled first whether or not their name appears in
                // collectionFields, because for them the match comes from referenceCollectionSDT.
                // Any other grid is handled only when its internal name is one of the wizard SDT's
                // collection fields, and grids matching neither branch get no code.
                if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                {
                    AppendGridsBasedOnSDTWizardSDTLoad(sb, baseGridNode, referenceCollectionSDT);
                }
                else if (collectionFields.Contains(baseGridNode.InternalName))
                {
                    AppendGridsAttVarsWizardSDTLoad(sb, baseGridNode, collectionFields);
                }
            }
        }

        /// <summary>
        /// Collects the names of the direct SDTItem children of every top-level SDTLevel of the
        /// main wizard SDT whose Name equals itemName. Nested levels and non-item children are
        /// skipped. Returns an empty collection when no level matches. If two levels share the
        /// name, items from both are added, so duplicates are possible.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseCollection<string> GetSDTLevelItems(string itemName)
        {
            BaseCollection<string> names = new BaseCollection<string>();
            // Only direct children of the root are checked, so a level nested deeper in the
            // structure never matches.
            foreach (SDTLevel sdtCollection in GetMainWizardSDT().SDTStructure.Root.Items.Where(item => item is SDTLevel))
            {
                if (sdtCollection.Name == itemName)
                {
                    foreach (SDTItem sdtItem in sdtCollection.Items.Where(item => item is SDTItem))
                    {
                        names.Add(sdtItem.Name);
                    }
                }
            }
            return names;
        }

        /// <summary>
        /// Searches the top-level SDTLevels of mainSDT for one whose "idCollectionItemName"
        /// property equals itemName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSDTLevelDefinition(SDT mainSDT, string itemName)
        {
            string nameCollectionItem;
            foreach (SDTLevel sdtCollection in mainSDT.SDTStructure.Root.Items.Where(item => item is SDTLevel))
            {
                if (sdtCollection.GetPropertyValue<string>("idCollectionItemName") == itemName)
                {
                    // The value read here is the one that just compared equal, so a match returns
                    // a string equal to itemName, and no match returns String.Empty from below.
                    nameCollectionItem = sdtCollection.GetPropertyValue<string>("idCollectionItemName");
                    return nameCollectionItem;
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Decides whether a non-SDT grid gets selection-loading code. Four conditions must all
        /// hold: the grid's internal name is a wizard collection field, the grid asks for new-row
        /// selection, and every selected key item's attribute name is also a collection field.
        /// All() is true for an empty key list, so a grid with no selected keys passes on the first
        /// three conditions alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
        {
            return (baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid &&
                    (collectionFields.Contains(baseGridNode.InternalName) &&
                    baseGridNode.ShouldGenerateNewRowSelection() &&
                    baseGridNode.GetSelectedKeyItems().All(kleyItem => collectionFields.Contains(kleyItem.Attribute.Name))));
        }

        /// <summary>
        /// Emits the selection-load code only when ShouldGenerateSelectionInitialization allows it.
        /// It delegates the text to the grid's LoadSelectionFromSDT, passing the wizard SDT
        /// variable name, the variable name resolved for the grid's wizard SDT item, the grid's
        /// internal name, and the item names of the SDT level named after the grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
        {
            if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
            {
                baseGridNode.LoadSelectionFromSDT(sb, GetWizardSDTVariableName(), GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)), baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName));
            }
        }

        /// <summary>
        /// For an SDT-based grid, looks up the referenced SDT that matches the grid and assigns the
        /// whole wizard SDT member to the grid's SDT variable in one line.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            ReferencedSDT referencedSDT;
            referencedSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
            // No line is written when the grid has no matching referenced SDT.
            if (referencedSDT != null)
            {
                // ItemPath() is appended directly after the wizard variable name with no separator
                // added here. If the grid variable were Orders, the wizard variable WizardData and
                // ItemPath() returned ".Orders", the line would read "&Orders =
                // &WizardData.Orders".
                sb.AppendLine("&" + baseGridNode.SdtOrBcVariableName + " = &" + GetWizardSDTVariableName() + referencedSDT.ItemPath());
            }
        }
        #endregion

        #region Plain layout related methods
        /// <summary>
        /// Lazily yields the layout content nodes whose LayoutPosition equals the plain layout id.
        /// Because this is an iterator, the selection runs again each time the result is
        /// enumerated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<LayoutContentNode> GetPlainLayoutContent()
        {
            // A null result from SelectElements is replaced by an empty sequence, so callers never
            // need a null check and simply get no lines.
            IEnumerable<LayoutContentNode> layoutContents = SelectElements<LayoutContentNode>() ?? Enumerable.Empty<LayoutContentNode>();
            foreach (LayoutContentNode layoutContent in layoutContents)
            {
                if (layoutContent.LayoutPosition == (int)WebPanelDefaults.PlainLayoutId)
                {
                    yield return layoutContent;
                }
            }
        }

        /// <summary>
        /// Returns the referenced SDT that matches an SDT-based layout content, or null. Content
        /// whose default source is not SDT, or that has no BasedOnSDT, yields null without any
        /// lookup.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
        {
            if(layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
            {
                // The `as` cast yields null when the resolved KB object is not an SDT, and the
                // Find below then compares against null.
                var sdtToFind = layoutContent.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                return referencedSDTs.Find((refSDT) => { return refSDT.ReferencedSDTObject == sdtToFind; });
            }
            return null;
        }

        /// <summary>
        /// Generates the load lines for every plain-layout content. Variable-sourced content gets
        /// one member-by-member assignment per child variable, and any other content gets one
        /// whole-SDT assignment when it matches a referenced SDT.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> sdtFields, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            foreach (LayoutContentNode layoutContent in GetPlainLayoutContent())
            {
                if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
                {
                    foreach (LayoutVariableNode variable in layoutContent.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Only variables whose effective name is a field of the wizard SDT are
                        // loaded. For example, a variable Name with wizard variable WizardData
                        // produces "&Name = &WizardData.Name".
                        if (sdtFields.Contains(variable.GetEffectiveVariableName()))
                        {
                            sb.AppendLine("&" + variable.GetEffectiveVariableName() + " = &" + GetWizardSDTVariableName() + "." + variable.GetEffectiveVariableName());
                        }
                    }
                }
                else
                {
                    // This branch covers every source other than Variable, but
                    // LayoutContentSDTMatchesWizardSDT returns null for anything not SDT-based, so
                    // only SDT content gets a line.
                    ReferencedSDT sdtReference = LayoutContentSDTMatchesWizardSDT(layoutContent, plainSDTReferences);
                    if (sdtReference != null)
                    {
                        sb.AppendLine("&" + layoutContent.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + sdtReference.ItemPath());
                    }
                }
            }
        }

        /// <summary>
        /// Writes the reverse of the SDT branch of the load: the layout content's SDT variable is
        /// assigned into the wizard SDT at ItemPath(). Variable-sourced plain content gets no save
        /// line here, because the SDT match returns null for it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainReferencesSDT)
        {
            foreach (LayoutContentNode layoutContent in GetPlainLayoutContent())
            {
                ReferencedSDT sdtReference = LayoutContentSDTMatchesWizardSDT(layoutContent, plainReferencesSDT);
                if(sdtReference != null)
                {
                    // The target name comes from GetVariableNameFromId("WizardMainSDT") instead of
                    // GetWizardSDTVariableName, which the load methods use.
                    sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + sdtReference.ItemPath() + " = &" + layoutContent.GetVariableNameFromId("SDTVariable"));
                }
            }
        }

        /// <summary>
        /// Loads each form variable outside filters and grids whose name is a plain wizard field,
        /// using "&amp;X = &amp;WizardSDT.X".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> plainFields)
        {
            // Passing false means read-only variables are loaded too, since only the save
            // direction would need to skip them.
            foreach (string variableName in WizardMainSDTMatchVariables(false, plainFields))
            {
                sb.AppendLine("&" + variableName + " = &" + GetWizardSDTVariableName() + "." + variableName);
            }
        }

        /// <summary>
        /// Assigns the wizard SDT member at each related reference's ItemPath() to each attribute
        /// node's SDT/BC variable. Lines follow the dictionary's key enumeration order, and an
        /// empty dictionary writes nothing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPlainAttributesSDTWizardSDTLoad(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            Dictionary<AttributesNode, ReferencedSDT> attributesFound = GetAttributesSDTWizardRelated(plainSDTReferences);
            foreach (AttributesNode attribute in attributesFound.Keys)
            {
                sb.AppendLine("&" + attribute.SdtOrBcVariableName + " = &" + GetWizardSDTVariableName() + attributesFound[attribute].ItemPath());
            }
        }
        #endregion
        #region Common methods between SDT processors and Plain layouts
        /// <summary>
        /// Returns the effective names of form variables that are fields of the wizard SDT.
        /// Variables inside a FiltersNode, GridNode or FreeStyleGridNode are skipped, because grids
        /// and filters are loaded through their own paths.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseCollection<string> WizardMainSDTMatchVariables(bool filterReadOnly, BaseCollection<string> sdtFields)
        {
            BaseCollection<string> variablesFound = new BaseCollection<string>();
            foreach (VariableNode variable in SelectElements<VariableNode>(".//Variable"))
            {
                if (!variable.IsInsideParentType<FiltersNode>() && !variable.IsInsideParentType<GridNode>() && !variable.IsInsideParentType<FreeStyleGridNode>())
                {
                    // When filterReadOnly is false every matching variable is kept. When it is
                    // true, read-only variables are dropped. Two variable nodes with the same
                    // effective name are both added, so the result can hold duplicates.
                    if (sdtFields.Contains(variable.GetEffectiveVariableName()) && (!filterReadOnly || !variable.Readonly))
                    {
                        variablesFound.Add(variable.GetEffectiveVariableName());
                    }
                }
            }
            return variablesFound;
        }
        #endregion
    }

}
