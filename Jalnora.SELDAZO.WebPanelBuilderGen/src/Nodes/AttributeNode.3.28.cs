/*
 * Turns one designer attribute node into lines of generated code, written into a caller's
 * StringBuilder: column class assignments, statements that hide the control, and contextual help
 * tooltips or titles. Most branches depend on the Generator of the root WebFormNode (Html,
 * Responsive or another) and on whether the node sits directly under a GridColumnsNode or inside a
 * FreeStyleGridNode. Control and variable names come from CommonHelpers using keys that match the
 * ControlDef and VariableDef attributes on the class. AppendInitializationCode writes the
 * visibility code first and the contextual help code second, and the data-item properties all read
 * from GetAttribute().
 */
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CommonHelpers = Jalnora.SELDAZO.ObjectDesigner.Helpers.CommonHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each VariableDef and ControlDef pairs a key with a name template containing {InternalName};
	// the name helpers below look these up by that key, so renaming a key here breaks the lookup.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), ImageProperties = "NoSkip: Visible:Required", CaptionProperties = "Attribute", InternalNameVisible = true, InternalNameReadonly = true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Auto, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Auto, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Auto, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Auto, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Auto, "IsVisible_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "{InternalName}_var_LeftText", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Text, ControlVisibilityType_Enum.Auto, "TextBlock_var_Required_{InternalName}", true)]
	public partial class AttributeNode :
		BaseDesignerNode,
		INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator,
		IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem,
		ICustomizableColumn
	{
		#region Public methods

		// Writes the ColumnClass assignment for this control, joining class expressions with the
		// separator + !" " +. With classes A and B and rowClass R, and no conditional classes, the
		// output is X.ColumnClass = A + !" " + B + !" " + R.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string controlName = CommonHelpers.GetControlName(this);
			List<string> cellClasses;

			// The root node must be a WebFormNode; the as cast yields null otherwise and the
			// Generator access throws.
			if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Responsive)
			{
				bool orderOnColumnTitle = false;

				// The OrderOnColumnTitle designer setting is read only when this node allows
				// ordering on the column title; otherwise the flag stays false.
				if (ShouldGenerateOrderOnColumnTitle())
				{
					var settings = ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>();
					orderOnColumnTitle = settings.OrderOnColumnTitle;
				}

				cellClasses = WebLayoutHelper.GetHTMLColumnClasses(orderOnColumnTitle);
			}
			else
			{
				// The responsive path needs a GridNode from GetParent for the column layout, and
				// passes the four breakpoint visibility flags.
				cellClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnLayout(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

			// A null holder and an empty condition list are treated the same: one unconditional
			// assignment.
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					cellClasses.Add(rowClass);
				}

				string classesExp = string.Join(@" + !"" "" + ", cellClasses.Select(classExp => $"{classExp}").ToArray());

				sb.AppendLine($"{controlName}.ColumnClass = {classesExp}");
				return;
			}

			// This expression is built before rowClass is added, so the Case branches never
			// include the row class; only the Otherwise branch does.
			string conditionalClassesExp = string.Join(@" + !"" "" + ", cellClasses.Select(classExp => $"{classExp}").ToArray());

			sb.AppendLine("Do Case");

			foreach (var item in ConditionalCellClasses.ConditionalClasses)
			{
				sb.AppendLine($"Case {item.Condition}");

				// Each condition gets the base classes plus its own theme class, e.g. Case &Total
				// > 0 gives X.ColumnClass = A + !" " + ThemeClass:Highlight.
				sb.AppendLine($"{controlName}.ColumnClass = {conditionalClassesExp} + !\" \" + ThemeClass:{item.ThemeClass}");
			}

			sb.AppendLine("Otherwise");

			// rowClass is appended to the shared list only now, after the Case branches have been
			// written.
			if (!string.IsNullOrEmpty(rowClass))
			{
				cellClasses.Add(rowClass);
			}

			string otherwiseClassesExp = string.Join(@" + !"" "" + ", cellClasses.Select(classExp => $"{classExp}").ToArray());

			sb.AppendLine($"{controlName}.ColumnClass = {otherwiseClassesExp}");

			sb.AppendLine("EndCase");
		}
		/// <summary>
		/// Creates a hidden attribute control
		/// </summary>
		/// <param name="sb">Where to output the code</param>
		void HideAttribute(StringBuilder sb)
		{
			// The Html generator always hides the attribute control itself, whatever the parent.
			if ((Part.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Html)
			{
				sb.AppendLine($"{CommonHelpers.GetControlName(this)}.Visible = False");
			}
			else if (IsParentOfType<GridColumnsNode>() || IsInsideParentType<FreeStyleGridNode>())
			{
				// Grid columns and free-style grid items have no table container of their own
				// here, so the control itself is hidden.
				sb.AppendLine($"{CommonHelpers.GetControlName(this)}.Visible = False");
			}
			else
			{
				// In other layouts the TableContainer control is hidden instead of the attribute
				// control.
				sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
			}
		}
		/// <summary>
		/// Appends the texts's initialization code
		/// </summary>
		/// <param name="sb">Where to output the code</param>
		public void AppendInitializationCode(StringBuilder sb)
		{
			// Order matters only for the output text: any Visible = False line comes before the
			// help tooltip or title lines.
			AppendVisibilityInitializationCode(sb);

			AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Nodes under a GridColumnsNode or inside a FreeStyleGridNode get no hiding code here
			// even when not Visible; for free-style grids AppendFreeStyleRefreshCode writes it
			// instead.
			if (this.GetParent<BaseDesignerNode>() is not GridColumnsNode && !IsInsideParentType<FreeStyleGridNode>() && !Visible)
			{
				HideAttribute(sb);
			}
		}

		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelpConstrolValue = string.Empty;
			contextualHelpConstrolValue = GetContextualHelpValue();

			// Three guards in turn: no help text, a hidden node, or a non-responsive generator
			// each write nothing.
			if (string.IsNullOrEmpty(contextualHelpConstrolValue))
			{
				return;
			}

			if (!Visible)
			{
				return;
			}

			if ((Part.RootNode as WebFormNode).Generator != WebFormGenerators_Enum.Responsive)
			{
				return;
			}

			if (!(GetParent<BaseDesignerNode>() is GridColumnsNode))
			{
				// Outside grid columns the help text becomes the tooltip of the ContextHelpImage
				// control.
				sb.AppendLine($"{CommonHelpers.GetControlName(this, "ContextHelpImage")}.TooltipText = {contextualHelpConstrolValue}");
			}
			else
			{
				// In a grid column there is no separate help image, so TitleFormat is set to 3 and
				// the help is embedded in the column title as HTML.
				sb.AppendLine(CommonHelpers.GetControlName(this) + ".TitleFormat = 3");
				// The generated title is a single-quoted string: the description goes in a
				// left-floating div, and the help text is encoded at run time by
				// LanviRaEncodeForHtmlAttribute.Udp before going into the title attribute.
				sb.AppendLine(CommonHelpers.GetControlName(this) + ".Title = " + "'" + $@"<div class=""LanviRaSection_FloatLeft"">{GetDescriptionValue()}</div>" + $@"<div class=""SELDAZOContextHelp"" title=""' + LanviRaEncodeForHtmlAttribute.Udp({contextualHelpConstrolValue}) + '""/>'");
			}
		}

		/// <summary>
		/// Appends the texts's free style refresh code
		/// </summary>
		/// <param name="sb">Where to output the code</param>
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			// Unlike AppendVisibilityInitializationCode, this hides the node whatever its parent,
			// so free-style grid items are hidden on refresh.
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		public eDBType DataType
		{
			get
			{
				return GetAttribute().DataType;
			}
		}

		public ITypedObject TypeInfo => GetAttribute();

		public string ValueExpression
		{
			get
			{
				return GetAttribute().Name;
			}
		}

		public string EffectiveVarAttName => ValueExpression;

		public bool Required => false;

		#region IsStatic

		// True when the current description theme matches the default by string form.
		public bool ForceGenerateSeparateDescription => DescriptionTheme.ToString() == GetDescriptionThemeDefaultValue().ToString();

		public bool IsVariableControl => true;
		#endregion

		/// <summary>
		/// Gets the contextual help value of the designer node.
		/// </summary>
		/// <returns>Text with the contextual help value</returns>
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		/// <summary>
		/// Returns the context help image name
		/// </summary>
		/// <returns>ContextHelpImage name</returns>
		public string GetContextualHelpImageControlName()
		{
			return CommonHelpers.GetControlName(this, "ContextHelpImage");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			// A null theme gives an empty string, not null.
			return DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString();
		}

		#region Container methods
		/// <summary>
		/// Returns the name of the table container control
		/// </summary>
		/// <returns>The name of the table container control</returns>
		public string GetTableContainerControlName()
		{
			return CommonHelpers.GetControlName(this, "TableContainer");
		}
		#endregion Container methods
		#region Label and text methods

		/// <summary>
		/// Returns the name of the Label control
		/// </summary>
		/// <returns>The label control name</returns>
		public string GetLabelControlName()
		{
			return CommonHelpers.GetControlName(this, "Label");
		}

		/// <summary>
		/// Returns the name of the left text control
		/// </summary>
		/// <returns>The left text control name</returns>
		public string GetLeftTextControlName()
		{
			return CommonHelpers.GetControlName(this, "LeftText");
		}

		/// <summary>
		/// Returns the name of the right text control
		/// </summary>
		/// <returns>The right text control name</returns>
		public string GetRightTextControlName()
		{
			return CommonHelpers.GetControlName(this, "RightText");
		}

		/// <summary>
		/// Returns the text theme class name for the left text
		/// </summary>
		/// <returns>String with the class</returns>
		public string GetLeftTextTheme()
		{
			// Concatenating with "" turns a null theme into an empty string.
			return "" + LeftTextTheme;
		}

		/// <summary>
		/// Returns the text theme class name for the right text
		/// </summary>
		/// <returns>String with the class</returns>
		public string GetRightTextTheme()
		{
			return "" + RightTextTheme;
		}

		#endregion Label and text methods

		#region IColumnsNode

		public string[] GetAvailableClasses()
		{
			// Each comma-separated FormStyle entry becomes one class with " - no size" appended;
			// with "Form,Wide" the result is "Form - no size" and "Wide - no size". Entries are
			// not trimmed, so a space after a comma stays in the name.
			return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().FormStyle.Split(',').Select(form => $"{form} - no size").ToArray();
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

		// Both CompleteName and FieldName are the attribute's own name; the node is never a
		// variable, as IsVariable states.
		public string CompleteName { get { return (string)GetAttribute().Name; } }

		public string FieldName { get { return (string)GetAttribute().Name; } }
		public bool IsVariable { get { return false; } }

		public ITypedObject GetTypeInfo() { return GetAttribute(); }

		public string IsVisibleColumnVariableName { get { return CommonHelpers.GetVariableName(this, "IsVisibleVariable"); } }

		#endregion

		public string GridSettingsAttributeContainerControlName
		{
			get { return CommonHelpers.GetControlName(this, "GridSettingsContainer"); }
		}

		public bool HasDefinedControlType
		{
			get
			{
				// Call this before DefinedControlType, which reads ControlType from the
				// ControlInfoNode child without checking that one exists.
				return GetChildByType<ControlInfoNode>() != null;
			}
		}

		public Jalnora.SELDAZO.Common.LanviRaControlType_Enum DefinedControlType
		{
			get
			{
				return GetChildByType<ControlInfoNode>().ControlType;
			}
		}

		public override int GetHelpPageId()
		{
			// Grid column attributes and other attributes point to different help pages.
			if (GetParent<BaseDesignerNode>() is GridColumnsNode)
				return 20007;

			return 19988;
		}

		#endregion Public methods
		#region Explicit interface members implementation

		// Explicit implementation that forwards to the node's own InternalName.
		string IGridItem.InternalName
		{
			get
			{
				return InternalName;
			}
		}
		#endregion Explicit interface members implementation
	}
}
