/*
 * Defines the generator node for a grid: the class attributes declare the controls, variables and
 * events or subroutines the grid contributes, each named from a template with an {InternalName}
 * placeholder. The methods build generated code as Sentence objects and either return them as
 * lists for other generation steps to place, or write them straight into TargetPart or MainObject.
 * Several overrides call the base implementation first and then adjust visibility, variables or
 * controls on top of what it set. The generated code is driven by node properties: filter bar
 * type, order-by count, export type, hot-list and check-all settings. Column details come from the
 * Columns node.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.WebForm;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Common.Helpers;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Commands;
using System.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Forms;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands.Internal;
using Jalnora.SELDAZO.WebPanelBuilderGen.ExtendProperties;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structures;
using BusinessAnalysisView = Jalnora.SELDAZO.Common.BusinessAnalysisView;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each declared name is a template with an {InternalName} placeholder, so two grids in the
	// same object get different control, variable and method names once the placeholder is filled.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", ManagesChildrenSet = true, CaptionProperties = "InternalName")]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "FreezeColumnTitlesContainer_{InternalName}")]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'ToggleContentView_{InternalName}'")]
	[ControlDef("SelectColumns", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "K2BSelectColumns{InternalName}")]
	[ControlDef("OverflowMenuUC", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "OverflowMenuUC_{InternalName}")]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Private, "GridOrders_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "OrderByUC_{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "Export_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Private, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Private, "GridTotals_{InternalName}", true)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Private, "FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Private, "GridColumn_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Private, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Private, "ExcelErr_{InternalName}", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "ImportFromCsvControl_{InternalName}")]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "ColumnFilterSections_{InternalName}")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "GridFiltersUC_{InternalName}")]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Private, "GridOrder_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Private, "GridColumns_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Private, "GridTotal_{InternalName}", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "ExportToCsv_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.Uc, ControlVisibilityType_Enum.Private, "GridTotalsUC_{InternalName}")]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_HideShowColumns({InternalName})'")]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyGridConfiguration({InternalName})'")]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "{InternalName}.OnLineActivate")]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'Export_{InternalName}'")]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'E_SelectColumns({InternalName})'")]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ImportFromCsv_{InternalName}'")]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "OrderByUC_{InternalName}.OrderByChanged")]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'E_ApplyFreezeColumnTitles({InternalName})'")]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Public, "'U_OnLineActivate({InternalName})'")]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'ExportToCsv_{InternalName}'")]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject
	{
		#region Initialize

		// Encoding changes are ignored for this node; the override replaces the base reaction with
		// nothing.
		protected override void OnPropertyChanged(Encoding oldValue, Encoding currentValue)
		{
		}

		#endregion

		#region Generate Helper

		// Adds visibility to whatever the base grid object generation produced: the grid's
		// property wrappers and content styles become browsable, and the summary items expose
		// their events.
		protected override void PublicGenerateGridObject()
		{
			// The base runs first, so the Browsable values set below take precedence over any it
			// assigned.
			base.PublicGenerateGridObject();

			// A chained assignment: the rightmost true flows leftward, so the content styles node
			// and all eight wrappers end up browsable.
			Nodes.ViewWrapper.Browsable = Nodes.GridColumnsWrapper.Browsable = Nodes.ColumnsSummaryWrapper.Browsable =
			Nodes.WebPanelGridWrapper.Browsable = Nodes.TotalsWrapper.Browsable = Nodes.FilterBarWrapper.Browsable = Nodes.ExportBehaviorWrapper.Browsable = Nodes.FreezeColumnTitlesWrapper.Browsable =
			Children.Get<ContentStylesNode>().Browsable = true;
			ItemsForSummary.ShowEvents();
		}

		// Keeps the base where-clause setup but hides the include-levels variable.
		protected override void InitializeSqlsWhere()
		{
			base.InitializeSqlsWhere();
			// This runs after the base call, so the variable stays hidden even if the base made it
			// visible.
			Variables[WhereIncludeLevelsProperty].Visible = false;
		}

		// Returns the base row items, plus one filter-section row item when the filter bar is on
		// and the filter-sections property has not been set yet.
		public override QueryViewer.RowItemForGrid.RowItemLoop GetListRowItemForGrid(bool showToolTip = false)
		{
			var rows = base.GetListRowItemForGrid(showToolTip);
			// Once ColumnFilterSectionsUCProp is set, later calls skip this block and return only
			// the base rows.
			if (this.FilterBarEnabled && this.ColumnFilterSectionsUCProp == null)
			{
				// The break makes this loop act on the first column only; with no columns the
				// property stays null, so the next call tries again.
				foreach (var column in this.GetColumns(false, false))
				{
					if (this.ColumnFilterSectionsUCProp == null)
					{
						this.ColumnFilterSectionsUCProp = this.ColumnFilterSections;
					}
					this.ColumnFilterSections.GetRowItemForGrid(rows, column);
					break;
				}
			}
			return rows;
		}
		#endregion

		#region Generate

		#region IEventHandler Members
		// The OnLineActivate subroutine produces no code for this grid; the base version is
		// suppressed.
		protected override void GenerateOnLineActivateSubroutine()
		{
			return;
		}

		// Inserts a comment naming the internal object into the target part; for an internal
		// object name "WPOrders" the text is "MethodExecution: WPOrders".
		public override void SaveValueOfGenerateControlComments()
		{
			Part part = base.TargetPart;

			string comment = "MethodExecution: " + FacetHelper.Instance.InternalObjectName;
			part.InsertComment(2, comment, false);
		}
		#endregion

		#region Generate Comments

		// Emits the column-selection subroutine as private; its body comes from the columns node,
		// so changes to that logic belong there.
		protected override void GenerateSelectColumns()
		{
			MainObject.GenerateSubroutine(SelectColumnsMethod, GetSelectColumnsMethodParms(), MethodVisibilityType_Enum.Private, ColumnsNode.GetSelectColumnsMethodCommands());
		}

		// Emits the hide/show-columns subroutine in the same way, again taking the body from the
		// columns node.
		protected override void GenerateHideShowColumns()
		{
			MainObject.GenerateSubroutine(HideShowColumnsMethod, GetHideShowColumnsMethodParms(), MethodVisibilityType_Enum.Private, ColumnsNode.GetHideShowColumnsMethodCommands());
		}

		#endregion

		/// <summary>
		///  Method to Obtain the Sentence to call to the Method OnLineActivate
		/// </summary>
		/// <param name="callingMethod">Calling Method</param>
		/// <param name="caller">If true returns the call Sentence, if false the Statement</param>
		/// <returns></returns>
		private List<Sentence> GetOnLineActivateMethodExecution(string callingMethod, bool caller)
		{
			// Always yields exactly one sentence: a call when caller is true, otherwise a
			// statement.
			List<Sentence> lReturn = new List<Sentence>();
			string getOnLineActivateMethod = GetMethodExecutionCommand(callingMethod);
			// globals is false here, so the order-index global never leads the parameter list
			// built from this path.
			var parms = GetOnLineActivateParm(callingMethod, false);
			if (caller)
				lReturn.Add(Sentence.CreateCall(getOnLineActivateMethod, parms));
			else
				lReturn.Add(Sentence.CreateStatement(getOnLineActivateMethod, parms));
			return lReturn;
		}

		/// <summary>
		/// Method to Obtain the Parameter passed to OnLineActivate Method
		/// </summary>
		/// <param name="callingMethod">Calling Method</param>
		/// <param name="globals">Pass Globals variables</param>
		/// <returns></returns>
		private List<BaseType> GetOnLineActivateParm(string callingMethod, bool globals)
		{
			// Builds the argument list in a fixed order: optional order-index global, then either
			// a single false or the record references, then the prompt expression last.
			List<BaseType> parms = new List<BaseType>();
			if (globals)
				parms.Add(GetParameterVar(BaseGridNode.OrderIndexGlobalVariableName));
			// Only a call targeting "<InternalName>.<OnLineActivateMethod>" passes record
			// references; any other calling method gets a single false argument.
			if (callingMethod != InternalName + '.' + BaseGridNode.OnLineActivateMethod)
				parms.Add(CreateFalse());
			else
			{
				// One argument per reference, numbered from 1; each falls back to its default when
				// null. With a count of 2 this adds IfNull(default1, ref1) and IfNull(default2,
				// ref2). A count of 0 adds none.
				for (int nAux = 1; nAux <= NumParmsReferencesToRecInOnLineActivate; nAux++)
					parms.Add(Expression.Create(DefaultIfNullReferencesToRecInOnLineActivateProp + nAux, ReferencesToRecInOnLineActivateProp + nAux, EmptyValue.Create(EmptyValue.EmptyValueType_Enum.Null), Operator.IfNull));
			}
			// Appended in every case, so the prompt expression is always the last argument.
			parms.Add(Expression.Create(Expression.Create(CommonMainObject, MainPromptProc), EmptyValue.CreateOfTypeReal(), Operator.And));
			return parms;
		}

		private BaseType CreateFalse()
		{
			return Expression.Create(BooleanHelper.UC_False, null);
		}

		// Builds the OnLineActivate invocation for this grid; the name passed always matches the
		// check in GetOnLineActivateParm, so the record-reference arguments are used.
		internal List<Sentence> GenerateOnLineActivate(bool caller)
		{
			List<Sentence> lSentence = new List<Sentence>();
			var execLineActivate = GetOnLineActivateMethodExecution(InternalName + '.' + BaseGridNode.OnLineActivateMethod, caller);
			foreach (var sentence in execLineActivate)
				lSentence.Add(sentence);

			return lSentence;
		}

		#region Export To Excel

		protected override void GenerateExportEvent()
		{
			Part part = TargetPart;
			// The export command for the items loop is wrapped with GenerateBypass before it is
			// written into the target part.
			part.GenerateCode(Sentence.GenerateBypass(Export.GetExecutionCommand(ItemsLoop)));
		}

		#endregion

		// With totals enabled, returns a comparer call on the totals variable taking its HasTotals
		// value and an empty FalseValue; otherwise returns the shared false variable from the base
		// grid.
		public override Function HasTotalsFunction
		{
			get
			{
				if (this.HasTotalsProp)
				{
					BaseType[] expressionArray = new BaseType[]
					{
						Expression.Create(GridTotalVarName + ".HasTotals"),
						Expression.Create(GridTotalVarName + ".FalseValue", "")
					};
					return Function.Create(GridTotalVarName + ".Comparer", expressionArray);
				}
				return BaseGridNode.FalseVariable;
			}
		}

		#endregion

		#region Misc Properties

		// Always false for this grid type; no setting changes it.
		public bool TransactionAllowRowContextMenuRTF
		{
			get
			{
				return false;
			}
		}

		// Always false for this grid type, as with the context-menu flag above.
		public bool TransactionAllowWorkWithView
		{
			get
			{
				return false;
			}
		}

		#endregion

		#region Generates

		#region Select Columns
		// Returns one sentence, the select-columns evaluation with all given parameters. As a side
		// effect, each parameter that is a generic variable is marked automatic on the main
		// object; the others are left as they are.
		internal List<Sentence> GenerateSelectColumnsLines(List<BaseType> parms)
		{
			List<Sentence> sentences = new List<Sentence>();

			sentences.Add(ColumnsNode.GetEvaluationToCallSelectColumnsMethod(parms.ToArray()));
			
			for(int countParam = 0; countParam < parms.Count; countParam++)
			{
				IGenericVariable geVar_param = parms[countParam] as IGenericVariable;

				if (geVar_param != null)
					Variables.SetAutomaticVariableAttribute(MainObject, geVar_param);
			}

			return sentences;
		}

		internal List<Sentence> GenerateOnPanelPassGridColumns()
		{
			// With the hot list disabled, nothing is passed to the column selector and the caller
			// receives an empty list.
			if (!EnableHotsListProp)
				return new List<Sentence>();

			// A comment followed by one statement that copies the search-column parameters from
			// the main object into the selector helper type.
			List<Sentence> lista = new List<Sentence>
			{
				Sentence.GenerateComment("Passed the definition of the columns to the selector object."),
				Sentence.GenerateStatement(Expression.Create(K2BSelectColumnsHelperType, SearchColumnParametersPropertyProp), Expression.Create(CommonMainObject, SearchColumnParametersPropertyProp))
			};
			return lista;
		}

		#endregion

		#region Html Body
		// Columns grids assign the export item to the row variable, and subfile grids assign the
		// row HTML. Any other grid type keeps Sentence.Null.
		internal List<Sentence> GenerateGridColumnsLines(GridTypes gridType)
		{
			Sentence sentence = Sentence.Null;
			if (gridType == GridTypes.Columns)
				sentence = Sentence.GenerateAssignment(VariableNameRow, Expression.Create(ExportItemVariableName, ItemProperty));
			else if (gridType == GridTypes.Subfile)
				sentence = Get_A_Assignment(RowAttributesHtml, GetRowSentencesHtml());
			
			// The sentence is passed in through a lambda, so it is read only when GenerateNoBreak
			// invokes it.
			return Generates.GenerateNoBreak(() => sentence);
		}

		#endregion

		#region GridOrder

		// Builds the data section that fills the grid-order collection. It starts with an
		// ascending flag variable that defaults to true and is marked automatic. It then adds one
		// header assignment, and for every order-by index two For blocks, one ascending and one
		// descending.
		internal List<Sentence> GenerateGridOrdersDataSection()
		{
			Variable ascVar = Variables.Create(BaseGridNode.AscVaribleName, typeof(bool));
			ascVar.Description = string.Empty;
			ascVar.SetProperty(KBObject.DefaultValueProperty, BooleanHelper.True);
			Variables.SetAutomaticVariableAttribute(MainObject, ascVar);

			// Opens the data block. DataEnd at the end of the method closes it, so every sentence
			// added in between falls inside the block.
			List<Sentence> sentences = new List<Sentence>
			{
				Sentence.DataBegin(),
				Sentence.GenerateComment("--------- Order ------------------------"),
				Sentence.CreateBlankLine(),
				Sentence.GenerateAssignment(Expression.Create(ExportOrEmailView.VariableNameOrderIndex, "DefGridOrders_{*int*}"), ExportOrEmailView.EmptyOrderCollectionProp),
				Sentence.CreateBlankLine()
			};

			// Indices run from 1 through OrderByCountProp. A count of 3 yields six For blocks; a
			// count of 0 leaves only the header and the closing DataEnd.
			for (int idx = 1; idx <= OrderByCountProp; ++idx)
			{
				// orderAsg gets a single order-by argument for this index and is shared by both
				// For blocks below.
				Function orderAsg = Expression.Create(this.TableNameProp, null);
				GridOrderAssignment(orderAsg, idx);

				var deepRowToken = Expression.CreateDotedExpression(ExportOrEmailView.ExportOrderVariableName, (string)EntityProperties.DefaultRowName);
				
				// The ascending block uses the ascending variable and writes XTrueValue into the
				// row's desc property; the descending block further down uses the descending
				// variable and writes XFalseValue.
				For forOrderAux = For(Expression.CreateDotedExpression(ExportOrEmailView.ExportOrderVariableName, ExportOrEmailView.OrderNameProperty),
					The<ISortingColumnForGrid, Function, string>(OrderByColumnProp, orderAsg),
					Variables.AscendingVariable, deepRowToken,
					Sentence.GenerateAssignment(Expression.CreateDotedExpression(deepRowToken, ExportOrEmailView.OrderAttributeProperty), Expression.Create(ExportOrEmailView.OrderColumnNameProperty)),
					Sentence.GenerateAssignment(Expression.CreateDotedExpression(deepRowToken, ExportOrEmailView.OrderBackedByIndexProperty), Expression.Create(ExportOrEmailView.OrderIndexProperty)),
					Sentence.GenerateAssignment(Expression.CreateDotedExpression(deepRowToken, ExportOrEmailView.OrderDescProperty), ExportOrEmailView.XTrueValue)
				);
				// Adds a second order-by call to this block's source, with index 1; the descending
				// block gets index 2.
				GridOrderAssignment(forOrderAux.Source, 1);

				sentences.Add(forOrderAux);

				For forDesOrdAux = For(Expression.CreateDotedExpression(ExportOrEmailView.ExportOrderVariableName, ExportOrEmailView.OrderNameProperty),
					The<ISortingColumnForGrid, Function, string>(OrderByColumnProp, orderAsg),
					Variables.DescendingVariable, deepRowToken,
					Sentence.GenerateAssignment(Expression.CreateDotedExpression(deepRowToken, ExportOrEmailView.OrderAttributeProperty), Expression.Create(ExportOrEmailView.OrderColumnNameProperty)),
					Sentence.GenerateAssignment(Expression.CreateDotedExpression(deepRowToken, ExportOrEmailView.OrderBackedByIndexProperty), Expression.Create(ExportOrEmailView.OrderIndexProperty)),
					Sentence.GenerateAssignment(Expression.CreateDotedExpression(deepRowToken, ExportOrEmailView.OrderDescProperty), ExportOrEmailView.XFalseValue)
				);
				GridOrderAssignment(forDesOrdAux.Source, 2);

				// Per index the sentence order is: ascending For, blank line, descending For, then
				// two blank lines.
				sentences.Add(Sentence.CreateBlankLine());
				sentences.Add(forDesOrdAux);

				sentences.Add(Sentence.CreateBlankLine());
				sentences.Add(Sentence.CreateBlankLine());
			}

			sentences.AddRange(new List<Sentence>
			{
				Sentence.CreateBlankLine(),
				Sentence.DataEnd()
			});
			return sentences;
		}

		// Appends to asg one order-by function call with two arguments, the order-by property
		// indexed by idx and the ascending-order value. The direction is the same for every idx.
		private void GridOrderAssignment(Function asg, int idx)
		{
			Function args = Function.Create(FacetHelper.Instance.OrderByFuncName, typeof(void));
			args.Parameters.Add(Expression.Create(OrderByProperties, idx));
			args.Parameters.Add(Variables.AscendingOrder);
			asg.Parameters.Add(args);
		}


		#endregion

		#region Standard Actions

		/// <summary>
		/// GenerateNewEvent
		/// </summary>
		/// <returns></returns>
		internal List<Sentence> GenerateNewEvent()
		{
			// The new-action handler is produced entirely by the view grid renderer; this method
			// only copies its sentences.
			List<Sentence> sents = new List<Sentence>();

			sents.AddRange(ViewGridRendererProp.GenerateEventHandler_StandardAction_NewEvent());

			return sents;
		}

		/// <summary>
		/// Generate Reload Event
		/// </summary>
		/// <returns></returns>
		internal List<Sentence> GenerateReloadEvent()
		{
			// The returned list is always empty. All of this method's output goes directly into
			// the target part and the main object.
			Part part = TargetPart;
			List<Sentence> sents = new List<Sentence>();
			// For a root master, only a handler comment is inserted, and only when deprecated
			// multirow logic applies.
			if (IsRootMaster)
			{
				if (ShouldGenerateDeprecatedMultirowLogic())
					part.InsertComment(0, CommandHelper.GetDefaultHandlerProcedure(this, "MISC" + ":OnSubfileLoad", false));
			}
			else
			{
				// The trigger flag assignment is emitted before the NewPage call in
				// PublicGenerateReload, which passes that flag as an argument.
				PublicGenerateMulteRowsReloadTriggerVariable();
				if (ShouldGenerateDeprecatedMultirowLogic())
					PublicGenerateReload();
				// Non-root grids always get this handler comment, whether or not the deprecated
				// logic runs. It goes to position 0, like the root-master one.
				part.InsertComment(0, CommandHelper.GetDefaultHandlerProcedure(this, "misc_OnSubfileLoad", false));
			}
			return sents;
		}
		#endregion

		#region New Grid chech all

		/// <summary>
		/// Generates the HTML th of checkall column.
		/// </summary>
		internal List<Sentence> GenerateCheckAllTh()
		{
			List<Sentence> newLine = new List<Sentence>();
			if (ShouldGenerateNewCheckAll())
			{
				WebForm form = new WebForm(this);
				Goldfish.UserControl.CheckBox checkBox = (Goldfish.UserControl.CheckBox)((GridColumnsNode)Columns).GetCheckAllColumnControl();
				WebFormPart part = CommandHelper.GetNearestParent<WebFormPart>(this);
				if (part == null)
					return newLine;

				// An empty or null setting falls back to the theme's class name.
				string containerControlClass = (string)Settings.CheckAllAndGridContainerClass;
				if (string.IsNullOrEmpty(containerControlClass))
					containerControlClass = Theme.ClassName;

				ReferenceCollection formReferences = ((WebForm)((GridColumnsNode)Columns).GetWebForm(part)).References;

				// Guid.Parse throws on a malformed GUID string. A null UserControl collection
				// yields a null reference through ?., which the next line turns into an exception.
				UserControlReference checkAllReference = formReferences.UserControl?.Find(Guid.Parse(checkBox.ControlReferenceGUID), checkBox.Name);
				if (checkAllReference == null) throw new ProcedureGeneratorException("Missing reference for Check All");

				newLine.Add(Sentence.GenerateAssignment(form.BeginTable((string)Settings.CheckAllClass, "Start check all column"), Expression.Create("NullValue")));
				newLine.Add(Sentence.GenerateAssignment(form.BeginTableRow(), Expression.Create("NullValue")));
				newLine.Add(Sentence.GenerateAssignment(form.BeginTableCell(), Expression.Create("NullValue")));
				// These first entries assign the opening table, row and cell markup, then the
				// listener class and its JSON attributes, all in the order they must appear in the
				// HTML.
				newLine.Add(Sentence.GenerateAssignment(form.Variable(SD_CheckboxOwner_Attributes_Help.CHECKLISTENERCLASSNAME, containerControlClass), Expression.Create("NullValue")));
				newLine.Add(Sentence.GenerateAssignment(EmptyValue.Create(EmptyValue.EmptyValueType_Enum.Null), form.Variable("checklistenerattribute", SD_CheckboxOwner_Attributes_Help.GetJSONStringAttributes(part, formReferences.Instances))));

				IGenericVariable varFullQualifiedName = (IGenericVariable)Expression.Create(checkAllReference.GetFullQualifiedName(KBObject.Model));
				Function subfileAttributes = Jalnora.Genexus.Common.Helpers.WebForm.XSubfileControlHtmlAttributesSubfileFor(varFullQualifiedName);
				// Subfile HTML attributes for the checkbox control, with "check-all" concatenated
				// after them.
				ConcatString concatStringsHtmlAttributes = Expression.CreateConcat(subfileAttributes, Expression.Create("\"check-all\""));
				newLine.Add(Sentence.GenerateAssignment(Expression.Create(SubfileControlHtmlAttributesSubfile), concatStringsHtmlAttributes));
				
				string subfileName = checkBox.Name;
				Variable subfileControlVariable = (Variable)Expression.Create(checkAllReference.GetFullQualifiedName(KBObject.Model));

				// The subfile is named after the checkbox with a "_{0}" suffix.
				newLine.AddRange(form.Subfile(subfileControlVariable, subfileName + "_{0}"));

				// The design attribute is cleared before the closing sentences. These close
				// subfile, cell, row and table in reverse order of opening.
				newLine.Add(Sentence.GenerateAssignment(Expression.Create(SubfileControlHtmlAttributesSubfileDesign), ""));
				newLine.Add(Sentence.GenerateAssignment(EmptyValue.Create(EmptyValue.EmptyValueType_Enum.String), form.EndSubfile()));
				newLine.Add(Sentence.GenerateAssignment(EmptyValue.Create(EmptyValue.EmptyValueType_Enum.String), form.EndTableCell()));
				newLine.Add(Sentence.GenerateAssignment(EmptyValue.Create(EmptyValue.EmptyValueType_Enum.String), form.EndTableRow()));
				newLine.Add(Sentence.GenerateAssignment(EmptyValue.Create(EmptyValue.EmptyValueType_Enum.String), form.EndTable("Close the check all column.")));
			}
			else
			{
				// If no web form part exists, the If is built with a null body.
				newLine.Add(Sentence.GenerateIf(Expression.Create(EnableCheckBoxInGridVariable), CommandHelper.GetNearestParent<WebFormPart>(this) != null ? CommandHelper.GetNearestParent<WebFormPart>(this).GenerateWebLayoutTableHtml(ColumnsNode.CheckAllHtmlTable, true) : null));
			}
			return newLine;
		}
		#endregion

		#region Multirows externals reload 

		// Emits a NewPage call with the reload trigger flag as an extra argument, preceded by an
		// explanatory comment. A WebPanelPart ancestor is required, since part is used without a
		// null check.
		private void PublicGenerateReload()
		{
			WebPanelPart part = CommandHelper.GetNearestParent<WebPanelPart>(this);
			part.InsertComment(0, $"Call to NewPage event will clean all values on the grid.");
			Function newPageFunction = this.ViewGridRendererProp.NewPageFunction;
			// The flag is added to the parameters of the function returned by the renderer before
			// the statement is generated from it.
			newPageFunction.Parameters.Add(Expression.Create(ReloadMultiRowsTriggered));
			MainObject.GenerateStatement(newPageFunction);
		}

		private void PublicGenerateMulteRowsReloadTriggerVariable()
		{
			// Emits code that sets the reload trigger to true only when the external multirow
			// reference is set.
			MainObject.AddCode(Sentence.GenerateIf(Expression.Create(ReferenceExternalMultiRows), Sentence.GenerateAssignment(Expression.Create(ReloadMultiRowsTriggered), Expression.Create(TrueCondition, false))));
		}
		#endregion

		#region Filter Bar

		public bool FilterBarEnabled
		{
			// True for any filter bar view type other than None.
			get { return FilterBarProp != FilterBarViewType.None; }
		}

		#endregion

		#endregion

		#region Move ColumnFilterSections Grid

		// Empty when the filter bar is off. Otherwise it emits a constructor call and a Load, then
		// for each column an If-guarded subfile followed by EndSubfile, then Render. With two
		// columns the list holds 1 + 1 + 2×2 + 1 = 7 sentences.
		internal List<Sentence> GenerateColumnsSubfile()
		{
			List<Sentence> sents = new List<Sentence>();

			// Generates Filters
			if (this.FilterBarEnabled)
			{
				Variable colFilterSectionVar = Variables.Create(ColumnFilterSections, false);
				Function newColFilterSectionFunc = Expression.Create(colFilterSectionVar, "New" + ControlNameProp, EmptyValue.Create(EmptyValue.EmptyValueType_Enum.Null));
				sents.Add(Sentence.GenerateStatement(newColFilterSectionFunc));

				sents.Add(Sentence.GenerateStatement(Expression.Create(ColumnFilterSections, "Load")));

				// For each column, we pass its name and content to the UserControl
				foreach (GridColumnNode column in this.GetColumns(false, false))
				{
					List<Sentence> lstSentencesFilterRenderedHtml = new List<Sentence>();
					IWebForm form = column.GetWebForm(this.getPart());

					lstSentencesFilterRenderedHtml.AddRange(form.Subfile(ColumnFilterSections, "ColFilterSect_" + column.ControlName + "_{0}", column.ControlNameWithSuffix));

					Variable sourceSubfile = Variables.CreateColumnSubfileSource(CurrentDataView, column);
					// The subfile is rendered only when the column's source value differs from the
					// empty section value.
					If ifControlHasFilter = If(Expression.Create(sourceSubfile, ".", column.ControlNameWithSuffix, "()", NotOperator, GenericVariable.Create("LinesSect").SectionEmptyValue));
					ifControlHasFilter.Do(lstSentencesFilterRenderedHtml.ToArray());
					ifControlHasFilter.EndIf();
					sents.Add(ifControlHasFilter);

					// EndSubfile sits outside the If, so it is emitted for every column even when
					// the guarded subfile is skipped.
					sents.Add(Sentence.GenerateStatement(form.EndSubfile()));
				}
				sents.Add(Sentence.GenerateStatement(Expression.Create(ColumnFilterSections, "Render", EmptyValue.Create(EmptyValue.EmptyValueType_Enum.Null))));
			}
			return sents;
		}
		#endregion

		#region Columns

		// Builds the order-by update sequence under the "Execute Order By" label. It resets the
		// attribute array from its default, reads the selected index and direction from the
		// order-by control, composes SelectedOrderBy from them, then runs the filter loop over the
		// grid orders.
		internal List<Sentence> GenerateOrderByUpdateGrid()
		{
			LabelValue valueLabel = new LabelValue { Label = "Execute Order By", Value = "ExecuteOrderBy" };

			For forOrderBy = For(Expression.Create(CommonMainObject, ElementNameProperty), Expression.Create(GridOrderVarName, Operator.In, GridOrdersCollectionVarName),
				ViewGridRendererProp.GetFilterMethod(), Expression.Create(CommonMainObject, ElementNameProperty)
			);

			// Order matters: the index and direction must be assigned before the SelectedOrderBy
			// expression reads them.
			return Generates.GenerateNoBreak(() =>
				Sentence.GenerateAssignment(Expression.Create(CommonMainObject, AttributeArrayVarName), Expression.Create(CommonMainObject, "DefAttributeArray" + this.ControlName)),
				Sentence.GenerateAssignment(Expression.Create(CommonMainObject, "SelectedOrderByIndex"), OrderByUCProp.GetValueIndexFunction()),
				Sentence.GenerateAssignment(Expression.Create(CommonMainObject, "SelectedOrderByDirection"), OrderByUCProp.GetDescendingPropertyFunction()),
				Sentence.GenerateAssignment(Expression.Create(CommonMainObject, "SelectedOrderBy"), Expression.Create("LocalUtil.Format(" +
					Expression.Create(CommonMainObject, "SelectedOrderByIndex") + " ,\"ZZZ9\") + \"|\" +" +
					Expression.Create(CommonMainObject, "SelectedOrderByDirection") + " + \"|\"")),
				Sentence.GenerateAssignment(Expression.Create(CommonMainObject, SelectedOrderBy), Expression.Create(CommonMainObject, SelectedOrderBy) + Expression.Create(OrderByUCProp, "N501"), true),

				forOrderBy,

				Variables.Create<string>("AttributeArrayUpdated") ? Sentence.GenerateAssignment(Expression.Create(CommonMainObject, AttributeArrayVarName), Expression.Create(CommonMainObject, AttributeArrayVarName), true) : Sentence.Null

			).Add(vName: "OrderByUpdateGrid", comment: "OrderByUpdateGrid", addLabel: true, valueLabel : valueLabel);
		}
		#endregion

		#region frozen column titles

		// Freeze-titles and horizontal-scroll settings are read from the columns node rather than
		// stored on the grid.
		public virtual FreezeColumnTitlesEnum FreezeColumnTitlesProp
		{
			get { return Columns.FreezeColumnTitles; }
		}

		public virtual HorizontalScrollEnum HorizontalScrollProp
		{
			get { return Columns.HorizontalScroll; }
		}

		public bool ISEnabledFreezeColumnTitlesProperty()
		{
			return Columns.ISEnabledFreezeColumnTitlesProperty();
		}

		// The freeze-titles UI is included exactly when the columns node reports the property as
		// enabled.
		public override bool IncludeFreezeColumnTitlesUI
		{
			get
			{
				return ISEnabledFreezeColumnTitlesProperty();
			}
		}

		#endregion frozen column titles

		#region Export

		// An export button is generated whenever an export method name is set, whatever its value.
		public override bool WillGenerateExportButton { get { return this.ExportMethodNameProp != null; } }

		#region SaveExcelToDisk
		/// <summary>
		/// Generate SaveExcelToDisk Subroutine
		/// </summary>
		/// <returns></returns>
		protected override void GenerateSaveExcelToDisk()
		{
			Part part = TargetPart;
			// Writes the save-to-disk subroutine into the target part as private, with parameters
			// and body from the base helpers.
			part.GenerateSubroutine(BaseGridNode.SaveExcelToDiskMethod, GetSaveExcelToDiskMethodParms(), MethodVisibilityType_Enum.Private, GetSaveExcelToDiskMethodCommands());
		}

		#endregion

		// description is not used in the lookup. The dictionary indexer throws
		// KeyNotFoundException for an export type with no generator.
		public static ExportGenerator GetExportGenerator(string description, ReportTypes exportActionId) => Helpers.ExportGenerators.XGenerators[exportActionId];

		public override bool HasStandardExport(ReportTypes type)
		{
			// True only for the single export type configured on the grid.
			return this.ShowExportMethodProp == type;
		}

		// A new list is built on each get, so changes to it do not affect the registered
		// generators.
		public IList<ExportGenerator> AllXGenerators => Helpers.ExportGenerators.XGenerators.Values.ToList();
		// Always a one-element array: the CSV generator when CSV is configured, and the EXC_2007
		// generator for any other type. Arrays are fixed-size, so Add on this IList throws
		// NotSupportedException.
		public IList<ExportGenerator> XGenerators => showExportMethodProp == ReportTypes.CSV ? new[] { Helpers.ExportGenerators.Get(showExportMethodProp) } : new[] { Helpers.ExportGenerators.Get(ReportTypes.EXC_2007) };

		// The grid's name replaces the grid-name keyword in the configured report object name
		// format.
		public override string DefaultGridObjectName => Settings.GeneratedReportObjectNameFormat.ReplaceKeyword(oGridNameKeyword, Name);

		#endregion

		protected override void InitializeShowHideProperty()
		{
			// Set before the base call so the base initialization sees the columns node's
			// show/hide value.
			allowShowHideColumnsProp = Columns.AllowShowHideColumnsProperty;
			base.InitializeShowHideProperty();
		}

		protected override void GenerateControlsDefinition()
		{
			// Base controls come first; the overflow menu user control is added only when that
			// menu exists.
			base.GenerateControlsDefinition();

			if (this.OverflowMenuUCProp != null)
			{
				string sContainerName, sControlId;
				// Only the container name from the content definition is used to register the
				// control.
				this.OverflowMenuUCProp.GetContentDefinition(out sContainerName, out sControlId);
				MainObject.GenerateUserControl(sContainerName, AbstractFilterBarControlUrl.OverflowMenu, typeof(ContentHtmlControlReferences), this.OverflowMenuUCProp);
			}
		}

		/// <summary>
		/// Get columns that will not be shown by default.
		/// </summary>	
		public override string GetHiddenColumnsNames()
		{
			// Builds the comma-delimited list of hidden column names through the columns node
			// helper, passing the select-columns flag.
			return ColumnsNode.GetHiddenColumnsHelperCommaDelimetedString(EnableSelectColumnsProp, false);
		}

		// Before a selection summary field without a grid field name is added, it gets the
		// InternalName of the first summary item. When there are no summary items it uses its own
		// InternalName. Other nodes pass straight to the base.
		protected override bool OnBeforeNodeAdded(Node node)
		{
			if (node is SelectionSummaryFieldNode item && item.GridFieldName == null)
			{
				// The cast assumes the summary children are IGridItem; FirstOrDefault returns null
				// on an empty set, which the ?? below handles.
				string defaultTitle = ((IEnumerable<IGridItem>)this.ItemsForSummary.Children).FirstOrDefault()?.InternalName;
				item.GridFieldName = defaultTitle ?? node.InternalName;
			}

			return base.OnBeforeNodeAdded(node);
		}

		#region Export To CSV

		/// <summary>
		/// Generate the ExportToCsv event.
		/// </summary>
		protected override void GenerateExportToCsvEvent()
		{
			// The event body is the single Case statement built below, registered as private.
			MainObject.GenerateEvent(K2BEventExportToCsv, GetExportToCsvEventParms(), MethodVisibilityType_Enum.Private);
		}

		// Returns one Case statement keyed on the control's source method. The export-to-CSV
		// branch saves the file on the server. The Excel-app branches create a temporary CSV file,
		// check and parse parameters, and finally build the Excel control and read all data from
		// row 0.
		private List<Sentence> GetExportToCsvEventParms()
		{
			Case opCase = Case.Create();

			// call provider 
			var parms = new List<BaseType>();
			// Arguments for the save-on-server call, in order: format, column-name flag,
			// condition, file name, then the source function.
			parms.Add(Expression.CreateUdt(TransactionFormatUdt, Expression.Create(ControlName, FormatMethod)));
			parms.Add(IfColumnNameExportProp);
			parms.Add(ExportToCsvConditionPropProp);
            parms.Add(ExportFileNamePropProp);
            opCase.When(Expression.Create(ControlName, SourceMethod) == HandledExportToCsv);
			var sourceFunction = Expression.Create(ControlName, SourceMethod);
			// The explicit cast throws if Find returns a non-Node object. A null result passes the
			// cast, and the is-check then leaves the source function without a control argument.
			Nodes.Node theControl = (Nodes.Node)this.Find(ExportToCsvLayoutObjectControlPropProp);
			if(theControl is Node)
			    sourceFunction.Parameters.Add(theControl.FullyQualifiedName);
			parms.Add(sourceFunction);
            // The server-file statement runs only when the export method is synchronous.
            Sentence ifGxExtCgi = If(ExportMethodNameIsSync).Then(Sentence.CreateStatement(Expression.Create("Me", "ServerFile"), K2BConstants.AutoGeneratedSuffixCSV));
            // The If fires when the save-on-server result, checked with the no-empty-string
            // function, is not the empty string.
            Sentence ifStatement = Sentence.GenerateIf(Expression.Create(Expression.Create(ControlName, SaveFileOnServerMethod, parms.ToArray()), FacetHelper.Instance.FuncNoEmptyString, EmptyValue.Create(EmptyValue.EmptyValueType_Enum.String),
               Operator.NotEqual), ifGxExtCgi);
			opCase.Do(Sentence.GenerateAssignment(ExportToCsvParmVar, FileNameDirectoryStringUdt), ifStatement);

			opCase.When(Expression.Create(ControlName, SourceMethod) == HandledExcelApp);
			opCase.Do(Sentence.GenerateStatement(Expression.Create(ExportToCsvParmVar, FileNameStringUdt), Expression.Create(ControlName, CreateTempFileMethod), FileExtensionCSV));

			if (((GridColumnsNode)this.Columns).UseExportExcelExtendedCode)
			{
				ExportExcelActionToken excelActionToken = new ExportExcelActionToken();
				excelActionToken.CommentCase = "Extended Code";
				excelActionToken.ActionDescription = ExportExcelActionToken.ActionType.ExcelPipe;
				opCase.Do(excelActionToken);
			}
			// Both ifs test for zero parameters. The first reports the pipe parameter-count error,
			// and the second sets the error variable to 1 and assigns the no-template file name.
			Sentence ifParmsEmptyPipe = If(Expression.Create(Expression.Create(ExportToCsvParmVar, "Count"), Operator.Equal, CommonMainObject.ZeroIntValue));
			ifParmsEmptyPipe.Then(Sentence.GenerateStatement(Expression.Create(ControlName, HelpPipeErrorParametersCount)));
			ifParmsEmptyPipe.EndIf();

			opCase.Do(ifParmsEmptyPipe);

			Sentence ifParmsEmpty = If(Expression.Create(Expression.Create(ExportToCsvParmVar, "Count"), Operator.Equal, CommonMainObject.ZeroIntValue));
			ifParmsEmpty.Then(Sentence.GenerateAssignment(CommonMainObject.ExtCgiErrorVar, CommonMainObject.OneIntValue),
				Sentence.GenerateAssignment(ControlName, NoTemplateFileName));
			ifParmsEmpty.EndIf();

			opCase.Do(ifParmsEmpty);

			// After the empty checks, parameters are parsed, and an If on the end-of-parsing check
			// is added with the first item as its argument.
			Sentence parmsParsingGridExportToCSV = ParmsParsing(CommonMainObject, ExportToCsvParmVar);
			opCase.When(Expression.Create(ControlName, SourceMethod) == HandledExcelApp);
			opCase.Do(parmsParsingGridExportToCSV);
			parms = new List<BaseType>();
			parms.Add(Expression.Create(ExportToCsvParmVar, "Item(1)"));
			Sentence ifEndParmsParsing = If(Expression.Create(EndParmsParsing, parms.ToArray()));
			ifEndParmsParsing.EndIf();

			opCase.Do(ifEndParmsParsing);

			opCase.When(Expression.Create(ControlName, SourceMethod) == HandledExcelApp, true);

			Function functionCall = Expression.Create(Expression.Create(ControlName,
				CreateExcelControlMethod, new BaseType[] { Expression.Create(Expression.Create(GlobalsConstant.K2BNetGeneratedFormPrefix + GlobalsConstant.ServerUdPkg + ", "
				+ GlobalsConstant.ServerUdPkg + GlobalsConstant.ExcelServer + "." + LanviRa.Utils.Constants.GXXmlDoc + GlobalsConstant.DocElementType, Operator.DotName),
				Expression.Create(GlobalsConstant.K2BNetGeneratedFormPrefix + GlobalsConstant.ServerUdPkg + GlobalsConstant.ExcelServer + LanviRa.Utils.Constants.GXXmlDoc
				+ GlobalsConstant.DocElementType + GlobalsConstant.Plain)) }, Operator.New),
				Expression.Create(LanviRa.Utils.Constants.GXXmlDoc + LanviRa.Utils.Constants.UploadInformationMethod), new BaseType[] { Expression.CreateInVariable(Expression.CreateTypeUdt(GlobalsConstant.DoucumentRefUdt)) });
			// The Excel control creation result is combined with the true value; if it holds, all
			// data is read into the parameter variable starting at 0.
			opCase.Add(Sentence.GenerateIf(Expression.Create(functionCall, FacetHelper.Instance.K2BTrueValue),
			   Sentence.GenerateStatement(Expression.Create(Expression.CreateInVariable(ExportToCsvParmVar, typeof(void)), Expression.Create(typeof(void), LanviRa.Utils.Constants.GxExcel + "." + ControlName + "." + GlobalsConstant.ReadallMethod), new BaseType[] { CommonMainObject.ZeroIntValue }))));
			opCase.EndCase();

			var sentences = new List<Sentence>() { opCase };

			return sentences;
		}

		#endregion

		#region Import From CSV
		/// <summary>
		/// Generate the ImportFromCsv event.
		/// </summary>
		protected override void GenerateImportFromCsvEvent()
		{
			// Unlike the CSV export event, no visibility is passed here, so the generator's
			// default applies.
			MainObject.GenerateEvent(K2BEventImportFromCsv, GetImportFromCsvEventParms());
		}


		/// <summary>
		/// Generates all the parameters of the method ImportFromCsv
		/// </summary>
		/// <returns></returns>
		private List<Sentence> GetImportFromCsvEventParms()
		{

			List<Sentence> comands = new List<Sentence>();
			var eventComents = Sentence.GenerateComment(FacetHelper.Instance.GetEventComment(ColumnExportedPropertyProp, FacetHelper.Instance.FuncImportFromCsv), true);
			comands.Add(eventComents);
			// The import method is called with, as its only argument, the result of an inner call
			// to the same method that takes an output file-name variable.
			Function functionCall = Expression.Create(ImportFromCsvCtlProp, ImportFromCsvMethodProp, new BaseType[] { Expression.Create(ImportFromCsvCtlProp, ImportFromCsvMethodProp, new BaseType[] { Expression.Create(Expression.CreateVariable("FileName", (VariableType)GenexusTypes.character.Instance, ParameterModifier_Enum.Out)) }) });

			comands.Add(Sentence.GenerateAssignment(FileNameStringVar, functionCall, false));

			if (((GridColumnsNode)this.Columns).UseExportExcelExtendedCode)
			{
				ExportExcelActionToken excelActionToken = new ExportExcelActionToken();
				excelActionToken.CommentCase = "Extended Code";
				excelActionToken.ActionDescription = ExportExcelActionToken.ActionType.ExcelPipe;

				comands.Add(excelActionToken);
			}
			// Both checks test whether the shared parameter collection is empty, mirroring the
			// export event's checks but against a different variable.
			Sentence ifParmsEmptyPipe = If(Expression.Create(Expression.Create(FacetHelper.Instance.AllParmsVar, "Count"), Operator.Equal, CommonMainObject.ZeroIntValue));
			ifParmsEmptyPipe.Then(Sentence.GenerateStatement(Expression.Create(ImportFromCsvCtlProp, HelpPipeErrorParametersCount)));
			ifParmsEmptyPipe.EndIf();
			comands.Add(ifParmsEmptyPipe);

			// This checks the import parameter variable.
			Sentence ifParmsEmpty = If(Expression.Create(Expression.Create(FacetHelper.Instance.AllParmsVar, "Count"), Operator.Equal, CommonMainObject.ZeroIntValue));
			ifParmsEmpty.Then(Sentence.GenerateAssignment(CommonMainObject.ExtCgiErrorVar, CommonMainObject.OneIntValue),
				Sentence.GenerateAssignment(ImportFromCsvCtlProp, NoTemplateFileName));
			ifParmsEmpty.EndIf();

			comands.Add(ifParmsEmpty);

			Sentence parmsParsingGridImportFromCSV = ParmsParsing(CommonMainObject, FacetHelper.Instance.AllParmsVar);

			comands.Add(parmsParsingGridImportFromCSV);
			var parms = new List<BaseType>();
			parms.Add(Expression.Create(FacetHelper.Instance.AllParmsVar, "Item(1)"));
			Sentence ifEndParmsParsing = If(Expression.Create(EndParmsParsing, parms.ToArray()));
			ifEndParmsParsing.EndIf();

			comands.Add(ifEndParmsParsing);

			Case opCase = Case.Create();

			opCase.When(Expression.Create(ImportFromCsvLayoutObjectControlPropProp, SourceMethod) == HandledExcelApp);

			functionCall = Expression.Create(Expression.Create(ImportFromCsvLayoutObjectControlPropProp,
				CreateExcelControlMethod, new BaseType[] { Expression.Create(Expression.Create(GlobalsConstant.K2BNetGeneratedFormPrefix + GlobalsConstant.ServerUdPkg + ", "
				+ GlobalsConstant.ServerUdPkg + GlobalsConstant.ExcelServer + "." + LanviRa.Utils.Constants.GXXmlDoc + GlobalsConstant.DocElementType, Operator.DotName),
				Expression.Create(GlobalsConstant.K2BNetGeneratedFormPrefix + GlobalsConstant.ServerUdPkg + GlobalsConstant.ExcelServer + LanviRa.Utils.Constants.GXXmlDoc
				+ GlobalsConstant.DocElementType + GlobalsConstant.Plain)) }, Operator.New),
				Expression.Create(LanviRa.Utils.Constants.GXXmlDoc + LanviRa.Utils.Constants.UploadInformationMethod), new BaseType[] { Expression.CreateInVariable(Expression.CreateTypeUdt(GlobalsConstant.DoucumentRefUdt)) });
			// Uses an AlwaysTrue operator, so the body's create-from-Excel statement is not gated
			// by a comparison the way the export version is.
			opCase.Add(Sentence.GenerateIf(Expression.Create(functionCall, Operator.AlwaysTrue),
				Sentence.GenerateStatement(Expression.Create(Expression.CreateInVariable(FacetHelper.Instance.AllParmsVar, typeof(void)), Expression.Create(typeof(void), LanviRa.Utils.Constants.GxExcel + "." + ImportFromCsvCtlProp + "." + GlobalsConstant.CreateFromExcelMethod), new BaseType[] { CommonMainObject.ZeroIntValue }))));

			opCase.EndCase();

			comands.Add(opCase);

			return comands;
		}

		#endregion
		// Returns the first subfile grid with grid-with-prompt enabled, scanning every web form
		// node's editors in order, or null when none qualifies.
		public SubfileGridNode ParametersTransaction()
		{
			// The foreach casts each WebFormNode child to WebPanelNode, so a child of another type
			// would throw InvalidCastException.
			foreach (WebPanelNode node in Editors.Children.Get<WebFormNode>())
			{
				foreach (SubfileGridNode subfileNode in Editors[node.Name].Children.Get<SubfileGridNode>())
				{
					if (subfileNode != null && subfileNode.EnableGenGridWithPromptProp)
						return subfileNode;
				}
			}
			return null;
		}
	}
}
