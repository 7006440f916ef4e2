/*
 * Emits event-code text for a designed grid into StringBuilders. The save-settings block loads the
 * stored grid configuration, updates it and saves it back. The load block wraps conditional row
 * classes in a Do Case. Hideable columns are found by ShouldGenerateRuntimeColumnSelection, and
 * AppendSpecificSaveSettingsCode walks the sequences it returns to emit one Case per column.
 * Column children are gathered by selection path into a new collection on every property read. The
 * class attributes declare the methods, controls and variables whose names are built from
 * InternalName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using LanviRa.Utils;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Framework.Properties;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Types.VariableRootProperties;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Tag;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework.Navigation;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Controls;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Factory;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.RichText;
using Jalnora.Common.Text;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Udm.Framework;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Packages.Editors.UI;
using Jalnora.Genexus.Common.CodeGenerator;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Root.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
// Each name pattern below carries an {InternalName} placeholder, so the defined method, control
// and variable names differ for every grid node on a form.
[MethodDef("SwitchToGridView", MethodType_Enum.Private, MethodVisibilityType_Enum.ClientContext, "'ToggleContentView_{InternalName}'", true)]
[ControlDef("SelectColumns", ControlType_Enum.Native, ControlVisibilityType_Enum.Public, "SELDAZOSelectColumns{InternalName}", false)]
[MethodDef("ImportFromCsv", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'ImportFromCsv_{InternalName}'", true)]
[ControlDef("ImportFromCsvCtl", ControlType_Enum.Native, ControlVisibilityType_Enum.Public, "ImportFromCsvControl_{InternalName}", false)]
[MethodDef("ExportToCsvEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'ExportToCsv_{InternalName}'", true)]
[ControlDef("ExportToCsvControl", ControlType_Enum.Native, ControlVisibilityType_Enum.Public, "ExportToCsv_{InternalName}", false)]

[ControlDef("ColumnFilterSections", ControlType_Enum.Native, ControlVisibilityType_Enum.Public, "ColumnFilterSections_{InternalName}", false)]

[ControlDef("ExportControl", ControlType_Enum.Native, ControlVisibilityType_Enum.Public, "Export_{InternalName}", false)]

[ControlDef("ExtendedGridUC", ControlType_Enum.Native, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]

[ControlDef("OrderByUC", ControlType_Enum.Native, ControlVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}", false)]

[VariableDef("GridMetadataColumnGroup", VariableVisibilityType_Enum.Public, "GridMetadataColumnGroup_{InternalName}", true)]

[VariableDef("SelectedColumnOrder", VariableVisibilityType_Enum.Public, "SelectedColumnOrder_{InternalName}", true)]

[VariableDef("GridMetadataColumn", VariableVisibilityType_Enum.Public, "GridMetadataColumn_{InternalName}", true)]

[VariableDef("GridMetadataActionGroup", VariableVisibilityType_Enum.Public, "GridMetadataActionGroup_{InternalName}", true)]

[VariableDef("GridMetadata", VariableVisibilityType_Enum.Public, "GridMetadata_{InternalName}", true)]

[ControlDef("FreezeColumnTitlesControlContainer", ControlType_Enum.Native, ControlVisibilityType_Enum.Public, "FreezeColumnTitlesContainer_{InternalName}", false)]

[VariableDef("GridOrders", VariableVisibilityType_Enum.Public, "GridOrders_{InternalName}", true)]

[NodeDefinition("Grid", false, "LanviRa.Resources.Icons, Grid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", ManagesChildrenSet = true)]

[VariableDef("GridOrder", VariableVisibilityType_Enum.Public, "GridOrder_{InternalName}", true)]

[VariableDef("ErrorMesasge", VariableVisibilityType_Enum.Public, "ExcelErr_{InternalName}", true)]

[VariableDef("FreezeColumnTitles", VariableVisibilityType_Enum.Public, "FreezeColumnTitles_{InternalName}", true)]

[VariableDef("SelectedOrderBy", VariableVisibilityType_Enum.Public, "SelectedOrderBy_{InternalName}", true)]

[VariableDef("ExcelFileName", VariableVisibilityType_Enum.Public, "ExcelFileName_{InternalName}", true)]

[MethodDef("ApplyGridConfiguration", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_ApplyGridConfiguration({InternalName})'", true)]
[MethodDef("ApplyFreezeColumnTitles", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_ApplyFreezeColumnTitles({InternalName})'", true)]
[MethodDef("OnLineActivateSubroutine", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "'U_OnLineActivate({InternalName})'", true)]
[MethodDef("OnLineActivateEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "{InternalName}.OnLineActivate", true)]
[MethodDef("HideShowColumns", MethodType_Enum.Event, MethodVisibilityType_Enum.Public, "'E_HideShowColumns({InternalName})'", true)]
[MethodDef("OrderByUCClick", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.OrderByChanged", true)]
[MethodDef("ExportEvent", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'Export_{InternalName}'", true)]
[MethodDef("ColumnOrderChanged", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "ExtendedGridUC_{InternalName}.ColumnOrderChanged", true)]
[MethodDef("SelectColumns", MethodType_Enum.Private, MethodVisibilityType_Enum.Public, "'E_SelectColumns({InternalName})'", true)]

public class GridNode : BaseGridNode, IVariablesGenerator, IGrid, IStandardActionsSecurity, IGenerateObject, IVariablesDefinitionGenerator
{
	// The base code is emitted first. Then come the configuration load, update and save, which run
	// only when ShouldGenerateGridConfiguration holds. The order-by copy comes last.
	protected override void AppendSpecificSaveSettingsCode(StringBuilder sb)
	{
		base.AppendSpecificSaveSettingsCode(sb);

		if ((ShouldGenerateGridConfiguration()))
		{
			// The form root supplies the qualified names of the shared GridConfiguration and
			// GridColumn variables that every line below refers to.
			WebFormNode webform = base.FormDesignerPart.RootElement as WebFormNode;
			if ((ShouldGenerateAllowRuntimeColumnSelection()))
			{
				// Runs the LoadAvailableColumns subroutine before the configuration is loaded, but
				// only when runtime column selection is generated at all.
				sb.AppendLine(string.Format("Do {0}", new object[] {this.GetMethodInternalName("LoadAvailableColumns")}));
			}
			// The format arguments are used out of order: {1} is the grid's InternalName inside a
			// !"..." literal. A grid named Grid1 yields
			// SELDAZOLoadGridConfiguration.Call(&Pgmname, !"Grid1", &<GridConfiguration name>).
			sb.AppendLine(string.Format("SELDAZOLoadGridConfiguration.Call(&Pgmname, !\"{1}\", &{0})", webform.GetVariableQualifiedInternalName("GridConfiguration"), base.InternalName));

			IEnumerable<AttributeNode> hideableAtts;
			IEnumerable<VariableNode> hideableVars;
			IEnumerable<SDTVariableNode> hideableSDTVars;
			// The && short-circuits, so the hideable queries are built only when runtime column
			// selection is allowed. The out sequences are read only inside this branch, where both
			// calls have run.
			if ((GetAllowRuntimeColumnSelectionValue()) && (ShouldGenerateRuntimeColumnSelection(out hideableAtts, out hideableVars, out hideableSDTVars)))
			{
				// Emits a loop over the stored GridColumns and matches each column by
				// AttributeName. Attributes match their bare name, variables match "&" plus their
				// name, and SDT variables match "SDT:" plus their name. For example, a variable
				// Total matches "&Total" and gets ShowAttribute from its IsVisibleVariable.
				sb.AppendLine(string.Format("For &{0} In &{1}", webform.GetVariableQualifiedInternalName("GridColumn"), webform.GetVariableQualifiedInternalName("GridConfiguration") + ".GridColumns"));
				sb.AppendLine("\tDo Case");
				foreach (AttributeNode att in hideableAtts)
				{
					sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"{0}\"", att.InternalName, webform.GetVariableQualifiedInternalName("GridColumn")));
					sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", att.GetVariableQualifiedInternalName("IsVisibleVariable"), webform.GetVariableQualifiedInternalName("GridColumn")));
				}
				foreach (VariableNode var in hideableVars)
				{
					sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"&{0}\"", var.InternalName, webform.GetVariableQualifiedInternalName("GridColumn")));
					sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableQualifiedInternalName("IsVisibleVariable"), webform.GetVariableQualifiedInternalName("GridColumn")));
				}
				foreach (SDTVariableNode var in hideableSDTVars)
				{
					sb.AppendLine(string.Format("\tCase &{1}.AttributeName = !\"SDT:{0}\"", var.InternalName, webform.GetVariableQualifiedInternalName("GridColumn")));
					sb.AppendLine(string.Format("\t\t&{1}.ShowAttribute = &{0}", var.GetVariableQualifiedInternalName("IsVisibleSDTVariable"), webform.GetVariableQualifiedInternalName("GridColumn")));
				}
				// Closes the Do Case opened before the three column loops, so the emitted Case
				// list always has a matching end even though each loop may add nothing.
				sb.AppendLine("\t\tEndCase");
				sb.AppendLine("EndFor");
			}

			// The freeze setting is copied into the configuration only in RunTime mode, before the
			// save call below writes it out.
			if ((this.FreezeColumnTitles == FreezeColumnTitlesEnum.RunTime))
			{
				sb.AppendLine(string.Format("&{0}.FreezeColumnTitles = &{1}", webform.GetVariableQualifiedInternalName("GridConfiguration"), this.GetVariableQualifiedInternalName("FreezeColumnTitles")));
			}
			// Saves the configuration under the same program name and grid-name literal used by
			// the load call, so the load and save address the same stored entry.
			sb.AppendLine(string.Format("SELDAZOSaveGridConfiguration.Call(&Pgmname, !\"{1}\",&{0}, True)", webform.GetVariableQualifiedInternalName("GridConfiguration"), base.InternalName));
		}

		// Both checks must pass before SelectedOrderBy is set from GridSettingsOrderedBy.
		if ((ShouldGenerateOrderByUserControl()))
		{
			if ((ShouldGenerateOrderByUI()))
			{
				sb.AppendLine(string.Format("&{0} = &{1}", this.GetVariableQualifiedInternalName("SelectedOrderBy"), this.GetVariableQualifiedInternalName("GridSettingsOrderedBy")));
			}
		}
	}

	// Returns true when at least one attribute, variable or SDT variable column can be hidden at
	// run time. The three results are deferred LINQ queries over the GridColumnsNode child. Their
	// filters run again each time they are enumerated: once by IsEmpty here, and again by the
	// caller's foreach.
	public bool ShouldGenerateRuntimeColumnSelection(out IEnumerable<AttributeNode> hideableAtts, out IEnumerable<VariableNode> hideableVars, out IEnumerable<SDTVariableNode> hideableSDTVars)
	{
		hideableAtts = from att in base.GetChildByType<GridColumnsNode>().GetChildrenByType<AttributeNode>()
					   where AllowsRuntimeColumnSelection(att) && IsVisible(att)
					   select att;

		// Variables must also not be hidden intrinsic variables, a check the attribute and SDT
		// queries do not make.
		hideableVars = from var in base.GetChildByType<GridColumnsNode>().GetChildrenByType<VariableNode>()
					   where IsHideableVariable(var) && !IsHiddenIntrinsicVariable(var) && IsVisible(var)
					   select var;
		hideableSDTVars = from var in base.GetChildByType<GridColumnsNode>().GetChildrenByType<SDTVariableNode>()
						  where IsHideableSDTVariable(var) && IsVisible(var)
						  select var;
		return (!(hideableAtts.IsEmpty()) || !(hideableVars.IsEmpty()) || !(hideableSDTVars.IsEmpty()));
	}

	// Appends the Initialize output of every action group under Columns, passing an empty string
	// and the Load event type.
	internal override void LoadComboActions(StringBuilder sb)
	{
		foreach (IInitialize gridColumnElem in base.SelectElements("Columns/ActionGroup"))
		{
			sb.Append(gridColumnElem.Initialize(String.Empty, Event_Type.Load));
		}
	}

	// Filters GridSDTVariables lazily, yielding only those that CommonWebUtils.IsMultiRowSDT
	// accepts.
	internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
	{
		foreach (var gridVar in GridSDTVariables)
		{
			if (CommonWebUtils.IsMultiRowSDT(gridVar))
			{
				yield return gridVar;
			}
		}
	}

	// Builds a new collection on every read. The foreach casts each element under Columns/Variable
	// to VariableNode before adding it.
	internal override BaseCollection<IGridVariableNode> GridVariables
	{
		get
		{
			BaseCollection<IGridVariableNode> grdVars = new BaseCollection<IGridVariableNode>();

			foreach (VariableNode grdVar in base.SelectElements("Columns/Variable"))
			{
				grdVars.Add(grdVar);
			}
			return grdVars;
		}
	}

	// Same pattern as GridVariables, for elements under Columns/SDTVariable cast to
	// SDTVariableNode.
	internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
	{
		get
		{
			BaseCollection<IGridSDTVariableNode> grdVars = new BaseCollection<IGridSDTVariableNode>();

			foreach (SDTVariableNode grdVar in base.SelectElements("Columns/SDTVariable"))
			{
				grdVars.Add(grdVar);
			}
			return grdVars;
		}
	}

	// Same pattern, for elements under Columns/Attribute cast to AttributeNode.
	internal override BaseCollection<IGridAttributeNode> GridAttributes
	{
		get
		{
			BaseCollection<IGridAttributeNode> grdAtts = new BaseCollection<IGridAttributeNode>();

			foreach (AttributeNode grdAtt in base.SelectElements("Columns/Attribute"))
			{
				grdAtts.Add(grdAtt);
			}
			return grdAtts;
		}
	}

	internal override BaseCollection<IInitialize> InGridActions
	{
		get
		{
			BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
			WebFormNode webForm = base.FormDesignerPart.RootElement as WebFormNode;
			// With the Rendering generator, action groups are kept whole. With any other
			// generator, the actions inside each group are listed next to the grid's direct
			// actions. The "|" joins both paths into one selection.
			if (webForm.WebFormGenerator != WebFormGenerators_Enum.Rendering)
			{
				actions.AddRange(base.SelectElements("Columns/Action | Columns/ActionGroup/Action").Cast<IInitialize>());
			}
			else
			{
				actions.AddRange(base.SelectElements("Columns/Action | Columns/ActionGroup").Cast<IInitialize>());
			}
			return actions;
		}
	}

	// This grid node always reports that it handles order selection itself.
	internal override bool HandlesOrderSelectionInGrid()
	{
		return true;
	}

	// Emits nothing when the columns have no conditional row or cell classes.
	internal override void AppendSpecificLoadCode(StringBuilder sb)
	{
		GridColumnsNode gridCols = base.GetChildByType<GridColumnsNode>();
		if (!HasConditionalRowOrCellClasses(gridCols))
		{
			return;
		}

		// With row classes, each condition becomes a Case whose test is cond.Row. The child class
		// code for that row class is emitted under it, and an Otherwise branch passes null.
		// Without row classes, only the null call is emitted, which covers the cell-only case.
		if (HasConditionalRowClasses())
		{
			sb.AppendLine("Do Case");
			foreach (ConditionalThemeClass cond in this.ConditionalRowClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + cond.Row);
				base.AppendChildConditionalClassCodeForRowClass(sb, cond.InternalName);
			}
			sb.AppendLine("Otherwise");
			base.AppendChildConditionalClassCodeForRowClass(sb, null);
			sb.AppendLine("EndCase");
		}
		else
		{
			base.AppendChildConditionalClassCodeForRowClass(sb, null);
		}
	}
}//end of class GridNode
}//end of namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
