/*
 * Defines part of a designer node that binds one field of a structured data type (SDT), usually as
 * a grid column, and generates code for it. GetFieldSpecifier walks the node's dotted
 * FieldSpecifier through the SDT structure and builds an access path. The path indexes the first
 * element of each collection level it passes. AppendColumnHeaderInitialization and
 * AppendConditionalCellClassCode emit GeneXus-style assignment lines into a caller's
 * StringBuilder. Their class lists depend on whether the root web form uses the HTML generator or
 * the responsive one. The remaining members return theme names or control names, or derive the
 * field's data type and value expression from the same SDT lookup.
 */
using System;
using System.Linq;
using System.Text;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Types;
using Artech.Architecture.Common.Validations;
using Artech.Architecture.UI.Common.Converters;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Exceptions;

using Artech.Common.Collections;
using Artech.Common.Descriptors;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Common.Interfaces;
using Artech.Common.Properties;
using Artech.Common.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Genexus.Services.Converters;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects.Properties;
using Artech.Common.Helpers.Structure;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Utils;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.PropertyEditors;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The control ids declared here ("Label", "LeftText", "Variable" and the rest) are the keys
	// that the Get...ControlName methods below pass to GetControlNameFromId.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameDescription = "Name", InternalNameVisible = false, CaptionProperties = "SDT:Field")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.TEMP_MANAGED, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.TEMP_MANAGED, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.TEMP_MANAGED, "SelectionSummary_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.TEMP_MANAGED, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_GENERATE, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_GENERATE, "{InternalName}_var_LeftText", true)]
	[ControlDef("Variable", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_GENERATE, "SDTVar_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_GENERATE, "{InternalName}_var_RightText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_GENERATE, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_GENERATE, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_GENERATE, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.ALWAYS_GENERATE, "RunTimeSelector_TextBlock_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Walks FieldSpecifier one dotted segment at a time, starting at the SDT root. For
		// example, "Lines.Amount" under a plain root, with Lines a collection, yields
		// "Lines.Item(0).Amount". It throws when a segment has no match at the current level, and
		// returns null when the path is not a complete route to a leaf field.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT SDT = this.GetSDTFromReference(this.SDT);

			SDTStructurePart structurePart = SDT.Parts.Get<SDTStructurePart>();
			string[] levels = this.FieldSpecifier.Split('.');

			StringBuilder newFieldSpecifier = new StringBuilder();
			int pos = 0;
			ISDTStructureItem structureItem = structurePart.Root;

			for (int i = 0; i < levels.Length && structureItem is SDTLevel; i++)
			{
				SDTLevel level = structureItem as SDTLevel;
				string fieldName = levels[i];

				// Each segment after the first is preceded by a dot.
				newFieldSpecifier.Append((i > 0) ? "." : string.Empty);

				// A collection level is addressed through its first element, so the generated path
				// always points at Item(0).
				if (level.IsCollection)
					newFieldSpecifier.Append("Item(0)." + fieldName);
				else
					newFieldSpecifier.Append(fieldName);

				// The name match uses string ==, so it is case-sensitive. Only the first matching
				// item is followed.
				IEnumerable<IStructureItem> items = ((IEnumerable<IStructureItem>)level.Items).Where(obj => obj.Name == fieldName);

				if (items.Count() > 0)
					structureItem = (ISDTStructureItem)items.ElementAt(0);
				else
					throw new WebPanelDesignerException(string.Format(Messages.VariableNotFoundInCollection, fieldName, SDT.Name));

				pos = i;
			}

			// A path that ends on a level, not a single field, has no leaf to point at.
			if (structureItem is SDTLevel)
				return null;

			// The loop stops as soon as it reaches a non-level item, so extra segments after a
			// leaf leave pos short. For "Amount.X", pos stays 0, which is less than 1, and the
			// method returns null.
			if (pos == levels.Length - 1)
				return newFieldSpecifier.ToString();

			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		// Emits one line that assigns the Variable control's ColumnHeaderClass. Each class is
		// quoted with QuoteString and the pieces are joined with + !" " +, so two classes become
		// one concatenated expression separated by a space.
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			List<string> columnHeaderClasses;

			string variable = this.GetControlNameFromId("Variable");

			// Under the HTML generator the column classes are fixed. Otherwise they follow the
			// four ShowIn size flags.
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
				columnHeaderClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				columnHeaderClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

			string totalClasses = string.Join(" + !\" \" + ", columnHeaderClasses.Select(x => x.QuoteString()).ToArray());

			sb.AppendLine($"{variable}.ColumnHeaderClass = {totalClasses}");
		}

		// Emits the ColumnClass assignment for the Variable control. If no conditional classes
		// exist, it writes one assignment that includes rowClass. Otherwise it writes a Do Case
		// block with one Case per conditional class and an Otherwise branch.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			List<string> columnClasses;

			string variableName = this.GetControlNameFromId("Variable");

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.HTML)
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

			// A null ConditionalCellClasses and an empty list both take the single-assignment
			// path. An empty or null rowClass is simply not appended.
			if (this.ConditionalCellClasses == null || this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);

				string fullClasses = string.Join(" + !\" \" + ", columnClasses.Select(x => x.QuoteString()).ToArray());
				sb.AppendLine($"{variableName}.ColumnClass = {fullClasses}");

				return;
			}

			// This string is built before rowClass is added, so the Case branches carry the base
			// classes plus their theme class but never rowClass.
			string localFullClasses = string.Join(" + !\" \" + ", columnClasses.Select(x => x.QuoteString()).ToArray());

			sb.AppendLine("Do Case");

			foreach (ConditionalThemeClass themeClass in this.ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine($"Case {themeClass.Condition}");
				// Each condition is written verbatim after Case. Its theme class is appended as a
				// ThemeClass: reference.
				sb.AppendLine($"{variableName}.ColumnClass = {localFullClasses} + !\" \" + ThemeClass:{themeClass.Theme}");
			}

			sb.AppendLine("Otherwise");

			// Only the Otherwise branch gets rowClass. It is added to the same list the helper
			// returned, after the Case text was already built from it.
			if (!string.IsNullOrEmpty(rowClass))
				columnClasses.Add(rowClass);

			string fullClassesNewColl = string.Join(" + !\" \" + ", columnClasses.Select(x => x.QuoteString()).ToArray());
			sb.AppendLine($"{variableName}.ColumnClass = {fullClassesNewColl}");

			sb.AppendLine("EndCase");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A null theme becomes an empty string, so callers can compare it without a null
			// check.
			return (this.DescriptionTheme == null) ? string.Empty : this.DescriptionTheme.ToString();
		}

		// True whenever the description theme differs from the default's string form, which
		// includes a null theme if the default's string is not empty.
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetDescriptionTheme() != this.GetDefaultDescriptionThemeValue().ToString(); }
		}

		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return true; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("TableContainer");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return this.GetControlNameFromId("Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return this.GetControlNameFromId("LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return this.GetControlNameFromId("RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{

			return (this.LeftTextTheme == null) ? string.Empty : this.LeftTextTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return (this.RightTextTheme == null) ? string.Empty : this.RightTextTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return this.GetControlNameFromId("ContextHelpImage");
		}

		// Re-resolves the SDT and the field on every read, then returns the field item's type.
		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ((SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier)).Type; }
		}

		// Inside a grid, the expression reads the field from the grid SDT variable's current item.
		// For example, with the grid variable Orders and the qualified name Lines.Amount, it
		// yields "&Orders.CurrentItem.Lines.Amount". Outside a grid it is an empty string, but the
		// field lookup still runs first.
		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				SDTItem sdtItem = (SDTItem)CommonHelpers.GetSDTItem(this.GetSDTFromReference(this.SDT), this.FieldSpecifier);
				BaseGridNode baseGridNode = this.GetBaseGridNodeIfInsideGrid();

				if (baseGridNode != null)
				{
					return "&" + baseGridNode.GetSDTVariableAttribute("SDTVariable") + ".CurrentItem." + sdtItem.QualifiedName;
				}

				return string.Empty;
			}
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.Empty; }
		}

		// Returns a fixed -1 rather than a page id.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return -1;
		}

		// Splits the comma-separated class setting and trims each entry. "a, b" gives ["a","b"],
		// and a trailing comma leaves an empty entry because Split keeps empties.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			return this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().WebPanelDesignerSettings_RegularVCDataViewControlClass.Split(',').Select(x => x.Trim()).ToArray();
		}

		// The explicit IGridItem implementation exposes the node's own InternalName unchanged.
		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.InternalName; }
		}
	}
}
