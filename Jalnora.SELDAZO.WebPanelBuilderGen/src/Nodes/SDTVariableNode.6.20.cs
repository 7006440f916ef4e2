/*
 * Generates source text for an SDT variable node. The text covers a subroutine that loads the item
 * values of a dynamic combo or toggle control, the class assignments for its grid column header
 * and cells, and an event that creates a new combo item. Each generator writes its output into a
 * StringBuilder. The two generators marked with BaseDesignerNodeMethodImplementer return null when
 * the node's control type does not apply. Control and variable names come from GetControlName and
 * GetVariableName, which are called with keys such as "Variable" and "K2BDynamicComboValues".
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

using Artech.Core;
using Artech.Common.Extensions;
using Artech.Common.Helpers.UI;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Util;

using Artech.Udm.Framework.ModelTypes;

using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Objects;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.SqlScripts;
using Jalnora.SELDAZO.Common.ExtendedProperties.Entities;
using Jalnora.SELDAZO.Common.Rules;
using Jalnora.SELDAZO.ObjectDesigner.ModelHelpers;
using Jalnora.SELDAZO.Data;

using LanviRa.Resources;

using Jalnora.SELDAZO.WebPanelBuilderGen.Ordering;
using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

using DynamicLocationEnum_SQLParser = Jalnora.SELDAZO.Common.SqlScripts.DynamicLocation_Enum;
using Feature = Artech.Genexus.Common.Objects.Feature;
using FeatureMethod = Artech.Genexus.Common.Types.FeatureMethod;
using Module = Artech.Genexus.Common.Objects.Module;
using K2BCommonResources = Jalnora.SELDAZO.Common.Resources.Resources;

using Jalnora.SELDAZO.Common.Props.Model;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The variable, control and method definitions declared here carry the keys that the
	// generators below pass to GetVariableName and GetControlName, each paired with a name
	// template containing {InternalName}.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[VariableDefAttribute("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.Private, "{InternalName}_SourceDPItem", true)]
	[ControlDefAttribute("RunTimeSelectorTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDefAttribute("TableContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "Table_Container_{InternalName}", true)]
	[ControlDefAttribute("Label", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_{InternalName}", true)]
	[ControlDefAttribute("LeftText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_LeftText", true)]
	[ControlDefAttribute("RightText", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_RightText", true)]
	[ControlDefAttribute("RequiredTextBlock", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDefAttribute("ColumnsFilterSection", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDefAttribute("ContextHelpImage", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDefAttribute("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "SDTVar_{InternalName}", true)]
	[ControlDefAttribute("GridSettingsContainer", ControlType_Enum.Control, ControlVisibilityType_Enum.Private, "{InternalName}_GridSettingsContainer", true)]
	[VariableDefAttribute("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDefAttribute("K2BDynamicComboValue", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValue", true)]
	[VariableDefAttribute("K2BDynamicComboValues", VariableVisibilityType_Enum.Private, "{InternalName}_DynamicComboValues", true)]
	[VariableDefAttribute("RowSelectionVariable", VariableVisibilityType_Enum.Private, "S_{InternalName}", true)]
	[VariableDefAttribute("SelectionSummaryVariable", VariableVisibilityType_Enum.Private, "SelectionSummary_{InternalName}", true)]
	[VariableDefAttribute("GridKeySDT", VariableVisibilityType_Enum.Private, "GridKey_{InternalName}", true)]
	[VariableDefAttribute("IsVisibleSDTVariable", VariableVisibilityType_Enum.Private, "IsVisibleSDTVar_{InternalName}", true)]
	[MethodDefAttribute("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.Private, "'{InternalName}_SetValues'", true)]
	[MethodDefAttribute("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.Private, "&{InternalName}.CreateItem", true)]

	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IStandardGridDataColumn, IStandardGridColumn
	{
		#region Methods overrided by partial classes
		// Returns null unless the node uses a dynamic combobox or toggle control type. Otherwise
		// it reads every data source setting from the ControlInfoNode child and dispatches on
		// DataSourceFrom to one of three helper generators, each of which appends the subroutine
		// body to the same StringBuilder.
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboSetValues")]
		public string GenerateLanviRaDynamicComboSetValuesSubroutine()
		{
			if (!HasDynamicComboboxLanviRaControlType() && !HasToggleLanviRaControlType())
				return null;

			ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();

			ControlDataSourceFrom_Enum dataSourceControlMethod = controlInfoNode.DataSourceFrom;
			// Each reference is resolved against the KB model, and the "as" cast yields null when
			// the reference is absent or resolves to something other than an attribute. These
			// values are only consumed in the Attribute branch, and nulls are passed on to the
			// helper as they are.
			Jalnora.Genexus.Common.Objects.Attribute parameterAttribute = controlInfoNode.Parameter?.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute;
			Jalnora.Genexus.Common.Objects.Attribute parameterAttributeDesc = controlInfoNode.ParameterDescription?.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute;
			Jalnora.Genexus.Common.Objects.Attribute validValueAttribute = controlInfoNode.ValidValue?.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute;
			Jalnora.Genexus.Common.Objects.Attribute validValueAttributeDesc = controlInfoNode.ValidValueDescription?.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute;
			Jalnora.Genexus.Common.Objects.Attribute readParameterAttribute = controlInfoNode.ReadParameter?.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute;
			Jalnora.Genexus.Common.Objects.Attribute orderingAttribute = controlInfoNode.OrderingAttribute?.Resolve(KBModel) as Jalnora.Genexus.Common.Objects.Attribute;

			// ValidValues is split on semicolons, then each entry is trimmed and blank entries are
			// dropped. For example, "A; B;;" gives "A" and "B". A null ValidValues gives an empty
			// sequence rather than null.
			IEnumerable<string> validValuesDescriptions = controlInfoNode.ValidValues?.ToString()?.Split(ConstantsGenerator.CHAR_SEMICOLON)
				.Select(v => v.Trim())
				.Where(v => !string.IsNullOrEmpty(v)) ?? System.Linq.Enumerable.Empty<string>();
			// Passed to the attribute helper as its isParmRule argument; it is not used by the
			// other branches.
			bool isParmRule = controlInfoNode.GenerateDefaultValuesInSDTVariableInit;

			// These names are computed once and shared by the branches, so the generated
			// subroutine refers to the same values variable and control no matter which data
			// source is chosen.
			string valuesVariableName = GetVariableName("K2BDynamicComboValues");
			string categoryVariableName = GetVariableName("K2BDynamicComboCategoryValue");
			string valueVariableName = GetVariableName("K2BDynamicComboValue");
			string controlName = GetControlName("Variable");

			// Implementor resolves the configured object, and the "as" cast leaves null if it is
			// not a DataProvider. Only the DataProvider branch consumes this value and the field
			// names that follow.
			DataProvider dataProvider = controlInfoNode.DataProvider?.Implementor(KBModel) as DataProvider;
			string dataProviderItem = controlInfoNode.DataProviderItem?.ToString();
			string sourceDPItemVariableName = GetVariableName("K2BDynamicComboSourceDPItem");
			string dataProviderValueField = controlInfoNode.DataProviderValueField;
			string dataProviderDescriptionField = controlInfoNode.DataProviderDescriptionField;
			string dataProviderCategoryField = controlInfoNode.DataProviderCategoryField;
			string dataProviderCategoryDescriptionField = controlInfoNode.DataProviderCategoryDescriptionField;
			string dataProviderParameters = controlInfoNode.DataProviderParameters;
			KBModel model = KBModel;

			StringBuilder sb = new StringBuilder();
			// Only the Attribute, DataProvider and Domain data sources produce output. For any
			// other value nothing is appended, and the method returns an empty string rather than
			// null.
			if (dataSourceControlMethod == ControlDataSourceFrom_Enum.Attribute)
			{
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceAttributes(sb, controlInfoNode.DataSourcePropertyValue, parameterAttribute, parameterAttributeDesc, validValueAttribute, validValueAttributeDesc, readParameterAttribute, orderingAttribute, validValuesDescriptions, isParmRule,
					valuesVariableName, categoryVariableName, valueVariableName, controlName, controlInfoNode.IncludeEmptyItem, controlInfoNode.EmptyItemDescription, controlInfoNode.NewItemDescription);
			}
			else if (dataSourceControlMethod == ControlDataSourceFrom_Enum.DataProvider)
			{
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDataProvider(sb, valuesVariableName, valueVariableName, controlName, dataProvider, dataProviderItem, sourceDPItemVariableName,
					dataProviderValueField, dataProviderDescriptionField, dataProviderCategoryField, dataProviderCategoryDescriptionField, dataProviderParameters, model);
			}
			else if (dataSourceControlMethod == ControlDataSourceFrom_Enum.Domain)
			{
				// The Domain source needs the enumerated domain behind the variable's TypeInfo.
				// When no such domain exists, a WebPanelDesignerException is thrown, so generation
				// fails instead of emitting an empty subroutine.
				if (!EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out Domain domain))
					throw new WebPanelDesignerException("Datasource From = Domain is only available when variable is based on an enumerated domain");

				// Looked up with the "DomainElement" key and passed to the domain helper together
				// with the resolved domain.
				string domainElementVariableName = GetVariableName("DomainElement");
				LanviRaExtendedControlsHelper.GenerateSetValuesSubroutineForDatasourceDomain(sb, valuesVariableName, valueVariableName, controlName, domainElementVariableName, domain, model);
			}

			return sb.ToString();
		}
		#endregion

		#region Internal Methods
		/// <summary>
		/// In case of SDT variable class has to be specified for header cell. Otherwise convertion HtmlThead->Thead will be impossible.
		/// </summary>
		/// <param name="sb"></param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string ctlName = GetControlName("Variable");
			List<string> allClasses;
			string class_Column;
			// When the root form's generator is not Responsive, a fixed HTML class list is used.
			// When it is Responsive, the classes depend on this column's index in the parent grid
			// and on the four ShowIn visibility flags.
			if ((Instance.GetRoot() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
				allClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				allClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnIndex(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			// Each class becomes a quoted literal, and the literals are joined with a quoted
			// space. For example, classes "a" and "b" produce !"a" + !" " + !"b", which is emitted
			// as the right-hand side of the ColumnHeaderClass assignment.
			class_Column = string.Join(" + !\" \" + ", allClasses.Select(v => "!\"" + v + "\"").ToArray());
			sb.AppendLine(ctlName + ".ColumnHeaderClass = " + class_Column);
		}
		/// <summary>
		/// Sets the column classes.
		/// </summary>
		/// <param name="sb">the string builder.</param>
		/// <param name="rowClass">the rowClass used if Conditional styles are not in use.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string ctlName = GetControlName("Variable");
			List<string> allClasses;
			string class_Column;

			// The class list is chosen the same way as for the header, so header and cells share
			// the same responsive or HTML base classes.
			if ((Instance.GetRoot() as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
				allClasses = WebLayoutHelper.GetHTMLColumnClasses(false);
			else
				allClasses = WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().GetColumnIndex(this), false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

			// When at least one conditional class is configured, a Do Case block is emitted with
			// one Case per condition expression. An Otherwise branch holds the default classes.
			// Without conditional classes, a single plain assignment is written.
			if (ConditionalCellClasses?.ConditionalClasses.Any() == true)
			{
				// baseClasses is built before rowClass is appended. As a result, the conditional
				// cases never include rowClass; it appears only in the Otherwise branch.
				string baseClasses = string.Join(" + !\" \" + ", allClasses.Select(v => "!\"" + v + "\"").ToArray());

				sb.AppendLine("Do Case");
				foreach (ConditionalThemeClass conditionalClass in ConditionalCellClasses.ConditionalClasses)
				{
					sb.AppendLine("Case " + conditionalClass.Expression);

					// Each case appends the configured theme class as a StyleClass reference after
					// the base class literals. For example, base "c" with theme class "Warn" gives
					// !"c" + !" " + StyleClass:Warn.
					sb.AppendLine(ctlName + ".ColumnClass = " + baseClasses + " + !\" \" + StyleClass:" + conditionalClass.ThemeClass);
				}

				sb.AppendLine("Otherwise");
				// rowClass is added to the list returned by the layout helper, and only when it is
				// non-empty. For example, base "c" with rowClass "Odd" gives !"c" + !" " + !"Odd".
				if (!string.IsNullOrEmpty(rowClass))
					allClasses.Add(rowClass);
				class_Column = string.Join(" + !\" \" + ", allClasses.Select(v => "!\"" + v + "\"").ToArray());
				sb.AppendLine(ctlName + ".ColumnClass = " + class_Column);
				sb.AppendLine("EndCase");
			}
			else
			{
				// This path builds the same default assignment as the Otherwise branch, but writes
				// it without a surrounding Do Case block.
				if (!string.IsNullOrEmpty(rowClass))
					allClasses.Add(rowClass);
				class_Column = string.Join(" + !\" \" + ", allClasses.Select(v => "!\"" + v + "\"").ToArray());
				sb.AppendLine(ctlName + ".ColumnClass = " + class_Column);
			}
		}

		/// <summary>
		/// Generates the item creation event for LanviRaDynamicComboTools, when adding items is enabled.
		/// </summary>
		/// <returns>LanviRaDynamicComboTools item creation event</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[BaseDesignerNodeMethodImplementer("LanviRaDynamicComboCreateItem")]
		public string GenerateLanviRaDynamicComboCreateItemEvent()
		{
			// Only the dynamic combobox type can generate this event; the toggle type cannot. The
			// event also requires the ControlInfoNode child to exist with EnableAddItem set.
			if (HasDynamicComboboxLanviRaControlType())
			{
				ControlInfoNode controlInfoNode = base.GetChildByType<ControlInfoNode>();
				if (controlInfoNode != null && controlInfoNode.EnableAddItem)
				{
					WebFormNode webformNode = Instance.GetRoot() as WebFormNode;

					StringBuilder sb = new StringBuilder();
					// The modal window settings are read from the root form's properties, and the
					// node's Name is passed along. The new-item action is resolved through
					// Implementor and is passed as null when no action is configured, together
					// with the asynchronous addition flag.
					ConstantsGenerator.FormMethods.GENERATE_ON_NEW_VALUE_SELECTED(sb,
						webformNode.GetValueForProperty<string>("ModalWindowOrigin"),
						Name,
						webformNode.GetValueForProperty<string>("ModalWindow"),
						webformNode.GetValueForProperty<string>("ModalWebComponent"),
						controlInfoNode.NewItemAction?.Implementor(KBModel), controlInfoNode.ItemAdditionAsync);
					return sb.ToString();
				}
			}
			// Null is returned whenever the control type or the EnableAddItem setting rules out
			// item creation.
			return null;
		}
		#endregion
	}
}
