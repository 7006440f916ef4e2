/*
 * Defines a singleton property that chooses which activity-log items are shown by default. It
 * extends the base property from the Jalnora namespace, and one shared resolver supplies its
 * default, its visibility and its allowed values. Attributes is always offered. Filters is offered
 * only for an "action" element whose RowSelection is not "None" or whose Layout is "InGrid". The
 * property is visible only when the activity log is set to Queue and more than one value is
 * offered. Name and value conversion, and non-exclusive support, are passed through to the base
 * property's resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;

namespace GarmeLin.SELDAZO.Common
{
    public class ActivityLogDefaultItemsProperty : Jalnora.SELDAZO.Common.ActivityLogDefaultItemsProperty
    {
        /// <summary>
        /// Exposes the singleton's definition so callers reach it without handling the instance.
        /// </summary>
        public static PropDefinition PropertyDefinition { get { return Instance.Definition; } }

        #region Constructor

        /// <summary>
        /// Private so that Instance is the only object; the same Resolver object fills the default,
        /// visible and values roles.
        /// </summary>
        private ActivityLogDefaultItemsProperty()
        {
            Resolver resolver = new Resolver();

            DefaultResolver = resolver;
            VisibleResolver = resolver;
            ValuesResolver = resolver;
        }

        #endregion // Constructor

        public static ActivityLogDefaultItemsProperty Instance { get; } = new ActivityLogDefaultItemsProperty();

        #region Nested Classes

        #region Resolver

        private class Resolver : IValuesResolver, IVisibleResolver, IDefaultResolver
        {
            /// <summary>
            /// Returned by GetDependencies; RowSelection and Layout are the element attributes that
            /// GetValues reads.
            /// </summary>
            static string[] dependencies = new string[]{
                "RowSelection",
                "Layout",
                "SELDAZOActivityLog"
            };

            #region IPropertyResolverDependents Members

            public string[] GetDependencies()
            { return dependencies; }
            #endregion // IPropertyResolverDependent Members

            #region IPropertyVisibleResolver Members
            public bool IsVisible(Artech.Common.Properties.IPropertyBag properties)
            {
                // Example: the log is on Queue but the element is not an "action". GetValues
                // yields only Attributes, the count is 1, and the property stays hidden.
                return ActivityLogProperty.Instance.GetValue(properties) == ActivityLogValue.Queue &&
                        GetValues(properties).Count() > 1;
            }

            #endregion // IPropertyVisibleResolver Members

            #region IPropertyDefaultResolver

            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // The default is Filters whatever the bag holds; returning true reports that a
                // value was supplied.
                value = ActivityLogDefaultItems.Filters;
                return true;
            }

            #endregion // IPropertyDefaultResolver

            #region IPropertyValuesResolver Members

            public bool GetNonExclusiveValuesSupported()
            {
                // These three members pass through to the parent definition's resolver, so
                // conversions match the base property.
                return Jalnora.SELDAZO.Common.ActivityLogDefaultItemsProperty.Instance.ValuesResolver.GetNonExclusiveValuesSupported(); 
            }

            public string GetNameFromValue(object value)
            {
                return Jalnora.SELDAZO.Common.ActivityLogDefaultItemsProperty.Instance.ValuesResolver.GetNameFromValue(value);
            }

            public object GetValueFromName(string name)
            {
                return Jalnora.SELDAZO.Common.ActivityLogDefaultItemsProperty.Instance.ValuesResolver.GetValueFromName(name);
            }

            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                // Each cast is checked. A bag that is not a PropertyManager over a
                // PatternInstanceElementAttributes of an element named "action" falls through to
                // the Attributes item alone.
                PropertyManager propertyManager = properties as PropertyManager;
                if (propertyManager != null)
                {
                    PatternInstanceElementAttributes patternInstanceElementAttributes = propertyManager.PropertiesObject as PatternInstanceElementAttributes;
                    if (patternInstanceElementAttributes != null)
                    {
                        PatternInstanceElement patternInstanceElement = patternInstanceElementAttributes.Element;
                        if (patternInstanceElement != null && patternInstanceElement.Name == "action")
                        {
                            string rowSelection = patternInstanceElement.Attributes.GetPropertyValue<string>("RowSelection");
                            string layout = patternInstanceElement.Attributes.GetPropertyValue<string>("Layout");
                            // RowSelection "None" with Layout "InGrid" still offers Filters, but
                            // "None" with any other layout does not. The display text splits the
                            // enum name's camel case.
                            if(rowSelection != "None" || layout == "InGrid")
                                yield return new ValuesItem(ActivityLogDefaultItems.Filters, LanviRa.Utils.Helpers.Strings.SplitCamelCase(ActivityLogDefaultItems.Filters.ToString()));
                        }
                    }
                }

                // Yielded on every path, so GetValues never returns an empty sequence.
                yield return new ValuesItem(ActivityLogDefaultItems.Attributes, LanviRa.Utils.Helpers.Strings.SplitCamelCase(ActivityLogDefaultItems.Attributes.ToString()));
            }

            #endregion // IPropertyValuesResolver Members
        }

        #endregion // Resolver

        #endregion // Nested classes
    }
}
