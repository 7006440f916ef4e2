/*
 * Builds the grid node of a web panel: its attributes declare the internal controls, variables and
 * events a grid may need, with names formed from the node's InternalName. At generation time the
 * node adds only what its enabled features require. GetVariables and ContainedGenerator check the
 * same features (order-by control, aggregations, column filters, export), so each variable appears
 * together with the control that uses it. GetGridColumnGenerator picks a generator for each
 * column. Attribute columns go through GetAttributeColumnGenerator, which may drop obscured
 * values, show them unformatted, or use the nested conditional-link generator when the
 * OnLineActivate event builds a link tied to a conditional class.
 */
using Artech.Architecture.Common.Objects;
using Artech.Core.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.ControlProperty;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PostProcess;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.ReusableAnalysis;
using Jalnora.SELDAZO.Common.TransactionITemProperty;
using Jalnora.SELDAZO.CSharpTypes;
using Jalnora.SELDAZO.NetTypeCollection;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Conditional;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlProperties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Jalnora.SELDAZO.WebPanelBuilderGen.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.RespCols;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.RespCols.RespDevice;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using SELDAZO.Packages.Editors.ToggleFilter.Interop;
using LanviRa.Resources;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Windows.Forms;
using Artech.Core.UI.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each definition pairs a logical name with a generated name in which {InternalName} is
	// replaced by the node's name. The logical names passed to FormVariable and to the child
	// generators ("GridOrders", "ErrorMesasge", "OrderByUC", and so on) must match these strings
	// exactly for the two to line up.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("GridFiltersUC", ControlType_Enum.Composite, ControlVisibilityType_Enum.Internal, "GridFiltersUC_{InternalName}")]
	[ControlDef("GridTotalsUC", ControlType_Enum.Composite, ControlVisibilityType_Enum.Internal, "GridTotalsUC_{InternalName}")]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Internal, "ExcelErr_{InternalName}", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Composite, ControlVisibilityType_Enum.Internal, "ColumnFilterSections_{InternalName}")]
	[ControlDef("SelectColumns", ControlType_Enum.Composite, ControlVisibilityType_Enum.Internal, "K2BSelectColumns{InternalName}")]
	[ControlDef("ExportControl", ControlType_Enum.Composite, ControlVisibilityType_Enum.Internal, "Export_{InternalName}")]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Internal, "ExcelFileName_{InternalName}", true)]
	[ControlDef("OrderByUC", ControlType_Enum.Composite, ControlVisibilityType_Enum.Internal, "OrderByUC_{InternalName}")]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Internal, "SelectedOrderBy_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Internal, "GridOrder_{InternalName}", true)]
	[VariableDef("GridTotal", VariableVisibilityType_Enum.Internal, "GridTotal_{InternalName}", true)]
	[VariableDef("GridColumns", VariableVisibilityType_Enum.Internal, "GridColumns_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Internal, "GridOrders_{InternalName}", true)]
	[VariableDef("GridTotals", VariableVisibilityType_Enum.Internal, "GridTotals_{InternalName}", true)]
	[VariableDef("GridColumn", VariableVisibilityType_Enum.Internal, "GridColumn_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'Export_{InternalName}'", true)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'ToggleContentView_{InternalName}'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.EventSubroutine, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "OrderByUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.EventSubroutine, MethodVisibilityType_Enum.Internal, "'E_HideShowColumns({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Internal, "{InternalName}.OnLineActivate", true)]
	public class GridNode: BaseGridNode, IVariablesGenerator, IGetAvailableConditionalColumnClasses, IGrid, IGenerateObject
	{
		// This is a lazy iterator. The base variables come first, then each feature adds its group
		// of variables. Every Variable is created against varPart, and its type is set before it
		// is yielded.
		public override IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			foreach (FormVariable formVariable in base.GetVariables(varPart))
				yield return formVariable;

			if (this.ShouldGenerateOrderByUserControl())
			{
				// The selected order is kept as a plain VARCHAR, while the collection and its item
				// use the K2BGridOrders type and its nested item type.
				Variable selectedOrderBy = new Variable(varPart);
				selectedOrderBy.Type = eDBType.VARCHAR;
				yield return new FormVariable(selectedOrderBy, "SelectedOrderBy");
				Variable gridOrders = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders", gridOrders);
				yield return new FormVariable(gridOrders, "GridOrders");
				Variable gridOrder = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridOrders.K2BGridOrdersItem", gridOrder);
				yield return new FormVariable(gridOrder, "GridOrder");
			}

			// The totals collection and its item variable are parsed from "K2BGridTotals" and its
			// nested "Column" type.
			if (this.GridContainsAggregations())
			{
				Variable gridTotals = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals", gridTotals);
				yield return new FormVariable(gridTotals, "GridTotals");
				Variable gridTotal = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridTotals.Column", gridTotal);
				yield return new FormVariable(gridTotal, "GridTotal");
			}

			if (this.GridContainsColumnFilters())
			{
				Variable gridColumns = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo", gridColumns);
				yield return new FormVariable(gridColumns, "GridColumns");
				Variable gridColumn = new Variable(varPart);
				DataType.ParseInto(this.FormDesignerPart.Model, "K2BGridColumnInfo.Column", gridColumn);
				yield return new FormVariable(gridColumn, "GridColumn");
			}

			// These variables are added only when the exported file is not sent in the HTTP
			// response. The file name then takes the GeneXus Url domain, and the error message is
			// a 512-long LONGVARCHAR.
			if (this.ShouldGenerateExport() && !this.ExportGenerator.ExportSpreadSheet.IncludeInHttpResponse)
			{
				Variable excelFileName = new Variable(varPart);
				excelFileName.DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus", "Url"));
				yield return new FormVariable(excelFileName, "ExcelFileName");
				Variable errorMessage = new Variable(varPart);
				errorMessage.Type = eDBType.LONGVARCHAR;
				errorMessage.Length = 512;
				yield return new FormVariable(errorMessage, "ErrorMesasge");
			}
		}

		// Appends the distinct ConditionClassApply values of an attribute's column checks to the
		// caller's list. If the object is not a transaction attribute, or its data properties,
		// column or checks are null, the list is left unchanged.
		public void GetAvailableConditionalColumnClasses(KBObject obj, List<string> conditionalClasses)
		{
			if (obj.Type == ObjClass.TransactionAttribute)
			{
				TransactionAttribute atttribute = obj as TransactionAttribute;
				if (atttribute.DataProperties != null)
				{
					if (atttribute.DataProperties.Column != null)
					{
						if (atttribute.DataProperties.Column.FChecks != null)
						{
							foreach (FColumnCheck columnCheck in atttribute.DataProperties.Column.FChecks)
							{
								if (columnCheck.Expression != null)
								{
									// Only checks that target a row or a column count, and only
									// when the expression's runtime type is exactly Condition, so
									// subclasses of Condition are skipped.
									if ((columnCheck.ConditionTarget == FConditionTarget.Row ||
										 columnCheck.ConditionTarget == FConditionTarget.Column) &
										columnCheck.Expression.GetType() == typeof(Condition))
									{
										// The list may already hold classes from earlier calls.
										// The Contains check keeps it free of duplicates across
										// several attributes.
										if (!conditionalClasses.Contains(((Condition)columnCheck.Expression).ConditionClassApply))
											conditionalClasses.Add(((Condition)columnCheck.Expression).ConditionClassApply);
									}
								}
							}
						}
					}
				}
			}
		}

		// The checks run in this order: obscuring, then the conditional link, then the base
		// generator. The first match wins.
		public override IObjectGenerator GetAttributeColumnGenerator(DataItem dataItem, bool isRecordsGrid, bool checkIfObscure, Func<DataItem, bool> shouldObscureValue)
		{
			ConditionalRow existsCond = null;
			ConditionalColumns condColumns = null;
			Condition colCond = null;
			if (checkIfObscure)
			{
				var att = Jalnora.SELDAZO.ObjectDesigner.UDM.DataItem.CreateFromDataItem(dataItem);
				if (FormatHelper.IsObscured(att))
				{
					// A null result means no column generator is made for an item that is already
					// obscured.
					return null;
				}
				// Two things must both hold: the attribute can be obscured in the model, and the
				// caller's predicate returns true. A missing predicate counts as "do not obscure".
				if (CanBeObscuredHelper.PotentialObscure(this.Model, att) && shouldObscureValue != null && shouldObscureValue(dataItem))
				{
					TextBoxWithoutFormattingGenerator t = new TextBoxWithoutFormattingGenerator(this.Model, dataItem);
					t.ForceUseLabelCanBeObscured = true;
					return t;
				}
			}

			// The conditional user is looked up from the part that owns the item's definition.
			// Only users that carry a URL lead to the conditional-link generator.
			var user = base.ConditionalUsers.GetConditionalUserForKBObject(dataItem.DefinitionPart.ParentPart);
			if (user != null)
			{
				var conditionalUser = user as IConditionalUserHasURL;
				if (conditionalUser != null)
				{
					if (this.Script.ParsedScript != null)
					{
						// If the script is not parsed or has no OnLineActivate method, control
						// falls through to the base generator.
						Method method = this.Script.ParsedScript.GetSelfMethod(ATMethodDef.METHOD_EVENT_ONLINEACTIVATE.Name);
						if (method != null)
						{
							// This is a substring test on the link's parameter text, so any link
							// whose parameters contain the class name matches. The first such link
							// is used.
							Link linkAndHaveUrlParameter = (from x in method.Descendants<Link>()
															    where x.GetAttributeValue(Link.ATT_PARM).Contains(conditionalUser.GetConditionalClassName())
															    select x).FirstOrDefault();

							if (linkAndHaveUrlParameter != null)
							{
								GridColumnGeneratorWithConditionalLink generator = new GridColumnGeneratorWithConditionalLink(this.Model, dataItem);
								return generator;
							}
						}
					}
				}
			}
			return base.GetAttributeColumnGenerator(dataItem, isRecordsGrid, checkIfObscure, shouldObscureValue);
		}

		// Yields the child generators in a fixed order: the layout first, then the optional
		// controls. GridFilters is always included. The names given here match the ControlDef
		// logical names.
		IEnumerable<IObjectGenerator> ContainedGenerator
		{
			get
			{

				yield return this.LayoutGenerator;

				if (this.GridContainsAggregations())
					yield return new GridTotalsUCGenerator(this.Model, this, "GridTotalsUC");

				if (this.ShouldGenerateOrderByUserControl())
					yield return new OrderByUCGenerator(this.Model, this, "OrderByUC");

				if (this.ShouldGenerateExport())
					yield return new ExportGenerator(this.Model, this, "ExportControl");

				yield return new GridFilters(this.Model, this, "GridFiltersUC");

				if (this.GridContainsColumnFilters())
					yield return new ColumnFilterSectionGenerator(this.Model, this, "ColumnFilterSections");
			}
		}

		// A column generator that renders the attribute through a conditional URL call.
		public class GridColumnGeneratorWithConditionalLink : GridColumnGenerator
		{
			public GridColumnGeneratorWithConditionalLink(Jalnora.Architecture.Common.Objects.KBModel model, Jalnora.SELDAZO.ObjectDesigner.UDM.DataItem d) : base(model, d)	{	}

			/// <summary>
			/// Adds an id equal to the full control id to the inner span, so the rendered cell can
			/// be addressed. If no span is found, the layout is returned unchanged.
			/// </summary>
			protected override LayoutNode GetSpanData()
			{
				LayoutNode spanData = base.GetSpanData();
				LayoutNode node = spanData.FindFromPath("span");
				if (node != null)
				{
					node.AddAttribute("id", CompleteControlId);
				}
				return spanData;
			}

			protected override bool ShouldGenerateParentRenderMethod
			{
				get { return true; }
			}

			/// <summary>
			/// Rewrites the render body around the first CallURLFalse node. If no such call exists,
			/// or it has no argument at this item's index, the base body is kept.
			/// </summary>
			protected override void PutRenderMethodDefaultViewModeBody(Method method)
			{
				CallURLFalse call = (CallURLFalse)method.DescendantNodes.Find(node => node is CallURLFalse);
				if (call != null)
				{
					if (call.Arguments.Count > dataItem.Index)
					{
						// The argument is read before the method is cleared and before any
						// RemoveAt. This keeps the original value available to AddURLAssignement.
						IExpression tempParam = call.Arguments[dataItem.Index].ParameterValue;
						// The call node found earlier is kept in a local, so clearing the method's
						// children does not lose it, and it is reused in the new body.
						method.RemoveAllChildren();
						AttExpr attExpr = new AttExpr(method.KBModel);
						attExpr.Attribute = this.dataItem.DefinitionPart;
						TableBlock tableBlock = new TableBlock(method.KBModel);
						// The attribute expression is bound to the parent generator's editing form
						// and to that form's first table part.
						tableBlock.LocalDataSourcePart = (EditingForm)this.ParentGenerator.ParentPart;
						tableBlock.DataSourcePart = ((EditingForm)this.ParentGenerator.ParentPart).GetFirstTablePart();
						attExpr.Table = tableBlock;
						// With several arguments, the one at this item's index is dropped and the
						// call with the remaining arguments feeds the URL assignment. With a single
						// argument, it is replaced by the attribute expression and the whole call
						// feeds the assignment.
						if (call.Arguments.Count > 1)
						{
							// For example, with three arguments and index 1, the second argument
							// is removed and the call keeps two.
							call.Arguments.RemoveAt(dataItem.Index);
							AddURLAssignement(method, call, tempParam);
						}
						else
						{
							call.Arguments[dataItem.Index].ParameterValue = attExpr;
							AddURLAssignement(method, call, tempParam);
						}
					}
					else
					{
						base.PutRenderMethodDefaultViewModeBody(method);
					}
				}
				else
				{
					base.PutRenderMethodDefaultViewModeBody(method);
				}
			}
		}

		// Chooses a column generator from the runtime type of the item. Items of the DataItem type
		// accepted by GetAttributeColumnGenerator are treated as attributes, and all other items
		// as details or links.
		public override IObjectGenerator GetGridColumnGenerator(Jalnora.SELDAZO.ObjectDesigner.UDM.DataItem dataItem, bool isRecordsGrid)
		{
			if (!(dataItem is DataItem))
			{
				// An item defined by a table is rendered as a details column.
				if (dataItem.DefinitionPart.Type == ObjClass.Table)
				{
					return new GridColumnGeneratorForDetails(this.Model, dataItem);
				}
				else
				{
					// Any other non-attribute item is cast to IMasterDetailLinkProvider. If the
					// item does not implement it, the cast yields null.
					return new GridColumnGeneratorWithMasterDetailsLink(this.Model, dataItem as IMasterDetailLinkProvider);
				}
			}
			else
			{
				// Attribute columns always go through the obscuring checks, using
				// GetObscureTexBoxInEditivePartIfNecessary as the predicate.
				return this.GetAttributeColumnGenerator(dataItem as DataItem, isRecordsGrid, true, this.GetObscureTexBoxInEditivePartIfNecessary);
			}
		}
	}
}
