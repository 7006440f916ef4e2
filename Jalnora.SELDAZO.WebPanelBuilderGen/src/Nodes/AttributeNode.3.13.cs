/*
 * Generates the code text that shows, hides, styles and initializes an attribute on a web panel
 * form or inside a grid, appending each statement to a StringBuilder supplied by the caller. The
 * generator chosen on the form's root WebFormNode (Responsive, Abstract or another) decides which
 * statements are produced. Control and variable names come from the ControlDef and VariableDef
 * templates on the class, looked up by key through GetControlName and GetVariableName. Most of the
 * remaining members hand the referenced attribute's name, type and theme settings to the form and
 * grid generators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Process;
using Jalnora.Common.Collections;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;

using Jalnora.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers.ListenerHandling;
using Jalnora.SELDAZO.Common.Helpers;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.UI;

using Jalnora.Udm.Framework;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key, such as "Label", "TableContainer" or
	// "IsVisibleVariable", with a name template built around {InternalName}; the Get...ControlName
	// helpers and IsVisibleColumnVariableName below resolve names through these keys.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Internal, "IsVisible_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Internal, "Aggregation_{InternalName}", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		#region IInitializationCodeGenerator implementation
		/// <summary>
		/// Appends the code to add configurable classes to the column
		/// </summary>
		/// <param name="sb"></param>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// The attribute's name identifies the grid column in every emitted ColumnClass
			// assignment.
			string attName = Attribute.GetElement().Name;

			List<string> compositeColumnClasses;
			// Responsive forms get classes from the grid's per-column responsive info, the order
			// flag and the four size visibility flags; other forms get the plain HTML column
			// classes, with ordering requested only when platform theming is also enabled.
			if ((this.FormPart(false).RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Responsive)
				compositeColumnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(
					GetParent<GridNode>().GetResponsiveColumnInfo(this),
					this.ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				compositeColumnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetHTMLColumnClasses(
					this.ShouldGenerateOrderOnColumnTitle() && this.FormPart(false).GetSettingsProperties<WebPanelDesignerSettings>().UsePlatformTheming);

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Each class becomes a quoted literal joined with a quoted space; for classes
				// ["A","B"] and tag "Red" a case line reads Name.ColumnClass = !"A" + !" " + !"B"
				// + !" " + StyleClass:Red.
				string attributeColumnClassCode = string.Join(" + !\" \" + ", compositeColumnClasses.Select(x => "!\"" + x + "\"").ToArray());

				sb.AppendLine("Do Case");
				foreach (var conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Expression);
					sb.AppendLine(attName + ".ColumnClass = " + attributeColumnClassCode + " + !\" \" + StyleClass:" + conditionalClass.Tag);
				}
				sb.AppendLine("Otherwise");

				// rowClass is added only after the case expressions are built, so it appears in
				// the Otherwise branch but in none of the conditional cases.
				if (!string.IsNullOrEmpty(rowClass))
					compositeColumnClasses.Add(rowClass);

				string allColumnClassesExpression = string.Join(" + !\" \" + ", compositeColumnClasses.Select(x => "!\"" + x + "\"").ToArray());
				sb.AppendLine(attName + ".ColumnClass = " + allColumnClassesExpression);
				sb.AppendLine("EndCase");
			}
			else
			{
				// With no conditional classes, a single unconditional assignment is emitted, and
				// it includes rowClass when one is given.
				if (!string.IsNullOrEmpty(rowClass))
					compositeColumnClasses.Add(rowClass);

				string allColumnClassesExpression = string.Join(" + !\" \" + ", compositeColumnClasses.Select(x => "!\"" + x + "\"").ToArray());
				sb.AppendLine(attName + ".ColumnClass = " + allColumnClassesExpression);
			}
		}
		#endregion

		#region HideAttribute
		// Hides the attribute control itself for Abstract forms or inside a grid; elsewhere it
		// hides the table container control, so anything inside that container is hidden with it.
		private void HideAttribute(StringBuilder sb)
		{
			if ((this.FormPart(false).RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Abstract)
				sb.AppendLine(Attribute.GetElement().Name + ".Visible = False");
			else if (IsInsideGrid())
				sb.AppendLine(Attribute.GetElement().Name + ".Visible = False");
			else
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
		}

		#endregion

		#region AppendInitializationCode
		// Emits the visibility code, then the contextual help code, then the combo box
		// initialization, in that order.
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			// An attribute without a ControlInfoNode child produces no control initialization
			// code.
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode == null)
				return;

			if (controlInfoNode.ControlType == LanviRaControlType_Enum.DataProviderComboBox)
			{
				// A missing data provider reference or parameter list is passed to the helper as
				// null rather than skipped.
				DataProvider dataProvider = (controlInfoNode.DataProvider == null) ? null : controlInfoNode.DataProvider.GetElement() as DataProvider;
				string parameters = (controlInfoNode.DataProviderParameters == null) ? null : controlInfoNode.DataProviderParameters.ToString();
				ControlInfoNodeHelper.AppendDataProviderComboBoxInitialization(sb, Attribute.GetElement().Name, dataProvider, parameters);
			}
			else if (controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicComboBox)
			{
				// Only the DataProviderComboBox and DynamicComboBox control types produce code;
				// any other control type emits nothing.
				ControlInfoNodeHelper.AppendDynamicComboBoxInitialization(sb, Attribute.GetElement().Name, controlInfoNode.ItemValues, controlInfoNode.ItemDescriptions, controlInfoNode.Conditions, controlInfoNode.OrderBy, controlInfoNode.EmptyItem);
			}
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Attributes that are grid columns or that sit inside a free style grid are not hidden
			// here; for free style grids, AppendFreeStyleRefreshCode emits the hiding code
			// instead.
			if (!(Parent is GridColumnsNode) && !IsInsideParentType<FreeStyleGridNode>() && !Visible)
				HideAttribute(sb);
		}

		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelpValue = GetContextualHelpValue();
			// Help is emitted only for a visible attribute that has a non-empty help value, and
			// only on Responsive forms.
			if (string.IsNullOrEmpty(contextualHelpValue) || !Visible)
				return;

			if ((this.FormPart(false).RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Responsive)
				return;

			if (Parent is GridColumnsNode)
			{
				// TitleFormat 3 is paired with a title made of HTML markup. The help value is
				// inserted as an expression, and LanviRaEncodeForHtmlAttribute.Udp encodes it when
				// the generated code runs.
				sb.AppendLine(Attribute.GetElement().Name + ".TitleFormat = 3");
				sb.AppendLine(Attribute.GetElement().Name + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + '\"/>'");
			}
			else
			{
				// Outside a grid column, the help is shown as the tooltip of the context help
				// image control.
				sb.AppendLine(GetContextualHelpImageControlName() + ".TooltipText = " + contextualHelpValue);
			}
		}

		#endregion

		#region Refresh
		/// <summary>
		/// Appends code to hide the attribute when it is not visible
		/// </summary>
		/// <param name="sb"></param>
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
				HideAttribute(sb);
		}
		#endregion

		#region IWebFormGenerator Members
		public eDBType DataType
		{
			// Reads the data type from the referenced element after casting it to the Genexus
			// Attribute object.
			get { return (Attribute.GetElement() as Jalnora.Genexus.Common.Objects.Attribute).Type; }
		}

		public ITypedObject TypeInfo
		{
			get { return GetAttribute(); }
		}

		public string ValueExpression
		{
			get { return (Attribute.GetElement() as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		public string EffectiveVarAttName
		{
			get { return this.ValueExpression; }
		}

		public bool Required
		{
			// Attribute nodes never report a required value, even though the designer declares a
			// RequiredTextBlock control.
			get { return false; }
		}

		/// <summary>
		/// Returns true in case the DescriptionTheme has a value different than its default value.
		/// </summary>
		public bool ForceGenerateSeparateDescription
		{
			// Compares the string forms, so a theme counts as different only when its ToString
			// text differs from the default's.
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}

		public bool IsVariableControl
		{
			get { return true; }
		}
		#endregion

		#region Context Help
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}
		public string GetContextualHelpImageControlName()
		{
			return this.GetControlName("ContextHelpImage");
		}
		#endregion

		#region IIncludeInForm implementation

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		#endregion IIncludeInForm implementation

		#region Theming
		#region IDescriptionThemes implementation
		public string GetDescriptionTheme()
		{
			// A null theme yields an empty string rather than null.
			if (DescriptionTheme == null)
			{
				return string.Empty;
			}
			else
			{
				return DescriptionTheme.ToString();
			}
		}
		#endregion
		#region IAttributeControlsTheme Members
		public string GetTableContainerControlName()
		{
			return this.GetControlName("TableContainer");
		}
		#endregion
		#region ISplitDataItemThemeControl implementation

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
			return LeftTextTheme.ToString();
		}

		public string GetRightTextTheme()
		{
			return RightTextTheme.ToString();
		}

		public void SetLabelWidth(string width)
		{
			// Only stores the width; this method emits no code.
			this.labelWidth = width;
		}

		#endregion
		#endregion

		#region IGetAvailableConditionalColumnClasses Members
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each item, so "Red, Green ,Blue" gives
			// ["Red","Green","Blue"]; empty entries such as the middle of "a,,b" are kept as empty
			// strings.
			return this.FormPart(false).GetSettingsProperties<WebPanelDesignerSettings>().ColumnListClasses.Split(',').Select(x => x.Trim()).ToArray();
		}
		#endregion

		#region IVariableExprAssignmentCodeGenerator Members
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}
		#endregion

		#region IGetRunTimeColumnSelection Members
		public bool GetHasRunTimeColumnSelection()
		{
			// Run-time column selection comes straight from the node's AllowRuntimeColumnSelection
			// property.
			return this.AllowRuntimeColumnSelection;
		}

		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}
		#endregion

		#region Implementation
		public string CompleteName
		{
			// CompleteName and FieldName both return the bare attribute name, with no qualifier
			// added.
			get { return GetAttribute().Name; }
		}

		public string FieldName
		{
			get { return GetAttribute().Name; }
		}

		public bool IsVariable
		{
			// Reports false because the value comes from an attribute, not a variable, even though
			// IsVariableControl above returns true.
			get { return false; }
		}

		public ITypedObject GetTypeInfo()
		{
			return this.GetAttribute();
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
				return this.GetControlName("GridSettingsContainer");
			}
		}

		public bool HasDefinedControlType
		{
			// Callers should check HasDefinedControlType first, because DefinedControlType reads
			// the child's ControlType without a null check.
			get { return GetChildByType<ControlInfoNode>() != null; }
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			get { return this.GetChildByType<ControlInfoNode>().ControlType; }
		}
		#endregion

		#region Help

		public override int GetHelpPageId()
		{
			// Grid columns and form attributes open different help pages.
			if (Parent is GridColumnsNode)
				return 20007;
			return 19988;
		}

		#endregion

		#region IGridAttributeNode Members

		/// <summary>
		/// Returns True to indicate this Attribute node is based on an Attribute element.
		/// </summary>
		/// <returns>True</returns>
		public bool IsBasedOnAttribute()
		{
			return true;
		}

		/// <summary>
		/// Returns the key of the referenced Attribute.
		/// </summary>
		/// <returns>Key of the Attribute element, or null when there is no reference.</returns>
		public Jalnora.Udm.Framework.EntityKey AttributeBasedOn()
		{
			var attReference = Attribute;
			// Returns null when the node has no attribute reference, instead of failing.
			return (attReference == null) ? null : attReference.Key;
		}

		/// <summary>
		/// Returns this element name
		/// </summary>
		/// <returns>Name of this node.</returns>
		public string GetName()
		{
			// Returns the same name that ValueExpression and the ColumnClass assignments use.
			return Attribute.GetElement().Name;
		}
		#endregion
	}
}
