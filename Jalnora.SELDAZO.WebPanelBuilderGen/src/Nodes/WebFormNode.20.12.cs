/*
 * Declares, through attributes on the partial WebFormNode class, the events, subroutines, controls
 * and variables that the generated web form exposes. It also implements the root node's generation
 * entry point and its capability queries. AppendComplex writes the object's sections into one
 * shared StringBuilder in a fixed order: code header, object declaration, location links, events
 * and design. The private flags scan descendant grid nodes through ForEachNodeOfType and
 * AnyChildNodeOfType, so generation steps can decide whether to emit grid-related declarations.
 * Command sets, property visibility and default values are delegated to the node's Generator,
 * passing this node in.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.XPath;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Rules;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Serialization;
using Artech.Genexus.Common.Nodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers.Wizard;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("WebForm", false, "LanviRa.Resources.Icons, WebPanel", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, CaptionProperties = "Title")]

	#region Methods
	[MethodDef("Start", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Start", false)]
	[MethodDef("Refresh", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "Refresh", false)]
	[MethodDef("StartPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_StartPage'", false)]
	[MethodDef("RefreshPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_RefreshPage'", false)]
	[MethodDef("OpenPage", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_OpenPage'", false)]
	[MethodDef("ConfirmYes", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmYes'")]
	[MethodDef("ConfirmNo", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ConfirmNo'")]
	[MethodDef("UserWizardConfirm", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Protected, "'U_WizardConfirm'")]
	[MethodDef("GlobalWizardConfirm", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "GlobalEvents.K2B_WizardConfirm")]
	[MethodDef("PopOverActivateComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ActivateComponent")]
	[MethodDef("PopOverClearComponent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "PopOver_UC.ClearComponent")]
	#endregion

	#region $ Controls
	[ControlDef("PopOverUserControlName", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"PopOver_UC")]
	[ControlDef("PopOverSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public,"PopOver_Section")]
	[ControlDef("ButtonConfirmYes", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmYes")]
	[ControlDef("ButtonConfirmNo", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "I_ButtonConfirmNo")]	
	[ControlDef("Section_CondConf_Dialog", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog")]
	[ControlDef("TableConditionalConfirm", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TableConditionalConfirm")]
	[ControlDef("Confirm_Hidden_ActionsTable", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Confirm_Hidden_ActionsTable")]
	[ControlDef("Section_CondConf_DialogInner", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Section_CondConf_Dialog_Inner")]
	[ControlDef("PopOverWebComponent", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "PopOver_WC")]

	[ControlDef("ContextHelpUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "ContextHelpUserControl")]
	[ControlDef("Table_LineSeparator_ContextHelp_Container", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_LineSeparator_ContextHelp_Container")]
	[ControlDef("LineSeparatorUserControl", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "LineSeparatorUserControl")]

	#endregion

	#region Variables
	[VariableDef("ServerDateVariable", VariableVisibilityType_Enum.Private, "ServerDateVariable")]
	[VariableDef("ServerNowVariable", VariableVisibilityType_Enum.Private, "ServerNowVariable")]
	[VariableDef("TrnContext", VariableVisibilityType_Enum.Private, "TrnContext", false)]
	[VariableDef("TrnContextAtt", VariableVisibilityType_Enum.Private, "TrnContextAtt", false)]
	[VariableDef("Window", VariableVisibilityType_Enum.Private, "Window", false)]
	[VariableDef("CurrentColumn", VariableVisibilityType_Enum.Private, "CurrentColumn")]
	[VariableDef("AttributeName", VariableVisibilityType_Enum.Private, "AttributeName")]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns")]
	[VariableDef("PopOverSelectedUrl", VariableVisibilityType_Enum.Private, "PopOverSelectedUrl")]
	[VariableDef("FoundColumn", VariableVisibilityType_Enum.Private, "FoundColumn")]
	[VariableDef("ColumnTitle", VariableVisibilityType_Enum.Private, "ColumnTitle")]
	[VariableDef("K2BFilterValuesSDTItem", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDTItem_{InternalName}")]
	[VariableDef("MultipleFilterItem", VariableVisibilityType_Enum.Private, "MultipleFilterItem_{InternalName}")]
	[VariableDef("K2BFilterValuesSDT", VariableVisibilityType_Enum.Private, "K2BFilterValuesSDT_{InternalName}")]
	[VariableDef("SelectedByDefault", VariableVisibilityType_Enum.Private, "GridColumnSelectedByDefault")]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn")]
	[VariableDef("GridStateFilterValue", VariableVisibilityType_Enum.Private, "GridStateFilterValue")]
	[VariableDef("ConfirmationRequired", VariableVisibilityType_Enum.Private, "ConfirmationRequired")]
	[VariableDef("HttpRequest", VariableVisibilityType_Enum.Private, "HttpRequest", false)]
	[VariableDef("GridState", VariableVisibilityType_Enum.Public, "GridState")]
	[VariableDef("GridStateKey", VariableVisibilityType_Enum.Private, "GridStateKey")]
	[VariableDef("ConfirmationSubId", VariableVisibilityType_Enum.Public, "ConfirmationSubId")]
	[VariableDef("ActivityListItem", VariableVisibilityType_Enum.Public, "ActivityListItem")]
	[VariableDef("WizardItemInCollection", VariableVisibilityType_Enum.Private, "WizardItemInCollection")]
	[VariableDef("ActivityList", VariableVisibilityType_Enum.Public, "ActivityList")]
	[VariableDef("LineSeparatorControlsList", VariableVisibilityType_Enum.Public, "LineSeparatorControlsList")]
	[VariableDef("LineSeparatorControlsListItem", VariableVisibilityType_Enum.Private, "LineSeparatorControlsListItem")]
	[VariableDef("ContextualHelpControlsListItem", VariableVisibilityType_Enum.Private, "ControlsListItem")]
	[VariableDef("ConfirmMessage", VariableVisibilityType_Enum.Private, "ConfirmMessage")]
	[VariableDef("ContextualHelpControlsList", VariableVisibilityType_Enum.Public, "ControlsList")]
	[VariableDef("Message", VariableVisibilityType_Enum.Private, "Message", false)]
	[VariableDef("MultiRowCurrentIndex", VariableVisibilityType_Enum.Public, "MultiRowCurrentIndex")]
	[VariableDef("InCollection", VariableVisibilityType_Enum.Public, "InCollection")]
	[VariableDef("WizardData", VariableVisibilityType_Enum.Private, "WizardData")]
	[VariableDef("StepCompleted", VariableVisibilityType_Enum.Private, "WizardStepCompleted")]
	[VariableDef("PopOverControlsSDT", VariableVisibilityType_Enum.Private, "PopOverControls")]
	[VariableDef("PopOverControlsSDTItem", VariableVisibilityType_Enum.Private, "PopOverControlsItem")]
	[VariableDef("ActivityLogProperty")]
	[VariableDef("ActivityLogProperties")]
	[VariableDef("WizardMainSDT", VariableVisibilityType_Enum.Private, "WizardMainSDT")]
	[VariableDef("WizardItemIndex", VariableVisibilityType_Enum.Private, "WizardItemIndex")]
	#endregion

	public partial class WebFormNode : BaseDesignerRootNode, IVariablesGenerator, IMethodsGenerator, IWebFormGenerator, IRulesGenerator, Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, INodeGetDefaultValue, IAbstractWebFormGenerator, ISelectWebFormGenerator, INodeIsVisibleProperty, ILanviRaPreview, IHTMLFormProcessor, IDynamicVariablesGenerator, IPopOverGenerator
	{
		// Always true, so this root node is included whenever the designer serializes nodes.
		public override bool Serializable
		{
			get
			{
				return true;
			}
		}

		// Builds the whole generated object into sb. Each Append step writes a section that later
		// parsing of the text expects in this position, so reordering the calls changes the output
		// layout.
		public void AppendComplex(StringBuilder sb)
		{
			this.AppendHiddenReserved(sb);
			// AppendCode serializes the first WebCodeNode child without checking for one, so a
			// WebCodeNode child is expected to be present when generation runs.
			this.AppendCode(sb);
			this.AppendObject(sb);
			this.AppendLocationCode(sb);
			this.AppendEvents(sb);
			// The design section comes last. It holds the "form:" header, the control declarations
			// and the layout markup built in the design part of this class.
			this.AppendDesign(sb);
			// Set only after every section has been appended. If any step throws, this call leaves
			// the flag untouched.
			this.WasCompletelyGenerated = true;
		}

		// The default is given as the string "false" for the designer's property grid; the
		// property itself is a plain auto-property with no generation logic here.
		[DefaultValue("false")]
		public bool AutoRefresh { set; get; }

		private bool CreateLocalRecordsForBCs
		{
			get 
			{				
					// No separate setting exists; whether local records are created for BCs
					// follows IsExtensionAPI exactly.
					return this.IsExtensionAPI;									
			}
		}

		// Walks the grid descendants until one reports ShouldGenerateMultipleFilterControl. The
		// result latches to true on the first matching grid, and the callback then returns false,
		// while non-matching grids return true so the walk goes on. With three grids where only
		// the second matches, result ends true after the second visit. With no grids it stays
		// false.
		private bool CreateMultipleFilterDeclarationForGrids
		{
			get
			{
				bool result = false;
				ForEachNodeOfType<BaseGridNode>(grid=>
				{
					if (grid.ShouldGenerateMultipleFilterControl)
					{
						result = true;
						return false;
					}
					return true;
				});
				return result;
			}
		}

		private bool HasNestedSDTGrids()
		{
			// Count() walks every matching grid just to test for a non-empty sequence.
			// NestedSDTGrids is rebuilt on each read, so each call repeats the subtree search.
			return (NestedSDTGrids.Count() > 0);
		}

		private bool HasPreviousValueFilters()
		{
			// True when any nested SDT grid exists, or when any grid needs previous-value filters
			// in the global refresh. The nested check runs first and short-circuits the grid scan
			// when it already holds.
			return NestedSDTGrids.Count() > 0 || this.AnyChildNodeOfType<BaseGridNode>(grid => grid.ShouldGeneratePreviousValueFiltersInGlobalRefresh());
		}

		// Writes one shared comment line, then gives every grid the chance to append its
		// previous-value filter code. The callback always returns true, so no grid is skipped.
		private void GeneratePreviousValueFilters(StringBuilder sb)
		{
			this.AppendComment(sb, "Grid %N controls.", new LanguageAPI.UDM.VariablesCodeCatalog.ImplementationPieceRef(590).ToString());			
			ForEachNodeOfType<BaseGridNode>(grid => 
			{
				grid.GridRefreshPreviousValueFilters(sb);
				return true;
			});
		}

		// An alias with the same result as CreateMultipleFilterDeclarationForGrids. Each read
		// walks the grids again, since nothing is cached.
		private bool HasGridWithMultipleFilter
		{
			get
			{
				return CreateMultipleFilterDeclarationForGrids;
			}
		}

		private bool HasFilterSummary
		{
			get
			{
				// True as soon as any grid descendant reports that it should generate a filter
				// summary.
				return AnyChildNodeOfType<BaseGridNode>(grid => grid.ShouldGenerateFilterSummary());
			}
		}

		private bool HasPreviousValueFilteredGrids
		{
			get
			{
				// Gives the same answer as HasPreviousValueFilters, but scans the grids before
				// checking nested SDT grids.
				var anyGrid = AnyChildNodeOfType<BaseGridNode>(grid => grid.ShouldGeneratePreviousValueFiltersInGlobalRefresh());
				return anyGrid || (NestedSDTGrids.Count() > 0);
			}
		}

		private bool HasAnyCheckAllControlInProcedure
		{
			get
			{
				// True when any grid descendant needs the new check-all control code.
				return AnyChildNodeOfType<BaseGridNode>(grid => grid.ShouldGenerateNewCheckAll());
			}
		}

		private bool HasAnyPersistedCheckAllControl
		{
			get
			{
				// With no prefetching, nothing is persisted, so this returns false even if some
				// grid has PersistSelectedRows set. For example, PrefetchingType None and one grid
				// persisting rows gives false; any other prefetching type with that grid gives
				// true.
				if (PrefetchingType == Common.Entities.PrefetchingObjectType.None)			
					return false;			
				return AnyChildNodeOfType<BaseGridNode>(grid => grid.PersistSelectedRows);
			}
		}

		// Emits the shared comment line, then lets every grid append its refresh-variable updates
		// for the no-persistence case. The callback returns true for each grid, so all grids are
		// visited.
		private void GeneratePersistedCheckAllControls(StringBuilder sb)
		{
			this.AppendComment(sb, "Grid %N controls.", new LanguageAPI.UDM.VariablesCodeCatalog.ImplementationPieceRef(590).ToString());
			ForEachNodeOfType<BaseGridNode>(grid =>
			{
				grid.UpdateGridRefreshVariablesWhenNoPersistence(sb);
				return true;
			});
		}

		private void AppendHiddenReserved(StringBuilder sb)
		{
		}
		#region IRulesGenerator
		// Rules are allowed only when a RulesNode child exists and holds at least one RuleNode
		// applicable to the runtime type of this node's generator. Children that are not RuleNode
		// are ignored. An empty or missing rules node gives false. The loop returns on the first
		// applicable rule.
		public bool AllowRules
		{
			get
			{
				RulesNode rulesNode = FindFirstChildNodeOfType<RulesNode>();
				if (rulesNode == null)
					return false;
				foreach (BaseDesignerNode child in rulesNode.Children)
				{
					RuleNode rayNode = child as RuleNode;
					if (rayNode != null && GeneratorHelpers.IsRuleApplicableForGeneratorType(rayNode, this.Generator.GetType()))
						return true;
				}
				return false;
			}
		}
		#endregion

		#region IGetCommands Members

		public CommandSet GetCommands()
		{
			// The command set comes entirely from the generator, which receives this node as
			// context.
			return this.Generator.GetCommands(this);
		}
		#endregion

		#region INodeIsVisibleProperty Members
		public override bool IsVisibleProperty(PropertyDescriptor pd)
		{
			// Visibility of every property is decided by the generator for this node.
			return this.Generator.IsVisibleProperty(this, pd);
		}
		#endregion

		#region INodeGetDefaultValue Members

		public object GetPropertyDefaultValue(object obj, string propName)
		{
			// Default values are resolved by the generator, passing along both this node and the
			// object whose property is queried.
			return Generator.GetPropertyDefaultValue(this, obj, propName);
		}
		#endregion

		#region IAbstractWebFormGenerator Members

		public bool GenerateAllLevels
		{
			get
			{
				// Fixed to false for this node type.
				return false;
			}
		}

		#endregion

		#region ISelectWebFormGenerator Members

		// A plain flag with no logic in this class; whatever sets it controls what it reports.
		public bool SelectCompleted
		{
			get;
			set;
		}

		#endregion

		#region ILanviRaPreview Members

		public int ToolboxBitmapImageIndex
		{
			get
			{
				// A fixed index into the toolbox image list.
				return 430;
			}
		}

		#endregion

	}
}
