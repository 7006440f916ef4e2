/*
 * Produces code text for an SDT variable node on a web panel: a set-values subroutine for dynamic
 * combo or toggle controls, a create-item event for dynamic combos, and grid column header and
 * cell class assignments. The two string-returning generators are linked by their
 * BaseDesignerNodeMethodImplementer names to the MethodDef entries on the class, and they return
 * null when the node's control type does not call for them. The two column-class methods instead
 * append lines to a StringBuilder supplied by the caller. Both column-class methods read the
 * global WebFormExtensions.GenerationFormType and look up this node among the parent GridNode's
 * columns.
 */
using LanviRa.UIControls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Xml;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.UIControls;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Framework.Commands;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//- Controls -//
	[ControlDef("RightText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "{InternalName}_var_LeftText", true)]
	[ControlDef("Label", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "SDTVar_{InternalName}", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("TableContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Literal, ControlVisibilityType_Enum.Variable, "TextBlock_var_Required_{InternalName}", true)]
	//- Nodes-//
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	//- Variables -//
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Variable, "{InternalName}_SourceDPItem", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Variable, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.Variable, "GridKey_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Variable, "S_{InternalName}", true)]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.Variable, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Variable, "SelectionSummary_{InternalName}", true)]
	//- Methods -//
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Variable, "&{InternalName}.CreateItem", true)]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.Variable, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Variable, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Variable, "'{InternalName}_SetValues'", true)]
	public partial class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses,
		ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{
		#region
		// Fills the 'LanviRaDynamicComboSetValues' subroutine declared on the class; null means
		// neither a dynamic combo nor a toggle control type applies.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType())
			{
				StringBuilder outputMethodCode = new StringBuilder();
				// All data-source settings come from the ControlInfoNode child; DataSourceFrom
				// picks which generator branch runs below.
				ControlInfoNode ControlInfoNode = GetChildByType<ControlInfoNode>();
				string s = null, sMainFieldForCategories = null, sDDOPropertyFilter = null, sDDOPropertyValues = null;
				string sDynamicComboAttributeInfo = null, sDPCategoriesField = null;
				ControlDataSourceFrom_Enum dataSourceFrom = ControlInfoNode.DataSourceFrom;
				Jalnora.Genexus.Common.Objects.Attribute defaultValueAttribute = null;
				Jalnora.Genexus.Common.Objects.Attribute variableAttribute = null;
				Jalnora.Genexus.Common.Objects.Attribute gridPrimaryKey = null;
				Jalnora.Genexus.Common.Objects.Attribute IDDGridAttribute = null;
				Jalnora.Genexus.Common.Objects.Attribute categoriesAttribute = null;
				Jalnora.Genexus.Common.Objects.Attribute descriptionAttribute = null;
				IEnumerable<string> valuesAttributes = Enumerable.Empty<string>();
				bool isMemberValuesAttr = ControlInfoNode.IsMemberValuesAttribute;
				string annotatedDomainElement = (string)GetAttributeValue("DomainElement");
				string variable = (string)GetAttributeValue("Variable");
				string valuesProperty = (string)GetAttributeValue("K2BDynamicComboValues");
				string categoriesProperty = (string)GetAttributeValue("K2BDynamicComboCategoryValue");
				string comboValueAttribute = (string)GetAttributeValue("K2BDynamicComboValue");
				string sourceDPItem = (string)GetAttributeValue("K2BDynamicComboSourceDPItem");
				// Each configured reference is resolved in KB.CurrentModel; an unset reference, or
				// a resolved object that is not an Attribute under the as cast, leaves the local
				// null, and the helpers receive that null.
				if (ControlInfoNode.IdDdAttribute != null)
					IDDGridAttribute = KBObject.Get(KB.CurrentModel, ControlInfoNode.IdDdAttribute) as Jalnora.Genexus.Common.Objects.Attribute;
				if (ControlInfoNode.DefaultValuesAttribute != null)
					defaultValueAttribute = KBObject.Get(KB.CurrentModel, ControlInfoNode.DefaultValuesAttribute) as Jalnora.Genexus.Common.Objects.Attribute;
				if (ControlInfoNode.VariableAttribute != null)
					variableAttribute = KBObject.Get(KB.CurrentModel, ControlInfoNode.VariableAttribute) as Jalnora.Genexus.Common.Objects.Attribute;
				if (ControlInfoNode.GridPrimaryKey != null)
					gridPrimaryKey = KBObject.Get(KB.CurrentModel, ControlInfoNode.GridPrimaryKey) as Jalnora.Genexus.Common.Objects.Attribute;
				// Splits the semicolon list and appends ValidValuesSufix to each name, so "A;B"
				// yields "A" + suffix and "B" + suffix; a null ValuesAttribute gives an empty
				// sequence, and the query runs lazily when the helper enumerates it.
				valuesAttributes = ControlInfoNode.ValuesAttribute?.ToString()?.Split(';')?.Select(v => v + HtmlControlHelper.ValidValuesSufix).Where(v => !string.IsNullOrEmpty(v)) ?? Enumerable.Empty<string>();
				if (ControlInfoNode.CategoriesAttribute != null)
					categoriesAttribute = KBObject.Get(KB.CurrentModel, ControlInfoNode.CategoriesAttribute) as Jalnora.Genexus.Common.Objects.Attribute;
				if (ControlInfoNode.DescriptionAttribute != null)
					descriptionAttribute = KBObject.Get(KB.CurrentModel, ControlInfoNode.DescriptionAttribute) as Jalnora.Genexus.Common.Objects.Attribute;
				Jalnora.Genexus.Common.Objects.DataProvider SourceDP = null;
				Jalnora.Genexus.Common.Objects.Domain EnumeratedDomain = null;
				if (ControlInfoNode.SourceDataProvider != null)
					SourceDP = KBObject.Get(KB.CurrentModel, ControlInfoNode.SourceDataProvider) as Jalnora.Genexus.Common.Objects.DataProvider;
				sMainFieldForCategories = ControlInfoNode.MainFieldForCategories?.ToString();
				s = ControlInfoNode.DPItemField;
				sDDOPropertyFilter = ControlInfoNode.DDOPropertyFilter;
				sDDOPropertyValues = ControlInfoNode.DDOPropertyValues;
				sDynamicComboAttributeInfo = ControlInfoNode.DynamicComboAttributeInfo;
				sDPCategoriesField = ControlInfoNode.DPCategoriesField;
				// Attributes and DataProvider hand their resolved inputs to separate generators;
				// Domain needs the variable's type to be an enumerated domain.
				switch (dataSourceFrom)
				{
					case ControlDataSourceFrom_Enum.Attributes:
						LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(outputMethodCode, variableAttribute, defaultValueAttribute, categoriesAttribute,
							IDDGridAttribute, gridPrimaryKey, descriptionAttribute, valuesAttributes, isMemberValuesAttr, valuesProperty, categoriesProperty, comboValueAttribute,
							variable
						);
						break;
					case ControlDataSourceFrom_Enum.DataProvider:
						GenerateSetValuesSubroutineForDataprovider(outputMethodCode, valuesProperty, comboValueAttribute, variable,
							SourceDP, sMainFieldForCategories, sourceDPItem, s, sDDOPropertyFilter,
							sDDOPropertyValues, sDynamicComboAttributeInfo, sDPCategoriesField, KB.CurrentModel
						);
						break;
					case ControlDataSourceFrom_Enum.Domain:
						// TypeInfo must be based on an enumerated domain, which the call also
						// returns through EnumeratedDomain; otherwise generation stops with a
						// WebPanelDesignerException instead of emitting an empty subroutine.
						if (!EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out EnumeratedDomain))
							throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");
						OuputSetValuesSubRoutineForEnumDomain(outputMethodCode, valuesProperty, comboValueAttribute, variable,
							annotatedDomainElement, EnumeratedDomain, KB.CurrentModel);
						break;
					// Any other source appends nothing, so the method returns an empty string
					// rather than null.
					default:
						break;
				}
				return outputMethodCode.ToString();
			}
			return null;
		}
		#endregion

		#region
		// Appends one line that assigns ColumnHeaderClass on the variable named by the "Variable"
		// attribute. Responsive forms derive the classes from the ShowInExtraSmall, ShowInSmall,
		// ShowInMedium and ShowInLarge flags of this column; other forms use the fixed HTML column
		// classes. First throws if this node is not among the parent grid's ColumnNodes.
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string sVariable = (string)GetAttributeValue("Variable");
			List<string> columnHeaderClasses = null;
			string sHeaderClass = null;

			if (WebFormExtensions.GenerationFormType == WebFormGenerators_Enum.Responsive)
				columnHeaderClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnNodes.First(s => s == this),
						false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				columnHeaderClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			// The separator becomes a concatenation with a space literal in the output, so classes
			// ["A", "B"] become A + !" " + B.
			sHeaderClass = string.Join(@" + !"" "" + ", columnHeaderClasses.ToArray());
			sb.AppendLine(sVariable + ".ColumnHeaderClass = " + sHeaderClass);
		}
		#endregion

		#region
		// Appends the ColumnClass assignment for this column. rowClass is added only when it is
		// non-empty, and only in the unconditional or Otherwise assignment. The classes are chosen
		// by form type the same way as in AppendColumnHeaderInitialization.
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string sVariable = (string)GetAttributeValue("Variable");
			List<string> columnClasses = null;
			string sClass = null, sConditionalClass = null;
			if (WebFormExtensions.GenerationFormType == WebFormGenerators_Enum.Responsive)
				columnClasses = WebLayoutHelper.GetResponsiveColumnClasses(this.GetParent<GridNode>().ColumnNodes.First(s => s == this),
						false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			else
				columnClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			// Conditional classes turn the single assignment into a Do Case block with one Case
			// per condition.
			if (this.ConditionalCellClasses != null && !this.ConditionalCellClasses.ConditionalClasses.IsEmpty())
			{
				// Joined before rowClass is added, so Case branches carry only the column classes
				// plus their own StyleClass, not the row class.
				sConditionalClass = string.Join(@" + !"" "" + ", columnClasses.ToArray());
				sb.AppendLine("Do Case");
				foreach (var v in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + v.Condition);
					// Example: with column classes ["A"] and StyleClasses "Red", the line is
					// &V.ColumnClass = A + !" " + StyleClass:Red, where &V stands for the variable
					// value.
					sb.AppendLine(sVariable + ".ColumnClass = " + sConditionalClass + @" + !"" "" + StyleClass:" + v.StyleClasses);
				}
				sb.AppendLine("Otherwise");
				// The list is changed in place here, after the Case lines are written, so only the
				// Otherwise branch gets rowClass.
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);
				sConditionalClass = string.Join(@" + !"" "" + ", columnClasses.ToArray());
				sb.AppendLine(sVariable + ".ColumnClass = " + sConditionalClass);
				sb.AppendLine("EndCase");
			}
			else
			{
				if (!string.IsNullOrEmpty(rowClass))
					columnClasses.Add(rowClass);
				sClass = string.Join(@" + !"" "" + ", columnClasses.ToArray());
				sb.AppendLine(sVariable + ".ColumnClass = " + sClass);
			}
		}
		#endregion

		#region

		// Fills the 'LanviRaDynamicComboCreateItem' event. Code is produced only when the control
		// is a dynamic combo and ControlInfoNode.EnableAddItem is set; otherwise the result is
		// null.
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			ControlInfoNode ControlInfoNode;
			WebFormNode webFormNode;

			if (HasDynamicComboboxLanviRaControlType())
			{
				ControlInfoNode = GetChildByType<ControlInfoNode>();
				if (ControlInfoNode != null && ControlInfoNode.EnableAddItem)
				{
					// The modal property values are read from the object being generated, cast to
					// WebFormNode.
					webFormNode = GenerationObject as WebFormNode;					
					StringBuilder outputSubRoutine = new StringBuilder();
					// Placeholders: {0} ModalWindowOrigin, {1} this node's ModuleName, {2}
					// ModalWindow, {3} ModalWebComponent, and {4} the Object property of the
					// RelativePopUpLink. The line creates the item, links the modal component
					// instance, and shows the modal panel with &LastModalId and &IsOk.
					outputSubRoutine.AppendFormat(@"{0}.ModalPopup.CreateItem(""{1}""); {0}.{2}.FileParameter.LinkedComponent = {0}.{3}.Instance; {4}.ShowModalPanel(&LastModalId,&IsOk);", webFormNode.GetPropertyValue<string>("ModalWindowOrigin"), this.ModuleName, webFormNode.GetPropertyValue<string>("ModalWindow"), webFormNode.GetPropertyValue<string>("ModalWebComponent"), ControlInfoNode.RelativePopUpLink.GetPropertyValue<string>("Object"));
					return outputSubRoutine.ToString();
				}
			}
			// A missing ControlInfoNode, a disabled add-item option and a non-combo control all
			// fall through to null.
			return null;
		}
		#endregion
	}
}
