/*
 * Holds the control settings of an attribute or variable node in a web-panel designer and turns
 * them into generator properties, checks and variables. Each public property stores its value in
 * the base node's named property store, so each string key must match the name the other methods
 * read from a property bag. IsVisibleProperty, IsValid and GetDefaultValue switch on a setting
 * name and read the other settings from the bag they are given. GetControlInfoProperties runs one
 * writer per control type, and each writer adds its keys to the caller's dictionary.
 * InternalValidateData checks the data-provider setup, and GetVariables yields an SDT-typed
 * variable for dynamic combos and list boxes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Location;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;

using System.ComponentModel;
using Jalnora.Common.Diagnostics;
using Jalnora.Udm.Framework;
using ControlType_Enum = Jalnora.Genexus.Common.Properties.ATT.ControlType_Enum;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
   [VariableDef("DataProviderSdtItem", VariableVisibilityType_Enum.Internal, "DP_SDT_ITEM_{InternalName}", true)]
   public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject, IVariablesGenerator
   {
      /// <summary>
      /// Chooses which writer GetControlInfoProperties runs. Nearly every visibility and validity
      /// rule below reads it, mostly as ControlType_Enum rather than as this property's own enum
      /// type.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [System.ComponentModel.DefaultValue(ATT.ControlType_Enum.Edit)]
      [System.ComponentModel.Description("")]
      public LanviRaControlType_Enum ControlType
      {
         get { return base.GetPropertyValue<LanviRaControlType_Enum>("ControlType"); }
         set { base.SetPropertyValue("ControlType", value); }
      }

      /// <summary>
      /// Shown only for Edit controls. Any value other than None makes FilterOperator,
      /// SuggestMaxItems, CaseSensitive and SortDescriptions visible, and makes ItemValues visible
      /// and required. SetEditControlInfo writes it as the int key EditAutocomplete.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.DefaultValue(ATT.Suggest_Enum.None)]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      public Genexus.Common.Properties.ATT.Suggest_Enum Suggest
      {
         get { return base.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
         set { base.SetPropertyValue("Suggest", value); }
      }

      /// <summary>
      /// Every writer except the Switch writer adds this flag as a bool under the same key,
      /// whatever the control type.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.DefaultValue(false)]
      [System.ComponentModel.Category("Control Info")]
      public bool NotifyContextChange
      {
         get { return base.GetPropertyValue<bool>("NotifyContextChange"); }
         set { base.SetPropertyValue("NotifyContextChange", value); }
      }

      /// <summary>
      /// Shown only for Edit. The Descriptions value makes ItemDescriptions visible and required,
      /// and it brings an Edit control into the data-provider checks of InternalValidateData.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      public ATT.InputType_Enum InputType
      {
         get { return base.GetPropertyValue<ATT.InputType_Enum>("InputType"); }
         set { base.SetPropertyValue("InputType", value); }
      }

      /// <summary>
      /// Shown only for dynamic combo and list boxes. The DataProvider value moves the item source
      /// from the ItemValues and ItemDescriptions attribute references to field names in the
      /// DataProvider object's output SDT.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      public ATT.DataSourceFrom_Enum DataSourceFrom
      {
         get { return base.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
         set { base.SetPropertyValue("DataSourceFrom", value); }
      }

      /// <summary>
      /// Resolved with GetKBObject against the form's model, and its OutputSDT property gives the
      /// structure whose root items can be chosen as value and description fields. The dynamic
      /// writers store the reference object itself, not a name.
      /// </summary>
      [NodePropertyDefinition]
      [KBObjectReferenceSettings(typeof(DataProvider))]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("DataSourceFrom")]
      public KBObjectReference DataProvider
      {
         get { return base.GetPropertyValue<KBObjectReference>("DataProvider"); }
         set { base.SetPropertyValue("DataProvider", value); }
      }

      /// <summary>
      /// Shown only for a dynamic control with the DataProvider source. The dynamic writers add its
      /// Data text as DataProviderParameters when the setting is non-null.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
      public ObjectParametersType Parameters
      {
         get { return base.GetPropertyValue<ObjectParametersType>("Parameters"); }
         set { base.SetPropertyValue("Parameters", value); }
      }

      /// <summary>
      /// GetDefaultValue fills this from a parent variable that is based on an attribute. The Edit
      /// and dynamic writers emit it only when BasedOn is Attribute, writing the name of the object
      /// found by its key in the form's model.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
      [BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
      [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
      [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
      public BasedOnReference ItemValues
      {
         get { return base.GetPropertyValue<BasedOnReference>("ItemValues"); }
         set { base.SetPropertyValue("ItemValues", value); }
      }

      /// <summary>
      /// Required for an Edit only with Descriptions input, not with suggest alone. For dynamic
      /// controls it is required unless the source is a data provider; it is written as
      /// ControlItemDescription under the same attribute-only rule as ItemValues.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
      [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
      [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
      public BasedOnReference ItemDescriptions
      {
         get { return base.GetPropertyValue<BasedOnReference>("ItemDescriptions"); }
         set { base.SetPropertyValue("ItemDescriptions", value); }
      }

      /// <summary>
      /// Holds the name of a field in the data provider's output SDT, not a reference. It defaults
      /// to the first leaf item whose type equals the parent node's data type, and IsValid and
      /// InternalValidateData both check it against that SDT.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Description("ItemValues")]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
      [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
      [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
      [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
      public string DataProviderItemValues
      {
         get { return base.GetPropertyValue<string>("DataProviderItemValues"); }
         set { base.SetPropertyValue("DataProviderItemValues", value); }
      }

      /// <summary>
      /// Defaults to the first CHARACTER leaf field of the output SDT. InternalValidateData also
      /// accepts VARCHAR and LONGVARCHAR fields but rejects any other type.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Description("ItemDescriptions")]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
      [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
      [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
      [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
      public string DataProviderItemDescriptions
      {
         get { return base.GetPropertyValue<string>("DataProviderItemDescriptions"); }
         set { base.SetPropertyValue("DataProviderItemDescriptions", value); }
      }

      /// <summary>
      /// Defaults to true. The dynamic writers and the Edit writer add it as
      /// ControlSortDescription, and the Edit writer adds it even when Suggest is None.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.DefaultValue(true)]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
      [DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
      public bool SortDescriptions
      {
         get { return base.GetPropertyValue<bool>("SortDescriptions"); }
         set { base.SetPropertyValue("SortDescriptions", value); }
      }

      /// <summary>
      /// Shown only for an Edit with suggest on. The dynamic writers and the Edit writer still add
      /// its int value on every call.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
      [DescriptionHelper("Filter operator used to select suggest options.")]
      public ATT.FilterOperator_Enum FilterOperator
      {
         get { return base.GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator"); }
         set { base.SetPropertyValue("FilterOperator", value); }
      }

      /// <summary>
      /// Shown only for an Edit with suggest on. Only the Edit and DynamicListBox writers add it;
      /// the DynamicComboBox writer does not.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
      [DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
      public bool CaseSensitive
      {
         get { return base.GetPropertyValue<bool>("CaseSensitive"); }
         set { base.SetPropertyValue("CaseSensitive", value); }
      }

      /// <summary>
      /// Defaults to 5 and is shown only for an Edit with suggest. The Edit writer adds it
      /// unconditionally under the key MaxItems.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.DefaultValue(5)]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
      [DescriptionHelper("Maximum number of records used in suggest")]
      public int SuggestMaxItems
      {
         get { return base.GetPropertyValue<int>("SuggestMaxItems"); }
         set { base.SetPropertyValue("SuggestMaxItems", value); }
      }

      /// <summary>
      /// Written as AddEmptyItem by every list-like writer. For the static combo, list and radio
      /// writers it also decides whether EmptyItemText is added at all.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.DefaultValue(false)]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      [DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
      public bool EmptyItem
      {
         get { return base.GetPropertyValue<bool>("EmptyItem"); }
         set { base.SetPropertyValue("EmptyItem", value); }
      }

      /// <summary>
      /// The default text is the literal GX_EmptyItemText. The dynamic writers add it whatever
      /// EmptyItem says; the static writers add it only when EmptyItem is true.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.DefaultValue("GX_EmptyItemText")]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
      [DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
      public string EmptyItemText
      {
         get { return base.GetPropertyValue<string>("EmptyItemText"); }
         set { base.SetPropertyValue("EmptyItemText", value); }
      }

      /// <summary>
      /// Shown only for check boxes. The CheckBox writer adds it only when it is non-null, so an
      /// empty string is still written.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      public string ControlTitle
      {
         get { return base.GetPropertyValue<string>("ControlTitle"); }
         set { base.SetPropertyValue("ControlTitle", value); }
      }

      /// <summary>
      /// Used only by a Switch. It is not written as its own key but packed with
      /// SwitchUncheckedValue into the Properties text stored under WebUserControlProperties.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [System.ComponentModel.Description("Checked Value")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      public string SwitchCheckedValue
      {
         get { return base.GetPropertyValue<string>("SwitchCheckedValue"); }
         set { base.SetPropertyValue("SwitchCheckedValue", value); }
      }

      /// <summary>
      /// Used only by a Switch. The Switch writer puts it into the Properties text under the name
      /// UncheckedValue.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [System.ComponentModel.Description("Unchecked Value")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      public string SwitchUncheckedValue
      {
         get { return base.GetPropertyValue<string>("SwitchUncheckedValue"); }
         set { base.SetPropertyValue("SwitchUncheckedValue", value); }
      }

      /// <summary>
      /// Used only by a CheckBox. IsValid refuses a null or empty value while the control is a
      /// check box, and the writer adds it as ControlCheckValue even when null.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      [BaseDesignerNodeValidResolver("ControlType")]
      public string CheckedValue
      {
         get { return base.GetPropertyValue<string>("CheckedValue"); }
         set { base.SetPropertyValue("CheckedValue", value); }
      }

      /// <summary>
      /// Used only by a CheckBox. It follows the same validity rule as CheckedValue and is written
      /// as ControlUnCheckValue.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      [BaseDesignerNodeValidResolver("ControlType")]
      public string UncheckValue
      {
         get { return base.GetPropertyValue<string>("UncheckValue"); }
         set { base.SetPropertyValue("UncheckValue", value); }
      }

      /// <summary>
      /// Defaults to Vertical, through an enum constant from another type. The RadioButton writer
      /// adds it as the int key ControlDirection.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [System.ComponentModel.DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      public ATT.RadioDirection_Enum RadioDirection
      {
         get { return base.GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection"); }
         set { base.SetPropertyValue("RadioDirection", value); }
      }

      /// <summary>
      /// Written as ControlWhere from its Data text. The Edit and DynamicListBox writers skip text
      /// that is blank after trimming; the DynamicComboBox writer adds it whenever the setting is
      /// non-null.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
      public ConditionType Conditions
      {
         get { return base.GetPropertyValue<ConditionType>("Conditions"); }
         set { base.SetPropertyValue("Conditions", value); }
      }

      /// <summary>
      /// Its Data text is written as ControlRestrictedBy by the Edit and dynamic writers whenever
      /// the setting is non-null.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType:DataSourceFrom")]
      public ParseAttributesList InstantiatedAttributes
      {
         get { return base.GetPropertyValue<ParseAttributesList>("InstantiatedAttributes"); }
         set { base.SetPropertyValue("InstantiatedAttributes", value); }
      }

      /// <summary>
      /// The fixed item list of static combo boxes, list boxes and radio buttons. Those writers
      /// turn it into text through its TypeDescriptor converter.
      /// </summary>
      [NodePropertyDefinition]
      [System.ComponentModel.Category("Control Info")]
      [BaseDesignerNodeVisibleResolver("ControlType")]
      public CT_GXTXVAL_type Values
      {
         get { return base.GetPropertyValue<CT_GXTXVAL_type>("Values"); }
         set { base.SetPropertyValue("Values", value); }
      }

   /// <summary>
   /// Runs exactly one writer, chosen by ControlType, and a type with no case adds nothing. Writers
   /// use Dictionary.Add, so an ArgumentException is thrown if the caller's dictionary already
   /// holds any key they add. Most writers store ControlType as its int value, while the Switch
   /// writer stores the text Switch, so readers must handle both value types.
   /// </summary>
   internal void GetControlInfoProperties(Dictionary<string, object> properties)
   {
      switch (this.ControlType)
      {
         case LanviRaControlType_Enum.ComboBox:
            SetComboBoxControlInfo(ref properties);
            break;
         case LanviRaControlType_Enum.DynamicComboBox:
            SetDynamicComboBoxControlInfo(ref properties);
            break;
         case LanviRaControlType_Enum.Edit:
            SetEditControlInfo(ref properties);
            break;
         case LanviRaControlType_Enum.ListBox:
            SetListBoxControlInfo(ref properties);
            break;
         case LanviRaControlType_Enum.DynamicListBox:
            SetDynamicListBoxControlInfo(ref properties);
            break;
         case LanviRaControlType_Enum.CheckBox:
            SetCheckBoxControlInfo(ref properties);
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
   /// Only ControlType is added when both switch values are empty. With checked Y and unchecked
   /// empty, WebUserControlProperties becomes &lt;Properties&gt;, then the helper's text for
   /// CheckedValue with Y, then &lt;/Properties&gt;.
   /// </summary>
   private void SetSwitchControlInfo(ref Dictionary<string, object> properties)
   {
      // Switch
      properties.Add("ControlType", "Switch");

      // Testing both values first means the key is left out entirely instead of holding an empty
      // Properties element.
      if (!string.IsNullOrEmpty(this.SwitchCheckedValue) || !string.IsNullOrEmpty(this.SwitchUncheckedValue))
      {
         StringBuilder buff = new StringBuilder();
         buff.Append("<Properties>");

         if (!string.IsNullOrEmpty(this.SwitchCheckedValue))
         {
            // The helper's string is appended as is between the tags. The names CheckedValue and
            // UncheckedValue inside the block differ from this node's SwitchCheckedValue and
            // SwitchUncheckedValue setting names.
            buff.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("CheckedValue", this.SwitchCheckedValue));
         }

         if (!string.IsNullOrEmpty(this.SwitchUncheckedValue))
         {
            buff.Append(Jalnora.SELDAZO.Common.Helpers.Helpers.GetPropertyObjectString("UncheckedValue", this.SwitchUncheckedValue));
         }

         buff.Append("</Properties>");

         properties.Add("WebUserControlProperties", buff.ToString());
      }
   }

   /// <summary>
   /// Writes a static list box: the int control type, the empty-item flag with optional text,
   /// context notification and the fixed value list.
   /// </summary>
   private void SetListBoxControlInfo(ref Dictionary<string, object> properties)
   {
      //List
      properties.Add("ControlType", (int)this.ControlType);
      
      // When EmptyItem is false the EmptyItemText key is absent, not empty.
      if (this.EmptyItem)
         properties.Add("EmptyItemText", this.EmptyItemText);
      
      properties.Add("NotifyContextChange", this.NotifyContextChange);
      properties.Add("AddEmptyItem", this.EmptyItem);

      // The list is converted by its registered TypeConverter. A null list adds no ControlValues
      // key.
      if (this.Values != null)
         properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
   }

   /// <summary>
   /// Writes the keys of both source styles in one pass. Attribute-based keys and data-provider
   /// keys are each added when their own settings are present, whatever DataSourceFrom says, and
   /// the DataSourceFrom key tells the reader which group applies.
   /// </summary>
   private void SetDynamicListBoxControlInfo(ref Dictionary<string, object> properties)
   {
      // DynamicListBox
      properties.Add("ControlType", (int)this.ControlType);
      properties.Add("InputType", (int)this.InputType);

      if (this.InstantiatedAttributes != null)
         properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
      // The text is trimmed only for the emptiness test; the untrimmed Data is what gets written.
      if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
         properties.Add("ControlWhere", this.Conditions.Data);

      // A reference based on anything other than Attribute writes no key here. The key is resolved
      // in the form's model and only the found object's Name is stored.
      if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
         properties.Add("ControlItemValues", KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
      if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
         properties.Add("ControlItemDescription", KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

      // Only the two known source values are written, as text rather than int. Any other value
      // leaves the DataSourceFrom key out.
      if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
         properties.Add("DataSourceFrom", "Attributes");
      else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
         properties.Add("DataSourceFrom", "DataProvider");

      // The KBObjectReference object itself goes into the dictionary, unlike the text and int
      // values around it.
      if (DataProvider != null)
         properties.Add("DataProvider", DataProvider);

      if (Parameters != null)
         properties.Add("DataProviderParameters", Parameters.Data);

      if (DataProviderItemValues != null)
         properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

      if (DataProviderItemDescriptions != null)
         properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

      // These five keys are added on every call, so EmptyItemText appears even when EmptyItem is
      // false.
      properties.Add("EmptyItemText", this.EmptyItemText);
      properties.Add("FilterOperator", (int)this.FilterOperator);
      properties.Add("ControlSortDescription", this.SortDescriptions);
      properties.Add("CaseSensitive", this.CaseSensitive);
      properties.Add("NotifyContextChange", this.NotifyContextChange);
      properties.Add("AddEmptyItem", this.EmptyItem);
   }

   /// <summary>
   /// Adds the same keys as the dynamic list box writer, minus CaseSensitive. ControlWhere is added
   /// whenever Conditions is non-null, even when its text is blank.
   /// </summary>
   private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
   {
      //Dynamic Combo
      properties.Add("ControlType", (int)this.ControlType);
      properties.Add("InputType", (int)this.InputType);

      if (this.InstantiatedAttributes != null)
         properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
      if (this.Conditions != null)
         properties.Add("ControlWhere", this.Conditions.Data);

      if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
         properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
      if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
         properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

      if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
         properties.Add("DataSourceFrom", "Attributes");
      else if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
         properties.Add("DataSourceFrom", "DataProvider");

      if (DataProvider != null)
         properties.Add("DataProvider", DataProvider);

      if (Parameters != null)
         properties.Add("DataProviderParameters", Parameters.Data);

      if (DataProviderItemValues != null)
         properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);

      if (DataProviderItemDescriptions != null)
         properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);

      properties.Add("EmptyItemText", this.EmptyItemText);
      properties.Add("FilterOperator", (int)this.FilterOperator);
      properties.Add("ControlSortDescription", this.SortDescriptions);
      properties.Add("NotifyContextChange", this.NotifyContextChange);
      properties.Add("AddEmptyItem", this.EmptyItem);
   }

   /// <summary>
   /// Follows the same rules and keys as SetListBoxControlInfo; only the ControlType value differs.
   /// </summary>
   private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
   {
      //Combo
      properties.Add("ControlType", (int)this.ControlType);
      
      if (this.EmptyItem)
         properties.Add("EmptyItemText", this.EmptyItemText);
      
      properties.Add("NotifyContextChange", this.NotifyContextChange);
      properties.Add("AddEmptyItem", this.EmptyItem);

      if (this.Values != null)
         properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
   }

   /// <summary>
   /// Both check values are written even when null or empty. IsValid is what refuses empty values
   /// for a check box.
   /// </summary>
   private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
   {
      //CheckBox
      properties.Add("ControlType", (int)this.ControlType);
      if (this.ControlTitle != null)
         properties.Add("ControlTitle", this.ControlTitle);

      properties.Add("NotifyContextChange", this.NotifyContextChange);
      properties.Add("ControlCheckValue", this.CheckedValue);
      properties.Add("ControlUnCheckValue", this.UncheckValue);
   }

   /// <summary>
   /// Follows the same shape as the static list and combo writers, plus ControlDirection taken from
   /// RadioDirection.
   /// </summary>
   private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
   {
      // RadioButton
      properties.Add("ControlType", (int)this.ControlType);      

      if (this.EmptyItem)
         properties.Add("EmptyItemText", this.EmptyItemText);      
      
      properties.Add("NotifyContextChange", this.NotifyContextChange);
      properties.Add("AddEmptyItem", this.EmptyItem);
      properties.Add("ControlDirection", (int)this.RadioDirection);

      if (this.Values != null)
         properties.Add("ControlValues", TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
   }

    /// <summary>
    /// Adds the suggest settings (EditAutocomplete, FilterOperator, SortDescriptions, MaxItems,
    /// CaseSensitive) on every call, even when Suggest is None. Item references are added only when
    /// they are attribute-based.
    /// </summary>
    private void SetEditControlInfo(ref Dictionary<string, object> properties)
    {
      properties.Add("ControlType", (int)this.ControlType);

      if (this.InstantiatedAttributes != null)
         properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
      // A blank where-clause is left out, which matches the DynamicListBox writer's rule.
      if (this.Conditions != null && !string.IsNullOrEmpty(this.Conditions.Data.Trim()))
         properties.Add("ControlWhere", this.Conditions.Data);

      properties.Add("FilterOperator", (int)this.FilterOperator);
      properties.Add("EditAutocomplete", (int)this.Suggest);

      properties.Add("NotifyContextChange", this.NotifyContextChange);
      properties.Add("InputType", (int)this.InputType);

      if (this.ItemValues != null && this.ItemValues.BasedOn == BasedOnType.Attribute)
         properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
      if (this.ItemDescriptions != null && this.ItemDescriptions.BasedOn == BasedOnType.Attribute)
         properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);

      properties.Add("ControlSortDescription", this.SortDescriptions);

      properties.Add("MaxItems", this.SuggestMaxItems);
      properties.Add("CaseSensitive", this.CaseSensitive);
    }
    #region "IVisibleProperties Members"

      /// <summary>
      /// Answers from the values in the given bag, not from this node's own properties, except in
      /// the Conditions case. A name with no case throws WebPanelDesignerException, carrying the
      /// name and this node's path, so each setting with a visibility resolver needs a case here.
      /// </summary>
      public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
      {
         switch (propertyName)
         {
            // Only the three static types that write ControlValues show the fixed list.
            case "Values":
               {
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  return controlType == ControlType_Enum.ComboBox || controlType == ControlType_Enum.ListBox || controlType == ControlType_Enum.RadioButton;
               }
            // These need both a dynamic control and the DataProvider source. For example,
            // DynamicListBox with Attributes gives false, and DynamicComboBox with DataProvider
            // gives true.
            case "Parameters":
            case "DataProviderItemValues":
            case "DataProviderItemDescriptions":
               {
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                  return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox) &&
                     dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider;
               }
            // For an Edit, either suggest on or Descriptions input is enough; for example, Suggest
            // None with Descriptions gives true. Dynamic types show it only when the source is not
            // DataProvider, and every other control hides it.
            case "ItemValues":
               {
                  ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  if (controlType == ControlType_Enum.Edit)
                     return propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None
                        || propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                  if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                     return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                  return false;
               }
            // For an Edit only the Descriptions input counts here, so turning on suggest alone
            // leaves this hidden.
            case "ItemDescriptions":
               {
                  ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  if (controlType == ControlType_Enum.Edit)
                     return propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions;
                  if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                     return dataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider;
                  return false;
               }
            case "Suggest":
               return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit;
            // Dynamic types always show sorting; an Edit shows it only with suggest on.
            case "SortDescriptions":
               {
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  return controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox ||
                     (controlType == ControlType_Enum.Edit && propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None);
               }
            // Shown for all five list-like types, and hidden for Edit, CheckBox and Switch.
            case "EmptyItem":
               {
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox || controlType == ControlType_Enum.RadioButton ||
                      controlType == ControlType_Enum.ListBox || controlType == ControlType_Enum.ComboBox);
               }
            // Both settings apply only to an Edit with suggest on.
            case "FilterOperator":
            case "SuggestMaxItems":
                return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                   && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None);
            case "CaseSensitive":
               {
                  if ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
                  && (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None))
                     return true;
                  else
                     return false;
               }
            // The same five types as EmptyItem, and only while EmptyItem is true in the bag.
            case "EmptyItemText":
               {
                  if (((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) ||
                       (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicListBox) ||
                       (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox) ||
                       (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ListBox) ||
                       (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton)) &&
                        propertyBag.GetPropertyValue<bool>("EmptyItem") == true)
                     return true;
                  else
                     return false;
               }
            case "SwitchCheckedValue":
            case "SwitchUncheckedValue":
               // The switch check reads the control type as LanviRaControlType_Enum, because
               // Switch is not one of the values the other cases use.
               return propertyBag.GetPropertyValue<LanviRaControlType_Enum>("ControlType") == LanviRaControlType_Enum.Switch;
            // Only check boxes use the checked and unchecked values; a Switch uses its own pair
            // above.
            case "CheckedValue":
            case "UncheckValue":
                return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
            case "ControlTitle":
                return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;                
            case "RadioDirection":
                return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;                
            case "InputType":
               {
                  return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);
               }
            // Only dynamic types choose a source, so an Edit never shows this even though
            // InternalValidateData reads it for Edit with Descriptions.
            case "DataSourceFrom":
                {
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  return (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox);
                }
            // The reference is shown only when a dynamic control uses the DataProvider source.
            case "DataProvider":
                {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                    return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider && 
                       (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox);
                }
            // Dynamic types show these with the Attributes source, and an Edit shows them with
            // suggest on or Descriptions input. DataSourceFrom, Suggest and InputType are read
            // here from this node's own properties, while ControlType comes from the bag.
            case "Conditions":
            case "InstantiatedAttributes":
                {
                    ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                    if ((controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox) &&
                        this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
                       return true;
                    if (controlType != ControlType_Enum.Edit)
                       return false;
                    return this.Suggest != Genexus.Common.Properties.ATT.Suggest_Enum.None || this.InputType == ATT.InputType_Enum.Descriptions;
                }
            // Reports the unhandled name and this node's path through the resource message.
            default:
               throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
         }

      }

      /// <summary>
      /// A setting that does not apply to the current combination is reported valid, so only the
      /// cases below can refuse a value. An unknown name throws WebPanelDesignerException.
      /// </summary>
      public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
      {
         switch (propertyName)
         {
            // A non-null value is required for an Edit with suggest on or Descriptions input, and
            // for dynamic types unless the source is a data provider. For example, DynamicComboBox
            // with Attributes and a null value gives false.
            case "ItemValues":
               {
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                  if (controlType == ControlType_Enum.Edit)
                  {
                     if (propertyBag.GetPropertyValue<Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Genexus.Common.Properties.ATT.Suggest_Enum.None ||
                         propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        return value != null;
                     return true;
                  }
                  if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                     return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
                  return true;
               }
            // The same as ItemValues, except that an Edit requires it only for Descriptions input.
            case "ItemDescriptions":
               {
                  ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlType_Enum>("ControlType");
                  ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                  if (controlType == ControlType_Enum.Edit)
                  {
                     if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
                        return value != null;
                     return true;
                  }
                  if (controlType == ControlType_Enum.DynamicComboBox || controlType == ControlType_Enum.DynamicListBox)
                     return dataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider || value != null;
                  return true;
               }
            // A null value or a source other than DataProvider is accepted. Otherwise the named
            // field must exist in the output SDT of the provider referenced in the bag.
            case "DataProviderItemValues":
               {
                  ATT.DataSourceFrom_Enum dataSourceFrom3 = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                  if (dataSourceFrom3 != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                     return true;

                  // An unset or unresolvable DataProvider reference turns into null, and
                  // SDTDataProviderContainsItem then accepts the value.
                  return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);
               }
            case "DataProviderItemDescriptions":
               {
                  ATT.DataSourceFrom_Enum dataSourceFrom2 = propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
                  if (dataSourceFrom2 != ATT.DataSourceFrom_Enum.DataProvider || value == null)
                     return true;

                  return SDTDataProviderContainsItem(KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);
               }
            // For a CheckBox the value must be a non-empty string, and the as-cast makes any
            // non-string value count as empty. Other control types accept anything.
            case "CheckedValue":
            case "UncheckValue":
               return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") != ControlType_Enum.CheckBox
                  || (!string.IsNullOrEmpty(value as string)));

            default:
               throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
         }
      }
      #endregion

      /// <summary>
      /// Adds one error per problem found to output and returns false if any was found. The order
      /// is: Switch requires the RWD generator; then only item-sourced controls using DataProvider
      /// continue; then the provider, its output SDT, the value field, and a string-typed
      /// description field are checked. Later steps need the object found earlier, so several
      /// failures return at once.
      /// </summary>
      protected override bool InternalValidateData(OutputMessages output)
      {
         bool isValid = true;

         // The Switch error sets isValid but does not stop the checks below, so its result
         // survives to every later return of isValid.
         if (this.ControlType == LanviRaControlType_Enum.Switch &&
             (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.RWD)
         {
            output.Add(new OutputError(LanviRa.Resources.Messages.SwitchOnlyAvailableInRWD, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            isValid = false;
         }

         // Controls that take items from no source stop here. Edit counts only with Descriptions
         // input.
         if (this.ControlType != LanviRaControlType_Enum.DynamicComboBox &&
             this.ControlType != LanviRaControlType_Enum.DynamicListBox &&
             !(this.ControlType == LanviRaControlType_Enum.Edit && this.InputType == ATT.InputType_Enum.Descriptions))
            return isValid;

         // For an Edit with Descriptions, the stored DataSourceFrom decides this step even though
         // that setting is hidden for Edit.
         if (this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
            return isValid;

         // A missing reference and a reference that does not resolve to a DataProvider give the
         // same message. Both return at once, because every later check needs the provider.
         if (this.DataProvider == null)
         {
            output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return false;
         }

         DataProvider dataProvider = this.DataProvider.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
         if (dataProvider == null)
         {
            output.Add(new OutputError(LanviRa.Resources.Messages.DataProviderPropertyCannotBeEmpty, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return false;
         }
         // The provider's OutputSDT reference is resolved in the provider's own model. Without
         // that SDT no field can be checked, so validation stops.
         SDT outputSdt = ((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(dataProvider.Model) as SDT;
         if (outputSdt == null)
         {
            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderOutputSDTNotFound, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return false;
         }

         // Value-field errors set isValid to false but let the description field be checked in the
         // same pass.
         string dpItemValue = this.DataProviderItemValues;
         if (string.IsNullOrEmpty(dpItemValue))
         {
            output.Add(new OutputError(LanviRa.Resources.Messages.ItemValueCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            isValid = false;
         }
         else if (!(((IEnumerable<IStructureItem>)outputSdt.SDTStructure.Root.Items).FirstOrDefault(i => i.Name.Equals(dpItemValue, StringComparison.InvariantCultureIgnoreCase)) is SDTItem))
         {
            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemValue, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            isValid = false;
         }

         string dpItemDescription = this.DataProviderItemDescriptions;
         if (string.IsNullOrEmpty(dpItemDescription))
         {
            output.Add(new OutputError(LanviRa.Resources.Messages.ItemDescriptionCannotBeEmptyIfDataSourceIsDataProvider, MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return false;
         }

         // This uses the same root-level, case-insensitive search as the value field, but a
         // failure here returns at once.
         SDTItem descriptionItem = ((IEnumerable<IStructureItem>)outputSdt.SDTStructure.Root.Items).FirstOrDefault(i => i.Name.Equals(dpItemDescription, StringComparison.InvariantCultureIgnoreCase)) as SDTItem;
         if (descriptionItem == null)
         {
            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.FieldNotFoundInDataProvider, dpItemDescription, dataProvider.Name), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return false;
         }

         // Only CHARACTER, VARCHAR and LONGVARCHAR pass; for example, a NUMERIC description field
         // is refused.
         if (descriptionItem.Type != eDBType.CHARACTER && descriptionItem.Type != eDBType.VARCHAR && descriptionItem.Type != eDBType.LONGVARCHAR)
         {
            output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.DataProviderItemDescriptionMustBeString, dpItemDescription), MessageLevel.Error, new IPosition[] { new FormDesignerPosition(this) }));
            return false;
         }

         // Reaching here, the result still carries any Switch or value-field error found earlier.
         return isValid;
      }

      #region "SDT Data Provider"
      /// <summary>Search for the include of an item or a field on the SDT Level of the DataProvider.</summary> 
      private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
      {
         // With no provider to look in, the value is accepted, so IsValid does not fail while the
         // reference is unset.
         if (dataProvider == null)
            return true;
         
         // The field is looked up with the SDT root's GetItem, using the value's text.
         return (((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
      }
      #endregion

      /// <summary>
      /// Returns null both for a null reference and for one that resolves to an object that is not
      /// a DataProvider.
      /// </summary>
      private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
      {
         if (objectReference == null)
            return null;
         return objectReference.GetKBObject(FormDesignerPart.Model) as DataProvider;
      }

      #region INodeGetTypedObject Members

      /// <summary>
      /// Returns the attribute of an AttributeNode parent, or the object a VariableNode parent is
      /// based on. It returns null when neither is set and throws for any other parent type, so
      /// this node is expected only under attribute or variable nodes.
      /// </summary>
      public Genexus.Common.ITypedObject GetTypedObject()
      {
         if (this.Parent is AttributeNode)
         {
            AttributeNode attributeNode = (AttributeNode)this.Parent;
            if (attributeNode.Attribute == null)
               return null;
            return attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.ITypedObject;
         }
         if (this.Parent is VariableNode)
         {
            VariableNode variableNode = (VariableNode)this.Parent;
            if (variableNode.BasedOn != null)
            {
               return KBObject.Get(FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as Genexus.Common.ITypedObject;
            }
            else
               return null;
         }
         throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
      }
      #endregion

      #region INodeDefaultValue Members

      /// <summary>
      /// Returns true for every handled name, and a null value means no default. An unhandled name
      /// throws WebPanelDesignerException with the name and path.
      /// </summary>
      public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
      {
         switch (propertyName)
         {
            // Only a parent variable based on an attribute proposes a value. For example, a
            // variable based on attribute X gets a BasedOnReference to X, while an attribute
            // parent gets null.
            case "ItemValues":
               if (!(this.Parent is VariableNode))
               {
                  value = null;
                  return true;
               }
               VariableNode variableNode = (VariableNode)this.Parent;
               if (!variableNode.IsBasedOnAttribute())
               {
                  value = null;
                  return true;
               }
               value = new BasedOnReference((EntityKey)variableNode.BasedOn.ObjKey);
               return true;

            // The parent's data type picks the field. A numeric attribute parent gets the first
            // numeric leaf field, and the result is null if the provider is unresolved or no field
            // matches.
            case "DataProviderItemValues":
               DataProvider dataProvider = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
               value = null;
               if (dataProvider != null)
               {
                  eDBType type = this.GetDataType((BaseDesignerNode)this.Parent);
                  value = GetFirstSDTItemByType(dataProvider, type);
               }
               return true;
            // Descriptions default to the first CHARACTER leaf. VARCHAR and LONGVARCHAR fields are
            // never chosen here, even though InternalValidateData accepts them.
            case "DataProviderItemDescriptions":
               DataProvider dataProvider1 = this.KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
               value = null;
               if (dataProvider1 != null)
                  value = GetFirstSDTItemByType(dataProvider1, Genexus.Common.eDBType.CHARACTER);
               return true;

            default:
               throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
         }
      }

      /// <summary>
      /// Scans the SDTItem items that the output SDT root's GetItems gives and returns the name of
      /// the first leaf item whose type is exactly the requested one. Non-leaf items are skipped,
      /// and null is returned when nothing matches.
      /// </summary>
      private object GetFirstSDTItemByType(DataProvider dataProvider, Genexus.Common.eDBType type)
      {
         foreach (SDTItem item in (((PropertiesObject)dataProvider).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as SDT).SDTStructure.Root.GetItems<SDTItem>())
         {
            if (item.Type != type ||
               !item.IsLeafItem)
               continue;

            return item.Name;
         }
         return null;
      }
      #endregion

      #region Private
      /// <summary>
      /// Gives the type of an attribute parent from its attribute object, or the based-on object's
      /// type for a variable. A variable not based on anything counts as NUMERIC, and any other
      /// node kind throws.
      /// </summary>
      private eDBType GetDataType(BaseDesignerNode node)
      {          
         if (node is AttributeNode)
            return (((AttributeNode)node).Attribute.GetKBObject(FormDesignerPart.Model) as Genexus.Common.Objects.Attribute).Type;
         else if (node is VariableNode)
         {
            VariableNode variableNode = node as VariableNode;
            if (variableNode.BasedOn != null)
            {
               return ((ITypedObject)variableNode.BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
            }
            else
               return Genexus.Common.eDBType.NUMERIC;
         }
         else 
            throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);

      }
      #endregion
      
      #region IVariablesGenerator Members

      /// <summary>
      /// Yields at most one variable, typed on the data provider's output SDT and registered under
      /// the DataProviderSdtItem definition on this class. Being an iterator, none of the checks or
      /// lookups run until the result is enumerated.
      /// </summary>
      public IEnumerable<FormVariable> GetVariables(Genexus.Common.Parts.VariablesPart varPart)
      {            
         if (this.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicComboBox &&
             this.ControlType != ControlInfoNode.LanviRaControlType_Enum.DynamicListBox)
            yield break;

         // Nothing is yielded unless GetParent finds an AdvancedFilters node for this one.
         if (this.GetParent<AdvancedFilters>() == null)
            yield break;

         if (this.DataSourceFrom != ATT.DataSourceFrom_Enum.DataProvider)
            yield break;

         // The DataProvider reference is resolved twice in this method, here and for the
         // OutputCollection flag, each time against the form's model.
         SDT outsdt = ((PropertiesObject)this.DataProvider.GetKBObject(this.FormDesignerPart.Model)).GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as SDT;

         Variable var = new Variable(varPart);
         // When the provider's OutputCollection is true, the variable is defined on the whole SDT.
         // Otherwise it is defined on the level named by the root's CollectionItemName.
         if (((PropertiesObject)this.DataProvider.GetKBObject(this.FormDesignerPart.Model)).GetPropertyValue<bool>("OutputCollection"))
         {
            CommonHelpers.DefineVariableOnSDT(var, outsdt);
         }
         else
         {
            string itemvalue = (string)outsdt.SDTStructure.Root.CollectionItemName;
            CommonHelpers.DefineVariableOnSDTLevel(var, outsdt, itemvalue);
         }
         // The second argument matches the VariableDef name on the class, whose pattern
         // DP_SDT_ITEM_{InternalName} names the variable.
         yield return new FormVariable(var, "DataProviderSdtItem");
      }

      #endregion

      #region BaseDesignerNode implementation
      /// <summary>
      /// Returns a fixed help page id for this node type.
      /// </summary>
      public override int GetHelpPageId()
      {
         return 20028;
      }
      #endregion
   }
}
