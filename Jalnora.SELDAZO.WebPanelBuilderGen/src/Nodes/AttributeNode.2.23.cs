/*
 * Generates code lines for an attribute placed on a web form and answers the grid, column and
 * data-item queries that form and grid generators put to it. Most generated text is appended to a
 * caller's StringBuilder. AppendInitializationCode emits hiding and context-help statements,
 * AppendFreeStyleRefreshCode repeats the hiding step, and AppendConditionalCellClassCode emits a
 * Do Case block that sets the column class for each condition. Control and variable names come
 * from GetControlName and GetVariableName, keyed by the names declared in the ControlDef and
 * VariableDef attributes, whose patterns embed the node's internal name. Type and name queries
 * read the attribute object resolved from the designer model.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Interop;
using Jalnora.Architecture.Common.Objects;
using uDict = System.Collections.Generic.Dictionary<string, object>;
using uArr = System.Collections.Generic.List<object>;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using LanviRa.UI.Properties;
using LanviRa.Utils.UI;
using Jalnora.Common;
using SELDAZO.Packages.Editors.UI;
using Jalnora.Common.Helpers.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generator.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Report;
using LanviRa;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key used by GetControlName or GetVariableName with a
	// name pattern. For an internal name of Price, the TableContainer key yields
	// Table_Container_Price and IsVisibleVariable yields IsVisible_Price.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly=true,
		ImageProperties = "NoSkip: Visible:Required",
		CaptionProperties = "Attribute")]	
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.Manual, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Manual, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Manual, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Manual, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Manual, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Manual, "SelectionSummary_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode , INoSkip, IWebFormGenerator ,IAbstractWebFormGenerator , INodeIsVisibleProperty , INodeGetDefaultValue , IVariablesGenerator , IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{

		// Class names are joined with the separator + !" " + so that the generated code
		// concatenates them with spaces. Classes A and B become A + !" " + B.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// The attribute's identifier in the target language is the left side of every
			// ColumnClass assignment emitted below.
			string presentationTableExpression = this.ObjectDesigner.Language.GetIdentifier((this.Attribute), this.Language);

			List<string> responsiveClasses;
			WebFormNode webForm = GetParent<WebFormNode>() as WebFormNode;
			// Only the TrnTableViewDefault generator gets breakpoint-specific classes, built from
			// the grid's column info and the four ShowIn flags. Every other generator gets plain
			// HTML column classes.
			if (webForm.Generator == WebFormGenerators_Enum.TrnTableViewDefault)
			{
				responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetColumnInfo(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				// Ordering on the column title needs both the node's own check and the
				// designer-wide GenerateOrderOnColumnTitle setting to be true.
				bool generateOrderOnColumnTitle = this.ShouldGenerateOrderOnColumnTitle() && ((WebPanelDesignerSettings)this.ObjectDesigner.GetSettingsProperties<WebPanelDesignerSettings>()).GenerateOrderOnColumnTitle;
				responsiveClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(generateOrderOnColumnTitle);
			}

			string classesForGXExpression;
			// With at least one conditional class, each condition becomes a Case branch. Its class
			// list is the responsive classes plus that condition's style class.
			if (ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
			{
				classesForGXExpression = string.Join(" + !\" \" + ", responsiveClasses.Select(s => s).ToArray());

				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass node in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + node.Condition);
					sb.AppendLine(presentationTableExpression + ".ColumnClass = " + classesForGXExpression + " + !\" \" + StyleClass:" + node.Class);
				}
				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					// rowClass is added only after the Case lines are written, so it reaches the
					// Otherwise branch alone. This changes the list returned by the helper.
					responsiveClasses.Add(rowClass);
				}
				classesForGXExpression = string.Join(" + !\" \" + ", responsiveClasses.Select(s => s).ToArray());
				sb.AppendLine(presentationTableExpression + ".ColumnClass = " + classesForGXExpression);
				sb.AppendLine("EndCase");
			}
			else
			{
				// Without conditional classes a single unconditional assignment is emitted. A null
				// or empty rowClass is left out of it.
				if (!string.IsNullOrEmpty(rowClass))
				{
					responsiveClasses.Add(rowClass);
				}
				classesForGXExpression = string.Join(" + !\" \" + ", responsiveClasses.Select(s => s).ToArray());
				sb.AppendLine(presentationTableExpression + ".ColumnClass = " + classesForGXExpression);
			}
		}

		// Emits a Visible = False statement. On SDPanel forms and in freeform grids it targets the
		// attribute control itself; otherwise it targets the TableContainer control.
		private void HideAttribute(StringBuilder sb)
		{
			bool isVariablesGridPanel;
			if (((WebFormNode)GetParent<WebFormNode>()).Generator == WebFormGenerators_Enum.SDPanel)
			{
				isVariablesGridPanel = true;
			}
			else
			{
				isVariablesGridPanel = false;
			}

			if (isVariablesGridPanel)
			{
				sb.AppendLine(this.ObjectDesigner.Language.GetIdentifier((this.Attribute), this.Language) + ".Visible = False");
			}
			else if (this.IsInFreeformGrid())
			{
				sb.AppendLine(this.ObjectDesigner.Language.GetIdentifier((this.Attribute), this.Language) + ".Visible = False");
			}
			else
			{
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
		}

		// Visibility code is emitted before context-help code. Each part returns early and emits
		// nothing when its conditions do not hold.
		public void AppendInitializationCode(StringBuilder sb)
        {
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Grid columns and nodes anywhere inside a free-style grid get no hiding line at
			// initialization.
			if (this.Parent is GridColumnsNode || this.IsInsideParentType<FreeStyleGridNode>())
			{
				return;
			}
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			var contextualHelpValue = GetContextualHelpValue();
			// Help is emitted only for a visible node with a non-empty help value, and only on
			// TrnTableViewDefault forms.
			if (string.IsNullOrEmpty(contextualHelpValue) || !Visible)
			{
				return;
			}
			var webForm = GetParent<WebFormNode>() as WebFormNode;
			if (webForm.Generator != WebFormGenerators_Enum.TrnTableViewDefault)
			{
				return;
			}
			// Outside grid columns the help becomes the tooltip of the ContextHelpImage control.
			// In a grid column, TitleFormat is set to 3 and the help is embedded in the column
			// title as HTML, next to the description. The generated code passes the help value
			// through LanviRaEncodeForHtmlAttribute.Udp before placing it in the title attribute.
			if (!(this.Parent is GridColumnsNode))
			{
				sb.AppendLine(GetControlName(this, "ContextHelpImage") + ".TooltipText = " + contextualHelpValue);
			}
			else
			{
				sb.AppendLine(ObjectDesigner.Language.GetIdentifier(Attribute, Language) + ".TitleFormat = 3");
				sb.AppendLine(this.ObjectDesigner.Language.GetIdentifier((this.Attribute), this.Language) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + " + "LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + '\"/>'");
			}
		}

		// Unlike initialization, this hides the node without excluding grid columns or free-style
		// grid content.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
        {
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		// Resolves the attribute reference against the designer model and returns that attribute's
		// database type.
		public eDBType DataType
		{
			get
			{
				return (this.Attribute.GetObject(this.ObjectDesigner.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
		}

		public ITypedObject TypeInfo
        {
			get
			{
				return this.GetAttribute();
			}
		}

		// Yields the resolved attribute's name, which also serves as EffectiveVarAttName.
		public string ValueExpression
		{
			get
			{
				return (this.Attribute.GetObject(this.ObjectDesigner.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name;
			}
		}

		// An attribute node has no separate variable, so this repeats ValueExpression.
		public string EffectiveVarAttName
		{
			get
			{
				return ValueExpression;
			}
		}

		public bool Required
		{
			get
			{
				return false;
			}
		}

		// True when the description theme equals its default value. The two are compared through
		// their string forms.
		public bool ForceGenerateSeparateDescription
        {
			get
			{
				return ((string)(DescriptionTheme).ToString()) == ((string)(GetDescriptionThemeDefaultValue()).ToString());
			}
		}

		public bool IsVariableControl
		{
			get
			{
				return true;
			}
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public string GetContextualHelpImageControlName()
		{
			return (string)(GetControlName(this, "ContextHelpImage"));
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// Returns an empty string instead of null when no description theme is set.
		public string GetDescriptionTheme()
		{
			if (DescriptionTheme == null)
				return string.Empty;
			else
				return (string)(DescriptionTheme).ToString();
		}

		public string GetTableContainerControlName()
		{
			return (string)(GetControlName(this, "TableContainer"));
		}

		public string GetLabelControlName()
		{
			return (string)(GetControlName(this, "Label"));
		}

		public string GetLeftTextControlName()
		{
			return (string)(GetControlName(this, "LeftText"));
		}

		public string GetRightTextControlName()
		{
			return (string)(GetControlName(this, "RightText"));
		}
		public string GetLeftTextTheme()
		{
			return (string)(LeftTextTheme);
		}

		public string GetRightTextTheme()
		{
			return (string)(RightTextTheme);
		}

		// Splits the comma-separated ThemeClasses setting without trimming. The value "A, B" gives
		// "A" and " B".
		public string[] GetAvailableClasses()
		{
			return this.ObjectDesigner.GetSettingsProperties<WebPanelDesignerSettings>().ThemeClasses.Split(new char[] { ',' }).Select(s => s).ToArray();
		}

		// Emits nothing for attribute nodes.
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
			return;
		}

		// The unboxing cast requires AllowRuntimeColumnSelection to hold a bool value.
		public bool GetHasRunTimeColumnSelection()
		{
			return (bool)AllowRuntimeColumnSelection;
		}

		// Emits nothing for attribute nodes.
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
			return;
		}

		// Both CompleteName and FieldName return the name of the object given by GetAttribute.
		public string CompleteName
		{
			get
			{
				return this.GetAttribute().Name;
			}
		}

		public string FieldName
		{
			get
			{
				return this.GetAttribute().Name;
			}
		}

		public bool IsVariable
		{
			get
			{
				return false;
			}
		}

		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
		}

		// Name of the per-column visibility variable, built from the IsVisible_{InternalName}
		// pattern.
		public string IsVisibleColumnVariableName
		{
			get
			{
				return (string)(GetVariableName(this, "IsVisibleVariable"));
			}
		}

		public string GridSettingsAttributeContainerControlName
		{
			get
			{
				return (string)(GetControlName(this, "GridSettingsContainer"));
			}
		}

		// Check HasDefinedControlType before reading DefinedControlType, which reads the
		// ControlInfoNode child without a null check.
		public bool HasDefinedControlType
		{
			get
			{
				return this.GetChildByType<ControlInfoNode>() != null;
			}
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			get
			{
				return this.GetChildByType<ControlInfoNode>().ControlType;
			}
		}

		// Nodes inside a GridColumnsNode return one help page id; all other placements return
		// another.
		public override int GetHelpPageId()
		{
			if (this.Parent is GridColumnsNode)
			{
				return 20007;
			}
			return 19988;
		}

		// Explicit IGridItem implementation exposing the node's InternalName as a string.
		string IGridItem.InternalName => ((string)(this.InternalName));
	}
}
