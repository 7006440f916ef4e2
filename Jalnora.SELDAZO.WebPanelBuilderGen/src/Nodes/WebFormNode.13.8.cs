/*
 * Declares the designer's root node for a web panel. The attribute block registers the controls,
 * variables and events that generated panels use, and the class takes part in generation through
 * the interfaces it implements. The methods shown here write code into a StringBuilder that loads
 * a wizard's data from its main SDT. Each call rebuilds its inputs from scratch: it splits field
 * names into plain and collection lists and splits the SDTs referenced from the main wizard SDT
 * the same way. It then writes, in turn, plain variables, plain SDT attributes, layout variables
 * and grids. No state is kept between calls, so the emitted text depends only on the current main
 * wizard SDT and the node's grids.
 */
using System;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Parts.SDT;
using Artech.GXplorer.Common.Connectivity;
using LanviRa.Resources;
using LanviRa.Utils.UI;
using SELDAZOWizardSDT;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Component definition

	#region Control attributes definition

	// Each ControlDef ties a key to a control type, public visibility and the control's name.
	// Several of these names appear again inside the MethodDef event names below: K2BT_ModalWindow
	// in K2BT_ModalWindow.OnClose, PopOver_UC in PopOver_UC.ActivateComponent, and
	// K2BT_ConfirmDialog in its OK and Cancel events. The strings are written separately, so
	// renaming a control here leaves those event names unchanged.
	[ControlDef("PopOverSection", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_Section", true)]
	[ControlDef("ModalWebComponent", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ModalWindowComponent", true)]
	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "ContextHelpUserControl", true)]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "LineSeparatorUserControl", true)]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container", true)]
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_UC", true)]
	[ControlDef("ModalWindow", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ModalWindow", true)]
	[ControlDef("ConditionalConfirmDialog", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "K2BT_ConfirmDialog", true)]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.Public, "PopOver_WC", true)]

	#endregion

	#region Variables attributes definition

	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList", true)]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.PrivateLocal, "PopOverControlsItem", true)]
	[VariableDef("ModalEventReturnValues", VariableVisibilityType_Enum.PrivateLocal, "ModalEventReturnValues", true)]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.PrivateLocal, "PopOverSelectedUrl", true)]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList", true)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex", true)]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.PrivateLocal, "LineSeparatorControlsListItem", true)]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.PrivateLocal, "ControlsListItem", true)]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.PrivateLocal, "PopOverControls", true)]
	[VariableDef("ModalWindowOrigin", VariableVisibilityType_Enum.PrivateLocal, "ModalWindowOrigin", true)]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection", true)]
	[VariableDef("SELDAZOFilterValuesSDT", VariableVisibilityType_Enum.PrivateLocal, "SELDAZOFilterValuesSDT_{InternalName}", true)]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.PrivateLocal, "GridStateKey", true)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState", true)]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.PrivateLocal, "GridStateFilterValue", true)]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList", true)]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.PrivateLocal, "ServerNowVariable", true)]
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.PrivateLocal, "ServerDateVariable", true)]

	#endregion

	#region Methods attributes definition

	[MethodDef("OpenPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserEventVisibility, @"'U_OpenPage'", false)]
	[MethodDef("StartPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserEventVisibility, @"'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserEventVisibility, @"'U_RefreshPage'", false)]
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorInternalVisibility, @"Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorInternalVisibility, @"Refresh", false)]
	[MethodDef("ModalWindowCloseEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorInternalVisibility, @"K2BT_ModalWindow.OnClose", true)]
	[MethodDef("ModalCancelledGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorInternalVisibility, @"GlobalEvents.K2BT_ModalCancelled", true)]
	[MethodDef("TransactionConfirmedGlobalEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorInternalVisibility, @"GlobalEvents.K2BT_ModalConfirmed", true)]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorInternalVisibility, @"PopOver_UC.ActivateComponent", true)]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorInternalVisibility, @"PopOver_UC.ClearComponent", true)]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorVisibility, @"GlobalEvents.SELDAZO_WizardConfirm", true)]
	[MethodDef("UserWizardConfirm", MethodType_Enum.UserMethod, MethodVisibilityType_Enum.UserEventVisibility, @"'U_WizardConfirm'", true)]
	[MethodDef("ConfirmDialogOK", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorVisibility, @"K2BT_ConfirmDialog.OnOKClicked", true)]
	[MethodDef("ConfirmDialogCancel", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorVisibility, @"K2BT_ConfirmDialog.OnCancelClicked", true)]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorVisibility, @"'ConfirmNo'", true)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.GeneratorVisibility, @"'ConfirmYes'", true)]

	#endregion

	#endregion Component definition

	/// <summary>Web panel root node.</summary>
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons),
		CaptionProperties = "Title",
		InternalNameVisible = false)]

	[VariableDef("OutFile")]
	[VariableDef("Session")]
	[VariableDef("Message", VariableVisibilityType_Enum.PrivateLocal, "Message", false)]

	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.PrivateLocal, "TrnContextAtt", false)]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.PrivateLocal, "TrnContext", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.PrivateLocal, "Window", false)]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.PrivateLocal, "HttpRequest", false)]
	[VariableDef("Guid")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem", true)]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]

	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.PrivateLocal, "ConfirmMessage", true)]

	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId", true)]

	[VariableDef("GridConfiguration", VariableVisibilityType_Enum.PrivateLocal, "GridConfiguration", true)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.PrivateLocal, "CurrentColumn", true)]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.PrivateLocal, "AttributeName", true)]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.PrivateLocal, "FoundColumn", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.PrivateLocal, "GridColumns", true)]
	[VariableDef("SavedGridView", VariableVisibilityType_Enum.PrivateLocal, "SavedGridView", true)]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.PrivateLocal, "GridColumnSelectedByDefault", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.PrivateLocal, "GridColumn", true)]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.PrivateLocal, "ColumnTitle", true)]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.PrivateLocal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDef("SELDAZOFilterValuesSDTItem", VariableVisibilityType_Enum.PrivateLocal, "SELDAZOFilterValuesSDTItem_{InternalName}", true)]

	[VariableDef("ModalEventProgramName", VariableVisibilityType_Enum.PrivateLocal, "ModalEventProgramName", true)]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.PrivateLocal, "WizardItemIndex", true)]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.PrivateLocal, "WizardItemInCollection", true)]
	[VariableDef("WizardData", VariableVisibilityType_Enum.PrivateLocal, "WizardData", true)]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.PrivateLocal, "ConfirmationRequired", true)]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.PrivateLocal, "WizardStepCompleted", true)]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.PrivateLocal, "WizardMainSDT", true)]
	public partial class WebFormNode : BaseDesignerRootNode,
		IVariablesGenerator
		, IMethodsGenerator
		, ISelectWebFormGenerator
		, IWebFormGenerator
		, IRulesGenerator
		, IVariablesDefinitionGenerator
		, IGetCommands
		, INodeGetDefaultValue
		, IAbstractWebFormGenerator
		, INodeIsVisibleProperty
		, ILanviRaPreview
		, IHTMLFormProcessor
		, IDynamicVariablesGenerator
		, Common.Helpers.PopOver.IPopOverGenerator
		, IForm
	{
		#region Partial methods in other class file

		// Writes the whole wizard SDT load sequence into sb. The order matters: the name lists
		// must be filled before any Append step reads them, and GetAllReferencedSDTs must run
		// before the three steps that take SDT references. Plain variables are emitted before any
		// reference-based code, and grids come last.
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			// These are local lists created fresh on every call, so a repeated generation never
			// sees entries left over from an earlier run.
			BaseCollection<string> wizardPlainFields = new BaseCollection<string>();
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			// GetWizardSDTFields receives the two empty name lists. The plain names feed the plain
			// and layout steps, and the collection names decide which non-SDT grids get load code.
			this.GetWizardSDTFields(wizardPlainFields, collectionFields);
			this.AppendPlainVariablesWizardSDTLoad(sb, wizardPlainFields);
			// Splits the main SDT and the SDTs it references into plain and collection groups. The
			// return value is the plain list already held here, so it is not kept.
			this.GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
			this.AppendPlainAttributesSDTWizardSDTLoad(sb, plainSDTReferences);
			// Layout variables take both the plain field names and the plain SDT references, so
			// this step must follow both Get calls.
			this.AppendPlainLayoutVariablesWizardSDTLoad(sb, wizardPlainFields, plainSDTReferences);
			// Grids receive only the collection names and the collection references; the plain
			// groups are not passed on.
			this.AppendGridsVariablesWizardSDTLoad(sb, collectionFields, collectionSDTReferences);
		}

		// Emits one Refresh line for each grid whose internal name appears among the wizard's
		// collection fields, so grids bound to collection data are reloaded and other grids are
		// left out.
		internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
		{
			BaseCollection<string> wizardPlainFields = new BaseCollection<string>();
			BaseCollection<string> collectionFields = new BaseCollection<string>();
			BaseCollection<ReferencedSDT> plainSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			this.GetWizardSDTFields(wizardPlainFields, collectionFields);
			this.GetAllReferencedSDTs(plainSDTReferences, collectionSDTReferences);
			// Lines are appended in the order SelectGrids yields the grids, so that order fixes
			// the order of the emitted Refresh calls.
			foreach (BaseGridNode grid in this.SelectGrids())
			{
				// A grid named Grid1 gets a Refresh line only if Grid1 was collected as a
				// collection field; plain fields with the same name do not count.
				if (collectionFields.Contains(grid.InternalName))
				{
					// The grid part of the text comes from string concatenation, which calls the
					// grid object's ToString; TabAppendLine writes the result as one line of sb.
					this.TabAppendLine(sb, grid + ".Refresh()");
				}
			}
		}

		// Fills the two caller-supplied lists and returns the first of them. The main wizard SDT
		// is added to the plain list first, with no item name, so the plain list holds at least
		// one entry once this returns. Referenced SDTs follow, each under the name of the root
		// item that points to it.
		private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
		{
			SDT sdt = GetMainWizardSDT();
			plainSDTReferences.Add(new ReferencedSDT("", sdt));
			// Only SDTItem entries directly under the root are examined. SDTLevel groups and their
			// contents are not searched, so a reference nested inside a level is not collected.
			foreach (SDTItem item in sdt.SDTStructure.Root.Items.Where(item => item is SDTItem))
			{
				// Items flagged as collections are skipped even when they are SDT-typed; only
				// single items whose type is another SDT qualify.
				if (!item.IsCollection && item.Type == eDBType.GX_SDT)
				{
					// Resolves the SDT the item points to through the model; a null result skips
					// the item without adding anything.
					SDT referencedSDT = CommonHelpers.GetReferencedSDTFromSDTItem(item, FormDesignerPart.Model);
					if (referencedSDT != null)
					{
						// Placement follows the referenced SDT's own root, not the item. An item
						// Customer pointing to an SDT whose root is not a collection goes to the
						// plain list as (Customer, that SDT). An item Lines pointing to an SDT
						// whose root is a collection goes to the collection list.
						if (!referencedSDT.SDTStructure.Root.IsCollection)
						{
							plainSDTReferences.Add(new ReferencedSDT(item.Name, referencedSDT));
						}
						else
						{
							collectionSDTReferences.Add(new ReferencedSDT(item.Name, referencedSDT));
						}
					}
				}
			}
			// Returns the same instance the caller passed in, not a copy.
			return plainSDTReferences;
		}

		// Walks every grid once and emits load code according to its kind. Because of the else
		// branch, an SDT grid is never also handled as an attribute or variable grid.
		private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<string> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				// SDT-based grids get load code whether or not their name is among
				// collectionFields, and they receive all the collection SDT references to work
				// from.
				if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
				{
					this.AppendGridsBasedOnSDTWizardSDTLoad(sb, grid, referenceCollectionSDT);
				}
				else if (collectionFields.Contains(grid.InternalName))
				{
					// Other grids are loaded only when their InternalName is a wizard collection
					// field; a grid named Orders is skipped unless Orders was collected as a
					// collection field.
					this.AppendGridsAttVarsWizardSDTLoad(sb, grid, collectionFields);
				}
			}
		}

		// Returns the names of the direct SDTItem children of every root-level SDTLevel named
		// itemName. Nested levels inside it are skipped and an unmatched name yields an empty
		// list. If two root levels share the name, the items of both are added in order.
		private BaseCollection<string> GetSDTLevelItems(string itemName)
		{
			BaseCollection<string> itemFields = new BaseCollection<string>();
			// Fetches the main wizard SDT again on each call, and only root entries that are
			// levels are compared.
			foreach (var item in this.GetMainWizardSDT().SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				var sdtLevel = (SDTLevel)item;
				// The match uses C# string equality, which is ordinal, so the level name must
				// agree exactly, including case.
				if (sdtLevel.Name == itemName)
				{
					foreach (var levelItem in sdtLevel.Items.Where(entry => entry is SDTItem))
					{
						var sdtItem = (SDTItem)levelItem;
						itemFields.Add(sdtItem.Name);
					}
				}
			}
			return itemFields;
		}

		#endregion Partial methods in other class file

	} 
} // namespace Artech.SELDAZO.WebPanelBuilderGen.Nodes
