/*
 * Describes one field of an SDT variable as a designer node, usually as a grid column, and writes
 * generated code for it into StringBuilders. The class attributes declare hidden generated
 * controls and variables, and most getters return their default names through GetDefaultValue,
 * keyed by the ControlDef or VariableDef names. The field is located by the node's SDT reference
 * plus a dotted FieldSpecifier path, which several members re-resolve on each call. The
 * column-class writers pick plain HTML classes for the FlowPanel generator and otherwise
 * responsive classes from the parent GridNode. They then emit assignment lines that join the
 * classes with a space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.StringFunctions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using LanviRa.Resources;
using LanviRa.Utils;
using GXAttribute = Artech.Genexus.Common.Objects.Attribute;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each default label or name holds an {InternalName} placeholder; the first argument
	// ("Variable", "Label", "TableContainer", "GridSettingsContainer" and so on) is the key that
	// the getters below pass to GetDefaultValue.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden, defaultLabel: "TextBlock_var_Required_{InternalName}")]
	[ControlDef("RunTimeSelectorTextBlock", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden, defaultLabel: "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("TableContainer", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden, defaultLabel: "Table_Container_{InternalName}")]
	[ControlDef("Label", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden, defaultLabel: "TextBlock_var_{InternalName}")]
	[ControlDef("Variable", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden, defaultLabel: "SDTVar_{InternalName}")]
	[ControlDef("LeftText", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden, defaultLabel: "{InternalName}_var_LeftText")]
	[ControlDef("ContextHelpImage", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden, defaultLabel: "{InternalName}_var_ContextHelpImage")]
	[ControlDef("RightText", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden, defaultLabel: "{InternalName}_var_RightText")]
	
	[VariableDef("RowSelectionVariable", variableVisibilityType: VariableVisibilityType_Enum.Hidden, defaultName: "S_{InternalName}")]
	[VariableDef("IsVisibleSDTVariable", variableVisibilityType: VariableVisibilityType_Enum.Hidden , defaultName: "IsVisibleSDTVar_{InternalName}")]
	[ControlDef("GridSettingsContainer", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden , defaultLabel: "{InternalName}_GridSettingsContainer")]
	
	[VariableDef("SelectionSummaryVariable", variableVisibilityType: VariableVisibilityType_Enum.Hidden , defaultName: "SelectionSummary_{InternalName}")]
	[ControlDef("ColumnsFilterSection", controlType: ControlType_Enum.Generated, controlVisibilityType: ControlVisibilityType_Enum.Hidden , defaultLabel: "{InternalName}_ColumnsFilterSection")]
	[VariableDef("GridKeySDT", variableVisibilityType: VariableVisibilityType_Enum.Hidden , defaultName: "GridKey_{InternalName}")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn
	{

		// A ControlInfoNode child decides alone when present. Otherwise the answer comes from the
		// ControlType property of the Domain or Attribute that types the SDT field, compared as an
		// int. An unresolved field, a missing object, or any other object kind gives false.
		internal bool IsControlInfo(LanviRaControlType_Enum controlType)
		{
			ControlInfoNode ctrlInfoNode = GetChildByType<ControlInfoNode>();
			if (ctrlInfoNode != null)
				return ctrlInfoNode.ControlProperty == controlType;

			SDTItem sdtItem = GetSDTFromReference(SDT).GetItemOrNull(FieldSpecifier);
			if (sdtItem != null)
			{
				// The field's type name is looked up as an object in the form's model; only Domain
				// and Attribute results are checked below.
				KBObject kbObject = KBObject.Get(FormDesignerPart.Model, sdtItem.TypeInfo.GetTypeName());
				if (kbObject != null)
				{
					if (kbObject is Domain)
						return (kbObject as Domain).GetPropertyValue<int>("ControlType") == (int)controlType;
					else if (kbObject is GXAttribute)
						return (kbObject as GXAttribute).GetPropertyValue<int>("ControlType") == (int)controlType;
				}
			}
			return false;
		}

		// Turns the dotted FieldSpecifier into an access path that inserts "Item(0)." wherever a
		// segment is reached through a collection level. For example, "Lines.Amount", where the
		// root is not a collection and Lines is, gives "Lines.Item(0).Amount". A root that is
		// itself a collection gives "Item(0).Lines.Item(0).Amount".
		private string GetFieldSpecifier()
		{
			string[] splittedFieldSpecifier = FieldSpecifier.Split(new char[] { '.' });

			SDT sdt = GetSDTFromReference(SDT);
			SDTStructurePart sdtStructurePart = sdt.Parts.Get<SDTStructurePart>();

			StringBuilder sb = new StringBuilder();
			int lastProcessedIndex = 0;
			ISDTStructureItem currentLevel = sdtStructurePart.Root;
			for (int i = 0; i < splittedFieldSpecifier.Length; i++)
			{
				SDTLevel currentLevelItem = currentLevel as SDTLevel;
				// A leaf reached before the last segment stops the walk; the index check below
				// then returns null.
				if (currentLevelItem == null)
					break;

				string field = splittedFieldSpecifier[i];
				if (i > 0)
					sb.Append(".");

				if (currentLevelItem.IsCollection())
					sb.Append("Item(0)." + field);
				else
					sb.Append(field); 
				
				// Only the first item with a matching name is used, so duplicate names at a level
				// resolve to the earlier one.
				IEnumerable<Jalnora.Common.Helpers.Structure.IStructureItem> items = currentLevelItem.Items.Where(item => item.Name == field);

				// A segment with no matching item at the current level throws a
				// WebPanelDesignerException naming the segment and the SDT.
				if (items.Count() == 0)
					throw new WebPanelDesignerException(String.Format(WebPanelResourcesAccessor.SDTVariableWrongNameException, field, sdt.Name));

				currentLevel = items.ElementAt(0) as ISDTStructureItem;
				lastProcessedIndex = i;
			}

			// A path ending on a level names a group rather than a field, so no path is returned.
			if (currentLevel is SDTLevel)
				return null;

			// lastProcessedIndex stays behind the last segment only when the loop broke early, so
			// a path with segments past a leaf returns null.
			if (lastProcessedIndex != splittedFieldSpecifier.Length - 1)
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

		// Emits one generated line, "<var>.ColumnHeaderClass = A + !" " + B", for classes A and B,
		// where <var> is the default name of the "Variable" control.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variableName = (string) INodeGetDefaultValueExtensions.GetDefaultValue(this, "Variable");

			List<string> responsiveColumnsClass;
			string columnClassVariableCode;

			// FlowPanel forms use the HTML column classes, which don't depend on the grid; other
			// generators use responsive classes computed from the enclosing GridNode and this
			// column.
			if (FormDesignerPart.GetWebFormGenerator() == WebFormGenerators_Enum.FlowPanel)
				responsiveColumnsClass = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				responsiveColumnsClass = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, false);
			
			// The separator inserts a generated-code space literal between class expressions, so
			// each class stays a separate token in the resulting class string.
			columnClassVariableCode = responsiveColumnsClass.Select(c => c).ToArray().Concatenate(" + !\" \" + ");
			sb.AppendLine(variableName + ".ColumnHeaderClass = " + columnClassVariableCode);
   
		}

		// Without conditional classes it writes a single ColumnClass assignment. With them it
		// writes a Do Case block. Each Case uses the conditional class's string form as its
		// condition and appends "ThemeClass:" plus that class's theme name to the column classes.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{

			string variableName = (string) INodeGetDefaultValueExtensions.GetDefaultValue(this, "Variable");
			List<string> columnClassList;
			string columnClassVariableCode;

			if (FormDesignerPart.GetWebFormGenerator() == WebFormGenerators_Enum.FlowPanel)
			{
				columnClassList = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				columnClassList = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), this, false);
			}

			// A null ConditionalCellClasses or an empty list takes the plain single-assignment
			// path.
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Built before rowClass is added, so the Case branches never carry the row class.
				columnClassVariableCode = columnClassList.Select(c => c).ToArray().Concatenate(" + !\" \" + ");
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass);
					sb.AppendLine(variableName + ".ColumnClass = " + columnClassVariableCode + " + !\" \" + ThemeClass:" + conditionalClass.GetThemeClassName());
				}
				sb.AppendLine("Otherwise");
				// rowClass is appended to the list itself, so it only reaches the Otherwise
				// assignment below it.
				if (!string.IsNullOrEmpty(rowClass))
					columnClassList.Add(rowClass);
				columnClassVariableCode = columnClassList.Select(c => c).ToArray().Concatenate(" + !\" \" + ");
				sb.AppendLine(variableName + ".ColumnClass = " + columnClassVariableCode);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					columnClassList.Add(rowClass);
				columnClassVariableCode = columnClassList.Select(c => c).ToArray().Concatenate(" + !\" \" + ");
				sb.AppendLine(variableName + ".ColumnClass = " + columnClassVariableCode);
			}
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			return this.DescriptionTheme == null ? string.Empty : this.DescriptionTheme.ToString();
		}

		// True whenever the node's description theme text differs from the default value's string
		// form.
		public bool ForceGenerateSeparateDescription
		{
			// Reads the class through GetDescriptionTheme, which maps a null DescriptionTheme to
			// an empty string.
			get { return this.GetDescriptionTheme() != this.GetDefaultDescriptionThemeValue().ToString(); }
		}

		public bool IsVariableControl { get { return true; } }

		public string GetTableContainerControlName()
		{
			return (string) INodeGetDefaultValueExtensions.GetDefaultValue(this, "TableContainer");
		}

		public string GetLabelControlName()
		{
			return (string) INodeGetDefaultValueExtensions.GetDefaultValue(this, "Label");
		}


		public string GetLeftTextControlName()
		{
			return (string) INodeGetDefaultValueExtensions.GetDefaultValue(this, "LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string) INodeGetDefaultValueExtensions.GetDefaultValue(this, "RightText");
		}

		public string GetLeftTextTheme()
		{
			return (string) WebpanelStringFunctionsConstants.CloseString(LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return (string) WebpanelStringFunctionsConstants.CloseString(RightTextTheme);
		}

		public string GetContextualHelpImageControlName()
		{
			return (string) INodeGetDefaultValueExtensions.GetDefaultValue(this, "ContextHelpImage");
		}



		public SDT SDTObject 
		{
			get { return GetSDTFromReference(SDT); }
		}

		// Null when FieldSpecifier resolves to no SDT item, so DataType and TypeInfo need a
		// resolvable field.
		public SDTItem Item
		{
			get { return SDTObject.GetItemOrNull(FieldSpecifier) as SDTItem; }
		}

		public eDBType DataType { get { return Item.GetBasicType(); } }

		public ITypedObject TypeInfo { get { return Item as ITypedObject; } }

		// Inside a grid this yields "&" plus the grid's "SDTVariable" rectangle name,
		// ".CurrentItem." and the item's own name. For example, a rectangle "Rows" and item
		// "Amount" give "&Rows.CurrentItem.Amount". Outside a grid it is an empty string. Only the
		// item's Name is used, not the full dotted path.
		public string ValueExpression
		{
			get
			{
				SDTItem sdtItem = GetSDTFromReference(SDT).GetItemOrNull(FieldSpecifier) as SDTItem;
				BaseGridNode relatedParentGrid = GetBaseGridNodeIfInsideGrid();
				if (relatedParentGrid != null)
					return "&" + relatedParentGrid.GetRectangle("SDTVariable") + ".CurrentItem." + sdtItem.Name;
				else
					return string.Empty;
			}
		}

		// This node and the two members that follow report no effective variable name, no
		// aggregation variable and IncludeAggregation No.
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

		// Default name of the IsVisibleSDTVariable variable declared on the class.
		public string IsVisibleColumnVariableName
		{
			get { return (string) IsVisibleSDTVariableExtensions.GetIsVisibleSDTVariableDefaultName(this); }
		}

		public string GridSettingsAttributeContainerControlName
		{
			get { return (string)INodeGetDefaultValueExtensions.GetDefaultValue(this, "GridSettingsContainer"); }
		}

		public override int GetHelpPageId()
		{
			return -1;
		}

		// Splits the ThemeClasses setting on commas without trimming, so "A, B" yields "A" and "
		// B".
		public string[] GetAvailableClasses()
		{
			string[] themeClasses = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ThemeClasses.Split(new char[] { ',' });
			return themeClasses.Select(s => s).ToArray();
		}

		// Exposes InternalName through the IGridItem interface explicitly.
		string IGridItem.InternalName
		{
			get { return this.InternalName; }
		}

	}
}
