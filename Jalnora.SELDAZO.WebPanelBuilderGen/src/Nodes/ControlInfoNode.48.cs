/*
 * Holds the settings of one form control whose parent node is an attribute or a variable, and
 * turns them into a flat dictionary of generator keys. Each property is stored in the base node's
 * property bag, and its attributes name resolvers that the designer calls back through
 * IsVisibleProperty, IsValid and GetDefaultValue. Each of those switches on the property name and
 * reads sibling values from the bag it is given. GetControlInfoProperties picks a per-type writer
 * from ControlType, InternalValidateData reports data-provider and switch errors, and GetVariables
 * supplies a private SDT-item variable; the data-provider helpers all resolve objects through
 * FormDesignerPart.Model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The VariableDef on the next line declares the private DataProviderSdtItem variable that
	/// GetVariables fills; its name comes from the template with this node's InternalName
	/// substituted in.
	/// </summary>
	[NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), ImageProperties = "ControlType", InternalNameVisible = false)]
	[VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Private, "DP_SDT_ITEM_{InternalName}", true)]
	public class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
	{
		#region Properties

		/// <summary>
		/// ControlType drives nearly everything: it selects the writer in GetControlInfoProperties
		/// and gates most visibility, validity and validation rules below.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		[DefaultValue(ATT.ControlType_Enum.Edit)]
		public LanviRaControlType_Enum ControlType
		{
			get { return GetPropertyValue<LanviRaControlType_Enum>();  }
			set { this.SetPropertyValue("ControlType", value); }
		}

		/// <summary>
		/// Visible only for Edit controls. Any value other than None makes ItemValues,
		/// SortDescriptions, CaseSensitive, SuggestMaxItems and FilterOperator visible, and makes
		/// ItemValues required.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.Suggest_Enum.None)]		
		public ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<ATT.Suggest_Enum>();  }
			set { this.SetPropertyValue("Suggest", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool NotifyContextChange
		{
			get { return GetPropertyValue<bool>();  }
			set { this.SetPropertyValue("NotifyContextChange", value); }
		}

		/// <summary>
		/// Visible only for Edit controls. When set to DataProvider, ItemValues and
		/// ItemDescriptions become visible and required, and InternalValidateData runs its
		/// data-provider checks for the edit.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<ATT.InputType_Enum>(); }
			set { this.SetPropertyValue("InputType", value); }
		}

		/// <summary>
		/// Visible only for dynamic combo and list boxes. Choosing DataProvider hides ItemValues
		/// and ItemDescriptions and shows DataProvider, Parameters and the two DataProviderItem
		/// fields instead.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]		
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<ATT.DataSourceFrom_Enum>(); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}

		/// <summary>
		/// Resolved against FormDesignerPart.Model. Its output SDT is the source for the defaults
		/// and validation of DataProviderItemValues and DataProviderItemDescriptions.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		public KBObjectReference DataProvider
		{
			get { return GetPropertyValue<KBObjectReference>(); }
			set { this.SetPropertyValue("DataProvider", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]		
		public ObjectParametersType Parameters
		{
			get { return GetPropertyValue<ObjectParametersType>(); }
			set { this.SetPropertyValue("Parameters", value); }
		}

		/// <summary>
		/// Its default comes from GetDefaultValue and is set only when the parent is a variable
		/// based on an attribute. Writers emit it only when its BasedOn is dataprovider, and then
		/// they emit the referenced object's name.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public BasedOnReference ItemValues
		{
			get { return this.GetPropertyValue<BasedOnReference>(); }
			set { this.SetPropertyValue("ItemValues", value); }
		}

		/// <summary>
		/// Writers emit this only when its BasedOn is dataprovider, under the
		/// ControlItemDescription key.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]		
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		public BasedOnReference ItemDescriptions
		{
			get { return this.GetPropertyValue<BasedOnReference>(); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a field in the data provider's output SDT. The default is the first
		/// leaf field whose type matches the parent attribute or variable.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return this.GetPropertyValue<string>(); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// Holds the name of an output SDT field. The default is the first CHARACTER leaf, and
		/// InternalValidateData accepts only CHARACTER, VARCHAR or LONGVARCHAR fields.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]		
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return this.GetPropertyValue<string>(); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}

				
		[NodePropertyDefinition]
		[Category("Control Info")]		
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>();  }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}


		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]		
		public ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<ATT.FilterOperator_Enum>();  }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>();  }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}

		/// <summary>
		/// Only the Edit writer emits this value, under the key MaxItems.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>();  }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}

				
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>();  }
			set { this.SetPropertyValue("EmptyItem", value); }
		}

		/// <summary>
		/// The static combo, list box and radio writers emit this text only when EmptyItem is true,
		/// while both dynamic writers always emit it.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[DefaultValue("GX_EmptyItemText")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>();  }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>();  }
			set { this.SetPropertyValue("ControlTitle", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Checked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchCheckedValue
		{
			get { return GetPropertyValue<string>();  }
			set { this.SetPropertyValue("SwitchCheckedValue", value); }
		}
		
		
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("Unchecked Value")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string SwitchUncheckedValue
		{
			get { return GetPropertyValue<string>();  }
			set { this.SetPropertyValue("SwitchUncheckedValue", value); }
		}

		/// <summary>
		/// IsValid requires this value to be non-empty when the control is a check box.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>();  }
			set { this.SetPropertyValue("CheckedValue", value); }
		}
				
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>();  }
			set { this.SetPropertyValue("UncheckValue", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[BaseDesignerNodeVisibleResolver("ControlType")]		
		public ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<ATT.RadioDirection_Enum>();  }
			set { this.SetPropertyValue("RadioDirection", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ConditionType Conditions
		{
			get { return GetPropertyValue<ConditionType >();  }
			set { this.SetPropertyValue("Conditions", value); }
		}

		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<ParseAttributesList>();  }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}

		/// <summary>
		/// Emitted as ControlValues, as the string produced by the TypeDescriptor converter for
		/// this value.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]		
		public CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<CT_GXTXVAL_type>(); }
			set { this.SetPropertyValue("Values", value); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Each writer uses Dictionary.Add, so the dictionary must not already hold any key it
		/// writes; a duplicate throws ArgumentException. A ControlType with no case here adds
		/// nothing.
		/// </summary>
		internal void GetControlInfoProperties(Dictionary<string, object> properties)
		{  
			switch (ControlType)
			{							
				case LanviRaControlType_Enum.Edit:
					SetEditControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.CheckBox:
					SetCheckBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.ComboBox:
					SetComboBoxControlInfo(ref properties);
					break;	
				case LanviRaControlType_Enum.DynamicComboBox:	
					SetDynamicComboBoxControlInfo(ref properties);
					break;	
				case LanviRaControlType_Enum.DynamicListBox:
					SetDynamicListBoxControlInfo(ref properties);
					break;	
				case LanviRaControlType_Enum.ListBox:
					SetListBoxControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.RadioButton:
					SetRadioButtonControlInfo(ref properties);
					break;
				case LanviRaControlType_Enum.Switch:
					SetSwitchControlInfo(ref properties);
					break;

			}
		}

		/// <summary>
		/// Unlike the other writers, this one emits ControlType as the string "Switch" rather than
		/// as the enum's integer value.
		/// </summary>
		private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
		{
            properties.Add("ControlType", "Switch");
			// The Properties block is built only when at least one of the two values is set. For
			// example, a checked value with no unchecked value produces a block holding only the
			// CheckedValue fragment.
			if (!string.IsNullOrEmpty(SwitchCheckedValue) || !string.IsNullOrEmpty(SwitchUncheckedValue))
			{
				StringBuilder controlRenderedProperties = new StringBuilder();
                controlRenderedProperties.Append("<Properties>");
				if (!string.IsNullOrEmpty(SwitchCheckedValue))
					controlRenderedProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", SwitchCheckedValue));
				if (!string.IsNullOrEmpty(SwitchUncheckedValue))
			   		controlRenderedProperties.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", SwitchUncheckedValue));
                controlRenderedProperties.Append("</Properties>");
	            properties.Add("WebUserControlProperties", controlRenderedProperties.ToString());
			}
		}

		/// <summary>
		/// Writes the same keys, in the same way, as SetComboBoxControlInfo.
		/// </summary>
		private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
			{
			   properties.Add("ControlType", (int)ControlType);
			   properties.Add("AddEmptyItem", EmptyItem);
			   if (EmptyItem)
			   	   properties.Add("EmptyItemText", EmptyItemText);
			   properties.Add("NotifyContextChange", NotifyContextChange);
			   if (Values != null)
			   {
					var converter = TypeDescriptor.GetConverter(Values);
					properties.Add("ControlValues", converter.ConvertToString(Values));
			   }
			}
		/// <summary>
		/// Emits the keys for a dynamic list box. The DataSourceFrom key is added only for the
		/// Attributes and DataProvider values, written as their names; any other value adds no key.
		/// </summary>
		private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
				properties.Add("DataProvider", DataProvider);

			if (Parameters != null)
				properties.Add("DataProviderParameters", Parameters.Data);

			// The key holds the name of the object found under ObjKey, not the reference itself.
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.dataprovider)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.dataprovider)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// ControlWhere is added only when the condition text is non-blank after trimming; the
			// dynamic combo writer checks only for null.
			if ((Conditions!=null) && !string.IsNullOrEmpty(((string)Conditions.Data).Trim()))
			   properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			if (DataProviderItemValues != null)
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

			// These keys are written whatever their visibility. They hold the stored or default
			// values even when the designer hides them.
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// Emits the same keys as the dynamic list box writer, except that CaseSensitive is left
		/// out.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("InputType", (int)InputType);

			if (DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
				properties.Add("DataSourceFrom", "Attributes");
			else if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
            	properties.Add("DataSourceFrom", "DataProvider");

			if (DataProvider != null)
            	properties.Add("DataProvider", DataProvider);
            
			if (Parameters != null)
                properties.Add("DataProviderParameters", Parameters.Data);

            if (ItemValues != null && ItemValues.BasedOn == BasedOnType.dataprovider)
                properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
            if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.dataprovider)
                properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

            if (DataProviderItemValues != null)
                properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			if (DataProviderItemDescriptions != null)
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
						           
			// ControlWhere is added whenever Conditions is non-null, even if its text is blank.
			if (Conditions != null)
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
                properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

            properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// AddEmptyItem is always written, while EmptyItemText is written only when it is true.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
            properties.Add("NotifyContextChange", NotifyContextChange);
			if (Values != null)
			{
				var converter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", converter.ConvertToString(Values));
			}
		}
		/// <summary>
		/// The check and uncheck values are added even when null. IsValid is the only place that
		/// asks for them to be non-empty.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("ControlType", (int)ControlType);
			if (ControlTitle !=null)
				properties.Add("ControlTitle", ControlTitle);
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
            properties.Add("NotifyContextChange", NotifyContextChange);
		}

		/// <summary>
		/// RadioDirection is emitted as its integer value under ControlDirection.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{ 
			properties.Add("ControlType", (int)ControlType);
			if (Values != null)
			{
				var converter = TypeDescriptor.GetConverter(Values);
				properties.Add("ControlValues", converter.ConvertToString(Values));
			}
			properties.Add("ControlDirection", (int)RadioDirection);
            properties.Add("NotifyContextChange", NotifyContextChange);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
				properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// Emits the keys for an Edit control. Suggest is written as EditAutocomplete, and the
		/// suggest keys are added even when Suggest is None.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{   properties.Add("ControlType", (int)ControlType);	
			
			properties.Add("EditAutocomplete", (int)Suggest);
			properties.Add("InputType", (int)InputType);

			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.dataprovider)
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.dataprovider)
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);

			// Same blank-text check as the dynamic list box writer.
			if ((Conditions!=null) && !string.IsNullOrEmpty(((string)Conditions.Data).Trim()))
				properties.Add("ControlWhere", Conditions.Data);

			if (InstantiatedAttributes != null)
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);

			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
			properties.Add("NotifyContextChange", NotifyContextChange);
		}

		public override int GetHelpPageId()
		{
			return 20028;
		}
		#endregion

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Reads sibling values from propertyBag rather than from this node's own properties. Any
		/// property name without a case throws, so every property that carries a visible resolver
		/// needs a case here.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					// Example: with ControlType Combo, both Suggest and InputType are hidden.
					return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit);
				case "DataSourceFrom":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return controlType == ATT.ControlType_Enum.DynamicComboBox
							|| controlType == ATT.ControlType_Enum.DynamicListBox;
					}
				case "Values":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						// Only the static item lists (combo, list box and radio group) show the
						// fixed Values list.
						return controlType == ATT.ControlType_Enum.Combo 
										 || controlType == ATT.ControlType_Enum.ListBox
										 || controlType == ATT.ControlType_Enum.RadioGroup;
					} 
				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				case "DataProvider":
				case "Parameters":
				{
					ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// Both conditions must hold: a dynamic combo with DataSourceFrom Attributes
					// hides all four of these properties.
					return (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
						&& dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
				} 
				// For an Edit, the property shows with a suggest mode or with a DataProvider input
				// type. For dynamic controls it shows only when the source is not a data provider,
				// and every other type hides it.
				case "ItemValues":
				{	ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");	

					ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					if (controlType == ATT.ControlType_Enum.Edit)
						return propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None
							|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.DataProvider;
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					   return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
					return false;
				} 
				// For an Edit, this differs from ItemValues: a suggest mode alone does not show
				// it, and only the DataProvider input type does.
				case "ItemDescriptions":
					{
						ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
						
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if (controlType == ATT.ControlType_Enum.Edit)
						   return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.DataProvider;
						else if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
							return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
						else
						{	
							return false;
						}
					}
				// Always visible for dynamic controls; for an Edit it is visible only when a
				// suggest mode is set.
				case "SortDescriptions":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
							return true;
						return controlType == ATT.ControlType_Enum.Edit
							&& propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
					}
				case "RadioDirection":
					return (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.RadioGroup);
				case "CaseSensitive":
				case "SuggestMaxItems":
				case "FilterOperator":
					// Example: an Edit with Suggest None hides all three properties, whatever its
					// InputType.
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.Edit
						&& propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None;
				case "EmptyItem":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return controlType == ATT.ControlType_Enum.DynamicComboBox
							|| controlType == ATT.ControlType_Enum.DynamicListBox
							|| controlType == ATT.ControlType_Enum.Combo
							|| controlType == ATT.ControlType_Enum.ListBox
							|| controlType == ATT.ControlType_Enum.RadioGroup;
					}
				case "EmptyItemText":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						return propertyBag.GetPropertyValue<bool>("EmptyItem")
							&& (controlType == ATT.ControlType_Enum.DynamicComboBox
								|| controlType == ATT.ControlType_Enum.DynamicListBox
								|| controlType == ATT.ControlType_Enum.Combo
								|| controlType == ATT.ControlType_Enum.ListBox
								|| controlType == ATT.ControlType_Enum.RadioGroup);
					}
				// Unlike the other cases, DataSourceFrom, Suggest and InputType are read here from
				// this node's own properties; only ControlType comes from propertyBag.
				case "Conditions":
				case "InstantiatedAttributes":
					{
						ATT.ControlType_Enum controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						if ((controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
							&& DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
							return true;
						if (controlType == ATT.ControlType_Enum.Edit)
							return Suggest != ATT.Suggest_Enum.None || InputType == ATT.InputType_Enum.DataProvider;
						return false;
					}
				case "ControlTitle":
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox;
				case "SwitchCheckedValue":
				case "SwitchUncheckedValue":
					{
						// This case reads ControlType as LanviRaControlType_Enum, because Switch
						// is a value of that enum.
						return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
					}
				default:
					// Reached for any property name without a case above; the message includes the
					// name and this node's Path.
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
			}

			
		}

		#endregion

		#region INodeValidProperty Members

		/// <summary>
		/// Returns true for any property that does not apply to the current control type, so only
		/// the relevant combinations are checked. Unknown property names throw.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "CheckedValue":
				case "UncheckValue":
				{
					if (propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType") == ATT.ControlType_Enum.CheckBox)
						return !string.IsNullOrEmpty(value as string);
					return true;
				}
				case "ItemValues":
				{
					var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
					var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// For an Edit, a value is required once a suggest mode or the DataProvider
					// input type is set. Example: Suggest None with any other input type accepts
					// null.
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.None
							|| propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.DataProvider)
							return value != null;
						return true;
					}
					if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						// When a data provider is the source, this property is hidden and any
						// value passes; otherwise a dynamic control needs a value.
						if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
							return true;
						return value != null;
					}
					return true;
				} 
				case "ItemDescriptions":
				{
					var controlType = propertyBag.GetPropertyValue<ATT.ControlType_Enum>("ControlType");
						var dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (controlType == ATT.ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.DataProvider)
							return value != null;
						return true;
					}
					else if (controlType == ATT.ControlType_Enum.DynamicComboBox || controlType == ATT.ControlType_Enum.DynamicListBox)
					{
						if (dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
							return true;
						return value != null;
					}
					else
					{
						return true;
					}
				} 
				case "DataProviderItemValues":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					// A null value passes here; InternalValidateData reports an empty field name
					// separately.
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					// If the DataProvider reference is missing or does not resolve to a data
					// provider, the helper returns true, so this check passes.
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
				}
				case "DataProviderItemDescriptions":
				{
					ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
					if (dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider || value == null)
						return true;
					return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
				}

				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
		/// <summary>
		/// Collects every error rather than stopping at the first, attaching this node's position
		/// to each one, and returns false if any was added.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool valid = true;
			// A switch is reported unless the root WebFormNode uses the RWD generator.
			if (ControlType == LanviRaControlType_Enum.Switch
				&& (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
			{
				output.Add(new OutputError(Messages.SwitchOnlyAvailableInRWD, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition[] { new FormDesignerPosition(this) }));
				valid = false;
			}

			// The data-provider checks cover dynamic combos and lists, and Edits whose InputType
			// is DataProvider. Either way they run only when DataSourceFrom is DataProvider.
			if (ControlType == LanviRaControlType_Enum.DynamicComboBox || ControlType == LanviRaControlType_Enum.DynamicListBox
				|| (ControlType == LanviRaControlType_Enum.Edit && InputType == ATT.InputType_Enum.DataProvider))
			{
				if (DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					if (DataProvider == null)
					{
						output.Add(new OutputError(Messages.DataProviderPropertyCannotBeEmpty, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition[] { new FormDesignerPosition(this) }));
						valid = false;
					}
					else
					{
		                var dataProviderItem = DataProvider.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
                        // The output SDT comes from the data provider's OutputSDT property,
                        // resolved in the data provider's own model.
                        SDT dataProviderItemOutputSDT = dataProviderItem.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProviderItem.Model) as SDT;
                        if (dataProviderItemOutputSDT == null)
                        {
                            output.Add(new OutputError(string.Format(Messages.DataProviderOutputSDTNotFound, dataProviderItem.Name), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition[] { new FormDesignerPosition(this) }));
                            valid = false;
                        }
                        else
                        {
		                    string dpItemValue = DataProviderItemValues;
		                    if (string.IsNullOrEmpty(dpItemValue))
		                    {
		                        output.Add(new OutputError(Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition[] { new FormDesignerPosition(this) }));
		                        valid = false;
		                    }
                            else if (!(dataProviderItemOutputSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
                            {
                                // The value field must be a direct child of the SDT root that is
                                // an SDTItem, matched by name ignoring case, so "code" matches a
                                // field named Code.
                                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemValue, dataProviderItem.Name), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition[] { new FormDesignerPosition(this) }));
                                valid = false;
                            }

		                    // The description check runs even when the value check failed, so both
		                    // errors can be reported in a single pass.
		                    string dpItemDescription = DataProviderItemDescriptions;
		                    if (string.IsNullOrEmpty(dpItemDescription))
		                    {
		                        output.Add(new OutputError(Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition[] { new FormDesignerPosition(this) }));
		                        valid = false;
		                    }
		                    else
		                    {
	                            SDTItem sdtFieldDescription = dataProviderItemOutputSDT.SDTStructure.Root.Items.FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
	                            if (sdtFieldDescription == null)
	                            {
	                                output.Add(new OutputError(string.Format(Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProviderItem.Name), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition[] { new FormDesignerPosition(this) }));
	                                valid = false;
	                            }
	                            else if (sdtFieldDescription.Type != Jalnora.Genexus.Common.eDBType.CHARACTER
	                            	&& sdtFieldDescription.Type != Jalnora.Genexus.Common.eDBType.VARCHAR
	                            	&& sdtFieldDescription.Type != Jalnora.Genexus.Common.eDBType.LONGVARCHAR)
	                            {
	                                output.Add(new OutputError(string.Format(Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), Jalnora.Common.Diagnostics.MessageLevel.Error, new FormDesignerPosition[] { new FormDesignerPosition(this) }));
	                                valid = false;
	                            }
		                    }
                        }
					}
				}
			}
			return valid;
		}

		/// <summary>
		/// A missing provider or output SDT is treated as valid. Otherwise the result depends on
		/// whether Root.GetItem finds the value's string form.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;
			SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			if (outputSDT == null)
				return true;
			return outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null;
		}

		#endregion
		
		#region IGetTypedObject Members

		/// <summary>
		/// A null reference gives null, and so does an object that is not a DataProvider, through
		/// the as cast.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;
			return objectReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}

		/// <summary>
		/// Walks the root's SDTItem entries in order and returns the name of the first leaf whose
		/// type matches. Example: for fields Id NUMERIC and Name CHARACTER, asking for CHARACTER
		/// gives "Name". It returns null when nothing matches or the output SDT is missing.
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
		{
			SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT;
			if (outputSDT == null)
				return null;
			var output = outputSDT.SDTStructure.Root.GetItems<SDTItem>();
			foreach (SDTItem item in output)
			{				
				if (item.IsLeafItem && item.Type == type)
					return item.Name;
			}
			return null;
		}

		/// <summary>
		/// Gives the data type of the parent, so the default DataProviderItemValues field matches
		/// it. Any parent other than an attribute or variable node throws.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return (((Jalnora.Genexus.Common.Objects.Attribute)((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model))).Type;
			}
			else if (node is VariableNode)
			{
				VariableNode vn = node as VariableNode;
				if (((VariableNode)vn).BasedOn != null)
					return ((ITypedObject)(((VariableNode)vn).BasedOn.GetTypedObject(FormDesignerPart.Model))).Type;
				else 
					return eDBType.NUMERIC; //Avoid null pointer exception. The compiler will take the attribute type anyway.
			}
			else
			{
				throw new WebPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
			}
		}
		/// <summary>
		/// A variable parent yields the object its BasedOn key refers to, or null when it is not
		/// based on anything. An attribute parent yields its attribute, or null when none is set,
		/// and any other parent throws.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
			if (Parent is VariableNode)
			{
				if (((VariableNode)Parent).BasedOn == null)
					return null;
				return KBObject.Get(FormDesignerPart.Model, ((VariableNode)Parent).BasedOn.ObjKey) as ITypedObject;
			}
			if (Parent is AttributeNode)
			{
				if (((AttributeNode)Parent).Attribute == null)
					return null;
				return ((AttributeNode)Parent).Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
			}
			throw new WebPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		#endregion
		#region IGetDefaultPropoery Members

		/// <summary>
		/// Always returns true; a value of null means no default. Unknown names throw, so every
		/// property that carries a default resolver needs a case here.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			Jalnora.Genexus.Common.Objects.DataProvider dataProvider;
			switch (propertyName)
			{
				case "ItemValues":
					{
						if (Parent is VariableNode)
						{
							VariableNode vn = Parent as VariableNode;

							// Only a variable based on an attribute gets a default, namely a
							// reference to that same object. Attribute parents and other variables
							// get null.
							if (vn.IsBasedOnAttribute())
							{
								value = new BasedOnReference(vn.BasedOn.ObjKey);
							}
							else
							{
								value = null;
							}
						}
						else
						{
							value = null;
						}
					} break;

				case "DataProviderItemValues":
					{
						dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							// Casting Parent here means GetDataType throws if the parent is
							// neither an attribute nor a variable node.
							eDBType type = GetDataType((BaseDesignerNode)Parent);
							value = GetFirstSDTItemByType(dataProvider, type);
						}
					} break;
				case "DataProviderItemDescriptions":
					{
						dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
						value = null;
						if (dataProvider != null)
						{
							// Only a CHARACTER field is picked as the default, even though
							// validation also accepts VARCHAR and LONGVARCHAR fields.
							value = GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
						}
					} break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}

			return true;
		}

		#endregion

		#region IVariablesGenerator Members

		/// <summary>
		/// Adds the private DataProviderSdtItem variable declared on the class only for a dynamic
		/// combo or list inside AdvancedFilters whose source is a selected data provider. In every other
		/// case it yields nothing.
		/// </summary>
		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Because this is an iterator, nothing below runs until the caller enumerates the
			// result, and at most one variable is produced.
			ControlInfoNode controlInfo = this;
			if ((controlInfo.ControlType == LanviRaControlType_Enum.DynamicComboBox || controlInfo.ControlType == LanviRaControlType_Enum.DynamicListBox)
				&& controlInfo.GetParent<AdvancedFilters>() != null
				&& controlInfo.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider
				&& controlInfo.DataProvider != null)
			{
				Jalnora.Genexus.Common.Objects.SDT sdt = (controlInfo.DataProvider.GetKBObject(controlInfo.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(controlInfo.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;
				Jalnora.Genexus.Common.Objects.DataProvider dataProviderObj = controlInfo.DataProvider.GetKBObject(controlInfo.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
				// OutputCollection decides how the variable is typed: when it is true, the
				// variable is defined on the whole SDT; when false, it is defined on the level
				// named by the root's CollectionItemName.
				bool outputCollection = dataProviderObj.GetPropertyValue<bool>("OutputCollection");
				Variable variableDataProviderItem = new Variable(varPart);
				if (outputCollection)
				{
					CommonHelpers.DefineVariableOnSDT(variableDataProviderItem, sdt);
				}
				else
				{
					CommonHelpers.DefineVariableOnSDTLevel(variableDataProviderItem, sdt, sdt.SDTStructure.Root.CollectionItemName);
				}
				// The name DataProviderSdtItem must match the VariableDef declared on the class,
				// so the variable is built from that declaration's template.
				yield return new FormVariable(variableDataProviderItem, "DataProviderSdtItem");
			}
		}

		#endregion
	}
}
