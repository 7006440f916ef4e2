/*
 * Defines the ControlInfo designer node, which holds a control type and that type's settings for
 * its parent node, and flattens them into a property dictionary. Every property reads and writes
 * the base node's named store, and its attributes name the sibling properties that drive its
 * visibility, validity and default. IsVisibleProperty, IsValid and GetDefaultValue take a property
 * bag and read sibling values from it, not from this node. SetControlInfoProperties writes a
 * ControlType label and then hands off, by ControlType, to one per-type writer that adds only the
 * keys that type uses.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Udm.Framework;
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
		/// Most visibility, validity and export decisions below start from this value.
		/// SetControlInfoProperties dispatches on it, and most visibility resolvers list it first.
		/// </summary>
		[NodePropertyDefinition]
		[Category ("Control Info")]
		[Description ("")]
		public ControlType_Enum ControlType
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ControlType_Enum>("ControlType");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ControlType", value);
			}
		}

		/// <summary>
		/// Shown only for Edit controls. Any value other than No shows CaseSensitive,
		/// FilterOperator and SuggestMaxItems and makes ItemValues required for an edit. The edit
		/// writer exports it as EditAutocomplete, cast to int.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		[DefaultValue(ATT.Suggest_Enum.No)]
		public ATT.Suggest_Enum Suggest
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ATT.Suggest_Enum>("Suggest");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Suggest", value);
			}
		}

		/// <summary>
		/// Shown only for Edit. The Descriptions value makes ItemValues and ItemDescriptions both
		/// visible and required for an edit. The dynamic combo writer also exports it as an int.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public ATT.InputType_Enum InputType
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ATT.InputType_Enum>("InputType");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("InputType", value);
			}
		}

		/// <summary>
		/// Shown only for DynamicComboBox. Choosing DataProvider hides ItemValues and
		/// ItemDescriptions and shows DataProvider, Parameters and the two DataProviderItem* names
		/// instead.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(ATT.DataSourceFrom_Enum.Attributes)]
		[Category("Control Info")]
		public ATT.DataSourceFrom_Enum DataSourceFrom
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DataSourceFrom", value);
			}
		}

		/// <summary>
		/// The referenced object's OutputSDT supplies both the defaults and the accepted names for
		/// DataProviderItemValues and DataProviderItemDescriptions. A reference that does not
		/// resolve to a DataProvider is treated as no provider.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DataSourceFrom")]
		[KBObjectReferenceSettings(typeof(DataProvider))]
		[Category("Control Info")]
		public KBObjectReference DataProvider
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<KBObjectReference>("DataProvider");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DataProvider", value);
			}
		}

		/// <summary>
		/// Visible only for a dynamic combo fed by a data provider. It is exported as
		/// DataProviderParameters, using its Data, whenever it is not null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:DataSourceFrom")]
		[Category("Control Info")]
		public ObjectParametersType Parameters
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ObjectParametersType>("Parameters");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Parameters", value);
			}
		}

		/// <summary>
		/// Its default comes from GetDefaultValue. When the parent is a VariableNode based on an
		/// attribute, the default references that attribute; otherwise it stays null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("ControlType:Suggest:InputType:DataSourceFrom")]
		public BasedOnReference ItemValues
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<BasedOnReference>("ItemValues");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ItemValues", value);
			}
		}

		/// <summary>
		/// Required (non-null) for an Edit with InputType Descriptions and for a dynamic combo not
		/// fed by a data provider. Both writers export it only when it is based on an attribute,
		/// using that object's name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[Category("Control Info")]
		public BasedOnReference ItemDescriptions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<BasedOnReference>("ItemDescriptions");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ItemDescriptions", value);
			}
		}
		/// <summary>
		/// Holds the name of a leaf item in the data provider's output SDT. The default is the
		/// first leaf whose type equals the parent node's data type. IsValid accepts only names the
		/// output SDT root can find.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		[Description("ItemValues")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemValues
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("DataProviderItemValues");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DataProviderItemValues", value);
			}
		}

		/// <summary>
		/// Works like DataProviderItemValues, except that the default is the first leaf item of
		/// type CHARACTER and does not depend on the parent.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:InputType:DataSourceFrom")]
		[BaseDesignerNodeValidResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[BaseDesignerNodeDefaultValueResolver("ControlType:InputType:DataSourceFrom:DataProvider")]
		[Category("Control Info")]
		[Description("ItemDescriptions")]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public string DataProviderItemDescriptions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("DataProviderItemDescriptions");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("DataProviderItemDescriptions", value);
			}
		}

		/// <summary>
		/// Visible for any dynamic combo, or for an edit with suggest on. The edit and dynamic
		/// combo writers both export it as ControlSortDescription.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[Category("Control Info")]
		[DefaultValue(true)]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		public bool SortDescriptions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("SortDescriptions");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("SortDescriptions", value);
			}
		}

		/// <summary>
		/// Visible only for an edit with suggest on. The edit and dynamic combo writers both export
		/// it as its int value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		[Category("Control Info")]
		public ATT.FilterOperator_Enum FilterOperator
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ATT.FilterOperator_Enum>("FilterOperator");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("FilterOperator", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		[Category("Control Info")]
		public bool CaseSensitive
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("CaseSensitive");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("CaseSensitive", value);
			}
		}

		/// <summary>
		/// Defaults to 5. Only the edit writer exports it, under the key MaxItems.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest")]
		[DescriptionHelper("Maximum number of records used in suggest")]
		[Category("Control Info")]
		[DefaultValue(5)]
		public int SuggestMaxItems
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("SuggestMaxItems");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("SuggestMaxItems", value);
			}
		}

		/// <summary>
		/// Visible only for DynamicComboBox, ComboBox and RadioButton; Edit and CheckBox never show
		/// it. The combo and radio writers add EmptyItemText only when this is true.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		[Category("Control Info")]
		[DefaultValue(false)]
		public bool EmptyItem
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("EmptyItem");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("EmptyItem", value);
			}
		}

		/// <summary>
		/// The default comes from GetDefaultValue and depends on whether the parent is a
		/// FilterNode. It is visible only while EmptyItem is true for one of the three list-like
		/// control types.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:EmptyItem")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		[Category("Control Info")]
		public string EmptyItemText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("EmptyItemText");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("EmptyItemText", value);
			}
		}

		/// <summary>
		/// Visible for CheckBox and RadioButton. The checkbox, combo and radio writers all export
		/// it whenever it is not null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public string ControlTitle
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("ControlTitle");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ControlTitle", value);
			}
		}

		/// <summary>
		/// For a CheckBox, IsValid rejects null or empty text; every other control type accepts any
		/// value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string CheckedValue
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("CheckedValue");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("CheckedValue", value);
			}
		}

		/// <summary>
		/// Follows the same validity rule as CheckedValue. The checkbox writer adds both values
		/// even when they are null.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[BaseDesignerNodeValidResolver("ControlType")]
		[Category("Control Info")]
		public string UncheckValue
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<string>("UncheckValue");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("UncheckValue", value);
			}
		}

		/// <summary>
		/// Defaults to Vertical. Only the radio writer exports it, as ControlDirection holding the
		/// enum's int value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[DefaultValue(SDTITEM.RadioDirection_Enum.Vertical)]
		[Category("Control Info")]
		public ATT.RadioDirection_Enum RadioDirection
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ATT.RadioDirection_Enum>("RadioDirection");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("RadioDirection", value);
			}
		}

		/// <summary>
		/// The edit writer skips it when Data trims to empty. The dynamic combo writer exports any
		/// non-null value as ControlWhere.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		public ConditionType Conditions
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ConditionType>("Conditions");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Conditions", value);
			}
		}

		/// <summary>
		/// Visible for any dynamic combo, or for an edit with suggest on or Descriptions input. It
		/// is exported as ControlRestrictedBy, using its Data.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType:Suggest:InputType")]
		[Category("Control Info")]
		public ParseAttributesList InstantiatedAttributes
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ParseAttributesList>("InstantiatedAttributes");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("InstantiatedAttributes", value);
			}
		}

		/// <summary>
		/// Visible for ComboBox and RadioButton. It is exported as ControlValues, as the string its
		/// TypeDescriptor converter produces.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ControlType")]
		[Category("Control Info")]
		public CT_GXTXVAL_type Values
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<CT_GXTXVAL_type>("Values");
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Values", value);
			}
		}

		/// <summary>
		/// Supplies defaults for the four properties handled below. Each handled name sets value
		/// and returns true, even when value stays null. Any other name throws
		/// SDPanelDesignerException, with the name and this node's path in the message.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			DataProvider dataProvider;

			// Only a VariableNode parent whose BasedOn is an attribute produces a default. Any
			// other parent, or a variable based on something else, leaves value null but still
			// returns true.
			if (propertyName == "ItemValues")
			{
				value = null;
				if (((BaseDesignerNode)this.Parent) as VariableNode != null)
				{
					VariableNode parent;
					parent = ((BaseDesignerNode)this.Parent) as VariableNode;
					if (parent.BasedOn != null && parent.BasedOn.BasedOn == BasedOnType.BasedOnAtt)
					{
						value = new BasedOnReference(parent.BasedOn.ObjKey);
						return true;
					}
				}
				return true;
			}

			// Reads DataProvider from the passed bag, not from this node. With a provider, the
			// default is the first leaf of its output SDT whose type matches the parent's type.
			// GetDataType throws unless the parent is an attribute or variable node. Without a
			// provider, value stays null.
			if (propertyName == "DataProviderItemValues")
			{
				dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

				value = null;
				if (dataProvider != null)
				{
					value = this.GetFirstSDTItemByType(dataProvider, this.GetDataType((BaseDesignerNode)this.Parent));
				}
				return true;
			}

			// Like the case above, but it matches the first CHARACTER leaf, so the parent's type
			// is never looked up.
			if (propertyName == "DataProviderItemDescriptions")
			{
				dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<KBObjectReference>("DataProvider"));

				value = null;
				if (dataProvider != null)
				{
					value = this.GetFirstSDTItemByType(dataProvider, eDBType.CHARACTER);
				}
				return true;
			}

			// A FilterNode parent gets the text GX_AllItems; every other parent gets
			// GX_EmptyItemText.
			if (propertyName == "EmptyItemText")
			{
				if ((((BaseDesignerNode)this.Parent) as FilterNode) != null)
				{
					value = "GX_AllItems";
				}
				else
				{
					value = "GX_EmptyItemText";
				}
				return true;
			}

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
		}
		
		/// <summary>
		/// Answers visibility from the bag's current ControlType and its dependent selectors,
		/// re-reading them on every call. For example, ControlType DynamicComboBox with
		/// DataSourceFrom DataProvider shows DataProvider, Parameters and both DataProviderItem*
		/// names and hides ItemValues and ItemDescriptions. An unlisted name throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Suggest":
				case "InputType":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit);

				case "DataSourceFrom":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox);
					
				case "Parameters":
				case "DataProvider":
					return(((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)) &&
							(propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider));
					
				case "DataProviderItemDescriptions":
				case "DataProviderItemValues":
					return((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
							&&
							((propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)));
					
				// There are two routes to visibility: an edit whose InputType is Descriptions, or
				// a dynamic combo whose source is anything other than DataProvider.
				case "ItemDescriptions":
					return(((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
							(propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)) ||
							((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
							(propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider)));
					
				case "SortDescriptions":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) ||
						((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
						(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No));
					
				// Same routes as ItemDescriptions, except that an edit also shows it when Suggest
				// is not No, even without Descriptions input.
				case "ItemValues":
					return(((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
							((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No) ||
							(propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions))) ||
							((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) &&
							(propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider)));
					
				case "CaseSensitive":
				case "FilterOperator":
				case "SuggestMaxItems":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
						(propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No);
					
				case "EmptyItem":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) ||
						(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox) ||
						(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
					
				// Requires EmptyItem to be true in the bag as well as one of the three control
				// types that show EmptyItem.
				case "EmptyItemText":
					return propertyBag.GetPropertyValue<bool>("EmptyItem") &&
						((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) ||
						(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox) ||
						(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton));
					
				case "ControlTitle":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox) ||
						(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
					
				case "CheckedValue":
				case "UncheckValue":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox;
					
				case "RadioDirection":
					return propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton;
					
				// Visible for any dynamic combo, or for an edit with suggest on or with
				// Descriptions input.
				case "Conditions":
				case "InstantiatedAttributes":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox) ||
						((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit) &&
						((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No) ||
						(propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)));
					
				case "Values":
					return (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.ComboBox) ||
						(propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.RadioButton);
					
				default:
					throw new SDPanelDesignerException(string.Format(
						Messages.PELRETECNoVisibleResolverImplemented,
						propertyName,
						this.Path));
			}
		}

		/// <summary>
		/// Only six properties have validity rules here. Each rule returns true unless the current
		/// selectors make the value mandatory or restrict it to known names, and any other name
		/// throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				// For example, a CheckBox with CheckedValue "" is invalid, while the same empty
				// value on a ComboBox passes because the rule applies only to CheckBox.
				case "CheckedValue":
				case "UncheckValue":
					return ((propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.CheckBox) ?
						!string.IsNullOrEmpty(value as string) : true);

				// When the source is not DataProvider, or nothing is selected, any value passes.
				// Otherwise the name must be found in the provider's output SDT.
				case "DataProviderItemValues":
					if ((propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider)
						|| (value == null))
						return true;

					return SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, false);

				case "DataProviderItemDescriptions":
					if ((propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") != ATT.DataSourceFrom_Enum.DataProvider)
						|| (value == null))
						return true;

					return SDTDataProviderContainsItem(this.KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<KBObjectReference>("DataProvider")), value, true);

				// For an Edit, a value is required only when suggest is on or InputType is
				// Descriptions. For a dynamic combo, it is required unless the combo is fed by a
				// data provider. Every other control type always passes.
				case "ItemValues":
					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
					{
						if ((propertyBag.GetPropertyValue<ATT.Suggest_Enum>("Suggest") != ATT.Suggest_Enum.No)
							|| (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions))
							return (value != null);
						return true;
					}

					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
						return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
							|| (value != null);

					return true;

				// For an Edit, a value is required only with Descriptions input. For a dynamic
				// combo, it is required unless the combo is fed by a data provider. Every other
				// type passes.
				case "ItemDescriptions":
					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.Edit)
					{
						if (propertyBag.GetPropertyValue<ATT.InputType_Enum>("InputType") == ATT.InputType_Enum.Descriptions)
							return (value != null);
						return true;
					}

					if (propertyBag.GetPropertyValue<ControlType_Enum>("ControlType") == ControlType_Enum.DynamicComboBox)
						return (propertyBag.GetPropertyValue<ATT.DataSourceFrom_Enum>("DataSourceFrom") == ATT.DataSourceFrom_Enum.DataProvider)
							|| (value != null);

					return true;

				default:
						throw new SDPanelDesignerException(string.Format(
							Messages.PELRETECUnableToValidateProperty,
							propertyName));
			}
		}

		/// <summary>
		/// Looks up the value's string form among the items of the provider's output SDT root. A
		/// null provider returns true, so validation passes when no provider is set or the
		/// reference does not resolve.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool SDTDataProviderContainsItem(DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
				return true;

			Jalnora.Genexus.Common.Objects.SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

			return (outputSDT.SDTStructure.Root.GetItem(value.ToString()) != null);
		}

		/// <summary>
		/// Resolves the reference against the form designer part's model. A null reference gives
		/// null, and the as cast also gives null when the object is not a DataProvider.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private DataProvider KBObjectReferenceToDataProvider(KBObjectReference objectReference)
		{
			if (objectReference == null)
				return null;

			return objectReference.GetKBObject(this.FormDesignerPart.Model) as DataProvider;
		}

		/// <summary>
		/// Walks the items returned by the output SDT root in order, skipping non-leaf items. It
		/// returns the Name of the first leaf whose Type equals type, or null when no leaf matches.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetFirstSDTItemByType(DataProvider dataProvider, eDBType type)
		{
			Jalnora.Genexus.Common.Objects.SDT outputSDT = dataProvider.GetPropertyValue<KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT;

			foreach (SDTItem item in outputSDT.SDTStructure.Root.GetItems<SDTItem>())
			{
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
		/// An AttributeNode yields the type of the attribute it references, and a VariableNode
		/// yields the type of the object it is based on. Any other node kind throws
		/// SDPanelDesignerException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private eDBType GetDataType(BaseDesignerNode node)
		{
			if (node is AttributeNode)
			{
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else
			{
				if (node is VariableNode)
				{
					return ((node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
				}
			}
			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
		}

		/// <summary>
		/// Adds the ControlType label and then the keys for the selected control type to the
		/// caller's dictionary. Dictionary.Add throws on a duplicate key, so the dictionary must
		/// not already hold any key written here. A ControlType outside the five cases adds only
		/// the ControlType entry, with a null value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", GetControlTypeValue(this.ControlType));

			switch (this.ControlType)
			{
				case ControlType_Enum.Edit:
				{
					// The dictionary is passed by ref, but the writers only add entries and never
					// replace the reference.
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
		/// Maps each of the five control types to its display label. Any other value yields null,
		/// which SetControlInfoProperties still stores under ControlType.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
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
		/// Exports both the attribute-based settings and the data-provider settings, each only when
		/// it is not null, whatever DataSourceFrom is set to.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)this.InputType);
			// DataSourceFrom is written as the text Attributes or DataProvider. Any other enum
			// value adds no DataSourceFrom key.
			if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.Attributes)
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else
			{
				if (this.DataSourceFrom == ATT.DataSourceFrom_Enum.DataProvider)
				{
					properties.Add("DataSourceFrom", "DataProvider");
				}
			}

			if (this.DataProvider != null)
			{
				properties.Add("DataProvider", this.DataProvider);
			}
			if (this.Parameters != null)
			{
				properties.Add("DataProviderParameters", this.Parameters.Data);
			}
			// ItemValues is exported as the name of the KB object its key resolves to. Unlike in
			// the edit writer, it is not first checked for being based on an attribute.
			if (this.ItemValues != null)
			{
				properties.Add("ControlItemValues",
					KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
			}
			if (this.ItemDescriptions != null)
			{
				if (this.ItemDescriptions.BasedOn == BasedOnType.BasedOnAtt)
				{
					properties.Add("ControlItemDescription",
						KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
				}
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
			// These four keys are always added, EmptyItemText included even when EmptyItem is
			// false.
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("AddEmptyItem", this.EmptyItem);
			properties.Add("EmptyItemText", this.EmptyItemText);
		}

		/// <summary>
		/// Writes the title, the empty-item settings and the static value list.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}
			properties.Add("AddEmptyItem", this.EmptyItem);
			// EmptyItemText is added only when EmptyItem is true, so otherwise the key is absent
			// rather than null.
			if (this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}
			// Values is serialized through its TypeDescriptor converter into a single string.
			if (this.Values != null)
			{
				properties.Add("ControlValues",
					TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}
		}

		/// <summary>
		/// The title is written only when it is not null. Both check values are added
		/// unconditionally, so a null value is stored as null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}
			properties.Add("ControlCheckValue", this.CheckedValue);
			properties.Add("ControlUnCheckValue", this.UncheckValue);
		}

		/// <summary>
		/// Writes the same keys as the combo writer, plus ControlDirection holding the
		/// RadioDirection enum's int value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if (this.ControlTitle != null)
			{
				properties.Add("ControlTitle", this.ControlTitle);
			}
			if (this.Values != null)
			{
				properties.Add("ControlValues",
					TypeDescriptor.GetConverter(this.Values).ConvertToString(this.Values));
			}
			properties.Add("ControlDirection", (int)this.RadioDirection);
			properties.Add("AddEmptyItem", this.EmptyItem);
			if (this.EmptyItem)
			{
				properties.Add("EmptyItemText", this.EmptyItemText);
			}
		}

		/// <summary>
		/// Exports Suggest as EditAutocomplete and the enums as ints. ItemValues and
		/// ItemDescriptions are written only when based on an attribute, using the attribute's
		/// name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("EditAutocomplete", (int)this.Suggest);
			properties.Add("InputType", (int)this.InputType);

			if (this.ItemValues != null)
			{
				if (this.ItemValues.BasedOn == BasedOnType.BasedOnAtt)
				{
					properties.Add("ControlItemValues",
						KBObject.Get(this.FormDesignerPart.Model, this.ItemValues.ObjKey).Name);
				}
			}
			if (this.ItemDescriptions != null)
			{
				if (this.ItemDescriptions.BasedOn == BasedOnType.BasedOnAtt)
				{
					properties.Add("ControlItemDescription",
						KBObject.Get(this.FormDesignerPart.Model, this.ItemDescriptions.ObjKey).Name);
				}
			}
			if (this.Conditions != null)
			{
				// Conditions whose Data is empty or only whitespace are left out of the
				// dictionary.
				if (!string.IsNullOrEmpty(((string)this.Conditions.Data).Trim()))
				{
					properties.Add("ControlWhere", this.Conditions.Data);
				}
			}
			if (this.InstantiatedAttributes != null)
			{
				properties.Add("ControlRestrictedBy", this.InstantiatedAttributes.Data);
			}
			// These four keys are always written, whatever Suggest and InputType are.
			properties.Add("FilterOperator", (int)this.FilterOperator);
			properties.Add("MaxItems", this.SuggestMaxItems);
			properties.Add("ControlSortDescription", this.SortDescriptions);
			properties.Add("CaseSensitive", this.CaseSensitive);
		}

		/// <summary>
		/// Returns the KB object that gives the parent its type: a variable's BasedOn object or an
		/// attribute node's attribute. It returns null when the parent lacks that reference, and
		/// throws when the parent is neither kind of node.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ITypedObject GetTypedObject()
		{
			if (((BaseDesignerNode)this.Parent) as VariableNode != null)
			{
				VariableNode parent = ((BaseDesignerNode)this.Parent) as VariableNode;
				if (parent.BasedOn == null)
				{
					return null;
				}
				// The as cast returns null when the object found does not implement ITypedObject.
				return KBObject.Get(this.FormDesignerPart.Model, parent.BasedOn.ObjKey) as ITypedObject;
			}
			else
			{
				if (((BaseDesignerNode)this.Parent) as AttributeNode != null)
				{
					AttributeNode parent = ((BaseDesignerNode)this.Parent) as AttributeNode;
					if (parent.Attribute == null)
					{
						return null;
					}
					return parent.Attribute.GetKBObject(this.FormDesignerPart.Model) as ITypedObject;
				}
			}
			throw new SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
		}

		/// <summary>
		/// Returns a fixed help page id for every ControlInfo node.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
