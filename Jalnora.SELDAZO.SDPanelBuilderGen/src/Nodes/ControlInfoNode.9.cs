/*
 * Models a designer node's input-control settings as bag-backed properties and decides, mostly
 * from ControlType, which of them are shown, which values are valid and what defaults are filled
 * in. Each property is stored through GetPropertyValue and SetPropertyValue under its own name.
 * The resolver methods read sibling values from the IPropertyBag they are handed rather than from
 * this node's own properties. Type lookups use the Parent node and expect a VariableNode or
 * AttributeNode, and data provider fields are resolved against the provider's OutputSDT inside
 * FormDesignerPart.Model. SetControlInfoProperties flattens the current values into a string-keyed
 * dictionary, adding a different set of keys for each control type.
 */
using Artech.Architecture.Language.Parser;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.CommandHandlers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.CommandHandlers.Suggest;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{

		/// <summary>
		/// Every visibility case in IsVisibleProperty reads this value, and
		/// SetControlInfoProperties chooses its per-type writer from it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("The desired type of control.")]
		public ControlType_Enum ControlType
		{
			// The nameof key is the same string the resolver switches match on, so storage and the
			// resolvers stay in step if the member is renamed.
			get { return GetPropertyValue<ControlType_Enum>(nameof(ControlType)); }
			set { SetPropertyValue(nameof(ControlType), value); }
		}

		/// <summary>
		/// Shown only for Edit. Any value other than NotPossible makes ItemValues,
		/// SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems, Conditions and
		/// InstantiatedAttributes visible for an Edit, and makes ItemValues required.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Genexus.Common.Properties.ATT.Suggest_Enum.NotPossible)]
		public Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>(nameof(Suggest)); }
			set { SetPropertyValue(nameof(Suggest), value); }
		}

		/// <summary>
		/// Shown only for Edit. The Descriptions value makes ItemValues and ItemDescriptions
		/// visible and required, yet SetDynamicComboBoxControlInfo also writes this value for
		/// dynamic combo boxes.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>(nameof(InputType)); }
			set { SetPropertyValue(nameof(InputType), value); }
		}

		/// <summary>
		/// Shown only for DynamicComboBox. Attributes leads to ItemValues and ItemDescriptions, and
		/// DataProvider swaps them for the DataProvider, Parameters and DataProvider* field
		/// properties.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		public Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>(nameof(DataSourceFrom)); }
			set { SetPropertyValue(nameof(DataSourceFrom), value); }
		}

		/// <summary>
		/// Resolved through KBObjectReferenceToDataProvider; the provider's OutputSDT supplies the
		/// defaults and the validation for DataProviderItemValues and DataProviderItemDescriptions.
		/// </summary>
		[NodePropertyDefinition]
		[Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Genexus.Common.Objects.DataProvider))]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return GetPropertyValue<Architecture.Common.Objects.KBObjectReference>(nameof(DataProvider)); }
			set { SetPropertyValue(nameof(DataProvider), value); }
		}

		/// <summary>
		/// Visible only for a DynamicComboBox fed by a DataProvider; its Data text is written under
		/// the DataProviderParameters key.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public Genexus.Common.CustomTypes.ObjectParametersType Parameters
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ObjectParametersType>(nameof(Parameters)); }
			set { SetPropertyValue(nameof(Parameters), value); }
		}

		/// <summary>
		/// The OnParentChange default is computed in GetDefaultValue from the parent VariableNode,
		/// when that variable is based on an attribute.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public Common.Types.BasedOnReference ItemValues
		{
			get { return GetPropertyValue<Common.Types.BasedOnReference>(nameof(ItemValues)); }
			set { SetPropertyValue(nameof(ItemValues), value); }
		}

		/// <summary>
		/// Visible and required for an Edit whose InputType is Descriptions, or for a
		/// DynamicComboBox not fed by a DataProvider.
		/// </summary>
		[NodePropertyDefinition]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public Common.Types.BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<Common.Types.BasedOnReference>(nameof(ItemDescriptions)); }
			set { SetPropertyValue(nameof(ItemDescriptions), value); }
		}

		/// <summary>
		/// Holds the name of an OutputSDT leaf item; the default is the first leaf whose type
		/// matches the parent's data type.
		/// </summary>
		[NodePropertyDefinition]
		[Description(nameof(ItemValues))]
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>(nameof(DataProviderItemValues)); }
			set { SetPropertyValue(nameof(DataProviderItemValues), value); }
		}

		/// <summary>
		/// Defaults to the first CHARACTER leaf of the provider's OutputSDT. Validation checks only
		/// that the name exists in the SDT root.
		/// </summary>
		[NodePropertyDefinition]
		[Description(nameof(ItemDescriptions))]
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>(nameof(DataProviderItemDescriptions)); }
			set { SetPropertyValue(nameof(DataProviderItemDescriptions), value); }
		}

		/// <summary>
		/// Visible for every DynamicComboBox, and for an Edit only when Suggest is not NotPossible.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>(nameof(SortDescriptions)); }
			set { SetPropertyValue(nameof(SortDescriptions), value); }
		}

		/// <summary>
		/// Shown only for an Edit with suggest, but SetDynamicComboBoxControlInfo still writes it
		/// as an int.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.FilterOperator_Enum>(nameof(FilterOperator)); }
			set { SetPropertyValue(nameof(FilterOperator), value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>(nameof(CaseSensitive)); }
			set { SetPropertyValue(nameof(CaseSensitive), value); }
		}

		/// <summary>
		/// Written under the MaxItems key, and only for Edit controls.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>(nameof(SuggestMaxItems)); }
			set { SetPropertyValue(nameof(SuggestMaxItems), value); }
		}

		/// <summary>
		/// Visible for DynamicComboBox, ComboBox and RadioButton, the same three control types
		/// whose writers emit AddEmptyItem.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>(nameof(EmptyItem)); }
			set { SetPropertyValue(nameof(EmptyItem), value); }
		}

		/// <summary>
		/// Its OnParentChange default depends on whether the parent is a FilterNode, and it is
		/// visible only while EmptyItem is true.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>(nameof(EmptyItemText)); }
			set { SetPropertyValue(nameof(EmptyItemText), value); }
		}




		/// <summary>
		/// Visible for CheckBox and RadioButton, though the ComboBox writer also emits it whenever
		/// it is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>(nameof(ControlTitle)); }
			set { SetPropertyValue(nameof(ControlTitle), value); }
		}

		/// <summary>
		/// For a CheckBox, IsValid rejects null or empty text here and in UncheckValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>(nameof(CheckedValue)); }
			set { SetPropertyValue(nameof(CheckedValue), value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>(nameof(UncheckValue)); }
			set { SetPropertyValue(nameof(UncheckValue), value); }
		}

		/// <summary>
		/// Written as its int value under ControlDirection, for radio buttons only.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Genexus.Common.Properties.ATT.RadioDirection_Enum>(nameof(RadioDirection)); }
			set { SetPropertyValue(nameof(RadioDirection), value); }
		}


		/// <summary>
		/// Visible for DynamicComboBox, and for an Edit with suggest or with InputType
		/// Descriptions.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Genexus.Common.CustomTypes.ConditionType Conditions
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ConditionType>(nameof(Conditions)); }
			set { SetPropertyValue(nameof(Conditions), value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.ParseAttributesList>(nameof(InstantiatedAttributes)); }
			set { SetPropertyValue(nameof(InstantiatedAttributes), value); }
		}

		/// <summary>
		/// Visible for ComboBox and RadioButton; written as the string produced by its
		/// TypeDescriptor converter.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Genexus.Common.CustomTypes.CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<Genexus.Common.CustomTypes.CT_GXTXVAL_type>(nameof(Values)); }
			set { SetPropertyValue(nameof(Values), value); }
		}


		/// <summary>
		/// Called for the properties tagged with BaseDesignerNodeDefaultValueResolver. Each handled
		/// case sets value and returns true, and any other name throws, so a newly tagged property
		/// needs a case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case nameof(ItemValues):
					// Only a VariableNode parent can supply a default; an attribute parent, or a
					// variable based on something else, falls through to null.
					if (Parent is VariableNode)
					{
						VariableNode parentAsVariableNode = Parent as VariableNode;

						if (parentAsVariableNode.BasedOn != null)
						{
							// Copies only the ObjKey, so the new reference points at the same
							// attribute the variable is based on.
							if (parentAsVariableNode.BasedOn.BasedOn == K2B.Common.Types.BasedOnType.Attribute)
							{
								value = new K2B.Common.Types.BasedOnReference(parentAsVariableNode.BasedOn.ObjKey);
								return true;
							}
						}
					}

					value = null;
					break;

				case nameof(EmptyItemText):
					// A control under a FilterNode gets GX_AllItems; any other parent gets
					// GX_EmptyItemText.
					if (Parent is FilterNode)
						value = "GX_AllItems";
					else
						value = "GX_EmptyItemText";
					break;

				case nameof(DataProviderItemValues):
					// The provider is read from the bag passed in, so the default follows the
					// DataProvider value currently in the bag.
					var dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>(nameof(DataProvider)));

					value = null;
					// With no provider the answer is still true, with a null value.
					if (null == dataProvider)
						return true;

					// Example: a parent attribute of a numeric type yields the name of the first
					// numeric leaf in the OutputSDT. GetDataType throws for parents that are
					// neither attribute nor variable nodes.
					eDBType type = GetDataType(Parent);
					value = GetFirstSDTItemByType(dataProvider, type);
					break;

				case nameof(DataProviderItemDescriptions):
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>(nameof(DataProvider)));

					value = null;
					// Tratar de tomar el primer elemento del SDT de salida del DataProvider
					if (null != dataProvider)
						value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					break;

				// Reaching here means a property carries the default-value attribute but has no
				// case above.
				default:
					throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
			}

			return true;
		}

		/// <summary>
		/// Decides from the bag's current values whether a property is shown in the designer. Every
		/// case reads ControlType first, and an unlisted name throws rather than defaulting to
		/// visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ControlType_Enum controlType;
			Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				case nameof(Suggest):
				case nameof(InputType):
					return propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) == ControlType_Enum.Edit;

				case nameof(DataSourceFrom):
					return propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) == ControlType_Enum.DynamicComboBox;

				case nameof(DataProvider):
				case nameof(Parameters):
				case nameof(DataProviderItemValues):
				case nameof(DataProviderItemDescriptions):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>(nameof(DataSourceFrom));
					// A data-provider field is visible only for a DynamicComboBox whose
					// DataSourceFrom is DataProvider; a plain ComboBox with that source still
					// hides it.
					if (controlType != ControlType_Enum.DynamicComboBox)
						return false;

					return dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;

				case nameof(ItemValues):
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>(nameof(DataSourceFrom));
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					// For an Edit, suggest alone is enough; otherwise InputType must be
					// Descriptions. Example: Edit, Suggest NotPossible, InputType Descriptions
					// gives true.
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>(nameof(Suggest)) != Genexus.Common.Properties.ATT.Suggest_Enum.NotPossible)
							return true;

						return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>(nameof(InputType)) == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
					}

					// The attribute pair and the data-provider fields are mutually exclusive for a
					// dynamic combo box: switching DataSourceFrom to DataProvider hides this one
					// and shows DataProviderItemValues.
					if (controlType == ControlType_Enum.DynamicComboBox)
						return dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;

					return false;

				case nameof(ItemDescriptions):
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>(nameof(DataSourceFrom));
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					if (controlType == ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>(nameof(InputType)) == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;

					if (controlType == ControlType_Enum.DynamicComboBox)
						return dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;

					return false;

				case nameof(SortDescriptions):
					// Dynamic combo boxes always show the sort option; for any other type only an
					// Edit with suggest does.
					if (propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) == ControlType_Enum.DynamicComboBox)
						return true;
					if (propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) != ControlType_Enum.Edit)
						return false;

					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>(nameof(Suggest)) != Genexus.Common.Properties.ATT.Suggest_Enum.NotPossible;

				case nameof(FilterOperator):
				case nameof(CaseSensitive):
				case nameof(SuggestMaxItems):
					if (propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) != ControlType_Enum.Edit)
						return false;

					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>(nameof(Suggest)) != Genexus.Common.Properties.ATT.Suggest_Enum.NotPossible;

				case nameof(EmptyItem):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;

				case nameof(EmptyItemText):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					// EmptyItem is checked before the control type, so the text is hidden whenever
					// the flag is off, whatever the type.
					if (!propertyBag.GetPropertyValue<bool>(nameof(EmptyItem)))
						return false;

					return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;

				case nameof(ControlTitle):
					if (propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) == ControlType_Enum.CheckBox)
						return true;

					return propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) == ControlType_Enum.RadioButton;

				case nameof(CheckedValue):
				case nameof(UncheckValue):
					return propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) == ControlType_Enum.CheckBox;

				case nameof(RadioDirection):
					return propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType)) == ControlType_Enum.RadioButton;

				case nameof(Conditions):
				case nameof(InstantiatedAttributes):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					// Conditions and InstantiatedAttributes follow the ItemValues rule for Edit,
					// but stay visible for a DynamicComboBox whatever DataSourceFrom says.
					if (controlType == ControlType_Enum.DynamicComboBox)
						return true;
					if (controlType != ControlType_Enum.Edit)
						return false;
					if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>(nameof(Suggest)) != Genexus.Common.Properties.ATT.Suggest_Enum.NotPossible)
						return true;

					return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>(nameof(InputType)) == Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;

				case nameof(Values):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton;
			}

			// Only names not matched by any case reach this throw.
			throw new SDPanelDesignerException(String.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		/// <summary>
		/// Returns true for a null provider, so a missing provider never makes a field invalid.
		/// Callers have already returned on a null value, which keeps value.ToString() from being
		/// reached with null.
		/// </summary>
		bool SDTDataProviderContainsItem(Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (null == dataProvider)
				return true;

			// Looks only at the root of the output SDT, by the value's string form.
			return (dataProvider.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.SDT)
				.SDTStructure
				.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Called for properties tagged with BaseDesignerNodeValidResolver. The rules mirror
		/// IsVisibleProperty: a value is required only where the property is visible, and hidden
		/// properties always pass.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case nameof(ItemValues):
					var controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					var dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>(nameof(DataSourceFrom));
					// Example: for an Edit with suggest, a null ItemValues is invalid whatever
					// InputType is; without suggest it is invalid only when InputType is
					// Descriptions.
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>(nameof(Suggest)) != Genexus.Common.Properties.ATT.Suggest_Enum.NotPossible)
							return value != null;
						if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>(nameof(InputType)) != Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
							return true;

						return value != null;
					}
					// Every control type other than Edit and DynamicComboBox accepts anything,
					// including null.
					if (controlType != ControlType_Enum.DynamicComboBox)
						return true;
					if (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
						return true;

					return value != null;

				case nameof(ItemDescriptions):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>(nameof(DataSourceFrom));
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.InputType_Enum>(nameof(InputType)) != Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
							return true;

						return value != null;
					}
					if (controlType != ControlType_Enum.DynamicComboBox)
						return true;
					if (dataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
						return true;

					return value != null;

				case nameof(CheckedValue):
				case nameof(UncheckValue):
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>(nameof(ControlType));
					// The check values are required only for a CheckBox; `value as string` turns a
					// non-string into null, which also fails.
					if (controlType != ControlType_Enum.CheckBox)
						return true;

					return !String.IsNullOrEmpty(value as string);

				case nameof(DataProviderItemValues):
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>(nameof(DataSourceFrom));
					if (dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
						return true;
					// A blank field is accepted; only a named field must exist in the provider's
					// SDT.
					if (value == null)
						return true;

					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>(nameof(DataProvider))), value, false);

				case nameof(DataProviderItemDescriptions):
					dataSourceFrom = propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.DataSourceFrom_Enum>(nameof(DataSourceFrom));
					if (dataSourceFrom != Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
						return true;
					if (value == null)
						return true;

					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>(nameof(DataProvider))), value, true);


			}

			// Any tagged property without a case here makes validation throw.
			throw new SDPanelDesignerException(String.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}






		/// <summary>
		/// Returns null both for a null reference and for an object that is not a DataProvider, so
		/// callers need only one null check.
		/// </summary>
		Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Architecture.Common.Objects.KBObjectReference objectReference)
		{
			if (null == objectReference)
				return null;

			return objectReference.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.DataProvider;
		}

		/// <summary>
		/// Scans the output SDT root in the order GetItems returns its entries and returns the
		/// first match's name, or null when none matches.
		/// </summary>
		private object GetFirstSDTItemByType(Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
		{
			foreach (var item in (dataProvider.GetPropertyValue<Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				// Non-leaf entries are skipped even when their type matches.
				if (item.IsLeafItem && item.Type == type)
					return item.Name;
			}

			return null;
		}

		/// <summary>
		/// Reads the type of the attribute or variable behind node; any other node type throws
		/// instead of returning a fallback.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			eDBType type;

			if (node is AttributeNode)
			{
				// No importa el formulario padre de la ControlInfo, el tipo siempre se recupera de un atributo base
				type = ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				// The variable's BasedOn reference must resolve to an object implementing
				// ITypedObject for the cast to yield a type.
				type = ((node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model) as ITypedObject).Type;
			}
			else
				throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);

			return type;
		}

		/// <summary>
		/// Builds the flat key/value set for this control. Dictionary.Add throws on a repeated key,
		/// so the per-type writers must not add ControlType or repeat one of their own keys.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			// A ControlType value outside the five handled ones adds a null entry and no
			// type-specific keys.
			properties.Add(nameof(ControlType), GetControlTypeValue(ControlType));
			switch (ControlType)
			{
				case ControlType_Enum.Edit:
					SetEditControlInfo(ref properties);
					break;
				case ControlType_Enum.CheckBox:
					SetCheckBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.ComboBox:
					SetComboBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.DynamicComboBox:
					SetDynamicComboBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.RadioButton:
					SetRadioButtonControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// Maps the enum to its display text, returning null for any value not listed.
		/// </summary>
		private string GetControlTypeValue(ControlType_Enum controlType_Enum)
		{
			switch(controlType_Enum)
			{
				case ControlType_Enum.CheckBox:
					return "Check Box";

				case ControlType_Enum.ComboBox:
					return "Combo Box";

				case ControlType_Enum.DynamicComboBox:
					return "Dynamic Combo Box";

				case ControlType_Enum.Edit:
					return "Edit";

				case ControlType_Enum.RadioButton:
					return "Radio Button";
			}

			return null;
		}

		/// <summary>
		/// InputType and DataSourceFrom are written even though the designer hides InputType for
		/// this control type.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add(nameof(InputType), (int)InputType);

			// Only the two known sources are written; any other value omits the DataSourceFrom
			// key.
			if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			// Unlike ControlItemDescription just below, the item values key is written without
			// checking that the reference is based on an attribute.
			if (ItemValues != null)
				properties.Add("ControlItemValues", Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == K2B.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			// FilterOperator, ControlSortDescription, AddEmptyItem and EmptyItemText are added
			// unconditionally here, so EmptyItemText is written even when EmptyItem is false.
			properties.Add(nameof(FilterOperator), (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Writes the static combo box keys; EmptyItemText is added only when EmptyItem is true.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			// The converter for the Values type decides the text written under ControlValues.
			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Both check values are added even when null or empty; IsValid is what reports empty ones.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		/// <summary>
		/// Writes the radio button keys: the same title, values and empty-item handling as the
		/// combo box, plus ControlDirection.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));

			properties.Add("ControlDirection", (int)RadioDirection);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}


		/// <summary>
		/// Writes the Edit keys. Suggest is written under EditAutocomplete, and MaxItems, sort and
		/// case sensitivity are added whether or not suggest is on.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);

			properties.Add("InputType", (int)InputType);

			// References based on anything other than an attribute are left out, since only an
			// attribute name is written.
			if (ItemValues != null && ItemValues.BasedOn == K2B.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemValues", Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null && ItemDescriptions.BasedOn == K2B.Common.Types.BasedOnType.Attribute)
				properties.Add("ControlItemDescription", Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			if (Conditions != null)
			{
				// Whitespace-only conditions count as empty, so ControlWhere is omitted rather
				// than written blank.
				if (!String.IsNullOrEmpty(Conditions.Data.Trim()))
					properties.Add("ControlWhere", Conditions.Data);
			}

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);

			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}


		/// <summary>
		/// Gives the type source for this control from its parent. A variable parent resolves its
		/// BasedOn key, an attribute parent resolves its attribute reference, and either returns
		/// null when that reference is missing.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				if ((Parent as VariableNode).BasedOn == null)
					return null;

				// A BasedOn key pointing to an object that is not an ITypedObject also yields null
				// through the cast.
				return (Architecture.Common.Objects.KBObject.Get(FormDesignerPart.Model, (Parent as VariableNode).BasedOn.ObjKey) as ITypedObject);
			}

			if (Parent is AttributeNode)
			{
				if ((Parent as AttributeNode).Attribute == null)
					return null;

				return ((Parent as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject);
			}

			// Any parent other than a variable or attribute node is treated as an error.
			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
