/*
 * Adapts the shared control-info property definitions to this pattern. Each class subclasses the
 * matching base definition and exposes a static Instance. Most pass
 * ControlInfoResolverProxy.Instance to the base constructor, so their resolvers learn the
 * control's context from the pattern element tree. Others use the base parameterless constructor
 * or a dedicated resolver. The proxy is stateless and answers every question from the property bag
 * it is given: it locates the pattern element through ResolversHelper, then reads the parent
 * element's attributes or walks up through the ancestors. SetAsContextualDefaultForCtlProperty
 * overrides its accessors so that the base logic works with the singletons declared here.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo;
using Jalnora.SELDAZO.Common.Types;
using GarmeLin.SELDAZO.Common.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using System;

namespace GarmeLin.SELDAZO.Common.PropertyDefinitions
{
    public class HourInviteMessageProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HourInviteMessageProperty
    {
        /// <summary>
        /// Handing the proxy to the base constructor is what ties this definition's defaults and
        /// visibility to the pattern element holding the bag. The sibling classes below that pass
        /// the same argument follow this pattern.
        /// </summary>
        protected HourInviteMessageProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static HourInviteMessageProperty Instance { get; } = new HourInviteMessageProperty();
    }

    public class MinuteInviteMessageProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MinuteInviteMessageProperty
    {
        protected MinuteInviteMessageProperty() : base(ControlInfoResolverProxy.Instance) { }
        public static MinuteInviteMessageProperty Instance { get; } = new MinuteInviteMessageProperty();
    }
    
    public class HourFormatProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.HourFormatProperty
    {
    	protected HourFormatProperty() : base(ControlInfoResolverProxy.Instance) { }
    	public static HourFormatProperty Instance { get; } = new HourFormatProperty();
    }
    
    public class StartHourProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.StartHourProperty
    {
    	protected StartHourProperty() : base(ControlInfoResolverProxy.Instance) { }
    	public static StartHourProperty Instance { get; } = new StartHourProperty();
    }
    
    public class EndHourProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EndHourProperty
    {
    	protected EndHourProperty() : base(ControlInfoResolverProxy.Instance) { }
    	public static EndHourProperty Instance { get; } = new EndHourProperty();
    }
    
    public class MinuteStepProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.MinuteStepProperty
    {
    	protected MinuteStepProperty() : base(ControlInfoResolverProxy.Instance) { }
    	public static MinuteStepProperty Instance { get; } = new MinuteStepProperty();
    }

	/// <summary>
	/// It holds no fields, so one shared instance can serve any number of property bags. The
	/// private constructor leaves Instance as the only way to obtain it.
	/// </summary>
	public class ControlInfoResolverProxy : IControlInfoResolverProxy
	{
		public static readonly ControlInfoResolverProxy Instance = new ControlInfoResolverProxy();
		private ControlInfoResolverProxy() { }
		/// <summary>
		/// Reads from the parent of the pattern element, not from the element itself, and returns
		/// null when that parent or its attribute bag is missing.
		/// </summary>
		public ITypedObject GetBasedOn(IPropertyBag properties)
		{
			var element = ResolversHelper.GetPatternElement(properties);

			var attribute = element.Parent?.Attributes?.GetPropertyValue<ITypedObject>("basedOn");
			// basedOn takes precedence, and attribute is consulted only when basedOn yields null.
			// For example, a parent with basedOn = X and attribute = Y resolves to X. A parent
			// with only attribute = Y resolves to Y.
			if (attribute == null)
				attribute = element.Parent?.Attributes?.GetPropertyValue<ITypedObject>("attribute");

			return attribute;
		}

		public ControlDataSourceFrom_Enum GetDataSourceFrom(IPropertyBag properties)
		{
			// Delegates to the DatasourceFrom definition so that its own default resolution
			// applies, rather than reading a raw value.
			return DatasourceFromProperty.Instance.GetValue(properties);
		}

		public ATT.Suggest_Enum GetSuggestValue(IPropertyBag properties)
		{
			// Reads the raw "Suggest" value straight from the bag, so no resolver or default logic
			// runs here.
			return properties.GetPropertyValue<ATT.Suggest_Enum>("Suggest");
		}

		public bool IsInCollectionContext(IPropertyBag properties)
		{
			var element = ResolversHelper.GetPatternElement(properties);
			// Every missing link (element, parent or attribute bag) collapses to false. Only a
			// parent whose IsCollection value is true yields true.
			return element?.Parent?.Attributes?.GetPropertyValue<bool>("IsCollection") ?? false;
		}

		public bool IsInFilterContext(IPropertyBag properties)
		{
			var element = ResolversHelper.GetPatternElement(properties);
			// The walk starts at the element itself, so a Filter element counts as being in its
			// own filter context. For example, a chain of element → Group → Filter returns true on
			// the third step. A chain that reaches a null Parent without meeting "Filter" returns
			// false, and a null starting element returns false at once.
			while (element != null)
			{
				if (element.Type == "Filter")
					return true;

				element = element.Parent;
			}

			return false;
		}

		public LanviRaControlType_Enum GetControlType(IPropertyBag properties)
		{
			// Delegates to this file's ControlTypeProperty, which is itself bound to this proxy.
			return ControlTypeProperty.Instance.GetValue(properties);
		}
	}

    public class ControlTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty
    {
        protected ControlTypeProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static ControlTypeProperty Instance { get; } = new ControlTypeProperty();
    }
    public class SuggestProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestProperty
    {
        protected SuggestProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static SuggestProperty Instance { get; } = new SuggestProperty();
    }

    public class NotifyContextChangeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NotifyContextChangeProperty
    {
        /// <summary>
        /// No proxy is passed here, so this definition keeps whatever resolution the base
        /// parameterless constructor sets up. The same holds for the other classes below that call
        /// base without arguments.
        /// </summary>
        protected NotifyContextChangeProperty() { }

        public static NotifyContextChangeProperty Instance { get; } = new NotifyContextChangeProperty();
    }
    

    public class InputTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InputTypeProperty
    {
        protected InputTypeProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static InputTypeProperty Instance { get; } = new InputTypeProperty();
    }

    public class FilterOperatorProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FilterOperatorProperty
    {
        protected FilterOperatorProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static FilterOperatorProperty Instance { get; } = new FilterOperatorProperty();
    }

    public class CaseSensitiveProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CaseSensitiveProperty
    {
        protected CaseSensitiveProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static CaseSensitiveProperty Instance { get; } = new CaseSensitiveProperty();
    }

    public class SuggestMaxItemsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestMaxItemsProperty
    {
        protected SuggestMaxItemsProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static SuggestMaxItemsProperty Instance { get; } = new SuggestMaxItemsProperty();
    }

    public class EmptyItemProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemProperty
    {
        protected EmptyItemProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static EmptyItemProperty Instance { get; } = new EmptyItemProperty();
    }

    public class EmptyItemTextProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EmptyItemTextProperty
    {
        protected EmptyItemTextProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static EmptyItemTextProperty Instance { get; } = new EmptyItemTextProperty();
    }

    /// <summary>
    /// The base class reaches its related definitions through these overridable accessors.
    /// Overriding them makes it consult the proxy-bound singletons of this namespace instead.
    /// </summary>
    public class SetAsContextualDefaultForCtlProperty : SetAsContextualDefaultForCtlPropertyBase
    {
        private SetAsContextualDefaultForCtlProperty() { }

        public static readonly SetAsContextualDefaultForCtlProperty Instance = new SetAsContextualDefaultForCtlProperty();

        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.IncludeSearchProperty IncludeSearchProperty
        {
            // The type is fully qualified because, inside this class, the bare name
            // IncludeSearchProperty also names this property, whose type is the base class. The
            // short form would therefore reach the base type's Instance instead of this
            // namespace's. The other accessors are qualified for the same reason.
            get { return GarmeLin.SELDAZO.Common.PropertyDefinitions.IncludeSearchProperty.Instance; }
        }
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableAddItemProperty EnableAddItemProperty
        {
            get { return GarmeLin.SELDAZO.Common.PropertyDefinitions.EnableAddItemProperty.Instance; }
        }
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentProperty AddItemComponentProperty
        {
            get { return GarmeLin.SELDAZO.Common.PropertyDefinitions.AddItemComponentProperty.Instance; }
        }
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty ControlTypeProperty
        {
            get { return GarmeLin.SELDAZO.Common.PropertyDefinitions.ControlTypeProperty.Instance; }
        }
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemDescriptionsProperty ItemDescriptionsProperty
        {
            get { return GarmeLin.SELDAZO.Common.PropertyDefinitions.ItemDescriptionsProperty.Instance; }
        }
    }

    public class SwitchOnProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchOnProperty
    {
        private SwitchOnProperty() { }

        public static SwitchOnProperty Instance { get; } = new SwitchOnProperty();
    }

    public class SwitchOffProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SwitchOffProperty
    {
        private SwitchOffProperty() { }

        public static SwitchOffProperty Instance { get; } = new SwitchOffProperty();
    }

    public class NoResultsFoundTextProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.NoResultsFoundTextProperty
    {
        private NoResultsFoundTextProperty() { }

        public static NoResultsFoundTextProperty Instance { get; } = new NoResultsFoundTextProperty();
    }
    public class EnableAddItemProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.EnableAddItemProperty
    {
        private EnableAddItemProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static EnableAddItemProperty Instance { get; } = new EnableAddItemProperty();
    }
    public class AddItemCaptionProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemCaptionProperty
    {
        private AddItemCaptionProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static AddItemCaptionProperty Instance { get; } = new AddItemCaptionProperty();
    }
    public class AddItemComponentProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentProperty
    {
        private AddItemComponentProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static AddItemComponentProperty Instance { get; } = new AddItemComponentProperty();
    }
    public class AddItemComponentTitleProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentTitleProperty
    {
        private AddItemComponentTitleProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static AddItemComponentTitleProperty Instance { get; } = new AddItemComponentTitleProperty();
    }
    public class AddItemComponentParametersProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.AddItemComponentParametersProperty
    {
        private AddItemComponentParametersProperty() : base(ControlInfoResolverProxy.Instance) { }

        public static AddItemComponentParametersProperty Instance { get; } = new AddItemComponentParametersProperty();
    }

    public class IncludeSearchProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.IncludeSearchProperty
    {
        private IncludeSearchProperty() { }

        public static IncludeSearchProperty Instance { get; } = new IncludeSearchProperty();
    }
    public class SearchFieldInviteMessageProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SearchFieldInviteMessageProperty
    {
        private SearchFieldInviteMessageProperty() { }

        public static SearchFieldInviteMessageProperty Instance { get; } = new SearchFieldInviteMessageProperty();
    }

    public class ItemValuesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemValuesProperty
    {
        /// <summary>
        /// Item values get their default from the dedicated resolver below instead of from the
        /// proxy.
        /// </summary>
        private ItemValuesProperty() : base(new ItemValueFromAttributesVisibleResolver()) { }

        public static ItemValuesProperty Instance { get; } = new ItemValuesProperty();
    }

    public class ItemDescriptionsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemDescriptionsProperty
    {
        private ItemDescriptionsProperty() { }

        public static ItemDescriptionsProperty Instance { get; } = new ItemDescriptionsProperty();
    }

    public class ItemValueFromAttributesVisibleResolver : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemValueFromAttributesVisibleResolver
    {
        /// <summary>
        /// Takes the parent of the pattern element and prefers a basedOnReference definition over
        /// an attributeReference one. When the reference points to an attribute, its key is wrapped
        /// as a BasedOnReference. Both exits return true, so a default is reported even when that
        /// default is null.
        /// </summary>
        public override bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            var element = ResolversHelper.GetPatternElement(properties).Parent;

            KBObjectReference reference = null;
            if (element != null)
            {
                // The test is on whether the property is defined, not on its value. If
                // basedOnReference is defined but unset, attributeReference is never consulted and
                // the result is null.
                if (element.Attributes.ContainsPropertyDefinition("basedOnReference"))
                {
                    reference = element.Attributes.GetPropertyValue<KBObjectReference>("basedOnReference");
                }
                else if (element.Attributes.ContainsPropertyDefinition("attributeReference"))
                {
                    reference = element.Attributes.GetPropertyValue<KBObjectReference>("attributeReference");
                }
            }

            // A null reference or key fails this test. So does a reference to an object that is
            // not an attribute, such as a transaction, and that case falls through to the null
            // default.
            if (reference?.EntityKey?.Type == ObjClass.Attribute)
            {
                value = new BasedOnReference(reference.EntityKey);
                return true;
            }

            value = null;
            // Returning true with a null value reports an empty default instead of deferring to
            // any other default source.
            return true;
        }
    }
    public class ConditionsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ConditionsProperty
    {
        /// <summary>
        /// The constructor is public, unlike most here, so callers can create instances besides
        /// Instance. Conditions use their own visibility resolver rather than the proxy.
        /// </summary>
        public ConditionsProperty() : base(new ControlInfoConditionsVisibleResolver()) { }
        public static ConditionsProperty Instance { get; } = new ConditionsProperty();
    }
    public class InstantiatedAttributesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InstantiatedAttributesProperty
    {
        public InstantiatedAttributesProperty() { }
        public static InstantiatedAttributesProperty Instance { get; } = new InstantiatedAttributesProperty();
    }
    public class SortDescriptionsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SortDescriptionsProperty
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SortDescriptionsProperty"/> class.
        /// </summary>
        public SortDescriptionsProperty() : base(ControlInfoResolverProxy.Instance) { }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static SortDescriptionsProperty Instance { get; } = new SortDescriptionsProperty();
    }
    public class ItemImagesProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemImagesProperty
    {
        private ItemImagesProperty() { }

        public static ItemImagesProperty Instance { get; } = new ItemImagesProperty();
    }

    public class ItemDetailsProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemDetailsProperty
    {
        private ItemDetailsProperty() { }

        public static ItemDetailsProperty Instance { get; } = new ItemDetailsProperty();
    }

    public class ItemCategoryProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemCategoryProperty
    {
        private ItemCategoryProperty() { }

        public static ItemCategoryProperty Instance { get; } = new ItemCategoryProperty();
    }

    public class ItemTrailingTextProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ItemTrailingTextProperty
    {
        private ItemTrailingTextProperty() { }

        public static ItemTrailingTextProperty Instance { get; } = new ItemTrailingTextProperty();
    }
}
