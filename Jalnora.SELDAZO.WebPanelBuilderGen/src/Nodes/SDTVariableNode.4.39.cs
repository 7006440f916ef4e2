/*
 * Binds one field of an SDT to a form control and produces generator code text for it when it is
 * placed as a grid column. The column header and cell class code uses plain HTML column classes or
 * responsive ones, depending on the generator of the root web form. Cell classes can be wrapped in
 * a Do Case block built from conditional theme classes. The SDT, its item, the data type and the
 * value expression are all resolved on demand from the SDT reference and the dotted
 * FieldSpecifier. GetFieldSpecifier walks the SDT structure along that path and inserts Item(0)
 * wherever it passes a collection level.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.TableStyles;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.WorkWithForWeb.Component;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Actions;
using Jalnora.SELDAZO.ObjectDesigner.Actions.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Common.WebComponents;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Properties.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Variables.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dependencies;
using Jalnora.SELDAZO.WebPanelBuilderGen.Elements.Generators;
using Jalnora.SELDAZO.WebPanelBuilderGen.Elements.Generators.Native;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Properties;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Tools;
using Jalnora.SELDAZO.WebPanelBuilderGen.WizardAttributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Wizards;
using LanviRa.Core.Component.Model.OAS;
using LanviRa.SmartDevices.WorkWithDevices.WebPanel;
using LanviRa.Utils.Interop;
using LanviRa.Utils.StructureOperations;
using LanviRa.Utils.Types;
using LanviRa.VariableTypes;
using LanviRa.Web.Layout;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ids declared here (Variable, Label, TableContainer, LeftText, RightText,
	// ContextHelpImage) are the ones passed to GetVariableNameFromId further down, so renaming an
	// id here requires changing those calls.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "SDTVar_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.External, "IsVisibleSDTVar_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "Table_Container_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.External, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.External, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.External, "GridKey_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.External, "{InternalName}_var_RightText", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		#region Private Methods
		public bool IsSelectedKey()
		{
			return this.SelectedKey;
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		// Appends a single ColumnHeaderClass assignment for the node's variable.
		// FormDesignerPart.RootElement must be a WebFormNode. On the responsive path the node must
		// also have a GridNode parent, because its responsive info is read from that grid.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			var variable = GetVariableNameFromId("Variable");
			List<string> classes;
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetColumnResponsiveInfo(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// Each class becomes a quoted literal, and the literals are joined with a concatenated
			// space literal. For example, classes a and b produce "a" + !" " + "b".
			var columnClassDec = string.Join(" + !\" \" + ", classes.Select((c) => "\"" + c + "\"").ToArray());
			sb.AppendLine(variable + ".ColumnHeaderClass = " + columnClassDec);
		}

		// Emits the ColumnClass assignment for a grid cell. Without conditional classes it is one
		// line that includes rowClass. Otherwise it is a Do Case block with one Case per condition
		// and an Otherwise branch that carries rowClass.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var variable = GetVariableNameFromId("Variable");
			List<string> classes;
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
			{
				classes = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetColumnResponsiveInfo(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			// A null ConditionalCellClasses and an empty list are handled the same way, so no Do
			// Case block is emitted.
			if (ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				var columnClassDec = string.Join(" + !\" \" + ", classes.Select((c) => "\"" + c + "\"").ToArray());
				sb.AppendLine(variable + ".ColumnClass = " + columnClassDec);
			}
			else
			{
				// This declaration is built before rowClass is added, so the Case branches never
				// include the row class and only the Otherwise branch gets it.
				var columnClassDec = string.Join(" + !\" \" + ", classes.Select((c) => "\"" + c + "\"").ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalThemeClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalThemeClass.ConditionExpression);
					// Each condition appends ThemeClass: followed by the conditional class's
					// string form, after the column classes. For example, a condition ok with
					// class C yields "a" + !" " + ThemeClass:C.
					sb.AppendLine(variable + ".ColumnClass = " + columnClassDec + " + !\" \" + ThemeClass:" + conditionalThemeClass);
				}
				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					classes.Add(rowClass);
				}
				// Rebuilt here because rowClass may just have been added to the list.
				columnClassDec = string.Join(" + !\" \" + ", classes.Select((c) => "\"" + c + "\"").ToArray());
				sb.AppendLine(variable + ".ColumnClass = " + columnClassDec);
				sb.AppendLine("EndCase");
			}
		}
		#endregion Private Methods

		#region IGridSDTVariable Implementation
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		#endregion IGridSDTVariable Implementation

		#region INodeHasDescriptionAndTitleBehaviour Implementation
		public string GetDescriptionTheme()
		{
			return DescriptionTheme != null ? DescriptionTheme.ToString() : string.Empty;
		}

		public bool ForceGenerateSeparateDescription
		{
			// Compares string forms with the default description theme. Unlike
			// GetDescriptionTheme, this reads DescriptionTheme without a null check, so a value is
			// expected to be set.
			get { return DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString(); }
		}
		#endregion INodeHasDescriptionAndTitleBehaviour Implementation

		#region IVariableControl Implementation

		public bool IsVariableControl
		{
			get { return true; }
		}

		public string GetTableContainerControlName()
		{
			return GetVariableNameFromId("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetVariableNameFromId("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetVariableNameFromId("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetVariableNameFromId("RightText");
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
			return GetVariableNameFromId("ContextHelpImage");
		}
		#endregion IVariableControl Implementation

		#region IGridSDTVariable Implementation

		// Resolved again from the SDT reference on every access. Item and DataType chain through
		// this property, so each read repeats the lookup.
		public SDT SDTObject
		{
			get { return GetSDTFromReference(SDT); }
		}

		public SDTItem Item
		{
			get
			{
				return (SDTItem)CommonHelpers.GetSDTItem(SDTObject, FieldSpecifier);
			}
		}

		public eDBType DataType
		{
			get
			{
				return Item.Type;
			}
		}

		public ITypedObject TypeInfo
		{
			get { return Item; }
		}

		// Yields a value only inside a grid, as the grid's SDT variable's CurrentItem followed by
		// the item name. For example, grid variable Orders and item Price give
		// &Orders.CurrentItem.Price; outside a grid it is an empty string.
		public string ValueExpression
		{
			get
			{
				SDTItem item = (SDTItem)CommonHelpers.GetSDTItem(GetSDTFromReference(SDT), FieldSpecifier);
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
				if (grid != null)
				{
					return "&" + grid.GetVariableNameFromId("SDTVariable") + ".CurrentItem." + item.Name;
				}
				return string.Empty;
			}
		}

		// This node contributes no effective attribute name and no aggregation; the members below
		// return fixed values.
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
			return IncludeAggregation_Enum.No;
		}

		// Returns -1, a fixed value, instead of a page id.
		public override int GetHelpPageId()
		{
			return -1;
		}
		#endregion IGridSDTVariable Implementation

		#region IGetAvailableConditionalColumnClasses Implementation

		// Splits the comma-separated designer setting and trims each entry, so "A, B ,C" gives A,
		// B and C. An empty setting yields a single empty string.
		public string[] GetAvailableClasses()
		{
			return ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).UserForConditionalCellClasses.Split(new char[] { ',' })
				.Select((c) => c.Trim()).ToArray();
		}

		#endregion IGetAvailableConditionalColumnClasses Implementation

		#region IGridItem Implementation

		// Explicit implementation that forwards to the node's own InternalName.
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}

		#endregion

		// Builds an access path from FieldSpecifier by descending the SDT structure one name at a
		// time. A collection level prefixes the next name with Item(0). For example, with a
		// non-collection root and a collection level Lines, "Lines.Price" becomes
		// Lines.Item(0).Price.
		private string GetFieldSpecifier()
		{
			SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart structurePart = sdt.Parts.Get<SDTStructurePart>();

			string[] items = FieldSpecifier.Split(new char[] { '.' });
			StringBuilder stringBuilder = new StringBuilder();
			int lastProcessed = 0;
			ISDTStructureItem current = (ISDTStructureItem)structurePart.Root;
			// The walk stops as soon as current is a non-level item, even if path parts remain;
			// the check on lastProcessed below detects that case.
			for (int i = 0; i < items.Length && current is SDTLevel; i++)
			{
				//check it each item exists in the SDT
				string name = items[i];

				if (i > 0)
				{
					stringBuilder.Append(".");
				}
				//check if it is a collection
				SDTLevel temp = current as SDTLevel;
				if (temp.IsCollection)
				{
					stringBuilder.Append("Item(0)." + name);
				}
				else
				{
					stringBuilder.Append(name);
				}
				IEnumerable<IStructureItem> foundItems = temp.Items.Where((item) => item.Name == name);
				// A missing name aborts with an exception naming the field and the SDT, instead of
				// returning null.
				if (foundItems.Count() <= 0)
				{
					throw new WebPanelDesignerException(string.Format(Resources.CannotFindFieldInSDT, name, sdt.Name));
				}
				// If several items share the name, the first match is used.
				current = (ISDTStructureItem)foundItems.ElementAt(0);
				lastProcessed = i;
			}
			// A path that ends on a level rather than a field yields null.
			if (current is SDTLevel)
				return null;
			// For example, "Price.Extra" where Price is a plain field stops after index 0, so
			// lastProcessed 0 differs from 1 and the result is null.
			if (lastProcessed != items.Length - 1)
				return null;
			return stringBuilder.ToString();
		}
	}
}
