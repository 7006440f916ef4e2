/*
 * Generates event-code text into StringBuilder buffers for an attribute placed on a generated web
 * form or grid. It covers column CSS class assignment, hiding the attribute when it is not
 * visible, and contextual help tooltips or titles. Control and variable names are read from
 * ControlsNames and VariablesNames by string keys that match the ControlDef and VariableDef
 * declarations on the class. Most generation steps branch on the enclosing WebFormNode's
 * Technology and on whether the parent is a GridColumnsNode. The interface properties mostly take
 * the attribute's name or type from GetAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.EventCoordinator;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Environment;
using Artech.Common.Helpers.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using SELDAZO.Packages.Editors.UI.Dialogs;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key with a name pattern built around {InternalName}.
	// The methods below index ControlsNames and VariablesNames with these same key strings, so
	// renaming a key here also means changing those lookups.
	[ControlDef("GridSettingsContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "{InternalName}_ColumnsFilterSection", true)]
	[NodeDefinitionAttribute("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[ControlDef("Label", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "TextBlock_var_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.PartOfGenerator, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.PartOfGenerator, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.PartOfGenerator, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.PartOfGenerator, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.PartOfGenerator, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "Table_Container_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "{InternalName}_var_RightText", true)]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	[ControlDef("LeftText", ControlType_Enum.Container, ControlVisibilityType_Enum.PartOfGenerator, "{InternalName}_var_LeftText", true)]
	public partial class AttributeNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		#region IGetAvailableConditionalColumnClasses Members

		// Writes the assignment of the column control's ColumnClass. The base classes are
		// responsive classes for Web technology, or plain HTML column classes otherwise. When
		// conditional cell classes exist, it wraps them in a Do Case block in which each condition
		// adds its theme class.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			List<string> responsiveColumnClasses;
			string columnControlName = GetAttributeControlName(Attribute, this.Part.Model);

			if (((WebFormNode)this.GetFormNode()).Technology == WebFormGenerators_Enum.Web)
			{
				// On Web, the classes come from the parent grid's per-column responsive settings,
				// the order-on-title flag and the four ShowIn size flags.
				responsiveColumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetColumnsResponsiveSettings(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				// Bootstrap classes are requested only when ordering on the column title is
				// generated and the designer settings enable UseBootstrap.
				bool useBootstrap = this.ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)this.Part).GetSettingsProperties<Settings.WebPanelDesignerSettings>().UseBootstrap;
				responsiveColumnClasses = WebLayoutHelper.GetHTMLColumnClasses(useBootstrap);
			}

			string columnClass;

			if (this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// The separator turns the class list into one concatenated expression; for
				// example, classes X and Y become X + !" " + Y.
				columnClass = String.Join(" + !\" \" + ", responsiveColumnClasses.Select(x => x).ToArray());

				// Each Case branch emits the base classes plus its own ThemeClass. rowClass is not
				// added yet, so only the Otherwise branch carries the row class.
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass element in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine(String.Format("Case {0}", element.Expression));
					sb.AppendLine(String.Format("{0}.ColumnClass = {1} + !\" \" + ThemeClass:{2}", columnControlName, columnClass, element.ThemeClass));
				}

				sb.AppendLine("Otherwise");
				if (!string.IsNullOrEmpty(rowClass))
				{
					// This mutates the list returned by the helper, after the Case lines have
					// already been built from it without rowClass.
					responsiveColumnClasses.Add(rowClass);
				}
				columnClass = String.Join(" + !\" \" + ", responsiveColumnClasses.Select(x => x).ToArray());
				sb.AppendLine(String.Format("{0}.ColumnClass = {1}", columnControlName, columnClass));
				sb.AppendLine("EndCase");
			}
			else
			{
				// With no conditional classes, a single unconditional assignment is written, with
				// rowClass appended when one is given.
				if (!string.IsNullOrEmpty(rowClass))
				{
					responsiveColumnClasses.Add(rowClass);
				}
				columnClass = String.Join(" + !\" \" + ", responsiveColumnClasses.Select(x => x).ToArray());
				sb.AppendLine(String.Format("{0}.ColumnClass = {1}", columnControlName, columnClass));
			}
		}
		#endregion

		#region Private Methods
		// For non-Angular forms, an attribute inside grid columns hides its own column control,
		// while any other attribute hides its table container. On Angular, the attribute control
		// itself is always hidden.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HideAttribute(StringBuilder sb)
		{
			if (((WebFormNode)GetFormNode()).Technology != WebFormGenerators_Enum.Angular)
			{
				if (this.IsInsideGridColumnsNode())
				{
					sb.AppendLine(GetAttributeControlName(Attribute, this.Part.Model) + ".Visible = False");
				}
				else
				{
					sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
				}
			}
			else
			{
				sb.AppendLine(GetAttributeControlName(Attribute, this.Part.Model) + ".Visible = False");
			}
		}

		#endregion

		#region AppendInitializationCode
		// Visibility code is written first and contextual help second, so a hidden attribute's
		// Visible = False line comes before any help lines.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Writes nothing for an attribute that is a direct child of a GridColumnsNode or lies
			// anywhere inside a FreeStyleGridNode. AppendFreeStyleRefreshCode emits the same hide
			// line without this check.
			if (this.GetParent<BaseDesignerNode>() is GridColumnsNode || base.IsInsideParentType<FreeStyleGridNode>())
			{
				return;
			}

			if (!this.Visible)
			{
				this.HideAttribute(sb);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			// The help value is spliced into the generated code as an expression, not as a quoted
			// literal.
			string contextualHelpContent = GetContextualHelpValue();
			if (string.IsNullOrEmpty(contextualHelpContent))
			{
				return;
			}

			// Help code is produced only for visible attributes on Web technology.
			if (!Visible || ((WebFormNode)this.GetFormNode()).Technology != WebFormGenerators_Enum.Web)
			{
				return;
			}

			if (this.GetParent<BaseDesignerNode>() is GridColumnsNode)
			{
				// For grid columns, the help is rendered into the column title. TitleFormat is set
				// to 3 and the title becomes an HTML fragment with the description and a help
				// element whose title attribute holds the help text, passed through
				// LanviRaEncodeForHtmlAttribute.Udp.
				sb.AppendLine(GetAttributeControlName(Attribute, this.Part.Model) + ".TitleFormat = 3");
				sb.AppendLine(GetAttributeControlName(Attribute, this.Part.Model) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + contextualHelpContent + ") + '\"/>'");
			}
			else
			{
				// Outside grids, the help goes into the tooltip of the separate context-help image
				// control.
				sb.AppendLine(this.GetContextualHelpImageControlName() + ".TooltipText = " + contextualHelpContent);
			}
		}
		#endregion

		#region AppendRefreshCode

		// Hides the attribute on refresh whenever Visible is false, with no check on the parent
		// type.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
			{
				this.HideAttribute(sb);
			}
		}

		#endregion

		#region IAbstractWebFormGenerator Members

		public eDBType DataType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Type; }
		}

		public ITypedObject TypeInfo
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetAttribute(); }
		}

		public string ValueExpression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name; }
		}

		public string EffectiveVarAttName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.ValueExpression; }
		}

		// Always false for attribute nodes, regardless of the attribute's own definition.
		public bool Required => false;

		// True when the chosen description theme differs from the default; the two are compared by
		// their string forms.
		public bool ForceGenerateSeparateDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}

		#endregion

		#region IVariablesGenerator Members

		public bool IsVariableControl => true;

		#endregion

		#region IWebFormGenerator Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetContextualHelpImageControlName()
		{
			return (string)ControlsNames["ContextHelpImage"];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDescriptionTheme()
		{
			// The object cast gives a reference null check, so an unset theme yields an empty
			// string rather than calling ToString on null.
			if ((object)DescriptionTheme == null)
				return string.Empty;

			return DescriptionTheme.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetTableContainerControlName()
		{
			return (string)ControlsNames["TableContainer"];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLabelControlName()
		{
			return (string)ControlsNames["Label"];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextControlName()
		{
			return (string)ControlsNames["LeftText"];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextControlName()
		{
			return (string)ControlsNames["RightText"];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLeftTextTheme()
		{
			return (string)LeftTextTheme;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetRightTextTheme()
		{
			return (string)RightTextTheme;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated ClassesDefinition setting without trimming; for example,
			// "Odd, Even" yields "Odd" and " Even".
			return ((FormDesignerPart)this.Part).GetSettingsProperties<Settings.WebPanelDesignerSettings>().
				ClassesDefinition.Split(new char[] { ',' }).Select(x => x).ToArray();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		#endregion

		#region IGridItem Members

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetHasRunTimeColumnSelection()
		{
			// Runtime column selection is reported straight from the node's
			// AllowRuntimeColumnSelection property.
			return this.AllowRuntimeColumnSelection;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}

		public string CompleteName => (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name;

		public string FieldName => (this.GetAttribute() as Jalnora.Genexus.Common.Objects.Attribute).Name;

		public bool IsVariable => false;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}

		// Name of the generated IsVisible_{InternalName} variable, looked up under the
		// IsVisibleVariable key.
		public string IsVisibleColumnVariableName => (string)VariablesNames["IsVisibleVariable"];

		#endregion

		#region IGridAttributeNode Members

		public string GridSettingsAttributeContainerControlName => (string)ControlsNames["GridSettingsContainer"];

		#endregion

		#region ICustomizableColumn Members

		// Check this before reading DefinedControlType, which dereferences the ControlInfoNode
		// child without a null check.
		public bool HasDefinedControlType => this.GetChildByType<ControlInfoNode>() != null;

		public LanviRaControlType_Enum DefinedControlType => this.GetChildByType<ControlInfoNode>().ControlType;

		#endregion

		#region GetHelpPageId
		// Grid column attributes and form attributes open different help pages.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			if (this.GetParent<BaseDesignerNode>() is GridColumnsNode)
				return 20007;
			else
				return 19988;
		}
		#endregion

		#region IGridItem.InternalName

		// Explicit implementation that exposes the node's InternalName through IGridItem.
		string IGridItem.InternalName => this.InternalName;
		#endregion
	}
}
