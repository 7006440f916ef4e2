/*
 * Holds the settings of one form control and answers the designer's visibility, validity and
 * default-value questions about them. Every property is stored through
 * GetPropertyValue/SetPropertyValue, and the three resolver methods read sibling values from the
 * IPropertyBag they are handed, so answers follow the values being edited.
 * SetControlInfoProperties flattens the current values into an output dictionary, choosing a
 * writer by ControlType. Data-provider helpers resolve references against FormDesignerPart.Model
 * and inspect the root level of the provider's output SDT. A resolver asked about a property name
 * it has no case for throws SDPanelDesignerException.
 */
using System;
using System.Collections.Generic;
using ComponentModel = System.ComponentModel;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue
		, IGetTypedObject
	{
		#region Properties
		#region Common
		/// <summary>
		/// ControlType is read by almost every visibility, validity and default resolver below and
		/// selects the writer in SetControlInfoProperties, so changing it changes which other
		/// properties matter.
		/// </summary>
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition()]
		[ComponentModel.Description("")]
		public ControlType_Enum ControlType
		{
			get { return this.GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ComponentModel.DefaultValue(Suggest_Enum.Manual)]
		public Suggest_Enum Suggest
		{
			get { return this.GetPropertyValue<Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public InputType_Enum InputType
		{
			get { return this.GetPropertyValue<InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ComponentModel.DefaultValue(DataSourceFrom_Enum.Attribute)]
		public DataSourceFrom_Enum DataSourceFrom
		{
			get { return this.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			get { return this.GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get { return this.GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from the "ItemValues" case of GetDefaultValue, which fills it only
		/// under a variable based on a custom type.
		/// </summary>
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemValues
		{
			get { return this.GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public BasedOnReference ItemDescriptions
		{
			get { return this.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Its default is the name of the first leaf item of the data provider's output SDT whose
		/// type matches the parent attribute or variable, and IsValid requires the chosen name to
		/// exist on that SDT's root.
		/// </summary>
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[ComponentModel.Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			get { return this.GetPropertyValue<string>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Its default is the name of the first character-typed leaf item of the data provider's
		/// output SDT.
		/// </summary>
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[ComponentModel.Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			get { return this.GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}
		#endregion

		#region Dynamic
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[ComponentModel.DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get { return this.GetPropertyValue<bool>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}
		#endregion

		#region Edit
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public FilterOperator_Enum FilterOperator
		{
			get { return this.GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return this.GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[ComponentModel.DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return this.GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}
		#endregion

		#region DynamicCombo
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ComponentModel.DefaultValue(false)]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return this.GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Its default depends on the parent: "GX_AllItems" under a FilterNode, "GX_EmptyItemText"
		/// under any other parent.
		/// </summary>
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return this.GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}
		#endregion

		#region ComboBox
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return this.GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}
		#endregion

		#region CheckBox
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return this.GetPropertyValue<string>("CheckedValue"); }
			set 
			{
				this.SetPropertyValue("CheckedValue", value); 
			}
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return this.GetPropertyValue<string>("UncheckValue"); }
			set 
			{ 
				this.SetPropertyValue("UncheckValue", value); 
			}
		}
		#endregion

		#region RadioButton
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[ComponentModel.DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Botom_Right)]
		public RadioDirection_Enum RadioDirection
		{
			get { return this.GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}
		#endregion
		#endregion

		#region Type Editors
		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions
		{
			get { return this.GetPropertyValue<ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[ComponentModel.Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return this.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}

		[ComponentModel.Category("Control Info")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get { return this.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}
		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns true on every path that does not throw, so a null value is a real default, not a
		/// failure. Provider-based defaults read DataProvider from the bag passed in, not from this
		/// node, so they follow a provider the user is still choosing.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			switch (propertyName)
			{
				// Example: under a FilterNode the default is "GX_AllItems", and under an
				// AttributeNode it is "GX_EmptyItemText".
				case "EmptyItemText":
					if (!(this.Parent is FilterNode))
					{
						value = "GX_EmptyItemText";
					}
					else
					{
						value = "GX_AllItems";
					}
					break;
				case "DataProviderItemValues":
					// The bag's DataProvider may be null or may not name a DataProvider; either
					// case gives null here and a null default below.
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;

					if (dataProvider == null)
					{
						return true;
					}
					// GetDataType throws when the parent is neither an AttributeNode nor a
					// VariableNode, so this default needs one of those two parents.
					value = GetFirstSDTItemByType(dataProvider, this.GetDataType(this.Parent as BaseDesignerNode));
					break;

				case "DataProviderItemDescriptions":
					dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;

					if (dataProvider == null)
					{
						return true;
					}
					// Descriptions always look for a character item, whatever the parent's type.
					value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
					break;
				case "ItemValues":
					// Only a variable based on a custom type gets a default reference, built from
					// that type's key; any other parent or basis leaves ItemValues null.
					if (this.Parent is VariableNode)
					{
						var parentVariable = this.Parent as VariableNode;

						if (parentVariable.BasedOn != null && parentVariable.BasedOn.BasedOn == BasedOnType.CustomType)
						{
							value = new BasedOnReference(parentVariable.BasedOn.ObjKey);
							return true;
						}
					}

					value = null;
					break;

				default:
					// A property that carries a default-value resolver attribute but has no case
					// here fails at once with its name and this node's path.
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return true;
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Each case reads ControlType and its siblings from the bag passed in, so visibility
		/// follows values that are not yet committed. These rules are mirrored by IsValid, which
		/// only insists on a value where the property is shown.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			DataSourceFrom_Enum dataSourceFrom;
			ControlType_Enum type;
			switch (propertyName)
			{
				#region Dynamic
				case "SortDescriptions":
					// Example: DynamicComboBox shows SortDescriptions whatever Suggest holds; Edit
					// shows it only when Suggest is not Manual; CheckBox never shows it.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox ||
						(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
						propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Manual);
				#endregion

				#region Edit
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					// The uint casts compare the same underlying values as a plain enum comparison
					// would.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit &&
						   (uint)propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != (uint)Suggest_Enum.Manual;
				#endregion

				#region DynamicCombo
				case "EmptyItem":
					type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// EmptyItem is offered for DynamicComboBox, ComboBox and RadioButton, never
					// for Edit or CheckBox.
					return type == ControlType_Enum.DynamicComboBox || type == ControlType_Enum.ComboBox || type == ControlType_Enum.RadioButton;
				case "EmptyItemText":
					type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// EmptyItemText needs both EmptyItem set and one of the three list-style
					// control types.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
						(type == ControlType_Enum.DynamicComboBox || type == ControlType_Enum.ComboBox || type == ControlType_Enum.RadioButton);
				#endregion

				#region ComboBox
				case "ControlTitle":
					// The title is shown for CheckBox and RadioButton only, although
					// SetComboBoxControlInfo also writes it when it holds a value.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox ||
						propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				case "Values":
					type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return type == ControlType_Enum.ComboBox || type == ControlType_Enum.RadioButton;
				#endregion

				#region CheckBox
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
				#endregion

				#region RadioButton
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
				#endregion

				#region Common
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				case "DataSourceFrom":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox;
				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// Example: Edit with Suggest Manual and InputType Descriptions shows
					// ItemValues; Edit with Suggest Manual and any other InputType hides it.
					if (type == ControlType_Enum.Edit)
					{
						return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Manual
							|| propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
					}
					// For a dynamic combo the attribute-based item properties and the
					// data-provider properties at the "DataProvider" case exclude each other,
					// because one needs ExternalData and the other needs anything else.
					return type == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.ExternalData;
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (type == ControlType_Enum.Edit)
					{
						// Edit shows ItemDescriptions only for InputType Descriptions, whatever
						// Suggest holds, unlike ItemValues above.
						return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
					}
					return type == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.ExternalData;
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
					type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					// The provider, its item names and its parameters appear only for a dynamic
					// combo whose data source is ExternalData.
					return type == ControlType_Enum.DynamicComboBox && dataSourceFrom == DataSourceFrom_Enum.ExternalData;
				#endregion

				#region Type Editors
				case "Conditions":
				case "InstantiatedAttributes":
					type = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// A dynamic combo shows conditions and instantiated attributes for either data
					// source.
					if (type == ControlType_Enum.DynamicComboBox)
					{
						return true;
					}
					if (type != ControlType_Enum.Edit)
					{
						return false;
					}
					return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Manual
						|| propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;
				#endregion

				default:
					// A property with a visibility resolver attribute but no case here throws with
					// its name and this node's path.
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}
		}
		#endregion

		#region INodeValidProperty Members

		/// <summary>
		/// Check if the value is valid for the provided property name and all others property values
		/// </summary>
		/// <param name="propertyName">The name of the property to check value</param>
		/// <param name="propertyBag">Provides access to all properties values</param>
		/// <param name="value">Property value to validate</param>
		/// <returns>true - if the property can be set to value, false - if the property can not be assigned with the provided value</returns>
		/// <exception cref="SDPanelDesignerException">If the property has no Valid resolver assigned</exception>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// The rules mirror IsVisibleProperty, so a value is required only where the property
			// is shown and anything is accepted elsewhere.
			ControlType_Enum controlType;
			DataSourceFrom_Enum dataSourceFrom;
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// For any control other than a check box these values are not used, so any
					// value passes.
					if (controlType != ControlType_Enum.CheckBox)
					{
						return true;
					}
					// The as-cast turns a non-string value into null, so only a non-empty string
					// is accepted.
					return !string.IsNullOrEmpty((value as string));
				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					// Example: Edit with Suggest set to anything but Manual rejects a null
					// ItemValues, while Edit with Suggest Manual and a non-Descriptions InputType
					// accepts null.
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.Manual
							|| propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.ExternalData)
					{
						return value != null;
					}
					return true;
				case "ItemDescriptions":
					controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;
					}
					if (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom != DataSourceFrom_Enum.ExternalData)
					{
						return value != null;
					}
					return true;
				case "DataProviderItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					// A null name and any data source other than ExternalData both pass, so the
					// lookup below runs only for a named item on an external source.
					if (dataSourceFrom != DataSourceFrom_Enum.ExternalData || value == null)
					{
						return true;
					}
					// An unresolved or missing provider reference turns into null, which
					// SDTDataProviderContainsItem accepts.
					return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				case "DataProviderItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom != DataSourceFrom_Enum.ExternalData || value == null)
					{
						return true;
					}
					return this.SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
				default:
					throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}

		/// <summary>
		/// Passes when there is no provider, because there is nothing to check against.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}

			// gets the SDT out items based in the data provider
			SDT sdt = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
			// Assumes the provider's OutputSDT reference resolves to an SDT; a null result would
			// throw before the lookup.
			SDTLevel root = sdt.SDTStructure.Root;
			// The value is matched by its string form through GetItem on the root level.
			return root.GetItem(value.ToString()) != null;
		}
		#endregion

		#region Property Resolvers
		/// <summary>
		/// Returns null for a null reference and also when the referenced object is not a
		/// DataProvider, because of the as-cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}


		/// <summary>
		/// Walks the root-level items in order and returns the name of the first leaf whose type
		/// equals the one requested, or null when none matches. Example: root items Id (numeric)
		/// and Name (character) give "Name" for CHARACTER.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject
				(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				// Non-leaf items are skipped even when their type matches.
				if (item.IsLeafItem)
				{
					if (item.Type == type)
					{
						return item.Name;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Reads the type from the attribute behind an AttributeNode or from the typed object
		/// behind a VariableNode's BasedOn.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			// return the data type of the associated element
			if (node is AttributeNode)
			{
				return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Attribute).Type;
			}
			else if (node is VariableNode)
			{
				return ((node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject).Type;
			}
			else
			{
				// Any other node, including a null one, ends here with an exception.
				throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}

		#endregion

		/// <summary>
		/// Always adds "ControlType" first and then the keys of one control kind. Dictionary.Add
		/// throws on a duplicate key, so the caller must pass a dictionary without these keys and
		/// each writer must add a key only once. A ControlType outside the five cases adds only the
		/// type entry.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", this.GetControlTypeValue(this.ControlType));
			switch (this.ControlType)
			{
				case ControlType_Enum.Edit:
					// The dictionary is passed by ref, but the writers only add entries to the
					// same instance.
					this.SetEditControlInfo(ref properties);
					break;
				case ControlType_Enum.CheckBox:
					this.SetCheckBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.ComboBox:
					this.SetComboBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.DynamicComboBox:
					this.SetDynamicComboBoxControlInfo(ref properties);
					break;
				case ControlType_Enum.RadioButton:
					this.SetRadioButtonControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// Maps each control type to its output text; any other value gives null, which is still
		/// added under "ControlType".
		/// </summary>
		private string GetControlTypeValue(ControlType_Enum controlType_Enum)
		{
			switch (controlType_Enum)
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
				default:
					return null;
			}
		}

		/// <summary>
		/// Writes the dynamic-combo entries; optional references are added only when set, while
		/// filter, sort and empty-item entries are always added, including EmptyItemText when
		/// EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)this.InputType);

			// A data source other than Attribute or ExternalData leaves the "DataSourceFrom" key
			// out.
			switch (this.DataSourceFrom)
			{
				case DataSourceFrom_Enum.Attribute:
					properties.Add("DataSourceFrom", "Attributes");
					break;
				case DataSourceFrom_Enum.ExternalData:
					properties.Add("DataSourceFrom", "DataProvider");
					break;

				default:
					break;
			}

			if (this.DataProvider != null)
			{
				// The provider is written by the name of the object its EntityKey finds in the
				// model.
				properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);
			}

			if (this.Parameters != null)
			{
				properties.Add("DataProviderParameters", this.Parameters.Data);
			}

			if (this.ItemValues != null)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}

			// Only custom-type-based descriptions are written; a reference with another BasedOn
			// kind is left out.
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.CustomType)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			}

			if (this.DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			}

			if (this.DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			}

			if (this.Conditions != null)
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}

			// Enum values are written as their underlying integers.
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// Writes the static combo entries: title when set, the empty-item flag always, its text
		/// only when the flag is on, and the values as text.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}

			// Empty Item Text -------
			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}

			if (this.Values != null)
			{
				// Values is turned into text by the TypeConverter that TypeDescriptor returns for
				// its type.
				ComponentModel.TypeConverter converter = ComponentModel.TypeDescriptor.GetConverter(this.Values);
				properties.Add("ControlValues", converter.ConvertToString(this.Values));
			}
		}

		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{

			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}
			// Both check values are added even when null; IsValid is the place that requires them
			// for a check box.
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
		}

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}

			if (this.Values != null)
			{
				ComponentModel.TypeConverter converter = ComponentModel.TypeDescriptor.GetConverter(this.Values);
				properties.Add("ControlValues", converter.ConvertToString(this.Values));
			}

			// The radio direction is written as its underlying integer.
			properties.Add("ControlDirection", (int)this.RadioDirection);

			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}
		}

		/// <summary>
		/// Writes the edit entries; Suggest goes out as an integer under "EditAutocomplete", and
		/// the suggest settings are always added whatever Suggest holds.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);

			// Item values and descriptions are written only when based on a custom type.
			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.CustomType)
			{
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.CustomType)
			{
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			}

			// Use the conditions if defined
			if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", this.Conditions.Data);
			}

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}

		#region ITypedObject Members


		/// <summary>
		/// Gives the typed object behind the parent: a variable's BasedOn object or an attribute's
		/// object, or null when that reference is missing. Any other parent throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
				{
					// The as-cast gives null when the found object does not implement
					// ITypedObject.
					return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
				}
				else
				{
					return null;
				}
			}

			if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
				{
					return ((this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model)) as ITypedObject;
				}
				else
				{
					return null;
				}
			}

			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		#endregion

		#region Overriden
		public override int GetHelpPageId()
		{
			return 20028;
		}
		#endregion
	}
}
