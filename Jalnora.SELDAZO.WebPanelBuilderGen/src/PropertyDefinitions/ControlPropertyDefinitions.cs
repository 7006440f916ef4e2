/*
 * Declares the web panel builder's control-info properties. Most are singleton subclasses of
 * shared base properties that add nothing beyond an Instance, or that pass a resolver such as
 * ControlInfoResolverProxy.Instance to the base. Where a class adds logic, its resolvers first
 * find the node that owns the property bag through ObjectDesignerResolverHelper.GetOwnerNode, then
 * read data from that node. FieldProperty lists the fields of an SDT variable's structure, and on
 * a change it can rename the variable's internal name. The filter and grid classes read date
 * range, filter type and grid settings from the owning VariableNode or GridColumnsNode.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;
using System.Collections.Generic;
using LanviRa.Utils;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	/// <summary>
	/// Only exposes the shared data-provider datasource property through a single static Instance;
	/// there is no extra behaviour.
	/// </summary>
	public class DatasourceDataProviderProperty : Common.PropertyDefinitions.ControlInfo.DatasourceDataProviderProperty
	{
		public static DatasourceDataProviderProperty Instance { get; } = new DatasourceDataProviderProperty();
	}

	public class DatasourceDataproviderParametersProperty : Common.PropertyDefinitions.ControlInfo.DatasourceDataproviderParametersProperty
	{
		public static DatasourceDataproviderParametersProperty Instance { get; } = new DatasourceDataproviderParametersProperty();
	}

	public class ItemValuesProperty : Common.PropertyDefinitions.ControlInfo.ItemValuesProperty
	{
		/// <summary>
		/// Hands the base the resolver declared below; its GetDefaultValue override derives the
		/// default item values from the parent variable's based-on attribute.
		/// </summary>
		public ItemValuesProperty() : base(new ItemValuesFromAttributesVisibleResolver())
		{
		}

		/// <summary>
		/// The constructor is public, so Instance is the shared object but not the only one that
		/// can exist.
		/// </summary>
		public static ItemValuesProperty Instance { get; } = new ItemValuesProperty();
	}

    public class ItemDescriptionsProperty : Common.PropertyDefinitions.ControlInfo.ItemDescriptionsProperty
    {
        public static ItemDescriptionsProperty Instance { get; } = new ItemDescriptionsProperty();
    }

    public class DataProviderItemValuesProperty : Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesProperty
    {
        /// <summary>
        /// Each construction passes a new DataProviderItemValuesResolver, whose GetDataType
        /// supplies the data type of the owning control.
        /// </summary>
        public DataProviderItemValuesProperty() : base(new DataProviderItemValuesResolver())
        {
        }

        public static DataProviderItemValuesProperty Instance { get; } = new DataProviderItemValuesProperty();
    }

    public class DataProviderItemValuesResolver : Common.PropertyDefinitions.ControlInfo.DataProviderItemValuesResolver
    {
        /// <summary>
        /// Gets the ControlInfoNode that owns the bag, then its typed object, and returns that
        /// object's Type. If GetTypedObject returns null, the result is null, meaning no data type
        /// is known.
        /// </summary>
        protected override eDBType? GetDataType(IPropertyBag properties)
        {
            var controlInfoNode = ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties);
            var o = controlInfoNode.GetTypedObject();
            return o?.Type;
        }
    }

    public class DataProviderItemDescriptionsProperty : Common.PropertyDefinitions.ControlInfo.DataProviderItemDescriptionsProperty
    {
        public static DataProviderItemDescriptionsProperty Instance { get; } = new DataProviderItemDescriptionsProperty();
    }

    /// <summary>
    /// Supplies the default for item values from the parent variable's based-on attribute, when
    /// there is one.
    /// </summary>
    public class ItemValuesFromAttributesVisibleResolver : ItemValueFromAttributesVisibleResolver
    {
        /// <summary>
        /// Always returns true, so a default is always reported, even when that default is null.
        /// </summary>
        public override bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            var controlInfoNode = ObjectDesignerResolverHelper.GetOwnerNode<ControlInfoNode>(properties);

            // The is check makes sure the as cast below cannot yield null.
            if (controlInfoNode.Parent is VariableNode)
            {
                VariableNode parentNode = controlInfoNode.Parent as VariableNode;

                if (parentNode.IsBasedOnAttribute())
                {
                    // Wraps the attribute's ObjKey in a BasedOnReference, so the item values
                    // follow that attribute. An example is a variable based on an attribute inside
                    // a ControlInfoNode.
                    value = new BasedOnReference(parentNode.BasedOn.ObjKey);
                    return true;
                }
            }

            // Covers every other case: a parent that is not a VariableNode, or a variable that is
            // not based on an attribute.
            value = null;
            return true;
        }
    }

    public class NoResultsFoundTextProperty : Common.PropertyDefinitions.ControlInfo.NoResultsFoundTextProperty
    {
        /// <summary>
        /// The private constructor leaves Instance as the only object. No resolver is passed, so
        /// the base's own setup applies.
        /// </summary>
        private NoResultsFoundTextProperty() { }
        public static NoResultsFoundTextProperty Instance { get; } = new NoResultsFoundTextProperty();
    }

    public class EnableAddItemProperty : Common.PropertyDefinitions.ControlInfo.EnableAddItemProperty
    {
        /// <summary>
        /// Delegates resolution to the shared ControlInfoResolverProxy singleton rather than giving
        /// this property its own resolver.
        /// </summary>
        private EnableAddItemProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static EnableAddItemProperty Instance { get; } = new EnableAddItemProperty();
    }

    public class AddItemCaptionProperty : Common.PropertyDefinitions.ControlInfo.AddItemCaptionProperty
    {
        /// <summary>
        /// Same proxy-delegation pattern as EnableAddItemProperty.
        /// </summary>
        private AddItemCaptionProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static AddItemCaptionProperty Instance { get; } = new AddItemCaptionProperty();
    }

    public class AddItemComponentProperty : Common.PropertyDefinitions.ControlInfo.AddItemComponentProperty
    {
        private AddItemComponentProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static AddItemComponentProperty Instance { get; } = new AddItemComponentProperty();
    }

    public class AddItemComponentTitleProperty : Common.PropertyDefinitions.ControlInfo.AddItemComponentTitleProperty
    {
        private AddItemComponentTitleProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static AddItemComponentTitleProperty Instance { get; } = new AddItemComponentTitleProperty();
    }

    public class AddItemComponentParametersProperty : Common.PropertyDefinitions.ControlInfo.AddItemComponentParametersProperty
    {
        private AddItemComponentParametersProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static AddItemComponentParametersProperty Instance { get; } = new AddItemComponentParametersProperty();
    }

    public class IncludeSearchProperty : Common.PropertyDefinitions.ControlInfo.IncludeSearchProperty
    {
        /// <summary>
        /// Private and parameterless, like the other search and item-display properties that
        /// follow.
        /// </summary>
        private IncludeSearchProperty() { }
        public static IncludeSearchProperty Instance { get; } = new IncludeSearchProperty();
    }

    public class SearchFieldInviteMessageProperty : Common.PropertyDefinitions.ControlInfo.SearchFieldInviteMessageProperty
    {
        private SearchFieldInviteMessageProperty() { }
        public static SearchFieldInviteMessageProperty Instance { get; } = new SearchFieldInviteMessageProperty();
    }

    public class ItemImagesProperty : Common.PropertyDefinitions.ControlInfo.ItemImagesProperty
    {
        private ItemImagesProperty() { }
        public static ItemImagesProperty Instance { get; } = new ItemImagesProperty();
    }

    public class ItemDetailsProperty : Common.PropertyDefinitions.ControlInfo.ItemDetailsProperty
    {
        private ItemDetailsProperty() { }
        public static ItemDetailsProperty Instance { get; } = new ItemDetailsProperty();
    }

    public class ItemCategoryProperty : Common.PropertyDefinitions.ControlInfo.ItemCategoryProperty
    {
        private ItemCategoryProperty() { }
        public static ItemCategoryProperty Instance { get; } = new ItemCategoryProperty();
    }

    public class ItemTrailingTextProperty : Common.PropertyDefinitions.ControlInfo.ItemTrailingTextProperty
    {
        private ItemTrailingTextProperty() { }
        public static ItemTrailingTextProperty Instance { get; } = new ItemTrailingTextProperty();
    }

    public class DataproviderItemImagesProperty : Common.PropertyDefinitions.ControlInfo.DataproviderItemImagesProperty
    {
        private DataproviderItemImagesProperty() { }
        public static DataproviderItemImagesProperty Instance { get; } = new DataproviderItemImagesProperty();
    }

    public class DataproviderItemDetailsProperty : Common.PropertyDefinitions.ControlInfo.DataproviderItemDetailsProperty
    {
        private DataproviderItemDetailsProperty() { }
        public static DataproviderItemDetailsProperty Instance { get; } = new DataproviderItemDetailsProperty();
    }

    public class DataproviderItemTrailingTextProperty : Common.PropertyDefinitions.ControlInfo.DataproviderItemTrailingTextProperty
    {
        private DataproviderItemTrailingTextProperty() { }
        public static DataproviderItemTrailingTextProperty Instance { get; } = new DataproviderItemTrailingTextProperty();
    }

    public class SortDescriptionsProperty : Common.PropertyDefinitions.ControlInfo.SortDescriptionsProperty
    {
        /// <summary>
        /// Public, unlike most constructors here, but it still delegates to the shared proxy.
        /// </summary>
        public SortDescriptionsProperty()
            : base(ControlInfoResolverProxy.Instance)
        {
        }

        public static SortDescriptionsProperty Instance { get; } = new SortDescriptionsProperty();
    }

    public class ToggleStyleProperty : Common.PropertyDefinitions.ControlInfo.ToggleStyleProperty
    {
        private ToggleStyleProperty() { }
        public static ToggleStyleProperty Instance { get; } = new ToggleStyleProperty();
    }

    public class SwitchOnProperty : Common.PropertyDefinitions.ControlInfo.SwitchOnProperty
    {
        private SwitchOnProperty() { }
        public static SwitchOnProperty Instance { get; } = new SwitchOnProperty();
    }

    public class SwitchOffProperty : Common.PropertyDefinitions.ControlInfo.SwitchOffProperty
    {
        private SwitchOffProperty() { }
        public static SwitchOffProperty Instance { get; } = new SwitchOffProperty();
    }

    public class DatasourceFromProperty : Common.PropertyDefinitions.ControlInfo.DatasourceFromProperty
    {
        /// <summary>
        /// Resolves through ControlInfoResolverProxy.Instance, like the add-item properties.
        /// </summary>
        private DatasourceFromProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static DatasourceFromProperty Instance { get; } = new DatasourceFromProperty();        
    }

    public class ConditionsProperty : Common.PropertyDefinitions.ControlInfo.ConditionsProperty
    {
        /// <summary>
        /// Each construction creates its own ControlInfoConditionsVisibleResolver instead of
        /// sharing a proxy.
        /// </summary>
        public ConditionsProperty() 
            : base(new ControlInfoConditionsVisibleResolver())
        {
            
        }

        public static ConditionsProperty Instance { get; } = new ConditionsProperty();
    }

    public class InstantiatedAttributesProperty : Common.PropertyDefinitions.ControlInfo.InstantiatedAttributesProperty
    {
		/// <summary>
		/// The empty public constructor relies entirely on the base's parameterless constructor.
		/// </summary>
		public InstantiatedAttributesProperty()
		{
            
		}

        public static InstantiatedAttributesProperty Instance { get; } = new InstantiatedAttributesProperty();
    }

    public class MaskProperty : Common.PropertyDefinitions.ControlInfo.MaskProperty
    {
        private MaskProperty() { }
        public static MaskProperty Instance { get; } = new MaskProperty();
    }

    public class IsNumericMaskProperty : Common.PropertyDefinitions.ControlInfo.IsNumericMaskProperty
    {
        private IsNumericMaskProperty() { }
        public static IsNumericMaskProperty Instance { get; } = new IsNumericMaskProperty();
    }

    public class OutputValueProperty : Common.PropertyDefinitions.ControlInfo.OutputValueProperty
    {
        private OutputValueProperty() { }
        public static OutputValueProperty Instance { get; } = new OutputValueProperty();
    }

    public class CasingProperty : Common.PropertyDefinitions.ControlInfo.CasingProperty
    {
        private CasingProperty() { }
        public static CasingProperty Instance { get; } = new CasingProperty();
    }

    public class DecimalSeparatorInputProperty : Common.PropertyDefinitions.ControlInfo.DecimalSeparatorInputProperty
    {
        private DecimalSeparatorInputProperty() { }
        public static DecimalSeparatorInputProperty Instance { get; } = new DecimalSeparatorInputProperty();
    }

    public class ImageRegionsDefinitionDataproviderProperty : Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderProperty
    {
        /// <summary>
        /// The four image-region and color-picker data-provider properties have public, empty
        /// constructors, so they can be created outside Instance.
        /// </summary>
        public ImageRegionsDefinitionDataproviderProperty() { }
        public static ImageRegionsDefinitionDataproviderProperty Instance { get; } = new ImageRegionsDefinitionDataproviderProperty();
    }

    public class ImageRegionsDefinitionDataproviderParametersProperty : Common.PropertyDefinitions.ControlInfo.ImageRegionsDefinitionDataproviderParametersProperty
    {
        public ImageRegionsDefinitionDataproviderParametersProperty() { }
        public static ImageRegionsDefinitionDataproviderParametersProperty Instance { get; } = new ImageRegionsDefinitionDataproviderParametersProperty();
    }

    public class ColorOptionPickerDataproviderProperty : Common.PropertyDefinitions.ControlInfo.ColorOptionPickerDataproviderProperty
    {
        public ColorOptionPickerDataproviderProperty() { }
        public static ColorOptionPickerDataproviderProperty Instance { get; } = new ColorOptionPickerDataproviderProperty();
    }

    public class ColorOptionPickerDataproviderParametersProperty : Common.PropertyDefinitions.ControlInfo.ColorOptionPickerDataproviderParametersProperty
    {
        public ColorOptionPickerDataproviderParametersProperty() { }
        public static ColorOptionPickerDataproviderParametersProperty Instance { get; } = new ColorOptionPickerDataproviderParametersProperty();
    }

    public class ControlInfoCollectionMaxSelectionSizeProperty : Common.PropertyDefinitions.ControlInfo.ControlInfoCollectionMaxSelectionSizeProperty
    {
        /// <summary>
        /// Delegates to the shared proxy through a public constructor.
        /// </summary>
        public ControlInfoCollectionMaxSelectionSizeProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static ControlInfoCollectionMaxSelectionSizeProperty Instance { get; } = new ControlInfoCollectionMaxSelectionSizeProperty();

    }

    public class ControlInfoValuesProperty : Common.PropertyDefinitions.ControlInfo.ControlInfoValuesProperty
    {
        public ControlInfoValuesProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static ControlInfoValuesProperty Instance { get; } = new ControlInfoValuesProperty();
    }

    public class ShowSelectionAsTagsProperty : Common.PropertyDefinitions.ControlInfo.ShowSelectionAsTagsProperty
    {
        /// <summary>
        /// The protected constructor allows subclasses while keeping outside code on Instance; the
        /// multi-selection properties below follow the same pattern.
        /// </summary>
        protected ShowSelectionAsTagsProperty() : base(ControlInfoResolverProxy.Instance)
        {
        }
        public static ShowSelectionAsTagsProperty Instance { get; } = new ShowSelectionAsTagsProperty();
    }

    public class HeaderMaxVisibleItemsProperty : Common.PropertyDefinitions.ControlInfo.HeaderMaxVisibleItemsProperty
    {
        protected HeaderMaxVisibleItemsProperty() : base(ControlInfoResolverProxy.Instance)
        {
        }

        public static HeaderMaxVisibleItemsProperty Instance { get; } = new HeaderMaxVisibleItemsProperty();
    }

    public class EnableClearSelectionActionProperty : Common.PropertyDefinitions.ControlInfo.EnableClearSelectionActionProperty
    {
        protected EnableClearSelectionActionProperty() : base(ControlInfoResolverProxy.Instance)
        {
        }

        public static EnableClearSelectionActionProperty Instance { get; } = new EnableClearSelectionActionProperty();
    }

    public class ClearSelectionActionCaptionProperty : Common.PropertyDefinitions.ControlInfo.ClearSelectionActionCaptionProperty
    {
        protected ClearSelectionActionCaptionProperty() : base(ControlInfoResolverProxy.Instance)
        {
        }

        public static ClearSelectionActionCaptionProperty Instance { get; } = new ClearSelectionActionCaptionProperty();
    }

    public class EnableSelectAllActionProperty : Common.PropertyDefinitions.ControlInfo.EnableSelectAllActionProperty
    {
        protected EnableSelectAllActionProperty() : base(ControlInfoResolverProxy.Instance)
        {
        }

        public static EnableSelectAllActionProperty Instance { get; } = new EnableSelectAllActionProperty();
    }

    public class SelectAllCaptionProperty : Common.PropertyDefinitions.ControlInfo.SelectAllCaptionProperty
    {
        protected SelectAllCaptionProperty() : base(ControlInfoResolverProxy.Instance)
        {
        }

        public static SelectAllCaptionProperty Instance { get; } = new SelectAllCaptionProperty();
    }

    /// <summary>
    /// A string property that picks a field of an SDT variable's structure. It validates that the
    /// value is non-empty and, after each set or reset, may rename the variable's internal name.
    /// </summary>
    public class FieldProperty : LanviRa.Utils.Property<string>
    {
        /// <summary>
        /// Used as both the property's name and its second constructor argument.
        /// </summary>
        public const string Name = "Field";

        private FieldProperty() : base(Name, Name)
        {
            // All three resolvers are private nested classes and are bound here at construction,
            // so every use goes through Instance.
            ValuesResolver = new LocalValuesResolver();
            ValidResolver = new LocalValidResolver();
            AfterSetValueHandler = new LocalAfterSetValueHandler();
        }

        public static readonly FieldProperty Instance = new FieldProperty();

        /// <summary>
        /// Offers the field names as values, with the display name identical to the stored value in
        /// both directions.
        /// </summary>
        private class LocalValuesResolver : IValuesResolver
        {
            public bool GetNonExclusiveValuesSupported()
            {
                return true;
            }

            public string GetNameFromValue(object value)
            {
                // A null value casts to null; any non-string value throws InvalidCastException.
                return (string)value;
            }

            public object GetValueFromName(string name)
            {
                return name;
            }

            /// <summary>
            /// A lazy iterator. It yields nothing unless the owner node is an SDTVariableNode.
            /// Otherwise it wraps the SDT object in a StructureObject, gets the key of the
            /// variable's parent level, and yields the fields at that level.
            /// </summary>
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                SDTVariableNode sdtVarNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as SDTVariableNode;
                if (sdtVarNode != null)
                {
                    LanviRa.Utils.KBObjectUtils.StructureObject so = new LanviRa.Utils.KBObjectUtils.StructureObject(sdtVarNode.SDTObject);
                    if(so != null)
                    {
                        string parentKey;
                        // Only the out parentKey is used here; the method's return value is
                        // discarded.
                        sdtVarNode.GetParentSDTAndLevel(sdtVarNode, out parentKey);
                        foreach(var field in so.GetFields(parentKey))
                        {
                            // For example, a field called Name yields ValuesItem("Name", "Name").
                            yield return new ValuesItem(field.Name, field.Name);
                        }
                    }
                }
            }
        }

        private class LocalAfterSetValueHandler : IAfterSetValueHandler
        {
            // The handler reacts to this property's own value only.
            public string[] GetDependencies()
            {
                return new string[0];
            }

            /// <summary>
            /// Sets and resets share one path, so clearing the property is handled the same way as
            /// assigning it.
            /// </summary>
            public void OnAfterResetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
            {
                ValueChanged(properties, e);
            }

            public void OnAfterSetValueHandler(IPropertyBag properties, PropertyValueChangedArgs e)
            {
                ValueChanged(properties, e);
            }

            /// <summary>
            /// Stores the new field name as the candidate internal name. It then regenerates the
            /// internal name only when it has none, when there was no previous field, or when the
            /// current name is the old field name plus optional digits, compared
            /// case-insensitively. For example, with the old value Name, the names name and Name2
            /// are regenerated, while CustomerName is kept.
            /// </summary>
            private void ValueChanged(IPropertyBag properties, PropertyValueChangedArgs e)
            {
                SDTVariableNode sdtVariableNode = ObjectDesignerResolverHelper.GetOwnerNode(properties) as SDTVariableNode;
                string value;
                // Stops early when the owner is not an SDT variable, or when the new value is not
                // a string; a reset that yields null also stops here.
                if (sdtVariableNode == null || (value = e.Value as string) == null)
                    return;

                // The candidate is stored even when the rename below is skipped.
                sdtVariableNode.CandidateInternalName = value;

                // The pattern anchors both ends, so the old name followed by any letters does not
                // match. The [0-9]* part covers numeric suffixes such as Name3.
                if (sdtVariableNode.InternalName == null || e.OldValue == null || Regex.IsMatch(sdtVariableNode.InternalName, string.Format(@"^{0}[0-9]*$", e.OldValue), RegexOptions.IgnoreCase))
                {
                    // The form designer part that owns the node assigns the new internal name.
                    sdtVariableNode.FormDesignerPart.SetNewInternalName(sdtVariableNode);
                }
            }
        }

        /// <summary>
        /// Accepts any non-empty string as a field name.
        /// </summary>
        private class LocalValidResolver : IValidResolver
        {
            public string[] GetDependencies()
            {
                // Returns null rather than an empty array, unlike the after-set handler above.
                return null;
            }

            public bool IsValid(IPropertyBag propertyBag, object value)
            {
                string name = value as string;
                // A non-string value becomes null through the as cast and is rejected, as is the
                // empty string. A whitespace-only string such as " " passes.
                if (name == null || string.IsNullOrEmpty(name))
                    return false;
                return true;
            }
        }
    }

    internal class DateRangeSetProviderProperty : Common.PropertyDefinitions.DateRangeSetProviderProperty
    {
        /// <summary>
        /// Passes the filter-attribute proxy, so the base can read the date range and filter type
        /// of the owning variable.
        /// </summary>
        private DateRangeSetProviderProperty () : base(FilterAttributeResolverProxy.Instance) { }
        public static DateRangeSetProviderProperty Instance { get; } = new DateRangeSetProviderProperty ();
    }

    /// <summary>
    /// Maps the filter property names and values onto the owning VariableNode.
    /// </summary>
    internal class FilterAttributeResolverProxy : Common.PropertyDefinitions.IFilterAttributeResolverProxy
    {
        private FilterAttributeResolverProxy() { }
        /// <summary>
        /// Returns fixed property names. The name "Type" matches FilterTypeProperty.Name below.
        /// </summary>
        public string DateRangeTypePropertyName { get { return "DateRangeType"; } }
        public string FilterTypePropertyName { get { return "Type"; } }


        /// <summary>
        /// Reads DateRangeType directly from the VariableNode that owns the bag.
        /// </summary>
        public Common.DateRangeType_Enum GetDateRangeType(Artech.Common.Properties.IPropertyBag properties)
		{
			return ObjectDesignerResolverHelper.GetOwnerNode<VariableNode>(properties).DateRangeType;
		}


		/// <summary>
		/// Reads the filter type from the same owning VariableNode.
		/// </summary>
		public Common.FilterType GetFilterType(Artech.Common.Properties.IPropertyBag properties)
		{
			return ObjectDesignerResolverHelper.GetOwnerNode<VariableNode>(properties).Type;
		}

        /// <summary>
        /// It lives in a separate class, so it is initialized when DateRangeSetProviderProperty's
        /// constructor first reads it.
        /// </summary>
        public static readonly FilterAttributeResolverProxy Instance = new FilterAttributeResolverProxy();
    }

    public class FilterTypeProperty : Common.PropertyDefinitions.FilterTypePropertyBase
	{
		public const string Name = "Type";

		/// <summary>
		/// Passes "Type" as the property name. FilterAttributeResolverProxy refers to this property
		/// by the same name.
		/// </summary>
		protected FilterTypeProperty() : base(Name)
		{
		}
        public static readonly FilterTypeProperty Instance = new FilterTypeProperty();
    }

    /// <summary>
    /// Replaces all three of the base's resolvers. The default and value resolvers both depend on
    /// whether the grid generates settings, and visibility depends on infinite scrolling.
    /// </summary>
    public class FreezeColumnTitlesProperty : Common.FreezeColumnTitlesProperty
	{
		protected FreezeColumnTitlesProperty()
		{
			VisibleResolver = new LocalVisibleResolver();
			DefaultResolver = new LocalDefaultResolver();
			ValuesResolver = new LocalValuesResolver();
		}

		/// <summary>
		/// Walks from the owning GridColumnsNode up to its base grid node and asks whether that
		/// grid generates grid settings.
		/// </summary>
		public static bool GenerateGridSettings(IPropertyBag properties)
		{
			return ObjectDesignerResolverHelper.GetOwnerNode<GridColumnsNode>(properties).GetParentBaseGridNode().ShouldGenerateGridSettings();
		}

		public static FreezeColumnTitlesProperty Instance { get; } = new FreezeColumnTitlesProperty();

		/// <summary>
		/// Supplies the infinite-scroll check that the abstract visible resolver relies on.
		/// </summary>
		protected class LocalVisibleResolver : AbstractVisibleResolver
		{
			public override bool HasInfiniteScrollInGrid(IPropertyBag properties)
			{
				return ObjectDesignerResolverHelper.GetOwnerNode<GridColumnsNode>(properties).HasInfiniteScrollInGrid();
			}

			/// <summary>
			/// Lists PagingMode and ScrollBar as the properties this visibility depends on.
			/// </summary>
			public override string[] GetDependencies()
			{
				return new string[]
					{
						"PagingMode",
						"ScrollBar"
					};
			}
		}

		protected class LocalDefaultResolver : AbstractDefaultResolver
		{
			/// <summary>
			/// Goes through the shared static helper, so defaults and values use the same rule.
			/// </summary>
			protected override bool GetGenerateGridSettings(IPropertyBag properties)
			{
				return GenerateGridSettings(properties);
			}
		}

		protected class LocalValuesResolver : AbstractValuesResolver
		{
			/// <summary>
			/// Same rule as the default resolver, through GenerateGridSettings.
			/// </summary>
			protected override bool GetGenerateGridSettings(IPropertyBag properties)
			{
				return GenerateGridSettings(properties);
			}
		}
	}
}
