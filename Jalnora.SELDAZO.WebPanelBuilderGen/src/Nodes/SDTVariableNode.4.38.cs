/*
 * Defines a designer node bound to one field of a structured data type (SDT), resolved from the
 * node's SDT reference and the dotted FieldSpecifier path. Within a grid it emits lines of
 * procedural code that assign the column header class and the conditional cell class to the node's
 * variable control. Both come from a class list that depends on the form generator. The control
 * and variable keys declared on the class are resolved through GetEffectiveAttributeOrVariableName
 * by the name getters. The SDT, the field item and its type are looked up again on every property
 * access, with no caching.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Columns;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Columns.Attributes;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys used below, such as Variable, Label, TableContainer and ContextHelpImage, are the
	// ones the getters pass to GetEffectiveAttributeOrVariableName; each is declared here with a
	// name template that contains {InternalName}.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Required, "SDTVar_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Required, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Required, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Required, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Required, "SelectionSummary_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Walks FieldSpecifier one segment at a time down the SDT structure tree and writes a path
		// that inserts Item(0) wherever a level is a collection. For example, with a
		// non-collection root, a collection level Lines and a leaf Amount, "Lines.Amount" becomes
		// "Lines.Item(0).Amount".
		private string GetFieldSpecifier()
		{
			SDT sdtObject = GetSDTFromReference(this.SDT);
			SDTStructurePart structurePart = sdtObject.Parts.Get<SDTStructurePart>();
			string[] levels = FieldSpecifier.Split('.');
			StringBuilder sb = new StringBuilder();
			IEnumerable<IStructureItem> structureItems = null;
			int lastLevel = 0;

			ISDTStructureItem item = (ISDTStructureItem)structurePart.Root;
			//Iterate over the passed levels while the current item is a level
			for (int i = 0; i < levels.Length && item is SDTLevel; i++)
			{
				SDTLevel level = item as SDTLevel;
				string field = levels[i];

				if (i > 0)
					sb.Append(".");

				if (level.IsCollection)
					sb.Append("Item(0).").Append(field);
				else
					sb.Append(field);

				//Find the field among the level items
				structureItems = level.Items.Where(structureItem => field.Equals(structureItem.Name, StringComparison.OrdinalIgnoreCase));
				// An unknown segment throws instead of returning null. Names match
				// case-insensitively, and the first match wins.
				if (structureItems.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(Resources.GetString("RS_UnableToLocateSDTField", true), field, sdtObject.Name));

				item = (ISDTStructureItem)structureItems.ElementAt(0);
				lastLevel = i;
			}

			// Returns null when the path ends on a level rather than a field, or when the walk
			// stopped before the last segment. For example, "Amount.X", where Amount is a leaf,
			// leaves lastLevel at 0 against an expected 1.
			if (item is SDTLevel || lastLevel != levels.Length - 1)
				return null;

			return sb.ToString();
		}

		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variable = (string)GetEffectiveAttributeOrVariableName("Variable");
			List<string> classes;

			string resultingClass;

			// Responsive classes depend on the parent GridNode's column info and the four ShowIn
			// flags; the HTML generator uses a fixed class set instead.
			if (this.GetFormGenerator() != WebFormGenerators_Enum.HTML)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnInfo(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);

			// Joining with the literal + !" " + produces a generated string-concatenation
			// expression. For example, classes a and b give "a + !\" \" + b".
			resultingClass = string.Join(" + !\" \" + ", classes.Select((c) => c).ToArray());

			sb.AppendLine(variable + ".ColumnHeaderClass = " + resultingClass);
		}

		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string variable = (string)GetEffectiveAttributeOrVariableName("Variable");
			List<string> classes;
			string resultingClass;

			if (this.GetFormGenerator() != WebFormGenerators_Enum.HTML)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetColumnInfo(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);

			// With no conditional classes, a single assignment is emitted, and rowClass is
			// appended to the list when it is given.
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
					classes.Add(rowClass);

				resultingClass = string.Join(" + !\" \" + ", classes.Select((c) => c).ToArray());
				sb.AppendLine(variable + ".ColumnClass = " + resultingClass);
				return;
			}

			// This join runs before rowClass is added, so the Case branches use the base classes
			// plus the theme class, but never the row class.
			resultingClass = string.Join(" + !\" \" + ", classes.Select((c) => c).ToArray());

			sb.AppendLine("Do Case");
			foreach (ConditionalThemeClass conditionalClass in this.ConditionalCellClasses.ConditionalClasses)
			{
				// Each condition is emitted verbatim as a Case line, in list order. The first true
				// condition in the generated code therefore wins.
				sb.AppendLine("Case " + conditionalClass.Condition);
				sb.AppendLine(
					variable + ".ColumnClass = " + resultingClass + " + !\" \" + ThemeClass:" + conditionalClass.ThemeClassName
				);
			}

			sb.AppendLine("Otherwise");

			// Only the Otherwise branch gets the row class. Adding it here changes the caller's
			// list only after the Case branches are already written.
			if (!string.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);

			resultingClass = string.Join(" + !\" \" + ", classes.Select((c) => c).ToArray());
			sb.AppendLine(variable + ".ColumnClass = " + resultingClass);
			sb.AppendLine("EndCase");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme == null)
				return string.Empty;
			else
				return DescriptionTheme.ToString();
		}

		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// A null DescriptionTheme compares as an empty string against the default theme's
				// string form. Any difference forces a separate description.
				return (GetDescriptionTheme() != GetDefaultDescriptionThemeValue().ToString());
			}
		}

		public bool IsVariableControl
		{
			get { return true; }
		}

		public string GetTableContainerControlName()
		{
			return (string)this.GetEffectiveAttributeOrVariableName("TableContainer");
		}

		public string GetLabelControlName()
		{
			return (string)this.GetEffectiveAttributeOrVariableName("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)this.GetEffectiveAttributeOrVariableName("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)this.GetEffectiveAttributeOrVariableName("RightText");
		}

		public string GetLeftTextTheme()
		{
			return (string)this.LeftTextTheme.GetThemeClassValue();
		}

		public string GetRightTextTheme()
		{
			return (string)this.RightTextTheme.GetThemeClassValue();
		}

		public string GetContextualHelpImageControlName()
		{
			return (string)this.GetEffectiveAttributeOrVariableName("ContextHelpImage");
		}

		#region IVariablesGenerator Members

		// Resolves the SDT again on each access. Item and DataType build on it, so each of their
		// reads repeats the lookup.
		public Jalnora.Genexus.Common.Objects.SDT SDTObject
		{
			get
			{
				return this.GetSDTFromReference(this.SDT);
			}
		}

		public SDTItem Item
		{
			get
			{
				return CommonHelpers.GetSDTItem(this.SDTObject, this.FieldSpecifier);
			}
		}

		public eDBType DataType
		{
			get
			{
				return this.Item.Type;
			}
		}

		public ITypedObject TypeInfo
		{
			get
			{
				return this.Item;
			}
		}

		// Inside a grid the expression reads the grid's SDT variable through CurrentItem. For
		// example, a grid variable GridVar and the field Amount give
		// "&GridVar.CurrentItem.Amount". Only the leaf field's Name is used, not the full
		// FieldSpecifier path.
		public string ValueExpression
		{
			get
			{
				SDTItem sdtField = CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();

				if (baseGridNode != null)
					return "&" + baseGridNode.GetEffectiveAttributeOrVariableName("SDTVariable") + ".CurrentItem." + sdtField.Name;

				// Outside any grid there is no item to read, so the result is an empty string.
				return string.Empty;
			}
		}

		// Always empty for this node kind, because the value is taken from ValueExpression rather
		// than from a variable or attribute name.
		public string EffectiveVarAttName
		{
			get
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Name of Aggregating Variable 
		/// </summary>
		public string AggregationVariableName
		{
			// Null here means no aggregation variable. This matches
			// GetEffectiveIncludeAggregation, which always reports NoAggregation.
			get
			{
				return null;
			}
		}

		/// <summary>
		/// Returns whether aggregation should be included.
		/// </summary>
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.NoAggregation;
		}

		#endregion

		#region BaseDesignerNode Members

		// A value of -1 is returned as this node's help page id.
		public override int GetHelpPageId()
		{
			return -1;
		}

		#endregion

		#region IGetAvailableConditionalColumnClasses Members

		// The class names come from a comma-separated designer setting. Splitting keeps any spaces
		// around the commas, and the Select is an identity projection.
		public string[] GetAvailableClasses()
		{
			FormDesignerPart formDesignerPart = (FormDesignerPart)(this).FormDesignerPart;
			return formDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ThemeClassRelationAvailableClasses.Split(',').Select((s) => s).ToArray();
		}

		#endregion

		#region IGridItem Members

		// The explicit interface implementation returns InternalName cast to string for grid
		// consumers.
		string IGridItem.InternalName
		{
			get { return (string)this.InternalName; }
		}

		#endregion
	}
}
