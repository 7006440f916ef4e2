/*
 * Defines the designer node that holds how an attribute or variable is shown as a control (edit,
 * check box, combo box, dynamic combo box, radio button) and turns those settings into named
 * output entries. Each property is stored by name through GetPropertyValue and SetPropertyValue.
 * The designer asks IsVisibleProperty, IsValid and GetDefaultValue about a property, passing a
 * property bag, and every answer is driven by ControlType together with Suggest, InputType and
 * DataSourceFrom. Defaults and type lookups also depend on whether the parent node is an
 * AttributeNode, VariableNode or FilterNode. Data provider references are resolved through
 * FormDesignerPart.Model to reach the output SDT structure. SetControlInfoProperties writes the
 * control type and then only the entries that belong to that type.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using Artech.Architecture.Common.Objects;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;

	using LanviRa.Resources;

	[NodeDefinition( "ControlInfo", false, "LanviRa.Resources.Icons, ControlInfo", typeof( LanviRa.Resources.Icons ), InternalNameVisible = false, ImageProperties = "ControlType" )]
	public partial class ControlInfoNode : BaseDesignerNode, INodeIsVisibleProperty, INodeValidProperty, INodeGetDefaultValue, IGetTypedObject
	{
		/// <summary>
		/// Master switch for the node. IsVisibleProperty and IsValid read it for almost every other
		/// property, and SetControlInfoProperties uses it to pick which writer runs. It is written
		/// out as display text from GetControlTypeValue, not as its enum value.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[Description("")]
		
		public ControlInfoNode.ControlType_Enum ControlType
		{
			get { return GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType"); }
			set { this.SetPropertyValue("ControlType", value); }
		}
		
		/// <summary>
		/// Shown only when ControlType is Edit. Any value other than No makes the suggest settings
		/// visible (FilterOperator, CaseSensitive, SuggestMaxItems, SortDescriptions), shows
		/// Conditions and InstantiatedAttributes, and makes ItemValues required. Edit writes it as
		/// an int under "EditAutocomplete".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No)]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		
		public Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum Suggest
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest"); }
			set { this.SetPropertyValue("Suggest", value); }
		}
		
		/// <summary>
		/// Shown only for Edit. The Descriptions value makes ItemValues and ItemDescriptions
		/// visible and required and shows Conditions. The value is written as an int by both the
		/// Edit writer and the dynamic combo box writer, even though it is only shown for Edit.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		
		public Jalnora.Genexus.Common.Properties.ATT.InputType_Enum InputType
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType"); }
			set { this.SetPropertyValue("InputType", value); }
		}
		
		/// <summary>
		/// Shown only for DynamicComboBox. The DataProvider value shows DataProvider, Parameters
		/// and the two DataProviderItem fields and hides ItemValues and ItemDescriptions. It is
		/// written as the text "Attributes" or "DataProvider", and any other value adds no
		/// "DataSourceFrom" entry.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes)]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		
		public Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum DataSourceFrom
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom"); }
			set { this.SetPropertyValue("DataSourceFrom", value); }
		}
		
		/// <summary>
		/// Visible only when ControlType is DynamicComboBox and DataSourceFrom is DataProvider.
		/// GetDefaultValue and IsValid resolve it, read from the property bag, to reach the
		/// provider's output SDT. It is written as the referenced object's name, looked up by
		/// EntityKey.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.DataProvider))]
		
		[BaseDesignerNodeVisibleResolver( "DataSourceFrom" )]
		public Jalnora.Architecture.Common.Objects.KBObjectReference DataProvider
		{
			get { return GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"); }
			set { this.SetPropertyValue("DataProvider", value); }
		}
		
		/// <summary>
		/// Has the same visibility rule as DataProvider. When set, its Data text is written under
		/// "DataProviderParameters" by the dynamic combo box writer only.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		
		[BaseDesignerNodeVisibleResolver( "ControlType:DataSourceFrom" )]
		public Jalnora.Genexus.Common.CustomTypes.ObjectParametersType Parameters
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ObjectParametersType>("Parameters"); }
			set { this.SetPropertyValue("Parameters", value); }
		}
		
		/// <summary>
		/// The attribute that supplies item values. Its default comes from a parent VariableNode
		/// that is based on an attribute. It is visible and required (must be non-null) for Edit
		/// when Suggest is not No or InputType is Descriptions, and for DynamicComboBox when
		/// DataSourceFrom is not DataProvider. In every other case it is neither shown nor checked.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver( "ControlType:Suggest" )]
		[BaseDesignerNodeDefaultValueResolver( "OnParentChange" )]
		[BaseDesignerNodeValidResolver( "ControlType:Suggest:InputType:DataSourceFrom" )]
		
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemValues
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemValues"); }
			set { this.SetPropertyValue("ItemValues", value); }
		}
		
		/// <summary>
		/// Unlike ItemValues, Suggest alone does not show it. For Edit it is visible and required
		/// only when InputType is Descriptions. For DynamicComboBox it is visible and required when
		/// DataSourceFrom is not DataProvider. Both writers output it only when its BasedOn kind is
		/// Attribute.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver( "ControlType:InputType:DataSourceFrom" )]
		[BaseDesignerNodeValidResolver( "ControlType:InputType:DataSourceFrom" )]
		
		public Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference ItemDescriptions
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference>("ItemDescriptions"); }
			set { this.SetPropertyValue("ItemDescriptions", value); }
		}
		
		/// <summary>
		/// Holds the name of a leaf field in the data provider's output SDT. Its default is the
		/// first leaf whose type matches the parent's data type. It is valid when the provider is
		/// unset, when the value is null, or when that name is found in the SDT root. It is written
		/// under "DPItemValuesFieldSpecifier".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver( "ControlType:InputType:DataSourceFrom" )]
		[BaseDesignerNodeDefaultValueResolver( "ControlType:InputType:DataSourceFrom:DataProvider" )]
		[BaseDesignerNodeValidResolver( "ControlType:InputType:DataSourceFrom:DataProvider" )]
		
		[Description("ItemValues")]
		public string DataProviderItemValues
		{
			get { return GetPropertyValue<string>("DataProviderItemValues"); }
			set { this.SetPropertyValue("DataProviderItemValues", value); }
		}
		
		/// <summary>
		/// Works like DataProviderItemValues, except its default is the first leaf of type VARCHAR,
		/// whatever the parent's type. It is written under "DPItemDescriptionFieldSpecifier".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		[BaseDesignerNodeVisibleResolver( "ControlType:InputType:DataSourceFrom" )]
		[BaseDesignerNodeDefaultValueResolver( "ControlType:InputType:DataSourceFrom:DataProvider" )]
		[BaseDesignerNodeValidResolver( "ControlType:InputType:DataSourceFrom:DataProvider" )]
		[Description("ItemDescriptions")]
		public string DataProviderItemDescriptions
		{
			get { return GetPropertyValue<string>("DataProviderItemDescriptions"); }
			set { this.SetPropertyValue("DataProviderItemDescriptions", value); }
		}
		
		/// <summary>
		/// Defaults to true. It is visible for any DynamicComboBox, and for Edit only while Suggest
		/// is not No. Both of those writers output it as "ControlSortDescription".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver( "ControlType:Suggest" )]
		[DescriptionHelper("Attribute used as the value for items in edits with suggest, dynamic combo boxes, and dynamic list boxes.")]
		
		public bool SortDescriptions
		{
			get { return GetPropertyValue<bool>("SortDescriptions"); }
			set { this.SetPropertyValue("SortDescriptions", value); }
		}
		
		/// <summary>
		/// Visible only for Edit with Suggest not No. Its int value is still written by both the
		/// Edit and dynamic combo box writers, whether or not it is visible.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		
		[BaseDesignerNodeVisibleResolver( "ControlType:Suggest" )]
		[DescriptionHelper("Filter operator used to select suggest options.")]
		public Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum FilterOperator
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.FilterOperator_Enum>("FilterOperator"); }
			set { this.SetPropertyValue("FilterOperator", value); }
		}

		/// <summary>
		/// Visible only for Edit with Suggest not No, and written under "CaseSensitive" only by the
		/// Edit writer.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver( "ControlType:Suggest" )]
		[DescriptionHelper("Suggest is case-sensitive (edits with suggest only).")]
		public bool CaseSensitive
		{
			get { return GetPropertyValue<bool>("CaseSensitive"); }
			set { this.SetPropertyValue("CaseSensitive", value); }
		}
		
		/// <summary>
		/// Defaults to 5, is visible only for Edit with suggest on, and is written under "MaxItems"
		/// by the Edit writer.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(5)]
		[BaseDesignerNodeVisibleResolver( "ControlType:Suggest" )]
		
		[DescriptionHelper("Maximum number of records used in suggest")]
		public int SuggestMaxItems
		{
			get { return GetPropertyValue<int>("SuggestMaxItems"); }
			set { this.SetPropertyValue("SuggestMaxItems", value); }
		}
		
		/// <summary>
		/// Defaults to false and is visible for DynamicComboBox, ComboBox and RadioButton. Those
		/// three writers output it as "AddEmptyItem", and it decides whether EmptyItemText is
		/// shown.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		
		[DescriptionHelper("Use an special \"empty\" item in dynamic combo and dynamic listboxes.")]
		public bool EmptyItem
		{
			get { return GetPropertyValue<bool>("EmptyItem"); }
			set { this.SetPropertyValue("EmptyItem", value); }
		}
		
		/// <summary>
		/// Its default depends on the parent node; see GetDefaultValue. It is visible only when
		/// EmptyItem is true and the control is one of the three list kinds. ComboBox and
		/// RadioButton write it only when EmptyItem is true, while DynamicComboBox writes it
		/// whatever EmptyItem holds.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeDefaultValueResolver( "OnParentChange" )]
		[BaseDesignerNodeVisibleResolver( "ControlType:EmptyItem" )]
		
		[DescriptionHelper("Text of the \"empty item\" (when EmptyItem is true).")]
		public string EmptyItemText
		{
			get { return GetPropertyValue<string>("EmptyItemText"); }
			set { this.SetPropertyValue("EmptyItemText", value); }
		}
		
		/// <summary>
		/// Visible only for CheckBox and RadioButton. The ComboBox, CheckBox and RadioButton
		/// writers each output it when it is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		
		public string ControlTitle
		{
			get { return GetPropertyValue<string>("ControlTitle"); }
			set { this.SetPropertyValue("ControlTitle", value); }
		}
		
		/// <summary>
		/// Visible only for CheckBox, and there it must be a non-empty string. The check box writer
		/// outputs it on every run, so an unset value goes out as null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver( "ControlType" )]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		
		public string CheckedValue
		{
			get { return GetPropertyValue<string>("CheckedValue"); }
			set { this.SetPropertyValue("CheckedValue", value); }
		}
		
		/// <summary>
		/// Follows the same rules as CheckedValue and is written under "ControlUnCheckValue".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeValidResolver( "ControlType" )]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		
		public string UncheckValue
		{
			get { return GetPropertyValue<string>("UncheckValue"); }
			set { this.SetPropertyValue("UncheckValue", value); }
		}
		
		/// <summary>
		/// Visible only for RadioButton and written as an int under "ControlDirection".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		[DefaultValue(Jalnora.Genexus.Common.Properties.SDTITEM.RadioDirection_Enum.Vertical)]
		
		public Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum RadioDirection
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.RadioDirection_Enum>("RadioDirection"); }
			set { this.SetPropertyValue("RadioDirection", value); }
		}
		
		/// <summary>
		/// Visible for every DynamicComboBox, and for Edit when Suggest is not No or InputType is
		/// Descriptions. The Edit writer skips it when its Data is blank after trimming. The
		/// dynamic combo box writer outputs Data whenever the object is non-null.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver( "ControlType:Suggest:InputType" )]
		
		public Jalnora.Genexus.Common.CustomTypes.ConditionType Conditions
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ConditionType>("Conditions"); }
			set { this.SetPropertyValue("Conditions", value); }
		}
		
		/// <summary>
		/// Has the same visibility rule as Conditions. Whenever it is non-null, both writers output
		/// its Data under "ControlRestrictedBy".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver( "ControlType:Suggest:InputType" )]
		
		public Jalnora.Genexus.Common.CustomTypes.ParseAttributesList InstantiatedAttributes
		{
			get { return GetPropertyValue<Jalnora.Genexus.Common.CustomTypes.ParseAttributesList>("InstantiatedAttributes"); }
			set { this.SetPropertyValue("InstantiatedAttributes", value); }
		}
		
		/// <summary>
		/// The fixed item list for ComboBox and RadioButton, the only types that show it. It is
		/// written as the string produced by its TypeDescriptor converter.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Control Info")]
		[BaseDesignerNodeVisibleResolver( "ControlType" )]
		
		public Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type Values
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.CT_GXTXVAL_type>("Values"); }
			set { this.SetPropertyValue("Values", value); }
		}
		

		/// <summary>
		/// Supplies defaults for four property names and returns true for each of them, using a
		/// null value to mean no default. Any other name throws. The DataProvider reference is read
		/// from the given bag rather than from this node, so the default follows the bag's current
		/// values.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch( propertyName )
			{
				case "DataProviderItemValues":
				{
					Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));

					value = null;
					if( dataProvider != null )
					{
						// Reached only after the provider resolves. GetDataType throws when the
						// parent is neither an AttributeNode nor a VariableNode. For example, with
						// a VARCHAR parent and output leaves Code of another type followed by
						// Label of type VARCHAR, the default is "Label".
						Jalnora.Genexus.Common.eDBType dataType = GetDataType( (Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)this.Parent );
						value = GetFirstSDTItemByType( dataProvider, dataType );
					}
					return true;
				}
				
				case "DataProviderItemDescriptions":
				{
					Jalnora.Genexus.Common.Objects.DataProvider dataProvider = KBObjectReferenceToDataProvider(properties.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider"));

					value = null;
					if( dataProvider != null )
					{
						// The type is fixed at VARCHAR, so the example above also gives "Label"
						// here, whatever type the parent has.
						value = GetFirstSDTItemByType( dataProvider, Jalnora.Genexus.Common.eDBType.VARCHAR );
					}
					return true;
				}
				
				case "EmptyItemText":
				{
					// A FilterNode parent gets a different fixed string from every other parent.
					if( (this.Parent is FilterNode) )
					{
						value = "GX_AllItems";
						return true;
					}

					value = "GX_EmptyItemText";
					return true;
				}
				
				case "ItemValues":
				{
					// A default exists only for a VariableNode parent whose BasedOn is an
					// Attribute. A new reference is then built from that ObjKey. Every other case
					// yields null.
					if( (this.Parent is VariableNode) )
					{
						VariableNode variableNode = this.Parent as VariableNode;

						if( variableNode.BasedOn != null )
						{
							if( (variableNode.BasedOn.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute) )
							{
								value = new Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference( variableNode.BasedOn.ObjKey );
								return true;
							}
						}
					}

					value = null;
					return true;
				}
				
				default:
					// Any name not handled above is an error, reported with this node's Path.
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
			}
		}
		

		/// <summary>
		/// Decides whether a property is shown, using values read from the bag. Each handled name
		/// returns directly from its case. A name with no case leaves the switch and reaches the
		/// throw at the end.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch( propertyName )
			{
				// Shown only for a dynamic combo box fed by a data provider. The next case uses
				// the same test for the provider's item field names.
				case "DataProvider":
				case "Parameters":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
					Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					return (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox) && (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
				}

				case "DataProviderItemValues":
				case "DataProviderItemDescriptions":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
					Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					return (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox) && (dataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider);
				}

				case "ControlTitle":
				{
					// True for CheckBox or RadioButton and false for every other type, including
					// ComboBox.
					if( propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.CheckBox )
					{
						return true;
					}
					return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton;
				}

				case "SuggestMaxItems":
				case "FilterOperator":
				case "CaseSensitive":
				{
					// The suggest settings need an Edit control with Suggest set to anything but
					// No.
					if( propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") != ControlInfoNode.ControlType_Enum.Edit )
					{
						return false;
					}
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No;
				}

				case "ItemValues":
				{
					Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

					// For Edit, a non-No Suggest is enough, and otherwise InputType must be
					// Descriptions. For example, Edit with Suggest No and InputType Descriptions
					// is visible, while Suggest No with any other input type is hidden. For
					// DynamicComboBox it is visible unless the source is DataProvider, and every
					// other type hides it.
					if( controlType == ControlInfoNode.ControlType_Enum.Edit )
					{
						if( propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No )
						{
							return true;
						}
						return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
					}
					if( controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox )
					{
						return dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;
				}

				case "ItemDescriptions":
				{
					Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

					// Only InputType counts for Edit, so an Edit with suggest on but without
					// Descriptions hides this property while ItemValues stays visible.
					if( controlType == ControlInfoNode.ControlType_Enum.Edit )
					{
						return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
					}
					if( controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox )
					{
						return dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider;
					}
					return false;
				}

				case "Conditions":
				case "InstantiatedAttributes":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

					// Any DynamicComboBox shows these regardless of source, and an Edit shows them
					// under the same rule as ItemValues.
					if( controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox )
					{
						return true;
					}
					if( controlType != ControlInfoNode.ControlType_Enum.Edit )
					{
						return false;
					}
					if( propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No )
					{
						return true;
					}
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions;
				}

				case "SortDescriptions":
				{
					// Any DynamicComboBox shows it, and an Edit shows it only while Suggest is not
					// No.
					if( propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox )
					{
						return true;
					}
					if( propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") != ControlInfoNode.ControlType_Enum.Edit )
					{
						return false;
					}
					return propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No;
				}

				case "InputType":
				case "Suggest":
				{
					return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.Edit;
				}

				case "RadioDirection":
				{
					return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.RadioButton;
				}

				case "EmptyItem":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
					return (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox) || (controlType == ControlInfoNode.ControlType_Enum.ComboBox) || (controlType == ControlInfoNode.ControlType_Enum.RadioButton);
				}

				case "EmptyItemText":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

					// When EmptyItem is false the text is hidden, whatever the control type.
					if( !propertyBag.GetPropertyValue<bool>("EmptyItem") )
					{
						return false;
					}
					return (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox) || (controlType == ControlInfoNode.ControlType_Enum.ComboBox) || (controlType == ControlInfoNode.ControlType_Enum.RadioButton);
				}

				case "CheckedValue":
				case "UncheckValue":
				{
					return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.CheckBox;
				}

				case "Values":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
					return (controlType == ControlInfoNode.ControlType_Enum.ComboBox) || (controlType == ControlInfoNode.ControlType_Enum.RadioButton);
				}

				case "DataSourceFrom":
				{
					return propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType") == ControlInfoNode.ControlType_Enum.DynamicComboBox;
				}
			}
			// Reached for any property name without a case above.
			throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));

		}

		/// <summary>
		/// Checks a candidate value for a property against the bag's other values. Each handled
		/// name returns a result, and any other name throws. Properties that do not apply to the
		/// current control type always pass.
		/// </summary>
		public bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
		{
			switch( propertyName )
			{
				case "DataProviderItemValues":
				{
					// A null value, or a source other than DataProvider, passes without checking.
					// Otherwise the name must be found in the provider's output SDT, and an
					// unresolved provider also passes.
					if( (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider) && value != null )
					{
						return SDTDataProviderContainsItem( KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, false );
					}
					else
					{
						return true;
					}
				}
				
				case "ItemDescriptions":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
					Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					// For Edit with InputType Descriptions, and for a dynamic combo box not fed by
					// a data provider, a value is required. Anything non-null passes these checks.
					if( controlType == ControlInfoNode.ControlType_Enum.Edit )
					{
						if( propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions )
						{
							return value != null;
						}
						return true;
					}
					if( (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox) && (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider) )
					{
						return value != null;
					}
					return true;
				}
				
				case "CheckedValue":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

					if( (controlType == ControlInfoNode.ControlType_Enum.CheckBox) )
					{
						// A value that is not a string becomes null through as, and so fails the
						// same way as an empty string.
						return !String.IsNullOrEmpty(value as string);
					}
					else
					{
						return true;
					}
				}
				
				case "UncheckValue":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");

					if( (controlType == ControlInfoNode.ControlType_Enum.CheckBox) )
					{
						return !String.IsNullOrEmpty(value as string);
					}
					else
					{
						return true;
					}
				}
				
				case "DataProviderItemDescriptions":
				{
					// Follows the same rule as DataProviderItemValues and calls the same helper
					// with true as the last argument.
					if( (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom") == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider) && value != null )
					{
						return SDTDataProviderContainsItem( KBObjectReferenceToDataProvider(propertyBag.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("DataProvider")), value, true );
					}
					else
					{
						return true;
					}
				}
				
				case "ItemValues":
				{
					ControlInfoNode.ControlType_Enum controlType = propertyBag.GetPropertyValue<ControlInfoNode.ControlType_Enum>("ControlType");
					Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum dataSourceFrom = propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum>("DataSourceFrom");

					if( controlType == ControlInfoNode.ControlType_Enum.Edit )
					{
						// Required when the Edit has suggest on or InputType is Descriptions,
						// matching the rule that makes it visible.
						if( (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum>("Suggest") != Jalnora.Genexus.Common.Properties.ATT.Suggest_Enum.No) || (propertyBag.GetPropertyValue<Jalnora.Genexus.Common.Properties.ATT.InputType_Enum>("InputType") == Jalnora.Genexus.Common.Properties.ATT.InputType_Enum.Descriptions) )
						{
							return value != null;
						}
						return true;
					}
					if( (controlType == ControlInfoNode.ControlType_Enum.DynamicComboBox) && (dataSourceFrom != Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider) )
					{
						return value != null;
					}
					return true;
				}
				
				default:
					// Unlike the other two resolvers, the message here carries only the property
					// name.
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECUnableToValidateProperty, propertyName));
			}
		}
		

		/// <summary>
		/// A null provider counts as containing the item. Otherwise the provider's OutputSDT
		/// reference is resolved to an SDT, and the text of value is looked up with GetItem on the
		/// structure root.
		/// </summary>
		private bool SDTDataProviderContainsItem(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, object value, bool searchOnlyChar)
		{
			if (dataProvider == null)
			{
				return true;
			}
			return (dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItem(value.ToString()) != null;
		}
		

		/// <summary>
		/// Returns null for a null reference, and also when the resolved object is not a
		/// DataProvider, because of the as cast.
		/// </summary>
		private Jalnora.Genexus.Common.Objects.DataProvider KBObjectReferenceToDataProvider(Jalnora.Architecture.Common.Objects.KBObjectReference objectReference)
		{
			if (objectReference == null)
			{
				return null;
			}
			return objectReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.DataProvider;
		}
		
		/// <summary>
		/// Walks the root items in the order GetItems yields them and skips any that are not
		/// leaves. It returns the name of the first leaf whose type equals the one asked for, or
		/// null when none matches.
		/// </summary>
		private object GetFirstSDTItemByType(Jalnora.Genexus.Common.Objects.DataProvider dataProvider, Jalnora.Genexus.Common.eDBType type)
		{
			foreach( Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem in (dataProvider.GetPropertyValue<Jalnora.Architecture.Common.Objects.KBObjectReference>("OutputSDT").GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.SDT).SDTStructure.Root.GetItems<Jalnora.Genexus.Common.Parts.SDT.SDTItem>() )
			{
				if( !sdtItem.IsLeafItem )
				{
					continue;
				}

				if( (sdtItem.Type == type) )
				{
					return sdtItem.Name;
				}
			}

			return null;
		}
		

		/// <summary>
		/// Gets the parent's data type, from the referenced Attribute for an AttributeNode or from
		/// the BasedOn typed object for a VariableNode. Any other node type throws.
		/// </summary>
		private Jalnora.Genexus.Common.eDBType GetDataType(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode node)
		{
			if( node is AttributeNode )
			{
				return ((node as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
			}
			else
			{
				if( node is VariableNode )
				{
					return ((Jalnora.Genexus.Common.ITypedObject)(node as VariableNode).BasedOn.GetTypedObject(this.FormDesignerPart.Model)).Type;
				}
				else
				{
					throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECErrorInGetNodeDataType);
				}
			}
		}
		

		/// <summary>
		/// Fills the caller's dictionary with the output entries for this control. Dictionary.Add
		/// throws on a duplicate key, so the dictionary must not already hold these keys, and no
		/// writer may add "ControlType" again. A ControlType outside the five cases adds only the
		/// type entry.
		/// </summary>
		internal void SetControlInfoProperties(Dictionary<string, object> properties)
		{
			properties.Add("ControlType", this.GetControlTypeValue(this.ControlType));
			switch( this.ControlType )
			{
				case ControlInfoNode.ControlType_Enum.Edit:
				{
					this.SetEditControlInfo(ref properties);
					break;
				}
				case ControlInfoNode.ControlType_Enum.CheckBox:
				{
					this.SetCheckBoxControlInfo(ref properties);
					break;
				}
				case ControlInfoNode.ControlType_Enum.ComboBox:
				{
					this.SetComboBoxControlInfo(ref properties);
					break;
				}
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				{
					this.SetDynamicComboBoxControlInfo(ref properties);
					break;
				}
				case ControlInfoNode.ControlType_Enum.RadioButton:
				{
					this.SetRadioButtonControlInfo(ref properties);
					break;
				}
			}
		}
		

		/// <summary>
		/// Maps each control type to its display text. Any other value gives null, which is then
		/// stored as the "ControlType" entry.
		/// </summary>
		private string GetControlTypeValue(ControlInfoNode.ControlType_Enum controlType_Enum)
		{
			switch( controlType_Enum )
			{
				case ControlInfoNode.ControlType_Enum.CheckBox:
				{
					return "Check Box";
				}
				case ControlInfoNode.ControlType_Enum.ComboBox:
				{
					return "Combo Box";
				}
				case ControlInfoNode.ControlType_Enum.DynamicComboBox:
				{
					return "Dynamic Combo Box";
				}
				case ControlInfoNode.ControlType_Enum.Edit:
				{
					return "Edit";
				}
				case ControlInfoNode.ControlType_Enum.RadioButton:
				{
					return "Radio Button";
				}
				default:
					return null;
			}
		}
		

		/// <summary>
		/// Writes every dynamic combo box setting that is set, whatever DataSourceFrom holds. Both
		/// the attribute entries and the data provider entries can therefore appear together.
		/// Object references are turned into names through KBObject.Get on the form model.
		/// </summary>
		private void SetDynamicComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			properties.Add("InputType", (int)InputType);

			if( DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.Attributes )
			{
				properties.Add("DataSourceFrom", "Attributes");
			}
			else if( DataSourceFrom == Jalnora.Genexus.Common.Properties.ATT.DataSourceFrom_Enum.DataProvider )
			{
				properties.Add("DataSourceFrom", "DataProvider");
			}

			if( DataProvider != null )
			{
				properties.Add("DataProvider", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, DataProvider.EntityKey).Name);
			}

			if( Parameters != null )
			{
				properties.Add("DataProviderParameters", Parameters.Data);
			}

			if( ItemValues != null )
			{
				// The item values reference is written here whatever its BasedOn kind. The
				// descriptions reference below needs Attribute.
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if( ItemDescriptions != null )
			{
				if( (ItemDescriptions.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute) )
				{
					properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
				}
			}

			if( DataProviderItemValues != null )
			{
				properties.Add("DPItemValuesFieldSpecifier", DataProviderItemValues);
			}
			if( DataProviderItemDescriptions != null )
			{
				properties.Add("DPItemDescriptionFieldSpecifier", DataProviderItemDescriptions);
			}

			if( Conditions != null )
			{
				properties.Add("ControlWhere", Conditions.Data);
			}

			if( InstantiatedAttributes != null )
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			properties.Add("FilterOperator", (int)FilterOperator);

			properties.Add("ControlSortDescription", (bool)SortDescriptions);

			// Both empty item entries are always added, so "EmptyItemText" can appear when
			// "AddEmptyItem" is false.
			properties.Add("AddEmptyItem", (bool)EmptyItem);
			properties.Add("EmptyItemText", (string)EmptyItemText);
		}
		

		private void SetComboBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if( ControlTitle != null )
			{
				properties.Add("ControlTitle", (string)ControlTitle);
			}

			// The flag is always written, but the text follows only when the flag is set.
			properties.Add("AddEmptyItem", (bool)EmptyItem);

			if( EmptyItem )
			{
				properties.Add("EmptyItemText", (string)EmptyItemText);
			}

			if( Values != null )
			{
				// Values is turned into its string form by its type converter. The radio button
				// writer uses the same conversion.
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}
		}
		

		private void SetCheckBoxControlInfo(ref Dictionary<string, object> properties)
		{
			if( ControlTitle != null )
			{
				properties.Add("ControlTitle", (string)ControlTitle);
			}

			// These two are added even when null. IsValid, not this writer, is what requires them
			// for check boxes.
			properties.Add("ControlCheckValue", (string)CheckedValue);
			properties.Add("ControlUnCheckValue", (string)UncheckValue);
		}
		

		private void SetRadioButtonControlInfo(ref Dictionary<string, object> properties)
		{
			if( ControlTitle != null )
			{
				properties.Add("ControlTitle", (string)ControlTitle);
			}

			if( Values != null )
			{
				properties.Add("ControlValues", TypeDescriptor.GetConverter(Values).ConvertToString(Values));
			}

			// The radio direction is written as its int value, with the empty item entries
			// following under the combo box rule.
			properties.Add("ControlDirection", (int)RadioDirection);

			properties.Add("AddEmptyItem", (bool)EmptyItem);

			if( EmptyItem )
			{
				properties.Add("EmptyItemText", (string)EmptyItemText);
			}
		}
		

		private void SetEditControlInfo(ref Dictionary<string, object> properties)
		{
			// Suggest and InputType go out as ints. Later entries are conditional or always
			// written as shown below.
			properties.Add("EditAutocomplete", (int)Suggest);

			properties.Add("InputType", (int)InputType);

			// A reference is written only when it points to an attribute, and is resolved to that
			// attribute's name.
			if( ItemValues != null && ItemValues.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute )
			{
				properties.Add("ControlItemValues", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ItemValues.ObjKey).Name);
			}

			if( ItemDescriptions != null && ItemDescriptions.BasedOn == Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnType.Attribute )
			{
				properties.Add("ControlItemDescription", Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, ItemDescriptions.ObjKey).Name);
			}

			if( Conditions != null )
			{
				// Conditions whose Data is only whitespace add no "ControlWhere" entry.
				if( (!String.IsNullOrEmpty(Conditions.Data.Trim())) )
				{
					properties.Add("ControlWhere", Conditions.Data);
				}
			}

			if( InstantiatedAttributes != null )
			{
				properties.Add("ControlRestrictedBy", InstantiatedAttributes.Data);
			}

			// These four suggest settings are written on every Edit, even when Suggest is No and
			// they are hidden.
			properties.Add("FilterOperator", (int)FilterOperator);

			properties.Add("MaxItems", (int)SuggestMaxItems);

			properties.Add("ControlSortDescription", (bool)SortDescriptions);

			properties.Add("CaseSensitive", (bool)CaseSensitive);
		}
		
		/// <summary>
		/// Gives the typed object behind the parent node. For an AttributeNode this is its resolved
		/// Attribute, and for a VariableNode it is the object found by its BasedOn ObjKey. A parent
		/// without an attribute or BasedOn gives null, and any other parent type throws.
		/// </summary>
		public Jalnora.Genexus.Common.ITypedObject GetTypedObject()
		{
			{
				if( (this.Parent is AttributeNode) )
				{
					if( (this.Parent as AttributeNode).Attribute != null )
					{
							return (this.Parent as AttributeNode).Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.ITypedObject;
					}

					return null;
				}
				else
				{
					if( (this.Parent is VariableNode) )
					{
						if( (this.Parent as VariableNode).BasedOn != null )
						{
							return Jalnora.Architecture.Common.Objects.KBObject.Get(this.FormDesignerPart.Model, (this.Parent as VariableNode).BasedOn.ObjKey) as Jalnora.Genexus.Common.ITypedObject;
						}

						return null;
					}
					else
					{
						throw new Jalnora.SELDAZO.SDPanelBuilderGen.Exception.SDPanelDesignerException(LanviRa.Resources.Messages.PELRETECUnableToGetTypeInformationControlInfo);
					}
				}
			}
		}
		

		/// <summary>
		/// Returns a fixed help page id for this node.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20028;
		}
	}
}
