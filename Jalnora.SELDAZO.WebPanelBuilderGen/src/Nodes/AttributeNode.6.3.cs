/*
 * Builds the generated event code for one form or grid attribute node by appending source lines to
 * a StringBuilder: column style classes, hiding, contextual help and control-info setup. The
 * class-level ControlDef and VariableDef attributes declare named controls and variables whose
 * names come from templates holding {InternalName}, and methods here look them up by key through
 * GetControlName. Most generators read the bound attribute through GetAttribute and use its name,
 * ValueExpression, as the target of each emitted statement. Branches depend on the mode of the
 * root WebFormNode (Responsive, DesignSystem or other) and on whether the node sits inside grid
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Mapper;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Models;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types.StandardGrid;
using Artech.Genexus.Common;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Controls

	// Each key given first here ("Label", "TableContainer", "ContextHelpImage", "LeftText",
	// "RightText") is the key the getters below pass to GetControlName.
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hidden, "TextBlock_var_Required_{InternalName}", true)]
	#endregion

	#region Variables

	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hidden, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hidden, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Hidden, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hidden, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hidden, "SelectionSummary_{InternalName}", true)]

	#endregion

	#region Icons

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	#endregion
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof (Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Emits the statement that sets the column's ColumnClass. With conditional classes it
		// writes a Do Case block with one Case per condition and an Otherwise branch. With none it
		// writes a single assignment. Classes are joined as "StyleClass:X" terms with a literal
		// space between them. Example: classes [A, B] and rowClass R give "StyleClass:A + !\" \" +
		// StyleClass:B + !\" \" + StyleClass:R".
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attributeName;
			List<string> columnClasses;

			attributeName = ValueExpression;
			// Responsive mode asks the parent grid for this column's settings and the four
			// breakpoint flags. Other modes pass only the order-on-title flag, and only when both
			// the node and the designer settings enable it. The cast assumes the root node is a
			// WebFormNode.
			if ((GetParent<FormDesignerPart>().RootNode as WebFormNode).GetMode() == WebFormGenerators_Enum.Responsive)
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnSettings(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().OrderOnColumnTitle);

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// This expression is built before rowClass is added, so each Case branch combines
				// the base classes with its conditional class and leaves out the row class.
				string rowClassExpression2 = String.Join(" + !\" \" + ", columnClasses.Select(clazz => "StyleClass:" + clazz).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Sentence);
					sb.AppendLine(attributeName + ".ColumnClass = " + rowClassExpression2 + " + !\" \" + StyleClass:" + conditionalClass.CssClass);
				}
				sb.AppendLine("Otherwise");
				// Only the Otherwise branch gets the row class. An empty or null rowClass adds no
				// term, so the expression has only the base classes.
				if (!String.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);
				string rowClassExpressionForCell = String.Join(" + !\" \" + ", columnClasses.Select(clazz => "StyleClass:" + clazz).ToArray());
				sb.AppendLine(attributeName + ".ColumnClass = " + rowClassExpressionForCell);
				sb.AppendLine("EndCase");
			}
			else
			{
				// This adds to the list returned above, so the list itself changes. It is not used
				// again afterwards.
				if (!String.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);
				string rowClassExpression = String.Join(" + !\" \" + ", columnClasses.Select(clazz => "StyleClass:" + clazz).ToArray());
				sb.AppendLine(attributeName + ".ColumnClass = " + rowClassExpression);
			}
		}

		#region Class Public Methods
		// In DesignSystem mode, or inside grid columns, the attribute control itself is hidden.
		// Otherwise the emitted statement hides its surrounding table container, which takes the
		// label and side texts with it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			if ((GetParent<FormDesignerPart>().RootNode as WebFormNode).GetMode() == WebFormGenerators_Enum.DesignSystem)
				sb.AppendLine(this.ValueExpression + ".Visible = False");
			else if (this.IsInsideParentType<GridColumnsNode>())
				sb.AppendLine(this.ValueExpression + ".Visible = False");
			else
				sb.AppendLine(this.GetTableContainerControlName() + ".Visible = False");
		}

		// Order of the emitted code: visibility first, then contextual help, then control-info
		// setup.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		// Does nothing unless a ControlInfoNode child exists. Control types not listed in the
		// switch emit nothing. Data providers are resolved against Model, and a missing reference
		// or a result that is not a DataProvider passes null to the helper.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			LanviRaControlType_Enum? controlInfoType = (controlInfoNode != null) ? new LanviRaControlType_Enum?(controlInfoNode.ControlType) : null;

			if (!controlInfoType.HasValue)
				return;

			switch (controlInfoType.GetValueOrDefault())
			{
				case LanviRaControlType_Enum.ControlInfoItemTemplate:
					DataProvider dataProvider = controlInfoNode.DataProvider?.Resolve(Model) as DataProvider;
					sb.AppendControlInfoItemTemplate(ValueExpression, dataProvider, controlInfoNode.DataProviderParameters?.GetParameters());
					break;

				case LanviRaControlType_Enum.ControlInfoLinkRenderedAsItemTemplate:
					DataProvider dataLinkProvider = controlInfoNode.LinkRenderedAsDataProvider?.Resolve(Model) as DataProvider;
					sb.AppendControlInfoLinkRenderedAsItemTemplate(ValueExpression, dataLinkProvider, controlInfoNode.LinkRenderedAsDataProviderParameters?.GetParameters());
					break;

				#region Button
				case LanviRaControlType_Enum.Button:
					sb.AppendButtonControlInfoInitialization(ValueExpression, controlInfoNode.ButtonType, controlInfoNode.UrlType, controlInfoNode.ReferencedProcedure, controlInfoNode.ReferencedTransaction, controlInfoNode.ReferencedExtTransaction);
					break;
				#endregion
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Hiding is emitted here only for attributes outside grid columns and outside
			// free-style grids. AppendFreeStyleRefreshCode can emit the same hiding through
			// HideAttribute.
			if (!(Parent is GridColumnsNode))
			{
				if (!IsInsideParentType<FreeStyleGridNode>())
				{
					if (!Visible)
						HideAttribute(sb);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Help is emitted only when its value is non-empty, the node is visible and the mode
			// is Responsive. Other modes produce nothing.
			string contextualHelpValue = GetContextualHelpValue();
			if (String.IsNullOrEmpty(contextualHelpValue) || !Visible)
				return;

			if ((GetParent<FormDesignerPart>().RootNode as WebFormNode).GetMode() == WebFormGenerators_Enum.Responsive)
			{
				if (!(Parent is GridColumnsNode))
				{
					// Outside grid columns, the help text becomes the tooltip of the control keyed
					// "ContextHelpImage".
					sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + contextualHelpValue);
				}
				else
				{
					// In grid columns there is no separate help image. The column title is
					// rewritten as markup holding the description and a help element whose title
					// attribute carries the help text, encoded at run time by
					// LanviRaEncodeForHtmlAttribute.Udp.
					sb.AppendLine(ValueExpression + ".TitleFormat = 3");
					sb.AppendLine(ValueExpression + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + '\"/>'");
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
				HideAttribute(sb);
		}

		// Casts the bound object to Attribute and reads its Type, so a bound object that is not an
		// Attribute throws here. ValueExpression below reads Name the same way.
		public Jalnora.Genexus.Common.eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetAttribute();
			}
		}

		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name;
			}
		}

		// Attributes are addressed by their own name, so this is the same value as
		// ValueExpression.
		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ValueExpression; }
		}

		// This node type always reports false here, whatever the attribute's own settings are.
		public bool Required
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		// Compares the current and default description themes by their string forms. Any
		// difference means the description is generated separately.
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}

		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return true; }
		}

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

		// Returns an empty string when no theme is set, instead of calling ToString on null.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			if (DescriptionTheme == null)
				return string.Empty;
			else
				return DescriptionTheme.ToString();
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

		// Only stores the width in the labelWidth field. Nothing in this method emits code.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetLabelWidth(string width)
		{
			this.labelWidth = width;
		}

		// Splits the designer's CustomClasses setting on commas without trimming, so "a, b" gives
		// "a" and " b", and an empty setting gives one empty entry.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			string[] customCommonClasses = GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().CustomClasses.Split(new char[] { ',' });
			return customCommonClasses.Select(s => s).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{

		}

		// Reports the node's AllowRuntimeColumnSelection setting unchanged.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{

		}
		#endregion
	}
}
