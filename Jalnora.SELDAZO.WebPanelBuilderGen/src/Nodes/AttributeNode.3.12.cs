/*
 * Turns an attribute node of the web panel designer into generated code lines and exposes the
 * names of its controls and variables. The code it writes covers column class assignments for the
 * grid, visibility, contextual help and control-info initialization. Control and variable names
 * come from GetProperty, keyed by the first argument of the ControlDef and VariableDef attributes
 * on the class. Much of the output depends on the parent FormDesignerPart's WebFormGeneratorType
 * (Responsive or FreeStyle). It also depends on whether the node sits under a GridColumnsNode or
 * inside a FreeStyleGridNode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Workspace;
using Jalnora.Common.Helpers;
using Jalnora.Common.Properties;
using Jalnora.Common.Services;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CoreObjects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.UIControls;
using Jalnora.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.GeneratorHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.Checksum;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Source.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.WinUI;
using Jalnora.SELDAZO.Packages.Editors.UI.Dialogs;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The first argument of each VariableDef and ControlDef, such as TableContainer, Label,
	// LeftText or IsVisibleVariable, is the key this class later passes to GetProperty to read the
	// resulting name.
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Private, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("LeftText", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "Table_Container_{InternalName}", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Standard, ControlVisibilityType_Enum.PublicSectionSecured, "{InternalName}_ColumnsFilterSection", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Private, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "ElementRelativePosition: Visible:Required")]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, IVariablesGenerator,
			INodeIsVisibleProperty,
			INodeGetDefaultValue,
			IGridAttributeNode,
			IGridItem,
			IGetAvailableConditionalColumnClasses,
			IGetCommands,
			IDataItem,
			ICustomizableColumn,
			IStandardGridDataColumn,
			IStandardGridColumn
	{
		// Writes the ColumnClass assignment for this column, joining each class as a quoted
		// literal separated by a quoted space. For example, classes A and B with rowClass R give
		// "Att.ColumnClass = !"A" + !" " + !"B" + !" " + !"R"", where Att is the AttributeId text.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// The AttributeId value rendered as text serves as the column name on the left of
			// every generated assignment.
			string currentRow = $"{Attribute.GetPropertyValue("AttributeId")}";
			List<string> classes;
			string classesStr;
			// Responsive generation derives classes from the column index, title ordering and the
			// four per-size visibility flags. Other generators only pass whether title ordering
			// applies and the ResponsiveColumns setting is on.
			if (GetParent<FormDesignerPart>().GetProperty("WebFormGeneratorType").ToWebFormGeneratorType_Enum() == WebFormGenerators_Enum.Responsive)
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnIndex(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				classes = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().ResponsiveColumns);

			// A null ConditionalCellClasses and an empty ConditionalClasses list both fall through
			// to the single plain assignment at the end.
			if (ConditionalCellClasses != null)
			{
				if (!Jalnora.Common.Collections.Enumerable.IsEmpty(ConditionalCellClasses.ConditionalClasses))
				{
					// This string is built before rowClass is added, so the Case branches never
					// include the row class, only their own StyleClass.
					classesStr = String.Join(" + !\" \" + ", classes.Select(x => $"!\"{x}\"").ToArray());
					sb.AppendLine($"Do Case");
					foreach (ConditionalThemeClass item in ConditionalCellClasses.ConditionalClasses)
					{
						// Each condition becomes one Case branch, in list order, appending
						// StyleClass:<name> to the base classes.
						sb.AppendLine($"Case {item.Condition}");
						sb.AppendLine($"{currentRow}.ColumnClass = {classesStr} + !\" \" + StyleClass:{item.StyleClass}");
					}
					sb.AppendLine($"Otherwise");
					// Adding rowClass mutates the classes list, so it reaches only the Otherwise
					// branch built just after.
					if (!String.IsNullOrEmpty(rowClass))
						classes.Add(rowClass);
					classesStr = String.Join(" + !\" \" + ", classes.Select(x => $"!\"{x}\"").ToArray());
					sb.AppendLine($"{currentRow}.ColumnClass = {classesStr}");
					sb.AppendLine($"EndCase");
					// Returning here stops the plain assignment below from also being written
					// after EndCase.
					return;
				}
			}
			if (!String.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);
			classesStr = String.Join(" + !\" \" + ", classes.Select(x => $"!\"{x}\"").ToArray());
			sb.AppendLine($"{currentRow}.ColumnClass = {classesStr}");
		}

		// Writes visibility first, then contextual help, then control-info code, each possibly
		// writing nothing.
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		/// <summary>
		/// Generates the attribute control info configuration for standard properties like Generate empty check...
		/// </summary>
		/// <param name="sb">string builder object to add the initialization code</param>
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			// With no ControlInfoNode child nothing is written.
			ControlInfoNode control = GetChildByType<ControlInfoNode>();
			if (control != null)
			{
				// The two ControlType checks are independent, and any other control type produces
				// no code.
				if (control.ControlType == LanviRaControlType_Enum.SELDAZOItemDataProvider)
					LanviRa.Common.ControlInfos.AppendDataProviderToItemData(sb, Attribute.GetPropertyValue("AttributeId"), control.GetNode(Attribute) as Jalnora.Genexus.Common.Objects.DataProvider, control.OutputParameters);

				if (control.ControlType == LanviRaControlType_Enum.SELDAZOItemInfo)
					ControlInfo.AppendControlInformationCode(sb, Attribute.GetPropertyValue("AttributeId"), control.Url, control.GenerateEmptyCheck, control.RequiredHasToModifyProperty, control.CaptionFolder, control.RequiredHasToModifyErrorMsg);
			}
		}
		#region Private Methods

		#region Code Builder

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Columns under a GridColumnsNode and items inside a FreeStyleGridNode get no
			// visibility code from this method.
			if (GetParentRelativeTo<GridColumnsNode>() is GridColumnsNode
				||
				IsInsideParentType<FreeStyleGridNode>())
				return;

			// Only the hidden case emits code, since a visible item needs no line.
			if (!Visible)
				HideAttribute(sb);
		}

		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelp = GetContextualHelpValue();
			// Help code is written only when help text is present, the item is visible and the
			// generator is Responsive.
			if (!String.IsNullOrEmpty(contextualHelp) && Visible
				&& GetParent<FormDesignerPart>().GetProperty("WebFormGeneratorType").ToWebFormGeneratorType_Enum().Equals(WebFormGenerators_Enum.Responsive))
			{
				if (GetParentRelativeTo<GridColumnsNode>() is GridColumnsNode)
				{
					// For a grid column the help goes into the column title. The help value is
					// placed inside the Udp call as an expression, not as a quoted literal, and is
					// encoded for the HTML title attribute.
					sb.AppendLine(Attribute.GetPropertyValue("AttributeId").ToStr() + ".TitleFormat = 3");
					sb.AppendLine($"{Attribute.GetPropertyValue("AttributeId")}.Title = '<div class=\"LanviRaSection_FloatLeft\">{GetDescriptionValue()}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({contextualHelp}) + '\"/>'");
				}
				else
					sb.AppendLine($"{GetProperty("ContextHelpImage").ToStr()}.TooltipText = {contextualHelp}");
			}
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			// Free style refresh code only re-hides an invisible item.
			if (!Visible)
				HideAttribute(sb);
			//no other code should be generated
		}

		private void HideAttribute(StringBuilder sb)
		{
			// Under the FreeStyle generator or inside a grid the attribute control itself is
			// hidden. Otherwise its whole table container is hidden, so the label and texts hide
			// along with it.
			if (GetParent<FormDesignerPart>().GetProperty("WebFormGeneratorType").ToWebFormGeneratorType_Enum().Equals(WebFormGenerators_Enum.FreeStyle)
				|| IsInsideGrid())
				//Hide attribute
				sb.AppendLine(Attribute.GetPropertyValue("AttributeId").ToStr() + ".Visible = False");
			else
				//Hide container
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
		}

		#endregion

		#endregion

		#region IElementRelativePosition

		// Expects AttributeId to hold an Attribute; otherwise the as-cast yields null and reading
		// TypeInternal throws.
		public Jalnora.Genexus.Common.eDBType DataType => (Attribute.GetPropertyValue("AttributeId") as Jalnora.Genexus.Common.Objects.Attribute).TypeInternal;

		public Jalnora.Genexus.Common.ITypedObject TypeInfo
		{
			get
			{
				return GetAttribute();
			}
		}

		// The attribute's Name is also used as the grid column variable name through
		// EffectiveVarAttName.
		public string ValueExpression => (Attribute.GetPropertyValue("AttributeId") as Jalnora.Genexus.Common.Objects.Attribute).Name;
		/// <summary>
		/// The name for grid column variables.
		/// </summary>
		public string EffectiveVarAttName => ValueExpression;

		// This node always reports not required.
		public bool Required => false;
		#endregion

		#region IWebFormItem Members

		/// <summary>
		/// True if the description theme differs from its default value
		/// </summary>
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				// Compares the string forms of the current and default description themes.
				return !DescriptionTheme.ToString().Equals(GetDescriptionThemeDefaultValue().ToString());
			}
		}

		/// <summary>
		/// True when the item is a control inside a variable container
		/// </summary>
		public bool IsVariableControl => true;

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public string GetContextualHelpImageControlName()
		{
			return GetProperty("ContextHelpImage").ToStr();
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			// A null theme gives an empty string instead of throwing.
			if (DescriptionTheme == null)
				return String.Empty;
			return DescriptionTheme.ToString();
		}
		public string GetTableContainerControlName()
		{
			return GetProperty("TableContainer").ToStr();
		}

		/// <summary>
		/// Control label
		/// </summary> 
		public string GetLabelControlName()
		{
			return GetProperty("Label").ToStr();
		}

		/// <summary>
		/// Left text control
		/// </summary> 
		public string GetLeftTextControlName()
		{
			return GetProperty("LeftText").ToStr();
		}

		/// <summary>
		/// Right text control
		/// </summary> 
		public string GetRightTextControlName()
		{
			return GetProperty("RightText").ToStr();
		}

		/// <summary>
		/// Left text theme class
		/// </summary> 
		public string GetLeftTextTheme()
		{
			return LeftTextTheme.ToStrTrim();
		}

		/// <summary>
		/// Right text theme class
		/// </summary> 
		public string GetRightTextTheme()
		{
			return RightTextTheme.ToStrTrim();
		}

		// Stores the given width in labelWidth as is, without checking it.
		public void SetLabelWidth(string width)
		{
			labelWidth = width;
		}

		#endregion

		#region IGetAvailableConditionalColumnClasses Members

		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry. For example "A, B ,C"
			// yields A, B and C, while an empty setting yields a single empty entry.
			return GetParent<FormDesignerPart>().GetSettingsProperties<WebPanelDesignerSettings>().AvailableStyleClassesForConditionalCells.Split(new char[] { ',' }).Select(x => x.Trim()).ToArray();
		}
		#endregion

		#region IVariablesGenerator
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}
		#endregion

		#region IGridAttributeNode Members

		///<inheritdoc cref="IGridAttributeNode.GetHasRunTimeColumnSelection"/>
		public bool GetHasRunTimeColumnSelection()
		{
			// Runtime column selection is simply the node's AllowRuntimeColumnSelection value.
			return this.AllowRuntimeColumnSelection;
		}

		///<inheritdoc cref="IGridAttributeNode.AppendGetColumnSelectionVisibilityCode"/>
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
			//does nothing for Attribute node.
		}

		#endregion

		#region IDataItem Members

		public string CompleteName
		{
			// CompleteName and FieldName both return the attribute's plain Name.
			get { return this.GetAttribute().Name; }
		}

		public string FieldName
		{
			get { return this.GetAttribute().Name; }
		}

		public bool IsVariable
		{
			// Always false, marking this data item as an attribute rather than a variable.
			get { return false; }
		}

		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
		}
		#endregion

		#region ICustomizableColumn
		public string IsVisibleColumnVariableName
		{
			get
			{
				return this.GetProperty("IsVisibleVariable").ToStr();
			}
		}

		public string GridSettingsAttributeContainerControlName
		{
			get
			{
				return this.GetProperty("GridSettingsContainer").ToStr();
			}
		}

		public bool HasDefinedControlType
		{
			get
			{
				// True when a ControlInfoNode child exists, which DefinedControlType needs.
				return GetChildByType<ControlInfoNode>() != null;
			}
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			get
			{
				// Throws when there is no ControlInfoNode child, so check HasDefinedControlType
				// first.
				return GetChildByType<ControlInfoNode>().ControlType;
			}
		}
		#endregion

		#region IUDMNode Members

		public override int GetHelpPageId()
		{
			// One of two fixed help page ids is chosen by whether the node lies under a
			// GridColumnsNode.
			if (GetParentRelativeTo<GridColumnsNode>() is GridColumnsNode)
				return 20007;
			return 19988;
		}
		#endregion

		#region IDesignerNodeBasedOnAttribute
		public bool IsBasedOnAttribute() => true;
		// Returns null when Attribute is null, through the null-conditional call.
		public EntityKey AttributeBasedOn() => Attribute?.Resolve();
		#endregion
	}
}
