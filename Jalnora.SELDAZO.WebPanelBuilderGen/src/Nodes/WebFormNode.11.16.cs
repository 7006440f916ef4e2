/*
 * Builds, as text in a StringBuilder, the event code that moves a web form's data between its own
 * variables and a wizard's main SDT when the form is a wizard step. GetWizardSDTFields splits the
 * SDT's root items into plain fields and collection fields, and the form's referenced SDTs are
 * split the same way. The load helpers emit assignments from the SDT into form variables, layout
 * contents, attribute SDTs and grids, and the save helpers emit the reverse.
 * GenerateGlobalWizardConfirm runs the saves before the user's confirm routine, so that routine
 * sees the filled SDT and can clear the completion flag to keep the wizard on this step.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Helpers.IO;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Properties;
using Jalnora.Common;

using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;

using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Designer;
using Jalnora.Udm.Framework.Services;


using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.Genexus.Common.Parts.Attributes;
using Jalnora.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.Interop;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The declaration attributes register the variables, controls and events this node
	// contributes. The ids in their first argument are what GetVariableNameFromId and
	// GetMethodName receive below, for example StepCompleted, WizardMainSDT,
	// WizardItemInCollection, WizardItemIndex and UserWizardConfirm.
	[NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Title")]
    [VariableDefAttribute("Message", VariableVisibilityType_Enum.PRIVATE, "Message", false)]
    [VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.PRIVATE, "TrnContext", false)]
    [VariableDefAttribute("Window", VariableVisibilityType_Enum.PRIVATE, "Window", false)]
    [VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.PUBLIC, "MultiRowCurrentIndex", true)]
    [VariableDefAttribute("InCollection", VariableVisibilityType_Enum.PUBLIC, "InCollection", true)]
    [VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.PRIVATE, "TrnContextAtt", false)]
    [VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.PRIVATE, "ServerDateVariable", true)]
    [VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.PRIVATE, "ServerNowVariable", true)]
    [VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.PRIVATE, "GridStateFilterValue", true)]
    [VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.PRIVATE, "GridStateKey", true)]
    [VariableDefAttribute("GridState", VariableVisibilityType_Enum.PUBLIC, "GridState", true)]
    [VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.PUBLIC, "ActivityListItem", true)]
    [VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.PUBLIC, "ActivityList", true)]

    [VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.PRIVATE, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.PRIVATE, "ConfirmMessage", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.PUBLIC, "ConfirmationSubId", true)]

    [VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PRIVATE, "LineSeparatorControlsListItem", true)]
    [VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.PUBLIC, "LineSeparatorControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.PUBLIC, "ControlsList", true)]
    [VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PRIVATE, "ControlsListItem", true)]
    [VariableDefAttribute("WizardData", VariableVisibilityType_Enum.PRIVATE, "WizardData", true)]

    [ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "I_ButtonConfirmYes", true)]
    [ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "I_ButtonConfirmNo", true)]
    [ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "LineSeparatorUserControl", true)]
    [ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "ContextHelpUserControl", true)]
    [ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "Section_CondConf_Dialog", true)]
    [ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "Section_CondConf_Dialog_Inner", true)]
    [ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "Table_LineSeparator_ContextHelp_Container", true)]
    [ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "Confirm_Hidden_ActionsTable", true)]
    [ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "TableConditionalConfirm", true)]


    [MethodDefAttribute("ConfirmNo", MethodType_Enum.EVENT, MethodVisibilityType_Enum.INSTANCE_PUBLIC, "'ConfirmNo'", true)]
    [MethodDefAttribute("ConfirmYes", MethodType_Enum.EVENT, MethodVisibilityType_Enum.INSTANCE_PUBLIC, "'ConfirmYes'", true)]
    [MethodDefAttribute("RefreshPage", MethodType_Enum.USER_CODE, MethodVisibilityType_Enum.INSTANCE_PROTECTED, "'U_RefreshPage'", false)]
    [MethodDefAttribute("OpenPage", MethodType_Enum.USER_CODE, MethodVisibilityType_Enum.INSTANCE_PROTECTED, "'U_OpenPage'", false)]
    [MethodDefAttribute("StartPage", MethodType_Enum.USER_CODE, MethodVisibilityType_Enum.INSTANCE_PROTECTED, "'U_StartPage'", false)]
    [MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.EVENT, MethodVisibilityType_Enum.INSTANCE_PUBLIC, "GlobalEvents.SELDAZO_WizardConfirm", true)]
    [MethodDefAttribute("UserWizardConfirm", MethodType_Enum.USER_CODE, MethodVisibilityType_Enum.INSTANCE_PROTECTED, "'U_WizardConfirm'", true)]

    [VariableDefAttribute("ActivityLogProperties")]
    [VariableDefAttribute("ActivityLogProperty")]
    [ControlDefAttribute("PopOverUserControlName", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "PopOver_UC", true)]
    [ControlDefAttribute("PopOverWebComponent", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "PopOver_WC", true)]
    [ControlDefAttribute("PopOverSection", ControlType_Enum.PARTIALCLASS, ControlVisibilityType_Enum.INTERNAL, "PopOver_Section", true)]
    [MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.INHERIT, "PopOver_UC.ActivateComponent", true)]
    [MethodDefAttribute("PopOverClearComponent", MethodType_Enum.EVENT, MethodVisibilityType_Enum.INHERIT, "PopOver_UC.ClearComponent", true)]

    [VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.PRIVATE, "MultipleFilterItem_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PRIVATE, "SELDAZOFilterValuesSDT_{InternalName}", true)]
    [VariableDefAttribute("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PRIVATE, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

    [MethodDefAttribute("Start", MethodType_Enum.EVENT, MethodVisibilityType_Enum.INHERIT, "Start", false)]
    [MethodDefAttribute("Refresh", MethodType_Enum.EVENT, MethodVisibilityType_Enum.INHERIT, "Refresh", false)]

    [VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.PRIVATE, "FoundColumn", true)]
    [VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.PRIVATE, "ColumnTitle", true)]

    [VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.PRIVATE, "GridColumnSelectedByDefault", true)]
    [VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.PRIVATE, "AttributeName", true)]

    [VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.PRIVATE, "GridColumns", true)]
    [VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.PRIVATE, "CurrentColumn", true)]
    [VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.PRIVATE, "GridColumn", true)]

    [VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.PRIVATE, "HttpRequest", false)]
    [VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.PRIVATE, "WizardStepCompleted", true)]
    [VariableDefAttribute("SavedGridView", VariableVisibilityType_Enum.PRIVATE, "SavedGridView", true)]
    [VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.PRIVATE, "WizardItemIndex", true)]
    [VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.PRIVATE, "WizardMainSDT", true)]
    [VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.PRIVATE, "WizardItemInCollection", true)]
    [VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.PRIVATE, "PopOverControls", true)]
    [VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.PRIVATE, "PopOverControlsItem", true)]
    [VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.PRIVATE, "PopOverSelectedUrl", true)]

    public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, Jalnora.SELDAZO.Common.Helpers.PopOver.IPopOverGenerator, Jalnora.SELDAZO.Common.IForm
    {
        #region Nodes Generation Helpers 

        // A grid takes part in selection load and save only when all four tests hold. It must not
        // be an SDT grid, which is copied whole instead. Its internal name must be one of the
        // wizard SDT's collection fields. It must generate new-row selection. None of its selected
        // key items may be a key filter. A grid with no selected key items passes the last test,
        // because All returns true on an empty sequence.
        private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
        {
            return baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid && collectionFields.Contains(baseGridNode.InternalName)
                               && baseGridNode.ShouldGenerateNewRowSelection() && baseGridNode.GetSelectedKeyItems().All(item => !item.IsKeyFilter);
        }

        private void AppendGridsAttVarsWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<string> collectionFields)
        {
            if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
            {
                // Reads the grid's selection from the wizard SDT into the per-grid item variable,
                // whose id comes from GetWizardSDTItemInternalName, using the SDT level items
                // found under the grid's internal name.
                baseGridNode.LoadSelectionFromSDT(sb, GetWizardSDTVariableName(), GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)), baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName));
            }
        }

        private void AppendGridsBasedOnSDTWizardSDTLoad(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            // When no referenced SDT matches this grid, no assignment is generated for it.
            ReferencedSDT referenceSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
            if (referenceSDT != null)
            {
                // The ItemPath text is appended straight after the wizard variable name, with no
                // separator added here. The line takes the form &<grid SDT variable> = &<wizard
                // SDT variable><item path>.
                sb.AppendLine("&" + baseGridNode.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + referenceSDT.ItemPath());
            }
        }

        // Yields, in the order SelectElements returns them, the layout contents whose values can
        // be stored in the wizard SDT as plain data. Contents sourced from Undefined, Filters or
        // Grids are skipped. SDT-sourced content with no BasedOnSDT is skipped as well, because it
        // has nothing to match against the wizard's referenced SDTs.
        private IEnumerable<LayoutContentNode> GetPlainLayoutContent()
        {
            foreach (LayoutContentNode layoutContent in this.SelectElements(".//LayoutContent"))
            {
                // && binds tighter than ||, so the last test reads as (source is SDT and
                // BasedOnSDT is null). SDT content with a BasedOnSDT set, Variable content and any
                // other source pass through.
                if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Undefined ||
                        layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Filters ||
                        layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Grids ||
                        layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT == null)
                        continue;
                yield return layoutContent;
            }
            yield break;
        }
        // Resolves the content's BasedOnSDT through the form's model and returns the first
        // referenced SDT whose TargetSDT is that same object, compared with ==. Non-SDT content
        // returns null, and so does content with no match; callers treat null as nothing to copy.
        private ReferencedSDT LayoutContentSDTMatchesWizardSDT(LayoutContentNode layoutContent, BaseCollection<ReferencedSDT> referencedSDTs)
        {
            if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.SDT && layoutContent.BasedOnSDT != null)
            {
                SDT sdtToFind = layoutContent.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
                return referencedSDTs.Find(sdt => sdtToFind == sdt.TargetSDT);
            }
            return null;
        }
        private void AppendPlainLayoutVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> sdtFields, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            // For Variable-sourced content, each layout variable with a same-named plain field in
            // the wizard SDT is copied on its own. Every other content that GetPlainLayoutContent
            // passes is copied as one SDT value when its SDT matches.
            foreach (var layoutContent in GetPlainLayoutContent())
            {
                if (layoutContent.DefaultSource == DynamicLayoutVariableSourceEnum.Variable)
                {
                    foreach (LayoutVariableNode layoutVariable in layoutContent.GetChildrenByType<LayoutVariableNode>())
                    {
                        // Example: a layout variable whose effective name is CustomerId, with
                        // CustomerId among the plain fields and a wizard SDT variable named W,
                        // produces &CustomerId = &W.CustomerId. Names not in sdtFields produce no
                        // line.
                        if (sdtFields.Contains(layoutVariable.GetEffectiveVariableName()))
                            sb.AppendLine("&" + layoutVariable.GetEffectiveVariableName() + " = &" + GetWizardSDTVariableName() + "." + layoutVariable.GetEffectiveVariableName());
                    }
                }
                else
                {
                    ReferencedSDT referenceSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainSDTReferences);
                    if (referenceSDT != null)
                    {
                        sb.AppendLine("&" + layoutContent.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + referenceSDT.ItemPath());
                    }
                }
            }
        }

        // Writes back only SDT-sourced content that matches a referenced SDT, as
        // &<WizardMainSDT><item path> = &<content SDT variable>, which reverses the load
        // assignment. Variable-sourced layout contents produce no line here, because
        // LayoutContentSDTMatchesWizardSDT returns null for them.
        private void AppendPlainLayoutVariablesWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainReferencesSDT)
        {
            foreach (var layoutContent in GetPlainLayoutContent())
            {
                ReferencedSDT referenceSDT = LayoutContentSDTMatchesWizardSDT(layoutContent, plainReferencesSDT);
                if (referenceSDT != null)
                {
                    sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + referenceSDT.ItemPath() + " = &" + layoutContent.GetVariableNameFromId("SDTVariable"));
                }
            }
        }

        private void AppendPlainVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> plainFields)
        {
            // Passing false keeps read-only variables in the match list, so they also receive
            // values from the SDT.
            foreach (string plainField in WizardMainSDTMatchVariables(false, plainFields))
            {
                sb.AppendLine("&" + plainField + " = &" + GetWizardSDTVariableName() + "." + plainField);
            }
        }

        private void AppendPlainAttributesSDTWizardSDTLoad(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
        {
            // Emits one assignment per dictionary entry. Each attributes node's SDT variable is
            // set from the part of the wizard SDT that its paired referenced SDT points to.
            Dictionary<AttributesNode, ReferencedSDT> attrs = GetAttributesSDTWizardRelated(plainSDTReferences);
            foreach (AttributesNode attr in attrs.Keys)
            {
                sb.AppendLine("&" + attr.GetVariableNameFromId("SDTVariable") + " = &" + GetWizardSDTVariableName() + attrs[attr].ItemPath());
            }
        }

        // Collects the effective names of form variables that have a same-named plain field in the
        // wizard SDT. Variables inside filters, grids or free-style grids are left out. With
        // filterReadOnly true, read-only variables are also left out; with false they are kept.
        // One name is added for each matching variable node, in the order SelectElements returns
        // them.
        private BaseCollection<string> WizardMainSDTMatchVariables(bool filterReadOnly, BaseCollection<string> sdtFields)
        {
            BaseCollection<string> matchingVariables = new BaseCollection<string>();
            foreach (VariableNode variable in SelectElements(".//Variable"))
            {
                if (!variable.IsInsideParentType<FiltersNode>() && !variable.IsInsideParentType<GridNode>() && !variable.IsInsideParentType<FreeStyleGridNode>() && sdtFields.Contains(variable.GetEffectiveVariableName()))
                {
                    if (!filterReadOnly || !variable.Readonly)
                        matchingVariables.Add(variable.GetEffectiveVariableName());
                }
            }
            return matchingVariables;
        }

        // Fills the two caller-owned collections from the root items of the main wizard SDT only.
        // A leaf item adds its name to plainFields, a collection level adds its name to
        // collectionFields, and a level that is not a collection adds nothing. Items nested below
        // the root are not visited. Names are appended, so collections passed in non-empty keep
        // their earlier contents.
        private void GetWizardSDTFields(BaseCollection<string> plainFields, BaseCollection<string> collectionFields)
        {
            foreach (var item in GetMainWizardSDT().Parts.Get<SDTStructurePart>().Root.Items)
            {
                if (item.IsLeafItem)
                {
                    plainFields.Add(item.Name);
                }
                else if (item is SDTLevel && item as SDTLevel != null && (item as SDTLevel).IsCollection)
                {
                    collectionFields.Add(item.Name);
                }
            }
        }

        #endregion // Nodes Generation Helpers 

        // Returns the body of the global wizard confirm event, or null when the form is not inside
        // a wizard. The generated steps run in a fixed order. The completion flag is set to True.
        // Form data is saved into the main SDT. The user's confirm routine runs and may set the
        // flag to False. Only if the flag is still True is the SDT passed on to the wizard's
        // next-step event.
        [BaseDesignerNodeMethodImplementer("GlobalWizardConfirm")]
        public string GenerateGlobalWizardConfirm()
        {
            if (IsInsideWizard())
            {
                StringBuilder sb = new StringBuilder();
                // The flag defaults to completed, so a user routine that never touches it lets the
                // wizard advance.
                sb.AppendLine("&" + GetVariableNameFromId("StepCompleted") + " = True");
                AppendWizardConfirmMainSDTVariablesSave(sb);
                sb.AppendLine("Do " + GetMethodName("UserWizardConfirm"));
                sb.AppendLine("If &" + GetVariableNameFromId("StepCompleted"));
                // ToJson is called after the user routine has run, so any changes that routine
                // makes to the SDT are included in what is passed on.
                sb.AppendLine("GlobalEvents.SELDAZO_WizardNext(&" + GetVariableNameFromId("WizardMainSDT") + ".ToJson())");
                sb.AppendLine("EndIf");
                return sb.ToString();
            }            
            return null;
        }

        // Computes the wizard SDT's field split and the form's referenced SDTs once, then emits
        // the saves in order: plain variables, attribute SDTs, layout contents, then grids. The
        // first three receive plain fields or plain references; the grid save receives collection
        // fields and collection references.
        private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
        {
            BaseCollection<string> plainFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            GetWizardSDTFields(plainFields, collectionFields);

            BaseCollection<ReferencedSDT> plainReferencesSDT = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> referenceCollectionSDT = new BaseCollection<ReferencedSDT>();
            GetAllReferencedSDTs(plainReferencesSDT, referenceCollectionSDT);

            AppendPlainVariablesWizardSDTSave(sb, plainFields);
            AppendPlanAttributesSDTWizardSDTSave(sb, plainReferencesSDT);
            AppendPlainLayoutVariablesWizardSDTSave(sb, plainReferencesSDT);
            AppendGridsVariablesWizardSDTSave(sb, collectionFields, referenceCollectionSDT);
        }

        // SDT grids are copied whole through their referenced SDT. Other grids save their
        // selection only when ShouldGenerateSelectionInitialization holds, so a grid that fails
        // that check writes nothing. The two branches cannot both apply, because the check already
        // excludes SDT grids.
        private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode baseGridNode in SelectGrids())
            {
                if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    AppendGridsBasedOnSDTWizardSDTSave(sb, baseGridNode, referenceCollectionSDT);
                else if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
                {
                    // Besides the target SDT and the per-grid item variable, the save also
                    // receives the WizardItemInCollection and WizardItemIndex variable names. The
                    // matching load call takes neither of them.
                    baseGridNode.SaveSelectionToSDT(sb, GetVariableNameFromId("WizardMainSDT"), GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)), baseGridNode.InternalName, GetSDTLevelItems(baseGridNode.InternalName), GetVariableNameFromId("WizardItemInCollection"), GetVariableNameFromId("WizardItemIndex"));
                }
            }            
        }
    }  
}
