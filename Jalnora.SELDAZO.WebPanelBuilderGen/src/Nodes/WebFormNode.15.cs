/*
 * Generates source lines that copy values between a web form's grids and layout variables and its
 * main wizard structured data type (SDT), in both the load and save directions.
 * GetAllReferencedSDTs runs first. It walks the top level of the main wizard SDT and splits
 * structure-typed items into plain and collection references. Those two lists then feed the load
 * and save emitters. On load, the Append methods write assignments from the wizard SDT into grid
 * SDT variables, grid selection state and plain layout variables; on save, the reverse assignment
 * is written only for SDT-based plain layout content. The Append methods all write to a
 * caller-supplied StringBuilder, so the generated order follows the order in which they are called
 * and the order of the grids and layout nodes they visit.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Elderen.Common.Parts.SDT;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Dialogs.Types;
using Jalnora.Common.Helpers.CodeGenerator;
using Jalnora.Elderen.Common.Parts.Attributes;
using Jalnora.Common.Helpers.Format;
using Jalnora.Common.Helpers;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Udm.Utils.Collections;
using LanviRa.PropertyHelpers;
using Jalnora.Common.Error;
using Jalnora.SELDAZO.Common.Dialog;
using Jalnora.Common.Dialogs;
using Jalnora.SELDAZO.GXplorer.Common;
using Jalnora.Common.Controls.Dialogs;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UI.DynamicProperty;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutUI;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.GenRules;
using Jalnora.Elderen.Common.Namespaces;
using Jalnora.Common.Namespaces;
using Jalnora.Common.Controls;
using LanviRa.Utils;
using LanviRa.Resources.Images;
using Jalnora.SELDAZO.Common.Helpers.Interactions;
using Jalnora.SELDAZO.Common.Helpers.Dependencies;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.Common;
using WebFormWizard;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.PanelStatesGen;
using Jalnora.Elderen.Common.Commands;
using Jalnora.Architecture.Common.Categories;
using Jalnora.SELDAZO.WebPanelBuilderGen.Localization;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator.UI;
using Jalnora.SELDAZO.WebPanelBuilderGen.Popups;
using System.Linq;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Util;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    #region Automatic Methods Definition

    // Class-level declarations pair a string id with a method type, a visibility and a target
    // name, plus a trailing flag. Methods in this file look up ids such as "WizardMainSDT" through
    // GetVariableNameFromId, so renaming an id here breaks those lookups. A few target names carry
    // an {InternalName} placeholder, while the rest are fixed strings.
    [MethodDefAttribute("Start", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyTheObject, "Start", false)]
    [MethodDefAttribute("Refresh", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyTheObject, "Refresh", false)]
    [MethodDefAttribute("StartPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Always, "'U_StartPage'", false)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Always, "'U_RefreshPage'", false)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.Public, MethodVisibilityType_Enum.Always, "'U_OpenPage'", false)]

    #endregion

    #region Automatic Variables Definition

    [VariableDef("ActivityList", VariableVisibilityType_Enum.Always, "ActivityList", true)]

    [VariableDef("GridState", VariableVisibilityType_Enum.Always, "GridState", true)]

    [VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Never, "WizardMainSDT", true)]

    [VariableDef("GridStateKey", VariableVisibilityType_Enum.Never, "GridStateKey", true)]

    [VariableDef("TrnContext", VariableVisibilityType_Enum.Never, "TrnContext", false)]
    [VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Never, "TrnContextAtt", false)]

    [VariableDef("ActivityListItem", VariableVisibilityType_Enum.Always, "ActivityListItem", true)]

    [VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Always, "ConfirmationSubId", true)]

    [VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Never, "GridStateFilterValue", true)]

    [VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Never, "ControlsListItem", true)]
    [VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Always, "ControlsList", true)]

    [VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Always, "LineSeparatorControlsList", true)]
    [VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Never, "LineSeparatorControlsListItem", true)]

    [VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Never, "ConfirmMessage", true)]

    [VariableDef("AttributeName", VariableVisibilityType_Enum.Never, "AttributeName", true)]

    [VariableDef("Session")]
    [VariableDef("GridConfiguration", VariableVisibilityType_Enum.Never, "GridConfiguration", true)]
    [VariableDef("CurrentColumn", VariableVisibilityType_Enum.Never, "CurrentColumn", true)]
    [VariableDef("GridColumns", VariableVisibilityType_Enum.Never, "GridColumns", true)]
    [VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Never, "ConfirmationRequired", true)]
    [VariableDef("GridColumn", VariableVisibilityType_Enum.Never, "GridColumn", true)]
    [VariableDef("ColumnTitle", VariableVisibilityType_Enum.Never, "ColumnTitle", true)]
    [VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Never, "GridColumnSelectedByDefault", true)]

    [VariableDef("HttpRequest")]
    [VariableDef("OutFile")]

    [VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Never, "PopOverControls", true)]
    [VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Never, "PopOverControlsItem", true)]
    [VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Never, "PopOverSelectedUrl", true)]

    [VariableDef("SavedGridView", VariableVisibilityType_Enum.Never, "SavedGridView", true)]

    [VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Never, "ModalWindowOrigin", true)]

    [VariableDef("FoundColumn", VariableVisibilityType_Enum.Never, "FoundColumn", true)]

    [VariableDef("WizardData", VariableVisibilityType_Enum.Never, "WizardData", true)]
    [VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Never, "WizardItemIndex", true)]
    [VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Never, "WizardItemInCollection", true)]
    [VariableDef("StepCompleted", VariableVisibilityType_Enum.Never, "WizardStepCompleted", true)]
    [VariableDef("InCollection", VariableVisibilityType_Enum.Always, "InCollection", true)]

    [VariableDef("Message", VariableVisibilityType_Enum.Never, "Message", false)]

    [VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Always, "MultiRowCurrentIndex", true)]

    [VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Never, "ModalEventReturnValues", true)]
    [VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Never, "ModalEventProgramName", true)]

    [VariableDef("Window", VariableVisibilityType_Enum.Never, "Window", false)]

    [VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Never, "ServerNowVariable", true)]
    [VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Never, "ServerDateVariable", true)]

    [VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Never, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Never, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
    [VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Never, "MultipleFilterItem_{InternalName}", true)]

    [VariableDef("ActivityLogProperty")]
    [VariableDef("ActivityLogProperties")]

    [VariableDef("Guid")]

    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyTheObject, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyTheObject, "PopOver_UC.ClearComponent", true)]

    #endregion

    #region Automatic Controls Definition

    [ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "K2BT_ModalWindow", true)]
    [MethodDefAttribute("ModalWindowCloseEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyTheObject, "K2BT_ModalWindow.OnClose", true)]

    [ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "K2BT_ModalWindowComponent", true)]
    [MethodDefAttribute("TransactionConfirmedGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyTheObject, "GlobalEvents.K2BT_ModalConfirmed", true)]
    [MethodDefAttribute("ModalCancelledGlobalEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.OnlyTheObject, "GlobalEvents.K2BT_ModalCancelled", true)]

    [ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "LineSeparatorUserControl", true)]

    [ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "PopOver_UC", true)]
    [ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "PopOver_WC", true)]
    [ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "PopOver_Section", true)]

    [ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "ContextHelpUserControl", true)]

    [ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "K2BT_ConfirmDialog", true)]
    [MethodDefAttribute("ConfirmDialogCancel", MethodType_Enum.Private, MethodVisibilityType_Enum.OutsideTheObject, "K2BT_ConfirmDialog.OnCancelClicked", true)]
    [MethodDefAttribute("ConfirmDialogOK", MethodType_Enum.Private, MethodVisibilityType_Enum.OutsideTheObject, "K2BT_ConfirmDialog.OnOKClicked", true)]
    [MethodDefAttribute("ConfirmNo", MethodType_Enum.Private, MethodVisibilityType_Enum.OutsideTheObject, "'ConfirmNo'", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.Private, MethodVisibilityType_Enum.OutsideTheObject, "'ConfirmYes'", true)]

    [ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Never, "Table_LineSeparator_ContextHelp_Container", true)]
    #endregion

    #region Automatic Event Definition

    #region Backward compatibility User Events

    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Private, MethodVisibilityType_Enum.OutsideTheObject, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Public, MethodVisibilityType_Enum.Always, "'U_WizardConfirm'", true)]
    #endregion
    #endregion

    [NodeDefinition("WebForm",
                    false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
    public partial class WebFormNode : BaseDesignerRootNode,
                                         IMethodsGenerator,
                                         IWebFormGenerator, IRulesGenerator,
                                         IVariablesDefinitionGenerator,
                                         IVariablesGenerator,
                                         INodeGetDefaultValue,
                                         IAbstractWebFormGenerator,
                                         ISelectWebFormGenerator,
                                         INodeIsVisibleProperty,
                                         ILanviRaPreview,
                                         IHTMLFormProcessor, IDynamicVariablesGenerator,
                                         IPopOverGenerator,
                                         IForm
    {
        #region WizardSDT Load/Save

        #region Wizard SDT Load

        // Fills both lists passed in and returns the same plain list instance, not a copy, so
        // callers see the additions through either reference.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
        {
            //Main SDT 
            Jalnora.Elderen.Common.Objects.SDT wizardSDT = GetMainWizardSDT();

            // The main SDT itself is always the first plain reference and uses an empty item name,
            // so later lookups can match a layout bound directly to the wizard SDT as well as one
            // bound to a nested item.
            plainSDTReferences.Add(new ReferencedSDT("", wizardSDT));

            //SDTs referenced by items
            foreach (var sdtItem in ((StructureItem<SDTLevelEntity>)wizardSDT.SDTStructure.Root).Items.Where(item => item is SDTItem))
            {
                // Only direct children of the root are examined; SDTLevel entries and deeper
                // nesting are filtered out by the Where clause above.
                SDTItem sdtIt = (SDTItem)sdtItem;
                // Collection items are skipped whatever their type. Only single-valued structure
                // fields can point at another SDT here.
                if (!sdtIt.IsCollection)
                {
                    // Plain scalar fields such as strings or numbers have no referenced SDT and
                    // contribute nothing.
                    if (sdtIt.Type == eDBType.STRUCTURE)
                    {
                        // Resolves the structure type against the model. A null result, such as an
                        // unresolvable reference, is ignored instead of failing the whole scan.
                        SDT referencedSDT = SDTHandlingHelper.GetReferencedSDTFromSDTItem(sdtIt, FormDesignerPart.Model);

                        // With a null referenced SDT the item adds to neither list.
                        if (referencedSDT != null)
                        {
                            // Classification depends on the referenced SDT's own root rather than
                            // on the item: a non-collection item whose type is a collection SDT
                            // goes into the collection list.
                            if (!referencedSDT.SDTStructure.Root.IsCollection)
                            {
                                // Keyed by the item name, so the reference can later produce a
                                // path under the wizard variable.
                                plainSDTReferences.Add(new ReferencedSDT(sdtIt.Name, referencedSDT));
                            }
                            else
                            {
                                // Collection-rooted references are only gathered here; the grid
                                // emitters match them to SDT-based grids.
                                collectionSDTReferences.Add(new ReferencedSDT(sdtIt.Name, referencedSDT));
                            }
                        }
                    }
                }
            }

            // The collection list is returned only through its parameter, so both arguments must
            // be non-null lists owned by the caller.
            return plainSDTReferences;
        }

        // Dispatches each grid to one of two load emitters, and a grid matching neither branch
        // produces no output.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            // Grids are visited in the order SelectGrids yields them, which fixes the order of the
            // generated assignments.
            BaseCollection<BaseGridNode> grids = SelectGrids();
            foreach (BaseGridNode grid in grids)
            {
                // SDT-based grids are handled by whole-variable assignment from a collection
                // reference, and collectionFields is not consulted for them.
                if (grid.GridType == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode.GridType_Enum.SDTGrid)
                {
                    // Only the collection reference list is passed, so a grid whose SDT appears
                    // solely in the plain list gets no assignment.
                    AppendGridsBasedOnSDTWizardSDTLoad(sb, grid, referenceCollectionSDT);
                }
                else if (collectionFields.Contains(grid.InternalName))
                {
                    // Attribute/variable grids are considered only when the wizard SDT has a
                    // collection field named exactly after the grid's InternalName.
                    AppendGridsAttVarsWizardSDTLoad(sb, grid, collectionFields);
                }
            }
        }

        // Returns the names of SDTItems directly inside every top-level SDTLevel whose Name equals
        // itemName. It reloads the main wizard SDT on each call and returns an empty collection
        // when nothing matches.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseCollection<string> GetSDTLevelItems(string itemName)
        {
            // A fresh collection on each call, so callers may keep or modify the result without
            // affecting later calls.
            BaseCollection<string> sdtLevelItemsNames = new BaseCollection<String>();
            //Get all items inside the SDTLevel matching the input InternalName
            foreach (var sdtLevel in ((StructureItem<SDTLevelEntity>)GetMainWizardSDT().SDTStructure.Root).Items.Where(item => item is SDTLevel))
            {
                // Only top-level levels are scanned; a level nested inside another level is never
                // matched.
                SDTLevel sdtLev = (SDTLevel)sdtLevel;
                // Matching is an exact, case-sensitive string comparison against the level Name.
                if (sdtLev.Name == itemName)
                {
                    // Only direct SDTItem children are collected; nested SDTLevel children inside
                    // the matched level are skipped.
                    foreach (var gridAtt in ((StructureItem<SDTLevelEntity>)sdtLev).Items.Where(item => item is SDTItem))
                    {
                        // If several top-level levels share the name, their item names are
                        // appended one after another, and duplicates are kept.
                        SDTItem sdtI = (SDTItem)gridAtt;
                        sdtLevelItemsNames.Add(sdtI.Name);
                    }
                }
            }
            // Example: a level named OrdersGrid with items CustomerId and Total yields
            // [CustomerId, Total].
            return sdtLevelItemsNames;
        }

        // Looks up a top-level level by its collection item name or its short display name, and in
        // both cases returns the collection item name. For example, a level with display name
        // Lines and collection item name LinesItem returns LinesItem for either input.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetSDTLevelDefinition(Jalnora.Elderen.Common.Objects.SDT mainSDT, string itemName)
        {
            // Unlike GetSDTLevelItems, this scans the SDT passed in rather than reloading the main
            // wizard SDT.
            foreach (var sdtLevel in ((StructureItem<SDTLevelEntity>)mainSDT.SDTStructure.Root).Items.Where(item => item is SDTLevel))
            {
                // Levels are tested in order and the first match wins.
                SDTLevel sdtLev = (SDTLevel)sdtLevel;
                // Either property matching is enough, so one input can match by item name on one
                // level and by display name on another; the earlier level is returned.
                if (sdtLev.GetPropertyValue<String>(Properties.SDT.idCollectionItemName) == itemName || sdtLev.ShortDisplayName == itemName)
                {
                    // The collection item name is returned even when the match was on
                    // ShortDisplayName.
                    return sdtLev.GetPropertyValue<string>(Properties.SDT.idCollectionItemName);
                }
            }

            // If idCollectionItemName is not found, return a string.Empty
            return string.Empty;
        }

        // Decides whether a non-SDT grid gets code that restores its row selection from the wizard
        // SDT. All four conditions must hold, and they are evaluated left to right with
        // short-circuiting.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
        {
            // The last condition uses All, which is true for an empty set of selected key items,
            // so a grid with no selected keys still qualifies when the other three checks pass.
            // GetSDTLevelItems is called again for every key item inside the lambda.
            return baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid &&
                collectionFields.Contains(baseGridNode.InternalName) &&
                baseGridNode.ShouldGenerateNewRowSelection() &&
                baseGridNode.GetSelectedKeyItems().All(keyItem => IsSelectionLoadedWithSDT(keyItem.ToString(), baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName)));
        }

        // Emits the selection-restore code for an attribute/variable grid. The grid itself writes
        // the lines through LoadSelectionFromSDT.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
        {
            // The check repeats the SDT-grid and collectionFields tests that the dispatcher
            // already made, so the method gives the same result when called directly.
            if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
            {
                // Passes the wizard variable name, the variable mapped from the grid's wizard item
                // id, the grid name, and the field names found under the level named after the
                // grid.
                baseGridNode.LoadSelectionFromSDT(sb, GetWizardSDTVariableName(), GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)), baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName));
            }
        }

        // Emits one assignment that copies a collection from the wizard SDT into the grid's SDT
        // variable.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            // Matching of grid to reference happens in GetReferenceSDTFromGridNode; a grid without
            // a match gets nothing.
            ReferencedSDT sdtReferenced = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
            // Without this null check, ItemPath would be called on a missing reference.
            if (sdtReferenced != null)
            {
                //If it's a SDT grid , assign value to variable SDTVariable of grid
                sb.AppendLine("&" + baseGridNode.SdtOrBcVariableName + " = &" + GetWizardSDTVariableName() + sdtReferenced.ItemPath());
            }
        }

        // Lazily yields the layout content nodes of every web form layout definition under the
        // form layout child. Each enumeration walks the tree again.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private IEnumerable<LayoutContentNode> GetPlainLayoutContent()
        {
            // Requires a BaseDesignerFormLayoutNode child to exist, because the result of
            // GetChildByType is used without a null check.
            foreach (var layoutDef in GetChildByType<BaseDesignerFormLayoutNode>().GetChildsByType<WebFormLayoutDefinitionNode>())
            {
                // Content sourced from forms tables is excluded, leaving variable-based and
                // SDT-based content for the load and save emitters.
                foreach (var plainContent in layoutDef.GetChildsByType<LayoutNode>().GetChildsByType<LayoutContentNode>().Where(x => x.SourceType != LayoutContentSourceEnum.FormsTable))
                {
                    // Yielding keeps the walk lazy, so changes to the layout made before the
                    // caller starts enumerating are seen.
                    yield return plainContent;
                }
            }
        }

        // Returns the first reference whose SDT equals the SDT the layout content is based on, or
        // null when the content is not SDT-based or no reference matches.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
        {
            // Both conditions are needed: content set to an SDT source but with no BasedOnSDT
            // cannot be resolved.
            if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
            {
                // The cast with as yields null when the resolved object is not an SDT, and the
                // search below then gives no match.
                SDT sdtToFind = layoutContent.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                // Find returns only the first match. Since the main SDT is added first with an
                // empty item name, content bound to the main SDT matches that entry.
                return referencedSDTs.Find(referenced => referenced.SDT.Equals(sdtToFind));
            }
            // Null here means the caller emits no assignment for this content.
            return null;
        }

        // Emits load assignments for non-table layout content, choosing per node between
        // field-by-field copies and whole-SDT copies.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<String> sdtFields, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            // Each content node goes through exactly one of the two branches, based on its
            // DefaultSource.
            foreach (var plainContent in GetPlainLayoutContent())
            {
                //The variable assignment must be generated only if the related field or collection
                // is under the wizard main SDT. Otherwise the variable is not instantiated.
                if (plainContent.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
                {
                    // Variables are checked one by one, so a layout can mix variables that are
                    // loaded from the wizard SDT with ones that are not.
                    foreach (var variable in plainContent.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Membership uses the effective variable name, so a variable is loaded
                        // only when the wizard SDT has a field with that same name.
                        if (sdtFields.Contains(variable.GetEffectiveVariableName()))
                        {
                            // Example: for an effective name CustomerName and a wizard variable
                            // named W, the output is &CustomerName = &W.CustomerName.
                            sb.AppendLine("&" + variable.GetEffectiveVariableName() + " = &" + GetWizardSDTVariableName() + "." + variable.GetEffectiveVariableName());
                        }
                    }
                }
                else
                {
                    // Check if the layout content is based on a SDT that is under the WizardSDT
                    var referenceSDT = LayoutContentSDTMatchesWizardSDT(plainContent, plainSDTReferences);
                    // SDT-based content whose SDT is not among the plain references is left
                    // unassigned.
                    if (referenceSDT != null)
                    {
                        // Assigns into the content node's own SDTVariable, resolved through that
                        // node's id mapping rather than the form's.
                        sb.AppendLine("&" + plainContent.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + referenceSDT.ItemPath());
                    }
                }
            }
        }

        #endregion

        #region Wizard SDT Save
        // Writes SDT-based plain layout content back into the wizard SDT, the mirror of the SDT
        // branch in the load method. Variable-sourced layout content gets no save assignment here.
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainReferencesSDT)
        {
            // Uses the same filtered content as loading, so forms-table content is excluded from
            // saving too.
            foreach (var plainContent in GetPlainLayoutContent())
            {
                // Check if the layout content is based on a SDT that is under the WizardSDT
                var referenceSDT = LayoutContentSDTMatchesWizardSDT(plainContent, plainReferencesSDT);
                // Only content that matches a plain reference is saved, so content loaded through
                // the SDT branch is written back to the same item path.
                if (referenceSDT != null)
                {
                    // The target is resolved through the WizardMainSDT id mapping, whereas loading
                    // used GetWizardSDTVariableName, and the item path is appended in the same way
                    // in both directions.
                    sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + referenceSDT.ItemPath() + " = &" + plainContent.GetVariableNameFromId("SDTVariable"));
                }
            }
        }

        #endregion
        #endregion
    }
}
