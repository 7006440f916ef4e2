/*
 * Emits generated script text for an attribute placed on a web panel: column-class assignments
 * (with optional conditional cases), statements that hide the attribute, and contextual-help
 * setup. Each statement is appended as a line to a caller-supplied StringBuilder. Output depends
 * on the root WebFormNode's Generator value (WebForm, AbstractLayout or another) and on where the
 * node sits: in grid columns, in a free-style grid, inside a grid, or in a plain table. The
 * remaining members expose the attribute's data-item and grid-item facts, such as its name, type
 * and theme strings, along with its control and variable names. Those facts are read from the
 * designer model or requested by key.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Common.Collections;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The keys declared below, such as "TableContainer", "ContextHelpImage" and
	// "IsVisibleVariable", are the same strings the members of this class pass to GetControlName
	// and GetVariableName.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(global::LanviRa.Resources.Icons),
	   InternalNameVisible = true,
	   InternalNameReadonly = true,
	   ImageProperties = "NoSkip: Visible:Required",
	   CaptionProperties = "Attribute")]
	[ControlDef("ContextHelpImage", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("Label", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "TextBlock_var_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "{InternalName}_var_RightText", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.StringList, ControlVisibilityType_Enum.NodeNameDependent, "{InternalName}_ColumnsFilterSection", true)]

	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NodeNameDependent, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NodeNameDependent, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.NodeNameDependent, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.NodeNameDependent, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.NodeNameDependent, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(global::LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(global::LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
		IGetCommands, IDataItem, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, ICustomizableColumn
	{
		#region Methods
		#region Code Generation

		#region Responsible Columns
		// Writes the ColumnClass assignment for this attribute's column. The responsive classes
		// are joined into one concatenation expression. When conditional cell classes exist, the
		// method emits a Do Case block: each Case appends that condition's theme class, and
		// Otherwise falls back to the plain classes plus rowClass.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string ColumnReference = Attribute.GetName(FormDesignerPart.Model);
			List<string> responsiveClasses;
			// The WebForm generator derives classes from the column's position in the parent
			// GridNode and the four ShowIn flags, so the node must have a GridNode ancestor here.
			// Other generators get responsive HTML classes only when both the title-order check
			// and the UseResponsiveColumnClasses setting are true.
			if ((FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.WebForm)
			{
				responsiveClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnPosition(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				responsiveClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().UseResponsiveColumnClasses);
			}

			// A null or empty conditional class set falls through to a single unconditional
			// assignment.
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty<ConditionalThemeClass>())
			{
				// Each class becomes a quoted literal joined by a space literal. For example,
				// classes "a" and "b" give !"a" + !" " + !"b".
				string reference = string.Join(" + !\" \" + ", responsiveClasses.Select(p => "!\"" + p + "\"").ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conGen in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conGen.Type);
					// The Case lines carry the responsive classes and the theme class but never
					// rowClass, because rowClass is added to the list only after the loop.
					sb.AppendLine(ColumnReference + ".ColumnClass = " + reference + " + !\" \" + ThemeClass:" + conGen.Theme);
				}
				sb.AppendLine("Otherwise");
				// Adding rowClass here mutates responsiveClasses after the Case reference was
				// built, so rowClass reaches only the Otherwise branch. A null or empty rowClass
				// adds nothing.
				if (!string.IsNullOrEmpty(rowClass))
				{
					responsiveClasses.Add(rowClass);
				}
				// The reference is rebuilt because the list may have grown by rowClass since the
				// Case lines were written.
				reference = string.Join(" + !\" \" + ", responsiveClasses.Select(p => "!\"" + p + "\"").ToArray());
				sb.AppendLine(ColumnReference + ".ColumnClass = " + reference);
				sb.AppendLine("EndCase");
			}
			else
			{
				// Without conditional classes, rowClass (when non-empty) is appended after the
				// responsive classes in the single assignment.
				if (!string.IsNullOrEmpty(rowClass))
				{
					responsiveClasses.Add(rowClass);
				}
				string reference = string.Join(" + !\" \" + ", responsiveClasses.Select(p => "!\"" + p + "\"").ToArray());
				sb.AppendLine(ColumnReference + ".ColumnClass = " + reference);
			}
		}

		#endregion

		#region Attribute Visibility
		// Chooses which control to hide. Under AbstractLayout, or when the node is inside a grid,
		// the attribute itself is set invisible. Otherwise the control named by the
		// "TableContainer" key is hidden instead of the attribute.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			if ((FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.AbstractLayout)
			{
				sb.AppendLine(Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
				return;
			}
			if (IsInsideGrid)
			{
				sb.AppendLine(Attribute.GetName(FormDesignerPart.Model) + ".Visible = False");
				return;
			}

			sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
		}

		// Visibility code is written before contextual-help code, so a hidden attribute's
		// statements precede its tooltip or title setup.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Attributes that are direct children of grid columns get no visibility initialization
			// from this method.
			if (Parent is GridColumnsNode)
			{
				return;
			}
			// Nodes anywhere under a free-style grid are skipped, and visible attributes emit
			// nothing. AppendFreeStyleRefreshCode covers the free-style case.
			if (!IsInsideParentType<FreeStyleGridNode>() && !Visible)
			{
				HideAttribute(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// Help is written only when the value is non-empty, the attribute is Visible and the
			// generator is WebForm.
			string contextualHelpValue = GetContextualHelpValue();
			if (!string.IsNullOrEmpty(contextualHelpValue) && Visible && (FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.WebForm)
			{
				if (!(Parent is GridColumnsNode))
				{
					// Outside grid columns, the help becomes the tooltip of the control named by
					// the "ContextHelpImage" key.
					sb.AppendLine(GetControlName("ContextHelpImage") + ".TooltipText = " + contextualHelpValue);
				}
				else
				{
					// Inside grid columns there is no separate help image, so the column title is
					// rewritten. TitleFormat is set to 3 and the title holds the description
					// followed by a help div. The help value is spliced in as an expression of the
					// generated code and passed through LanviRaEncodeForHtmlAttribute.Udp there.
					sb.AppendLine(Attribute.GetName(Model) + ".TitleFormat = 3");
					sb.AppendLine(Attribute.GetName(Model) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpValue + ") + '\"/>'");
				}
			}
		}

		/// <summary>
		/// Appends the freestyle refresh code.
		/// </summary>
		/// <param name="sb">The sb.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			// Unlike AppendVisibilityInitializationCode, this method hides an invisible attribute
			// without checking for a grid-columns or free-style parent.
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}
		#endregion

		#region Other

		#region IDataItem Implementation

		// The cast assumes the model resolves this node's attribute to a
		// Jalnora.Genexus.Common.Objects.Attribute. If it does not, the cast yields null and
		// reading Type throws.
		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (Attribute.GetAttribute(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetAttribute(); }
		}

		// Fixed values: IsVariable and Required are always false, while IsVariableControl is
		// always true.
		public bool IsVariable
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}

		/// <summary>
		/// Gets the valueExpression.
		/// </summary>
		public string ValueExpression
		{
			// Uses the same cast as DataType, so a model object that is not a
			// Jalnora.Genexus.Common.Objects.Attribute makes reading Name throw.
			// EffectiveVarAttName returns this same value.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (Attribute.GetAttribute(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}



		/// <summary>
		/// Gets the name of the effective variable attribute.
		/// </summary>
		/// <value>The name of the effective var att.</value>
		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return ValueExpression; }
		}

		public bool Required
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return false; }
		}

		public bool ForceGenerateSeparateDescription
		{
			// Compares the string forms of the current and default description themes. Any
			// difference makes the description generate separately.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}

		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return true; }
		}

		/// <summary>
		/// Gets the contextual help value.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		/// <summary>
		/// Gets the name of the contextual help image control.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return GetControlName("ContextHelpImage");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A null DescriptionTheme yields an empty string rather than throwing.
			return (DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString());
		}

		/// <summary>
		/// Gets the name of the table container control.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return GetControlName("TableContainer");
		}

		/// <summary>
		/// Gets the name of the label control.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetControlName("Label");
		}

		/// <summary>
		/// Gets the name of the left text control.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return GetControlName("LeftText");
		}

		/// <summary>
		/// Gets the name of the right text control.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return GetControlName("RightText");
		}

		/// <summary>
		/// Gets the left text theme.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			return LeftTextTheme.ToString();
		}

		/// <summary>
		/// Gets the right text theme.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return RightTextTheme.ToString();
		}



		/// <summary>
		/// Gets available classes
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the ExtendedClasses setting on commas and prefixes each entry with ".", so
			// "A,B" gives ".A" and ".B". Entries are not trimmed, so "A, B" gives ". B", and an
			// empty setting gives a single ".".
			return FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ExtendedClasses
				.Split(new char[] { ',' }).Select(e => "." + e).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}
		#endregion
		#region Settings API

		/// <summary>
		/// Gets whether the node has run time column selection.
		/// </summary>
		/// <returns></returns>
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

		#region IGridItem Implementation

		/// <summary>
		/// Gets the name of the complete.
		/// </summary>
		/// <value>The name of the complete.</value>
		public string CompleteName
		{
			// CompleteName and FieldName both return the attribute's Name from GetAttribute.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetAttribute().Name; }
		}

		/// <summary>
		/// Gets the name of the field.
		/// </summary>
		/// <value>The name of the field.</value>
		public string FieldName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetAttribute().Name; }
		}
		#endregion

		public string IsVisibleColumnVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetVariableName("IsVisibleVariable"); }
		}

		public string GridSettingsAttributeContainerControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetControlName("GridSettingsContainer"); }
		}

		// Check this before reading DefinedControlType, which dereferences the ControlInfoNode
		// child without a null check.
		public bool HasDefinedControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetChildByType<ControlInfoNode>() != null; }
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return base.GetChildByType<ControlInfoNode>().ControlType; }
		}

		#region Help
		/// <summary>
		/// Gets the index of the help page.
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// The help page depends only on whether the parent is a grid-columns node.
			if (Parent is GridColumnsNode)
			{
				return 20007;
			}
			else
				return 19988;
		}
		#endregion
		#endregion
		#region IGridItem Members

		// Explicit IGridItem implementation that returns the node's InternalName.
		string IGridItem.InternalName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return InternalName;
			}
		}
		#endregion
		#endregion
		#endregion
	}
}
