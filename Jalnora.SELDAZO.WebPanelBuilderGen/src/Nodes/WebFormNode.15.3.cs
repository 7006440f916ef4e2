/*
 * Builds wizard-related code text for a web form node by appending lines to a StringBuilder. It
 * finds the form's WizardMain element and picks the wizard SDT variable name: a node inside a
 * wizard uses its own WizardMainSDT property, and any other node falls back to the WizardMain
 * node's WizardSDT property. AppendWizardSDTLoad drives the loading. It splits the wizard SDT's
 * fields into single and collection names and sorts the referenced SDTs into plain and collection
 * lists. It then passes these lists to helpers that emit load code for plain variables,
 * attributes, layout variables and grids, in that order.
 */
using System;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Forms.UI;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attribute list declares the variables, controls, events and subroutines tied to the
	// WebForm node. Names with an {InternalName} placeholder, such as
	// K2BFilterValuesSDT_{InternalName}, carry that marker in their declared name.
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Private, "ModalWindowOrigin", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns", true)]
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(Icons), InternalNameVisible = false
		, CaptionProperties="Title"
		)]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Private, "SavedGridView", true)]
	[VariableDef("Session")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("OutFile")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Private, "GridConfiguration", true)]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn", true)]
	[ControlDef("ModalWindow", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired", true)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[ControlDef("PopOverSection", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Private, "ModalEventProgramName", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Private, "ModalEventReturnValues", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.WebComponent, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext")]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator,
									 IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IGetCommands,
									 INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor,
									 IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
        // Delegates the wizard start code to the first WizardMain node found under this form. When
        // the form has no such node, nothing is appended and the builder is left unchanged.
        private void AppendWizardMainStartCode(StringBuilder sb)
		{
			WizardMainNode wizardMainNode = this.GetWizardMainNode();
			if (wizardMainNode != null)
			{
				wizardMainNode.AppendStartCode(sb);
			}
		}
		
        // The "//WizardMain" query matches WizardMain elements at any depth, so nested wizards are
        // counted as well. Because the typed select is used, the count covers only matches that
        // are WizardMainNode instances.
        internal int GetWizardNodesQuantity()
        {
            return this.SelectElements<WizardMainNode>("//WizardMain").Count();
        }
        // Takes only the first "//WizardMain" match in document order. The "as" cast returns null
        // both when there is no match and when that first match is not a WizardMainNode.
        internal WizardMainNode GetWizardMainNode()
        {
            return this.SelectElements("//WizardMain").FirstOrDefault<UDMNode>() as WizardMainNode;
        }
        
        // Resolution order matters here. A node inside a wizard reads its own WizardMainSDT
        // property, even when the form also has a WizardMain node. Otherwise the WizardMain node's
        // WizardSDT property is used.
        private string GetWizardSDTVariableName()
		{
            if (this.IsInsideWizard())
                return (string)this.GetPropertyValue("WizardMainSDT");
			else if(this.GetWizardMainNode() != null)
                return (string)this.GetWizardMainNode().GetPropertyValue("WizardSDT");
			// Neither case applies, so the caller gets null rather than an empty name.
			return null;
		}

		// Only nodes inside a wizard emit this line. It deserializes the wizard data variable into
		// the wizard SDT variable. For example, if the two properties hold "MainSDT" and "Data",
		// the emitted line is "&MainSDT.FromJSon(&Data)".
		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			if (this.IsInsideWizard())
			{
                sb.AppendLine("&" + (string)this.GetPropertyValue("WizardMainSDT") + ".FromJSon(&" + (string)this.GetPropertyValue("WizardData") + ")");
			}
		}

        // Both field lists start empty, and GetWizardSDTFields fills them. Single-valued names go
        // to the first list and collection names go to the second, so the later steps only read
        // them.
        internal void AppendWizardSDTLoad(StringBuilder sb)
        {
            BaseCollection<string> singleFields = new BaseCollection<string>();
            BaseCollection<string> collectionFields = new BaseCollection<string>();
			this.GetWizardSDTFields(singleFields, collectionFields);
			// Plain variables are handled first, using only the single-valued field names.
			this.AppendPlainVariablesWizardSDTLoad(sb, singleFields); 
            BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
            BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			// After this call the plain list always begins with the main wizard SDT under an empty
			// name. Collection SDTs referenced by top-level members go to the second list.
			this.GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
			this.AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
			// Layout variables receive both the single field names and the plain SDT references,
			// so they can match either kind.
			this.AppendPlainLayoutVariablesWizardSDTLoad(sb, singleFields, plainSDTReferences);
			// Grids come last and receive only the collection field names and the collection SDT
			// references.
			this.AppendGridsVariablesWizardSDTLoad(sb, collectionFields, collectionSDTReferences); 
        }
        // Only the collection-side results are used here. The plain lists passed in are throwaway
        // instances that are never read afterwards.
        internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
        {
            BaseCollection<string> collectionFields = new BaseCollection<string>();
            BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			this.GetWizardSDTFields(new BaseCollection<string>(), collectionFields);
			this.GetAllReferencedSDTs(new BaseCollection<ReferencedSDT>(), collectionSDTReferences);
            // A grid is refreshed only when its internal name equals a collection field of the
            // wizard SDT. For example, a grid named "Items" whose Grid property is "GridItems"
            // produces "GridItems.Refresh()".
            foreach (BaseGridNode node in this.SelectGrids())
            {
                if (collectionFields.Contains(node.InternalName))
                    sb.AppendLine(node.GetPropertyValue("Grid") + ".Refresh()");
            }
        }
        // Fills both lists that the caller supplies and returns the plain list, which is the same
        // instance that was passed in. It expects GetMainWizardSDT to return an SDT, because that
        // SDT's structure is read without a null check.
        private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
        {
            SDT currentNodeSDT = this.GetMainWizardSDT();
            // The empty name marks the main SDT itself, as opposed to an SDT reached through a
            // member of it.
            plainSDTReferences.Add(new ReferencedSDT(string.Empty, currentNodeSDT));
            // Only direct children of the root are examined, so SDT references nested deeper in
            // the structure are not collected. The filter keeps only SDTItem entries.
            foreach (Jalnora.Common.Helpers.Structure.IStructureItem curItem in currentNodeSDT.SDTStructure.Root.Items.Where(item => item is SDTItem))
            {
                SDTItem curSDTItem = (SDTItem)curItem;
                // Members that are collections themselves, or that are not of SDT type, are
                // skipped. Only single-valued members whose type is another SDT are resolved.
                if (!curSDTItem.IsCollection && curSDTItem.Type == Jalnora.Common.Helpers.Type.eDBType.GX_SDT)
                {

                    // The member's type is resolved against the form designer part's model. If the
                    // lookup returns null, that member is left out of both lists.
                    SDT referencedSDT = CommonHelpers.GetReferencedSDTFromSDTItem(curSDTItem, this.FormDesignerPart.Model);
                    if (referencedSDT != null)
                    {
                        // The split depends on the referenced SDT's root, not on the member. A
                        // single member pointing at a collection-rooted SDT lands in the
                        // collection list under the member's name.
                        if (!referencedSDT.SDTStructure.Root.IsCollection)
                            plainSDTReferences.Add(new ReferencedSDT(curSDTItem.Name, referencedSDT));
                        else
                            collectionSDTReferences.Add(new ReferencedSDT(curSDTItem.Name, referencedSDT));
                    }
                }
            }
            // Returning the argument lets callers use the result directly or keep relying on the
            // list they passed in.
            return plainSDTReferences;
        }
        
        // Each grid gets at most one load path, chosen by its type.
        private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
        {
            foreach (BaseGridNode node in this.SelectGrids())
            {
                // SDT-based grids are always loaded from the referenced collection SDTs. Any other
                // grid is loaded only when its internal name is one of the collection field names.
                // For example, an attribute grid named "Lines" is skipped unless the wizard SDT
                // has a collection field called "Lines".
                if (node.GridType == BaseGridNode.GridType_Enum.SDTGrid)
                    AppendGridsBasedOnSDTWizardSDTLoad(sb, node, referenceCollectionSDT);
                else
                    if (collectionFields.Contains(node.InternalName))
                        AppendGridsAttVarsWizardSDTLoad(sb, node, collectionFields);
            }
        }
	}
}
