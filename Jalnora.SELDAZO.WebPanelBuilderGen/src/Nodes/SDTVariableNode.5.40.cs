/*
 * Binds a designer node to one field of a structured data type (SDT) and emits action code and
 * control names for the generated form. GetFieldSpecifier and the SDTObject, Item and
 * ValueExpression members resolve the dotted FieldSpecifier against the SDT each time they are
 * read; nothing is cached. The two class-emitting methods pick column classes from
 * WebLayoutHelper, depending on whether the form generator is responsive, and join them into a
 * concatenation expression written through AppendActionsLine. The control-name getters read names
 * declared by the ControlDef attributes, and several members return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each ControlDef ("Variable", "Label", "TableContainer", "LeftText",
	// "RightText", "ContextHelpImage") is the key passed to GetBuiltInControlVariable below, so
	// renaming one here breaks that lookup.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), CaptionProperties = "SDT:Field", InternalNameVisible = false, InternalNameDescription = "Name")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.VisibleWhenUsed, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.VisibleWhenUsed, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.VisibleWhenUsed, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.VisibleWhenUsed, "S_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "SDTVar_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Simple, ControlVisibilityType_Enum.VisibleWhenUsed, "RunTimeSelector_TextBlock_{InternalName}", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetFieldSpecifier()
		{
			// Walks the dot-separated FieldSpecifier down the SDT tree and builds an access path
			// that puts "Item(0)." before a field whenever the level holding it is a collection.
			// For example, "Lines.Amount" with a non-collection root and a collection level Lines
			// gives "Lines" and then ".Item(0).Amount", so the result is "Lines.Item(0).Amount".
			SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();
			string[] array = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder stringBuilder = new StringBuilder();
			int lastIndex = 0;
			ISDTStructureItem sdtstructureItem = structurePart.Root;
			for (int num2 = 0; num2 < array.Length; num2++)
			{
				SDTLevel sdtlevel = sdtstructureItem as SDTLevel;
				// Reaching a non-level item before the path ends stops the walk, so lastIndex
				// stays short of the last segment and the method returns null.
				if (sdtlevel == null)
				{
					break;
				}
				string field = array[num2];
				if (num2 > 0)
				{
					stringBuilder.Append(".");
				}
				if (sdtlevel.IsCollection)
				{
					stringBuilder.Append("Item(0)." + field);
				}
				else
				{
					stringBuilder.Append(field);
				}
				// Matches on the exact name, and with duplicate names the first match wins; Count
				// and ElementAt each enumerate the lazy query again.
				IEnumerable<IStructureItem> items = ((IEnumerable<IStructureItem>)sdtlevel.Items).Where((IStructureItem item) => item.Name == field);
				if (items.Count<IStructureItem>() <= 0)
				{
					throw new WebPanelDesignerException(string.Format("{0}.{1} does not exist in structure.", field, sdt.QualifiedName));
				}
				sdtstructureItem = (ISDTStructureItem)(object)items.ElementAt(0);
				lastIndex = num2;
			}
			// A path that ends on a level names a group rather than a leaf field, so no path is
			// returned.
			if (sdtstructureItem is SDTLevel)
			{
				return null;
			}
			if (lastIndex == array.Length - 1)
			{
				return stringBuilder.ToString();
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "For the moment the complexity of this procedure is OK.")]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// Writes one line that sets ColumnHeaderClass on the variable control. In responsive
			// mode the node must have a GridNode parent, whose settings combine with the four
			// ShowIn flags.
			string text = (string)this.GetBuiltInControlVariable("Variable");
			List<string> columnClasses;
			if (base.FormDesignerPart.GetWebFormNode().WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetResponsiveSettings(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// Quotes each class and joins the classes with + !" " +, so ["a","b"] becomes "a" + !"
			// " + "b".
			string text2 = string.Join(" + !\" \" + ", (from className in columnClasses
			select "\"" + className + "\"").ToArray<string>());
			AppendActionsLine(sb, text + ".ColumnHeaderClass = " + text2);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string text = (string)this.GetBuiltInControlVariable("Variable");
			List<string> columnClasses;
			if (base.FormDesignerPart.GetWebFormNode().WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetResponsiveSettings(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// With conditional classes it writes a Do Case block: each case appends its ThemeClass
			// to the column classes, and Otherwise uses the column classes plus rowClass. Without
			// them it writes a single ColumnClass assignment.
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
			{
				string conditionalClasses = string.Join(" + !\" \" + ", (from className in columnClasses
				select "\"" + className + "\"").ToArray<string>());
				AppendActionsLine(sb, "Do Case");
				foreach (ConditionalThemeClass cl in ConditionalCellClasses.ConditionalClasses)
				{
					AppendActionsLine(sb, "Case " + cl.GetExpression());
					AppendActionsLine(sb, text + ".ColumnClass = " + conditionalClasses + " + !\" \" + ThemeClass:" + cl.ThemeClass);
				}
				AppendActionsLine(sb, "Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				string otherwiseClasses = string.Join(" + !\" \" + ", (from className in columnClasses
				select "\"" + className + "\"").ToArray<string>());
				AppendActionsLine(sb, text + ".ColumnClass = " + otherwiseClasses);
				AppendActionsLine(sb, "EndCase");
			}
			else
			{
				// An empty or null rowClass leaves the column classes unchanged.
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				string text2 = string.Join(" + !\" \" + ", (from className in columnClasses
				select "\"" + className + "\"").ToArray<string>());
				AppendActionsLine(sb, text + ".ColumnClass = " + text2);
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
			// A null theme yields an empty string rather than null.
			if (DescriptionTheme != null)
			{
				return DescriptionTheme.ToString();
			}
			return string.Empty;
		}

		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Compares the string forms of the current theme and the default theme, so it is
				// true exactly when the description theme is left at its default.
				return this.DescriptionTheme.ToString() == this.GetDefaultDescriptionThemeValue().ToString();
			}
		}

		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return (string)this.GetBuiltInControlVariable("TableContainer");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return (string)this.GetBuiltInControlVariable("Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return (string)this.GetBuiltInControlVariable("LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return (string)this.GetBuiltInControlVariable("RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			return (string)this.LeftTextTheme;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return (string)this.RightTextTheme;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return (string)this.GetBuiltInControlVariable("ContextHelpImage");
		}

		public SDT SDTObject
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Resolves the SDT reference again on every read, and Item, DataType and TypeInfo
				// are built on it.
				return GetSDTFromReference(SDT);
			}
		}

		public SDTItem Item
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Looks up FieldSpecifier in the SDT and casts the result to SDTItem, so a
				// specifier that names a level or a missing field fails here.
				return (SDTItem)CommonHelpers.GetSDTItem(this.SDTObject, FieldSpecifier);
			}
		}

		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.Item.Type;
			}
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.Item;
			}
		}

		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Only inside a grid does this produce an expression, built from the grid's
				// "SDTVariable" name and the item's own Name. For example, grid variable Orders
				// and item Amount give "&Orders.CurrentItem.Amount"; outside a grid it is empty.
				SDTItem sdtitem = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode baseGridNodeIfInsideGrid = base.GetBaseGridNodeIfInsideGrid();
				if (baseGridNodeIfInsideGrid != null)
				{
					return "&" + (string)GeneratorUtils.GetVariableName(baseGridNodeIfInsideGrid, "SDTVariable") + ".CurrentItem." + sdtitem.Name;
				}
				return string.Empty;
			}
		}

		// Like the members below, this returns a fixed value: an empty name here, a null
		// aggregation variable, None for aggregation and -1 for the help page id.
		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return string.Empty;
			}
		}

		public string AggregationVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.None;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return -1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated class list from the web panel designer settings; entries
			// are not trimmed, and an empty setting gives a single empty entry.
			return (from strClass in ((FormDesignerPart)base.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().GetClasses().Split(new char[]
			{
				','
			})
			select strClass).ToArray<string>();
		}

		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// The grid sees the safe form of the internal name rather than the raw one.
				return (string)this.GetSafeInternalName();
			}
		}
	}
}
