/*
 * Generates the web-panel code for one grid node. It decides which child attributes and variables
 * become columns and builds the row CSS class expressions, including conditional themes. It also
 * supplies image path prefixes for blob attributes and exposes grid facts through the IGrid,
 * IStandardActionsSecurity and IVariablesGenerator interfaces. GenerateCodeInternal attaches
 * generationCompleted to CodeGenerationCompleted before base generation runs. That handler then
 * writes several kinds of code into the node's event, development and variable buffers:
 * collection-processing code, hide-condition code, BPM hooks, grid variable sections,
 * order-by/ajax code and OnLineActivate code. Most interface members are explicit one-line
 * forwards to class members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utilities;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects.Guid;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.K2BXUtils;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.UserControls;
using Jalnora.SELDAZO.Source;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Displays a grid with all of its attributes and variables.
	/// </summary>
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(global::LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name",
		CaptionProperties = "InternalName", ManagesChildrenSet = true)]
	[ControlDef("OrderByUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "OrderByUC_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SwitchToGridView", MethodType_Enum.ObjectEvent, MethodVisibilityType_Enum.Regular, "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("GridTotalsUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "GridTotalsUC_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "SELDAZOSelectColumns{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last,
		"FreezeColumnTitlesContainer_{InternalName}", false)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Last, "GridOrders_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "ImportFromCsvControl_{InternalName}", false)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "ColumnFilterSections_{InternalName}", false)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Last, "GridTotal_{InternalName}", true)]
	[ControlDef("ExportControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "Export_{InternalName}", false)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Last, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Last, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Last, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Last, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Last, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Last, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Last, "GridColumns_{InternalName}", true)]
	[ControlDef("OverflowMenuUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "OverflowMenuUC_{InternalName}", false)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "ExportToCsv_{InternalName}", false)]
	[ControlDef("GridFiltersUC", ControlType_Enum.UserControl, ControlVisibilityType_Enum.Last, "GridFiltersUC_{InternalName}", false)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ApplyGridConfiguration", MethodType_Enum.PrivateMethod, MethodVisibilityType_Enum.Last, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.PrivateMethod, MethodVisibilityType_Enum.Last, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("HideShowColumns", MethodType_Enum.PrivateMethod, MethodVisibilityType_Enum.Last, "'E_HideShowColumns({InternalName})'", true)]
	[ObjectDesigner.Generator.VariableDef("GridOrder", VariableVisibilityType_Enum.Last, "GridOrder_{InternalName}", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateEvent", MethodType_Enum.ObjectEvent, MethodVisibilityType_Enum.Last, "{InternalName}.OnLineActivate", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OnLineActivateSubroutine", MethodType_Enum.PrivateMethod, MethodVisibilityType_Enum.First, "'U_OnLineActivate({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportEvent", MethodType_Enum.ObjectEvent, MethodVisibilityType_Enum.Last, "'Export_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ExportToCsvEvent", MethodType_Enum.ObjectEvent, MethodVisibilityType_Enum.Last, "'ExportToCsv_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("ImportFromCsv", MethodType_Enum.ObjectEvent, MethodVisibilityType_Enum.Last, "'ImportFromCsv_{InternalName}'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("SelectColumns", MethodType_Enum.ObjectEvent, MethodVisibilityType_Enum.Last, "'E_SelectColumns({InternalName})'", true)]
	[Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("OrderByUCClick", MethodType_Enum.ObjectEvent, MethodVisibilityType_Enum.Last, "OrderByUC_{InternalName}.OrderByChanged", true)]
	public partial class GridNode : BaseGridNode, IVariablesGenerator, Jalnora.SELDAZO.Common.IGrid, IStandardActionsSecurity, IGenerateObject
	{
		// Lazily filled: the first read with no value stored caches the common default maximum
		// pagination size, and a value set earlier is returned unchanged.
		public int MaxPageSize
		{
			get
			{
				if (_MaxPageSize == null)
					_MaxPageSize = (int)global::Jalnora.SELDAZO.Common.Grid.DefaultMaximumPaginationSize;

				return _MaxPageSize.Value;
			}
			set => _MaxPageSize = value;
		}

		// Created on first access and cached in _SpecificFinder, so later calls return the same
		// finder.
		public virtual GenerationObjectSpecificFinder SpecificFinder => _SpecificFinder ?? (_SpecificFinder = new GenerationObjectSpecificFinder(this));

		// CreateInstance is called on every access; nothing is cached by this property.
		GeneratorNodeSettings<WebPanelDesignerSettings> WebSettings => GeneratorSettings.CreateInstance<WebPanelDesignerSettings>(this);
		// Null whenever WebPanel is not a MasterPageNode.
		MasterPageNode MasterPage => WebPanel as MasterPageNode;

		// The returned helper always comes from FindOfType. When the parent is not a
		// WebFormGeneratorHelper, a new helper is also built from WebPanel and stored in _helper
		// before that lookup.
		public WebFormGeneratorHelper WebPanelHelper
		{
			get
			{
				if (!(this.ParentNode is WebFormGeneratorHelper))
				{
					_helper = new WebFormGeneratorHelper(WebPanel);
				}
				return this.FindOfType<WebFormGeneratorHelper>();
			}
		}


		// True if any generated collection processing has conditional visibility, if the
		// panel-level OnChangeOrder setting is non-blank, or if any IGridItem child has a
		// non-blank OnChangeOrder. generationCompleted uses it to decide whether order-by/ajax
		// code is emitted.
		public bool HasChangeOrderCode
		{
			get
			{

				return CollectionProcessingObjects.Any(x => x.ShouldBeGenerated
														&& x.HasConditionalVisibility())
									|| (!string.IsNullOrWhiteSpace(this.WebSettings.Current.OnChangeOrder) ||
									ChildNodes.OfType<IGridItem>()
									.Any(n => (string.IsNullOrWhiteSpace(n.OnChangeOrder) == false)));

			}

		}
		// Same shape as HasChangeOrderCode, but it checks each IGridItem child's OnRow code and
		// ignores the panel settings.
		public bool HasOnRowEvent
		{
			get
			{
				return CollectionProcessingObjects.Any(x => x.ShouldBeGenerated && x.HasConditionalVisibility())
									|| ChildNodes.OfType<IGridItem>()
											  .Any(n => (string.IsNullOrWhiteSpace(n.OnRow) == false));
			}
		}

		// Counts only direct FiltersNode children, and is false when ChildNodes is null; IGrid
		// exposes it as HasContextFilters.
		public bool HasChildFilters
		{
			get
			{
				return this.ChildNodes != null && this.ChildNodes.Get<Node>().Any(x => x is FiltersNode);
			}
		}


		public bool HasPredictabilityProcessingObject
		{
			get
			{
				return CollectionProcessingObjects.Any(x => x.ShouldBeGenerated && x.HasConditionalVisibility());
			}
		}

		// Yields only CollectionProcessingGenerator children that are to be generated and have
		// conditional visibility.
		IEnumerable<CollectionProcessingGenerator> CollectionProcessingObjects
		{
			get
			{
				return this.ChildNodes.Get<CollectionProcessingGenerator>().Where(x => x.ShouldBeGenerated && x.HasConditionalVisibility());

			}

		}

		// Example: internal name "Grid1" gives "ctx_grid1"; the prefix is lower-cased together
		// with the name.
		static string GridContextVariableName(string internalName)
		{
			return ("ctx_" + internalName).ToLowerInvariant();
		}

		// Uses the parent ObjectInstanceNode's current part when one is set, otherwise falls back
		// to SourcePart.Declarations.
		public SourcePart GetCurrentPartToGenerate
		{
			get
			{
				if (this.ParentNode is ObjectInstanceNode && ((ObjectInstanceNode)this.ParentNode).CurrentPartToGenerate != null)
					return ((ObjectInstanceNode)this.ParentNode).CurrentPartToGenerate.Value;

				return SourcePart.Declarations;
			}
		}


		// A null theme list is treated the same as an empty one.
		private bool HasConditionalThemeCssClasses()
		{

			if (Settings.ConditionalThemeList == null)
				return false;

			return this.Settings.ConditionalThemeList.Any();

		}

		// Example: Condition "&x>0" with ClassName "Red" gives "if(&x>0,'Red','')"; an empty
		// condition returns "Red" unquoted.
		private string ConditionalThemeCssClass(ConditionalThemeClass cssClass)
		{
			if (String.IsNullOrEmpty(cssClass.Condition)) return cssClass.ClassName;

			return "if(" + cssClass.Condition + ",'" + cssClass.ClassName + "','')";
		}

		// The first entry is always ActualCssRowClass, followed by one entry per conditional theme
		// in list order. Unconditional themes appear as bare class names.
		public List<string> CssGridFieldClasses()
		{
			if (!HasConditionalThemeCssClasses())
				return new List<string> {
						ActualCssRowClass
					};
			else
			{
				List<string> result = new List<string>{
				ActualCssRowClass
				};
				result.AddRange(from x in Settings.ConditionalThemeList
								select ConditionalThemeCssClass(x));
				return result;
			}

		}

		bool IGrid.HasConditionalThemeCssClasses()
		{
			return HasConditionalThemeCssClasses();
		}

		// Example: row class "Row" plus theme "Bold" with no condition yields "Row, Bold".
		string IGrid.CssGridFieldClasses()
		{
			return string.Join(", ", CssGridFieldClasses());
		}

		// Appends exactly one assignment to varPrefix + "GXV1". With no themes it assigns the
		// quoted row class. Otherwise the parts are joined with +' '+ so the generated expression
		// concatenates them with spaces. Unconditional classes are quoted through AsCharLiteral,
		// while conditional ones use the if(...) form from ConditionalThemeCssClass.
		void IGrid.AppendConditionalThemeCssClasses(StringBuilder sb, string varPrefix)
		{
			if (!HasConditionalThemeCssClasses())
				sb.AppendLine(varPrefix + "GXV1 = " + StringHelper.AsCharLiteral(ActualCssRowClass));
			else
			{
				var classes = new List<string> { StringHelper.AsCharLiteral(ActualCssRowClass) };
				classes.AddRange(from x in Settings.ConditionalThemeList
								 select String.IsNullOrEmpty(x.Condition) ? StringHelper.AsCharLiteral(x.ClassName) : ConditionalThemeCssClass(x));

				var classStr = String.Join("+' '+", classes);

				sb.AppendLine(varPrefix + "GXV1 = " + classStr);

			}
		}



		// After the base check, a hidden attribute survives only if it allows runtime column
		// selection and the grid setting EnableAllowRuntimeColumnSelectionAtt is on. Any attribute
		// whose MoveToOverflowMenu is "Never" is dropped when the overflow menu is used. Example:
		// Visible false, AllowRuntimeColumnSelection true and the setting off gives false.
		protected override bool EvalAttributeToGenerate(AttributeNode att)
		{
			bool eval = base.EvalAttributeToGenerate(att);

			eval = eval && (att.Visible || (att.AllowRuntimeColumnSelection && Settings.EnableAllowRuntimeColumnSelectionAtt));

			eval = eval && !(att.MoveToOverflowMenu == "Never" && Settings.UseOverflowMenu);

			eval = eval && (att.Visible || (att.AllowRuntimeColumnSelection));

			return eval;
		}

		// Returns the base result unchanged.
		protected override bool BeforeEvalAttributeToGenerate(AttributeNode att)
		{
			bool eval = base.BeforeEvalAttributeToGenerate(att);

			return eval;
		}

		// A hidden variable is generated only when it reuses an existing variable and allows
		// runtime column selection. The overflow-menu "Never" rule is the same as for attributes.
		protected override bool EvalVariableToGenerate(VariableNode var)
		{
			bool eval = base.EvalVariableToGenerate(var);

			eval = eval && (var.Visible
								|| ((var.ShouldUseExistingVariable() && var.AllowRuntimeColumnSelection)));

			eval = eval && !(var.MoveToOverflowMenu == "Never" && Settings.UseOverflowMenu);

			return eval;
		}

		// SDT variables get only the overflow-menu rule; visibility is not checked here.
		protected override bool EvalSDTVariableToGenerate(SDTVariableNode var)
		{
			bool eval = base.EvalSDTVariableToGenerate(var);

			eval = eval && !(var.MoveToOverflowMenu == "Never" && Settings.UseOverflowMenu);

			return eval;
		}

		protected override void InitializeState(AbstractWebFormNode webForm)
		{
			base.InitializeState(webForm);

		}

		// Keeps the text before the first '(' or '<'. Example: "Load(&a)" gives "Load" and
		// "List<Item>" gives "List". A name with neither character is returned whole, and a name
		// starting with '(' gives an empty string.
		protected override string SetRuleName(string methodName)
		{
			return methodName.Split(new[] { '(', '<' }).FirstOrDefault();
		}


		// Adds a numeric open parameter "Upd.RowCount", described as "Row count", after the base
		// parameters are set up.
		protected override void InitializeParameters()
		{
			base.InitializeParameters();

			Parameter rowCountVariable = new Parameter("Upd.RowCount", Parameter.TYPE_NUMBER);
			this.AddOpenParameter(rowCountVariable, "Row count");
		}
		// The handler is attached before base generation runs, so it is in place if the event
		// fires during that call. Each call adds another subscription.
		protected override void GenerateCodeInternal(GenerationContext context)
		{

			this.CodeGenerationCompleted += generationCompleted;

			base.GenerateCodeInternal(context);

		}

		// True only when the direct parent is a WebPanelNode with extended print block settings.
		bool isChildOfPanelSettings()
		{
			var parent = this.ParentNode as WebPanelNode;

			if (parent == null)
				return false;

			return parent.HasExtendedPrintBlockSettings;
		}

		// Runs once code generation completes and emits the grid's remaining code in a fixed
		// order. The order is panel-extend code, collection processing, BPM hooks, variable
		// sections, order-by/ajax code, then OnLineActivate.
		private void generationCompleted(object sender, GenerateCompleteEventArgs e)
		{

			// Panel-extend code is added only when the grid is not inside an IPanelContainer and
			// the parent panel has extended print block settings. AppendCodeIfNotExist keeps it
			// from being added twice.
			if (!(this.ParentNode is IPanelContainer) && isChildOfPanelSettings())
			{
				this.EventsBuffer.AppendCodeIfNotExist(development =>
			   {
				   ObjectSpecificFinder objFinder = new ObjectSpecificFinder(this);
				   var panelExtendGrid = objFinder.GetObjectNode(TypeAndConditionsGuids.PanelExtendToGrid.ObjectGuid, null) as WebComponentNode;
				   development.Append(CreateApplyChildrenPanelControlsCode(objFinder, panelExtendGrid));
			   });
			}


			#region Collection processings

			// Emits the member-variable part of each conditional collection processing, and no
			// code for the other two parts.
			BuildEventProcessingObjectsCode(this.CollectionProcessingObjects,
				SourcePart.MemberVariables,
				SourcePart.None,
				SourcePart.None);



			StringBuilder prepareConditionCode = new StringBuilder();
			StringBuilder processConditionCode = new StringBuilder();
			StringBuilder processConditionCodeAnonimous = new StringBuilder();
			StringBuilder outputsConditionCode = new StringBuilder();
			StringBuilder hideConditionCode = new StringBuilder();

			// A single pass over the children fills all five builders; of these, only
			// hideConditionCode is consumed later in this method.
			getCollectionProcessingCode(prepareConditionCode, processConditionCode, processConditionCodeAnonimous, outputsConditionCode, hideConditionCode);

			// Takes the processing object of every IVisible child that can be hidden, drops nulls
			// and keeps one per ID. It emits the local assignment variables and then writes each
			// object's local processing into EventCodeBuffer.
			this.ChildNodes.OfType<IVisible>()
							.Where(n => n.HideContent != RenderingConditionValue_Enum.Never)
							.Select(n => n.CollectionProcessingObject)
			  .AppendGeneratedLocalAssignment(InternalOptimization_CollectionProcessingSetOperations.InitVar, "{InternalOptimization_CollectionProcessingSetOperations.InitVar}")
			  .WhereNotNull()
			  .DistinctBy(n => n.ID)
			  .AppendGeneratedLocalAssignment(CollectionProcessingGenerator.VarName_LocalProcessVariable, "{CollectionProcessingGenerator.VarName_LocalProcessVariable}")
			  .AppendGeneratedLocalAssignment(CollectionProcessingGenerator.VarName_IsLocalProcessVariable, "{CollectionProcessingGenerator.VarName_IsLocalProcessVariable}")
			  .ForEach(n => n.BuildLocalProcessing(this.EventCodeBuffer));

			string code = hideConditionCode.ToString();
			// Hide code goes into the development buffer only when non-blank, so no empty edit is
			// opened.
			if (!string.IsNullOrWhiteSpace(code))
			{
				var codeBuffer = this.DevelopmentCodeBuffer;
				EventCodeToAdd sourceToAppend = new EventCodeToAdd(codeBuffer);

				using (var writer = sourceToAppend.Edit())
				{
					writer.Append(code);
				}

			}


			#region BpmOnline support
			// The BPM hooks are registered only for grids placed in a BusinessAnalysisViewNode.
			// Each handler re-checks the parent of the node it is given before generating data.
			if (this.ParentNode is BusinessAnalysisViewNode)
			{

				this.BeforeLaunchingEvent += n =>
				{
					var bav = n.ParentNode as BusinessAnalysisViewNode;
					if (bav != null)
					{
						var process = new BpmOnlineProcess(n, n.EventCodeBuffer);
						process.GenerateMsaObjectData(bav);
					}

				};

				this.PrepareAfterLaunchingEvent += n =>
				{
					var bav = n.ParentNode as BusinessAnalysisViewNode;
					if (bav != null)
					{
						var process = new BpmOnlineProcess(n, n.EventCodeBuffer);
						process.GenerateMsaObjectLoadData(bav);
					}
				};
			}
			#endregion

			#endregion

			// When the parent is an IPanelContainer, the built section is handed to the panel to
			// place inside its HTML sections. This node then uses the extended section for its own
			// member and variable code instead.
			string variablesSectionName = this.GetGridVariableSectionName();
			StringBuilder gridVariableSectionCode = BuildGridVariableSection(variablesSectionName);
			if (this.ParentNode is IPanelContainer)
			{
				//delegate the code generation of grid variable setion to the panel node to be placed inside a html sections
				((IPanelContainer)this.ParentNode).SetVariableSectionCode(variablesSectionName, gridVariableSectionCode);

				gridVariableSectionCode = BuildExtendedVariableSection(this, variablesSectionName);
			}

			#region Privado

			AppendMemberVariables(BuildMemberVariableSectionCode(gridVariableSectionCode));
			AppendVariables(BuildVariableSectionCode(gridVariableSectionCode));
			#endregion

			// Order-by/ajax request code is emitted only if the grid sorts, exports, imports, has
			// change-order code or has row events. It is tagged with the ApplyApplyOrder region.
			if (this.HasStandardSortAction() || this.HasStandardExport() || this.HasStandardImport() || this.HasChangeOrderCode || this.HasOnRowEvent)
			{
				// Apply order by
				this.EventsBuffer.AppendCodeIfExist(events =>
			   {
				   events.Append(generateOnAjaxRequest());
				   return CodeRegion.New(CodeRegion.SubregionType.ApplyApplyOrder, this);
			   });
			}

			// OnLineActivate code is always requested, combining the event and subroutine
			// definitions declared on the class; it is added only if it does not already exist.
			this.DevelopmentCodeBuffer.AppendCodeIfNotExist(development =>
			{
				CodeDefinition eventDefinition = GetEventMethodDef(ConstEventMethodName.OnLineActivateEvent);
				CodeDefinition subroutineDefinition = GetEventMethodDef(ConstEventMethodName.OnLineActivateSubroutine);
				return development.Append(generateOnLineActivate(eventDefinition, subroutineDefinition));
			});

		}

		// Handles only BaseGridNode children that can be hidden and whose processing object has
		// conditional visibility. For IGridItem children, the setup and CheckNodeVisibility code
		// is written once per processing name, but the invocation is written once per node. Other
		// children's invocations go to outputsConditionCode. Example: two columns sharing
		// processing "P1" produce one setup, one CheckNodeVisibility line and two invocations.
		private void getCollectionProcessingCode(StringBuilder prepareConditionCode, StringBuilder processConditionCode, StringBuilder processConditionCodeAnonimous, StringBuilder outputsConditionCode, StringBuilder hideConditionCode)
		{
			List<string> usedProcessingObjects = new List<string>();
			List<string> usedProcessingObjectForHide = new List<string>();
			foreach (Node node in ChildNodes)
			{
				if (node is BaseGridNode && ((BaseGridNode)node).HideContent != RenderingConditionValue_Enum.Never && ((BaseGridNode)node).CollectionProcessingObject != null)
				{
					CollectionProcessingGenerator collectionProc = ((BaseGridNode)node).CollectionProcessingObject;
					if (collectionProc == null)
						continue;

					if (!collectionProc.HasConditionalVisibility())
						continue;

					string collectionProcessingName = collectionProc.CollectionProcessingObject.CallerObjectEventCode();
					if (node is IGridItem)
					{
						if (!usedProcessingObjects.Contains(collectionProcessingName))
						{
							prepareConditionCode.Append(collectionProc.GenerateCodeUsingExpressions(CollectionProcessingGenerator.ConditionResultVarName));
							prepareConditionCode.Append(" CollectionProcessingObjectVisibility = UtilsCleanup.CreateCollectionProcessingObjectVisibility()").AppendLine();
							prepareConditionCode.Append(collectionProcessingName).Append(Settings.AssignmentOperator)
									 .Append("(")
									 .Append("Result=" + CollectionProcessingGenerator.ConditionResultVarName)
									 .Append(string.Format("{0}Sender={1}", CommaSeparator, collectionProcessingName))
									 .Append(CommaSeparator).Append("Mode=GX_MODE").Append(CommaSeparator).Append("Form=Form")
									 .Append(CommaSeparator)
									 .Append("ComponentObject=Form")
									 .Append(")").AppendLine();

							// The context reset follows each setup only when the model preference
							// ResetContextAfterActions is on.
							if (collectionProc.GXModel.Preferences.GetBoolean(GenexusGeneratedProperties.ResetContextAfterActions))
							{
								prepareConditionCode.Append("UtilsCleanup.ResetContext()").AppendLine();
							}
							usedProcessingObjects.Add(collectionProcessingName);
							if (!usedProcessingObjectForHide.Contains(collectionProcessingName))
							{
								hideConditionCode.Append(collectionProcessingName).AppendLine(".CheckNodeVisibility()");
								usedProcessingObjectForHide.Add(collectionProcessingName);
								// The hide-class line is skipped for nodes without a control name
								// and for the processing named by _mainProcessing.
								if (!string.IsNullOrWhiteSpace(WebPanelUtils.GetControlName(node)) && collectionProcessingName != _mainProcessing)
								{
									hideConditionCode.Append(WebPanelUtils.GetControlName(node)).Append(string.Format(JavascriptCodeHelper.ApplyMethodToElementWithVar, "classHide=" + collectionProcessingName + ".HiddenBy")).AppendLine();
								}

							}



						}
						processConditionCode.Append(prepareAndInvokeMethodCode(collectionProc, collectionProcessingName, node));
					}
					else
						outputsConditionCode.Append(prepareAndInvokeMethodCode(collectionProc, collectionProcessingName, node));


				}
			}

		}

		#region Grid attributes with images support
		private string _genericImageControlName;
		private string _relativePathPrefix;

		// Delegates to the helper's image processing list; true if it holds any entry.
		public bool HasImagesAttributes()
		{
			return this.WebPanelHelper.ImageProcessings.Any();
		}

		public string GetImageRelativePathPrefix()
		{
			return _relativePathPrefix;
		}
		public string GetImageControlName()
		{
			return _genericImageControlName;
		}


		public string GetAttributeToShow()
		{
			return _GetAttributeToShow(GetGridSourceNode());
		}





		// Prefers the parent subfile's filter node when the parent grid has filters. Otherwise it
		// uses the grid that IVariablesGenerator resolves for this grid.
		private AbstractGridNode GetGridSourceNode()
		{
			// is it bound to subfile?
			var filterParent = FindFirstParentFilter();

			// is it bound to a parameter?
			if (filterParent == null)
				return IVariablesGenerator.GetGridForThisGrid(this);
			// it's bound to a subfile!
			else
				return filterParent;
		}

		// The real prefix comes from the helper's image processings, using a finder built on the
		// processing's web panel. For C# grammars the relative prefix is derived from the
		// processing's real path. Other grammars use RealImagesPrefix directly as the relative
		// prefix.
		private void GetPathPrefixForImageBlobAttribute(BaseWebPanelProcessing processing, ObjectGuid currTrn, out string realPathPrefix, out string relativePathPrefix)
		{
			string resultRealPathPrefix = WebPanelHelper.ImageProcessings.RealImagesPrefix;
			realPathPrefix = null;
			var sFinder = new GenerationObjectSpecificFinder(processing.WebPanel);
			realPathPrefix = WebPanelHelper.ImageProcessings.GetRealPathPrefix(sFinder);
			var trnPosfix = currTrn != null ? currTrn.ToString().Replace("-", "_") : "UnknownContext";
			var grammar = ((ObjectNode)this.Model).Grammar;

			string resultRelativePathPrefix;
			if (grammar == GxDbms.Language_GxCsharp || grammar == GxDbms.Language_Csharp)
			{
				resultRelativePathPrefix = processing.GetRealPath(realPathPrefix);

				resultRelativePathPrefix = Regex.Replace(resultRelativePathPrefix, @"(http:|https:)?//([^/]+)", "");

				var folderName = MasterPage.CurrentMasterPageGeneratorEnvironment.GetLocalResourcesFolderName();
				if (folderName.Length > 0)
				{
					var folder = "/" + folderName + "/";
					// Example: with folder "Resources", "/Resources/img/a" becomes "img/a"; any
					// extra leading slashes are trimmed too.
					if (resultRelativePathPrefix.StartsWith(folder))
						resultRelativePathPrefix = resultRelativePathPrefix.Substring(folder.Length).TrimStart(new[] { '/' });
				}
				// When the result equals RealImagesPrefix, it is made unique per grid and
				// transaction. The transaction GUID's dashes become underscores, and
				// "UnknownContext" is used when there is no current transaction.
				if (resultRelativePathPrefix == resultRealPathPrefix)
					resultRelativePathPrefix += "/" + this.InternalName + "/" + trnPosfix;

			}
			else
				resultRelativePathPrefix = resultRealPathPrefix;


			relativePathPrefix = resultRelativePathPrefix;
		}

		public string GetAttributeDescription()
		{
			return _GetAttributeDescription(GetGridSourceNode());
		}

		public bool IsImageAttribute()
		{

			return IsImageAttribute(GetGridSourceNode());

		}

		// Uses the first WebPanelBlobProcessing in the helper; First throws
		// InvalidOperationException if there is none.
		public void GetPathPrefixForImageBlobAttribute(out string realPathPrefix, out string relativePathPrefix)
		{
			BaseWebPanelProcessing processing = this.WebPanelHelper.ImageProcessings.First(p => p is WebPanelBlobProcessing);
			ObjectGuid currTrn = GenexusApplicationUtils.GetCurrentTransaction(this.Model);
			GetPathPrefixForImageBlobAttribute(processing, currTrn, out realPathPrefix, out relativePathPrefix);
		}

		#endregion

		// Only direct AttributeNode children count; variables are not checked.
		public bool HasSortableAttribute()
		{
			return this.ChildNodes.Any(n => (n is AttributeNode && ((AttributeNode)n).AllowOrderBy));
		}

		// Returns the parent subfile's filter node when the parent grid has filters, otherwise
		// null.
		private FiltersNode FindFirstParentFilter()
		{
			if (IVariablesGenerator.SubfileHasFilters(ParentNode as BaseGridNode))
				return IVariablesGenerator.GetSubfileFilter(ParentNode);
			else
				return null;

		}

		// True whenever the grid has a non-empty internal name.
		public bool HasGridOrders()
		{
			return !string.IsNullOrEmpty(this.InternalName);
		}

		// SDT-typed attributes get no alignment; every other type uses the attribute's own
		// alignment.
		public static AlignmentClass DefaultAlignmentForAttribute(AttributeNode att)
		{
			if (att.TypeElement.Name == "SDT")
				return AlignmentClass.None;

			return att.GetAlignment();
		}

		// Resolves the variable's real UDM node and casts it to AttributeNode; the cast throws if
		// the resolved node is of another type.
		public static AlignmentClass DefaultAlignmentForVariable(VariableNode var)
		{
			return DefaultAlignmentForAttribute((AttributeNode)var.RealVariable.ResolveUdmNode());
		}

		// Looks at direct filter children and at filters one level down inside FiltersSectionNode
		// children. IExcludeGridFilters nodes are ignored in both places.
		public bool HasGridFilters
		{
			get
			{
				return this.ChildNodes.OfType<ISimpleGridFilter>().Any(n => !(n is IExcludeGridFilters)) ||
					   this.ChildNodes
						   .OfType<FiltersSectionNode>()
						   .Any(fSectionNode => fSectionNode.ChildNodes.OfType<ISimpleGridFilter>().Any(n => !(n is IExcludeGridFilters)));

			}
		}

		// Two cases enable selection. The first needs ShowSelectColumns on, row view off and some
		// item allowing runtime column selection. The second needs Session storage,
		// ShowSelectColumns and per-user selection on, and it does not require row view to be off.
		public bool HasGridColumnSelection
		{
			get
			{
				return (
						   this.Settings.ShowSelectColumns &&

						   !(this.Settings.EnableRowView)

						   &&

						   (
						  (this.ChildNodes.Get<IGridItem>().Any(x => x.AllowRuntimeColumnSelection)
						  )
								)
								|| (
							this.Settings.StorageForRuntimeColumnSelection == RuntimeColumnSelectionStorage_Enum.Session) && this.Settings.ShowSelectColumns && this.Settings.EnableColumnsSelectionPerUser
						   );

			}
		}


		// The IGrid members below mostly forward to class members; a few map to differently named
		// ones, such as HasContextFilters to HasChildFilters and UseViewType to
		// UseExtendedPagination.
		bool IGrid.IncludeFreezeColumnsTitleRows => IncludeFreezeColumnsTitleRows;

		bool IGrid.HasGridColumnSelection => HasGridColumnSelection;

		bool IGrid.EnableRowView => EnableRowView;

		bool IGrid.HasGridExport => HasStandardExport();

		bool IGrid.HasGridTotals => HasGridTotals;

		bool IGrid.HasGridImport => HasGridImport;

		bool IGrid.HasContextFilters => HasChildFilters;

		bool IGrid.HasGridOrders => HasGridOrders();

		bool IGrid.HasGridFilters => HasGridFilters;

		bool IGrid.IsCustomContext => IsCustomContext;

		// Uses the static helper, so the name is "ctx_" plus the lower-cased internal name.
		string IGrid.GridContextVariableName => GridContextVariableName(InternalName);

		string IGrid.GetRowsVariableName => ((IVariablesGenerator)this).GetRowsVariableName;

		string IGrid.FirstRecordVariableName => (this).GetFirstRecordVariableName();

		bool IGrid.PagingParametersVariableMustBeCreated => (this).PagingParametersVariableMustBeCreated;

		string IGrid.ShowGridVariableName => ((IVariablesGenerator)this).GetShowVariableName;

		string IGrid.MaximumPaginationSizeVariableName => this.MaximumPaginationSizeVariableName;

		string IGrid.GridOrdersVariableName => GridOrdersVariableName(InternalName);

		bool IGrid.UseViewType => UseExtendedPagination;

		bool IStandardActionsSecurity.HasStandardInsert => HasStandardInsert();

		bool IStandardActionsSecurity.HasStandardDisplay => HasStandardDisplay();

		bool IStandardActionsSecurity.HasStandardUpdate => HasStandardUpdate();

		bool IStandardActionsSecurity.HasStandardDelete => HasStandardDelete();

		// Casts to BaseGridNode so the interface reads the base class property rather than calling
		// itself.
		bool IVariablesGenerator.ShouldBeGenerated => ((BaseGridNode)this).ShouldBeGenerated;
	}
}
