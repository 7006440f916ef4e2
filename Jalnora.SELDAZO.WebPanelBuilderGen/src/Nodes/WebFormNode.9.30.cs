/*
 * Builds generated source text for a web form node that sits inside a wizard or belongs to one,
 * appending statements to a StringBuilder supplied by the caller. The load and grid-refresh
 * routines both start by splitting the wizard's main SDT in two ways. GetWizardSDTFields sorts
 * field names into plain and collection lists. GetAllReferencedSDTs sorts the SDTs that top-level
 * items refer to into plain and collection lists, with the main SDT itself first under an empty
 * name. AppendWizardSDTLoad then passes those lists to four appenders in a fixed sequence, so the
 * generated statements come out in that sequence.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using System.Xml.Serialization;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Artech.Common.Diagnostics;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The class-level attributes declare by name the controls, methods and variables this node
	// uses, each with a type or visibility value and a second name string; several method strings
	// are quoted event names or dotted control.method forms.
	[ControlDefAttribute("TableConditionalConfirm", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "TableConditionalConfirm", true)]
	[ControlDefAttribute("Confirm_Hidden_ActionsTable", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "Confirm_Hidden_ActionsTable", true)]
	[ControlDefAttribute("Section_CondConf_Dialog", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog", true)]
	[ControlDefAttribute("Section_CondConf_DialogInner", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "Section_CondConf_Dialog_Inner", true)]
	[ControlDefAttribute("ButtonConfirmYes", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmYes", true)]
	[ControlDefAttribute("ButtonConfirmNo", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "I_ButtonConfirmNo", true)]
	[MethodDefAttribute("Start", MethodType_Enum.Action, MethodVisibilityType_Enum.Internal, "Start", false)]
	[MethodDefAttribute("Refresh", MethodType_Enum.Action, MethodVisibilityType_Enum.Internal, "Refresh", false)]
	[MethodDefAttribute("StartPage", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'U_StartPage'", false)]
	[MethodDefAttribute("RefreshPage", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'U_RefreshPage'", false)]
	[MethodDefAttribute("OpenPage", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'U_OpenPage'", false)]

	[MethodDefAttribute("UserWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.External, "'U_WizardConfirm'", true)]
	[MethodDefAttribute("GlobalWizardConfirm", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "GlobalEvents.K2B_WizardConfirm", true)]
	[MethodDefAttribute("ConfirmNo", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "'ConfirmNo'", true)]
	[MethodDefAttribute("ConfirmYes", MethodType_Enum.Action, MethodVisibilityType_Enum.Private, "'ConfirmYes'", true)]
	[ControlDefAttribute("ContextHelpUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "ContextHelpUserControl", true)]
	[ControlDefAttribute("LineSeparatorUserControl", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "LineSeparatorUserControl", true)]
	[ControlDefAttribute("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "Table_LineSeparator_ContextHelp_Container", true)]
	[MethodDefAttribute("PopOverActivateComponent", MethodType_Enum.Action, MethodVisibilityType_Enum.Internal, "PopOver_UC.ActivateComponent", true)]
	[MethodDefAttribute("PopOverClearComponent", MethodType_Enum.Action, MethodVisibilityType_Enum.Internal, "PopOver_UC.ClearComponent", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinitionAttribute("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]
	[ControlDefAttribute("PopOverWebComponent", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "PopOver_WC", true)]
	[ControlDefAttribute("PopOverUserControlName", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "PopOver_UC", true)]
	[ControlDefAttribute("PopOverSection", ControlType_Enum.Custom, ControlVisibilityType_Enum.Internal, "PopOver_Section", true)]
	//--------------------------------------------------------------------
	//-- Variables
	//--------------------------------------------------------------------
	[VariableDefAttribute("HttpRequest", VariableVisibilityType_Enum.NamedInternal, "HttpRequest", false)]
	[VariableDefAttribute("Message", VariableVisibilityType_Enum.NamedInternal, "Message", false)]
	[VariableDefAttribute("TrnContext", VariableVisibilityType_Enum.NamedInternal, "TrnContext", false)]
	[VariableDefAttribute("Window", VariableVisibilityType_Enum.NamedInternal, "Window", false)]
	[VariableDefAttribute("MultiRowCurrentIndex", VariableVisibilityType_Enum.NamedExternal, "MultiRowCurrentIndex", true)]
	[VariableDefAttribute("InCollection", VariableVisibilityType_Enum.NamedExternal, "InCollection", true)]
	[VariableDefAttribute("GridStateFilterValue", VariableVisibilityType_Enum.NamedInternal, "GridStateFilterValue", true)]
	[VariableDefAttribute("ServerDateVariable", VariableVisibilityType_Enum.NamedInternal, "ServerDateVariable", true)]
	[VariableDefAttribute("GridState", VariableVisibilityType_Enum.NamedExternal, "GridState", true)]
	[VariableDefAttribute("TrnContextAtt", VariableVisibilityType_Enum.NamedInternal, "TrnContextAtt", false)]
	[VariableDefAttribute("GridStateKey", VariableVisibilityType_Enum.NamedInternal, "GridStateKey", true)]
	[VariableDefAttribute("ConfirmationRequired", VariableVisibilityType_Enum.NamedInternal, "ConfirmationRequired", true)]
	[VariableDefAttribute("ConfirmationSubId", VariableVisibilityType_Enum.NamedExternal, "ConfirmationSubId", true)]
	[VariableDefAttribute("ActivityListItem", VariableVisibilityType_Enum.NamedExternal, "ActivityListItem", true)]
	[VariableDefAttribute("ActivityList", VariableVisibilityType_Enum.NamedExternal, "ActivityList", true)]
	[VariableDefAttribute("LineSeparatorControlsList", VariableVisibilityType_Enum.NamedExternal, "LineSeparatorControlsList", true)]
	[VariableDefAttribute("LineSeparatorControlsListItem", VariableVisibilityType_Enum.NamedInternal, "LineSeparatorControlsListItem", true)]
	[VariableDefAttribute("ContextualHelpControlsListItem", VariableVisibilityType_Enum.NamedInternal, "ControlsListItem", true)]
	[VariableDefAttribute("ConfirmMessage", VariableVisibilityType_Enum.NamedInternal, "ConfirmMessage", true)]
	[VariableDefAttribute("ContextualHelpControlsList", VariableVisibilityType_Enum.NamedExternal, "ControlsList", true)]
	[VariableDefAttribute("CurrentColumn", VariableVisibilityType_Enum.NamedInternal, "CurrentColumn", true)]
	[VariableDefAttribute("AttributeName", VariableVisibilityType_Enum.NamedInternal, "AttributeName", true)]
	[VariableDefAttribute("GridColumns", VariableVisibilityType_Enum.NamedInternal, "GridColumns", true)]
	[VariableDefAttribute("PopOverSelectedUrl", VariableVisibilityType_Enum.NamedInternal, "PopOverSelectedUrl", true)]
	[VariableDefAttribute("FoundColumn", VariableVisibilityType_Enum.NamedInternal, "FoundColumn", true)]
	[VariableDefAttribute("ColumnTitle", VariableVisibilityType_Enum.NamedInternal, "ColumnTitle", true)]
	[VariableDefAttribute("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.NamedInternal, "K2BFilterValuesSDTItem_{InternalName}", true)]
	[VariableDefAttribute("MultipleFilterItem", VariableVisibilityType_Enum.NamedInternal, "MultipleFilterItem_{InternalName}", true)]
	[VariableDefAttribute("K2BFilterValuesSDT", VariableVisibilityType_Enum.NamedInternal, "K2BFilterValuesSDT_{InternalName}", true)]
	[VariableDefAttribute("SelectedByDefault", VariableVisibilityType_Enum.NamedInternal, "GridColumnSelectedByDefault", true)]
	[VariableDefAttribute("GridColumn", VariableVisibilityType_Enum.NamedInternal, "GridColumn", true)]
	[VariableDefAttribute("ServerNowVariable", VariableVisibilityType_Enum.NamedInternal, "ServerNowVariable", true)]
	[VariableDefAttribute("WizardItemInCollection", VariableVisibilityType_Enum.NamedInternal, "WizardItemInCollection", true)]
	[VariableDefAttribute("WizardMainSDT", VariableVisibilityType_Enum.NamedInternal, "WizardMainSDT", true)]
	[VariableDefAttribute("WizardData", VariableVisibilityType_Enum.NamedInternal, "WizardData", true)]
	[VariableDefAttribute("StepCompleted", VariableVisibilityType_Enum.NamedInternal, "WizardStepCompleted", true)]
	[VariableDefAttribute("PopOverControlsSDT", VariableVisibilityType_Enum.NamedInternal, "PopOverControls", true)]
	[VariableDefAttribute("PopOverControlsSDTItem", VariableVisibilityType_Enum.NamedInternal, "PopOverControlsItem", true)]
	[VariableDefAttribute("ActivityLogProperty")]
	[VariableDefAttribute("WizardItemIndex", VariableVisibilityType_Enum.NamedInternal, "WizardItemIndex", true)]
	[VariableDefAttribute("ActivityLogProperties")]
	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Resolves the name of the wizard SDT variable. A node inside a wizard uses its own
		// WizardMainSDT. Otherwise it uses the WizardSDT of the wizard main node, if one is found.
		// It returns null when neither applies, so callers must handle null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetWizardSDTVariableName()
		{
			// Being inside a wizard takes priority over looking up a wizard main node.
			if (IsInsideWizard())
				return WizardMainSDT;

			if (GetWizardMainNode() != null)
				return GetWizardMainNode().WizardSDT;

			return null;
		}

		// Emits the step's start statement, which reads the wizard data JSON into the main wizard
		// SDT variable; nothing is appended outside a wizard.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendWizardStepStartCode(StringBuilder sb)
		{
			if (IsInsideWizard())
			{
				// With WizardMainSDT = "WizSDT" and WizardData = "Data" this appends
				// &WizSDT.FromJSon(&Data); no line break is added, so the caller handles
				// separation.
				sb.Append("&" + WizardMainSDT + ".FromJSon(&" + WizardData + ")");
			}
		}

		// Emits the statements that copy the wizard SDT content into the form's variables and
		// grids.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendWizardSDTLoad(StringBuilder sb)
		{
			// The four lists start empty on every call, so nothing carries over between calls; the
			// collectors below fill them.
			BaseCollection<String> collectionFields = new BaseCollection<String>();
			BaseCollection<String> plainFields = new BaseCollection<String>();

			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> plainReferencesSDT = new BaseCollection<ReferencedSDT>();

			// Both collectors must run before any appender, since every appender reads these
			// lists.
			GetWizardSDTFields(plainFields, collectionFields);

			GetAllReferencedSDTs(plainReferencesSDT, collectionSDTReferences);

			// The appenders run in this order, so plain variables come first in the generated text
			// and grid loading comes last; reordering these calls reorders the output.
			AppendPlainVariablesWizardSDTLoad(sb, plainFields);
			AppendPlainAttributesSDTWizardSDTLoad(sb, plainReferencesSDT);
			// Layout variables receive both the plain field names and the plain SDT references.
			AppendPlainLayoutVariablesWizardSDTLoad(sb, plainFields, plainReferencesSDT);
			AppendGridsVariablesWizardSDTLoad(sb, collectionFields, collectionSDTReferences);
		}

		// Emits a Refresh() call for each grid of the form whose internal name is one of the
		// wizard SDT's collection fields. For example, a grid named Lines gives Lines.Refresh()
		// when Lines is such a field.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendRelatedGridRefreshInWizard(StringBuilder sb)
		{
			// The lists are rebuilt the same way as in AppendWizardSDTLoad, but only
			// collectionFields decides which grids refresh.
			BaseCollection<String> collectionFields = new BaseCollection<String>();
			BaseCollection<String> plainFields = new BaseCollection<String>();

			BaseCollection<ReferencedSDT> collectionSDTReferences = new BaseCollection<ReferencedSDT>();
			BaseCollection<ReferencedSDT> plainReferencesSDT = new BaseCollection<ReferencedSDT>();

			GetWizardSDTFields(plainFields, collectionFields);

			GetAllReferencedSDTs(plainReferencesSDT, collectionSDTReferences);

			foreach (BaseGridNode grid in SelectGrids())
			{
				// Matching is by exact name of the grid's InternalName against the collected field
				// names; grids with no match are left out.
				if (collectionFields.Contains(grid.InternalName))
					sb.Append(grid.InternalName + ".Refresh()");
			}
		}

		// Sorts the SDTs reachable from the top-level items of the main wizard SDT into the two
		// supplied lists. It returns the plain list, which is the same instance that was passed
		// in.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseCollection<ReferencedSDT> GetAllReferencedSDTs(BaseCollection<ReferencedSDT> plainSDTReferences, BaseCollection<ReferencedSDT> collectionSDTReferences)
		{
			SDT mainSDT = GetMainWizardSDT();
			// The main SDT is always the first plain entry, keyed by an empty name, while each
			// referenced SDT is keyed by the name of the item that points to it.
			plainSDTReferences.Add(new ReferencedSDT("", mainSDT));

			// Only direct SDTItem children of the root are examined; levels and deeper items are
			// not visited.
			foreach (SDTItem sdtItem in mainSDT.Parts.Get<SDTStructurePart>().Root.Items.Where(item => item is SDTItem))
			{
				// Items that are collections themselves, or are not of SDT type, are skipped.
				if (!sdtItem.IsCollection && sdtItem.Type == eDBType.GX_SDT)
				{
					SDT referencedSDT = CommonHelpers.GetReferencedSDTFromSDTItem(sdtItem, FormDesignerPart.Model);
					// An item whose referenced SDT cannot be resolved is dropped without notice.
					if (referencedSDT != null)
					{
						// The split follows the referenced SDT's own root. Item Customer, pointing
						// to an SDT with a non-collection root, goes to the plain list as
						// (Customer, sdt). Item Lines, pointing to an SDT whose root is a
						// collection, goes to the collection list.
						if (!referencedSDT.SDTStructure.Root.IsCollection)
							plainSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSDT));
						else
							collectionSDTReferences.Add(new ReferencedSDT(sdtItem.Name, referencedSDT));
					}
				}
			}

			return plainSDTReferences;
		}

		// Routes each grid of the form to at most one loader. SDT grids always go to the SDT-based
		// loader, along with the collection SDT references. Other grids go to the
		// attribute/variable loader only when their internal name is a collection field. All other
		// grids generate nothing.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendGridsVariablesWizardSDTLoad(StringBuilder sb, BaseCollection<String> collectionFields, BaseCollection<ReferencedSDT> referenceCollectionSDT)
		{
			foreach (BaseGridNode grid in SelectGrids())
			{
				if (grid.GridType == BaseGridNode.GridType_Enum.SDTGrid)
					AppendGridsBasedOnSDTWizardSDTLoad(sb, grid, referenceCollectionSDT);
				else if (collectionFields.Contains(grid.InternalName))
					AppendGridsAttVarsWizardSDTLoad(sb, grid, collectionFields);
			}
		}

		// Lists the names of the SDTItem children of the top-level level named itemName in the
		// main wizard SDT. Nested levels inside that level are not included. The result is empty
		// when no level has that name, and items of every level matching the name are added.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private BaseCollection<String> GetSDTLevelItems(String itemName)
		{
			BaseCollection<String> SDTLevelItems = new BaseCollection<String>();

			foreach (SDTLevel sdtLevel in GetMainWizardSDT().SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				// The comparison uses String ==, so it is exact and case sensitive.
				if (sdtLevel.Name == itemName)
				{
					foreach (SDTItem SdtLevelItem in sdtLevel.Items.Where(item => item is SDTItem))
					{
						SDTLevelItems.Add(SdtLevelItem.Name);
					}
				}
			}

			return SDTLevelItems;
		}

		// Returns the idCollectionItemName property of the first top-level level of mainSDT named
		// itemName. Unlike GetSDTLevelItems, it works on the SDT passed in rather than on the main
		// wizard SDT.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetSDTLevelDefinition(SDT mainSDT, String itemName)
		{
			foreach (SDTLevel sdtLevel in mainSDT.SDTStructure.Root.Items.Where(item => item is SDTLevel))
			{
				if (sdtLevel.Name == itemName)
					return sdtLevel.GetPropertyValue<string>("idCollectionItemName");
			}

			// String.Empty, not null, is the result when no level has that name.
			return String.Empty;
		}

		// Decides whether selection initialization code is generated for a grid. All four
		// conditions must hold: the grid is not SDT based, its internal name is a collection
		// field, the grid asks for new row selection, and each selected key item is fully present
		// in the collection fields.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool ShouldGenerateSelectionInitialization(BaseGridNode baseGridNode, BaseCollection<String> collectionFields)

		{
			// The conditions are checked in order and stop at the first false one, so
			// GetSelectedKeyItems is read only for grids that passed the earlier checks. A grid
			// with no selected key items passes the last test, since All over an empty sequence is
			// true.
			return baseGridNode.GridType != BaseGridNode.GridType_Enum.SDTGrid
				&& collectionFields.Contains(baseGridNode.InternalName)
				&& baseGridNode.ShouldGenerateNewRowSelection()
				&& baseGridNode.GetSelectedKeyItems().All(gridItem =>
				{
					// Both names must be present. For example, key item CustomerId with task
					// output CustomerIdOut passes only when both CustomerId and CustomerIdOut are
					// collection fields.
					return collectionFields.Contains(gridItem.Name) && collectionFields.Contains(gridItem.TaskOutputInternalName);
				});
		}
	}
}
