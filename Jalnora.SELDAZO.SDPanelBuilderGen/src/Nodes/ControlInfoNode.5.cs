/*
 * Describes one control's input settings on a designer node and turns them into generator
 * properties. Each typed property reads and writes the node's property bag by name.
 * IsVisibleProperty, IsValid and GetDefaultValue answer per property name from the values in the
 * supplied bag, mainly ControlType, Suggest, InputType and DataSourceFrom, and throw for names
 * they do not handle. Data provider defaults and checks resolve the provider's OutputSDT through
 * FormDesignerPart.Model and look at its root items. SetControlInfoProperties writes ControlType
 * and then one branch of keys for that control type into a dictionary.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons)
		, InternalNameVisible = false
		, ImageProperties = "ControlType"
		)]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		#region Node Properties

		/// <summary>
		/// Selects which branch SetControlInfoProperties writes. IsVisibleProperty reads it for
		/// every property it resolves, and for EmptyItemText only once EmptyItem is true.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info"), Description("")]
		public ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Visible only for Edit controls. Any value other than NoSuggest shows FilterOperator,
		/// CaseSensitive, SuggestMaxItems and SortDescriptions, and makes ItemValues required. It
		/// is written as an int under EditAutocomplete.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(Suggest_Enum.NoSuggest)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		/// <summary>
		/// Visible only for Edit controls. PassByValue shows ItemValues, ItemDescriptions,
		/// Conditions and InstantiatedAttributes, and makes both item properties required. The Edit
		/// and DynamicComboBox branches write it as an int.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		public InputType_Enum InputType
		{
			get { return GetPropertyValue<InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Visible only for DynamicComboBox. Choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows DataProvider, Parameters and the two DataProvider item names.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// The OutputSDT of the referenced provider supplies the default names for
		/// DataProviderItemValues and DataProviderItemDescriptions and is what those names are
		/// checked against. A reference to any other kind of object resolves to null, and then no
		/// default is derived and the check passes.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

		/// <summary>
		/// Written as DataProviderParameters, using its Data, in the DynamicComboBox branch only.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		#region ItemValues & ItemDescriptions

		/// <summary>
		/// Defaults to a reference to the parent variable's BasedOn object when that variable is
		/// based on a Level. It must be non-null in exactly the cases where IsVisibleProperty shows
		/// it.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public BasedOnReference ItemValues
		{
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Required in the same cases where it is visible: an Edit with PassByValue, or a
		/// DynamicComboBox not fed from a DataProvider. It is only written when its BasedOn is
		/// Level.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a leaf item in the provider's OutputSDT. The default is the first leaf
		/// whose type equals the parent attribute's or variable's data type. IsValid rejects a name
		/// that the SDT root cannot find.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info"), Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first VARCHAR leaf of the provider's OutputSDT, whatever the parent's
		/// type. It is checked the same way as DataProviderItemValues.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info"), Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		#endregion

		#region Sorting

		/// <summary>
		/// Visible for DynamicComboBox, or for Edit with a suggest mode. It is written as
		/// ControlSortDescription.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

		/// <summary>
		/// Visible only for an Edit with suggest, yet the Edit and DynamicComboBox branches both
		/// write it as an int.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[Category("Control Info")]
		public FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Written as MaxItems in the Edit branch only.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(5)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

		/// <summary>
		/// Visible for DynamicComboBox, ComboBox and RadioButton. EmptyItemText stays hidden while
		/// this is false.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The default depends on whether the parent is a FilterNode. The DynamicComboBox branch
		/// writes it even when EmptyItem is false, while ComboBox and RadioButton write it only
		/// when EmptyItem is true.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		#endregion

		#region Checkboxes & Radio buttons

		/// <summary>
		/// Visible for CheckBox and RadioButton. The ComboBox branch also writes it when it is
		/// non-null.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// For a CheckBox it must be a non-empty string, and for other control types any value
		/// passes. It is always written, null included, as ControlCheckValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// Follows the same visibility and non-empty rule as CheckedValue and is written as
		/// ControlUnCheckValue.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Visible only for RadioButton and written as an int under ControlDirection.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		public RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		#endregion

		#region Conditions & InstatiatedAttributes

		/// <summary>
		/// Visible for every DynamicComboBox, and for an Edit with suggest or PassByValue. It is
		/// written as ControlWhere, and the Edit branch skips text that is blank after trimming.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

		/// <summary>
		/// Shown under the same conditions as Conditions and written as ControlRestrictedBy using
		/// its Data.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		#endregion

		/// <summary>
		/// Visible for ComboBox and RadioButton. It is written as ControlValues in the form given
		/// by its TypeDescriptor converter.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

		#endregion

		#region Data Init

		/// <summary>
		/// Returns true for the four names it handles, even when the default it resolves is null.
		/// DataProvider is read from the supplied bag, not from this node's own property. Any other
		/// name throws.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ItemValues":
					// Only a parent variable based on a Level gets a default. An attribute parent,
					// or a variable with no BasedOn or a non-Level one, resolves to null.
					VariableNode variableNode = Parent as VariableNode;
					if (variableNode != null && variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Level)
					{
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
						return true;
					}
					else
					{
						value = null;
						return true;
					}
				case "DataProviderItemValues":
					// The default is skipped when the parent variable has no BasedOn, because
					// GetDataType dereferences BasedOn. A parent that is neither an attribute nor
					// a variable makes GetDataType throw.
					DataProvider dataProviderItemValues = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProviderItemValues != null && !(Parent is VariableNode && ((VariableNode)Parent).BasedOn == null))
					{
						value = GetFirstSDTItemByType(dataProviderItemValues, GetDataType((BaseDesignerNode)Parent));
					}
					return true;
				case "DataProviderItemDescriptions":
					DataProvider dataProviderItemDescriptions = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProviderItemDescriptions != null)
					{
						// Picks the first VARCHAR leaf, so it does not depend on the parent's
						// type.
						value = GetFirstSDTItemByType(dataProviderItemDescriptions, Jalnora.Genexus.Common.eDBType.VARCHAR);
					}
					return true;
				case "EmptyItemText":
					// A FilterNode parent gets "GX_AllItems" and every other parent gets
					// "GX_EmptyItemText".
					if (Parent is FilterNode)
						value = "GX_AllItems";
					else
						value = "GX_EmptyItemText";
					return true;
			}
			// The message carries the property name and this node's Path.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}

		#endregion Data Init

		#region Feature Visibility

		/// <summary>
		/// Each case reads the current values from propertyBag, so the answer follows unsaved edits
		/// in that bag. For example, DynamicComboBox with DataSourceFrom set to DataProvider shows
		/// DataProvider, Parameters and both DataProvider item names, and hides ItemValues and
		/// ItemDescriptions.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			ControlType_Enum controlType;
			DataSourceFrom_Enum dataSourceFrom;

			switch (propertyName)
			{
				case "ControlTitle":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						return controlType == ControlType_Enum.CheckBox || controlType == ControlType_Enum.RadioButton;
					}
				case "DataSourceFrom":
					{
						return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);
					}
				case "ItemDescriptions":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						// For an Edit, descriptions appear only with PassByValue, while ItemValues
						// also appears with a suggest mode.
						if (controlType == ControlType_Enum.Edit)
							return (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.PassByValue);
						if (controlType == ControlType_Enum.DynamicComboBox)
							return (dataSourceFrom != DataSourceFrom_Enum.DataProvider);
						return false;
					}
				case "ItemValues":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.Edit)
							return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.PassByValue);
						if (controlType == ControlType_Enum.DynamicComboBox)
							return (dataSourceFrom != DataSourceFrom_Enum.DataProvider);
						return false;
					}
				// These four share one rule: they are visible only for a DynamicComboBox whose
				// source is DataProvider.
				case "DataProvider":
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "Parameters":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						return (controlType == ControlType_Enum.DynamicComboBox && dataSourceFrom == DataSourceFrom_Enum.DataProvider);
					}
				case "CheckedValue":
				case "UncheckValue":
					{
						return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox);
					}
				case "RadioDirection":
					{
						return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
					}
				// Every DynamicComboBox shows these whatever its source; an Edit shows them only
				// with suggest or PassByValue.
				case "InstantiatedAttributes":
				case "Conditions":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						if (controlType == ControlType_Enum.DynamicComboBox)
							return true;
						if (controlType == ControlType_Enum.Edit)
							return (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.PassByValue);
						return false;
					}
				case "FilterOperator":
				case "CaseSensitive":
				case "SuggestMaxItems":
					{
						return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest);
					}
				case "Suggest":
				case "InputType":
					{
						return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
					}
				case "SortDescriptions":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						return (controlType == ControlType_Enum.DynamicComboBox || (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest));
					}
				// EmptyItem is tested first, so ControlType is read only when an empty item is
				// requested.
				case "EmptyItemText":
					{
						if (propertyBag.GetPropertyValue<bool>("EmptyItem"))
						{
							controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
							return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
						}
						else
							return false;
					}
				case "Values":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						return (controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
					}
				case "EmptyItem":
					{
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.RadioButton);
					}
				// Any property not listed here, ControlType included, throws.
				default:
					{
						throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
					}
			}
		}

		#endregion

		/// <summary>
		/// Method to determine the validity at run-time of a property.
		/// </summary>
		/// <param name="propertyName">Name of the property to check.</param>
		/// <param name="propertyBag">IPropertyBag object to retrieve the value of the local property bag. In case of
		/// the parent changing it would be necessary to check the parent's property bag.</param>
		/// <param name="value">The value to check.</param>
		/// <returns>True if the property value is valid, false elsewhere.</returns>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			DataSourceFrom_Enum dataSourceFrom;
			ControlType_Enum controlType;

			// Only CheckedValue, UncheckValue, the two item references and the two DataProvider
			// item names are checked. Any other name reaches the throw at the end.
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					{
						string text = value as string;
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						// The cast turns a value that is not a string into null, so it counts as
						// empty. A CheckBox with "" fails, and a ComboBox with null passes.
						return (controlType != ControlType_Enum.CheckBox || !string.IsNullOrEmpty(text));
					}
				case "ItemValues":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						// For example, DynamicComboBox from Attributes with a null value fails,
						// while the same control from DataProvider passes with null.
						if (ControlType_Enum.DynamicComboBox == controlType)
						{
							if (DataSourceFrom_Enum.DataProvider != dataSourceFrom)
							{
								return value != null;
							}
							return true;
						}
						else
						{
							if (ControlType_Enum.Edit == controlType)
							{
								if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.PassByValue)
								{
									return value != null;
								}
								return true;
							}
							else
							{
								return true;
							}
						}
					}
				case "ItemDescriptions":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
						// An Edit needs descriptions only with PassByValue; a suggest mode alone
						// does not make them required.
						if (ControlType_Enum.Edit == controlType)
						{
							if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.PassByValue)
							{
								return value != null;
							}
							return true;
						}
						else if (ControlType_Enum.DynamicComboBox == controlType)
						{
							if (DataSourceFrom_Enum.DataProvider != dataSourceFrom)
							{
								return value != null;
							}
							return true;
						}
						else
						{
							return true;
						}
					}
				case "DataProviderItemValues":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						// Checked only when the source is DataProvider and a name was given. The
						// name must then be found in the provider's OutputSDT root, and an
						// unresolved provider passes.
						if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
						return true;
					}
				case "DataProviderItemDescriptions":
					{
						dataSourceFrom = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
						// Same lookup as DataProviderItemValues, run against the same OutputSDT.
						if (dataSourceFrom == DataSourceFrom_Enum.DataProvider && value != null)
							return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
						return true;
					}
			}
			// Unlike the other resolvers, the message names only the property.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		#region Private

		/// <summary>
		/// An unresolved provider counts as containing the item. Otherwise the OutputSDT reference
		/// is resolved to an SDT, and the value's ToString text is looked up with Root.GetItem; a
		/// non-null result means found.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}

			return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
		}

		/// <summary>
		/// Returns null for a null reference or when the referenced object is not a DataProvider.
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
		/// Walks the root's items in the order GetItems yields them and returns the Name of the
		/// first leaf whose Type matches, or null if none does. For example, leaves Id (NUMERIC)
		/// then Descr (VARCHAR) searched for VARCHAR give "Descr".
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			Object value = null;
			foreach (SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem)
				{
					if (item.Type == type)
					{
						value = item.Name;
						break;
					}
				}
			}
			return value;
		}

		/// <summary>
		/// An attribute parent gives its resolved attribute's Type, and a variable parent gives the
		/// type of its BasedOn typed object. Any other node throws.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((AttributeNode)node).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				return ((VariableNode)node).BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
			}

			throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}
		#endregion Private

		#region Code Generator

		/// <summary>
		/// Uses Dictionary.Add, so the dictionary must not already hold any of the keys written
		/// here, or Add throws ArgumentException. A ControlType outside the five cases writes only
		/// the ControlType entry, whose value is then null.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", GetControlTypeValue(ControlType));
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
		/// Maps each control type to the display text written for the generator, and returns null
		/// for unknown values.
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
		/// The ItemValues name is looked up by ObjKey whatever its BasedOn kind, while
		/// ItemDescriptions is written only when based on a Level. FilterOperator,
		/// ControlSortDescription, AddEmptyItem and EmptyItemText are always written.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			if (ItemValues != null)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);

			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Level)
					properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);

			properties.Add("ControlSortDescription", SortDescriptions);

			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// A static combo writes its fixed Values, and EmptyItemText only when EmptyItem is set.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("AddEmptyItem", EmptyItem);

			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);

			if (Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
		}

		/// <summary>
		/// Both check values are written even when null. IsValid is what rejects empty values for a
		/// CheckBox.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
				properties.Add("ControlTitle", ControlTitle);

			properties.Add("ControlCheckValue", CheckedValue);

			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		/// <summary>
		/// Mirrors the ComboBox branch and also writes ControlDirection.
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
		/// Item names are written only for references based on a Level. Suggest settings are always
		/// written, even when Suggest is NoSuggest.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null)
			{
				if (ItemValues.BasedOn == BasedOnType.Level)
					properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if (ItemDescriptions != null)
			{
				if (ItemDescriptions.BasedOn == BasedOnType.Level)
					properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			if (Conditions != null)
			{
				// The trim only decides emptiness; the untrimmed Data is what gets written. For
				// example, "  " writes nothing, while " A > 1 " is written with its spaces.
				string where = Conditions.Data.Trim();
				if (!string.IsNullOrEmpty(where))
					properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}

		#endregion

		/// <summary>
		/// A variable parent resolves its BasedOn object by ObjKey, and an attribute parent
		/// resolves its attribute. Either returns null when the reference is missing or the object
		/// is not an ITypedObject. Any other parent throws.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			if (this.Parent is VariableNode)
			{
				if (((VariableNode)this.Parent).BasedOn == null)
				{
					return null;
				}

				return KBObject.Get(this.FormDesignerPart.Model, ((VariableNode)this.Parent).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
			}
			else if (this.Parent is AttributeNode)
			{
				if (((AttributeNode)this.Parent).Attribute != null)
				{
					return ((AttributeNode)this.Parent).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
				}

				return null;
			}
			else
			{
				throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
			}
		}

		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
