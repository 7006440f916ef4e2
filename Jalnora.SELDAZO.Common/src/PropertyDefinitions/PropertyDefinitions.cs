/*
 * Defines singleton property descriptors and the resolvers that the property framework queries
 * against an IPropertyBag. The aggregate-by visibility resolver reads the include-aggregation
 * value named by its owning property. The auto-resize, width and height default resolvers fall
 * back on a based-on KBObject that they get through a helper or a context proxy. Width and height
 * yield a default only when the context allows loading from the typed object and that object has a
 * GxWidth or GxHeight value, and both list AutoResize as their dependency.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Entities;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using Artech.Architecture.Common.Collections;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common.Types;
using Artech.Architecture.Common;
using LanviRa.Utils.Utils;
using static Jalnora.SELDAZO.Common.Entities.K2BSettings;
using Artech.Architecture.Common.Entities;
using LanviRa.Resources;
using LanviRa.Utils.PropertiesDefinition;
using Artech.Packages.Patterns;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public class ActivityNameProperty : ActivityNamePropertyBase
    {
        protected ActivityNameProperty()
        {
        }

        /// <summary>
        /// The single shared instance, created once by the static constructor; with a protected
        /// constructor, only derived types can create more.
        /// </summary>
        public readonly static ActivityNameProperty Instance;

        static ActivityNameProperty()
        {
            Instance = new ActivityNameProperty();
        }
    }

    public abstract class ActivityNamePropertyBase : Property<string>
    {
    }

    public abstract partial class AggregateByProperty : KBObjectReferenceProperty
    {
        private partial class LocalVisibleResolver : IVisibleResolver
        {
            public LocalVisibleResolver(AggregateByProperty agregateByProperty)
            {
                _agregateByProperty = agregateByProperty;
            }

            /// <summary>
            /// Builds the one-element array on the first call and returns that same array
            /// afterwards, so the owning property's name is read only once.
            /// </summary>
            public string[] GetDependencies()
            {
                if (dependencies == null)
                {
                    dependencies = new string[] { _agregateByProperty.IncludeAggregationPropertyName };
                }
                return dependencies;
            }

            /// <summary>
            /// Visible for any include-aggregation value except the enum member whose underlying
            /// value is 0.
            /// </summary>
            public bool IsVisible(IPropertyBag properties)
            {
                return properties.GetPropertyValue<IncludeAggregation_Enum>(_agregateByProperty.IncludeAggregationPropertyName) != 0;
            }
        }
    }

    public abstract partial class IncludeAggregationProperty : Property<IncludeAggregation_Enum>
    {
        protected IncludeAggregationProperty() : this("includeAggregation") { }
    }

    public abstract partial class AutoResizeProperty : Property<bool>
    {
        internal partial class LocalDefaultResolver : IDefaultResolver
        {
            public LocalDefaultResolver(AutoResizeProperty autoresizeProperty)
            {
                _autoResizeProperty = autoresizeProperty;
            }

            /// <summary>
            /// Always reports a default. A forced false wins first. Otherwise a based-on object
            /// supplies its own value for the property of the same Name, and with no based-on
            /// object the default is true.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                if (_autoResizeProperty.ForceValueToFalse(properties))
                {
                    value = false;
                }
                else
                {
                    KBObject basedOnObject = _autoResizeProperty.GetSizeableHelper().GetBasedOnKBObject(properties);
                    if (basedOnObject != null)
                    {
                        value = basedOnObject.GetPropertyValue<bool>(Name);
                    }
                    else
                    {
                        value = true;
                    }
                }
                return true;
            }

            public string[] GetDependencies()
            {
                // Returns null rather than an empty array, so no dependencies are declared.
                return null;
            }
        }
    }

    public abstract partial class WidthProperty : Property<string>
    {
        internal partial class LocalDefaultResolver : IDefaultResolver
        {
            public LocalDefaultResolver(IAttributeSizePropertyContextProxy c)
            {
                context = c;
            }

            /// <summary>
            /// Looks up the based-on object only when the context permits. The value stays null
            /// when it does not, when no object is found, or when that object has no GxWidth.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                KBObject dataSource;
                if (context.ShouldLoadDefaultFromTypedObject(properties))
                {
                    dataSource = context.GetBasedOnKBObject(properties);
                    value = null;
                    if (dataSource != null)
                    {
                        value = dataSource.GetPropertyValue<string>("GxWidth");
                    }
                }
                else
                {
                    value = null;
                }

                // True only when a non-null value was found: a based-on object with GxWidth "100"
                // gives true and "100"; every other case gives false with a null value.
                return value != null;
            }

            public string[] GetDependencies()
            {
                return new string[] { "AutoResize" };
            }
        }
    }

    public abstract partial class HeightProperty : Property<string>
    {
        internal partial class LocalDefaultResolver : IDefaultResolver
        {
            public LocalDefaultResolver(IAttributeSizePropertyContextProxy c)
            {
                context = c;
            }

            /// <summary>
            /// Same flow as the width resolver, but reads GxHeight from the based-on object.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                KBObject dataSource;
                if (context.ShouldLoadDefaultFromTypedObject(properties))
                {
                    dataSource = context.GetBasedOnKBObject(properties);
                    value = null;
                    if (dataSource != null)
                    {
                        value = dataSource.GetPropertyValue<string>("GxHeight");
                    }
                }
                else
                {
                    value = null;
                }

                return value != null;
            }

            public string[] GetDependencies()
            {
                // Allocates a new array on every call, unlike the cached array of the aggregate-by
                // visibility resolver.
                return new string[] { "AutoResize" };
            }
        }
    }

    public abstract partial class ControlNameProperty : Property<string>
    {
        public ControlNameProperty() : this("ControlName", "Control Name") { }

        #region Constructors / Init

        /// <summary>
        /// Creates the shared ControlNameValidResolver once, when the type is first used, before
        /// any instance constructor runs.
        /// </summary>
        static ControlNameProperty()
        {
            ControlNameValidResolver = new ControlNameValidResolver();
        }
        #endregion
    }

    /// <summary>
    /// Has no members of its own; it fixes the value type of based-on properties to
    /// BasedOnReference.
    /// </summary>
    public abstract class BaseOnPropertyBase : Property<BasedOnReference>
    {

    }


}
