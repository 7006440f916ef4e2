/*
 * Emits generated-code text for an attribute element on a designed web form: hiding it, setting
 * its contextual help, initializing file controls and assigning grid column classes. It also
 * exposes the attribute's type, name and related control and variable names to the form and grid
 * generators through its interface members. Most emitted text depends on the root WebFormNode's
 * Generator kind and on whether the node sits inside a grid or a grid's column list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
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
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.LanviRaControls.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The names declared here are the keys later passed to GetComponentControlName and
	// GetComponentVariableName, so "TableContainer" refers to the control templated as
	// Table_Container_{InternalName}.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), ImageProperties = "ElementRelativePosition: Visible:Required", CaptionProperties = "Attribute", InternalNameReadonly = true, InternalNameVisible = true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Hide, "S_{InternalName}", existing: true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Hide, "SelectionSummary_{InternalName}", existing: true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Hide, "Aggregation_{InternalName}", existing: true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Hide, "GridKey_{InternalName}", existing: true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Hide, "IsVisible_{InternalName}", existing: true)]
	[ControlDef("Label", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "TextBlock_var_{InternalName}", existing: true)]
	[ControlDef("LeftText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "{InternalName}_var_LeftText", existing: true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "RunTimeSelection_TextBlock_{InternalName}", existing: true)]
	[ControlDef("TableContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "Table_Container_{InternalName}", existing: true)]
	[ControlDef("RightText", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "{InternalName}_var_RightText", existing: true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "{InternalName}_att_ContextHelpImage", existing: true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "{InternalName}_GridSettingsContainer", existing: true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "TextBlock_var_Required_{InternalName}", existing: true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TextBlock, ControlVisibilityType_Enum.Hide, "{InternalName}_ColumnsFilterSection", existing: true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn
	{
		// Joins each class as a quoted literal with a quoted space between them. For classes A and
		// B and row class R the result is Name.ColumnClass = !"A" + !" " + !"B" + !" " + !"R".
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string prefix = Attribute.GetName(Part.Model);
			List<string> beginColumnClasses;
			string originalColumnClasses;
			// Three-tier panels get responsive classes driven by first-column position, title
			// ordering and the per-breakpoint Show flags. Other generators get plain HTML classes,
			// and the grids7 variant applies only when title ordering is on and the Generate7
			// setting is set.
			if ((Part.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.ThreeTierWebPanel)
			{
				beginColumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().IsFirstColumn(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			else
			{
				bool grids7 = ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().Generate7;
				beginColumnClasses = WebLayoutHelper.GetHTMLColumnClasses(grids7);
			}

			// With no conditional classes a single unconditional assignment is emitted.
			if (ConditionalCellClasses == null || ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!String.IsNullOrEmpty(rowClass))
				{
					beginColumnClasses.Add(rowClass);
				}
				originalColumnClasses = string.Join(" + !\" \" + ", beginColumnClasses.Select(s => "!\"" + s + "\"").ToArray());
				sb.AppendLine(prefix + ".ColumnClass = " + originalColumnClasses);
			}
			else
			{
				// allClasses is built before rowClass is appended, so the Case branches carry the
				// base classes plus the conditional class but not the row class. Only the
				// Otherwise branch includes the row class.
				string allClasses = string.Join(" + !\" \" + ", beginColumnClasses.Select(s => "!\"" + s + "\"").ToArray());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass condClass in ConditionalCellClasses.ConditionalClasses)
				{
					// The condition text is copied verbatim as a Case expression. For condition X
					// > 1 and class Red the branch emits Name.ColumnClass = !"A" + !" " +
					// StyleClass:Red.
					sb.AppendLine("Case " + condClass.Condition);
					sb.AppendLine(prefix + ".ColumnClass = " + allClasses + " + !\" \" + StyleClass:" + condClass.HTMLClass);
				}
				sb.AppendLine("Otherwise");
				if (!String.IsNullOrEmpty(rowClass))
				{
					beginColumnClasses.Add(rowClass);
				}
				originalColumnClasses = string.Join(" + !\" \" + ", beginColumnClasses.Select(s => "!\"" + s + "\"").ToArray());
				sb.AppendLine(prefix + ".ColumnClass = " + originalColumnClasses);
				sb.AppendLine("EndCase");
			}
		}
		
		// For Panel generators and grid members the attribute control itself is hidden. Otherwise
		// the whole table container holding the attribute is hidden.
		void HideAttribute(StringBuilder sb)
		{
			if ((Part.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.Panel)
			{
				sb.AppendLine(Attribute.GetName(Part.Model) + ".Visible = False");
			}
			else if (IsInsideGrid())
			{
				sb.AppendLine(Attribute.GetName(Part.Model) + ".Visible = False");
			}
			else
			{
				sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
			}
		}

		// Runs in this order: the visibility code, then the contextual help code, then the
		// control-info code.
		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
			AppendControlInfoInitialization(sb);
		}

		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			// Only a child ControlInfoNode of type File produces code. The data provider is null
			// when none is set or the object is not a DataProvider, and the parameters are null
			// when absent.
			if (controlInfoNode != null && controlInfoNode.ControlType == LanviRaControlType_Enum.File)
			{
				ControlInfoHelper.AppendInitializationCode(sb, Attribute.GetName(Model), controlInfoNode.DataProvider?.GetObject(Model) as DataProvider, controlInfoNode.Parameters?.ToString());
			}
		}

		void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Grid columns and members of a free-style grid are skipped here. Free-style members
			// are hidden instead by AppendFreeStyleRefreshCode.
			if (!(Parent is GridColumnsNode) &&
                !this.IsInsideParentType<FreeStyleGridNode>() &&
                !Visible)
			{
				HideAttribute(sb);
			}
		}

		void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string text = GetContextualHelpValue();
			// Help code is produced only for visible nodes with non-empty help text, and only
			// under the ThreeTierWebPanel generator.
			if (!String.IsNullOrEmpty(text) && Visible && (Part.RootNode as WebFormNode).Generator == WebFormGenerators_Enum.ThreeTierWebPanel)
			{
				if (Parent is GridColumnsNode)
				{
					// In a grid column the help is embedded in the column title as HTML, so
					// TitleFormat 3 is set first. The help text is passed through
					// LanviRaEncodeForHtmlAttribute so it can sit inside the title attribute.
					sb.AppendLine(Attribute.GetName(Model) + ".TitleFormat = 3");
					sb.AppendLine(Attribute.GetName(Model) + ".Title = '<div class=\"LanviRaSection_FloatLeft\">" + GetDescriptionValue() + "</div><div class=\"K2BContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp(" + text + ") + '\"/>'");
				}
				else
				{
					// The help value is concatenated unquoted as the right-hand side, so it must
					// already be a valid expression in the generated code, such as a quoted
					// literal.
					sb.AppendLine(GetComponentControlName("ContextHelpImage") + ".TooltipText = " + text);
				}
			}
		}

		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
			{
				HideAttribute(sb);
			}
		}

		// IGridAttributeNode members
		public eDBType DataType => (Attribute.GetObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
		public ITypedObject TypeInfo => GetAttribute();
		// Both ValueExpression and EffectiveVarAttName resolve to the attribute's complete name.
		// The cast uses as, so an object that is not an Attribute makes the property access throw
		// NullReferenceException.
		public string ValueExpression => (Attribute.GetObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute).CompleteName;
		public string EffectiveVarAttName => ValueExpression;
		public bool Required => false;
		// A null DescriptionTheme yields an empty string. That counts as different from the
		// default unless the default's string form is also empty.
		public bool ForceGenerateSeparateDescription => GetDescriptionTheme() != GetDescriptionThemeDefaultValue().ToString();

		public bool IsVariableControl => true;

		// IGetAvailableConditionalColumnClasses
		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated setting and trims each entry, keeping empty entries. For
			// example "a, b," gives a, b and an empty string.
			return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().AvailableClasses.Split(',').Select(s => s.Trim()).ToArray();
		}

		public void AppendAssignmentValueCode(StringBuilder sb)
		{
		}

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public string GetContextualHelpImageControlName()
		{
			return GetComponentControlName("ContextHelpImage");
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// IWebFormGenerator members
		public string GetDescriptionTheme()
		{
			// Null maps to an empty string so callers can compare themes without a null check.
			if (DescriptionTheme == null)
				return string.Empty;
			else
				return DescriptionTheme.ToString();
		}

		public string GetTableContainerControlName()
		{
			return GetComponentControlName("TableContainer");
		}

		public string GetLabelControlName()
		{
			return GetComponentControlName("Label");
		}

		public string GetLeftTextControlName()
		{
			return GetComponentControlName("LeftText");
		}
		public string GetRightTextControlName()
		{
			return GetComponentControlName("RightText");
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
			labelWidth = width;
		}

		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{
		}



		// IStandardGridDataColumn Members --> IStandardGridColumn Members + ICustomizableColumn

		public string CompleteName => GetAttribute().CompleteName;

		// FieldName and CompleteName both return the attribute's complete name.
		public string FieldName => GetAttribute().CompleteName;

		// Reports false here even though IsVariableControl returns true.
		public bool IsVariable => false;

		public ITypedObject GetTypeInfo()
		{
            return GetAttribute();
		}

		// Resolves through the VariableDef keyed IsVisibleVariable, templated
		// IsVisible_{InternalName}.
		public string IsVisibleColumnVariableName => GetComponentVariableName("IsVisibleVariable");

		public string GridSettingsAttributeContainerControlName => GetComponentControlName("GridSettingsContainer");

        // The new modifier hides the base member. DefinedControlType dereferences the child
        // directly, so callers should check HasDefinedControlType first to avoid a
        // NullReferenceException.
        public new bool HasDefinedControlType => GetChildByType<ControlInfoNode>() != null;
        public LanviRaControlType_Enum DefinedControlType => GetChildByType<ControlInfoNode>().ControlType;

        // A node under a GridColumnsNode gets the grid-column help page. Any other placement gets
        // the standalone attribute page.
        public override int GetHelpPageId()
        {
            if(Parent is GridColumnsNode)
                return 20007;
            return 19988;
        }
        public bool IsBasedOnAttribute() { return true; }

        public string GetName()	{ return Attribute.GetName(Model); }

		public string GetColumnType() { return "att"; }

		// The explicit IGridItem implementation reports the node's Name as its internal name.
		string IGridItem.InternalName => Name;

		private bool IsSameAttribute(TransactionAttribute tAtt)
		{
			// The static Equals tolerates nulls. When Attribute is null the key is null, so the
			// result is true only if the transaction attribute's key is also null.
			return Equals(tAtt.AttributeKey, Attribute?.GetKey(Part.Model));
		}
	}
}
