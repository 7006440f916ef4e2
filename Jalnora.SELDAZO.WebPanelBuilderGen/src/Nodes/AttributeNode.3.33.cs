/*
 * Produces generated source text for one attribute placed on a web panel designer form, and
 * exposes that attribute's metadata to grid and data-item code. Every Append method adds lines to
 * a caller-supplied StringBuilder. What each method emits depends on the parent web form's
 * generator setting and on where the node sits: a grid columns list, a free-style grid, a flat
 * form or an ordinary form. The class-level declarations define named child controls and
 * variables, and the name getters fetch those children by key. AppendInitializationCode emits
 * visibility lines before contextual help lines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Menus;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Genexus.Common;
using Artech.Architecture.Common;
using Artech.Common.Helpers;
using LanviRa.ImporterExportData;
using Jalnora.SELDAZO.CommonGenerationHelpers;
using Artech.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner.Menus.Items;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ModificationTracking;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.ExtendedProperties;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Jalnora.SELDAZO.CommonGenerationHelpers.Web;
using Artech.Core.UI;
using Artech.Common;
using LanviRa.Controls.Legacy.Serialization;
using Jalnora.SELDAZO.CommonGenerationHelpers.AccessibilityProperties;
using LanviRa.Types;
using Jalnora.SELDAZO.WebFlatFormGenerator.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a lookup key, such as "TableContainer" or
	// "IsVisibleVariable", with a name template containing {InternalName}, so each node gets its
	// own names. The getters below pass the same key to GetFirstChildByType.
	[NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(Icons), InternalNameVisible = true, InternalNameReadonly = true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.FORM, "S_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.FORM, "SelectionSummary_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.FORM, "Aggregation_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.FORM, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.FORM, "IsVisible_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(Icons))]
	[ControlDef("GridSettingsContainer", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "Table_Container_{InternalName}", true)]
	[ControlDef("Label", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "{InternalName}_var_LeftText", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.TAG, ControlVisibilityType_Enum.DEFINITION, "{InternalName}_ColumnsFilterSection", true)]
	public partial class AttributeNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn
	{
		// Emits nothing, so an attribute node adds no assignment statements.
		public void AppendAssignmentValueCode(StringBuilder sb) { }

		#region ICustomizableColumn Implementation

		// Writes a ColumnClass assignment for the attribute in the generated code. Each class name
		// is quoted and joined with !" ", so the list ["A","B"] becomes 'A' + !" " + 'B'. With
		// conditions, it writes a Do Case block: one Case per condition, then an Otherwise line
		// that also carries rowClass. Without conditions, it writes a single assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string attribute = Attribute.GetName(Part.Model);

			List<string> cellClasses;
			// The order-on-title flag reaches GetHTMLColumnClasses only when the node and the
			// panel settings both enable it. With no generator, the responsive helper uses the
			// column's position in the grid and the four breakpoint flags instead.
			if (GetParent<WebFormNode>().WebFormGenerator != WebFormGenerators_Enum.None)
				cellClasses = WebLayoutHelper.GetHTMLColumnClasses(ShouldGenerateOrderOnColumnTitle() && ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().GenerateOrderOnColumnTitle);
			else
				cellClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnPosition(this), ShouldGenerateOrderOnColumnTitle(), ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

			string cellClassEvaluation;
			// A null ConditionalCellClasses and an empty condition list both fall through to the
			// plain single assignment.
			if (ConditionalCellClasses != null && !ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// When applying conditional class, the way it works in web if you apply condition for row class also this will apply on each cell
				//   Example row class red
				//   Condition: if active then row class is empty
				//   Expected: The cell with the active as false will have a class $ColumnClass red (BIG bold letter)
				//			   The cell with the active as true will have as class empty $ColumClass (NO BIG bold letter)
				cellClassEvaluation = string.Join(" + !\" \" + ", cellClasses.Select(n => "'" + n + "'").ToArray());
				sb.AppendLine("Do Case");

				// Cases are written in the order of the condition list. Each Case pairs the base
				// classes with that condition's theme class but never with rowClass.
				foreach (ConditionalThemeClass condition in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + condition.Condition);
					sb.AppendLine(attribute + ".ColumnClass = " + cellClassEvaluation + " + !\" \" + ThemeClass:" + condition.ConditionalClasses);
				}
				sb.AppendLine("Otherwise");

				// rowClass is appended to the list only after all Case lines are written, so it
				// reaches the Otherwise assignment alone. Blank or whitespace row classes are
				// dropped.
				if (!string.IsNullOrWhiteSpace(rowClass))
					cellClasses.Add(rowClass);
				// Rebuilt because the list may have just grown. For example, ["A","B"] plus "R"
				// gives 'A' + !" " + 'B' + !" " + 'R'.
				cellClassEvaluation = string.Join(" + !\" \" + ", cellClasses.Select(n => "'" + n + "'").ToArray());

				sb.AppendLine(attribute + ".ColumnClass = " + cellClassEvaluation);
				sb.AppendLine("EndCase");
			}
			else
			{
				// Same rowClass rule as the Otherwise branch: a blank value adds nothing.
				if (!string.IsNullOrWhiteSpace(rowClass))
					cellClasses.Add(rowClass);
				cellClassEvaluation = string.Join(" + !\" \" + ", cellClasses.Select(n => "'" + n + "'").ToArray());

				sb.AppendLine(attribute + ".ColumnClass = " + cellClassEvaluation);
			}
		}
		#endregion

		#region INodeIsVisibleProperty Implementation

		// Flat forms and grid columns hide the attribute control itself. Every other placement
		// hides the control named by the TableContainer child instead.
		private void HideAttribute(StringBuilder sb)
		{
			if (GetParent<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.SELDAZOFlatForm || IsInsideGrid())
				sb.AppendLine(string.Format("{0}.Visible = False", Attribute.GetName(Part.Model)));
			else
				sb.AppendLine(string.Format("{0}.Visible = False", GetTableContainerControlName()));
		}

		public void AppendInitializationCode(StringBuilder sb)
		{
			AppendVisibilityInitializationCode(sb);
			AppendContextualHelpInitializationCode(sb);
		}

		private void AppendVisibilityInitializationCode(StringBuilder sb)
		{
			// Visible nodes, nodes whose parent list is a grid columns node, and nodes inside a
			// free-style grid get no hide statement at initialization.
			if (Visible || (GetParent<Nodes.ListNode>() is Nodes.GridColumnsNode) || this.IsInsideParentType<FreeStyleGridNode>())
				return;

			HideAttribute(sb);
		}

		private void AppendContextualHelpInitializationCode(StringBuilder sb)
		{
			string sContextualHelp = GetContextualHelpValue();
			// Invisible nodes and blank help text produce no help code.
			if (string.IsNullOrWhiteSpace(sContextualHelp) || !Visible)
				return;

			// Only forms with no generator get help code here; every other generator setting emits
			// nothing.
			if (GetParent<WebFormNode>().WebFormGenerator == WebFormGenerators_Enum.None)
			{
				if (GetParent<Nodes.ListNode>() is GridColumnsNode)
				{
					// In a grid column, the help goes into the column title rather than into a
					// separate control.
					sb.AppendLine(string.Format("{0}.TitleFormat = 3", Attribute.GetName(Model)));
					// The help value is placed unquoted inside the encode call. It is therefore
					// treated as an expression in the generated code, while the description is
					// inserted as literal text.
					sb.AppendLine(string.Format("{0}.Title = '<div class=\"LanviRaSection_FloatLeft\">{1}</div><div class=\"SELDAZOContextHelp\" title=\"' + LanviRaEncodeForHtmlAttribute.Udp({2}) + '\"/>'", Attribute.GetName(Model), GetDescriptionValue(), sContextualHelp));
				}
				else
				{
					// Outside grids, the help becomes the tooltip of the ContextHelpImage child
					// control, again inserted unquoted.
					sb.AppendLine(string.Format("{0}.TooltipText = {1}", GetContextualHelpImageControlName(), sContextualHelp));
				}
			}
		}

		#endregion

		#region IGridAttributeNode Implementation
		// Relies on the model object being an attribute. If it is not, the as cast yields null and
		// reading Type throws.
		public eDBType DataType { get { return (Attribute.GetObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type; } }

		public ITypedObject TypeInfo { get { return GetAttribute(); } }

		public string ValueExpression { get { return (Attribute.GetObject(Part.Model) as Jalnora.Genexus.Common.Objects.Attribute).Name; } }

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
			// True whenever the string form of the current description theme differs from the
			// default's string form.
			get { return DescriptionTheme.ToString() != GetDescriptionThemeDefaultValue().ToString(); }
		}

		public bool IsVariableControl
		{
			get { return true; }
		}
		#endregion


		#region IFormGenerator Implementation

		// Hides the attribute whenever the node is not visible. Unlike initialization, it makes no
		// exception for grid columns or free-style grids.
		public void AppendFreeStyleRefreshCode(StringBuilder sb)
		{
			if (!Visible)
				HideAttribute(sb);
		}

		#endregion


		#region INodeContextualHelpProperty Implementation

		public string GetContextualHelpValue()
		{
			return ContextualHelpValue;
		}

		public string GetContextualHelpImageControlName()
		{
			return GetFirstChildByType<ControlInfoNode>("ContextHelpImage").Name;
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		#endregion

		#region IAttributesNode Implementation

		// Returns an empty string rather than null when no description theme is set.
		public string GetDescriptionTheme() { return DescriptionTheme == null ? string.Empty : DescriptionTheme.ToString(); }

		public string GetTableContainerControlName()
		{
			return GetFirstChildByType<ControlInfoNode>("TableContainer").Name;
		}

		public string GetLabelControlName()
		{
			return GetFirstChildByType<ControlInfoNode>("Label").Name;
		}

		public string GetLeftTextControlName()
		{
			return GetFirstChildByType<ControlInfoNode>("LeftText").Name;
		}

		public string GetRightTextControlName()
		{
			return GetFirstChildByType<ControlInfoNode>("RightText").Name;
		}

		public string GetLeftTextTheme()
		{
			return LeftTextTheme as string;
		}

		public string GetRightTextTheme()
		{
			return RightTextTheme as string;
		}



		public string[] GetAvailableClasses()
		{
			// Splits the comma-separated ConditionalColumnClasses setting and trims each entry, so
			// "Red, Bold ,Big" yields Red, Bold and Big. An empty setting yields one empty entry,
			// not an empty array.
			return ((FormDesignerPart)Part).GetSettingsProperties<WebPanelDesignerSettings>().ConditionalColumnClasses.Split(',').Select(p => p.Trim()).ToArray();

		}

		#endregion

		#region IGridSelectionColumn Implementation

		public bool GetHasRunTimeColumnSelection()
		{
			return AllowRuntimeColumnSelection;
		}

		// Emits nothing for column-selection visibility.
		public void AppendGetColumnSelectionVisibilityCode(StringBuilder sb)
		{ }
		#endregion

		#region IDataItem Members

		// CompleteName and FieldName both return the attribute's name, so they are always equal.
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

		#endregion

		public string IsVisibleColumnVariableName => GetFirstChildByType<VariableNode>("IsVisibleVariable").Name;

		public string GridSettingsAttributeContainerControlName => GetFirstChildByType<ControlInfoNode>("GridSettingsContainer").Name;

		// DefinedControlType reads the first ControlInfoNode child without a null check. Callers
		// must test this property first.
		public bool HasDefinedControlType => GetChildByType<ControlInfoNode>() != null;

		public LanviRaControlType_Enum DefinedControlType => GetChildByType<ControlInfoNode>().ControlType;

		// Returns one help page for nodes in a grid columns list and another for every other
		// placement.
		public override int GetHelpPageId()
		{
			if (this.GetParent<ListNode>() is GridColumnsNode)
				return 20007;
			return 19988;
		}

		// The explicit interface member forwards to the node's own InternalName.
		string IGridItem.InternalName => InternalName;
	}

}
