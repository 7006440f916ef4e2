/*
 * Describes a designer node that binds a web panel control to one field of an SDT variable, with
 * class attributes that declare its controls and variables by name patterns built on
 * {InternalName}. The SDT is resolved again from the SDT reference on each access, and the field
 * is located through the dot-separated FieldSpecifier. The code-generation methods write lines
 * into a caller-supplied StringBuilder. Column classes come from the HTML helper unless the root
 * WebFormNode uses the MobileStylesheet generator, in which case responsive classes are built from
 * the parent GridNode's columns generator and the ShowIn flags.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	using Artech.Common.Collections;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.Settings.Types;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.ObjectDesigner.Properties;
	using Jalnora.SELDAZO.ObjectDesigner.Resources;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Model;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Types;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Properties;
	using Jalnora.SELDAZO.WebPanelBuilderGen.UI;
	using LanviRa.Resources;

	using Artech.Architecture.UI.Framework;
	using Artech.Architecture.Common.Collections;
	using Artech.Architecture.Common.Objects;
	using Artech.Architecture.Common.Helpers;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Delta;
	using Artech.Architecture.Common.Services;
	using Artech.Common.Faceless;
	using Artech.Genexus.Common;

	// Every ControlDef and VariableDef name pattern contains {InternalName}, so renaming the node
	// changes all the control and variable names that GetControlNameFromId returns.
	[NodeDefinition("SDTVariable",
		false,
		"LanviRa.Resources.Icons, SDT",
		typeof(Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name",
		CaptionProperties = "SDT:Field"
		)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "{InternalName}_var_RightText", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.TableRowVisibility, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.TableRowVisibility, "S_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.TableRowVisibility, "GridKey_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "{InternalName}_var_LeftText", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.TableRowVisibility, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.TableRowVisibility, "SDTVar_{InternalName}", true)]
	public partial class SDTVariableNode: BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Walks the SDT structure from Root, consuming one FieldSpecifier component per level and
		// writing "Item(0)." before any component that sits inside a collection level. For
		// example, take "Lines.Amount" where Root is not a collection and Lines is one: this gives
		// "Lines", then ".Item(0).Amount", so the result is "Lines.Item(0).Amount".
		string GetFieldSpecifier()
		{
			Jalnora.Genexus.Common.Objects.SDT sdt = GetSDTFromReference(SDT);
			Jalnora.Genexus.Common.Parts.SDTStructurePart structurePart = sdt.Parts.Get<Jalnora.Genexus.Common.Parts.SDTStructurePart>();
			String[] components = FieldSpecifier.Split('.');

			StringBuilder field = new StringBuilder();
			int lastIndex = 0;
			Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem level = structurePart.Root;
			// The loop also stops as soon as a component resolves to a leaf item, because a leaf
			// has no children to search.
			for (int index = 0; (index < components.Length) && (level is Jalnora.Genexus.Common.Parts.SDT.SDTLevel); index++)
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTLevel sdtLevel = level as Jalnora.Genexus.Common.Parts.SDT.SDTLevel;
				string component = components[index];
				if (index > 0)
					field.Append(".");
				if (sdtLevel.IsCollection)
					field.Append("Item(0)." + component);
				else
					field.Append(component);
				var items = sdtLevel.Items.Where(item => item.Name == component);
				// A missing component is treated as an error rather than a partial path, and the
				// message names both the component and the SDT.
				if (items.Count() <= 0)
					throw new WebPanelDesignerException(string.Format(Messages.SDT_GenerationErrorItemNotFound, component, sdt.Name));
				level = (Jalnora.Genexus.Common.Parts.SDT.ISDTStructureItem)items.ElementAt(0);
				lastIndex = index;
			}
			// A path that ends on a level names a group, not a field, so no specifier is produced.
			if (level is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
				return null;
			// If a leaf is reached before every component is used, lastIndex falls short. For
			// example, "Amount.X" with Amount as a leaf stops at index 0, which is less than 1, so
			// the method returns null.
			if (lastIndex == components.Length - 1)
				return field.ToString();
			return null;
		}

		public bool IsSelectedKey()
		{
			return SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		// Emits a single line that assigns ColumnHeaderClass. In the MobileStylesheet case it
		// needs a GridNode ancestor, because GetParent<GridNode>() is dereferenced directly.
		internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb)
		{
			string lcontrolName = GetControlNameFromId("Variable");
			List<String> lcolumnClasses;

			if ((((FormDesignerPart)FormDesignerPart).RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.MobileStylesheet)
			{
				lcolumnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				lcolumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnsGenerator(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			// Joins the classes into a generated string expression separated by spaces. For
			// example, ["A", "B"] becomes A + !" " + B.
			String lcolumnClassesExpression = String.Join(" + !\" \" + ", lcolumnClasses.Select(lcolumnClass => lcolumnClass).ToArray());
			sb.AppendLine(lcontrolName + ".ColumnHeaderClass = " + lcolumnClassesExpression);
		}

		// With conditional classes present, emits a Do Case block with one Case per
		// ConditionalThemeClass in list order, plus an Otherwise branch. Without them, it emits
		// only the plain assignment. In both paths rowClass is added only to the default
		// assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			List<String> lcolumnClasses;
			String lcolumnClassesExpression;

			String lcontrolName = GetControlNameFromId("Variable");

			if ((((FormDesignerPart)FormDesignerPart).RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.MobileStylesheet)
				lcolumnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				lcolumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnsGenerator(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// This expression is built before rowClass is appended, so the Case branches carry
				// the column classes plus their ThemeClass but never the row class.
				lcolumnClassesExpression = String.Join(" + !\" \" + ", lcolumnClasses.Select(lcolumnClass => lcolumnClass).ToArray());
				sb.AppendLine("Do Case");

				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Condition);
					sb.AppendLine(lcontrolName + ".ColumnClass = " + lcolumnClassesExpression + " + !\" \" + ThemeClass:" + conditionalClass.ThemeClass);
				}

				sb.AppendLine("Otherwise");
				// Mutating lcolumnClasses is acceptable here because the list is obtained fresh
				// from the helper on each call and is used only for the final assignment.
				if (!string.IsNullOrEmpty(rowClass))
					lcolumnClasses.Add(rowClass);
				lcolumnClassesExpression = String.Join(" + !\" \" + ", lcolumnClasses.Select(lcolumnClass => lcolumnClass).ToArray());
				sb.AppendLine(lcontrolName + ".ColumnClass = " + lcolumnClassesExpression);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					lcolumnClasses.Add(rowClass);
				lcolumnClassesExpression = String.Join(" + !\" \" + ", lcolumnClasses.Select(lcolumnClass => lcolumnClass).ToArray());
				sb.AppendLine(lcontrolName + ".ColumnClass = " + lcolumnClassesExpression);
			}
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// A null DescriptionTheme maps to the empty string instead of throwing.
		public String GetDescriptionTheme()
		{
			if (DescriptionTheme == null)
				return string.Empty;
			return this.DescriptionTheme.ToString();
		}

		// Compares the string forms of the current and default themes, so any non-default theme
		// forces a separate description.
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				return this.DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString();
			}
		}

		public bool IsVariableControl
		{
			get { return true; }
		}

		public string GetTableContainerControlName()
		{
			return GetControlNameFromId("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetControlNameFromId("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetControlNameFromId("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetControlNameFromId("RightText");
		}

		public string GetLeftTextTheme()
		{
			return LeftTextTheme.ToString();
		}

		public string GetRightTextTheme()
		{
			return RightTextTheme.ToString();
		}

		public string GetContextualHelpImageControlName()
		{
			return GetControlNameFromId("ContextHelpImage");
		}

		// Each read resolves the SDT again from the SDT reference; no result is cached.
		public Jalnora.Genexus.Common.Objects.SDT SDTObject
		{
			get
			{
				return GetSDTFromReference(SDT);
			}
		}

		// Resolves the item named by FieldSpecifier and casts it to SDTItem. DataType and TypeInfo
		// both read through this property.
		public Jalnora.Genexus.Common.Parts.SDT.SDTItem Item
		{
			get
			{
				return (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier);
			}
		}

		public eDBType DataType
		{
			get { return Item.DataType; }
		}

		public ITypedObject TypeInfo
		{
			get { return Item; }
		}

		// Inside a grid, this builds "&" + the grid's SDTVariable control name + ".CurrentItem." +
		// the item name. For example, a grid control name G and an item Amount give
		// "&G.CurrentItem.Amount". Only the item's own Name is used, not the nested path. Outside
		// a grid the result is empty.
		public string ValueExpression
		{
			get
			{
				Jalnora.Genexus.Common.Parts.SDT.SDTItem lsdtItem = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
				if (grid != null)
					return "&" + grid.GetControlNameFromId("SDTVariable") + ".CurrentItem." + lsdtItem.Name;
				return string.Empty;
			}
		}

		// The grid item members below return fixed values: no effective name, no aggregation
		// variable, and IncludeAggregation_Enum.None.
		public string EffectiveVarAttName
		{
			get { return string.Empty; }
		}

		public string AggregationVariableName
		{
			get { return null; }
		}

		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.None;
		}

		// Returns -1 as the help page id for this node.
		public override int GetHelpPageId()
		{
			return -1;
		}

		// Splits the comma-separated WebCSSandClass setting; the entries are not trimmed, so
		// spaces around commas are kept.
		public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>().WebCSSandClass.Split(',').Select<string, string>(cssitem => cssitem).ToArray();
		}

		#region IGridItem members

		// Explicit IGridItem implementation that forwards to the node's own InternalName.
		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

		#endregion
	}
}
