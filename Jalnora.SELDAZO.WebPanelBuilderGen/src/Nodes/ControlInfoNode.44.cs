/*
 * Holds the design properties of one form control that displays an attribute or variable. It also
 * decides which of those properties the property grid shows and accepts, supplies their defaults
 * and validates the whole node. GetControlInfoProperties switches on ControlType and calls one
 * Set*ControlInfo method, which copies the values that type needs into a dictionary the caller
 * supplies. IsVisibleProperty, IsValid and GetDefaultValue read sibling values through an
 * IPropertyBag, while InternalValidateData and GetVariables read the node's own stored values.
 * Data-provider work resolves the DataProvider reference in FormDesignerPart.Model, then the
 * provider's OutputSDT, and finds items in that structure by name or by type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Storage;
using Artech.Common.UI;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helper;
using Jalnora.SELDAZO.WebPanelBuilderGen.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Types.ColumnLayout;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Generator.DesignProperties;
using Artech.Genexus.Common.Attributes;
using ATT = Artech.Genexus.Common.Properties.ATT;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Declares a private form variable keyed "DataProviderSdtItem", whose name comes from a
	/// pattern containing the node's InternalName. GetVariables yields its FormVariable under this
	/// same key, so the two strings must stay equal.
	/// </summary>
	[VariableDefAttribute("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject  , IVariablesGenerator
	{
		#region Properties

		/// <summary>
		/// Gets or sets ControlType
		/// </summary>
		[Category("Control Info")]
		[Description("")]
		[NodePropertyDefinition()]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum.Edit)]		
		public LanviRaControlType_Enum ControlType
		{
			// Each property stores its value under a string key equal to its own name.
			// IsVisibleProperty, IsValid and GetDefaultValue read values back from an IPropertyBag
			// by that same string, so renaming a property means renaming its key and its switch
			// cases together.
			get { return GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}
		
		/// <summary>
		/// Gets or sets Suggest
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No)]		
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			// Shown only for EDIT controls. Any value other than No also shows FilterOperator,
			// SuggestMaxItems, CaseSensitive and SortDescriptions, and makes IsValid reject a null
			// ItemValues.
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

		
		/// <summary>
		/// Gets or sets NotifyContextChange
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DefaultValue(false)]		
		public bool NotifyContextChange
		{
			// Every Set*ControlInfo method writes this except the switch one, which leaves it out.
			get { return GetPropertyValue<bool>("NotifyContextChange"); }
			set { SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// Gets or sets InputType
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]		
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			// For EDIT controls, the Descriptions value shows ItemDescriptions and makes IsValid
			// require it. It also sends the node on through the data-provider checks in
			// InternalValidateData.
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Gets or sets DataSourceFrom
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]								
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			// Shown only for DYNAMIC_COMBO and DYNAMIC_LISTBOX. Choosing DataProvider hides
			// ItemValues and ItemDescriptions in the grid and shows DataProvider, Parameters and
			// the two DataProviderItem* names instead.
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Gets or sets DataProvider
		/// </summary>
		[Category("Control Info")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		public KBObjectReference DataProvider
		{
			// Stored as a reference and resolved against FormDesignerPart.Model each time it is
			// used. InternalValidateData reports an error when it is null or does not resolve to a
			// DataProvider.
			get { return GetPropertyValue<KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}


		/// <summary>
		/// Gets or sets Parameters
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public ObjectParametersType Parameters
		{
			// The dynamic combo and list box methods pass on only its Data value, under the key
			// DataProviderParameters.
			get { return GetPropertyValue<ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Gets or sets ItemValues
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public BasedOnReference ItemValues
		{
			// Written out only when BasedOn is Attribute, by resolving ObjKey in the model and
			// keeping only the object's name. GetDefaultValue fills it in from a parent variable
			// that is based on an attribute.
			get { return GetPropertyValue<BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Gets or sets ItemDescriptions
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]		
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			// Written as ControlItemDescription under the same Attribute-only rule as ItemValues.
			// IsValid requires it for EDIT controls with Descriptions input, and for dynamic types
			// that are fed by attributes.
			get { return GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Gets or sets DataProviderItemValues
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]		
		[Description("ItemValues")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemValues
		{
			// Holds the name of an item in the data provider's OutputSDT. InternalValidateData
			// looks the name up among the root's items, ignoring case. GetDefaultValue picks the
			// first leaf item whose type matches the parent's data type.
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}
		
		/// <summary>
		/// Gets or sets DataProviderItemDescriptions
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]		
		[Description("ItemDescriptions")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions
		{
			// Names an OutputSDT item that InternalValidateData requires to be CHARACTER, VARCHAR
			// or LONGVARCHAR. Its default is the first CHARACTER leaf item.
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

		/// <summary>
		/// Gets or sets SortDescriptions
		/// </summary>
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]		
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			// Shown for dynamic combos and list boxes whatever Suggest holds, and for EDIT only
			// when Suggest is not No.
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}
		/// <summary>
		/// Gets or sets FilterOperator
		/// </summary>
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			// The edit method and both dynamic methods pass this on as its integer value.
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Gets or sets CaseSensitive
		/// </summary>
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]		
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			// Written by the edit and dynamic list box methods; the dynamic combo method does not
			// write it.
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Gets or sets SuggestMaxItems
		/// </summary>
		[DescriptionHelper("Maximum number of records used in suggest")]		
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			// Only SetEditControlInfo writes this, under the key MaxItems.
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}
		
		/// <summary>
		/// Gets or sets EmptyItem
		/// </summary>
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]		
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			// Shown for COMBO, LISTBOX, RADIO and both dynamic types. The static types add
			// EmptyItemText only when this is true, while the dynamic types always add it.
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// Gets or sets EmptyItemText
		/// </summary>
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]		
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DefaultValue("GX_EmptyItemText")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

		/// <summary>
		/// Gets or sets ControlTitle
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]		 
		public string ControlTitle
		{
			// Shown only for CHECKBOX. It is written only when not null, so an empty string is
			// still written.
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

		/// <summary>
		/// Gets or sets SwitchCheckedValue
		/// </summary>
		[Category("Control Info")]
		[Description("Checked Value")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]		 
		public string SwitchCheckedValue
		{
			// For SWITCH controls this value and SwitchUncheckedValue are not written as separate
			// keys; both are wrapped into a single WebUserControlProperties string.
			get { return GetPropertyValue<string>("SwitchCheckedValue"); }
			set { SetPropertyValue("SwitchCheckedValue", value); }
		}

		/// <summary>
		/// Gets or sets SwitchUncheckedValue
		/// </summary>
		[Category("Control Info")]
		[Description("Unchecked Value")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]		 
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>("SwitchUncheckedValue"); }
			set { SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// Gets or sets CheckedValue
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]		 
		public string CheckedValue
		{
			// For CHECKBOX controls IsValid rejects null or empty text here and in UncheckValue.
			// For every other type any value passes.
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

		/// <summary>
		/// Gets or sets UncheckValue
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]		 
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

		/// <summary>
		/// Gets or sets RadioDirection
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			// Written as the integer ControlDirection, for RADIO controls only.
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

		/// <summary>
		/// Gets or sets Conditions
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			// Its Data text becomes ControlWhere. The edit and dynamic list box paths skip it when
			// it is blank after trimming, while the dynamic combo path adds it whenever Conditions
			// is non-null.
			get { return GetPropertyValue<ConditionType>("Conditions"); }
			set 
			{
				SetPropertyValue("Conditions", value); 
			}
		}

			   /// <summary>
		/// Gets or sets InstantiatedAttributes
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			// Its Data is written as ControlRestrictedBy whenever it is non-null, for edits and
			// both dynamic types.
			get { return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Gets or sets Values
		/// </summary>
		[Category("Control Info")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ControlType")]		 
		public CT_GXTXVAL_type Values
		{
			// Turned into a string by its TypeConverter when a COMBO, LISTBOX or RADIO control is
			// written out.
			get { return GetPropertyValue<CT_GXTXVAL_type>("Values"); }
			set 
			{
				SetPropertyValue("Values", value); 
			}
		}
		#endregion

		#region Internal Methods

		/// <summary>
		/// Fills properties with the keys for the current ControlType; a type with no case adds
		/// nothing. Every branch uses Dictionary.Add, so the dictionary must not already hold any
		/// key the chosen method writes, or an ArgumentException is thrown. The helpers take the
		/// dictionary by ref but never replace it, so the caller's instance is the one that gets
		/// filled.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, Object> properties)
		{
			switch (this.ControlType)
			{
				case LanviRaControlType_Enum.EDIT: 
					SetEditControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.CHECKBOX:
					SetCheckBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.COMBO:
					SetComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DYNAMIC_COMBO:
					SetDynamicComboBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.DYNAMIC_LISTBOX:
					SetDynamicListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.LISTBOX:
					SetListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.RADIO:
					SetRadioButtonControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.SWITCH:
					SetSwitchControlInfo(ref properties);
					break;
			}
		}

		/// <summary>
		/// Unlike every other branch, this writes ControlType as the string "Switch" rather than
		/// the enum's integer value, and it does not write NotifyContextChange.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, Object> properties) 
		{
			StringBuilder CustomWuc = null;

			properties.Add("ControlType", "Switch");

			// Builds the Properties fragment only when at least one of the two values is
			// non-empty; with both empty, no WebUserControlProperties key is added at all.
			// Example: checked "Y" with an empty unchecked value gives the opening tag, one
			// CheckedValue fragment and the closing tag.
			if(!(string.IsNullOrEmpty(SwitchCheckedValue) && string.IsNullOrEmpty(SwitchUncheckedValue)))
			{
				CustomWuc = new StringBuilder();
				CustomWuc.Append("<Properties>");

				if (!string.IsNullOrEmpty(SwitchCheckedValue))
				{
					CustomWuc.Append(Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				}
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
				{
					CustomWuc.Append(Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
				}

				CustomWuc.Append("</Properties>");

                properties.Add("WebUserControlProperties", CustomWuc.ToString());
            }
		}

		/// <summary>
		/// Writes a static list box: its type, the empty-item settings and the fixed Values list.
		/// It writes the same keys as SetComboBoxControlInfo.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", EmptyItem);

			if(EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}

			properties.Add("NotifyContextChange", NotifyContextChange);

			if(this.Values != null)
			{
				// The TypeDescriptor converter for CT_GXTXVAL_type turns the whole value list into
				// one string stored under ControlValues.
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values)); 
			}
		}

		/// <summary>
		/// Writes every setting of a data-driven list box. The DataSourceFrom key carries the
		/// source in use as text, but the attribute keys and the data-provider keys are each
		/// written whenever their own values are present, whichever source is chosen.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);

			// Any DataSourceFrom value other than these two leaves the DataSourceFrom key out.
			if (this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if(this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if (this.DataProvider != null)
			{
				// Stores the KBObjectReference itself, not the object it resolves to.
				properties.Add("DataProvider", this.DataProvider); 
			}
			if (this.Parameters != null)
			{
				properties.Add("DataProviderParameters", this.Parameters.Data);
			}

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{					
				// Resolves the attribute key in the form's model and stores only its name. An
				// ItemValues based on anything other than Attribute is not written.
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);					
			}
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);	
			}

			// Skips conditions that are blank after trimming, so whitespace-only text never
			// reaches ControlWhere.
			if(this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", (this.Conditions.Data));
			}				
			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", (this.InstantiatedAttributes.Data));
			}

			// These checks test only for null, so an empty string is still written.
			if (this.DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", this.DataProviderItemValues);
			}
			if (this.DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", this.DataProviderItemDescriptions);
			}

			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
			// EmptyItemText is written even when AddEmptyItem is false, unlike in the static list
			// methods.
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Writes the same keys as the dynamic list box method, except that CaseSensitive is not
		/// written and Conditions are written without the blank check.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("InputType", (int)this.InputType);

			if (this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if(this.DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if (this.DataProvider != null)
			{
				properties.Add("DataProvider", this.DataProvider); 
			}
			if (this.Parameters != null)
			{
				properties.Add("DataProviderParameters", this.Parameters.Data);
			}

			if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
			{					
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);					
			}
			if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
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
				properties.Add("ControlWhere", (this.Conditions.Data)); 
			}
			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", (this.InstantiatedAttributes.Data));
			}

			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}
		
		/// <summary>
		/// Writes a static combo. Its items come from Values, so no data-source keys are written.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, Object> properties)
		{			
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			
			// EmptyItemText is written only together with AddEmptyItem set to true.
			if(EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}

			properties.Add("NotifyContextChange", NotifyContextChange);

			if(this.Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values)); 
			}
		}

		/// <summary>
		/// CheckedValue and UncheckValue are written even when null; only IsValid keeps them
		/// non-empty in the grid.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);

			if (this.ControlTitle != null) { properties.Add("ControlTitle", this.ControlTitle); }

			properties.Add("ControlCheckValue", this.CheckedValue);			
			properties.Add("ControlUnCheckValue", this.UncheckValue);
			properties.Add("NotifyContextChange", NotifyContextChange);			
		}

		/// <summary>
		/// Writes a static radio group: the fixed Values list, its layout direction and the
		/// empty-item settings.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);

			if (this.Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}

			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);

			if(EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}
				
		/// <summary>
		/// EditAutocomplete carries Suggest as an integer. The filter, MaxItems, sort and case keys
		/// are written whatever Suggest or InputType holds, so values hidden in the grid are still
		/// written.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, Object> properties)
		{
			properties.Add("ControlType", (int)this.ControlType);
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
			}

			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", (this.Conditions.Data));
			}

			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", (this.InstantiatedAttributes.Data));
			}

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", (object)this.SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", (object)this.CaseSensitive);

			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		#endregion

		#region IIsVisibleProperty Members

		/// <summary>
		/// Gets a value that indicates whether the property is visible in the OD properties grid
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <param name="propertyBag">Design properties collection</param>
		/// <returns>true if the property is visible in the OD properties grid or false otherwise</returns>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{           
			LanviRaControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;

			// Most cases read sibling values from propertyBag rather than from this node. Example:
			// ControlType EDIT, Suggest No and InputType Descriptions show ItemValues and
			// ItemDescriptions but hide SortDescriptions, FilterOperator, SuggestMaxItems and
			// CaseSensitive.
			switch (propertyName)
			{
				case "DataProvider":
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
				case "Parameters":
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Example: a DYNAMIC_LISTBOX with DataSourceFrom DataProvider shows these four
					// properties. The same control set to Attributes hides them and shows
					// ItemValues and ItemDescriptions instead.
					return ((controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX) && dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider);

				case "Conditions":
				case "InstantiatedAttributes":
					// ControlType comes from the bag here, but DataSourceFrom, Suggest and
					// InputType are read from this node's stored values.
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					if (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX)
					{
						return (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes);
					}
					if (controlType != LanviRaControlType_Enum.EDIT)
					{
						return false;
					}
					// For EDIT, these show when Suggest is on or InputType is Descriptions, the
					// same rule that shows ItemValues.
					return (this.Suggest != ATT.Suggest_Enum.No || this.InputType == ATT.InputType_Enum.Descriptions);

				case "ItemValues":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					if (controlType == LanviRaControlType_Enum.EDIT)
					{
						// EDIT shows ItemValues for either suggest or description input. Dynamic
						// types show it unless they are fed by a data provider; every other type
						// hides it.
						return (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
					}
					if (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX)
					{
						return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
					}
					return false;
					
				case "ItemDescriptions":
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					if (controlType == LanviRaControlType_Enum.EDIT)
					{
						// Unlike ItemValues, Suggest alone does not show descriptions for an edit;
						// only Descriptions input does.
						return (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions);
					}
					if (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX)
					{
						return (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider);
					}
					return false;

				case "SortDescriptions":
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					if (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX)
					{
						return true;
					}
					// Dynamic types always show sorting; an edit shows it only when Suggest is on.
					return (controlType == LanviRaControlType_Enum.EDIT && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
					
				case "Suggest":
				case "InputType":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.EDIT;
					
				case "FilterOperator":
				case "SuggestMaxItems":
				case "CaseSensitive":
					return (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.EDIT && propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
					
				case "EmptyItem":
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					// Covers the five list-like types; EDIT, CHECKBOX and SWITCH never show the
					// empty-item settings.
					return (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX || controlType == LanviRaControlType_Enum.COMBO || controlType == LanviRaControlType_Enum.LISTBOX || controlType == LanviRaControlType_Enum.RADIO);
					
				case "EmptyItemText":
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					// Requires both EmptyItem set in the bag and one of the same five types.
					return (propertyBag.GetPropertyValue<bool>("EmptyItem") && (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX || controlType == LanviRaControlType_Enum.COMBO || controlType == LanviRaControlType_Enum.LISTBOX || controlType == LanviRaControlType_Enum.RADIO));

				case "DataSourceFrom":
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					return (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX);

				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.CHECKBOX;
					
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.SWITCH;
					
				case "RadioDirection":
					return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.RADIO;
					
				case "Values":
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					return (controlType == LanviRaControlType_Enum.COMBO || controlType == LanviRaControlType_Enum.LISTBOX || controlType == LanviRaControlType_Enum.RADIO);

				default:
					// A name with no case throws a WebPanelDesignerException that names the
					// property and this node's Path.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path)); //Should never happen
			}
		}

		#endregion

		#region IValidProperty Members

		/// <summary>
		/// Determines whether the property is valid
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <param name="propertyBag">Design properties collection</param>
		/// <param name="value">Property to validate</param>
		/// <returns>true if the property is valid or false otherwise</returns>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			LanviRaControlType_Enum controlType;
			ATT.DataSourceFrom_Enum dataSourceFrom;

			// value is the value being checked, read separately from the sibling values in
			// propertyBag. Example: a DYNAMIC_COMBO fed by Attributes with a null ItemValues gives
			// false; switch the source to DataProvider and the same null passes.
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
					if (propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") != LanviRaControlType_Enum.CHECKBOX) { return true; }					

					// The as cast means a value that is not a string counts as empty and fails.
					return (!string.IsNullOrEmpty(value as string));	

				case "ItemValues":
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == LanviRaControlType_Enum.EDIT)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							// Here the requirement is only non-null; IsVisibleProperty uses the
							// same Suggest and InputType rule to show the property.
							return (value != null);
						}
						return true;
					}
					if (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX)
					{
						return (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null);
					}
					return true;

				case "ItemDescriptions":				
					controlType = propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType");
					dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == LanviRaControlType_Enum.EDIT)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
						{
							return (value != null);
						}
						return true;
					}
					if (controlType == LanviRaControlType_Enum.DYNAMIC_COMBO || controlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX)
					{
						return (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null);
					}
					return true;

				case "DataProviderItemValues":
					// Passes when the source is not DataProvider or nothing has been entered yet;
					// empty names are left for InternalValidateData to report.
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
					{
						return true;
					}
					// Uses the DataProvider currently in the bag, which may differ from the stored
					// one. A provider that does not resolve, or has no OutputSDT, also passes.
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

				case "DataProviderItemDescriptions":
					if (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider || value == null)
					{
						return true;
					}
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName)); //should never happen
			}
		}

		#endregion

		#region INodeValidateData Members

		/// <summary>
		/// Adds an OutputError for each problem found and returns false if there was any. Checks
		/// run in order: the switch generator, whether this control type uses a data provider at
		/// all, the provider and its OutputSDT, then the value and description item names. Some
		/// failures return at once, while others only clear valid so that later checks still run.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;

			if (this.ControlType == LanviRaControlType_Enum.SWITCH)
			{
				// SWITCH is accepted only when the root element's WebFormGenerator is V1.
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.V1)
				{
					output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new FormDesignerPosition(this)));
					valid = false;
				}
			}

			// Only dynamic combos, dynamic list boxes and edits whose InputType is Descriptions go
			// on to the data-provider checks. Example: a COMBO, or an EDIT with Suggest on,
			// returns here with whatever the switch check set.
			if (this.ControlType != LanviRaControlType_Enum.DYNAMIC_COMBO && this.ControlType != LanviRaControlType_Enum.DYNAMIC_LISTBOX)
			{
				if (this.ControlType != LanviRaControlType_Enum.EDIT || this.InputType != ATT.InputType_Enum.Descriptions)
				{
					return valid;
				}
			}

			// Controls fed by attributes need no further checks.
			if (this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
			{
				return valid;
			}

			if (this.DataProvider == null)
			{
				output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// A reference that resolves to something other than a DataProvider gets the same
			// message as a missing one.
			DataProvider dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
			if (dataProvider == null)
			{
				output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}
			// The output structure comes from the provider's OutputSDT property, resolved in the
			// provider's own model.
			Jalnora.Genexus.Common.Objects.SDT dpSDT = dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as Jalnora.Genexus.Common.Objects.SDT;

			if (dpSDT == null)
			{
				output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			string itemValue = this.DataProviderItemValues;

			if (string.IsNullOrEmpty(itemValue))
			{
				output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
				// A bad or missing item value does not stop the description checks, so both errors
				// can be reported in one pass.
				valid = false;
			}
			else if (!(dpSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(itemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, itemValue, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}

			string itemDescription = this.DataProviderItemDescriptions;

			if (string.IsNullOrEmpty(itemDescription))
			{
				output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// Same case-insensitive scan of the root's direct items; the item is kept because its
			// Type is checked next.
			SDTItem foundItem = (dpSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(itemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem);
			if (foundItem == null)
			{
				output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, itemDescription, dataProvider.Name), MessageLevel.Error, new FormDesignerPosition(this)));
				return false;
			}

			// Accepts the three string storage types for the description. Any other type adds an
			// error but still returns through the valid flag.
			if (foundItem.Type != eDBType.CHARACTER && foundItem.Type != eDBType.LONGVARCHAR && foundItem.Type != eDBType.VARCHAR)
			{
				output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, itemValue), MessageLevel.Error, new FormDesignerPosition(this)));
				valid = false;
			}

			return valid;
		}

		/// <summary>
		/// Returns true when there is nothing to check against, that is, no provider or no
		/// OutputSDT. Otherwise it asks the root for an item named value.ToString() through
		/// Root.GetItem, rather than through the case-insensitive scan InternalValidateData uses.
		/// </summary>
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null) { return true; }

			Jalnora.Genexus.Common.Objects.SDT sdt = dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			return (sdt == null || sdt.SDTStructure.Root.GetItem(value.ToString()) != null);
		}

		/// <summary>
		/// A null reference gives null without resolving anything; an object that resolves to
		/// another type also gives null because of the as cast.
		/// </summary>
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		#endregion

		#region IGetTypedObject Members

		/// <summary>
		/// Gets the typed object of the node
		/// </summary>
		/// <returns>The element's typed object</returns>
		public ITypedObject GetTypedObject()
		{
			// The typed object comes from the parent node: a VariableNode's BasedOn key or an
			// AttributeNode's Attribute, each resolved in the form's model. A parent with neither
			// set gives null, and a parent of any other type throws.
			if (this.Parent is VariableNode)
			{
				if ((this.Parent as VariableNode).BasedOn == null)
				{
					return null;
				}

				return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as ITypedObject;
			}
			else if (this.Parent is AttributeNode)
			{
				if ((this.Parent as AttributeNode).Attribute == null)
				{
					return null;
				}

				return ((this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject);
			}

			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		#endregion

		#region INodeGetDefaultValue Members

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;
			// Returns true for the three handled names, possibly with a null value; any other name
			// throws.
			switch (propertyName)
			{
				case "ItemValues":
					// Only a variable parent that is based on an attribute gets a default, which
					// reuses that attribute's key. An attribute parent, or any parent that is not
					// a variable, gets null.
					if (!(this.Parent is VariableNode))
					{
						value = null;
						return true;
					}

					VariableNode variable = this.Parent as VariableNode;
					if (variable.IsBasedOnAttribute())
					{
						value = new BasedOnReference(variable.BasedOn.ObjKey);						
					}
					else
					{
						value = null;
					}

					return true;

				case "DataProviderItemValues":
					dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = this.GetFirstSDTItemByType(dataProvider, this.GetDataType(this.Parent as BaseDesignerNode));

					return true;

				case "DataProviderItemDescriptions":
					dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
					value = null;
					if (dataProvider != null)
						value = this.GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);

					return true;
			}
				
			throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path)); //should never happen
		}

		#endregion

		#region

		/// <summary>
		/// Goes through the root's SDTItem children in the order GetItems returns them and gives
		/// the name of the first leaf whose type is exactly the one asked for. It gives null when
		/// there is no OutputSDT or no item matches.
		/// </summary>
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			Jalnora.Genexus.Common.Objects.SDT outputSDT = dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
			if (outputSDT == null)
				return null;

			foreach (SDTItem item in outputSDT.SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem)
				{
					if (item.Type == type)
						return item.Name;
				}
			}

			return null;
		}

		#endregion

		#region Private Methods Section

		/// <summary>
		/// An attribute parent gives the attribute's own Type. A variable gives the Type of its
		/// BasedOn typed object, or NUMERIC when it has none; any other node throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			VariableNode variableNode;

			if (node is AttributeNode)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else if (node is VariableNode)
			{
				variableNode = node as VariableNode;

				if (variableNode.BasedOn != null)
				{
					return variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model).Type;
				}
				else
				{					
					return eDBType.NUMERIC;
				}
			}
			
			throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Yields at most one variable, and only for a dynamic combo or list box that is fed by a
		/// data provider and whose GetParent&lt;AdvancedFilters&gt;() finds a node. When the
		/// provider's OutputCollection is true the variable is defined on the whole OutputSDT;
		/// otherwise it is defined on the level named by the root's CollectionItemName.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			if (this.ControlType == LanviRaControlType_Enum.DYNAMIC_COMBO || this.ControlType == LanviRaControlType_Enum.DYNAMIC_LISTBOX)
			{
				if (this.GetParent<AdvancedFilters>() != null && this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					KBObject dataProviderObject = this.DataProvider.GetKBObject(this.FormDesignerPart.Model);
					Jalnora.Genexus.Common.Objects.SDT outputSDT = dataProviderObject.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
					bool outputCollection = dataProviderObject.GetPropertyValue<bool>("OutputCollection");
				
					Variable var = new Variable(varPart);

					if (outputCollection)
					{
						CommonHelpers.DefineVariableOnSDT(var, outputSDT);
					}
					else
					{
						CommonHelpers.DefineVariableOnSDTLevel(var, outputSDT, outputSDT.SDTStructure.Root.CollectionItemName);
					}
				
					// The key matches the VariableDefAttribute on the class, which supplies the
					// variable's name pattern.
					yield return new FormVariable(var, "DataProviderSdtItem");
				}
			}												
		}

		/// <summary>
		/// Returns a fixed help page identifier for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
		#endregion
	}
}
