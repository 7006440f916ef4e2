/*
 * Defines the EmptyGridBackgroundClass property under item\Appearance. Its default class is not a
 * fixed value: the nested resolver builds it from each property bag.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Gets or sets the GridEmptyGridBackgroundClass
    /// </summary>
    class GridEmptyGridBackgroundClass : Property<ClassType>
    {
        const string PropertyName = "EmptyGridBackgroundClass";

        protected GridEmptyGridBackgroundClass() : base(PropertyName)
        {
            Category = "item\\Appearance";
            // A resolver is used because the default ClassType is built from the model, and only
            // the property bag supplies that model.
            DefaultResolver = new LocalDefaultResolver();
        }

        public static readonly GridEmptyGridBackgroundClass Instance = new GridEmptyGridBackgroundClass();

        class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Always yields the class named Image in that model and returns true.
                value = new ClassType(ResolverHelper.GetModel(properties), "Image");
                return true;
            }

            public string[] GetDependencies()
            {
                // No other property feeds this default, so the dependency list is empty.
                return new string[] { };
            }
        }
    }
}
