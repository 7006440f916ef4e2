/*
 * Generates lines of web-form event code for an attribute placed on a designer form. It writes
 * column header and cell class assignments for grids, hides attributes that are not visible, and
 * adds contextual help. The class lists come from WebLayoutHelper, chosen by the generator type of
 * the root WebFormNode. Many members cast Part to FormDesignerPart and its RootNode to
 * WebFormNode, so the node must sit in such a part. The other members expose the attribute's
 * signature and type, and the control and variable names keyed by the ControlDef and VariableDef
 * entries on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key with a name pattern containing {InternalName}.
	// GetControlDefName and GetVariableName below look these up by the key, for example
	// "TableContainer" or "IsVisibleVariable".
	[ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Always, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, visibilityType: ControlVisibilityType_Enum.Always, textProperty: "TextBlock_var_Required_{InternalName}", isVariableControl: true)]
	[ControlDef("LeftText", ControlType_Enum.WebControl, visibilityType: ControlVisibilityType_Enum.Always, textProperty: "{InternalName}_var_LeftText", isVariableControl: true)]
	[ControlDef("Label", ControlType_Enum.WebControl, visibilityType: ControlVisibilityType_Enum.Always, textProperty: "TextBlock_var_{InternalName}", isVariableControl: true)]
	[ControlDef("RightText", ControlType_Enum.WebControl, visibilityType: ControlVisibilityType_Enum.Always, textProperty: "{InternalName}_var_RightText", isVariableControl: true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.WebControl, visibilityType: ControlVisibilityType_Enum.Always, textProperty: "RunTimeSelection_TextBlock_{InternalName}", isVariableControl: true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, visibilityType: ControlVisibilityType_Enum.Always, textProperty: "{InternalName}_GridSettingsContainer", isVariableControl: true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.WebControl, visibilityType: ControlVisibilityType_Enum.Always, textProperty: "{InternalName}_att_ContextHelpImage", isVariableControl: true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, visibilityType: ControlVisibilityType_Enum.Always, textProperty: "{InternalName}_ColumnsFilterSection", isVariableControl: true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.WebSpecific, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WebSpecific, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.WebSpecific, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WebSpecific, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.WebSpecific, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition
	(
		name: "Attribute", 
		canCreateNode: false,
		iconExpression: "LanviRa.Resources.Icons, Attribute",
		imageResourceType: typeof(Icons),
		CaptionProperties = "Attribute",
		ImageProperties = "NoSkip: Visible:Required",
		InternalNameReadonly = true,
		InternalNameVisible = true
	)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem,
		ICustomizableColumn
	{
		// On a Responsive form the header classes depend on the enclosing GridNode's mapped
		// columns, on ordering and on the four ShowIn size flags. On any other form only
		// sortability counts, and it needs both ShouldGenerateOrderOnColumnTitle and the
		// RowAndColumnTitlesAreSortable setting.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string attributeVariableClass = Attribute.AsString(Part.Model);
			List<string> colClasses;
			if ((((FormDesignerPart)Part).RootNode as WebFormNode).GetGeneratorType() == WebFormGenerators_Enum.Responsive)
			{
				colClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetMappedColumns(this),
					ShouldGenerateOrderOnColumnTitle(),
					ShowInExtraSmall,
					ShowInSmall,
					ShowInMedium,
					ShowInLarge);
			}
			else
			{
				colClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().RowAndColumnTitlesAreSortable);
			}

			// Each class is rendered with AsString(true), and the results are joined with + !" " +
			// so the generated code puts a space between them. For classes a and b the line
			// becomes ColumnHeaderClass = a + !" " + b.
			string headerColumnCss = string.Join(" + !\" \" + ", colClasses.Select(c => c.AsString(true)).ToArray());
			sb.AppendLine($"{attributeVariableClass}.ColumnHeaderClass = {headerColumnCss}");
		}

		// Builds the same base column classes as AppendColumnHeaderInitialization, then writes the
		// cell class assignment, either as a single line or as a case block driven by
		// ConditionalCellClasses.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attributeVariableClass = Attribute.AsString(Part.Model);
			List<string> colClasses;
			if ((((FormDesignerPart)Part).RootNode as WebFormNode).GetGeneratorType() == WebFormGenerators_Enum.Responsive)
			{
				colClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetMappedColumns(this),
					ShouldGenerateOrderOnColumnTitle(),
					ShowInExtraSmall,
					ShowInSmall,
					ShowInMedium,
					ShowInLarge);
			}
			else
			{
				colClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().RowAndColumnTitlesAreSortable);
			}

			// With no conditional classes, rowClass is added to the list when it is non-empty, and
			// one ColumnClass assignment is written.
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					colClasses.Add(rowClass);
				}

				string cellCss = string.Join(" + !\" \" + ", colClasses.Select(c => c.AsString(true)).ToArray());
				sb.AppendLine($"{attributeVariableClass}.ColumnClass = {cellCss}");
			}
			else
			{
				// cellCss is built before rowClass is added, so the conditional branches never
				// include the row class and only the Otherwise branch does. Two conditions produce
				// eight lines: Do Case, two Case/assignment pairs, Otherwise, its assignment, and
				// EndCase.
				string cellCss = string.Join(" + !\" \" + ", colClasses.Select(c => c.AsString(true)).ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass c in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine($"Case {c.Condition}");
					// Each matching condition adds its theme class after the base classes.
					sb.AppendLine($"{attributeVariableClass}.ColumnClass = {cellCss} + !\" \" + StyleClass:{c.ThemeClass}");
				}

				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					colClasses.Add(rowClass);
				}

				cellCss = string.Join(" + !\" \" + ", colClasses.Select(c => c.AsString(true)).ToArray());
				sb.AppendLine($"{attributeVariableClass}.ColumnClass = {cellCss}");

				sb.AppendLine($"EndCase");
			}
		}

		// FreeStyle forms and attributes inside a grid hide the attribute itself. In every other
		// case the whole table container control named for this node is hidden.
		private void HideAttribute(StringBuilder sb)
		{
			if ((((FormDesignerPart)Part).RootNode as WebFormNode).GetGeneratorType() == WebFormGenerators_Enum.FreeStyle)
			{
				sb.AppendLine($"{Attribute.AsString(Part.Model)}.Visible = False");
			}
			else if (this.IsInsideGrid())
			{
				sb.AppendLine($"{Attribute.AsString(Part.Model)}.Visible = False");
			}
			else
			{
				sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
			}
		}

		// Visibility code is written before the contextual help code.
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		// Attributes directly under GridColumnsNode, or anywhere inside a FreeStyleGridNode, get
		// no visibility code here. Other attributes get a hide line only when Visible is false.
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			if (base.GetParentType() is GridColumnsNode)
			{
				return;
			}
			else if (this.IsInsideParentType<FreeStyleGridNode>())
			{
				return;
			}

			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		// Help is written only when the help value is non-empty, the node is visible and the form
		// is Responsive. The value is inserted into the generated code as an expression, not
		// quoted here.
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelpValue = GetContextualHelpValue();
			if (string.IsNullOrEmpty(contextualHelpValue))
			{
				return;
			}

			if (!Visible)
			{
				return;
			}

			if ((((FormDesignerPart)Part).RootNode as WebFormNode).GetGeneratorType() != WebFormGenerators_Enum.Responsive)
			{
				return;
			}

			if (this.GetParentType() is GridColumnsNode)
			{
				// In grid columns the title becomes markup: the description in one div, and a help
				// div whose title attribute is encoded at run time by
				// LanviRaEncodeForHtmlAttribute.
				sb.AppendLine($"{Attribute.AsString(Model)}.TitleFormat = 3");
				sb.AppendLine($"{Attribute.AsString(Model)}.Title = '<div class=\"LanviRaSection_FloatLeft\">{GetDescriptionValue()}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({contextualHelpValue}) + '\"/>'");
			}
			else
			{
				// Outside grid columns the help text becomes the tooltip of the ContextHelpImage
				// control.
				sb.AppendLine($"{this.GetControlDefName("ContextHelpImage")}.TooltipText = {contextualHelpValue}");
			}
		}

		// Uses an as cast, so if AsObject does not return an Attribute the cast yields null and
		// reading Type throws a NullReferenceException. ValueExpression depends on the same cast.
		public eDBType DataType => (Attribute.AsObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

		public ITypedObject TypeInfo => GetAttribute();

		public string ValueExpression => (Attribute.AsObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute).Signature;

		public string EffectiveVarAttName => ValueExpression;

		public bool Required => false;

		// True when the string form of DescriptionTheme differs from the string form of its
		// default value.
		public bool ForceGenerateSeparateDescription => this.DescriptionTheme.ToString() != this.GetDescriptionThemeDefaultValue().ToString();

		public bool IsVariableControl => true;

		// Uses the same HideAttribute logic as initialization, but without the grid parent checks.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public string GetContextualHelpImageControlName()
		{
			return this.GetControlDefName("ContextHelpImage");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			// A null theme gives an empty string.
			return this.DescriptionTheme?.ToString() ?? string.Empty;
		}

		public string GetTableContainerControlName()
		{
			return this.GetControlDefName("TableContainer");
		}

		public string GetLabelControlName()
		{
			return this.GetControlDefName("Label");
		}

		public string GetLeftTextControlName()
		{
			return this.GetControlDefName("LeftText");
		}

		public string GetRightTextControlName()
		{
			return this.GetControlDefName("RightText");
		}

		public string GetLeftTextTheme()
		{
			return this.LeftTextTheme.EmptyIfNull();
		}

		public string GetRightTextTheme()
		{
			return this.RightTextTheme.EmptyIfNull();
		}

		// The Themes setting is split on commas and each entry is trimmed, so "A, B" gives ["A",
		// "B"]. An empty setting gives one empty entry.
		public string[] GetAvailableClasses()
		{
			return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().Themes.Split(',').Select(x => x.Trim()).ToArray();
		}

		// Leaves sb unchanged for attribute nodes.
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

		public string CompleteName => GetAttribute().Signature;

		public string FieldName => GetAttribute().Signature;

		public bool IsVariable => false;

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
			get
			{
				return this.GetControlDefName("GridSettingsContainer");
			}
		}

		// Callers should check HasDefinedControlType before reading DefinedControlType, because
		// DefinedControlType reads Type from the ControlInfoNode child without a null check.
		public bool HasDefinedControlType => this.GetChildByType<ControlInfoNode>() != null;

		public LanviRaControlType_Enum DefinedControlType => this.GetChildByType<ControlInfoNode>().Type;

		// Grid column attributes get their own help page id, and every other placement shares one
		// id.
		public override int GetHelpPageId()
		{
			if (this.GetParentType() is GridColumnsNode)
			{
				return 20007;
			}

			return 19988;
		}

		// Explicit IGridItem implementation that returns the base node's InternalName.
		string IGridItem.InternalName => base.InternalName;
	}
}
