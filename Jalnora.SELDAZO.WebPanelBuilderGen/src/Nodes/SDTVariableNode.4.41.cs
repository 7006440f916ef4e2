/*
 * Describes a designer node bound to one field of a structured data type (SDT). It resolves the
 * node's dotted field path against the SDT structure and writes generated source lines that set
 * grid column header and cell classes. It also gives grid and form generators control names, theme
 * values and type details. The column class methods choose HTML or responsive classes from the
 * active form's WebLayout. Control names come from GetProperty, using keys that match names
 * declared in the attributes on the class.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.Elderen.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.Elderen.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Elderen.Common;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Elderen.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Editors;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The second argument of each ControlDef, such as "Label" or "TableContainer", is the key that
	// the getters below pass to GetProperty.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PublicReadOnly, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.PublicReadOnly, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.PublicReadOnly, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PublicReadOnly, "SelectionSummary_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "Table_Container_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.PublicReadOnly, "RunTimeSelector_TextBlock_{InternalName}", true)]

	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses
	{
		// Walks FieldSpecifier one segment at a time from the SDT root, and prefixes a segment
		// with "Item(0)." when its parent level is a collection. For example, take a
		// non-collection root holding a collection level "Customer" that contains a field "Name":
		// "Customer.Name" yields "Customer.Item(0).Name". A segment that names no child throws a
		// designer exception.
		private string GetFieldSpecifier()
		{
			SDT sdt = this.GetSDTFromReference(this.SDT);

			SDTStructurePart sdtStructurePart = sdt.Parts.Get<SDTStructurePart>();

			string[] segments = FieldSpecifier.Split('.');

			StringBuilder sb = new StringBuilder();

			int level = 0;

			ISDTStructureItem item = sdtStructurePart.Root;

			for (int i = 0; i < segments.Length; i++)
			{
				// Reaching a non-level item before all segments are used stops the walk. For
				// example, "Name.Extra" stops at i=1 with level=0, so the final check returns
				// null.
				if (item as SDTLevel != null)
				{
					SDTLevel currentLevel = item as SDTLevel;
					string currentSegment = segments[i];

					if (i > 0)
						sb.Append(".");

					if (currentLevel.IsCollection)
						sb.Append("Item(0)." + currentSegment);
					else
						sb.Append(currentSegment);

					// Children are matched by exact Name equality, and the first match wins.
					var foo = ((StructureItem<SDTLevelEntity>)currentLevel).Items.Where(a => a.Name == currentSegment);

					if (foo.Count() > 0)
					{
						item = (ISDTStructureItem)foo.ElementAt(0);
						level = i;
					}
					else
						throw new WebPanelDesignerException(string.Format(Constants.InvalidVariableNameInReferencedSDT, currentSegment, sdt.Name));
				}
				else
					break;
			}

			// A path that ends on a level rather than a field, such as "Customer" alone, has no
			// single value, so null is returned.
			if (item as SDTLevel != null)
				return null;

			if (level == segments.Length - 1)
				return sb.ToString();

			return null;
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

			string varName = this.GetProperty("Variable");

			List<string> extraClasses;
			// A non-default WebLayout takes the HTML column classes. The default value takes
			// responsive classes built from the parent grid's AutoAdjustColumns and this node's
			// per-size visibility flags. The cast requires the active node to be a WebFormNode.
			if (((WebFormNode)FormDesignerPart.GetActiveNode()).WebLayout != default(WebFormGenerators_Enum))
				extraClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				extraClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().AutoAdjustColumns, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			
			// Quotes each class and joins them with a generated-language space concatenation. For
			// example, ["a","b"] becomes "a" + !" " + "b".
			string extraStyles = string.Join(" + !\" \" + ", extraClasses.Select(p => '\"' + p + '\"').ToArray());

			sb.AppendLine(varName + ".ColumnHeaderClass = " + extraStyles);
		}
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string varName = this.GetProperty("Variable");

			List<string> extraClasses;
			if (((WebFormNode)FormDesignerPart.GetActiveNode()).WebLayout != default(WebFormGenerators_Enum))
				extraClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				extraClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().AutoAdjustColumns, false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);

			// With no conditional classes, one unconditional assignment is written, and it
			// includes rowClass when that is given.
			if (ConditionalCellClasses == null || Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					extraClasses.Add(rowClass);
				}

				var extraStyles = string.Join(" + !\" \" + ", extraClasses.Select(p => '\"' + p + '\"').ToArray());
				sb.AppendLine(varName + ".ColumnClass = " + extraStyles);
				return;
			}

			// This string is built before rowClass is added, so the Case branches leave out the
			// row class and only the Otherwise branch carries it.
			var conditionalStyles = string.Join(" + !\" \" + ", extraClasses.Select(p => '\"' + p + '\"').ToArray());
			sb.AppendLine("Do Case");

			foreach (var thm in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine("Case " + thm.Condition);
				// Each branch adds the condition's theme class as an unquoted ThemeClass:
				// reference after the base classes. For example, a condition "&x > 0" with theme
				// class "Red" writes "Case &x > 0" and then a line ending in + !" " +
				// ThemeClass:Red.
				sb.AppendLine(varName + ".ColumnClass = " + conditionalStyles + " + !\" \" + ThemeClass:" + thm.ThemeClass);
			}

			sb.AppendLine("Otherwise");

			if (!String.IsNullOrEmpty(rowClass))
			{
				extraClasses.Add(rowClass);
			}

			var otherwiseStyles = string.Join(" + !\" \" + ", extraClasses.Select(p => '\"' + p + '\"').ToArray());
			sb.AppendLine(varName + ".ColumnClass = " + otherwiseStyles);
			sb.AppendLine("EndCase");
		}
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		public string GetDescriptionTheme()
		{
			// A null theme gives an empty string instead of a ToString call.
			if (DescriptionTheme == null)
				return string.Empty;

			return DescriptionTheme.ToString();
		}
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// True when the theme's text differs from the default theme's text. The two are
				// compared as strings, not as objects.
				return DescriptionTheme.ToString() != GetDefaultDescriptionThemeValue().ToString();
			}
		}
		public bool IsVariableControl
		{
			get { return true; }
		}
		public string GetTableContainerControlName()
		{
			return this.GetProperty("TableContainer");
		}
		public string GetLabelControlName()
		{
			return this.GetProperty("Label");
		}
		public string GetLeftTextControlName()
		{
			return this.GetProperty("LeftText");
		}
		public string GetRightTextControlName()
		{
			return this.GetProperty("RightText");
		}

		public string GetLeftTextTheme()
		{
			return (string)LeftTextTheme;
		}
		public string GetRightTextTheme()
		{
			return (string)RightTextTheme;
		}
		public string GetContextualHelpImageControlName()
		{
			return this.GetProperty("ContextHelpImage");
		}
		// Resolves the SDT reference again on every access. Item and DataType below do the same,
		// so each read walks the SDT again.
		public SDT SDTObject
		{
			get
			{
				return GetSDTFromReference(this.SDT);
			}
		}
		public SDTItem Item
		{
			get
			{
				return SDTObject.GetSDTItem(this.FieldSpecifier);
			}
		}
		public eDBType DataType
		{
			get { return this.Item.Type; }
		}
		public ITypedObject TypeInfo
		{
			get
			{
				return this.Item;
			}
		}
		// A value expression exists only inside a grid. There it reads the current row of the
		// grid's SDT variable, using only the item's own name and not the full path. For example,
		// grid variable "Orders" and item "Total" give "&Orders.CurrentItem.Total".
		public string ValueExpression
		{
			get
			{
				SDTItem item = this.GetSDTFromReference(this.SDT).GetSDTItem(this.FieldSpecifier);
				BaseGridNode gridNode = GetBaseGridNodeIfInsideGrid();
				if (gridNode != null)
					return "&" + gridNode.GetProperty("SDTVariable") + ".CurrentItem." + item.Name;

				return string.Empty;
			}
		}
		// This node reports no attribute name, no aggregation variable and no aggregation, so
		// aggregate generation has nothing to do for it.
		public string EffectiveVarAttName
		{
			get
			{
				return string.Empty;
			}
		}
		public string AggregationVariableName
		{
			get
			{
				return null;
			}
		}
		public IncludeAggregation_Enum GetEffectiveIncludeAggregation()
		{
			return IncludeAggregation_Enum.None;
		}
		// -1 is returned here instead of a page id.
		public override int GetHelpPageId()
		{
			return -1;
		}
		public string[] GetAvailableClasses()
		{
			// Reads the comma-separated custom classes from the designer settings.
			WebPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<WebPanelDesignerSettings>();
			string val = settings.WebCustomClasses;
			// Entries are trimmed but not filtered, so ",a" gives an empty entry followed by "a".
			return val.Split(',').Select(p => p.Trim()).ToArray();
		}
		// The explicit interface member forwards to the node's own InternalName, so grid code
		// reads the same name.
		string IGridItem.InternalName
		{
			get
			{
				return this.InternalName;
			}
		}
	}

	
}
