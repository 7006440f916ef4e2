/*
 * Generates event-code text for an attribute placed on a web panel, and reports the attribute's
 * name, type, control names and variable names to the form and grid generators through the
 * interfaces the class implements. AppendInitializationCode calls the visibility, contextual help
 * and control-info steps in that order, and each step appends to the same StringBuilder. Most
 * generated text depends on the node's ancestry (grid columns node, free-style grid) and on the
 * parent web form's WebFormGenerator kind. Control and variable names are looked up by the keys
 * declared in the ControlDef and VariableDef attributes on the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Collections;
using Artech.Common.Controls;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Core.UI.Framework.Providers;
using Artech.Core.UI.Framework.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.Web;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.CodeGenerators;
using Jalnora.SELDAZO.ObjectDesigner.MetaProperties;
using Jalnora.SELDAZO.ObjectDesigner.MetaProperties.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Services;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.ControlProviders.FormInfoProviders;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Providers.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef keys here ("Label", "TableContainer", "IsVisibleVariable" and
	// the rest) are the same strings the getters below pass to GetChildControlName and
	// GetChildVariableName, so a key renamed here must also be renamed in its lookup call; the
	// last string of each entry is a name pattern built from {InternalName}.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), ImageProperties = "ElementRelativePosition: Visible:Required", CaptionProperties = "Attribute", InternalNameVisible = true, InternalNameReadonly = true)]
	[ControlDef("Label", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Static, ControlVisibilityType_Enum.Code, "{InternalName}_var_LeftText", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Code, "GridKey_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Code, "Aggregation_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Code, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Code, "S_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Code, "IsVisible_{InternalName}", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// Writes a ColumnClass assignment whose class names are joined by + !" " +, so at run time
		// they are separated by spaces. With conditional classes it wraps this in Do Case: each
		// Case adds its theme class and Otherwise adds rowClass. Example: classes [A, B] and
		// rowClass R give Otherwise "Att.ColumnClass = A + !" " + B + !" " + R".
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			var attClass = Attribute;
			List<string> rowClasses;
			if (GetParent<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.Abstract)
			{
				// The Abstract generator picks responsive classes from the free-style flag,
				// column-title ordering and the four size visibility flags, while any other
				// generator gets the plain HTML column classes.
				rowClasses = WebLayoutHelper.GetResponsiveColumnClasses((GetParent<GridNode>() is FreeStyleGridNode), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				rowClasses = WebLayoutHelper.GetHTMLColumnClasses(GetParent<GridNode>() is FreeStyleGridNode);
			}

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// classValue is built before rowClass is added, so the Case branches never include
				// rowClass and only Otherwise does.
				var classValue = string.Join(" + !\" \" + ", rowClasses.ToArray());

				sb.AppendLine("Do Case");

				foreach (var conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine($"Case {conditionalClass.Condition.Expression}");
					sb.AppendLine($"{attClass}.ColumnClass = {classValue} + !\" \" + StyleClass:{conditionalClass.ThemeClass}");
				}
				sb.AppendLine("Otherwise");
				// A null or empty rowClass adds nothing, which avoids a trailing separator with an
				// empty operand.
				if (!string.IsNullOrEmpty(rowClass))
					rowClasses.Add(rowClass);
				sb.AppendLine($"{attClass}.ColumnClass = {string.Join(" + !\" \" + ", rowClasses.ToArray())}");
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					rowClasses.Add(rowClass);
				sb.AppendLine($"{attClass}.ColumnClass = {string.Join(" + !\" \" + ", rowClasses.ToArray())}");
			}
		}

		// The PRC generator always hides the attribute control itself. Other generators hide the
		// attribute only when NeedsSyncInvisibleAttributes holds, and otherwise hide its whole
		// table container.
		private void HideAttribute(StringBuilder sb)
		{
			if (GetParent<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.PRC)
			{
				sb.AppendLine($"{Attribute}.Visible = False");
				return;
			}

			if (NeedsSyncInvisibleAttributes())
				sb.AppendLine($"{Attribute}.Visible = False");
			else
				sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
		}

		// Output order is visibility, then contextual help, then control info, each appended after
		// the previous step.
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		// With no ControlInfoNode child nothing is appended. Only Captcha and Recaptcha produce
		// code, each through a different ToSELDAZO_SetAttributeControl overload. Every other
		// control type appends nothing.
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			var controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return;

			// The data provider and form part are found by walking up from the FATProvider
			// ancestor; the ?. operators pass null for both when there is no such ancestor.
			if (controlInfoNode.ControlType == LanviRaControlType_Enum.Captcha)
				sb.Append(InstrControlInfoUtils.ToSELDAZO_SetAttributeControl(Attribute.ToString(), controlInfoNode.GetParent<FATProvider>()?.GetParent<Jalnora.Genexus.Common.Objects.DataProvider>(), controlInfoNode.GetParent<FATProvider>()?.GetParent<FormDesignerPart>()));
			else if (controlInfoNode.ControlType == LanviRaControlType_Enum.Recaptcha)
				sb.Append(InstrControlInfoUtils.ToSELDAZO_SetAttributeControl(Attribute.ToString(), controlInfoNode.ExternalObject, controlInfoNode.ControlTypeBuddy, controlInfoNode.ControlTypeName, controlInfoNode.ControlBuddyName, controlInfoNode.ExternalObjectProperty));
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Grid columns and free-style grid items are skipped here; for free-style items,
			// hiding is emitted by AppendFreeStyleRefreshCode instead.
			if ((this.GetParent<GridColumnsNode>() != null) ||
				this.IsInsideParentType<FreeStyleGridNode>())
			{
				return;
			}
			if (!this.Visible)
			{
				HideAttribute(sb);
				return;
			}
		}

		// Help code is emitted only when the help value is non-empty, the node is visible and the
		// form uses the Abstract generator; any failed check returns with nothing appended.
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			var helpContext = GetContextualHelpValue();
			if (string.IsNullOrEmpty(helpContext))
			{
				return;
			}
			if (!Visible)
			{
				return;
			}
			if (GetParent<WebFormNode>().WebFormGenerator != WebFormGenerators_Enum.Abstract)
			{
				return;
			}
			if (this.GetParent<GridColumnsNode>() != null)
			{
				sb.AppendLine($"{Attribute}.TitleFormat = 3");
				// For a grid column the title becomes HTML: the description floated left plus a
				// help div whose title attribute holds the encoded help text. helpContext is
				// spliced in as an expression, not a quoted literal, so it is evaluated by the
				// generated code.
				sb.AppendLine($"{Attribute}.Title = '<div class=\"LanviRaSection_FloatLeft\">{GetDescriptionValue()}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + helpContext + ") + '\"/>'");
			}
			else
			{
				// Outside a grid the help goes to the tooltip of the context-help image control,
				// again as an unquoted expression.
				sb.AppendLine($"{GetContextualHelpImageControlName()}.TooltipText = {helpContext}");
			}
		}

		// Visible nodes append nothing on refresh; invisible ones get the same hiding code as at
		// initialization.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
				HideAttribute(sb);
		}

		public Jalnora.Genexus.Common.eDBType DataType
		{
			// DataType and ValueExpression both read from Attribute viewed as a GeneXus Attribute:
			// its DBType and its Name.
			get { return (Attribute as Jalnora.Genexus.Common.Objects.Attribute).DBType; }
		}

		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get { return GetAttribute(); }
		}

		public string ValueExpression
		{
			get { return (Attribute as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		// Same value as ValueExpression, the attribute's name.
		public string EffectiveVarAttName
		{
			get { return ValueExpression; }
		}

		public bool Required
		{
			get { return false; } //Set to false as the controls already include the required information. It is used to add the "*" symbol after the label.
		}

		public bool ForceGenerateSeparateDescription
		{
			//If themes of attribute and label differ, GeneXus does not replicate the description theme and thus we should use a separate window for the description
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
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
			return GetChildControlName("ContextHelpImage");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// A null DescriptionTheme yields an empty string rather than throwing.
		public string GetDescriptionTheme()
		{
			return DescriptionTheme == null ? String.Empty : DescriptionTheme.ToString();
		}

		public string GetTableContainerControlName()
		{
			return GetChildControlName("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetChildControlName("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetChildControlName("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetChildControlName("RightText");
		}

		// Both text themes are turned into label theme class names.
		public string GetLeftTextTheme()
		{
			return LeftTextTheme.GetLabelThemeClass();
		}

		public string GetRightTextTheme()
		{
			return RightTextTheme.GetLabelThemeClass();
		}

		public void SetLabelWidth(string width)
		{
			//Setting the labelWidth property is required for the Flex control providers.
			this.labelWidth = width;
		}

		// Splits the allowed-classes setting on commas and trims each entry, so "A, B" yields
		// ["A", "B"]. Empty entries are kept, so "A,,B" yields ["A", "", "B"].
		public string[] GetAvailableClasses()
		{ 
			return new WebPanelDesignerSettings().GetProperty<string>(WebPanelDesignerSettings.ALLOWED_STYLE_CLASSES_NAME)
				.Split(new[] { ',' }).Select(x => x.Trim())
				.ToArray();
		}


		// Appends nothing for an attribute node.
		public void AppendAssignmentValueCode(StringBuilder sb)
		{

		}

		public bool GetHasRunTimeColumnSelection()
		{
			return this.AllowRuntimeColumnSelection;
		}

		// Appends nothing for an attribute node.
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{

		}

		// CompleteName and FieldName both return the name of the attribute from GetAttribute.
		public string CompleteName
		{
			get { return GetAttribute().Name; }
		}

		public string FieldName
		{
			get { return GetAttribute().Name; }
		}

		public bool IsVariable
		{
			get { return false; }
		}

		public ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}

		// Resolved from the "IsVisibleVariable" key, whose pattern is IsVisible_{InternalName}.
		public string IsVisibleColumnVariableName
		{
			get { return GetChildVariableName("IsVisibleVariable"); }
		}

		public string GridSettingsAttributeContainerControlName
		{
			get { return GetChildControlName("GridSettingsContainer"); }
		}

		// True exactly when a ControlInfoNode child exists; DefinedControlType then returns its
		// ControlType, and None otherwise.
		public bool HasDefinedControlType
		{
			get { return GetChildByType<ControlInfoNode>() != null; }
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			get
			{
				ControlInfoNode ctrlInfoNode = GetChildByType<ControlInfoNode>();
				if (ctrlInfoNode != null)
				{
					return ctrlInfoNode.ControlType;
				}
				return LanviRaControlType_Enum.None;
			}
		}

		/// <summary>
		/// Gets the HelpPageID attribute value for displaying the Help.
		/// </summary>
		public override int GetHelpPageId()
		{
			// Help page depends only on ancestry: a node under a grid columns node gets the column
			// page, any other node gets the general one.
			if (this.GetParent<GridColumnsNode>() != null)
			{ // Attribute column
				return 20007;
			}
			else
			{            // General attribute
				return 19988;
			}
		}

		// Returns true for every node.
		public bool IsBasedOnAttribute()
		{
			return true;
		}
	}
}
