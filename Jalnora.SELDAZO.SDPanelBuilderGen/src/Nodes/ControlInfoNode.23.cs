/*
 * Describes how one field of a panel is shown as a control (edit, check box, combo box, dynamic
 * combo box or radio button) and turns those settings into named output values. Each setting lives
 * in the node's property bag, read and written by name through GetPropertyValue and
 * SetPropertyValue. IsVisibleProperty, IsValid and GetDefaultValue branch on the property name and
 * read the other settings from the bag they are given. Each property tagged with a visible, valid
 * or default resolver attribute has a matching branch in the corresponding method.
 * SetControlInfoProperties then picks one writer per ControlType to fill a dictionary, resolving
 * object references through FormDesignerPart.Model.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using LanviRa.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof(Icons), InternalNameVisible = false, ImageProperties = "ControlType")]
    public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
    {
        #region Properties

        #region Control Info

		/// <summary>
		/// IsVisibleProperty, IsValid and SetControlInfoProperties all switch on this value. A
		/// value outside the five handled kinds makes every dependent property hidden, and the
		/// export then holds only a null "ControlType" entry.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
        public ControlInfoNode.ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"); }
			set { SetPropertyValue("ControlType", value); }
		}

        /// <summary>
        /// Shown only when ControlType is Edit. Any value other than None makes ItemValues required
        /// and shows ItemValues, SortDescriptions, FilterOperator, CaseSensitive, SuggestMaxItems,
        /// Conditions and InstantiatedAttributes for an edit. It is exported as its integer value
        /// under "EditAutocomplete".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)]
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { SetPropertyValue("Suggest", value); }
		}

        /// <summary>
        /// Shown only for Edit. Descriptions shows ItemValues, ItemDescriptions, Conditions and
        /// InstantiatedAttributes for an edit and requires both item references to be non-null. It
        /// is also exported as an integer by the dynamic combo writer, where it is never shown.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
        public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { SetPropertyValue("InputType", value); }
		}

        /// <summary>
        /// Shown only for DynamicComboBox. DataProvider swaps the attribute pair
        /// ItemValues/ItemDescriptions for DataProvider, Parameters and the two DataProvider item
        /// names. Any other value keeps the attribute pair shown and required.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { SetPropertyValue("DataSourceFrom", value); }
		}

        /// <summary>
        /// The default and validity checks of the two DataProvider item names read this reference
        /// from the supplied bag and resolve it with KBObjectReferenceToDataProvider. A reference
        /// to anything other than a DataProvider resolves to null and disables those checks.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
			set { SetPropertyValue("DataProvider", value); }
		}

        /// <summary>
        /// Shown under the same rule as DataProvider. Only its Data text is exported, as
        /// "DataProviderParameters".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
			set { SetPropertyValue("Parameters", value); }
		}

        /// <summary>
        /// Its default comes from the parent variable's BasedOn reference, and only when that
        /// reference points to an attribute. It is exported as the name of the referenced object,
        /// found with KBObject.Get.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemValues
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("ItemValues"); }
			set { SetPropertyValue("ItemValues", value); }
		}

        /// <summary>
        /// Unlike ItemValues, a suggest setting alone does not show or require this property for an
        /// edit; only InputType Descriptions does.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		public Jalnora.SELDAZO.Common.Types.BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.Common.Types.BasedOnReference>("ItemDescriptions"); }
			set { SetPropertyValue("ItemDescriptions", value); }
		}

		/// <summary>
		/// Holds the name of a leaf item in the output SDT of the chosen DataProvider. The default
		/// is the first leaf whose type equals the parent field's data type. A non-null name is
		/// valid only if the SDT root finds an item with that name.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemValues")]
        [BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
        [BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
        [BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { SetPropertyValue("DataProviderItemValues", value); }
		}

		/// <summary>
		/// The default is the first leaf item of the output SDT with type (eDBType)5, whatever the
		/// parent field's type. Validation uses the same root-name lookup as
		/// DataProviderItemValues.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { SetPropertyValue("DataProviderItemDescriptions", value); }
		}

        /// <summary>
        /// Defaults to true. Shown for every dynamic combo, and for an edit only when Suggest is
        /// not None. Both the edit and dynamic combo writers export it as "ControlSortDescription".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[DefaultValue(true)]
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { SetPropertyValue("SortDescriptions", value); }
		}

        /// <summary>
        /// Shown only for an edit with suggest, yet both the edit and dynamic combo writers export
        /// it as an integer.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { SetPropertyValue("FilterOperator", value); }
		}

        [NodePropertyDefinition]
        [Category("Control Info")]
        [BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { SetPropertyValue("CaseSensitive", value); }
		}

        /// <summary>
        /// Defaults to 5. Only the edit writer exports it, under "MaxItems".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
   		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DefaultValue(5)]
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { SetPropertyValue("SuggestMaxItems", value); }
		}

        /// <summary>
        /// Shown for ComboBox, DynamicComboBox and RadioButton. Its value also decides whether
        /// EmptyItemText is shown, and whether the combo box and radio button writers export that
        /// text.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { SetPropertyValue("EmptyItem", value); }
		}

        /// <summary>
        /// The default depends on the parent node kind; see GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { SetPropertyValue("EmptyItemText", value); }
		}

        /// <summary>
        /// Shown only for CheckBox and RadioButton. The combo box, check box and radio button
        /// writers all export it when it is not null.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { SetPropertyValue("ControlTitle", value); }
		}

        /// <summary>
        /// Shown and required (non-null, non-empty) only for CheckBox; for other kinds any value
        /// passes.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { SetPropertyValue("CheckedValue", value); }
		}

        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { SetPropertyValue("UncheckValue", value); }
		}

        /// <summary>
        /// Shown only for RadioButton and exported as its integer value under "ControlDirection".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { SetPropertyValue("RadioDirection", value); }
		}

        /// <summary>
        /// Shown for every dynamic combo and for edits with suggest or InputType Descriptions. Its
        /// Data text is exported as "ControlWhere"; the edit writer skips whitespace-only text.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
			set { SetPropertyValue("Conditions", value); }
		}

        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
			set { SetPropertyValue("InstantiatedAttributes", value); }
		}

        /// <summary>
        /// Shown for ComboBox and RadioButton. It is exported as the string produced by its
        /// TypeDescriptor converter, under "ControlValues".
        /// </summary>
        [NodePropertyDefinition]
        [Category("Control Info")]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
			set { SetPropertyValue("Values", value); }
		}

        #endregion

        #endregion

        #region INodeGetDefaultValue Implementation

        /// <summary>
        /// Every handled name returns true, including when value ends up null, so a null default
        /// counts as resolved. The DataProvider reference is read from the supplied bag. An
        /// unhandled name throws with the name and this node's Path.
        /// </summary>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            if (propertyName == "ItemValues")
			{
                // Only a variable parent whose BasedOn is an attribute yields a reference. For
                // example, a variable based on an attribute gets a BasedOnReference to that
                // attribute's key, while an attribute parent or a variable based on anything else
                // gets null.
                if (Parent is VariableNode)
				{
                    VariableNode variableNode = Parent as VariableNode;
                    if (variableNode.BasedOn != null && variableNode.BasedOn.BasedOn == BasedOnType.Attribute)
					{
						value = new BasedOnReference(variableNode.BasedOn.ObjKey);
						return true;
					}
				}
				value = null;
				return true;
			}
            if (propertyName == "DataProviderItemValues")
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataProviderWhereSearch = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = null;
				// A variable parent with no BasedOn is skipped because GetDataType would
				// dereference that missing BasedOn. A parent that is neither an AttributeNode nor
				// a VariableNode still reaches GetDataType, which throws SDPanelDesignerException.
				if (dataProviderWhereSearch != null && !(Parent is VariableNode && (Parent as VariableNode).BasedOn == null))
				{
					eDBType controlInfoDataType = GetDataType((BaseDesignerNode)Parent);
					// The result is the SDT item name (a string) or null when no leaf has the
					// parent's type.
					value = GetFirstSDTItemByType(dataProviderWhereSearch, controlInfoDataType);
				}
				return true;
			}

			if (propertyName == "DataProviderItemDescriptions")
			{
				Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));
				value = null;
				if (dataProvider != null)
				{
					// Unlike the values default, this does not depend on the parent node at all.
					value = GetFirstSDTItemByType(dataProvider, (eDBType)5);
				}
				return true;
			}
			if (propertyName == "EmptyItemText")
			{
                // A FilterNode parent gets "GX_AllItems"; any other parent gets
                // "GX_EmptyItemText". Both strings are stored as given.
                if (Parent is FilterNode)
				{
					value = "GX_AllItems";
				}
				else
				{
					value = "GX_EmptyItemText";
				}
				return true;
			}
			// Reached for any property without a default branch, for example ControlType.
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
		}

		#endregion

		#region INodeIsVisible Implementation

		/// <summary>
		/// Each branch reads ControlType and related settings from propertyBag rather than from
		/// this node's properties. Any name without a branch, including ControlType, throws
		/// SDPanelDesignerException.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            if (propertyName == "Suggest")
			{
				return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit;
			}
            if (propertyName == "InputType")
			{
                return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit;
			}
            if (propertyName == "DataSourceFrom")
			{
				return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox;
			}
            // Example: DynamicComboBox with DataSourceFrom DataProvider shows both;
            // DynamicComboBox with Attributes, or any Edit, hides both.
            if (propertyName == "DataProvider" || propertyName == "Parameters")
			{
				ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				switch (controlType)
				{
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
					return dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				default:
					return false;
				}
			}
            // Examples: Edit with Suggest None and InputType Descriptions gives true; Edit with
            // Suggest None and another InputType gives false; DynamicComboBox with Attributes
            // gives true; CheckBox gives false.
            if (propertyName == "ItemValues")
			{
				Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.Edit:
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
					return dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				default:
					return false;
				}
			}
            // Same as ItemValues except that, for an edit, only InputType Descriptions shows it.
            if (propertyName == "ItemDescriptions")
			{
				Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.Edit:
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
					return dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				default:
					return false;
				}
			}
            // This and DataProviderItemDescriptions are the reverse of the dynamic combo case for
            // ItemValues/ItemDescriptions. A dynamic combo therefore always shows exactly one of
            // the two pairs.
            if (propertyName == "DataProviderItemValues")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				default:
					return false;
				}
			}
            if (propertyName == "DataProviderItemDescriptions")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
				default:
					return false;
				}
			}
            // A dynamic combo always shows the sort option; an edit shows it only with suggest.
            if (propertyName == "SortDescriptions")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
					return true;
				case ControlInfoNode.ControlType_Enum.Edit:
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None;
				default:
					return false;
				}
			}
            // These three suggest tuning settings exist only for an edit with a suggest mode other
            // than None.
            if (propertyName == "FilterOperator" || propertyName == "CaseSensitive" || propertyName == "SuggestMaxItems")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.Edit:
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None;
				default:
					return false;
				}
			}
            if (propertyName == "EmptyItem")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.ComboBox:
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				case ControlInfoNode.ControlType_Enum.RadioButton:
					return true;
				default:
					return false;
				}
			}
            if (propertyName == "EmptyItemText")
			{
				ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				// EmptyItem is checked first, so the text is hidden whenever the flag is off, even
				// for a control kind that supports it.
				if (!propertyBag.GetPropertyValue<bool>("EmptyItem"))
				{
					return false;
				}
				switch (controlType)
				{
				case ControlInfoNode.ControlType_Enum.ComboBox:
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				case ControlInfoNode.ControlType_Enum.RadioButton:
					return true;
				default:
					return false;
				}
			}
            // Combo box kinds return false here, although SetComboBoxControlInfo still exports a
            // non-null title.
            if (propertyName == "ControlTitle")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.CheckBox:
				case ControlInfoNode.ControlType_Enum.RadioButton:
					return true;
				default:
					return false;
				}
			}
            // Both values matter only for a check box, matching the validity rule that requires
            // them there.
            if (propertyName == "CheckedValue" || propertyName == "UncheckValue")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.CheckBox:
					return true;
				default:
					return false;
				}
			}
            if (propertyName == "RadioDirection")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.RadioButton:
					return true;
				default:
					return false;
				}
			}
            // Uses the same rule as ItemValues: every dynamic combo, or an edit with suggest or
            // InputType Descriptions.
            if (propertyName == "Conditions" || propertyName == "InstantiatedAttributes")
			{
				ControlInfoNode.ControlType_Enum controlType_Enum = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				switch (controlType_Enum)
				{
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
					return true;
				case ControlInfoNode.ControlType_Enum.Edit:
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None)
					{
						return true;
					}
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				default:
					return false;
				}
			}
            // Dynamic combos take their items from attributes or a DataProvider instead, so only
            // the fixed-list kinds show Values.
            if (propertyName == "Values")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.ComboBox:
				case ControlInfoNode.ControlType_Enum.RadioButton:
					return true;
				default:
					return false;
				}
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
		}

		#endregion

		#region INodeIsValid Implementation

		/// <summary>
		/// Returns true whenever the current ControlType, Suggest, InputType and DataSourceFrom do
		/// not require the property, so only properties that are shown can fail. An unhandled name
		/// throws with the name only, without Path.
		/// </summary>
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
            if (propertyName == "CheckedValue" || propertyName == "UncheckValue")
			{
				switch (propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"))
				{
				case ControlInfoNode.ControlType_Enum.CheckBox:
                    // A value that is null, empty or not a string becomes null or empty here and
                    // is invalid.
                    return !string.IsNullOrEmpty((value as string));
				default:
					return true;
				}
			}
            if (propertyName == "ItemValues")
			{
				ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				switch (controlType)
				{
				case ControlInfoNode.ControlType_Enum.Edit:
					// Requirement matches visibility: with suggest or InputType Descriptions the
					// reference must be non-null; for example, an edit with Suggest None and
					// another InputType accepts null.
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.None || propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
					{
						return value != null;
					}
					return true;
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
                    // For a dynamic combo fed by attributes the reference must be set; with
                    // DataProvider as source it is ignored.
                    if (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					{
						return value != null;
					}
					return true;
				default:
					return true;
				}
			}
            if (propertyName == "ItemDescriptions")
			{
				ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
				Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
				switch (controlType)
				{
				case ControlInfoNode.ControlType_Enum.Edit:
					// Suggest does not affect this check, matching the visibility rule.
					if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions)
					{
						return value != null;
					}
					return true;
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
                    if (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
					{
						return value != null;
					}
					return true;
				default:
					return true;
				}
			}
            if (propertyName == "DataProviderItemValues")
			{
                // No ControlType check here: a null value, or a source other than DataProvider,
                // passes. Otherwise the name must exist in the output SDT.
                if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
				{
                    Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"));
					return SDTDataProviderContainsItem(dataProvider, value, false);
				}
				return true;
			}
            if (propertyName == "DataProviderItemDescriptions")
			{
                if (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider && value != null)
				{
                    // Passes true as the last argument, where the values branch passes false.
                    Jalnora.Genexus.Common.Objects.DataProvider dataProvider2 = KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider"));
					return SDTDataProviderContainsItem(dataProvider2, value, true);
				}
				return true;
			}
			throw new SDPanelDesignerException(string.Format(Messages.PELRETECUnableToValidateProperty, propertyName));
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Returns true when the DataProvider is null, so an unset or unresolved reference never
		/// marks an item name invalid. Otherwise the DataProvider's OutputSDT reference is resolved
		/// to an SDT, and the name from value.ToString() is looked up at its root.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}

			return ((dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(value.ToString()) != null);
		}

		#region INodeGetDefaultValue Implementation
		/// <summary>
		/// Returns null for a null reference, and also when the referenced object is not a
		/// DataProvider, because the cast uses as.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			return objectReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}

		/// <summary>
		/// Walks the root items of the DataProvider's output SDT in the order GetItems returns
		/// them. It returns the Name of the first leaf item whose Type equals type. Non-leaf items
		/// are skipped even when their type matches, and null is returned when nothing matches.
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, eDBType type)
		{
			foreach (Jalnora.Genexus.Common.Parts.SDT.SDTItem item in (dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<SDTItem>())
			{
				if (item.IsLeafItem && item.Type == type)
				{
					return item.Name;
				}
			}
			return null;
		}

		/// <summary>
		/// An AttributeNode yields the referenced attribute's type. A VariableNode yields the type
		/// of the typed object behind its BasedOn. Any other node kind throws
		/// SDPanelDesignerException.
		/// </summary>
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			if (node is VariableNode)
			{
                return ((node as VariableNode).BasedOn.GetTypedObject(FormDesignerPart.Model)).Type;
			}
			throw new SDPanelDesignerException(Messages.PELRETECErrorInGetNodeDataType);
		}
		#endregion

		/// <summary>
		/// "ControlType" is always added first, as the display string from GetControlTypeValue.
		/// Then one writer per control kind appends its own keys. Because every write uses
		/// Dictionary.Add, a dictionary that already holds any of these keys makes Add throw
		/// ArgumentException, so pass one without them.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", GetControlTypeValue(ControlType));
			switch (ControlType)
			{
			case ControlInfoNode.ControlType_Enum.Edit:
				SetEditControlInfo(ref properties);
				break;
			case ControlInfoNode.ControlType_Enum.CheckBox:
				SetCheckBoxControlInfo(ref properties);
				break;
			case ControlInfoNode.ControlType_Enum.ComboBox:
				SetComboBoxControlInfo(ref properties);
				break;
			case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				SetDynamicComboBoxControlInfo(ref properties);
				break;
			case ControlInfoNode.ControlType_Enum.RadioButton:
				SetRadioButtonControlInfo(ref properties);
				break;
			}
		}

		/// <summary>
		/// Maps each kind to the spaced display text used as the exported value; any other value
		/// maps to null.
		/// </summary>
		private string GetControlTypeValue(ControlInfoNode.ControlType_Enum controlType_Enum)
		{
			switch (controlType_Enum)
			{
			case ControlInfoNode.ControlType_Enum.Edit:
				return "Edit";
			case ControlInfoNode.ControlType_Enum.CheckBox:
				return "Check Box";
			case ControlInfoNode.ControlType_Enum.ComboBox:
				return "Combo Box";
			case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				return "Dynamic Combo Box";
			case ControlInfoNode.ControlType_Enum.RadioButton:
				return "Radio Button";
			default:
				return null;
			}
		}

		/// <summary>
		/// Both the attribute-based keys and the DataProvider keys are written whenever their
		/// properties are non-null, whatever DataSourceFrom says. "DataSourceFrom" is added only
		/// for the Attributes and DataProvider values. ItemValues is exported whatever its BasedOn
		/// kind, while ItemDescriptions only when it is attribute-based. EmptyItemText is added
		/// even when EmptyItem is false.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);
			if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if (DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider)
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}
			if (DataProvider != null)
			{
				properties.Add("DataProvider", DataProvider);
			}
			if (Parameters != null)
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}
			if (ItemValues != null)
			{
				// KBObject.Get resolves the stored key against the model, and only the object's
				// name is written.
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (DataProviderItemValues != null)
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if (DataProviderItemDescriptions != null)
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}
			if (Conditions != null)
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("AddEmptyItem", EmptyItem);
			properties.Add("EmptyItemText", EmptyItemText);
		}

		/// <summary>
		/// "AddEmptyItem" is always written; the text follows only when the flag is true, so
		/// readers must check the flag first.
		/// </summary>
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}

		/// <summary>
		/// Both check values are added even when null. IsValid is what keeps them non-empty for a
		/// check box.
		/// </summary>
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			properties.Add("ControlCheckValue", CheckedValue);
			properties.Add("ControlUnCheckValue", UncheckValue);
		}

		/// <summary>
		/// Writes the same title, values and empty-item keys as the combo box writer, plus the
		/// direction as an integer.
		/// </summary>
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (ControlTitle != null)
			{
				properties.Add("ControlTitle", ControlTitle);
			}
			if (Values != null)
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
			properties.Add("ControlDirection", (int)RadioDirection);
			properties.Add("AddEmptyItem", EmptyItem);
			if (EmptyItem)
			{
				properties.Add("EmptyItemText", EmptyItemText);
			}
		}

		/// <summary>
		/// Item references are exported only when attribute-based. Conditions are skipped when
		/// their Data is empty or whitespace. FilterOperator, MaxItems, ControlSortDescription and
		/// CaseSensitive are always written, even when Suggest is None.
		/// </summary>
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)Suggest);
            properties.Add("InputType", (int)InputType);
			if (ItemValues != null && ItemValues.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemValues", KBObject.Get(FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}
			if (ItemDescriptions != null && ItemDescriptions.BasedOn == BasedOnType.Attribute)
			{
				properties.Add("ControlItemDescription", KBObject.Get(FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}
			if (Conditions != null && !string.IsNullOrEmpty(Conditions.Data.Trim()))
			{
				properties.Add("ControlWhere", Conditions.Data);
			}
			if (InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}
			properties.Add("FilterOperator", (int)FilterOperator);
			properties.Add("MaxItems", SuggestMaxItems);
			properties.Add("ControlSortDescription", SortDescriptions);
			properties.Add("CaseSensitive", CaseSensitive);
		}

		#endregion

		#region IGetTypedObject Implementation
		/// <summary>
		/// A variable parent resolves its BasedOn key with KBObject.Get, whatever kind of object
		/// that key refers to. An attribute parent resolves its Attribute reference. Either path
		/// returns null when the reference is missing or the object is not an ITypedObject. Any
		/// other parent kind throws SDPanelDesignerException.
		/// </summary>
		public ITypedObject GetTypedObject()
		{
            if (Parent is VariableNode)
            {
                VariableNode variableNode = Parent as VariableNode;
                if (variableNode.BasedOn == null)
                {
                    return null;
                }
                return KBObject.Get(FormDesignerPart.Model, variableNode.BasedOn.ObjKey) as ITypedObject;
            }
            if (Parent is AttributeNode)
			{
				AttributeNode attributeNode = Parent as AttributeNode;
				if (attributeNode.Attribute == null)
				{
					return null;
				}
				return attributeNode.Attribute.GetKBObject(FormDesignerPart.Model) as ITypedObject;
			}
			throw new SDPanelDesignerException(Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		#endregion

		#region INodeGetHelpPage Implementation

		/// <summary>
		/// Returns a fixed page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}

		#endregion
	}
}
