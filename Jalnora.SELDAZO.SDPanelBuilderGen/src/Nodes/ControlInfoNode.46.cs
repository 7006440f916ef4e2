/*
 * Describes one field's control settings (control type, data source, suggest options, empty item,
 * check and radio values) for a designer panel, and turns them into named entries in the
 * serialized format. Every setting is stored in the node's property store under a key equal to its
 * property name. The designer asks this node, through a property bag, which settings to show
 * (IsVisibleProperty), whether a value is acceptable (IsValid) and what a setting's default is
 * (GetDefaultValue). SetControlInfoProperties picks a per-type writer from ControlType. The
 * private helpers resolve a selected DataProvider to its output SDT so item names can be defaulted
 * and checked.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;

using Artech.Architecture.Common.Objects;

using Artech.Common.Properties;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Control Info properties of a field node.
	/// </summary>
	[NodeDefinition("ControlInfo",
					false,
					"LanviRa.Resources.Icons, ControlInfo",
					typeof(LanviRa.Resources.Icons),
					InternalNameVisible = false,
					ImageProperties = "ControlType")]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		/// <summary>
		/// Tells whether the output SDT of the data provider has an item named by the text of
		/// value. A null data provider counts as a match, so validation passes while no
		/// DataProvider is chosen or the reference does not resolve to one.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			// The reference in the data provider's "OutputSDT" property is resolved against the
			// form designer part's model and cast to SDT.
			SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
			// The lookup uses value.ToString(), so a stored item name "Id" matches only an item
			// named "Id" at the SDT root.
			return sdt.SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		/// <summary>
		/// Returns null both for a null reference and for a reference whose object is not a
		/// DataProvider, because of the as-cast; callers treat either case as "no data provider".
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Returns the name of the first leaf item of the output SDT whose type equals type, or
		/// null when none matches. Example: for root items Id (NUMERIC) and Name (VARCHAR), a
		/// NUMERIC request gives "Id" and a VARCHAR request gives "Name".
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			object prop = null;
			SDT sdt = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;
			foreach (SDTItem item in sdt.SDTStructure.Root.GetItems<SDTItem>())
			{
				// Group and collection items are skipped even when their type matches, so only
				// plain fields can become a default.
				if (item.IsLeafItem)
				{
					if (item.Type == type)
					{
						prop = item.Name;
						// Stopping here keeps the first match in the order GetItems returns, so
						// later items of the same type are never chosen.
						break;
					}
				}
			}
			return prop;
		}

		/// <summary>
		/// Gives the data type of the field this control belongs to: the attribute's type for an
		/// attribute node, or the type of the typed object a variable is based on. Any other node
		/// kind throws. GetDefaultValue uses the result to pick the matching DataProvider item.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				return ((node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model) as ITypedObject).Type;
			}
			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Sets the properties that are children of ControlInfo in the serialized GeneXus format.
		/// </summary>
		/// <param name="properties">The target collection for the properties of this node.</param>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			// Dictionary.Add throws on a key already present, so the caller must pass a collection
			// that does not yet hold any of the keys written here. For a control type with no text
			// in GetControlTypeValue, ControlType is stored as null and no per-type keys are
			// added, since the switch below has no default.
			properties.Add("ControlType", GetControlTypeValue(this.ControlType));

			// Each per-type writer adds its own set of keys. Keys such as ControlTitle or
			// AddEmptyItem appear under several types but are written at most once per call.
			switch (this.ControlType)
			{
				case ControlType_Enum.Edit:
				{
					SetEditControlInfo(ref properties);
					break;
				}

				case ControlType_Enum.CheckBox:
				{
					SetCheckBoxControlInfo(ref properties);
					break;

				}

				case ControlType_Enum.ComboBox:
				{
					SetComboBoxControlInfo(ref properties);
					break;
				}

				case ControlType_Enum.DynamicComboBox:
				{
					SetDynamicComboBoxControlInfo(ref properties);
					break;
				}

				case ControlType_Enum.RadioButton:
				{
					SetRadioButtonControlInfo(ref properties);
					break;
				}
			}
		}

		/// <summary>
		/// Maps the enum to the text form used in the serialized output; an unlisted value yields
		/// null.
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
		/// For dynamic combo boxes, KB references are written as the referenced object's name,
		/// looked up by key in the model. The DataProvider* item fields are written as the plain
		/// SDT item names they hold. FilterOperator, SortDescriptions, AddEmptyItem and
		/// EmptyItemText are always written, even when EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)this.InputType);

			// Only the two listed sources produce a DataSourceFrom entry; any other enum value
			// leaves the key out.
			switch (this.DataSourceFrom)
			{
				case DataSourceFrom_Enum.Attributes:
				{
					properties.Add("DataSourceFrom", "Attributes");
					break;
				}

				case DataSourceFrom_Enum.DataProvider:
				{
					properties.Add("DataSourceFrom", "DataProvider");
					break;
				}
			}

			// The entity key of the reference is resolved to the object, and its Name, not the
			// reference, goes into the output.
			if (this.DataProvider != null)
				properties.Add("DataProvider", KBObject.Get(this.FormDesignerPart.Model, this.DataProvider.EntityKey).Name);

			if (this.Parameters != null)
				properties.Add("DataProviderParameters", this.Parameters.Data);

			// ItemValues is written whatever its BasedOn kind, while ItemDescriptions on the next
			// check must be based on an attribute.
			if (this.ItemValues != null)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.ATTRIBUTE)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			if (this.DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);

			if (this.DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);

			// Conditions and InstantiatedAttributes are written through their Data text.
			if (this.Conditions != null)
				properties.Add("ControlWhere", this.Conditions.Data);

			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			// Enum values are written as their integer value, for example FilterOperator and
			// InputType.
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// For combo boxes, AddEmptyItem is always written, while EmptyItemText is written only
		/// when EmptyItem is true.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);

			// TypeDescriptor.GetConverter picks the converter registered for the runtime type of
			// Values. Its string result is what goes into ControlValues.
			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
		}

		/// <summary>
		/// For check boxes, both values are written even when null; IsValid rejects null or empty
		/// values for this control type.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
		}

		/// <summary>
		/// For radio buttons, the title, the value list (through its type converter), the direction
		/// as an integer and the empty-item settings are written, in the same way as for combo
		/// boxes.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
				properties.Add("ControlTitle", this.ControlTitle);

			if (this.Values != null)
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));

			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("AddEmptyItem", this.EmptyItem);

			if (this.EmptyItem)
				properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// For edits, EditAutocomplete, InputType, FilterOperator, MaxItems, ControlSortDescription
		/// and CaseSensitive are always written. Item values and descriptions are written only when
		/// they are based on an attribute.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.ATTRIBUTE)
				properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);

			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.ATTRIBUTE)
				properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

			// A condition whose text is blank after trimming is left out, so "   " produces no
			// ControlWhere entry.
			if (this.Conditions != null && !String.IsNullOrEmpty(this.Conditions.Data.Trim()))
				properties.Add("ControlWhere", this.Conditions.Data);

			if (this.InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}

		/// <summary>
		/// Returns the typed object used as the BasedOn of the ControlInfo node or null if there is no BasedOn.
		/// </summary>
		/// <returns>The typed object used as the BasedOn of the ControlInfo node, or null.</returns>
		public ITypedObject GetTypedObject()
		{
			// The type comes from the parent field: a variable's BasedOn object is fetched by key,
			// and an attribute node's reference is resolved in the model. A missing BasedOn or
			// attribute gives null, and any other parent kind throws below.
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn != null)
				{
					// KBObject.Get looks the object up by key in the model; the as-cast yields
					// null if the object is not an ITypedObject.
					return KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
				}
				return null;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute != null)
				{
					return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				}
				return null;
			}

			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns the help page id for this node.
		/// </summary>
		/// <returns>The help page id</returns>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#region Properties

		/// <summary>
		/// Nearly every visibility and validity rule in this node branches on this value. It is
		/// stored under the key "ControlType", the same name the resolvers read from the property
		/// bag.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		public ControlType_Enum ControlType
		{
			get
			{
				// The key string must equal the property name, because IsVisibleProperty, IsValid
				// and GetDefaultValue query the bag by these names.
				return GetPropertyValue<ControlType_Enum>("ControlType");
			}
			 set
			{
				SetPropertyValue("ControlType",value);
			}
		}

		/// <summary>
		/// With NoSuggest, the default, an edit hides SuggestMaxItems, FilterOperator,
		/// CaseSensitive and SortDescriptions.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(typeof(Suggest_Enum), "NoSuggest")]
		public Suggest_Enum Suggest
		{
			get
			{
				return GetPropertyValue<Suggest_Enum>("Suggest");
			}
			 set
			{
				SetPropertyValue("Suggest",value);
			}
		}

		/// <summary>
		/// The Descriptions value makes ItemDescriptions visible and required for edits, and also
		/// shows ItemValues, Conditions and InstantiatedAttributes.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public InputType_Enum InputType
		{
			get
			{
				return GetPropertyValue<InputType_Enum>("InputType");
			}
			 set
			{
				SetPropertyValue("InputType",value);
			}
		}

		/// <summary>
		/// Shown only for dynamic combo boxes and Attributes by default. Choosing DataProvider
		/// hides ItemValues and ItemDescriptions and shows DataProvider, Parameters and the two
		/// DataProvider item fields.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(typeof(DataSourceFrom_Enum), "Attributes")]
		public DataSourceFrom_Enum DataSourceFrom
		{
			get
			{
				return GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
			}
			 set
			{
				SetPropertyValue("DataSourceFrom",value);
			}
		}

		/// <summary>
		/// Limited to DataProvider objects by the reference settings attribute. Its output SDT
		/// supplies the defaults and validation of DataProviderItemValues and
		/// DataProviderItemDescriptions.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public KBObjectReference DataProvider
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			 set
			{
				SetPropertyValue("DataProvider",value);
			}
		}

		/// <summary>
		/// Written to the output as DataProviderParameters through its Data text when not null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			get
			{
				return GetPropertyValue<ObjectParametersType>("Parameters");
			}
			 set
			{
				SetPropertyValue("Parameters",value);
			}
		}

		/// <summary>
		/// The default comes from GetDefaultValue: it copies the parent variable's reference when
		/// that variable is based on an attribute.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemValues
		{
			get
			{
				return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemValues");
			}
			 set
			{
				SetPropertyValue("ItemValues",value);
			}
		}

		/// <summary>
		/// Required for an edit whose InputType is Descriptions, and for a dynamic combo box that
		/// takes its data from attributes.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemDescriptions
		{
			get
			{
				return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemDescriptions");
			}
			 set
			{
				SetPropertyValue("ItemDescriptions",value);
			}
		}

		/// <summary>
		/// Holds an SDT item name, not a reference. The default is the first leaf item of the
		/// DataProvider's output SDT whose type equals the parent field's type.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemValues
		{
			get
			{
				return GetPropertyValue<string>("DataProviderItemValues");
			}
			 set
			{
				SetPropertyValue("DataProviderItemValues",value);
			}
		}

		/// <summary>
		/// The default is the first VARCHAR leaf item of the DataProvider's output SDT.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions
		{
			get
			{
				return GetPropertyValue<string>("DataProviderItemDescriptions");
			}
			 set
			{
				SetPropertyValue("DataProviderItemDescriptions",value);
			}
		}

		/// <summary>
		/// Defaults to true. It is written as ControlSortDescription for both edits and dynamic
		/// combo boxes.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			get
			{
				return GetPropertyValue<bool>("SortDescriptions");
			}
			 set
			{
				SetPropertyValue("SortDescriptions",value);
			}
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public FilterOperator_Enum FilterOperator
		{
			get
			{
				return GetPropertyValue<FilterOperator_Enum>("FilterOperator");
			}
			 set
			{
				SetPropertyValue("FilterOperator",value);
			}
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get
			{
				return GetPropertyValue<bool>("CaseSensitive");
			}
			 set
			{
				SetPropertyValue("CaseSensitive",value);
			}
		}

		/// <summary>
		/// Defaults to 5 and is written as MaxItems, but only for edits.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[DefaultValue(5)]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public int SuggestMaxItems
		{
			get
			{
				return GetPropertyValue<int>("SuggestMaxItems");
			}
			 set
			{
				SetPropertyValue("SuggestMaxItems",value);
			}
		}

		/// <summary>
		/// Controls whether EmptyItemText is visible, and whether it is written for combo boxes and
		/// radio buttons.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem
		{
			get
			{
				return GetPropertyValue<bool>("EmptyItem");
			}
			 set
			{
				SetPropertyValue("EmptyItem",value);
			}
		}

		/// <summary>
		/// The default depends on the parent node kind; see GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string EmptyItemText
		{
			get
			{
				return GetPropertyValue<string>("EmptyItemText");
			}
			 set
			{
				SetPropertyValue("EmptyItemText",value);
			}
		}

		/// <summary>
		/// Shown only for check boxes and radio buttons, but SetComboBoxControlInfo also writes it
		/// when it is not null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get
			{
				return GetPropertyValue<string>("ControlTitle");
			}
			 set
			{
				SetPropertyValue("ControlTitle",value);
			}
		}

		/// <summary>
		/// Together with UncheckValue, it must be a non-empty string when ControlType is CheckBox,
		/// and it is written as ControlCheckValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string CheckedValue
		{
			get
			{
				return GetPropertyValue<string>("CheckedValue");
			}
			 set
			{
				SetPropertyValue("CheckedValue",value);
			}
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get
			{
				return GetPropertyValue<string>("UncheckValue");
			}
			 set
			{
				SetPropertyValue("UncheckValue",value);
			}
		}

		/// <summary>
		/// Defaults to Horizontal and is written as the integer ControlDirection for radio buttons.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(typeof(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum), "Horizontal")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public RadioDirection_Enum RadioDirection
		{
			get
			{
				return GetPropertyValue<RadioDirection_Enum>("RadioDirection");
			}
			 set
			{
				SetPropertyValue("RadioDirection",value);
			}
		}
		
		/// <summary>
		/// Shown for dynamic combo boxes, and for edits with suggest on or InputType set to
		/// Descriptions.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ConditionType Conditions
		{
			get
			{
				return GetPropertyValue<ConditionType>("Conditions");
			}
			 set
			{
				SetPropertyValue("Conditions",value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public ParseAttributesList InstantiatedAttributes
		{
			get
			{
				return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes");
			}
			 set
			{
				SetPropertyValue("InstantiatedAttributes",value);
			}
		}

		/// <summary>
		/// Shown for combo boxes and radio buttons, and turned into text by its type converter when
		/// written.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public CT_GXTXVAL_type Values
		{
			get
			{
				return GetPropertyValue<CT_GXTXVAL_type>("Values");
			}
			 set
			{
				SetPropertyValue("Values",value);
			}
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Returns the default value for one of the designer's properties.
		/// </summary>
		/// <param name="propertyName">The property name to query for the default value.</param>
		/// <param name="properties">A container for the properties of this node.</param>
		/// <param name="value">The target for the default value</param>
		/// <returns><b>true</b> when the default value was resolved.</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Always returns true, even when the value stays null, so the default counts as
			// resolved with no reference. A reference is produced only for a variable parent based
			// on an attribute.
			if (propertyName == "ItemValues")
			{
				value = null;

				VariableNode parent = this.Parent as VariableNode;
				if (parent != null && parent.BasedOn != null && (parent.BasedOn as BasedOnReference).BasedOn == BasedOnType.ATTRIBUTE)
				{
					value = new BasedOnReference(parent.BasedOn.ObjKey);
				}

				return true;
			}
			else if (propertyName == "DataProviderItemValues")
			{
				// The DataProvider is read from the supplied bag rather than from this node's own
				// property.
				DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = null;
				if (dataProvider != null)
				{
					// The parent field's type selects the item. Example: a numeric attribute picks
					// the first numeric leaf of the output SDT, or null when there is none.
					value = GetFirstSDTItemByType(dataProvider, GetDataType(this.Parent as BaseDesignerNode));
				}
				return true;
			}
			else if (propertyName == "DataProviderItemDescriptions")
			{
				DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = null;
				if (dataProvider != null)
				{
					value = GetFirstSDTItemByType(dataProvider, eDBType.VARCHAR);
				}
				return true;
			}
			else if (propertyName == "EmptyItemText")
			{
				// Under a FilterNode parent the default text is "GX_AllItems"; under any other
				// parent it is "GX_EmptyItemText".
				if (!(this.Parent is FilterNode))
				{
					value = "GX_EmptyItemText";
				}
				else
				{
					value = "GX_AllItems";
				}
				return true;
			}

			// Any property without a default rule throws, with the node's Path included to show
			// where it happened.
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#endregion

		#region INodeIsVisibleProperty Members

		/// <summary>
		/// Returns wheter a property should be visible in the designer's property grid or not.
		/// </summary>
		/// <param name="propertyName">The name of the property to query.</param>
		/// <param name="propertyBag">A container for the properties of this node.</param>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// All inputs come from the supplied bag. Every property that has a visibility resolver
			// must have a case here, or the default branch throws.
			switch (propertyName)
			{
				case "ItemValues":
				{
					DataSourceFrom_Enum df = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					switch (ct)
					{
						case ControlType_Enum.Edit:
							// Example: an edit with NoSuggest and InputType Values hides
							// ItemValues; turning suggest on, or switching to Descriptions, shows
							// it.
							return propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;

						case ControlType_Enum.DynamicComboBox:
							// For dynamic combo boxes fed by a DataProvider,
							// DataProviderItemValues takes the place of this property.
							return df != DataSourceFrom_Enum.DataProvider;

						default:
							return false;
					}
				}
				
				case "DataSourceFrom":
				{
					ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ct == ControlType_Enum.DynamicComboBox;
				}
				
				case "ItemDescriptions":
				{
					DataSourceFrom_Enum df = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					switch (ct)
					{
						case ControlType_Enum.Edit:
							return propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions;

						case ControlType_Enum.DynamicComboBox:
							return df != DataSourceFrom_Enum.DataProvider;

						default:
							return false;
					}
				}

				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProvider":
				case "Parameters":
				{
					ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					DataSourceFrom_Enum df = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
					// All four properties appear only for the combination of DynamicComboBox and
					// the DataProvider source.
					return ct == ControlType_Enum.DynamicComboBox && df == DataSourceFrom_Enum.DataProvider;
				}

				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest;

				case "EmptyItemText":
				{
					ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					// The text is shown only when EmptyItem is true and the control is one of the
					// three types that show EmptyItem.
					return propertyBag.GetPropertyValue<bool>("EmptyItem") && (ct == ControlType_Enum.DynamicComboBox || ct == ControlType_Enum.ComboBox || ct == ControlType_Enum.RadioButton);
				}

				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;

				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				case "Values":
				{
					ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ct == ControlType_Enum.ComboBox || ct == ControlType_Enum.RadioButton;
				}

				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
				
				case "Conditions":
				case "InstantiatedAttributes":
				{
					ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					if (ct == ControlType_Enum.DynamicComboBox)
						return true;
					// Dynamic combo boxes always show these. Edits use the same rule as
					// ItemValues: suggest on or InputType set to Descriptions.
					return ct == ControlType_Enum.Edit && (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions);
				}

				case "ControlTitle":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox || propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;

				case "SortDescriptions":
					// Shown for every dynamic combo box, but for an edit only while suggest is on.
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox || (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest);

				case "EmptyItem":
				{
					ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
					return ct == ControlType_Enum.DynamicComboBox || ct == ControlType_Enum.ComboBox || ct == ControlType_Enum.RadioButton;
				}
				
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
			}
		}

		#endregion

		#region INodeValidProperty Members

		/// <summary>
		/// Returns whether the property value for the property <paramref name="propertyName"/> is valid or not.
		/// </summary>
		/// <param name="propertyName">The property name.</param>
		/// <param name="propertyBag">The property bag containing all the properties for the node.</param>
		/// <param name="value">The value to be validated for the property <paramref name="propertyName"/>.</param>
		/// <returns><b>true</b> if the property value is valid; otherwise, <b>false</b>.</returns>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// A DataProvider item name is checked only when the source is DataProvider and a value
			// is set. It must then name an item of the output SDT. When no DataProvider is
			// selected, the helper reports a match.
			if (propertyName == "DataProviderItemValues")
			{
				DataSourceFrom_Enum df = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				if (df != DataSourceFrom_Enum.DataProvider || value == null)
				{
					return true;
				}
				DataProvider dataProvider = KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"));
				return SDTDataProviderContainsItem(dataProvider, value, false);
			}
			else if (propertyName == "DataProviderItemDescriptions")
			{
				DataSourceFrom_Enum df = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");
				if (df != DataSourceFrom_Enum.DataProvider || value == null) // No value is valid here.
				{
					return true;
				}
				else
				{
					DataProvider dataProvider = KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"));
					return SDTDataProviderContainsItem(dataProvider, value, true);
				}
			}
			else if (propertyName == "ItemValues")
			{
				ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				DataSourceFrom_Enum df = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

				switch (ct)
				{
					case ControlType_Enum.Edit:
						// Mirrors the visibility rule: when ItemValues is shown for an edit it
						// must be set, and when hidden any value passes.
						if (propertyBag.GetPropertyValue<Suggest_Enum>("Suggest") != Suggest_Enum.NoSuggest || propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
						{
							return value != null;
						}
						return true;

					case ControlType_Enum.DynamicComboBox:
						// For a dynamic combo box fed by attributes the reference is required;
						// with the DataProvider source it is ignored.
						return df == DataSourceFrom_Enum.DataProvider || value != null;

					default:
						return true;
				}
			}
			else if (propertyName == "ItemDescriptions")
			{
				ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
				DataSourceFrom_Enum df = propertyBag.GetPropertyValue<DataSourceFrom_Enum>("DataSourceFrom");

				switch (ct)
				{
					case ControlType_Enum.Edit:
						if (propertyBag.GetPropertyValue<InputType_Enum>("InputType") == InputType_Enum.Descriptions)
						{
							// An edit with InputType Descriptions needs a description reference;
							// other input types accept anything.
							return value != null;
						}
						return true;

					case ControlType_Enum.DynamicComboBox:
						return df == DataSourceFrom_Enum.DataProvider || value != null;

					default:
						return true;
				}
			}
			else if (propertyName == "CheckedValue" || propertyName == "UncheckValue")
			{
				ControlType_Enum ct = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");

				if (ct == ControlType_Enum.CheckBox)
				{
					// The as-cast turns a non-string value into null, so only a non-empty string
					// passes. Example: "Y" is valid, while "" and null are not.
					return !String.IsNullOrEmpty(value as string);
				}
				return true;
			}

			// Any property without a validity rule throws, so every property with a valid-resolver
			// attribute needs a branch here.
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		#endregion
	}
}
