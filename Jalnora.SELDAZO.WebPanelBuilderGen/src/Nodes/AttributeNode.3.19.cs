/*
 * Generates the event-code text that a web panel designer emits for one attribute node, and
 * exposes the attribute's names, type and themes to the grid and form generators. Column class
 * assignments depend on the part's form generator type, the parent GridNode's breakpoint rules and
 * the conditional cell classes set on the node. Initialization code runs in a fixed order: hiding
 * invisible attributes, then contextual help, then combo data provider setup. Control and variable
 * names come from the ControlDef and VariableDef templates on the class, with {InternalName}
 * filled in.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Common.Collections;
using Jalnora.Common.Framework.WinFormUI.DataGrid.ComboBoxRenderer;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.GXplorer.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.TaskGeneratorHelpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Base.Template;
using Jalnora.SELDAZO.ObjectDesigner.Factories;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Support;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Public, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Public, "S_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Public, "IsVisible_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "{InternalName}_var_LeftText", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Public, "Aggregation_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true,
			CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Public, "GridKey_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Public, "TextBlock_var_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses
	{
        // Builds an assignment to "<attribute>.ColumnClass" in generated code. The static class
        // names are joined as quoted literals with a quoted space between them, so ["a","b"]
        // becomes "a" + !" " + "b". With conditional classes, a Do Case is emitted where each Case
        // appends its StyleClass to the static classes.
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
			string columnClassVariableName = Attribute.GetName(Part.Model) + ".ColumnClass";
			List<string> staticClasses;
			// The standard data grid takes responsive breakpoint classes from the parent GridNode
			// and this column's ShowIn flags.
			if (((WebFormDesignerPart)Part).GetFormGeneratorType() == WebFormGenerators_Enum.StandardDataGrid)
			{
				staticClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ShowInEnoughSmallBreakPoints(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				// Other generators use responsive classes only when order-on-title generation and
				// the settings' GenerateResponsiveCode are both true.
				bool isResponsive = ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GenerateResponsiveCode;
				staticClasses = WebLayoutHelper.GetHTMLColumnClasses(isResponsive);
			}
			// A null ConditionalCellClasses object or an empty list falls through to a single
			// plain assignment.
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				string staticColumnClasses = string.Join(" + !\" \" + ", staticClasses.Select(className => "\"" + className + "\"").ToArray());
				sb.Append("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.Append("Case " + conditionalClass.Condition);
					sb.Append(columnClassVariableName + " = " + staticColumnClasses + " + !\" \" + StyleClass:" + conditionalClass.ClassName);
				}
				sb.Append("Otherwise");
				if (!rowClass.IsNullOrEmpty())
				{
					// rowClass is added only after the Case lines are written, so it appears only
					// in the Otherwise branch and never next to a conditional StyleClass.
					staticClasses.Add(rowClass);
				}
				staticColumnClasses = string.Join(" + !\" \" + ", staticClasses.Select(className => "\"" + className + "\"").ToArray());
				sb.Append(columnClassVariableName + " = " + staticColumnClasses);
				sb.Append("EndCase");
			}
			else
			{
				if (!rowClass.IsNullOrEmpty())
				{
					staticClasses.Add(rowClass);
				}
				string staticColumnClasses = string.Join(" + !\" \" + ", staticClasses.Select(col => "\"" + col + "\"").ToArray());
				sb.Append(columnClassVariableName + " = " + staticColumnClasses);
			}
		}
        // Under the flexible layout or inside a free-style grid, the attribute control itself is
        // hidden. Otherwise its TableContainer control is hidden instead.
        void HideAttribute(StringBuilder sb)
		{
			if (((WebFormDesignerPart)Part).GetFormGeneratorType() == WebFormGenerators_Enum.FlexibleLayout || this.IsInsideParentType(typeof(FreeStyleGridNode)))
			{
				sb.Append(Attribute.GetName(Part.Model) + ".Visible = False");
			}
			else
			{
				sb.Append(GetTableContainerControlName() + ".Visible = False");
			}
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}
		/// <summary>
		/// Agrega codigo para incializar la info de control para los atributos con combo basado en un data provider
		/// </summary>

		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			// Only a ControlInfoNode child whose control type is ComboboxDataProvider produces
			// code. Without such a child nothing is appended.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				if (controlInfoNode.ControlType == ControlInfoGeneratorFactory.ControlType_Enum.ComboboxDataProvider)
				{
					// The null-conditional operators pass null when no data provider reference or
					// relation is set. The reference also yields null when the resolved object is
					// not a DataProvider.
					sb.Append(Attribute.GetName(Model), controlInfoNode.DataProviderRef?.GetObject(Model) as DataProvider, controlInfoNode.DataProviderRelation?.LoopEvent);
				}
			}
		}
		void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Grid columns and free-style grid items are skipped here. Free-style items are hidden
			// through AppendFreeStyleRefreshCode instead.
			if (!(Parent is GridColumnsNode) && !this.IsInsideParentType<FreeStyleGridNode>() && !Visible)
			{
				HideAttribute(sb);
			}
		}

		void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextHelpValue = GetContextualHelpValue();
			// Help code is generated only when the help value is non-empty, the attribute is
			// visible and the generator is the standard data grid.
			if (!contextHelpValue.IsNullOrEmpty() && Visible && ((WebFormDesignerPart)Part).GetFormGeneratorType() == WebFormGenerators_Enum.StandardDataGrid)
			{
				if (Parent is GridColumnsNode)
				{
					// A grid column gets its help inside an HTML title. The help value is inserted
					// as an expression and passed through the encoding call in the generated code,
					// not as a literal. TitleFormat is set before Title.
					sb.Append(Attribute.GetName(Model) + ".TitleFormat = 3");
					sb.Append(Attribute.GetName(Model) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextHelpValue + ") + '\"/>'");
				}
				else
				{
					// Outside a grid, the help value becomes the tooltip of the ContextHelpImage
					// control.
					sb.Append((string)GetControlName("ContextHelpImage") + ".TooltipText = " + contextHelpValue);
				}
			}
		}
		
		#region FreeStyle

		// Hides the attribute whenever it is not visible, without the parent checks that
		// initialization applies.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		#endregion

		public eDBType DataType => GetAttribute().Type;

		public ITypedObject TypeInfo => GetAttribute();

		// Used as both the value expression and the effective variable or attribute name.
		public string ValueExpression => GetAttribute().QualifiedName;

		public string EffectiveVarAttName => ValueExpression;

		public bool Required => false;

		// True when the description theme differs from its default, compared through their string
		// forms.
		public bool ForceGenerateSeparateDescription => DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();

		public bool IsVariableControl => true;

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public string GetContextualHelpImageControlName() => (string)GetControlName("ContextHelpImage");

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			// A null theme yields an empty string, not "null".
			if (DescriptionTheme != null)
				return DescriptionTheme.ToString();
			return string.Empty;
		}

		public string GetTableContainerControlName()
		{
			return (string)GetControlName("TableContainer");
		}

		public string GetLabelControlName() => (string)GetControlName("Label");

		public string GetLeftTextControlName() => (string)GetControlName("LeftText");

		public string GetRightTextControlName() => (string)GetControlName("RightText");

		public string GetLeftTextTheme() => LeftTextTheme.ToString();

		public string GetRightTextTheme() => RightTextTheme.ToString();

		public void SetLabelWidth(string width) => labelWidth = width;

		// Splits the comma-separated ConditionalCellClasses setting without trimming, so "A, B"
		// yields "A" and " B".
		public string[] GetAvailableClasses() => ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ConditionalCellClasses.Split(',').Select(s => s.ToString()).ToArray();

		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		public bool GetHasRunTimeColumnSelection() => AllowRuntimeColumnSelection;


		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		public string CompleteName => GetAttribute().QualifiedName;
		public string FieldName => GetAttribute().QualifiedName;
		public bool IsVariable => false;
		public ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}

		public string IsVisibleColumnVariableName => (string)GetVarName("IsVisibleVariable");

		public string GridSettingsAttributeContainerControlName => (string)GetControlName("GridSettingsContainer");

		public bool HasDefinedControlType => (GetChildByType<ControlInfoNode>() != null);

		// Reads the ControlInfoNode child without a null check, so callers should test
		// HasDefinedControlType first.
		public LanviRaControlType_Enum DefinedControlType => GetChildByType<ControlInfoNode>().ControlType;

		public override int GetHelpPageId()
		{
			// Grid columns and form attributes point to different help pages.
			if (Parent is GridColumnsNode)
			{
				return 20007;
			}
			return 19988;
		}

		public bool IsBasedOnAttribute() => true;

		public string GetName() => Attribute.GetName(Model);

		// Marks this node as an attribute column ("att") for grid generation.
		public string GetColumnType()
		{
			return "att";
		}

		string IGridItem.InternalName => InternalName;

		// Compares against this node's attribute as resolved from the part's model. A null
		// Attribute gives null on the right side, so only a transaction attribute that is also
		// null matches.
		private bool IsSameAttribute(TransactionAttribute tAtt)
		{
			return tAtt.Attribute == Attribute?.GetObject(Part.Model);
		}
    }
}
