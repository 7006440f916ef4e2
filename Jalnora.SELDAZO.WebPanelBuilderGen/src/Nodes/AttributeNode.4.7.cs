/*
 * Generates code text for an attribute placed on a web panel, writing statements such as `.Visible
 * = False`, `ColumnClass` assignments and `Do Case` blocks into a StringBuilder. The class
 * attributes declare the named controls, variables and icons the node owns, and the
 * Get…ControlName helpers look controls up by their key. AppendInitializationCode runs three
 * emitters in a fixed order: visibility, contextual help, then control-type setup. Several
 * branches depend on whether the root WebFormNode uses the Abstract or Classic generator. The
 * remaining members expose the underlying attribute's type, complete name and theme settings to
 * grid and form generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{	
	// The first argument of each ControlDef is the key passed to GetControlName below, for example
	// "TableContainer" in GetTableContainerControlName and "ContextHelpImage" in
	// GetContextualHelpImageControlName.
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "{InternalName}_var_LeftText", true)]
	[ControlDef( "TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Always, "TextBlock_var_Required_{InternalName}", true)]

    [VariableDef("AggregationVariable", VariableVisibilityType_Enum.Always, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Always, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Always, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Always, "IsVisible_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Always, "SelectionSummary_{InternalName}", true)]

	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]

    [IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
    [IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Joins quoted class literals so the generated expression inserts a space between them;
		// for example, classes A and B become !"A" + !" " + !"B".
		private const string ColumnClassSeparator = " + !\" \" + ";

		// Emits the ColumnClass assignment for this attribute's column. With conditional classes
		// it emits one Case per condition, and each case appends that condition's StyleClass to
		// the base classes. Without conditional classes it emits a single assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string controlName = Attribute.GetWebControlName(Part.Model);
			List<string> columnClasses;
			// The Abstract generator derives responsive classes from first-column position,
			// order-on-title and the four breakpoint visibility flags. The Classic generator only
			// considers the order indicator.
			if ((Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().IsFirstColumn(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				// The order indicator class needs both conditions: the column must be ordered on
				// its title, and the designer setting must be enabled.
				bool showOrderIndicator = ShouldGenerateOrderOnColumnTitle() && Part.GetSettingsProperties<WebPanelDesignerSettings>().ShowOrderedColumnIndicator;
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(showOrderIndicator);
			}

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				string classesExpression = string.Join(ColumnClassSeparator, columnClasses.Select(x => "!\"" + x + "\"").ToArray());
				sb.WriteLine("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.WriteLine("Case " + conditionalClass.Condition);
					sb.WriteLine(controlName + ".ColumnClass = " + classesExpression + " + !\" \" + StyleClass:" + conditionalClass.ThemeClass);
				}
				sb.WriteLine("Otherwise");
				// rowClass is added only after the Case lines are written, so it appears in the
				// Otherwise assignment but in none of the conditional ones.
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);
				// Rebuilt because columnClasses may now hold rowClass.
				classesExpression = string.Join(ColumnClassSeparator, columnClasses.Select(x => "!\"" + x + "\"").ToArray());
				sb.WriteLine(controlName + ".ColumnClass = " + classesExpression);
				sb.WriteLine("EndCase");
			}
			else
			{
				// A null or empty rowClass is skipped, so no empty literal enters the expression.
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);
				string classesExpression = string.Join(ColumnClassSeparator, columnClasses.Select(x => "!\"" + x + "\"").ToArray());
				sb.WriteLine(controlName + ".ColumnClass = " + classesExpression);
			}
		}

		// The Classic generator, and any attribute inside a subfile definition, hides the
		// attribute's own control. The Abstract generator otherwise hides the TableContainer
		// control.
		private void HideAttribute(StringBuilder sb)
		{
			if ((Part.RootNode as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Classic)
			{
				sb.WriteLine(this.Attribute.GetWebControlName(Part.Model) + ".Visible = False");
			}
			else if (this.IsInsideSubfileDefinition())
			{
				sb.WriteLine(this.Attribute.GetWebControlName(Part.Model) + ".Visible = False");
			}
			else
			{
				sb.WriteLine(GetTableContainerControlName() + ".Visible = False");
			}
		}
		
		// Order matters for the output: hide statements come first, then tooltip or title code,
		// then ComboBox, CheckBox or RadioButton setup.
		public void AppendInitializationCode(System.Text.StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		} 
		
		public void AppendControlInfoInitialization(System.Text.StringBuilder sb)
		{
			// Without a ControlInfoNode child, clsType is null and the method writes nothing.
			ControlInfoNode ctrlInfo = base.GetChildByType<ControlInfoNode>();
			LanviRaControlType_Enum? clsType = ctrlInfo != null ? (LanviRaControlType_Enum?) ctrlInfo.ControlType : null;
			if (clsType == null)
				return;
			switch ( clsType )
			{
				case LanviRaControlType_Enum.ComboBox:
					// The data provider resolves to null when it is unset or not a DataProvider,
					// and the parameters are null when unset. Both values are passed on as they
					// are.
					AppendControlInfoComboBoxInitialization(sb, Attribute.GetWebControlName(Model), ctrlInfo.ComboBoxDataProvider?.GetObject(Model) as Genexus.Common.Objects.DataProvider, ctrlInfo.ComboBoxParameters?.ToString());
					break;
				case LanviRaControlType_Enum.CheckBox:
					AppendControlInfoCheckBoxInitialization(sb, Attribute.GetWebControlName(Model), ctrlInfo.CheckedValue, ctrlInfo.ImageFalse, ctrlInfo.ImageTrue, ctrlInfo.TextFalse, ctrlInfo.TextTrue);
					break;
				case LanviRaControlType_Enum.RadioButton:
					AppendControlInfoRadioButtonInitialization(sb, Attribute.GetWebControlName(Model), ctrlInfo.RadioButtonDataProvider?.GetObject(Model) as Genexus.Common.Objects.DataProvider, ctrlInfo.RadioButtonParameters?.ToString());
					break;
				// Any other control type gets no extra initialization.
				default:
					break;
			}
		}
		
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Columns of a GridColumnsNode grid get no hide code here.
			if (StandardGridHelper.GetGridNode(this) is GridColumnsNode)
				return;
			
			// Attributes inside a free-style grid are skipped here. AppendFreeStyleRefreshCode
			// emits the same hide code without this exclusion.
			if (base.IsInsideParentType<FreeStyleGridNode>())
				return;

			if (!Visible)
				HideAttribute(sb);
		}
		
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelpValue = GetContextualHelpValue();
			
			// Help code is written only under the Abstract generator, for a visible attribute that
			// has a non-empty help value.
			if (string.IsNullOrEmpty(contextualHelpValue) || !this.Visible || (Part.RootNode as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Abstract)
				return;

			if(StandardGridHelper.GetGridNode(this) is GridColumnsNode)
			{
				// In a columns grid, the help is rendered in the column title. The help value is
				// spliced in as an expression inside LanviRaEncodeForHtmlAttribute.Udp(...), not
				// as a literal, and its encoded result fills the help div's title attribute.
				sb.WriteLine(this.Attribute.GetWebControlName(Model) + ".TitleFormat = 3");
				sb.WriteLine(Attribute.GetWebControlName(Model) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + '\"/>'");
			}
			else
			{
				// Outside a columns grid, the help expression becomes the tooltip of the
				// ContextHelpImage control.
				sb.WriteLine(GetContextualHelpImageControlName() + ".TooltipText = " + contextualHelpValue);
			}
		}
		
		
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				HideAttribute(sb);
			}
		}

        // Resolves the attribute from Part.Model on every read and casts it to read its type.
        public eDBType DataType
        {
            get
            {
				return (Attribute.GetAttribute(Part.Model) as Genexus.Common.Objects.Attribute).Type;
            }
        }

        public ITypedObject TypeInfo
        {
            get
            {
                return GetAttribute();
            }
        }

        // The attribute's complete name is used as the value expression. EffectiveVarAttName
        // returns the same text.
        public string ValueExpression
		{
			get
			{
				return (Attribute.GetAttribute(Part.Model) as Genexus.Common.Objects.Attribute).CompleteName;
			}
		}
		
		public string EffectiveVarAttName
		{
			get
			{
				return this.ValueExpression;
			}
		}

	    public bool Required => false;

	    // True when the current description theme's string form equals the default theme's string
	    // form.
	    public bool ForceGenerateSeparateDescription => DescriptionTheme.ToString() == GetDescriptionThemeDefaultValue().ToString();

	    public bool IsVariableControl => true;

	    public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}
		
		public string GetContextualHelpImageControlName()
		{
			return GetControlName("ContextHelpImage");
		}
		
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		
		// A null theme yields an empty string rather than null.
		public string GetDescriptionTheme()
		{
			if (DescriptionTheme == null)
				return string.Empty;
			return DescriptionTheme.ToString();
		}
		
		public string GetTableContainerControlName()
		{
			return GetControlName("TableContainer");
		}

        public string GetLabelControlName()
		{
			return GetControlName("Label");
		}

        public string GetLeftTextControlName()
		{
			return GetControlName("LeftText");
		}

        public string GetRightTextControlName()
		{
			return GetControlName("RightText");
		}

        public string GetLeftTextTheme()
		{
			return LeftTextTheme.GetEffectiveThemeClass();
		}

        public string GetRightTextTheme()
		{
			return RightTextTheme.GetEffectiveThemeClass();
		}

        public void SetLabelWidth(string width)
        {
            labelWidth = width;
        }

		// Splits the comma-separated setting and trims each entry; for example, "A, B" gives
		// ["A","B"], and "A,,B" keeps an empty middle entry.
		public string[] GetAvailableClasses()
		{
			return Part.GetSettingsProperties<WebPanelDesignerSettings>().WebPanelGridColumnClasses.Split(',').Select(x => x.Trim()).ToArray();
		}
        
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}
		
		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

        public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
        {
		}

        // CompleteName and FieldName both return the attribute's CompleteName.
        public string CompleteName => GetAttribute().CompleteName;

        public string FieldName => GetAttribute().CompleteName;

        public bool IsVariable => false;

        public ITypedObject GetTypeInfo()
        {
            return GetAttribute();
        }
    }
}
