/*
 * Describes a designer node that stands for an SDT-typed variable on a web panel and generates its
 * code. The class attributes declare the controls, hidden variables and dynamic-combo methods the
 * node owns, each named from a template that embeds the node's InternalName. During generation the
 * interface members hand most of the work to shared helpers. These cover data bindings, variable
 * definition, control properties, grid settings and conditional column classes. For dynamic
 * combos, GenerateMethod and GetDefinedVariables both branch on IsOnlyCatDynamicCombo, so the
 * variables a node declares line up with the methods it emits.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts.ATT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.AuxiliaryClasses;
using Jalnora.SELDAZO.Common.Utils;
using Jalnora.Genexus.Common.Properties.PropertiesWithCollections;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// The Variable control template "SDTVar_{InternalName}" is the same name that
	// GetDefinedVariables passes as the control of the dynamic-combo value variable. The
	// "_DynamicComboValues" and "_DynamicComboValue" variable templates likewise match the names
	// that method builds.
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "RunTimeSelector_TextBlock_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "{InternalName}_var_RightText", true)]
	[ControlDef("TableContainer", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("Label", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "TextBlock_var_{InternalName}", true)]
	[ControlDef("Variable", ControlType_Enum.FieldWrapper, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]

	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.No, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.No, "GridKey_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.No, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.No, "S_{InternalName}", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.No, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.No, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.No, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.No, "{InternalName}_DynamicComboCategoryValue", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Function, MethodVisibilityType_Enum.No, "&{InternalName}.CreateItem", true)]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subrutine, MethodVisibilityType_Enum.No, "'{InternalName}_SetValues'", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IVariablesGenerator, IGridSDTVariableNode, IGridItem, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator
	{

		#region Private Methods

		/// <summary>
		/// Checks if the node has a data provider.
		/// </summary>
		private bool HasDataProvider()
		{
			return this.DataProvider != null;
		}

		/// <summary>
		/// Checks if the variableSDT has a Collection Level
		/// </summary>
		private bool HasCollectionAreaLevel
		{
			get
			{
				// Stays false unless there is a data provider, its SDT can be found, and one of
				// the SDT root's levels matches this node by name and is a non-root collection.
				bool bCollectionElement = false;
				if (this.DataProvider != null)
				{
					// The KB model is taken from the data provider's own KB object, not from this
					// node's Model, and the SDT is then looked up there by the provider's fully
					// qualified name.
					KBModel model = this.DataProvider.GetKBObject(this.Model).Model;
					SDT sdt = SDT.Get(model, this.DataProvider.FullyQualifiedName);
					if (sdt != null)
					{
						// Names are compared after lower-casing both sides, so a node named
						// "Items" matches a level named "items". Only the first matching level is
						// used.
						var level = sdt.SDTStructure.Root.Levels
							.Where(it => it.Name.ToLowerInvariant() == this.InternalName.ToLowerInvariant())
							.FirstOrDefault();
						if (level != null)
						{
							bool isCollection = level.IsCollection;
							// A collection level whose CollectionItemName is the empty string
							// counts as a root collection and is excluded, so only collection
							// levels with a non-empty item name set the result.
							bool isRootCollection = level.CollectionItemName == "";
							if (isCollection && !isRootCollection)
							{
								bCollectionElement = true;
							}

						}
					}
				}
				return bCollectionElement;
			}
		}
		#endregion

		#region IWebFormGenerator Members

		void IWebFormGenerator.OnGenerateControl(Object Context)
		{
			// Bindings and the variable definition are produced here only for nodes that are not
			// GxPlanned. For GxPlanned nodes, IVariablesGenerator.Generate defines the variable at
			// the SDT/BC level instead.
			if (!CommonHelpers.IsGxPlanned(Model, this))
			{
				DataBindingGeneratorHelpers.GenerateDataBindings_ValueStore(Context, this, this.Form.GetFormPart(typeof(WebFormDataBindingsPart)) as WebFormDataBindingsPart);
				CommonHelpers.DefineVariableOnSDTOrBC(this, this.DataProviderName);
			}
		}

		void IWebFormGenerator.OnGenerateControlDef(Object ContextObj)
		{
			Context ctx = ContextObj as Context;

			ControlGenerationHelper.GenerateEnableControl(ContextObj, this);
			ControlGenerationHelper.GenerateSetHoverPropertiesToControl(ContextObj, this);

			IComplexTableColumn complexTableColumn = this as IComplexTableColumn;
			if (complexTableColumn != null)
				complexTableColumn.GenerateCommonColumnCode(Context.Get<ControlColumnPart>(ContextObj));

			ControlGenerationHelper.GenerateInputTypeForSDT(ContextObj, this);

			// The custom property must equal the exact string "True"; any other casing or value
			// skips this call.
			if (this.X().GetCustomProperty(SELDAZOControlProperties.USE_CODE_PARSER) == "True")
				ControlGenerationHelper.GenerateEnableControl(ContextObj, this);

			// Timestamp attributes get an explicit Enabled = False unless UseCombined_Timestamp is
			// set.
			if (!UseCombined_Timestamp && ControlGenerationHelper.IsTimestampAttribute(this))
			{
				var part = Context.Get<WebLayoutControlPropertiesPartBase>(ctx);
				part.AddAndParse("Enabled", "False");
			}

			ControlGenerationHelper.GenerateHTMLAttributes(this, ContextObj);
			ControlGenerationHelper.GenerateToolTip(ctx);
			ControlGenerationHelper.GenerateHintID(ctx);

			// The two paths are exclusive. Either the theme class property is generated, or only
			// white-listed properties are written to the control properties part.
			if (!this.IncludeOnlyWhiteListedProperties)
			{
				CommonHelpers.GenerateControlThemeClassProperty(Context.Get<WebLayoutControlPropertiesPartBase>(ContextObj), this);
			}
			else
			{
				CommonHelpers.GenerateControlWhiteListedProperties(Context.Get<WebLayoutControlPropertiesPartBase>(ContextObj), this);
			}
		}

		void IWebFormGenerator.DefineVariableGenerationEvent(object Context)
		{
			ControlGenerationHelper.OfferControlProperties(Context, this);
		}

		#endregion

		#region IAbstractWebFormGenerator

		// Returns no constant name, so the node exposes no pattern property constant.
		public string GetPatternPropertyConstantName()
		{
			return "";
		}

		// This node never reports conditions.
		public bool HasConditions()
		{
			return false;
		}

		void IAbstractWebFormGenerator.GenerateVariableReference(object Context)
		{
			ControlGenerationHelper.GenerateDataBindingFromVariable(Context, this);
		}

		void IAbstractWebFormGenerator.GenerateControlReference(object Context)
		{
			ControlGenerationHelper.GenerateDataBindingFromControl(Context, this);
		}

		/// <summary>
		/// Setup the grid settings for the gridkeysdtvariable
		/// </summary>
		public void OnGenerateControlGridKeyDef(object Context)
		{
			LanviRaGridSettingsHelper.Instance.SetControlGridSettings(Context, this);
		}

		/// <summary>
		/// Gets the InternalName or ShortDescription of the collection item on which apply the code operation.
		/// </summary>
		/// <returns>a string with the name</returns>
		public string GetGridItemInternalName()
		{
			return LanviRaGridSettingsHelper.EmptyGridItemValue;
		}
		#endregion

		#region INodeIsVisibleProperty Members

		public bool IsVisibleOrDefault
		{
			get
			{
				// A null IsVisible means the property was not set, and the node is then treated as
				// visible.
				return this.IsVisible ?? true;
			}
		}

		string INodeIsVisibleProperty.OnGetIsVisibleProviderName()
		{
			return "SDTVarIsVisibleType";
		}

		#endregion

		#region INodeGetDefaultValue Members

		string INodeGetDefaultValue.OnGetDefaultValue()
		{
			return Constants.IS_VISIBLE_DEFAULT_VALUE;
		}

		#endregion

		#region IVariablesGenerator Members

		void IVariablesGenerator.Generate(object Context)
		{
			ControlGenerationHelper.OfferVariableInfo(Context, this, false, false, false);

			// Pairs with OnGenerateControl. GxPlanned nodes have their variable defined here at
			// the level named by InternalName within the data provider.
			if (CommonHelpers.IsGxPlanned(Model, this))
			{
				CommonHelpers.DefineVariableOnSDTOrBCLevel(this, this.DataProviderName, this.InternalName);
			}
		}

		void IVariablesGenerator.GenerateInnerGridVariable(object ContextObj)
		{
			var variablesPart = Context.Get<ControlVariablesPart>(ContextObj);

			// Generation of the inner grid variable is skipped when the context carries no
			// variables part.
			if (variablesPart == null)
				return;

			// Registers the grid-key SDT variable for this node with the grid-key suffix. The
			// variable includes the collection name, is not marked as filtered and stays hidden.
			variablesPart.AddGridVariable(new VariableInfoSDT(this, ControlVariablesPart.GRID_GRIDKEYSDT_SUFFIX, this.InternalName, includeCollectionName: true, beingFiltered: false, variableVisibilityType: VariableVisibilityType_Enum.No)); ;
		}

		#endregion

		#region IGridItem Members

		string IGridItem.GridControl
		{
			get { return this.GridControl; }
		}
		#endregion

		#region IGetAvailableConditionalColumnClasses Members
		IEnumerable<string> IGetAvailableConditionalColumnClasses.GetSpecificColumnClasses()
		{
			List<string> lstSpecificColumnClass = new List<string>();
			// The list starts empty and is filled only by the conditional column settings
			// according to this node's Type. It may therefore come back empty.
			ConditionalColumnSettings.Current.AddSpecificDataType(lstSpecificColumnClass, this.Type);
			return lstSpecificColumnClass;
		}

		IEnumerable<string> IGetAvailableConditionalColumnClasses.GetSpecificColumnFormats()
		{
			List<string> lstSpecificColumnFormat = new List<string>();
			// Format types are gathered the same way as the column classes, keyed on this node's
			// Type.
			ConditionalColumnSettings.Current.AddSpecificFormatTypes(lstSpecificColumnFormat, this.Type);
			return lstSpecificColumnFormat;
		}

		#endregion

		#region ICustomizableColumn members

		IGridItem ICustomizableColumn.OnCreateCustomizableGridColumn()
		{
			// The new column is placed after every existing projection column. For example, a
			// projection with 3 columns gives ColumnOrder 4. With no grid projection the order is
			// 1.
			int iColumnOrder = 1;
			GridProjection gp = this.GridProjection;
			if (gp != null)
				iColumnOrder = gp.Columns.Count() + 1;

			this.ColumnOrder = iColumnOrder;
			// Returns this node itself as the grid item after updating its ColumnOrder.
			return this;
		}

		IEnumerable<PropertyDescriptorKey> ICustomizableColumn.OnGetForbiddenProperties()
		{
			// Picture and image column properties cannot be customized for this column.
			return new List<PropertyDescriptorKey> { PropertyDescriptorKeys.Grid.Columns.DataTypesResultsInColumns.PICTURE, PropertyDescriptorKeys.Grid.Columns.DataTypesResultsInColumns.IMAGE };
		}

		#endregion

		#region IMethodsGenerator Members

		void IMethodsGenerator.GenerateMethod(object sender, GeneratorEventArgs args)
		{
			// Nodes that are not dynamic combos add no methods.
			if (CommonHelpers.IsDynamicCombo(this))
			{
				if (DynamicComboGenerationHelper.IsOnlyCatDynamicCombo(this))
				{
					// The category-only method is looked up by a name built from DynamicComboType.
					// It is created and added only when that lookup finds nothing, and its Owner
					// is the InternalName of the node that created it.
					GenerationMethod gmDynamicComboCommon = Context.Get<GenerationMethod>("GenerateDynamicComboCreateItem_" + this.DynamicComboType);
					if (gmDynamicComboCommon == null)
					{
						gmDynamicComboCommon = DynamicComboGenerationHelper.GenerateDynamicComboCategoryMethod();
						gmDynamicComboCommon.Name = "GenerateDynamicComboCreateItem_" + this.DynamicComboType;
						gmDynamicComboCommon.Owner = this.InternalName;
						args.Methods.Add(gmDynamicComboCommon);
					}

				}
				else
				{
					// A full dynamic combo gets its own CreateItem and SetValues methods, both
					// owned by this node and added to args.Methods in that order.
					GenerationMethod gmDynamicComboCreateItem = DynamicComboGenerationHelper.GenerateDynamicComboCreateItem(this);
					gmDynamicComboCreateItem.Owner = this.InternalName;
					args.Methods.Add(gmDynamicComboCreateItem);

					GenerationMethod gmDynamicComboSetValues = DynamicComboGenerationHelper.GenerateDynamicComboSetValues(this);
					gmDynamicComboSetValues.Owner = this.InternalName;
					args.Methods.Add(gmDynamicComboSetValues);
				}
			}
		}

		#endregion

		#region GetDefinedVariables

		public IEnumerable<FormVariable> GetDefinedVariables()
		{
			// Computed once and reused for both checks, so at most one of the two variables is
			// yielded. The first branch does not test IsDynamicCombo.
			bool isCatAndText = DynamicComboGenerationHelper.IsOnlyCatDynamicCombo(this);

			if (isCatAndText)
			{
				// The category-only case declares a GX_Data_Values base collection typed by
				// DynamicComboType, with no owning node passed.
				var values = new FormVariable(null,
											$"{this.InternalName}_DynamicComboValues",
											"GX_Data_Values",
											TableDataType.GXBaseCollection,
											this.DynamicComboType);

				yield return values;
			}

			if (CommonHelpers.IsDynamicCombo(this) && !isCatAndText)
			{
				// The item type name is built from this node's Type. For example, Type "Country"
				// gives "GeneXus.Utils.SdtDynamicCombos.CountryDynamicCombosItem". The level is
				// DynamicComboType plus "_DynamicCombos", and the variable is tied to the
				// "SDTVar_" control of this node.
				var value = new FormVariable(null,
								$"{this.InternalName}_DynamicComboValue",
								"GeneXus.Utils.SdtDynamicCombos." + this.Type + "DynamicCombosItem",
								TableDataType.Level,
								this.DynamicComboType + "_DynamicCombos",
								CommonHelpers.GetWebPanelAttControlType(this),
								"SDTVar_" + this.InternalName);

				// The variable is given the 'Dynamic_Combos' qualifier before it is yielded.
				value.Qualifier = "'Dynamic_Combos'";
				yield return value;
			}
		}
		#endregion
	}
}
