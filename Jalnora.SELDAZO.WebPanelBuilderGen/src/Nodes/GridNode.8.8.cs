/*
 * Builds the code text for one grid node in a web panel designer tree, while the class attributes
 * declare the per-grid controls, variables, events and subroutines it relies on. The save-settings
 * method decides which columns can be hidden using the three Hideable helpers and
 * ShouldGenerateRuntimeColumnSelection. It then writes lines that load, adjust and save the grid
 * configuration variable. The collection properties and LoadComboActions read child elements
 * through SelectElements paths under "Columns". AppendSpecificLoadCode emits a Do Case that
 * assigns conditional row classes.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using Artech.Architecture.UI.Framework.Services;
	using Artech.Architecture.UI.Framework.Selection;
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Controls;
	using Artech.Genexus.Common.Parts;
	using Artech.Genexus.Common.Objects;
	using Artech.Genexus.Common.Parts.WebForm;
	using Artech.Genexus.Common.Parts.Layout;
	using Artech.Udm.Framework;
	using Jalnora.SELDAZO;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Attributes;
	using Jalnora.SELDAZO.Common.CodeParseHelper;
	using Artech.Architecture.Common.Nodes;
	using Artech.Architecture.Common.Design;
	using Artech.Architecture.Common.Properties;
	using Jalnora.SELDAZO.Common.Managers;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Parts.Expressions;
	using Artech.Common;
	using Artech.Architecture.Common.Services;
	using System.Text;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing.Design;
	using LanviRa.Resources;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.ToolPanels.Grid;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
	using System.Linq;
	using Artech.Common.Collections;
	using Artech.Genexus.Common.Parts.Validations;
	using Artech.Genexus.Common.Types;


	// Each declared control, variable and method name embeds the {InternalName} placeholder, so
	// every grid gets its own set of names.
	[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), //LanviRa.Resources
				InternalNameVisible = true,
				InternalNameDescription = "Name",
				CaptionProperties = "InternalName",
				ManagesChildrenSet = true)]
	[ControlDef("ExportControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public,
		"Export_{InternalName}", false)]
	[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public,
		"FreezeColumnTitles_{InternalName}", true)]
	[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]
	[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]
	[MethodDef("ExportEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"'Export_{InternalName}'", true)]
	[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]
	[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]
	[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]
	[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public,
		"GridMetadataActionGroup_{InternalName}", true)]
	[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public,
		"GridMetadataColumn_{InternalName}", true)]
	[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public,
		"GridMetadataColumnGroup_{InternalName}", true)]
	[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]
	[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]
	[MethodDef("OrderByUCClick", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"ExtendedGridUC_{InternalName}.OrderByChanged", true)]
	[MethodDef("ColumnOrderChanged", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
	[MethodDef("ExportToCsvEvent", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
		"'ExportToCsv_{InternalName}'", true)]
	[ControlDef("ExportToCsvControl", ControlType_Enum.Button, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]
	[ControlDef("SelectColumns", ControlType_Enum.Button, ControlVisibilityType_Enum.Public,
			   "K2BSelectColumns{InternalName}", false)]
	[MethodDef("SwitchToGridView", MethodType_Enum.Event, MethodVisibilityType_Enum.Private,
			   "'ToggleContentView_{InternalName}'", true)]
	[ControlDef("ImportFromCsvCtl", ControlType_Enum.Button,
			   ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
	[MethodDef("ImportFromCsv", MethodType_Enum.Event, MethodVisibilityType_Enum.Public,
			   "'ImportFromCsv_{InternalName}'", true)]
	[ControlDef("ColumnFilterSections", ControlType_Enum.Button,
			   ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]
	[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Button,
			   ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]
	[ControlDef("OrderByUC", ControlType_Enum.Button,
		ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[ControlDef("ExtendedGridUC", ControlType_Enum.Button,
		ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]
	[MethodDef("ApplyGridConfiguration", MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
	[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.PublicAddress, "'U_OnLineActivate({InternalName})'", true)]
	[MethodDef("OnLineActivateEvent", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
	[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
	[MethodDef("SelectColumns", MethodType_Enum.Event,
		MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]
	[MethodDef("HideShowColumns", MethodType_Enum.Subroutine,
		MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
	public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
	{

		protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
		{
			// Stays null outside the grid-configuration branch and is only read inside it.
			WebFormNode webFormNode = null;

			// Base save code is written first, so the grid-specific lines below always follow it
			// in the generated text.
			base.AppendSpecificSaveSettingsCode(sb);

			if (ShouldGenerateGridConfiguration())
			{
				// The `as` cast yields null if the root element is not a WebFormNode, and every
				// ChildElements call below would then throw, so the root must be a WebFormNode
				// here.
				webFormNode = this.FormDesignerPart.RootElement as WebFormNode;

				if (ShouldGenerateAllowRuntimeColumnSelection())
				{
					// Available columns are loaded before the stored configuration is read, so the
					// load call below sees the current column list.
					this.AddTextToSb(sb, "Do " + this.LoadAvailableColumns.Name);
				}

				// The first GridConfiguration child is formatted through ToString as the variable
				// name after "&"; First throws if the form has no such child, so this branch needs
				// one.
				this.AddTextToSb(sb, string.Format("K2BLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})",
													webFormNode.ChildElements("GridConfiguration").First<Node>(),
													this.InternalName));

				// Per-column visibility is only written when runtime selection is on and at least
				// one column is hideable; the out sequences are then reused for the three loops
				// below.
				if (GetAllowRuntimeColumnSelectionValue() &&
					ShouldGenerateRuntimeColumnSelection(out var hideableAtts, out var hideableVars, out var hideableSDTVars))
				{
					// Emits a loop over the configuration's GridColumns collection, using the
					// first GridColumn child as the loop variable.
					this.AddTextToSb(sb, string.Format("For &{0} In &{1}",
											   webFormNode.ChildElements("GridColumn").First<Node>(),
											   webFormNode.ChildElements("GridConfiguration").First<Node>() + ".GridColumns"));

					this.AddTextToSb(sb, "\tDo Case");

					// One Case pair is emitted per hideable column. The pair matches the column by
					// name and copies that node's visibility variable into ShowAttribute. For
					// example, attribute CustomerName yields Case &col.AttributeName =
					// !"CustomerName".
					foreach (AttributeNode att in hideableAtts)
					{
						this.AddTextToSb(sb, string.Format("\tCase &{1}.AttributeName = !\"{0}\"",
															att.AttributeName, webFormNode.ChildElements("GridColumn").First<Node>()));

						this.AddTextToSb(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}",
														   att.ChildElements("IsVisibleVariable").First<Node>(),
														   webFormNode.ChildElements("GridColumn").First<Node>()));
					}
					// Variable columns are matched with an "&" prefix on the name, so a variable
					// and an attribute with the same name stay separate cases.
					foreach (VariableNode var in hideableVars)
					{
						this.AddTextToSb(sb, string.Format("\tCase &{1}.AttributeName = !\"&{0}\"",
															var.VariableName,
															webFormNode.ChildElements("GridColumn").First<Node>()));

						this.AddTextToSb(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}",
														   var.ChildElements("IsVisibleVariable").First<Node>(),
														   webFormNode.ChildElements("GridColumn").First<Node>()));
					}
					// SDT columns use an "SDT:" prefix and their IsVisibleSDTVariable child
					// instead of IsVisibleVariable.
					foreach (SDTVariableNode sdtvar in hideableSDTVars)
					{
						this.AddTextToSb(sb, string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"",
															sdtvar.VariableName, webFormNode.ChildElements("GridColumn").First<Node>()));

						this.AddTextToSb(sb, string.Format("\t\t&{1}.ShowAttribute = &{0}",
														   sdtvar.ChildElements("IsVisibleSDTVariable").First<Node>(),
														   webFormNode.ChildElements("GridColumn").First<Node>()));
					}
					this.AddTextToSb(sb, "\t\tEndCase");

					this.AddTextToSb(sb, "EndFor");
				}

				// Only the Runtime freeze mode copies the FreezeColumnTitles variable into the
				// configuration before it is saved.
				if (GetFreezeColumnTitlesValue() == FreezeColumnTitlesEnum.Runtime)
				{
					this.AddTextToSb(sb, string.Concat(new string[]
					{
						"&",
						webFormNode.ChildElements("GridConfiguration").First<Node>().ToString(),
						".FreezeColumnTitles = &",
						this.FreezeColumnTitles
					}));
				}

				// Saving comes last so the stored configuration includes the visibility and freeze
				// values assigned above.
				this.AddTextToSb(sb, string.Format("K2BSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)",
													webFormNode.ChildElements("GridConfiguration").First<Node>(),
													this.InternalName));
			}

			// Runs whether or not grid configuration is generated, copying the ordered-by setting
			// into SelectedOrderBy when the order-by user control and its UI are both generated.
			if (ShouldGenerateOrderByUserControl() && ShouldGenerateOrderByUI())
			{
				this.AddTextToSb(sb, string.Concat(new string[]
			   {
					"&",
					this.SelectedOrderBy,
					" = &",
					this.GridSettingsOrderedBy
			   }));
			}
		}

		// Returns false when the attribute's FullName equals an SDT column's name plus "." plus
		// the attribute name. For example, SDT column Customer and an attribute with FullName
		// "Customer.Name" is not hideable on its own.
		bool HideableAtt(AttributeNode att)
		{
			return !(from sdt in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
				select sdt.VariableName + "." + att.AttributeName).Contains(att.FullName);
		}

		// Returns false as soon as any SDT column's referenced SDT contains an element with the
		// variable's name, and true when no SDT column does, including when there are none.
		bool HideableVar(VariableNode variable)
		{
			foreach (var sdtvar in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>())
			{
				if (KBUtils.SdtContainsAttribute(sdtvar.VariableReferencedSDT, variable.VariableName))
				{
					return false;
				}
			}

			return true;
		}

		// Returns false when the variable's name appears among the names of the SDT variable
		// columns under the grid's GridColumnsNode.
		bool HideableSDT(SDTVariableNode variable)
		{
			return !(from sdt in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
				     select sdt.VariableName).Contains(variable.VariableName);
		}



		// The three results are deferred LINQ queries, so child lookups and the Hideable checks
		// run again each time a caller enumerates them. The method returns true when at least one
		// of the three sequences has an element.
		public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts,
			out IEnumerable<VariableNode> hideableVars,
			out IEnumerable<SDTVariableNode> hideableSDTVars)
		{
			hideableAtts = from att in this.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
						   where Filter.Hideable(att) && HideableAtt(att)
						   select att;
			hideableVars = from @var
						   in this.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
						   where Filter.Hideable(@var) && HideableVar(@var) && Filter.Hideable(@var)
						   select @var;
			hideableSDTVars = from @var in this.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
							  where Filter.Hideable(@var) && HideableSDT(@var)
							  select @var;

			return !hideableSDTVars.IsEmpty() ||
				   !hideableAtts.IsEmpty() ||
				   !hideableVars.IsEmpty();
		}
		/// <summary>
		/// Loads the combo actions creation
		/// </summary>
		internal override void LoadComboActions(StringBuilder sb)
		{
			// ToList takes a snapshot of the action groups under Columns. Each group's Initialize
			// output for the Load event is appended as its own line.
			foreach (IInitialize node in SelectElements<ActionGroupNode>("Columns/ActionGroup").OfType<IInitialize>().ToList<IInitialize>())
				sb.AppendLine(node.Initialize(string.Empty, Event_Type.Load, null));
		}

		/// <summary>
		/// Returns the Multirow SDT Variable list
		/// </summary>
		internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
		{
			// Yields the SDTVariables lazily, so the source is read only while the caller
			// enumerates.
			foreach (var sdtVar in this.SDTVariables)
				yield return sdtVar;
		}

		/// <summary>
		/// Returns the Grid Variables (Variables defined inside the grid)
		/// </summary>
		internal override BaseCollection<IGridVariableNode> GridVariables
		{
			get
			{
				// A fresh collection is built on every get, so adding to or removing from the
				// result does not change the node's children.
				var variables = new BaseCollection<IGridVariableNode>();

				//Variables
				foreach (VariableNode varNode in SelectElements<VariableNode>("Columns/Variable").OfType<VariableNode>())
					variables.Add(varNode);

				return variables;
			}
		}

		internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
		{
			get
			{
				// Built anew on every get from the SDTVariable elements directly under Columns;
				// action groups and other element types are left out.
				var variables = new BaseCollection<IGridSDTVariableNode>();

				//Variables
				foreach (SDTVariableNode varNode in SelectElements<SDTVariableNode>("Columns/SDTVariable"))
					variables.Add(varNode);

				return variables;
			}
		}
		/// <summary>
		/// Returns the Grid Attributes (Attributes defined inside the grid)
		/// </summary>
		internal override BaseCollection<IGridAttributeNode> GridAttributes
		{
			get
			{
				// Built anew on every get, holding only Attribute elements directly under Columns
				// in their selection order.
				var attributes = new BaseCollection<IGridAttributeNode>();

				//Attributes
				foreach (AttributeNode attNode in SelectElements<AttributeNode>("Columns/Attribute"))
					attributes.Add(attNode);

				return attributes;
			}
		}


		internal override BaseCollection<IInitialize> InGridActions
		{
			get
			{
				BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();

				// With the TWG generator, whole action groups are collected as items. Otherwise
				// actions nested inside groups are collected one by one instead of the groups
				// themselves.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.TWG)
					actions.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup"));
				else
					actions.AddRange(this.SelectElements<IInitialize>("Columns/Action | Columns/ActionGroup/Action"));

				return actions;
			}
		}

		internal override bool HandlesOrderSelectionInGrid()
		{
			// This grid type always reports that it handles order selection inside the grid.
			return true;
		}

		internal override void AppendSpecificLoadCode(StringBuilder sb)
		{
			GridColumnsNode gridColumnsNode = base.GetChildByType<GridColumnsNode>();
			// Nothing is emitted unless the grid has conditional row or cell classes.
			if (this.HasConditionalRowOrCellClasses(gridColumnsNode))
			{
				if (this.HasConditionalRowClasses())
				{
					this.AddTextToSb(sb, "Do Case");

					// Each conditional class becomes one Case with its formula, in the listed
					// order, followed by the child code for that class name.
					foreach (ConditionalThemeClass conditionalThemeClass in base.ConditionalRowClasses.ConditionalClasses)
					{
						this.AddTextToSb(sb, "Case " + conditionalThemeClass.FormulaValue);
						base.AppendChildConditionalClassCodeForRowClass(sb, conditionalThemeClass.ClassName);
					}
					this.AddTextToSb(sb, "Otherwise");
					// The Otherwise branch passes a null class name, so child code still runs for
					// rows that match no formula.
					base.AppendChildConditionalClassCodeForRowClass(sb, null);

					this.AddTextToSb(sb, "EndCase");
				}
				else
				{
					// Without row classes the child code is emitted once with a null class name,
					// leaving any conditional cell classes to that child code.
					base.AppendChildConditionalClassCodeForRowClass(sb, null);
				}
			}
		}

	}
}
