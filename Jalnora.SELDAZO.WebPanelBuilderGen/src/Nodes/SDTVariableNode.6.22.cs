/*
 * Builds generated script text for a grid SDT variable node that can be shown as a dynamic combo
 * box or toggle: its SetValues subroutine, the create-item event, column header and cell class
 * assignments, and the code that handles a modal window's confirmation. Each method reads settings
 * from the node's child ControlInfoNode. It gets generated names from GetVariableName,
 * GetControlName and GetMethodName, passing keys such as the ones declared in the class
 * attributes. It then either returns the text or appends it to a caller's StringBuilder.
 * AppendModalConfirmedCode refers to the SetValues method by name, so its script depends on the
 * subroutine that GenerateLanviRaDynamicComboSetValuesSubroutine produces.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Parts.WebForm;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.ClassExtensions;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Converters;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.AtomicObjects;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Grid SDT Variable node.
    /// </summary>
    [ControlDef("RightText", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "{InternalName}_var_LeftText", true)]
    [ControlDef("Label", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "TextBlock_var_{InternalName}", true)]
    [ControlDef("Variable", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "SDTVar_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("TableContainer", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "Table_Container_{InternalName}", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.SCRIPT, ControlVisibilityType_Enum.HideAlways,
        "TextBlock_var_Required_{InternalName}", true)]
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons),
        InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.HideAlways,
        "{InternalName}_SourceDPItem", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.HideAlways,
        "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.HideAlways,
        "GridKey_{InternalName}", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.HideAlways,
        "S_{InternalName}", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.HideAlways,
        "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.HideAlways,
        "SelectionSummary_{InternalName}", true)]
    [MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.EVENT,
        MethodVisibilityType_Enum.HideAlways, "&{InternalName}.CreateItem", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.HideAlways,
        "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.HideAlways,
        "{InternalName}_DynamicComboCategoryValue", true)]
    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SUBROUTINE,
        MethodVisibilityType_Enum.HideAlways, "'{InternalName}_SetValues'", true)]
    public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator,
		INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem,
		IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
    {
        #region BaseDesignerNodeMethods
        
        /// <summary>
        /// Method to populate SetValues subroutine.
        /// </summary>
        /// <returns>Method code</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
        {
	        //Pre data
            ControlInfoNode controlInfoNode = null;
			// Chooses which of the three generation branches below runs; the values it gathers are
			// only consumed by the branch that matches.
			ControlDataSourceFrom_Enum controlDatasourceFrom;
			
            // Each attribute is null when its reference is unset or resolves to something other
            // than an Attribute, because both the null-conditional call and the as cast yield
            // null.
            Attribute textAttribute = null;
            Attribute colorAttribute = null;
            Attribute backColorAttribute = null;
            Attribute titleAttribute = null;
            Attribute tooltipAttribute = null;
            Attribute secondaryTitleAttribute = null;
			
            // Holds the fixed item values typed by the user; they are passed only to the
            // datasource branch.
            IEnumerable<string> uniqueItemValues = null;
            bool flagSortByDescription = false;
            string dynamicComboValues = null;
            string dynamicComboCategoriesValues = null;
            string dynamicComboValue = null;
            string variableProperty = null;
            DataProvider dsDataProvider = null;
            string dataSourceDPItemValue = null;
            string dataSourceDPItemVariable = null;
            string textAttributeValue = null;
            string colorAttributeValue = null;
            string backColorAttributeValue = null;
            string titleAttributeValue = null;
            string tooltipAttributeValue = null;
            string enumeratedDomain = null;
            Domain enumeratedDomainElement = null;
            // A direct cast, so a model of another type throws InvalidCastException here instead
            // of producing null.
            KBModel kbModel = (KBModel)this.KBModel;

			// Dynamic combo and toggle are the only control types that get a SetValues body; for
			// every other type the method returns null before reading any settings.
			if (!HasDynamicComboboxLanviRaControlType() && !HasToggleLanviRaControlType())
			{
				return null;
			}

			//Init data
			controlInfoNode = GetChildByType<ControlInfoNode>();
			// Everything from here on reads settings from the child ControlInfoNode and is
			// dereferenced without a null check.
			controlDatasourceFrom = controlInfoNode.DataSourceFrom;
			// Several differently named properties feed each attribute; for example,
			// ItemsValueAttribute supplies the text attribute and Attribute supplies the font
			// colour attribute.
			textAttribute = controlInfoNode.ItemsValueAttribute?.ResolveItem(this.KBModel) as Attribute;
			colorAttribute = controlInfoNode.Attribute?.ResolveItem(this.KBModel) as Attribute;
			backColorAttribute = controlInfoNode.AttributeForFontBackColor?.ResolveItem(this.KBModel) as Attribute;
			titleAttribute = controlInfoNode.AttributeForTitle?.ResolveItem(this.KBModel) as Attribute;
			tooltipAttribute = controlInfoNode.ExternalTooltipAttribute?.ResolveItem(this.KBModel) as Attribute;
			secondaryTitleAttribute = controlInfoNode.SecondaryTitleAttribute?.ResolveItem(this.KBModel) as Attribute;

			// Splits the ItemsValue text on semicolons, trims each piece and drops empty pieces,
			// so "A; B;;C " yields A, B and C. When ItemsValue is null, the null-conditional chain
			// skips the rest of the chain and ?? supplies an empty sequence.
			uniqueItemValues = controlInfoNode.ItemsValue?.ToString()?.Split(';')
				.Select(v => v.Trim())
				.Where(v => !string.IsNullOrEmpty(v))
				?? System.Linq.Enumerable.Empty<string>();
			// The sort flag is used only by the datasource branch.
			flagSortByDescription = controlInfoNode.SortByDescription;

            // Generated variable and control names used by the emitted code, derived from the
            // node's InternalName by the naming helpers.
            dynamicComboValues = GetVariableName("SELDAZODynamicComboValues");
            dynamicComboCategoriesValues = GetVariableName("SELDAZODynamicComboCategoryValue");
            dynamicComboValue = GetVariableName("SELDAZODynamicComboValue");
            variableProperty = GetControlName("Variable");

			// These data provider settings are passed only when the data source is DATAPROVIDER;
			// the DPItemFor values name provider items, not KB attributes.
			dsDataProvider = controlInfoNode.DataProvider?.ResolveItem(this.KBModel) as DataProvider;
			dataSourceDPItemValue = controlInfoNode.DataProviderItem?.ToString();
			dataSourceDPItemVariable = GetVariableName("SELDAZODynamicComboSourceDPItem");
			textAttributeValue = controlInfoNode.DPItemForText;
			colorAttributeValue = controlInfoNode.DPItemForFontColor;
			backColorAttributeValue = controlInfoNode.DPItemForFontBackColor;
			titleAttributeValue = controlInfoNode.DPItemForTitle;
			tooltipAttributeValue = controlInfoNode.DPItemForTooltip;

			//Generate
			StringBuilder sb = new StringBuilder();

			// DATASOURCE takes its values from KB attributes and the fixed item list.
			if (controlDatasourceFrom == ControlDataSourceFrom_Enum.DATASOURCE)
			{
				//Controls based on a datasource aka real controls
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb, textAttribute, colorAttribute, backColorAttribute, titleAttribute, tooltipAttribute, secondaryTitleAttribute, uniqueItemValues, flagSortByDescription, dynamicComboValues, dynamicComboCategoriesValues, dynamicComboValue, variableProperty);
			}
			else if (controlDatasourceFrom == ControlDataSourceFrom_Enum.DATAPROVIDER)
			{
				// DATAPROVIDER hands the generated provider item variable to the helper along with
				// the provider and the item names for text, colours, title and tooltip.
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDataProvider(sb, dynamicComboValues, dynamicComboValue, variableProperty, dsDataProvider, dataSourceDPItemValue, dataSourceDPItemVariable, textAttributeValue, colorAttributeValue, backColorAttributeValue, titleAttributeValue, tooltipAttributeValue, kbModel);
			}
			else if (controlDatasourceFrom == ControlDataSourceFrom_Enum.DOMAIN)
			{
				// The variable's type decides whether a domain-based list is possible, and
				// IsBasedOnEnumeratedDomain also returns the Domain through its out parameter.
				EDBType eDBType = TypeInfo;

				if (Jalnora.SELDAZO.Common.Helpers.EDBTypeHelper.IsBasedOnEnumeratedDomain(eDBType, out enumeratedDomainElement))
				{
					enumeratedDomain = GetVariableName("DomainElement");
					// Passes the resolved enumerated Domain together with the generated
					// DomainElement variable name, which the domain helper uses.
					LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDomain(sb, dynamicComboValues, dynamicComboValue, variableProperty, enumeratedDomain, enumeratedDomainElement, kbModel);
				}
				else
				{
					// A DOMAIN source on a variable that is not based on an enumerated domain
					// stops generation with a designer exception.
					throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
				}
			}
			// If DataSourceFrom matches none of the branches, nothing is appended and an empty
			// string is returned rather than null.
			return sb.ToString();
		}
		
		/// <summary>
		/// Adds content before and after a column content.
		/// </summary>
		/// <param name="sb">SB.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			// SDTVariable holds the generated control name of the grid variable, not a value.
			string SDTVariable;
			List<string> responsiveColumnClasses;
			string responsiveClasses;
			
			SDTVariable = GetControlName("Variable");
			// Generators other than AzStandard use the fixed HTML column classes; AzStandard
			// builds responsive classes from the parent grid's layout and the ShowIn size flags.
			if ((this.GetRootNode().GetWebFormNode() as WebFormNode).GetCodeGenerator() != WebFormGenerators_Enum.AzStandard)
			{
				responsiveColumnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				responsiveColumnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetLayout(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			// Joins the class expressions into one generated concatenation with a space literal
			// between them, so classes a and b become a + !" " + b.
			responsiveClasses = string.Join(" + !\" \" + ", responsiveColumnClasses.Select(cssClass => cssClass).ToArray());
			// Emits a single ColumnHeaderClass assignment for the grid variable.
			sb.AppendLine($"{SDTVariable}.ColumnHeaderClass = " + responsiveClasses);
		}
		
		/// <summary>
		///	Appends conditional columns function if any, specific classes, in any case.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string SDTVariable;
			List<string> columnClasses;
			string columnClassesCode;
			string conditionalColumnClassesCode;

			SDTVariable = GetControlName("Variable");

			// Picks the base column classes the same way as the header method, so header and cells
			// agree for a given generator.
			if ((this.GetRootNode().GetWebFormNode() as WebFormNode).GetCodeGenerator() != WebFormGenerators_Enum.AzStandard)
			{
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			}
			else
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().GetLayout(this), false, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			// Without conditional classes, a single unconditional assignment is emitted, with
			// rowClass appended as the last class when it is given.
			if (this.ConditionalCellClasses == null || this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				if (!string.IsNullOrEmpty(rowClass))
				{
					columnClasses.Add(rowClass);
				}
				columnClassesCode = string.Join(" + !\" \" + ", columnClasses.Select(cssClass => cssClass).ToArray());
				sb.AppendLine($"{SDTVariable}.ColumnClass = " + columnClassesCode);
				return;
			}

			// This expression is built before rowClass is added, so the row class appears only in
			// the Otherwise branch and never alongside a conditional class.
			conditionalColumnClassesCode = string.Join(" + !\" \" + ", columnClasses.Select(cssClass => cssClass).ToArray());

			// The emitted Do Case must be closed by the EndCase at the end; each conditional class
			// becomes one Case.
			sb.AppendLine("Do Case");

			foreach (ConditionalThemeClass classItem in this.ConditionalCellClasses.ConditionalClasses)
			{
				// Worked example: with base class c1, rowClass r and one entry (condition X, class
				// K), the output is Case X assigning c1 + !" " + StyleClass:K, then Otherwise
				// assigning c1 + !" " + r.
				sb.AppendLine("Case " + classItem.Condition);
				sb.AppendLine($"{SDTVariable}.ColumnClass = " + conditionalColumnClassesCode + " + !\" \" + StyleClass:" + classItem.ClassName);
			}
			
			sb.AppendLine("Otherwise");
			// Adding to columnClasses here mutates the list returned by WebLayoutHelper, and this
			// happens after the conditional expression was already captured.
			if (!string.IsNullOrEmpty(rowClass))
			{
				columnClasses.Add(rowClass);
			}
			columnClassesCode = string.Join(" + !\" \" + ", columnClasses.Select(cssClass => cssClass).ToArray());
			sb.AppendLine($"{SDTVariable}.ColumnClass = " + columnClassesCode);
			
			sb.AppendLine("EndCase");
		}
		
		/// <summary>
        /// Method to populate LanviRaDynamicComboCreateItem event method.
        /// </summary>
        /// <returns>Method code</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
        public string GenerateLanviRaDynamicComboCreateItemEvent()
        {
			//Pre data
			ControlInfoNode controlInfoNode = null;
			// Only used to look up the modal window names shared by the whole form.
			WebFormNode webForm = null;
			
			//Init data
			controlInfoNode = GetChildByType<ControlInfoNode>();
			
			// Only dynamic combo boxes with add-item enabled get this event; toggles and nodes
			// without a ControlInfoNode return null.
			if (!HasDynamicComboboxLanviRaControlType() || Equals(controlInfoNode, null) || !controlInfoNode.EnableAddItem)
			{
				return null;
			}
			
			// The form node provides the modal window origin variable and the modal window and web
			// component control names, which the generated call passes along.
			webForm = this.GetRootNode().GetWebFormNode() as WebFormNode;
			
			//Generate
			StringBuilder sb = new StringBuilder();
			// A verbatim string, so the doubled quotes become literal quotes. The slots are {0}
			// the origin variable, {1} the node's InternalName, {2} the modal window, {3} the web
			// component, {4} the resolved item to edit and {5} the description. A null item
			// formats as an empty string.
			sb.Append(
						String.Format(@"
START N0B
// Create Item Action
Do 'LanviRaDynamicComboCreateItem' with """", ""{0}"", ""{1}"", ""{2}"", ""{3}"", ""{4}"", ""{5}"" IN 'Web/ExecuteRemote/LanviRaDynamicComboCreateItem'
SUB N0B ",
							webForm.GetVariableName("ModalWindowOrigin"),
							this.InternalName,
							webForm.GetControlName("ModalWindow"),
							webForm.GetControlName("ModalWebComponent"),
							controlInfoNode.GetItemToEdit()?.ResolveItem(this.KBModel),
							controlInfoNode.AddItemAttributeDescription.ToString()));
			// Returns the block wrapped between START N0B and SUB N0B as one event body.
			return sb.ToString();
		}

		/// <summary>
		/// Fills Action with the required code to handle Modal window confirm events.
		/// </summary>
		/// <param name="sb">SB.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void AppendModalConfirmedCode(StringBuilder sb)
		{
			// Form-level names come from the form node, while the Variable control and the
			// SetValues method name come from this node.
			WebFormNode form = null;
			ControlInfoNode controlInfoNode = null;
			
			form = this.GetRootNode().GetWebFormNode() as WebFormNode;
			controlInfoNode = GetChildByType<ControlInfoNode>();
			
			// The slots are {0} the program name variable and {1} the return values variable. Slot
			// {3} is the item to edit and {4} is the generated name of the SetValues method, which
			// ties the reply to the subroutine built above. Slots {5} to {7} are the modal window,
			// the web component and this node's Variable control. Arguments 2 and 8 are supplied
			// but no placeholder refers to them.
			sb.AppendLine(string.Format(@"
RESPAWN
Set '{0}' transaction-mode {1} dataregion ""AnyDRegion""
For '{3}' onreply Set Web/ExecuteRemote/'{4}' value ""SUB N07A"" dataregion ""AnyDRegion""
SUB N07A
Call 'SELDAZOModalWindowCallParentEvents' with '{5}', 'Web', '{6}', this, ""{7}"" IN 'Web/ExecuteRemote/SELDAZOModalWindowCallParentEvents'
EXIT
contextindependent",
				form.GetVariableName("ModalEventProgramName"),
				form.GetVariableName("ModalEventReturnValues"),
				form.GetVariableName("ModalWindowOrigin"),
				controlInfoNode.GetItemToEdit()?.ResolveItem(this.KBModel),
				this.GetMethodName("LanviRaDynamicComboSetValues"),
				form.GetControlName("ModalWindow"),
				form.GetControlName("ModalWebComponent"),
				GetControlName("Variable"),
				this.InternalName));
		}
        #endregion
    }
}
