/*
 * Generates the script text that a web-panel attribute node writes into a StringBuilder, and
 * exposes the node's attribute data to the form and grid generators.
 * AppendConditionalCellClassCode builds a column-class assignment. It optionally wraps that
 * assignment in a case block per conditional style class. AppendInitializationCode emits the hide
 * statements first and then the contextual-help statements. Both of those steps check Visible, so
 * a hidden node gets only hide code. Control and variable names come from GetControlName and
 * GetVariableName, keyed by the names declared in the class attributes.
 */
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Services.Common.UI.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UI.TypeConverters;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The string keys passed to GetControlName and GetVariableName further down, such as
	// "TableContainer" or "IsVisibleVariable", match the first argument of these ControlDef and
	// VariableDef declarations; renaming one side without the other breaks the lookup.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("LeftText", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "TextBlock_var_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "Table_Container_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "{InternalName}_var_RightText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Output, ControlVisibilityType_Enum.Managed, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Managed, "S_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Managed, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Managed, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Managed, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Managed, "SelectionSummary_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator,
		IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
		IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses,
		Jalnora.SELDAZO.ObjectDesigner.Commands.IGetCommands, IDataItem, ICustomizableColumn
	{
		// The base size classes depend on the web form generator: the Responsive one uses the
		// per-breakpoint visibility flags, and the others use the HTML classes. With conditional
		// classes, it emits a Do Case block with one Case per condition. Each Case assigns the
		// size classes plus that condition's StyleClass, and Otherwise assigns the size classes
		// plus rowClass. Example: with sizes ["A","B"], rowClass "R" and no conditions, it emits
		// `Att.ColumnClass = "A" + !" " + "B" + !" " + "R"`.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attName = Attribute.GetName(Part.Model);

			List<string> sizeClasses;
			if (this.GetWebFormGenerator() == WebFormGenerators_Enum.Responsive)
				sizeClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().IsFirstColumn(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				sizeClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().StyleOneClassPerHTMLElement);

			string sClasses;
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// This string is built before rowClass is added, so the Case branches never carry
				// the row class; only the Otherwise branch gets it.
				sClasses = string.Join(" + !\" \" + ", sizeClasses.Select(s => $"\"{s}\"").ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass classInfo in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine($"Case {classInfo.Condition}");
					sb.AppendLine($"{attName}.ColumnClass = {sClasses} + !\" \" + StyleClass:{classInfo.StyleClass}");
				}
				sb.AppendLine("Otherwise");

				if (!string.IsNullOrEmpty(rowClass))
				{
					// This appends to the list returned by the helper, so it must happen after the
					// Case lines have been joined.
					sizeClasses.Add(rowClass);
				}

				sClasses = string.Join(" + !\" \" + ", sizeClasses.Select(s => $"\"{s}\"").ToArray());
				sb.AppendLine($"{attName}.ColumnClass = {sClasses}");
				sb.AppendLine("EndCase");
				// The early return keeps the unconditional assignment below from being emitted a
				// second time after EndCase.
				return;
			}

			if (!string.IsNullOrEmpty(rowClass))
			{
				sizeClasses.Add(rowClass);
			}

			sClasses = string.Join(" + !\" \" + ", sizeClasses.Select(s => $"\"{s}\"").ToArray());
			sb.AppendLine($"{attName}.ColumnClass = {sClasses}");
		}



		// The HTML generator and specialized columns hide the attribute control itself. Every
		// other layout hides the table container that wraps the attribute, so its label and side
		// texts disappear with it.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			if (this.GetWebFormGenerator() == WebFormGenerators_Enum.HTML)
			{
				sb.AppendLine($"{Attribute.GetName(Part.Model)}.Visible = False");
			}
			else if (IsChildOfSpecializedColumns)
			{
				sb.AppendLine($"{Attribute.GetName(Part.Model)}.Visible = False");
			}
			else
			{
				sb.AppendLine($"{GetTableContainerControlName()}.Visible = False");
			}
		}



		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			// Visibility runs before contextual help; the help step also returns early for a
			// hidden node, so a hidden attribute produces only the hide statement.
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Columns directly under GridColumnsNode, and anything inside a FreeStyleGridNode, get
			// no visibility code here. AppendFreeStyleRefreshCode emits the same hide call when it
			// is invoked.
			if (Parent is GridColumnsNode || IsInsideParentType<FreeStyleGridNode>())
				return;

			if (!Visible)
			{
				HideAttribute(sb);
			}
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			if (!Visible)
				return;

			string helpValue = GetContextualHelpValue();
			if (string.IsNullOrEmpty(helpValue))
				return;

			// Only the Responsive generator emits help code; for other generators a non-empty help
			// value produces nothing.
			if (this.GetWebFormGenerator() == WebFormGenerators_Enum.Responsive)
			{
				// A grid column has no separate help image control, so the help goes into the
				// column title as HTML. TitleFormat is set first, and the description and a help
				// div whose title attribute carries the encoded help text are concatenated into
				// it.
				if (Parent is GridColumnsNode)
				{
					sb.AppendLine($"{Attribute.GetName(Model)}.TitleFormat = 3");
					// helpValue is inserted verbatim as an expression in the generated script, not
					// as a quoted literal, both here and in the TooltipText assignment below.
					sb.AppendLine($"{Attribute.GetName(Model)}.Title = '<div class=\"LanviRaSection_FloatLeft\">{GetDescriptionValue()}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({helpValue}) + '\"/>'");
				}
				else
					sb.AppendLine($"{GetContextualHelpImageControlName()}.TooltipText = {helpValue}");
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		public eDBType DataType
		{
			get { return (Attribute.GetObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; }
		}

		public ITypedObject TypeInfo
		{
			get { return GetAttribute(); }
		}

		public string ValueExpression
		{
			get { return (Attribute.GetObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		public string EffectiveVarAttName
		{
			get { return ValueExpression; }
		}

		public bool Required
		{
			get { return false; }
		}

		public bool ForceGenerateSeparateDescription
		{
			// The comparison is done on the string forms, so a theme equal to the default by text
			// counts as the default.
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
			return GetControlName("ContextHelpImage");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			// A null theme maps to an empty string so callers can test emptiness instead of null.
			if (DescriptionTheme == null)
				return string.Empty;
			return DescriptionTheme.ToString();
		}

		public string GetTableContainerControlName()
		{
			return GetControlName("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetControlName("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetControlName("LeftText");
		}

		public string GetRightTextControlName()
		{
			return GetControlName("RightText");
		}

		public string GetLeftTextTheme()
		{
			return LeftTextTheme.ToString();
		}

		public string GetRightTextTheme()
		{
			return RightTextTheme.ToString();
		}

		public string[] GetAvailableClasses()
		{
			// The setting is a comma-separated list and each entry is trimmed: "A, B ,C" gives
			// ["A","B","C"]. Empty entries are kept, so "A,,B" yields ["A","","B"].
			return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ConditionalColumnClasses
				.Split(new char[] { ',' })
				.Select(s => s.Trim())
				.ToArray();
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

		public string IsVisibleColumnVariableName
		{
			get { return GetVariableName("IsVisibleVariable"); }
		}

		public string GridSettingsAttributeContainerControlName
		{
			get { return GetControlName("GridSettingsContainer"); }
		}

		public bool HasDefinedControlType
		{
			// This is true when a ControlInfoNode child exists; DefinedControlType reads that
			// child's ControlType.
			get { return GetChildByType<ControlInfoNode>() != null; }
		}

		// Check HasDefinedControlType first; without a ControlInfoNode child this getter
		// dereferences a null result.
		public LanviRaControlType_Enum DefinedControlType
		{
			get { return GetChildByType<ControlInfoNode>().ControlType; }
		}

		// A grid column (parent GridColumnsNode) gets a different help page than an attribute
		// placed elsewhere.
		public override int GetHelpPageId()
		{
			if (Parent is GridColumnsNode)
				return 20007;
			return 19988;
		}

		// The explicit IGridItem implementation exposes the node's own InternalName to grid code
		// that sees the node only through that interface.
		string IGridItem.InternalName
		{
			get { return InternalName; }
		}
	}
}
