/*
 * Generates lines of script text for one attribute of a web panel and appends them to a
 * caller-supplied StringBuilder. It covers column class assignments, hiding the attribute at start
 * or on refresh, contextual help text, and creating a control when a combo or checkbox is chosen.
 * Most branches depend on the generator type of the parent web form node. AppendInitializationCode
 * runs the visibility, help and control steps in that order. Other members look up control and
 * variable names by the keys declared in the class attributes, or read attribute metadata for the
 * grid and variable interfaces.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.CommonUtil;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Report;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common;    

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key with a name template built around
	// {InternalName}; the keys are the strings passed to GetControlName and GetVariableName below,
	// so renaming one side breaks the lookup.
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "TextBlock_var_Required_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.InternalNameOnly,  "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.InternalNameOnly, "IsVisible_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "Table_Container_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.InternalNameOnly, "Aggregation_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.InternalNameOnly, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.InternalNameOnly, "SelectionSummary_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "{InternalName}_var_LeftText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.InternalNameOnly, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Private Methods

		
		// Each class in the list is written as a quoted literal and joined with a literal space,
		// so ["A","B"] gives Name.ColumnClass = !"A" + !" " + !"B". Without conditional classes it
		// emits one assignment; otherwise it emits a Do Case block with one Case per condition and
		// an Otherwise branch.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var attributeFullName = this.Attribute.Name;
			List<string> columnClassLine;

			//Responsive mode
			if (WebPanelGenerator.GetWebFormGeneratorType(GetParent() as WebFormNode) == WebFormGenerators_Enum.LanviRa)
			{
				// The responsive path uses the grid's responsiveness for this column and the four
				// per-size visibility flags.
				columnClassLine = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().IsResponsive(this), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall,
					this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				// Order classes are requested only when the column wants ordering and the designer
				// settings turn on web forms generation.
				bool generateOrder = ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().ActiveWebFormsGeneration;
				columnClassLine = WebLayoutHelper.GetHTMLColumnClasses(generateOrder);
			}

			// A null holder and an empty condition list are treated alike, so one unconditional
			// assignment is written and the method returns early.
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrWhiteSpace(rowClass))
				{
					columnClassLine.Add(rowClass);
				}
				string classString = string.Join(" + !\" \" + ", columnClassLine.Select(c => "!\"" + c + "\"").ToArray());
				sb.Line(attributeFullName + ".ColumnClass = " + classString);
				return;
			}

			// This string is built before rowClass is added, so the Case branches carry the base
			// classes plus their StyleClass but never the row class.
			string orderString = string.Join(" + !\" \" + ", columnClassLine.Select(c => "!\"" + c + "\"").ToArray());
			sb.Line("Do Case");
			foreach (ConditionalThemeClass condition in ConditionalCellClasses.ConditionalClasses)
			{
				sb.Line("Case " + condition.ConditionValue);
				sb.Line(attributeFullName + ".ColumnClass = " + orderString + " + !\" \" + StyleClass:" + condition.StyleClass);
			}
			sb.Line("Otherwise");
			// The row class is added only for the Otherwise branch, and the joined string is
			// rebuilt after it.
			if (!string.IsNullOrWhiteSpace(rowClass))
			{
				columnClassLine.Add(rowClass);
			}
			orderString = string.Join(" + !\" \" + ", columnClassLine.Select(c => "!\"" + c + "\"").ToArray());
			sb.Line(attributeFullName + ".ColumnClass = " + orderString);
			sb.Line("EndCase");
		}

		// The KBStandard generator and columns marked to start hidden set Visible on the attribute
		// itself. Any other case hides the table container control named by the TableContainer
		// key.
		void HideAttribute(StringBuilder sb)
		{
			if (WebPanelGenerator.GetWebFormGeneratorType(GetParent() as WebFormNode) == WebFormGenerators_Enum.KBStandard)
				sb.Line(this.Attribute.Name + ".Visible = False");

			else if (ShouldHideColumnInitially())
			{
				sb.Line(this.Attribute.Name + ".Visible = False");
			}

			else
			{
				sb.Line(GetTableContainerControlName() + ".Visible = False");
			}
		}


		#endregion Private Methods

		#region Conditional Visibility

		/// <summary>
		/// generates the initialization code according to the web generator adapter
		/// </summary>
		public void AppendInitializationCode(StringBuilder sb)
		{
			// Each step appends to the same builder, so this order fixes the order of the
			// generated lines.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}	

		/// <summary>
		/// for each attribute that has the control info node and some type is choosen, the control is created and initializated with
		/// the properties from the control info
		/// </summary>
		/// <param name="sb"></param>
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			// Control creation runs only when a ControlInfoNode child exists and its type is Combo
			// or Checkbox. Any other type writes nothing.
			var controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null && controlInfo.ControlType == LanviRaControlType_Enum.Combo)
			{
				var dataProviderReference = controlInfo.DataProvider;
				// An unset reference, or an object that is not a DataProvider, leaves dataProvider
				// null. Null Values are passed on as null rather than as text.
				DataProvider dataProvider = (dataProviderReference != null ? dataProviderReference.GetObject(this.Model) : null) as DataProvider;
				var values = controlInfo.Values;
				sb.CreateControl(this.Attribute.Name, dataProvider, values != null ? values.ToString() : null);
			}
			if (controlInfo != null && controlInfo.ControlType == LanviRaControlType_Enum.Checkbox)
			{
				sb.CreateControl(this.Attribute.Name, controlInfo.PreferredControl, controlInfo.DataProvider, controlInfo.Properties, controlInfo.Enviroment, controlInfo.ID);
			}
		}
		/// <summary>
		/// controls that are to start with the visibility False are set in the begining
		/// </summary>
		/// <param name="sb"></param>
		void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Grid columns and nodes anywhere inside a free-style grid emit nothing here, even
			// when not visible.
			if (this.Parent is GridColumnsNode || IsInsideParentType<FreeStyleGridNode>())
			{
				return;
			}
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		#endregion Conditional Visibility

		// The help value is written as an expression, not as a quoted literal, in both branches
		// below.
		void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string value = this.GetContextualHelpValue();

			// Help is skipped for hidden attributes and empty values, and it is generated only for
			// the LanviRa generator.
			if (string.IsNullOrWhiteSpace(value) || !Visible)
			{
				return;
			}
			if (WebPanelGenerator.GetWebFormGeneratorType(GetParent() as WebFormNode) != WebFormGenerators_Enum.LanviRa)
			{
				return;
			}
			// Grid columns get their help inside the column title. The title is built from the
			// description and a help element whose title attribute is the help value passed
			// through LanviRaEncodeForHtmlAttribute.Udp.
			if(this.Parent is GridColumnsNode)
			{
				sb.Line(this.Attribute.Name + ".TitleFormat = 3");
				sb.Line(this.Attribute.Name + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + value + ") + '\"/>'");
			}
			else
			{
				// Outside a grid, the help becomes the tooltip of the control named by the
				// ContextHelpImage key.
				sb.Line(GetContextualHelpImageControlName() + ".TooltipText = " + value);
			}
		}

		#region IElementRelativePosition Members

		// Uses the same hiding rules as initialization but has no grid or free-style check, so it
		// writes the hiding line whenever the node is not visible.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		#endregion

		#region IVariablesGenerator Members

		public eDBType DataType
		{
			// Reads the TYP property as an Attribute. The cast yields null when the property holds
			// another type, and reading TypeAttribute then throws.
			get { return (this.Attribute.GetPropertyValue("TYP") as Jalnora.Genexus.Common.Objects.Attribute).TypeAttribute; }
		}

		public ITypedObject TypeInfo
		{
			get { return GetAttribute(); }
		}

		public string ValueExpression
		{
			get { return (this.Attribute.GetPropertyValue("TYP") as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		public string EffectiveVarAttName
		{
			get { return this.ValueExpression; }
		}

		public bool Required
		{
			get { return false; }
		}


		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// True when the description theme's text differs from the default theme's text.
				return (DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString());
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
			return this.ContextualHelpValue;
		}

		public string GetContextualHelpImageControlName()
		{
			return (string)this.GetControlName("ContextHelpImage");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			// Returns an empty string instead of throwing when no theme is set.
			if(this.DescriptionTheme == null)
			{
				return string.Empty;
			}
			return this.DescriptionTheme.ToString();
		}

		#endregion

		#region Public Methods

		public string GetTableContainerControlName()
		{
			return (string)this.GetControlName("TableContainer");
		}

		public string GetLabelControlName()
		{
			return (string)this.GetControlName("Label");
		}

		public string GetLeftTextControlName()
		{
			return (string)this.GetControlName("LeftText");
		}

		public string GetRightTextControlName()
		{
			return (string)this.GetControlName("RightText");
		}

		public string GetLeftTextTheme()
		{
			return (string)LeftTextTheme.Name;
		}

		public string GetRightTextTheme()
		{
			return (string)RightTextTheme.Name;
		}
		// Stores the width in the labelWidth field without checking it.
		public void SetLabelWidth(string width)
		{
			this.labelWidth = width;
		}
		public string[] GetAvailableClasses()
		{
			// The setting holds class names separated by commas, so "A, B" becomes ["A","B"].
			return this.GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().GetAvailableColumnClasses().Split(',').Select(v => v.Trim()).ToArray();
		}
		public  void AppendAssignmentValueCode(StringBuilder sb)
		{
			
		}

		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{

		}

		#endregion Public Methods

		#region IGridAttributeNode Members
		public string CompleteName
		{
			get
			{
			   	 // CompleteName and FieldName both return the attribute's Name property.
			   	 return (string)this.GetAttribute().GetPropertyValue("Name");
			}
		}

		public string FieldName
		{
			get
			{
			    return (string)this.GetAttribute().GetPropertyValue("Name");
			}
		}

		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
		}

		public bool IsVariable { get { return false; } }

		public string IsVisibleColumnVariableName
		{
			get
			{
				return (string)this.GetVariableName("IsVisibleVariable");
			}
		}

		public string GridSettingsAttributeContainerControlName
		{
			get { return (string)this.GetControlName("GridSettingsContainer"); }
		}

		public bool HasDefinedControlType
		{
			get
			{
				// Callers should check this before reading DefinedControlType, which dereferences
				// the same child lookup.
				return (this.GetChildByType<ControlInfoNode>() != null);
			}
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			get
			{
				// Throws when no ControlInfoNode child exists.
				return this.GetChildByType<ControlInfoNode>().ControlType;
			}
		}

		#endregion IGridAttributeNode Members
	}

}
