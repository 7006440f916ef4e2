/*
 * Generates web-form source lines for an attribute placed on a panel or in a grid, and exposes
 * that attribute's name, type and control names to the grid and form generators through the
 * implemented interfaces. Most Append methods write lines into a shared StringBuilder through
 * AppendInLine, and choose their output by the WebFormGenerator value and by where the node sits
 * (its Parent type or an enclosing grid). AppendInitializationCode combines visibility, contextual
 * help and control-info setup. Name and type lookups go through GetAttribute, and control and
 * variable names come from the keys declared on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.IconHelper;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Extensions;
using Jalnora.Common.Framework.Options;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Nodes;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils;
using ICommand = Jalnora.SELDAZO.ObjectDesigner.Commands.ICommand;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    // The keys used further down with GetControlName and GetVariableName (Label, TableContainer,
    // ContextHelpImage, GridSettingsContainer, LeftText, RightText, IsVisibleVariable) match the
    // first argument of these declarations, so renaming one side alone breaks the lookup.
    [ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "{InternalName}_var_LeftText", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.None, "IsVisible_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.None, "Aggregation_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.None, "SelectionSummary_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.None, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
									InternalNameVisible=true, InternalNameReadonly=true, CaptionProperties="Attribute",
									ImageProperties="ElementRelativePosition: Visible:Required")]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.None, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.None, "S_{InternalName}", true)]

    public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
                                         IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn
    {
		// Writes the ColumnClass assignment for this attribute's grid cell; with conditional
		// classes it emits a Do Case block with one Case per condition and an Otherwise fallback,
		// and without them it emits a single assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attPath = Attribute;
			List<string> cellClassList;

			if (WebFormGenerator == WebFormGenerators_Enum.GeneXusOriginal)
			{
				// The GeneXusOriginal generator uses responsive classes, which need a GridNode
				// ancestor and depend on the four screen-size flags and on title ordering.
				cellClassList = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().Grid(this).HorizontalOnes, ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				// Other generators get plain HTML column classes, with horizontal styling only
				// when the column orders on its title and the panel settings enable horizontal
				// style settings.
				bool horizontalStyleSettings = ShouldGenerateOrderOnColumnTitle() && this.GetSettingsProperties<WebPanelDesignerSettings>().ApplyHorizontalStyleSettings;
				cellClassList = WebLayoutHelper.GetHTMLColumnClasses(horizontalStyleSettings);
			}

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Each class is quoted and joined with a literal space, so ["a","b"] becomes "a" +
				// !" " + "b" in the generated code.
				string classString = String.Join(" + !\" \" + ", cellClassList.Select(e => "\"" + e + "\"").ToArray());
				AppendInLine(sb, "Do Case");
				foreach (ConditionalThemeClass theme in ConditionalCellClasses.ConditionalClasses)
				{
					AppendInLine(sb, "Case " + theme.ConditionPropertyValueId);
					// Each case appends a space and the theme class to the base classes, giving
					// for example "a" + !" " + "b" + !" " + StyleClass:X; the row class is not
					// included here.
					AppendInLine(sb, attPath + ".ColumnClass = " + classString + @" + !"" """ + " + StyleClass:" + theme.Class);
				}
				AppendInLine(sb, "Otherwise");
				if (!String.IsNullOrEmpty(rowClass))
				{
					// The row class is added only after all Case lines are written, so it appears
					// in the Otherwise assignment and not in the conditional ones.
					cellClassList.Add(rowClass);
				}
				classString = String.Join(" + !\" \" + ", cellClassList.Select(e => "\"" + e + "\"").ToArray());
				AppendInLine(sb, attPath + ".ColumnClass = " + classString);
				AppendInLine(sb, "EndCase");
			}
			else
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					cellClassList.Add(rowClass);
				}
				string cellClassesString = String.Join(" + !\" \" + ", cellClassList.Select(e => "\"" + e + "\"").ToArray());
				
				AppendInLine(sb, attPath + ".ColumnClass = " + cellClassesString);
			}
		}

		// The GXulpgrade, GeneXusOriginal, GeneXusBootstrap5 and GeneXusFluent generators hide the
		// attribute control itself; every other generator hides the table container that wraps it.
		private void HideAttribute(StringBuilder sb)
		{
			if (this.WebFormGenerator == WebFormGenerators_Enum.GXulpgrade)
			{
				AppendInLine(sb, Attribute + ".Visible = False");
			}
			else if(this.WebFormGenerator == WebFormGenerators_Enum.GeneXusOriginal ||
                    this.WebFormGenerator == WebFormGenerators_Enum.GeneXusBootstrap5 || this.WebFormGenerator == WebFormGenerators_Enum.GeneXusFluent)
			{
				AppendInLine(sb, Attribute + ".Visible = False");
			}
			else
			{
				AppendInLine(sb, GetTableContainerControlName() + ".Visible = False");
			}
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			var controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null && controlInfoNode.ControlType == eControlType.LABEL)
			{
				// Description is passed as null when it is missing or its object reference is not
				// a DataProvider.
				sb.AppendControlInfoWithDescriptionInitialization(Attribute, controlInfoNode.Description?.ObjRef as DataProvider, controlInfoNode.DataControlType);
			}
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Columns of a grid and attributes inside a free-style grid get no visibility line
			// here; for free-style grids hiding is written by AppendFreeStyleRefreshCode instead.
			if (!(this.Parent is GridColumnsNode) && !IsInsideParentType<FreeStyleGridNode>())
			{
				if (!Visible)
				{
					HideAttribute(sb);
				}
			}
		}
		
		// Emits help code only when a help value exists, the attribute is Visible and the
		// generator is GeneXusOriginal; in every other case nothing is written.
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelpValue = GetContextualHelpValue();
			if (!String.IsNullOrEmpty(contextualHelpValue))
			{
				if (Visible)
				{
					if (WebFormGenerator == WebFormGenerators_Enum.GeneXusOriginal)
					{
						if (this.Parent is GridColumnsNode)
						{
							// In a grid column the help goes into the title, and TitleFormat 3 is
							// set before the Title line that holds the HTML markup.
							AppendInLine(sb, Attribute + ".TitleFormat = 3");
							// The column description sits in a floated div, and the help text is
							// passed through the HTML attribute encoder at run time before it is
							// placed in the title attribute.
							AppendInLine(sb, Attribute + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() +  @"</div><div class=""SELDAZOContextHelp"" title=""' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + @") + '""/>'");
						}
						else
						{
							// Outside a grid the help text becomes the tooltip of the separate
							// help image control.
							AppendInLine(sb, GetContextualHelpImageControlName() + ".TooltipText = " + contextualHelpValue);
						}
					}
				}
			}
		}
		
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		public eDBType DataType
		{
			get
			{
				// Expects GetAttribute to return an Attribute; any other object makes the cast
				// yield null and reading Type throws.
				return (GetAttribute() as Attribute).Type;
			}
		}

		public ITypedObject TypeInfo
		{
			get
			{
				return GetAttribute();
			}
		}

        public string ValueExpression
        {
            get { return (GetAttribute() as Attribute).Name; }
        }

        public string EffectiveVarAttName
        {
            get
            {
                return ValueExpression;
            }
        }
        
        public bool Required
        {
            get { return false; }
        }

        public bool ForceGenerateSeparateDescription
        {
            get
            {
                // True when the description theme differs from its default value, compared by
                // their string forms.
                bool res = DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
                return res;
            }
        }

        public bool IsVariableControl
        {
            get { return true; }
        }

        public string GetContextualHelpValue()
        {
            return ContextualHelpValue;
        }

        public string GetContextualHelpImageControlName()
        {
            return this.GetControlName("ContextHelpImage");
        }
        public bool ShouldBeIncludedInForm()
        {
            return true;
        }

        public string GetDescriptionTheme()
        {
            // A null theme yields an empty string rather than null.
            return DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString();
        }

        public string GetTableContainerControlName()
        {
            return this.GetControlName("TableContainer");
        }

        public string GetLabelControlName()
        {
            return this.GetControlName("Label");
        }

        public string GetLeftTextControlName()
        {
            return this.GetControlName("LeftText");
        }

        public string GetRightTextControlName()
        {
            return this.GetControlName("RightText");
        }

        public string GetLeftTextTheme()
        {
            return LeftTextTheme;
        }

        public string GetRightTextTheme()
        {
            return RightTextTheme;
        }

        public void SetLabelWidth(string width)
        {
            labelWidth = width;
        }

        public string[] GetAvailableClasses()
        {
            // The comma-separated setting is split without trimming, so "A, B" gives "A" and " B".
            return this.GetSettingsProperties<WebPanelDesignerSettings>().ColumnClasses.Split(',').Select(className => className).ToArray();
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

		public string CompleteName
		{
			get 
			{ 
				return GetAttribute().Name; 
			}
		}

		public string FieldName
		{
			get 
			{ 
				return GetAttribute().Name; 
			}
		}

		public bool IsVariable
		{
			get { return false; }
		}

		public ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}

		public string IsVisibleColumnVariableName
		{
			get 
			{
                return this.GetVariableName("IsVisibleVariable");
			}
		}

		public string GridSettingsAttributeContainerControlName
		{
			get { return this.GetControlName("GridSettingsContainer"); }
		}

		public override int GetHelpPageId()
		{
			// Picks one of two help page ids depending on whether the node is a grid column.
			if (Parent is GridColumnsNode)
				return 20007;
			else
				return 19988;
		}

		public bool IsBasedOnAttribute()
		{
			return true;
		}

		public string GetName()
		{
			return Attribute;
		}

		public string GetColumnType()
		{
			return "att";
		}

		// Exposed only through IGridItem, returning the node's internal name.
		string IGridItem.InternalName
		{
			get { return this.GetInternalName(); }
		}
		public bool HasDefinedControlType
		{
			get { return this.GetChildByType<ControlInfoNode>() != null; }
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			// Throws when there is no ControlInfoNode child; callers should check
			// HasDefinedControlType first.
			get { return this.GetChildByType<ControlInfoNode>().GetControlType(); }
		}

		private bool IsSameAttribute(Jalnora.Genexus.Common.Parts.TransactionAttribute tAtt)
		{
			// Compares the transaction attribute with the attribute resolved from this node's
			// Attribute reference; a null reference is compared as null without resolving.
			return tAtt.Attribute == (Attribute != null ? Attribute.Get() : null);
		}
	}
}
