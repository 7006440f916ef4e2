/*
 * Represents a designer node bound to one field of an SDT, named by the SDT reference and a dotted
 * FieldSpecifier path. Class attributes declare the child controls and variables the node owns,
 * each with a name template built around {InternalName}. The members resolve that path against the
 * SDT structure, either to an access expression or to the field's type information. Other members
 * write generator source lines into a caller's StringBuilder, such as column header classes and
 * conditional cell classes. The column-class members read the root WebFormNode's Framework and,
 * for BootstrapV3, the responsive column size held by the parent GridNode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Common;
using Jalnora.Common.Extensions;
using Jalnora.Common.UI.Design;
using Jalnora.Common.Services.UI;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Packages.Patterns.Categories;
using Jalnora.SELDAZO.ObjectDesigner.UI.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Forms.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Debugging.Interfaces;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// GetChildControlName looks up these keys ("Variable", "Label", "TableContainer" and the
	// rest), so renaming a key here breaks the lookups below.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	//Control Types
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "{InternalName}_var_RightText", true)]

	//Variable Types
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Real, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Real, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Real, "GridKey_{InternalName}", true)]

	//Other Controls
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "{InternalName}_var_LeftText", true)]

	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Real, "SelectionSummary_{InternalName}", true)]

	//Other Variable Type
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Real, "SDTVar_{InternalName}", true)]

	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{

		// Walks the dotted FieldSpecifier level by level and builds an access path in which every
		// collection level contributes "Item(0)." before its field. For example, with a
		// non-collection root and "Orders.Total" where Orders is a collection level, the result is
		// "Orders.Item(0).Total".
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			string[] fields = FieldSpecifier.Split('.');
			SDTStructurePart structure = sdt.Parts.Get<SDTStructurePart>();

			StringBuilder sb = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem parentItem = (ISDTStructureItem)structure.Root;
			for (int i = 0; i < fields.Length; i++)
			{
				// Once a field resolves to a leaf item, no further fields can be descended, so the
				// walk stops and lastIndex stays behind the final index.
				if (!(parentItem is SDTLevel))
					break;

				SDTLevel level = (SDTLevel)parentItem;

				var field = fields[i];

				if (i > 0)
					sb.Append('.');

				if (level.IsCollection)
					sb.Append($"Item(0).{field}"); // For sdt it's Item(0) instead of GridItem[0]
				else
					sb.Append(field);

				var items = level.Items.Where(item => item.Name == field);

				ISDTStructureItem current;
				// Only the first item matching the name is used; an unknown name raises an
				// exception carrying the field and the SDT name.
				if (items.Count() > 0)
					current = (ISDTStructureItem)items.ElementAt(0);
				else
					throw new WebPanelDesignerException(string.Format(Messages.WPDGEditor_CouldntFindFieldInSDTVariable_ErrorMessage, field, sdt.Name));

				parentItem = current;
				lastIndex = i;
			}

			// A path that ends on a level names a group rather than a value, so no specifier is
			// returned.
			if (parentItem is SDTLevel)
				return null;

			// A null result also covers a path with extra fields after a leaf, because the loop
			// broke before reaching the last field.
			if (lastIndex == fields.Length - 1)
				return sb.ToString();

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)] public bool IsSelectedKey() { return SelectedKey; }

		[MethodImpl(MethodImplOptions.NoInlining)] public string GetContextualHelpValue() { return ContextualHelpValue; }

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			List<string> columnClasses;

			string varName = (string)GetChildControlName("Variable");

			// For BootstrapV3, classes come from the parent grid's responsive size for this node
			// and the four ShowIn flags. Any other framework gets the plain HTML column classes.
			if((FormDesignerPart.RootNode as WebFormNode).Framework == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.BootstrapV3)
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetResponsiveColumnSize(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
		
			// The separator makes the emitted line concatenate the classes with a space literal.
			// For example, classes A and B become `A + !" " + B`.
			string columnClass = String.Join(" + !\" \" + ", columnClasses.Select(x => x).ToArray());

			sb.AppendLine($"{varName}.ColumnHeaderClass = {columnClass}");
		}

		// With conditional classes, this emits a Do Case block with one Case per condition, each
		// appending that condition's ThemeClass. An Otherwise branch carries the plain classes;
		// without conditions only a single ColumnClass assignment is emitted.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass) 
		{
			List<string> columnClasses;

			string varName = (string)GetChildControlName("Variable");

			if ((FormDesignerPart.RootNode as WebFormNode).Framework == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.BootstrapV3)
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetResponsiveColumnSize(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);			

			if ((ConditionalCellClasses != null) && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				string varColumnClass = String.Join(" + !\" \" + ", columnClasses.Select(x => x).ToArray());

				sb.AppendLine($"Do Case");
				foreach (var cl in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine($"Case {cl.Condition}");
					sb.AppendLine($"{varName}.ColumnClass = {varColumnClass} + !\" \" + ThemeClass:{cl.ThemeClass}");
				}

				sb.AppendLine($"Otherwise");

				// rowClass is added only after the Case branches are written, so it reaches the
				// Otherwise branch but not the conditional ones.
				if (!String.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);

				varColumnClass = String.Join(" + !\" \" + ", columnClasses.Select(x => x).ToArray());

				sb.AppendLine($"{varName}.ColumnClass = {varColumnClass}");
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!String.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);

				string varColumnClass = String.Join(" + !\" \" + ", columnClasses.Select(x => x).ToArray());

				sb.AppendLine($"{varName}.ColumnClass = {varColumnClass}");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A null theme yields an empty string instead of throwing.
			return (DescriptionTheme == null) ? string.Empty : DescriptionTheme.ToString();
		}

		public bool ForceGenerateSeparateDescription 
		{ 
			get 
			{
				// True whenever the theme's string form differs from the default theme's string
				// form.
				return (DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString());
			}
		}

		public bool IsVariableControl { get { return true; } }

		[MethodImpl(MethodImplOptions.NoInlining)] public string GetTableContainerControlName() { return (string)GetChildControlName("TableContainer"); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetLabelControlName() { return (string)GetChildControlName("Label"); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetLeftTextControlName() { return (string)GetChildControlName("LeftText"); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetRightTextControlName() { return (string)GetChildControlName("RightText"); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetLeftTextTheme() { return (string)DeEntitize(LeftTextTheme); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetRightTextTheme() { return (string)DeEntitize(RightTextTheme); }
		[MethodImpl(MethodImplOptions.NoInlining)] public string GetContextualHelpImageControlName() { return (string)GetChildControlName("ContextHelpImage"); }

		// Each read resolves the SDT reference again, and Item, DataType and TypeInfo resolve the
		// whole field path again, since nothing is cached.
		public Jalnora.Genexus.Common.Objects.SDT SDTObject { get { return GetSDTFromReference(SDT); } }
		public SDTItem Item { get { return (SDTItem)CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier); } }
		public eDBType DataType { get { return Item.DataType; } }
		public ITypedObject TypeInfo { get { return Item; } }

		// Inside a grid, this builds an expression over the grid's SDT variable. For example, grid
		// variable "Orders" and item "Total" give "&Orders.CurrentItem.Total". Only the final item
		// name is used, not the full path.
		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SDTItem item;
				item = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);

				BaseGridNode bgn = this.GetBaseGridNodeIfInsideGrid();
				if (bgn != null)
					return "&" + bgn.GetSDTVariableName("SDTVariable") + ".CurrentItem." + item.Name;

				// Outside any grid, the expression is empty.
				return string.Empty;
			}
		}

		// This node has no variable or attribute name of its own and no aggregation, so these
		// members return fixed empty values.
		public string EffectiveVarAttName {
			get { return string.Empty; }
		}

		public string AggregationVariableName {
			get { return null; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.No;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// The ResponsiveTable setting is split on commas, and spaces around entries are kept
			// as they are.
			return FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ResponsiveTable.Split(',').Select(x => x).ToArray();
		}

		// The grid sees the caption produced by the helper rather than the raw internal name.
		string IGridItem.InternalName { [MethodImpl(MethodImplOptions.NoInlining)] get { return (string)WebPanelBuilderGenHelper.GetInternalNameCaption(this); } }
	}
}
