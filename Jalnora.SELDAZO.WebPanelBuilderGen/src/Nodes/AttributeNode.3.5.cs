/*
 * Turns an attribute placed in a web panel design into lines of generated event code, written into
 * a StringBuilder supplied by the caller. AppendInitializationCode runs the visibility, contextual
 * help and control-type steps in that order, and AppendFreeStyleRefreshCode takes over the
 * visibility step for nodes inside a freestyle grid. AppendConditionalCellClassCode emits the
 * column class assignment, wrapped in a Do Case block when conditional cell classes are set. Most
 * branches depend on the root WebFormNode's generator type (Responsive or LanviRa06) and on where
 * the node sits: directly in a GridColumnsNode, inside any grid, or inside a freestyle grid. The
 * remaining members return names and types for the grid and variable interfaces, mostly by key
 * lookups through GetControlName and GetVariableName.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Data;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Text;
	using System.Windows.Forms;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Common;
	using Jalnora.SELDAZO.ObjectDesigner.Generator;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.ObjectDesigner.UI;
	using Artech.Udm.Framework;
	using Jalnora.SELDAZO.Common;
	using LanviRa.Resources;
	using LanviRa.Utils;
	using Jalnora.SELDAZO.ObjectDesigner.UIExtensions;
	using Jalnora.SELDAZO.Common.ReflectionHelpers;
	using Jalnora.SELDAZO.Common.Types;
	using Jalnora.SELDAZO.Common.Validation;
	using Artech.Genexus.Common.Layout;
	using Jalnora.SELDAZO.Common.Report;
	using Artech.Common.Drawing;
	using Jalnora.SELDAZO.Common.Helpers;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
	using Jalnora.SELDAZO.ObjectDesigner.Layout;
	using Jalnora.SELDAZO.ObjectDesigner.Interop.Themes;

	// The ControlDef and VariableDef keys declared here ("Label", "TableContainer",
	// "ContextHelpImage", "IsVisibleVariable" and so on) are the same strings passed to
	// GetControlName and GetVariableName below, so renaming a key here means changing every
	// matching lookup string as well.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons),
		InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("Label", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName:"TextBlock_var_{InternalName}")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName:"{InternalName}_GridSettingsContainer")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName:"{InternalName}_ColumnsFilterSection")]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName:"{InternalName}_att_ContextHelpImage")]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName:"RunTimeSelection_TextBlock_{InternalName}")]
	[ControlDef("RightText", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName: "{InternalName}_var_RightText")]
	[ControlDef("LeftText", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName: "{InternalName}_var_LeftText")]
	[ControlDef("TableContainer", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName: "Table_Container_{InternalName}")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebElement, controlVisibilityType: ControlVisibilityType_Enum.Compatible, controlDefaultName: "TextBlock_var_Required_{InternalName}")]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Compatible, variableDefaultName: "Aggregation_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Compatible, variableDefaultName: "S_{InternalName}")]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Compatible, variableDefaultName:"GridKey_{InternalName}")]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Compatible, variableDefaultName:"IsVisible_{InternalName}")]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Compatible, variableDefaultName: "SelectionSummary_{InternalName}")]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode
		                  , IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Builds the base column classes for the current generator, then writes one ColumnClass
		// assignment. When conditional classes exist, that assignment becomes the Otherwise branch
		// of a Do Case block, and every case assigns the base classes plus its own StyleClass
		// expression. For example, with base classes A and B, a row class R and no conditions, the
		// single emitted line is `Att.ColumnClass = A + !" " + B + !" " + R`, where Att is the
		// attribute name.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string valueBlock = Attribute.AttName;
			List<string> colClasses;
			string classesString;

			if ((((FormDesignerPart)this.GetPart()).RootNode as WebFormNode).WebGeneratorType == WebFormGenerators_Enum.Responsive)
			{
				// The responsive path takes the parent grid, the order-on-title flag and the four
				// per-size visibility flags, so each class list can differ by screen size.
				colClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>(), this.ShouldGenerateOrderOnColumnTitle(), this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			else
			{
				// For non-responsive generators, order-on-title is passed as true only if the node
				// asks for it and the designer settings also enable GeneratesResponsiveGrid.
				colClasses = WebLayoutHelper.GetHTMLColumnClasses(this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.GetPart()).GetSettingsProperties<WebPanelDesignerSettings>().GeneratesResponsiveGrid);
			}

			// A null ConditionalCellClasses object and an empty list are handled alike: neither
			// one opens a Do Case block.
			bool hasConditionalClasses = ConditionalCellClasses != null && ConditionalCellClasses.ConditionalClasses.Count > 0;

			if (hasConditionalClasses)
			{
				// This join runs before rowClass is appended further down, so the row class
				// appears only in the Otherwise or default assignment and never in the conditional
				// branches.
				classesString = String.Join(@" + !"" "" + ", colClasses.Select(x => x));
				sb.AppendLine("Do Case");

				foreach (ConditionalThemeClass item in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + item.GetConditionExpression());
					// Each conditional branch keeps the base classes and adds one more class,
					// built from the StyleClass: prefix and the item's class expression.
					sb.AppendLine(valueBlock + ".ColumnClass = " + classesString + @" + !"" "" + StyleClass:" + item.GetClassExpression());
				}

				sb.AppendLine("Otherwise");
			}

			// EmptyIfNull makes a null rowClass behave like an empty one, so no extra separator or
			// class is added.
			if (rowClass.EmptyIfNull().Length > 0)
			{
				colClasses.Add(rowClass);
			}

			classesString = String.Join(@" + !"" "" + ", colClasses.Select(x => x));
			sb.AppendLine(valueBlock + ".ColumnClass = " + classesString);

			// EndCase is written under the same condition that wrote Do Case, which keeps the
			// generated block balanced.
			if (hasConditionalClasses)
				sb.AppendLine("EndCase");
		}

		// Chooses which control gets Visible = False: the attribute control itself under the
		// LanviRa06 generator or inside a grid, and otherwise the TableContainer control.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			// With the LanviRa06 generator, the attribute control itself is hidden.
			if ((((FormDesignerPart)this.GetPart()).RootNode as WebFormNode).WebGeneratorType == WebFormGenerators_Enum.LanviRa06)
			{
				sb.AppendLine(this.Attribute.AttName + ".Visible = False");
				return;
			}

			// Inside a grid the attribute control itself is hidden, not the TableContainer
			// control.
			if (this.IsInsideGrid())
			{
				sb.AppendLine(this.Attribute.AttName + ".Visible = False");
				return;
			}

			// Outside grids, under generators other than LanviRa06, the TableContainer control is
			// the one set to Visible = False.
			sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
		}

		// The three steps write to the same builder in a fixed order, so visibility lines always
		// come before help and control-type lines.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			this.AppendVisibilityInitializationCode(sb);
			this.AppendContextualHelpInitializationCode(sb);
			this.AppendControlInfoInitialization(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			// A missing ControlInfoNode child gives a null control type, and then nothing is
			// emitted.
			ControlInfoNode cin = this.GetChildByType<ControlInfoNode>();
			LanviRaControlType_Enum? controlType = cin != null ? cin.ControlType : new LanviRaControlType_Enum?();

			if (controlType == null)
			{
				return;
			}

			// Control types with no case below fall through the switch without writing anything.
			switch (controlType)
			{
				case LanviRaControlType_Enum.Image:
					sb.AppendInitializeImageProperties(this.Attribute.AttName, cin.GetDefaultAutoGrow(this), cin.GetAppearanceProperty(GetTheme()) as ImagePropertiesAppearanceProperty);
					break;

				case LanviRaControlType_Enum.Web_Component:
					sb.AppendInitializeWebComponentProperties(this.Attribute.AttName, cin.GetDefaultAutoGrow(this), cin.GetAppearanceProperty(GetTheme()) as WebComponentPropertiesAppearanceProperty);
					break;

				case LanviRaControlType_Enum.Attribute:
					sb.AppendInitializeAttributeProperties(this.Attribute.AttName, cin.ColumnHeaderSize, cin.AttributeValueSize, cin.HasComboBox, cin.HasTextArea, cin.ExtraProperties, cin.ColumnHeaderBreakLineSpecification, cin.HasSearchButton);
					break;

				case LanviRaControlType_Enum.Web_Widget:
					sb.AppendInitializeWidgetProperties(this.Attribute.AttName, cin.GetDefaultAutoGrow(this), cin.GetAppearanceProperty(GetTheme()) as WebWidgetPropertiesAppearanceProperty);
					break;

				// HTML blocks and videos use the same property initialization, with the same
				// arguments, as a plain attribute.
				case LanviRaControlType_Enum.HTML_Block:
				case LanviRaControlType_Enum.Video:
					sb.AppendInitializeAttributeProperties(this.Attribute.AttName, cin.ColumnHeaderSize, cin.AttributeValueSize, cin.HasComboBox, cin.HasTextArea, cin.ExtraProperties, cin.ColumnHeaderBreakLineSpecification, cin.HasSearchButton);
					break;
			}
		}

		// Emits hide code only for a hidden node that is neither a direct grid column nor inside a
		// freestyle grid. Direct grid columns emit nothing here, and freestyle grid nodes get
		// their visibility code from AppendFreeStyleRefreshCode.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// If it's directly contained inside a grid columns node, no code is generated here.
			if (this.Parent is GridColumnsNode)
			{
				return;
			}

			// If it's inside a freestyle grid, it has to be generated in the refresh code.
			if (this.IsInsideParentType<FreeStyleGridNode>())
			{
				return;
			}

			// Only nodes with Visible set to false emit code at this point.
			if (this.Visible)
			{
				return;
			}

			this.HideAttribute(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelpValue;

			contextualHelpValue = this.GetContextualHelpValue();

			// Help code is also skipped unless the generator is Responsive.
			if (String.IsNullOrEmpty(contextualHelpValue) || !this.Visible || (((FormDesignerPart)this.GetPart()).RootNode as WebFormNode).WebGeneratorType != WebFormGenerators_Enum.Responsive)
			{
				// There is no contextual help or the attribute is not visible, no contextual help code is generated.
				return;
			}

			// A direct grid column shows its help in the column title: TitleFormat 3 is set, and
			// the title is an HTML fragment that puts the description beside a context-help div.
			if (this.Parent is GridColumnsNode)
			{
				sb.AppendLine(this.Attribute.AttName + ".TitleFormat = 3");
				// contextualHelpValue is inserted as an expression of the generated code, not as a
				// quoted literal, and is HTML-attribute encoded at run time through
				// LanviRaEncodeForHtmlAttribute.
				sb.AppendLine(this.Attribute.AttName + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + this.GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + '\"/>'");
			}
			else
			{
				// Outside a grid column, the help value goes into the tooltip of the
				// ContextHelpImage control, inserted as an expression just as in the grid column
				// case.
				sb.AppendLine(this.GetControlName("ContextHelpImage") + ".TooltipText = " + contextualHelpValue);
			}
		}

		// Counterpart of the freestyle-grid skip in AppendVisibilityInitializationCode: the hide
		// code for those nodes is written into the refresh code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!this.Visible)
			{
				this.HideAttribute(sb);
			}
		}

		#region IWebFormGenerator Members

		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.Attribute as Jalnora.Genexus.Common.Objects.Attribute).eDBType; }
		}
		#endregion
		#region IVariablesGenerator Members
		/// <summary>
		/// Value of {TypedVarName}
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.GetAttribute(); }
		}

		/// <summary>
		/// Value of {VarExp}
		/// </summary>
		public string ValueExpression
		{
			// The value expression is the attribute name itself; EffectiveVarAttName below returns
			// the same value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.Attribute as Jalnora.Genexus.Common.Objects.Attribute).AttName; }
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.ValueExpression; }
		}

		// Always reports the node as not required, whatever the attribute's own settings are.
		public bool Required
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}
		#endregion

		#region IGridAttributeNode Members

		// Returns true only when the string form of DescriptionTheme differs from the string form
		// of its default value.
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// IF the description theme has been modified use its value to decide if the separate description must be generated, 
				// else its value is the one obtained from the theme.
				return this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();
			}
		}
		#endregion

		#region INodeGetDefaultValue members
		/// <summary>
		/// Attributes are always variables
		/// </summary>
		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return true;
			}
		}
		#endregion
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return this.GetControlName("ContextHelpImage");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		// Unlike the other theme getters, a null DescriptionTheme returns an empty string here.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme == null)
			{
				return string.Empty;
			}

			return this.DescriptionTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return this.GetControlName("TableContainer");
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return this.GetControlName("Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return this.GetControlName("LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return this.GetControlName("RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			return this.LeftTextTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return this.RightTextTheme.ToString();
		}

		// Only stores the width in labelWidth; no code is emitted.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLabelWidth(string width)
		{
			this.labelWidth = width;
		}

		// Splits the comma-separated ConditionalCellStyleClasses setting and wraps each name as
		// ."name". For example, "Red,Bold" gives ."Red" and ."Bold". The entries are not trimmed,
		// so a space after a comma stays inside the quotes.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			List<string> classes = ((FormDesignerPart)this.GetPart()).GetSettingsProperties<WebPanelDesignerSettings>().ConditionalCellStyleClasses.Split(',').Select(s => ".\"" + s + "\"").ToList();
			
			return classes.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		// Runtime column selection comes straight from AllowRuntimeColumnSelection.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetHasRunTimeColumnSelection()
		{
			return this.AllowRuntimeColumnSelection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		#region IGridItem Members

		// CompleteName and FieldName both return the attribute name, with no prefix or
		// qualification.
		public string CompleteName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetAttribute().AttName;
			}
		}

		public string FieldName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetAttribute().AttName;
			}
		}

		// Reports false for the grid item interface, while IsVariableControl above reports true
		// for default-value handling.
		public bool IsVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
		}
		#endregion

		#region IGridAttributeNode Members

		// Resolved through the IsVisibleVariable key, whose default name in the class declaration
		// is IsVisible_{InternalName}.
		public string IsVisibleColumnVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetVariableName("IsVisibleVariable");
			}
		}
		#endregion

		public string GridSettingsAttributeContainerControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetControlName("GridSettingsContainer");
			}
		}
		#region IStandardGridColumn Members
		// True exactly when a ControlInfoNode child exists, the same test
		// AppendControlInfoInitialization uses to decide whether to emit anything.
		public bool HasDefinedControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetChildByType<ControlInfoNode>() != null;
			}
		}
		#endregion
	}
}
