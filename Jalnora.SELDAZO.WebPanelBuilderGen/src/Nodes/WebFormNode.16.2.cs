/*
 * Builds the GeneXus source text that a wizard step's web form emits when the user confirms the
 * step. It also builds the default body of the user confirm subroutine and the two pop-over
 * component rules. GenerateGlobalWizardConfirm drives the main flow: it marks the step complete
 * and has AppendWizardConfirmMainSDTVariablesSave write assignments that copy form variables,
 * attribute blocks and grids into the main wizard SDT. It then calls the user subroutine and only
 * afterwards passes the SDT to the owning transaction. All helpers append to one shared
 * StringBuilder in a fixed order, and both wizard generators return null outside a wizard.
 */
using System;
using System.Text;
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers.Structure;
using Artech.Udm.Framework;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Controls;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.SELDAZO.Common.ImageManagement;
using Jalnora.SELDAZO.Common.SELDAZOWizard;
using Jalnora.SELDAZO.Common.Nodes.NodeEditor;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Properties.PropDescriptor;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common.UDM.NodeDescriptors;
using Jalnora.SELDAZO.Common.Utilities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Core;
using Jalnora.SELDAZO.ObjectDesigner.Designers.WorkWith;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.DataSelector_Editor;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.DataSelector_Editor.Filters;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.DataView_Editor;
using Jalnora.SELDAZO.ObjectDesigner.Nodes.DataView_Editor.Columns;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebPanel;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Common;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.VariableEditor;
using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.UDM.FormDesigner.DragDrop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using System.Collections.Generic;
using static Jalnora.SELDAZO.WebPanelBuilderGen.Common.WebUtility;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Declares the variables, controls and methods the generated web panel gets. The code here
	// looks each one up by its first argument, which can differ from the generated name in the
	// third argument; for example, the id StepCompleted becomes WizardStepCompleted. Each
	// MethodDef id pairs with a BaseDesignerNodeMethodImplementer of the same id, such as
	// GlobalWizardConfirm below, which supplies that method's body.
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Hide, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Hide, "TrnContext", false)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Hide, "GridStateKey", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Hide, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.NotVisibleNoVarName, "GridState", true)]
	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Guid")]
	[VariableDef("Message", VariableVisibilityType_Enum.Hide, "Message", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Hide, "Window", false)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Hide, "ServerDateVariable", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Hide, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Hide, "WizardItemIndex", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.NotVisibleNoVarName, "ControlsList", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Hide, "WizardData", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Hide, "ServerNowVariable", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Hide, "WizardStepCompleted", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Hide, "WizardItemInCollection", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Hide, "WizardMainSDT", true)]
	[VariableDef("HttpRequest")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Hide, "ConfirmationRequired", true)]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.NotVisibleNoVarName, "ActivityListItem", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Hide, "AttributeName", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Hide, "ControlsListItem", true)]

	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Hide, "CurrentColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.NotVisibleNoVarName, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Hide, "LineSeparatorControlsListItem", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.NotVisibleNoVarName, "LineSeparatorControlsList", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.NotVisibleNoVarName, "ActivityList", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "K2BT_ModalWindow", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "LineSeparatorUserControl", true)]
	[NodeDefinition("WebForm", false, "WebPanel", InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Hide, "ConfirmMessage", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "K2BT_ConfirmDialog", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Rule, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Hide, "PopOverControlsItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.NotVisibleNoVarName, "InCollection", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Hide, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Hide, "FoundColumn", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.NotVisibleNoVarName, "ConfirmationSubId", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Hide, "PopOverControls", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "PopOver_WC", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "PopOver_UC", true)]
	[ControlDef("PopOverSection", ControlType_Enum.Generic, ControlVisibilityType_Enum.Visible, "PopOver_Section", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Hide, "ColumnTitle", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Hide, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Hide, "GridColumnSelectedByDefault", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Hide, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Hide, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Hide, "GridConfiguration", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Hide, "GridColumns", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Hide, "GridColumn", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Hide, "ModalWindowOrigin", true)]
	[MethodDef("Start", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "Start", false)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Hide, "ModalEventProgramName", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Hide, "ModalEventReturnValues", true)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_StartPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Subroutine, "'U_OpenPage'", false)]
	[MethodDef("Refresh", MethodType_Enum.Rule, MethodVisibilityType_Enum.Private, "Refresh", false)]

	public partial class WebFormNode : BaseDesignerRootNode, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, LayoutNodes.IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		#region Private Methods

		// Sorts the top-level items of the main wizard SDT into two caller-owned lists: leaf items
		// go to plainFields and collection levels go to collectionFields. For a root holding Name
		// (leaf), Customers (collection level) and Address (non-collection level), the result is
		// plain {Name} and collection {Customers}. Address lands in neither list, and items nested
		// below the root are never visited.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void GetWizardSDTFields(BaseCollection<string> plainFields, BaseCollection<string> collectionFields)
		{
			foreach (ISDTStructureItem item in ((SDTLevel)GetMainWizardSDT().Parts.Get<SDTStructurePart>().Root).Items)
			{
				// Leaf items are simple fields, so each one can be copied from a form variable
				// with the same name.
				if (item.IsLeafItem)
				{
					plainFields.Add(item.Name);
				}
				else
				{
					// A non-leaf item is recorded only when it is an SDTLevel marked as a
					// collection; any other non-leaf item is skipped.
					if (item is SDTLevel && (item as SDTLevel).IsCollection)
					{
						collectionFields.Add(item.Name);
					}
				}
			}
		}

		// Produces the body of the SELDAZO_WizardConfirm global event handler. Returns null when
		// the form is not part of a wizard, so that no handler is generated.
		[BaseDesignerNodeMethodImplementer("GlobalWizardConfirm")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateGlobalWizardConfirm()
		{
			if (!IsInsideWizard())
				return null;

			StringBuilder sb = new StringBuilder();

			// The generated code sets the flag to True before anything else, so the step advances
			// by default. The user subroutine only has to set it to False to keep the user on the
			// current step.
			sb.AppendLine("&" + GetVariableNameFromId("StepCompleted") + " = True");

			// The form's values are copied into the main SDT before the user subroutine runs. That
			// subroutine therefore sees the copied data and can still validate or overwrite it.
			AppendWizardConfirmMainSDTVariablesSave(sb);

			sb.AppendLine("Do " + GetMethodCallByID("UserWizardConfirm"));

			// The user subroutine may have cleared the flag, so the generated code tests it again
			// before leaving the step.
			sb.AppendLine("If &" + GetVariableNameFromId("StepCompleted"));
			// The whole main wizard structure is serialized to JSON and handed to the owning
			// transaction's SELDAZO_WizardNext. The next step therefore receives only what was
			// saved into it above.
			sb.AppendLine(string.Format("{0}.{1}(&{2}.ToJson())", GetTransactionName(this), "SELDAZO_WizardNext", GetVariableNameFromId("WizardMainSDT")));
			sb.AppendLine("EndIf");
			return sb.ToString();
		}

		// Collects the SDT field names and the referenced SDTs, then emits four groups of
		// assignment lines in order: plain variables, attribute blocks, layout variables and
		// grids. Because the lines run in the generated code in this same order, a later group
		// that writes the same SDT path overwrites an earlier one.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
		{
			BaseCollection<string> plainFields;
			BaseCollection<string> collectionFields;
			BaseCollection<ReferencedSDT> collectionTypeReferences;
			BaseCollection<ReferencedSDT> plainTypeReferences;
			plainFields = new BaseCollection<string>();
			collectionFields = new BaseCollection<string>();
			// The two field lists are filled once here and shared: plainFields feeds only the
			// plain-variable copy, and collectionFields feeds only the grid step.
			GetWizardSDTFields(plainFields, collectionFields);
			AppendPlainVariablesWizardSDTSave(sb, plainFields);
			collectionTypeReferences = new BaseCollection<ReferencedSDT>();
			plainTypeReferences = new BaseCollection<ReferencedSDT>();
			// Splits the SDTs referenced by the form into collection-type and plain-type lists. As
			// written, the collection-type list goes to the attribute and layout steps and the
			// plain-type list goes to the grid step.
			GetAllReferencedSDTs(collectionTypeReferences, plainTypeReferences);
			AppendPlanAttributesSDTWizardSDTSave(sb, collectionTypeReferences);
			AppendPlainLayoutVariablesWizardSDTSave(sb, collectionTypeReferences);
			AppendGridsVariablesWizardSDTSave(sb, collectionFields, plainTypeReferences);
		}

		// For each grid found by SelectGrids, emits the code that stores the grid's contents in
		// the main wizard SDT. SDT-based grids copy their whole SDT variable. Other grids store
		// their selection only when ShouldGenerateSelectionInitialization accepts them against the
		// collection field names.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode baseGridNode in SelectGrids())
			{
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					AppendGridsBasedOnSDTWizardSDTSave(sb, baseGridNode, referenceCollectionSDT);
				}
				else if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
				{
					// Passes everything needed for the generated loop: the main SDT variable, the
					// item variable derived from the grid's internal name, the SDT level items of
					// that name, and the helper variables for the in-collection flag and the item
					// index.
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

		// Finds the referenced SDT that matches the grid's SdtOrBC. Returns null when the grid has
		// no SdtOrBC, when the object resolved from the model is not an SDT, or when no reference
		// holds that same SDT object.
		[MethodImpl(MethodImplOptions.NoInlining)]
		ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			if (baseGridNode.SdtOrBC != null)
			{
				SDT relatedSDT = baseGridNode.SdtOrBC.GetKBObject(FormDesignerPart.Model) as SDT;
				if (relatedSDT != null)
					return referenceCollectionSDT.Find(refSDT => refSDT.SDTObject == relatedSDT);
			}
			return null;
		}

		// Emits a single assignment that copies the grid's SDT variable into the matching path of
		// the main wizard SDT. With no matching reference, nothing is emitted and the grid's data
		// is not saved.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT selectedReferenceSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			if (selectedReferenceSDT != null)
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + selectedReferenceSDT.ItemPath() + "= &" + baseGridNode.SdtOrBcVariableName);
		}

		// The field names come from WizardMainSDTMatchVariables, filtered against plainFields.
		// Each name must therefore exist both as a form variable and as an SDT field.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
		{

			foreach (string propName in WizardMainSDTMatchVariables(true, plainFields))
			{
				// With the main SDT variable named W and the field CustomerId, this emits
				// "&W.CustomerId  = &CustomerId". The trailing spaces have no effect on the
				// generated code.
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + propName + "  = &" + propName + "  ");
			}
		}

		// Maps each Attributes node bound to an SDT with no level set to the referenced SDT that
		// holds the same object. Nodes without a match are left out, so the returned dictionary
		// can be empty.
		[MethodImpl(MethodImplOptions.NoInlining)]
		Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode, ReferencedSDT> retValues = new Dictionary<AttributesNode, ReferencedSDT>();
			// The ".//Attributes" path selects Attributes nodes at any depth under this form, not
			// only its direct children.
			foreach (AttributesNode attrNode in SelectElements<AttributesNode>(".//Attributes"))
			{
				if (attrNode.BasedOnSDT != null && String.IsNullOrEmpty(attrNode.BasedOnSDTLevel))
				{
					SDT relatedSDT = attrNode.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
					ReferencedSDT referencedSDT = referencedSDTs.Find(x => x.SDTObject == relatedSDT);
					if (referencedSDT != null)
						retValues.Add(attrNode, referencedSDT);
				}
			}
			return retValues;
		}

		// Emits one assignment per matched Attributes node, copying the node's SDT variable into
		// the main wizard SDT at the reference's item path.
		[MethodImpl(MethodImplOptions.NoInlining)]
		void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> attrNodesWithReferences = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode attrNode in attrNodesWithReferences.Keys)
			{
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + attrNodesWithReferences[attrNode].ItemPath() + "= &" + attrNode.SdtOrBcVariableName);
			}
		}

		// Supplies the default body of the U_WizardConfirm subroutine that the global confirm
		// handler calls with Do. Inside a wizard the body is only guidance comments, so the step
		// advances unless the user edits it. Outside a wizard it returns null.
		[BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GenerateUserWizardConfirm()
		{
			StringBuilder sb = new StringBuilder();

			if (IsInsideWizard())
			{
				sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
				sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
				return sb.ToString();
			}
			else
			{
				return null;
			}
		}

		// Builds the rule that runs when the pop-over user control raises ActivateComponent, by
		// passing the method definition and that event name to GetSubPopOverRulePart.
		[BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GeneratePopOverActivateComponent()
		{
			return GetSubPopOverRulePart(this, Methods.PopOverActivateComponent, Controls.PopOverUserControlName + ".ActivateComponent");
		}

		// Same as the activate rule, but bound to the pop-over user control's ClearComponent
		// event.
		[BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GeneratePopOverClearComponent()
		{
			return GetSubPopOverRulePart(this, Methods.PopOverClearComponent, Controls.PopOverUserControlName + ".ClearComponent");
		}
		#endregion

	}
}
