/*
 * Builds text fragments of generated web-panel code for a structured-data variable node, either
 * returning them as strings or appending them to a caller's StringBuilder. Most methods first
 * fetch the node's ControlInfoNode child and branch on its ControlType (DynamicCombo, Suggest or
 * Toggle), then pass node and web-form properties to CodeGeneratorHelper, which writes the actual
 * text. Column-class methods pick the class list from WebLayoutHelper depending on whether the
 * enclosing web form uses the Responsive generator. The two methods tagged
 * BaseDesignerNodeMethodImplementer return null when the node has no dynamic combo, so no
 * subroutine or event is produced for it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers.Structure;
using Artech.Core.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Guids;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using LanviRa.Utils;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The attributes declare the controls, variables, methods and icons this node contributes,
	// each with a name template built around {InternalName}; the string keys in them ("Variable",
	// "K2BDynamicComboValues", "LanviRaDynamicComboSetValues" and so on) are the same keys the
	// methods below pass to GetProperty and GetMethodNameOrCallCodeMethod.
	[ControlDef("RequiredTextBlock", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RightText", ControlType_Enum.Content, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Visible, "GridKey_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Visible, "IsVisibleSDTVar_{InternalName}", true)]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(Icons))]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.Visible, "{InternalName}_MatchCount", true)]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(Icons))]
	[VariableDef("Iterator", VariableVisibilityType_Enum.Visible, "{InternalName}_Iterator", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Visible, "{InternalName}_DynamicComboValue", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field", ImageProperties = "ElementRelativePosition:Visible:Required"), VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Visible, "SelectionSummary_{InternalName}", true), MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Visible, "'{InternalName}_SetValues'", true), IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(Icons)), MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Visible, "&{InternalName}.CreateItem", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Visible, "S_{InternalName}", true), VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Visible, "{InternalName}_SourceDPItem", true), IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(Icons)), IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(Icons))]
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, Common.IStandardGridDataColumn, Common.IStandardGridColumn
	{
		// Produces the body of the subroutine declared by the MethodDef
		// "LanviRaDynamicComboSetValues", whose name template is '{InternalName}_SetValues'; the
		// attribute argument ties this method to that declaration.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			if (HasDynamicComboboxLanviRaControlType())
			{
				// Cannot be null here, because the check above succeeds only when a
				// ControlInfoNode child exists and is a DynamicCombo.
				ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
				// Each property key read here matches a VariableDef on the class, so the generated
				// subroutine refers to the variables this node itself declares.
				string structureVariableName = (string)base.GetProperty("DomainElement");
				string varSDTVar = (string)base.GetProperty("K2BDynamicComboValues");
				string categoryVar = (string)base.GetProperty("K2BDynamicComboCategoryValue");
				string itemVar = (string)base.GetProperty("K2BDynamicComboValue");
				string sourceDataProviderVar = (string)base.GetProperty("K2BDynamicComboSourceDPItem");
				string matchCountVar = (string)base.GetProperty("MatchCount");
				string iteratorVar = (string)base.GetProperty("Iterator");
				StringBuilder stringBuilder = new StringBuilder();
				// The helper writes the whole subroutine into the builder; the dynamic list type
				// taken from the control info decides which kind of list code it emits.
				CodeGeneratorHelper.AppendLanviRaDynamicComboSetValuesMethodCode(stringBuilder, this.Node, controlInfoNode.GetDynamicComboDynamicListType(), controlInfoNode, varSDTVar, categoryVar, itemVar, null, sourceDataProviderVar, this.ControlName, false, this.TypeInfo, structureVariableName, null, matchCountVar, iteratorVar);
				return stringBuilder.ToString();
			}
			// Null tells the caller there is no subroutine to emit for this node.
			return null;
		}

		// Emits one assignment of ColumnHeaderClass on the node's variable control. If the class
		// list is ["A", "B"] and the control is X, the line is X.ColumnHeaderClass = A + !" " + B,
		// joining the classes with a literal space in the generated code.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string text = (string)base.GetProperty("Variable");
			List<string> source;
			// Non-responsive forms use the fixed HTML column classes; responsive forms derive them
			// from the parent grid's structure variable name and the per-screen-size visibility
			// flags, so this path needs a GridNode ancestor.
			if ((this.Node.First<WebFormNode>().WebFormGenerator != WebFormGenerators_Enum.Responsive))
			{
				source = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				source = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetStructureVariableName(), false, base.ShowInExtraSmall, base.ShowInSmall, base.ShowInMedium, base.ShowInLarge);
			}
			string text2 = string.Join(" + !\" \" + ", source.Select((string c) => c).ToArray<string>());
			sb.AppendLine(text + ".ColumnHeaderClass = " + text2);
		}

		// Writes the code that sets ColumnClass on the variable control. With conditional classes
		// it emits a Do Case block with one Case per condition and an Otherwise fallback; without
		// them it emits a single assignment.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string text = (string)base.GetProperty("Variable");
			List<string> source;
			if ((this.Node.First<WebFormNode>().WebFormGenerator != WebFormGenerators_Enum.Responsive))
			{
				source = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				source = WebLayoutHelper.GetResponsiveColumnClasses(base.GetParent<GridNode>().GetStructureVariableName(), false, base.ShowInExtraSmall, base.ShowInSmall, base.ShowInMedium, base.ShowInLarge);
			}
			if (this.ConditionalCellClasses != null && !Jalnora.Common.Collections.Enumerable.IsEmpty<ConditionalThemeClass>(this.ConditionalCellClasses.ConditionalClasses))
			{
				string text2 = string.Join(" + !\" \" + ", source.Select((string c) => c).ToArray<string>());
				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass themeClass in this.ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + this.GenerateCondition(themeClass));
					// For control X, base classes A and B, and a class named Warn, this writes
					// X.ColumnClass = A + !" " + B + !" " + StyleClass:Warn, so each condition
					// appends its own style class to the base ones.
					sb.AppendLine(string.Format("{0}.ColumnClass = {1} + !\" \" + StyleClass:{2}", text, text2, themeClass.ClassName));
				}
				sb.AppendLine("Otherwise");
				// rowClass is added only after the Case lines are written, so it applies in the
				// Otherwise branch but not in any conditional branch.
				if (!string.IsNullOrEmpty(rowClass))
				{
					source.Add(rowClass);
				}
				text2 = string.Join(" + !\" \" + ", source.Select((string c) => c).ToArray<string>());
				sb.AppendLine(text + ".ColumnClass = " + text2);
				sb.AppendLine("EndCase");
				// Returning here keeps the plain assignment at the end from being emitted a second
				// time after EndCase.
				return;
			}
			// Without conditional classes, rowClass (when non-empty) simply joins the base classes
			// in one assignment.
			if (!string.IsNullOrEmpty(rowClass))
			{
				source.Add(rowClass);
			}
			string text3 = string.Join(" + !\" \" + ", source.Select((string c) => c).ToArray<string>());
			sb.AppendLine(text + ".ColumnClass = " + text3);
		}

		// Produces the event declared by the MethodDef "LanviRaDynamicComboCreateItem"
		// (&{InternalName}.CreateItem), and only when the dynamic combo has EnableAddItem set;
		// otherwise it returns null.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			if (!this.HasDynamicComboboxLanviRaControlType())
			{
				return null;
			}
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null && controlInfoNode.EnableAddItem)
			{
				WebFormNode wfNode = this.Node.First<WebFormNode>();
				StringBuilder stringBuilder = new StringBuilder();
				// The event code depends on how the web form opens modals (origin, window, web
				// component) and on this node's ModalNavigationMode.
				CodeGeneratorHelper.AppendLanviRaCreateItemEventCode(stringBuilder, wfNode.ModalWindowOrigin, this.ModalNavigationMode, wfNode.ModalWindow, wfNode.ModalWebComponent, controlInfoNode.GetDynamicComboDynamicListType(), controlInfoNode.ControlTranslationName);
				return stringBuilder.ToString();
			}
			return null;
		}

		// Writes the handler run when the modal opened from the combo is confirmed. It needs a
		// ControlInfoNode child: with none, childByType is null and reading ControlType throws
		// NullReferenceException.
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			WebFormNode wfNode = this.Node.First<WebFormNode>();
			ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
			// Passing the SetValues method's name or call code lets the generated handler invoke
			// that subroutine; the node's ValueExpression and variable name are passed so the
			// handler can update the value.
			CodeGeneratorHelper.AppendLanviRaModalConfirmedEventCode(sb, childByType.ControlType, false, wfNode.GetProperty("ModalEventProgramName"), wfNode.GetProperty("ModalEventReturnValues"), wfNode.GetProperty("ModalWindowOrigin"), childByType.GetDynamicComboDynamicListType(), base.GetMethodNameOrCallCodeMethod("LanviRaDynamicComboSetValues"), wfNode.GetProperty("ModalWindow"), wfNode.GetProperty("ModalWebComponent"), this.ValueExpression, null, (string)base.GetProperty("Variable"), this.ModalNavigationMode);
		}

		// Counterpart of the confirmed handler for a cancelled modal, with the same requirement of
		// a ControlInfoNode child.
		internal void AppendModalCancelledCode(StringBuilder sb)
		{
			WebFormNode wfNode = this.Node.First<WebFormNode>();
			ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
			CodeGeneratorHelper.AppendLanviRaModalCancelledEventCode(sb, wfNode.GetProperty("ModalEventProgramName"), wfNode.GetProperty("ModalWindowOrigin"), childByType.GetDynamicComboDynamicListType(), wfNode.GetProperty("ModalWindow"), wfNode.GetProperty("ModalWebComponent"), this.ModalNavigationMode);
		}

		// Appends initialization for at most one control type, tested in the order DynamicCombo,
		// Suggest, Toggle; any other type, or no ControlInfoNode child, appends nothing.
		public void AppendControlInfoInitialization(StringBuilder sb)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
			{
				if (controlInfoNode.ControlType == LanviRaControlType_Enum.DynamicCombo)
				{
					// Both method references are resolved through the base node, so the
					// initialization code points at the SetValues subroutine and CreateItem event
					// generated above.
					string updateDynamicComboEvent = (string)base.GetMethodNameOrCallCodeMethod("LanviRaDynamicComboSetValues");
					string createDynamicComboItemEvent = (string)base.GetMethodNameOrCallCodeMethod("LanviRaDynamicComboCreateItem");
					string additionalParameters = (string)this.GetChildByType<ControlInfoNode>().GetProperty("DynamicCombo_AdditionalParameters");
					string iteratorVariableForFixedDisplayValue = (string)controlInfoNode.GetProperty("IteratorVariableForFixedDisplayValue");
					CodeGeneratorHelper.AppendInitializeDynamicComboControlInfoCode(sb, (string)base.GetProperty("Variable"), this.ControlName, false, controlInfoNode.TypeName, updateDynamicComboEvent, createDynamicComboItemEvent, additionalParameters, iteratorVariableForFixedDisplayValue);
					return;
				}
				if (controlInfoNode.ControlType == LanviRaControlType_Enum.Suggest)
				{
					CodeGeneratorHelper.AppendLanviRaInitializeSuggestControlTypeControlInfoCode(sb, (string)base.GetProperty("Variable"), this.ControlName, false, controlInfoNode.TypeName, controlInfoNode.GetDynamicComboDynamicListType(), controlInfoNode.WebPanelDataProvider, controlInfoNode.ListTextAttribute);
					return;
				}
				if (controlInfoNode.ControlType == LanviRaControlType_Enum.Toggle)
				{
					// Toggle initialization also passes the unchecked and checked values, together
					// with the top-level control name.
					CodeGeneratorHelper.AppendInitializeToggleControlInfoCode(sb, (string)base.GetProperty("Variable"), controlInfoNode.TopLevelControlName, this.ControlName, controlInfoNode.TypeName, controlInfoNode.UncheckedValue, controlInfoNode.CheckedValue);
				}
			}
		}

		// Each of these three checks returns false when the node has no ControlInfoNode child, so
		// callers need no separate null test.
		private bool HasDynamicComboboxLanviRaControlType()
		{
			ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
			return childByType != null && childByType.ControlType == LanviRaControlType_Enum.DynamicCombo;
		}

		private bool HasToggleLanviRaControlType()
		{
			ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
			return childByType != null && childByType.ControlType == LanviRaControlType_Enum.Toggle;
		}

		private bool HasSuggestLanviRaControlType()
		{
			ControlInfoNode childByType = this.GetChildByType<ControlInfoNode>();
			return childByType != null && childByType.ControlType == LanviRaControlType_Enum.Suggest;
		}

		// Returns true unconditionally, so this node is included in every form.
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		// A null DescriptionTheme yields an empty string rather than null.
		public string GetDescriptionTheme()
		{
			if (this.DescriptionTheme == null)
			{
				return string.Empty;
			}
			return this.DescriptionTheme.ToString();
		}

		// True when the configured description theme differs from the default; both sides are
		// compared by their string forms. Unlike GetDescriptionTheme, this getter has no null
		// check on DescriptionTheme.
		public bool ForceGenerateSeparateDescription
		{
			get
			{
				return this.DescriptionTheme.ToString() != this.GetDefaultDescriptionThemeValue().ToString();
			}
		}
	}
}
