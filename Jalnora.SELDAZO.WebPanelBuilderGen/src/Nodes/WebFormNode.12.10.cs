/*
 * Generates the wizard confirm event and the wizard user subroutine for a web form node, and
 * passes the pop-over event bodies through to the pop-over component. When the form is inside a
 * wizard, GenerateGlobalWizardConfirm emits code that marks the step completed and copies the
 * form's state into the wizard's main SDT variable. That state covers plain variables, SDT-based
 * attribute groups, layout variables and grids. The emitted code then runs the user subroutine and
 * raises the next-step global event with the SDT serialized to JSON. To build the copy lines, the
 * main SDT's root items are first split into plain and collection fields, and the referenced SDTs
 * into plain and collection references. Each append helper then matches one kind of form element
 * against these lists. Variable and method names are resolved from ids through
 * GetVariableNameFromId and GetMethodNameFromId rather than written as literals.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Text;
	using System.Collections.Generic;
	using System.Runtime.CompilerServices;
	using System.Xml.XPath;
	using Artech.Common.Collections;
	using Artech.Common.Services;
	using Artech.Common;
	using Artech.Genexus.Common.Collections;
	using Artech.Genexus.Common.Parts.SDT;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts.WebComponents;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts.Attribute;
	using Artech.Architecture.Common.Entities;
	using Artech.Udm.Framework.Expressions;
	using Artech.Architecture.Common.Objects;
	using Artech.Udm.Framework;
	using Artech.Architecture.Common.Objects.References;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Helpers;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Nodes;
	using Jalnora.SELDAZO.ObjectDesigner.Nodes.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Types.TypeModels.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Wizards.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Types.TypeModels.Utils;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.ObjectExplorer.Displayer;
	using Jalnora.SELDAZO.Common.ComponentModel;
	using Artech.Architecture.Common.ComponentModel;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.ObjectDesigner.UDM.Tracking;
	using Jalnora.SELDAZO.ObjectDesigner.Helpers.Documentation;
	using Jalnora.SELDAZO.ObjectDesigner.Nodes.Properties;
	using Artech.Common.Helpers.IO;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Artech.Common.Helpers;

	// These attributes declare by id the variables, controls and events the node can generate. The
	// ids used in the methods below are declared here, including StepCompleted, WizardMainSDT,
	// WizardItemInCollection, WizardItemIndex, UserWizardConfirm, GlobalWizardConfirm and the
	// pop-over events. Each BaseDesignerNodeMethodImplementer attribute below ties a generated
	// body to one of these MethodDef ids.
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Protected, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Protected, "TrnContextAtt", false)]
	[VariableDef("OutFile")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Protected, "HttpRequest", false)]
	[VariableDef("Session")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("Guid")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Protected, "PopOverControls", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Protected, "PopOverControlsItem", true)]
	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.Protected, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Protected, "CurrentColumn", true)]
	[VariableDef("Message", VariableVisibilityType_Enum.Protected, "Message", false)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Protected, "AttributeName", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Protected, "PopOverSelectedUrl", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Protected, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Protected, "GridColumns", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Protected, "WizardItemInCollection", true), VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Protected, "WizardMainSDT", true), VariableDef("StepCompleted", VariableVisibilityType_Enum.Protected, "WizardStepCompleted", true), VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.Protected, "SavedGridView", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Protected, "WizardItemIndex", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Protected, "GridStateFilterValue", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Protected, "GridStateKey", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Protected, "WizardData", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Protected, "ServerDateVariable", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Protected, "ServerNowVariable", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Protected, "GridColumn", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.Protected, "ModalWindowOrigin", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.Protected, "ModalEventReturnValues", true)]
	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.Protected, "ModalEventProgramName", true)]
	[VariableDef("Window", VariableVisibilityType_Enum.Protected, "Window", false)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Protected, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Protected, "ConfirmationRequired", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Protected, "ColumnTitle", true)]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Protected, "ConfirmMessage", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Protected, "GridColumnSelectedByDefault", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Protected, "ControlsListItem", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Protected, "LineSeparatorControlsListItem", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.Protected, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "ContextHelpUserControl", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "K2BT_ConfirmDialog", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "LineSeparatorUserControl", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "K2BT_ModalWindowComponent", true)]
	[ControlDef("PopOverSection", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "PopOver_Section", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "PopOver_UC", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "PopOver_WC", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("ModalWindow", ControlType_Enum.SpecificModel, ControlVisibilityType_Enum.Private, "K2BT_ModalWindow", true)]
	[MethodDef("Refresh", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Event, "Refresh", false)]
	[MethodDef("Start", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Event, "Start", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Event, "GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Event, "K2BT_ModalWindow.OnClose", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Event, "PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Event, "PopOver_UC.ClearComponent", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'ConfirmYes'", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "'ConfirmNo'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.UserDefined, MethodVisibilityType_Enum.Public, "K2BT_ConfirmDialog.OnCancelClicked", true)]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator,
		IVariablesDefinitionGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator, IForm
	{
		// Splits the root items of the main wizard SDT's structure into two lists. Leaf items go
		// to plainFields and collection levels go to collectionFields. A level that is not a
		// collection is skipped, so the fields nested inside it land in neither list. Only root
		// items are read and nothing recurses. Results are added to whatever the caller passes, so
		// callers supply fresh collections.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void GetWizardSDTFields(BaseCollection<string> plainFields, BaseCollection<string> collectionFields)
		{
			// Both GetMainWizardSDT() and its structure part are used directly, with no null
			// check. A main wizard SDT with a structure part is therefore a precondition here.
			foreach (ISDTStructureItem item in GetMainWizardSDT().Parts.Get<SDTStructurePart>().Root.Items)
			{
				if (item.IsLeafItem)
				{
					plainFields.Add(item.Name);
				}
				else if(item is SDTLevel && ((item as SDTLevel).IsCollection))
				{
					collectionFields.Add(item.Name);
				}
			}
		}

		// Returns the confirm event body, or null when the form is not inside a wizard. The order
		// of the emitted lines matters. StepCompleted is set to True first, so the user subroutine
		// can veto the step by setting it to False. The save runs before the user subroutine, so
		// that subroutine sees WizardMainSDT already loaded and can add to it. The next-step event
		// is raised only if StepCompleted is still true afterwards.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("GlobalWizardConfirm")]
		public string GenerateGlobalWizardConfirm()
		{
			if (IsInsideWizard())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("&" + GetVariableNameFromId("StepCompleted") + " = True");
				AppendWizardConfirmMainSDTVariablesSave(sb);
				sb.AppendLine("Do " + GetMethodNameFromId("UserWizardConfirm"));
				sb.AppendLine("If &" + GetVariableNameFromId("StepCompleted"));
				// The whole main SDT is passed to the next-step event as one JSON string. For
				// example, if the id resolves to the name WizardMainSDT, the emitted line reads
				// GlobalEvents.SELDAZO_WizardNext(&WizardMainSDT.ToJson()).
				sb.AppendLine("GlobalEvents.SELDAZO_WizardNext(&" + GetVariableNameFromId("WizardMainSDT") + ".ToJson())");
				sb.AppendLine("EndIf");
				return sb.ToString();
			}

			return null;
		}

		// Builds the field and reference lists, then appends the assignments in a fixed order:
		// plain variables, SDT-based attribute groups, layout variables and finally grids.
		// Assignments run sequentially, so if two of them target the same item path, the later one
		// wins at runtime. Plain SDT references feed both the attribute and layout steps.
		// Collection fields and collection references are used only for grids.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardConfirmMainSDTVariablesSave(StringBuilder sb)
		{
			BaseCollection<string> plainFields = new BaseCollection<string>();
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			GetWizardSDTFields(plainFields, collectionFields);
			AppendPlainVariablesWizardSDTSave(sb, plainFields);

			BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
				
			AppendPlanAttributesSDTWizardSDTSave(sb, plainSDTReferences);
			AppendPlainLayoutVariablesWizardSDTSave(sb, plainSDTReferences);
			AppendGridsVariablesWizardSDTSave(sb, collectionFields, collectionSDTReferences);
		}

		// Handles each grid returned by SelectGrids in one of two ways. An SDT grid copies its
		// whole SDT variable into the item path of the matching referenced SDT. Any other grid is
		// handled only when ShouldGenerateSelectionInitialization accepts it against the
		// collection fields. In that case SaveSelectionToSDT writes the selection, using the main
		// SDT name, the grid's wizard item variable, the grid's internal name, its SDT level items
		// and the two helper variables. A grid that fits neither case emits nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode baseGridNode in SelectGrids())
			{
				if (baseGridNode.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					AppendGridsBasedOnSDTWizardSDTSave(sb, baseGridNode, referenceCollectionSDT);
				}
				else if (ShouldGenerateSelectionInitialization(baseGridNode, collectionFields))
				{
					baseGridNode.SaveSelectionToSDT(sb, GetVariableNameFromId("WizardMainSDT"),
						GetVariableNameFromId(GetWizardSDTItemInternalName(baseGridNode.InternalName)), baseGridNode.InternalName,
						GetSDTLevelItems(baseGridNode.InternalName),
						GetVariableNameFromId("WizardItemInCollection"),
						GetVariableNameFromId("WizardItemIndex"));
				}
			}
		}

		// Resolves the grid's SDT in the model and looks up the reference whose SDTRelatedObject
		// compares equal with ==. It returns null in three cases: the grid has no GridSDT, the
		// resolved object is not an SDT, or no reference matches.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private ReferencedSDT GetReferenceSDTFromGridNode(BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT referenceSDT = null;
			if(baseGridNode.GridSDT != null)
			{
				SDT relatedSDT = baseGridNode.GridSDT.GetKBObject(FormDesignerPart.Model) as SDT;
				if(relatedSDT != null)
				{
					referenceSDT = referenceCollectionSDT.Find(delegate (ReferencedSDT reference)
					{
						return reference.SDTRelatedObject == relatedSDT;
					});
				}
				
			}
			return referenceSDT;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsBasedOnSDTWizardSDTSave(StringBuilder sb, BaseGridNode baseGridNode, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			ReferencedSDT referenceSDT = GetReferenceSDTFromGridNode(baseGridNode, referenceCollectionSDT);
			// A grid with no matching reference is skipped without output, so its data is not
			// saved to the wizard SDT.
			if(referenceSDT != null)
			{
				// ItemPath() is concatenated directly after the variable name, and no dot is
				// inserted here. The plain-field assignments below insert the dot themselves.
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + referenceSDT.ItemPath() + "= &" + baseGridNode.GetVariableNameFromId("SDTVariable"));
			}
		}

		
		// WizardMainSDTMatchVariables(true, plainFields) decides which fields are written. The
		// right-hand side uses the field name itself as the variable name. For example, field
		// CustomerName with the variable name WizardMainSDT emits "&WizardMainSDT.CustomerName  =
		// &CustomerName  ". The padding spaces are part of the emitted text.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlainVariablesWizardSDTSave(StringBuilder sb, BaseCollection<string> plainFields)
		{
			foreach (string field in WizardMainSDTMatchVariables(true, plainFields))
			{
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + "." + field + "  = &" + (field) + "  ");

			}
		}
		// Maps each Attributes node found anywhere below this node to the plain SDT reference it
		// is bound to. A node qualifies only if it is based on an SDT with an empty
		// BasedOnSDTLevel, meaning it is bound to the SDT root rather than to a level. Nodes bound
		// to a level, or whose SDT matches no reference, are left out. Because the node is the
		// key, each node contributes at most one entry.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Dictionary<AttributesNode, ReferencedSDT> GetAttributesSDTWizardRelated(BaseCollection<ReferencedSDT> referencedSDTs)
		{
			Dictionary<AttributesNode, ReferencedSDT> retDictionary = new Dictionary<AttributesNode, ReferencedSDT>();
			foreach (AttributesNode attributes in SelectElements(".//Attributes"))
			{
				if (attributes.BasedOnSDT != null && string.IsNullOrEmpty(attributes.BasedOnSDTLevel))
				{
					SDT relatedSDT = attributes.BasedOnSDT.GetKBObject(FormDesignerPart.Model) as SDT;
					ReferencedSDT referencedSDT = referencedSDTs.Find(delegate (ReferencedSDT reference)
					{
						return reference.SDTRelatedObject == relatedSDT;
					});
					if (referencedSDT != null)
					{
						retDictionary.Add(attributes, referencedSDT);
					}
				}
			}
			return retDictionary;
		}
		// Emits one assignment per matched Attributes node. Each assignment copies that node's
		// SDTVariable into the item path of its referenced SDT, in the same concatenated form used
		// for SDT grids.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendPlanAttributesSDTWizardSDTSave(StringBuilder sb, BaseCollection<ReferencedSDT> plainSDTReferences)
		{
			Dictionary<AttributesNode, ReferencedSDT> AttributesSDTWizardRelated = GetAttributesSDTWizardRelated(plainSDTReferences);
			foreach (AttributesNode key in AttributesSDTWizardRelated.Keys)
			{
				sb.AppendLine("&" + GetVariableNameFromId("WizardMainSDT") + AttributesSDTWizardRelated[key].ItemPath() + "= &" + key.GetVariableNameFromId("SDTVariable"));
			}
		}

		// Returns the default body of the user confirm subroutine, or null when the form is not
		// inside a wizard. The body holds only comment lines, which tell the user where to
		// validate the step or load data. The variable names in that text are resolved from ids,
		// so they match the names the confirm event uses.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("UserWizardConfirm")]
		public string GenerateUserWizardConfirm()
		{
			if (IsInsideWizard())
			{
				StringBuilder sb = new StringBuilder();
				sb.AppendLine("// This method will be invoked on SELDAZO_WizardConfirm.");
				sb.AppendLine("// Use this method to validate the step's contents, set the &" + GetVariableNameFromId("StepCompleted") + " value to False if the user should stay in this step.");
				sb.AppendLine("// This method can also be used to load data onto the &" + GetVariableNameFromId("WizardMainSDT") + " variable.");
				return sb.ToString();
			}
			return null; 
		}

		// The activate body is produced entirely by the object GetPopOverComponent() returns. Its
		// result, including null, is returned unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("PopOverActivateComponent")]
		public string GeneratePopOverActivateComponent()
		{
			return GetPopOverComponent().GeneratePopOverActivateComponent();
		}

		// Works the same way as the activate event: the clear body comes from the pop-over
		// component and is returned unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("PopOverClearComponent")]
		public string GeneratePopOverClearComponent()
		{
			return GetPopOverComponent().GeneratePopOverClearComponent();
		}
	}
}
