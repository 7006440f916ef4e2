/*
 * Emits generated event code into a StringBuilder for an attribute placed on a web form, and
 * exposes the attribute's type, name and generated control and variable names to grid, report and
 * filter logic. The column-class code first picks a base class list according to the root web
 * form's generator. If conditional cell classes are set, it wraps that list in a Do Case block.
 * Initialization code hides an invisible attribute and then sets up contextual help. Hiding
 * targets either the column itself or its surrounding table container. Control and variable names
 * are resolved by key through GetGeneratedControlName and GetGeneratedVariableName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Common.Collections;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework.Validation;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The ControlDef and VariableDef keys declared here ("TableContainer", "Label",
	// "ContextHelpImage", "IsVisibleVariable" and the others) are the strings passed to
	// GetGeneratedControlName and GetGeneratedVariableName below, so renaming a key here also
	// means changing the getter that uses it.
	[NodeDefinition("Attribute",
					false,
					"LanviRa.Resources.Icons, Attribute",
					typeof(LanviRa.Resources.Icons),
					InternalNameVisible = true,
					InternalNameReadonly = true,
					CaptionProperties = "Attribute",
					ImageProperties = "NoSkip: Visible:Required")]

	[ControlDef("GridSettingsContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.FullControl, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.FullControl, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.FullControl, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.FullControl, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.FullControl, "IsVisible_{InternalName}", true)]

	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "{InternalName}_var_RightText", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("LeftText", ControlType_Enum.Table, ControlVisibilityType_Enum.FullControl, "{InternalName}_var_LeftText", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, Report.IDataItem, ICustomizableColumn
	{
		// Writes the statement that sets the column's ColumnClass. Classes are joined with `+ !" "
		// +`, so ["A","B"] becomes `A + !" " + B`. With conditional classes, each Case line gets
		// the base classes plus its theme class, and only the Otherwise line also gets rowClass.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// The column reference that every emitted ".ColumnClass =" assignment targets.
			string attValue = GetColumnAttributeValue(Attribute);
			List<string> classes = null;

			// The K2BCellLinkWS generator uses responsive classes driven by the ShowIn* size flags
			// and the grid. Other generators use the HTML column classes.
			if ((FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.K2BCellLinkWS)
			{
				classes = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>(), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				// User classes are kept only when the column title generates ordering and the
				// designer setting also asks for it.
				bool keepUserClasses = ShouldGenerateOrderOnColumnTitle() && this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().KeepUserClassesInHTMLForms;
				classes = WebLayoutHelper.GetHTMLColumnClasses(keepUserClasses);
			}

			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Built before rowClass is appended, so the Case branches never include the row
				// class. With classes ["A"] and condition "X", the Case line reads
				// `att.ColumnClass = A + !" " + ThemeClass:T`.
				string defaultCellClass = String.Join(" + !\" \" + ", classes.Select(s =>
				{
					return s;
				}).ToArray());

				sb.AppendLineTabbedFormat("Do Case");

				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLineTabbedFormat("Case " + conditionalClass.Condition);
					sb.AppendLineTabbedFormat(attValue + ".ColumnClass = " + defaultCellClass + " + !\" \" + ThemeClass:" + conditionalClass.ThemeClass);
				}
				sb.AppendLineTabbedFormat("Otherwise");

				// Appending here changes the same list that defaultCellClass was built from; this
				// is fine only because defaultCellClass is already a finished string.
				if (!rowClass.IsNullOrEmpty())
					classes.Add(rowClass);

				string classesStr = String.Join(" + !\" \" + ", classes.Select(s =>
				{
					return s;
				}).ToArray());

				sb.AppendLineTabbedFormat(attValue + ".ColumnClass = " + classesStr);
				sb.AppendLineTabbedFormat("EndCase");
			}
			else
			{
				// With no conditional classes, a single unconditional assignment is emitted, and
				// it includes rowClass when that is not empty.
				if (!rowClass.IsNullOrEmpty())
					classes.Add(rowClass);

				string classesStr = String.Join(" + !\" \" + ", classes.Select(s =>
				{
					return s;
				}).ToArray());

				sb.AppendLineTabbedFormat(attValue + ".ColumnClass = " + classesStr);
			}
		}

		// Hides the column directly when the generator is WorkWithForWebDVelop or when the
		// attribute sits inside a grid. In every other case it hides the table container that
		// wraps the attribute, its label and texts.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			if ((FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.WorkWithForWebDVelop)
			{
				sb.AppendLineTabbedFormat(GetColumnAttributeValue(Attribute) + ".Visible = False");
				return;
			}
			if (IsInsideGrid())
			{
				sb.AppendLineTabbedFormat(GetColumnAttributeValue(Attribute) + ".Visible = False");
				return;
			}
			sb.AppendLineTabbedFormat(GetTableContainerControlName() + ".Visible = False");
		}

		// Visibility code is appended before contextual help, so the hide statement comes first in
		// the generated output.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Runs only for invisible nodes that are not direct children of a GridColumnsNode and
			// not anywhere under a FreeStyleGridNode. AppendFreeStyleRefreshCode hides the
			// attribute without these parent checks.
			if (!this.Visible && Parent is GridColumnsNode == false && !IsInsideParentType<FreeStyleGridNode>())
			{
				HideAttribute(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string contextualHelp = GetContextualHelpValue();
			if (contextualHelp.IsNotNullOrEmpty())
			{
				// Help is emitted only for visible attributes under the K2BCellLinkWS generator.
				// An empty help value emits nothing.
				if (this.Visible && (FormDesignerPart.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.K2BCellLinkWS)
				{
					// Outside grid columns, the help text goes on the tooltip of the generated
					// help image control.
					if (Parent is GridColumnsNode == false)
					{
						sb.AppendLineTabbedFormat(GetContextualHelpImageControlName() + ".TooltipText = " + contextualHelp);
					}
					else
					{
						// Inside grid columns there is no image control, so the title format is
						// switched and the help is embedded in the column title as HTML. The help
						// text is passed through the encoding call before it goes into the title
						// attribute.
						sb.AppendLineTabbedFormat(GetColumnAttributeValue(Attribute) + ".TitleFormat = 3");
						sb.AppendLineTabbedFormat(GetColumnAttributeValue(Attribute) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelp + ") + '\"/>'");
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (this.Visible == false)
			{
				this.HideAttribute(sb);
			}
		}

		// Casts GetAttribute() to the Attribute type, so it assumes the node references an
		// attribute object.
		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get 
			{
				return (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).DataType;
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

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.ValueExpression;
			}
		}

		public bool Required
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return false;
			}
		}

		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Compares the string forms of the current and default themes, so two different
				// theme objects with the same text count as equal.
				return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString();
			}
		}

		public bool IsVariableControl
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
 			get 
			{ 
				return true;
			}
		}

		// Matches against the column reference string that the code generation uses.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MatchesAttributeName(TransactionAttribute tAtt)
		{
			return tAtt.AttributeName == GetColumnAttributeValue(Attribute);
		}

		// Matches against the referenced attribute's own Name instead of the column reference
		// string.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool MatchesAttribute(TransactionAttribute trnAtt)
		{
			return trnAtt.AttributeName == (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return GetGeneratedControlName("ContextHelpImage");		
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// A null theme returns an empty string rather than throwing.
			if (DescriptionTheme == null)
				return string.Empty;
			else
				return DescriptionTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return GetGeneratedControlName("TableContainer");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return GetGeneratedControlName("Label");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return GetGeneratedControlName("LeftText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return GetGeneratedControlName("RightText");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			return LeftTextTheme.ToStringInternal();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return RightTextTheme.ToStringInternal();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated CellClasses setting without trimming, so "A, B" yields
			// "A" and " B". An empty setting yields one empty entry.
			List<string> availableClasses = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().CellClasses.Split(new char[] { ',' }).Select(s => s).ToList();
			return availableClasses.ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
			
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		public string CompleteName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetAttribute().Name;
			}
		}

		public string FieldName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetAttribute().Name;
			}
		}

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
			return this.GetAttribute() as ITypedObject;
		}

		public string IsVisibleColumnVariableName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetGeneratedVariableName("IsVisibleVariable");
			}
		}

		public string GridSettingsAttributeContainerControlName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetGeneratedControlName("GridSettingsContainer");
			}
		}

		public bool HasDefinedControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Check this before reading DefinedControlType, which reads ControlType from the
				// ControlInfoNode child without a null check.
				return this.GetChildByType<ControlInfoNode>() != null;
			}
		}

		public LanviRaControlType_Enum DefinedControlType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetChildByType<ControlInfoNode>().ControlType;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Attributes placed as grid columns open a different help page from attributes placed
			// directly on the form.
			if (Parent is GridColumnsNode)
			{
				return 20007;
			}
			return 19988;
		}

		// Explicit interface implementation; grid code sees the same InternalName as the node.
		string IGridItem.InternalName =>
			this.InternalName;

		// Filter-strip and dialog predicates cast the node to VariableNode. They differ only in
		// the FilterDisplayIn value they require, and both need IsCommonFilter to accept this
		// node's Attribute.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsCommonFilterInFilterStrip(BaseDesignerNode v)
		{
			return (v as VariableNode).IsCommonFilter(this.Attribute) && (v as VariableNode).FilterDisplayIn == FilterDisplayIn_Enum.FilterStrip;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsCommonFilterInDialog(BaseDesignerNode v)
		{
			return (v as VariableNode).IsCommonFilter(this.Attribute) && (v as VariableNode).FilterDisplayIn == FilterDisplayIn_Enum.Dialog;
		}

		// True when the order node's attribute reference has the same identifier as this node's
		// Attribute.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OrdersByAttribute(SimpleOrderNode s)
		{
			AttributeReferenceNode atr = s.AttributeReference;

			return atr.ReferenceIdentifier == this.Attribute;
		}
	}
}
