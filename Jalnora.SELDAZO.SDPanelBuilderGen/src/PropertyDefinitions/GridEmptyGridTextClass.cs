/*
 * Defines the EmptyGridTextClass property under item\Appearance. Its default class is computed
 * from each property bag by the nested resolver instead of being a fixed value.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Gets or sets the GridEmptyGridTextClassProperty
    /// </summary>
    class GridEmptyGridTextClass : Property<ClassType>
    {
        const string PropertyName = "EmptyGridTextClass";

        protected GridEmptyGridTextClass() : base(PropertyName)
        {
            Category = "item\\Appearance";
            // The default ClassType needs the model, which only the property bag provides, so a
            // resolver takes the place of DefaultValue.
            DefaultResolver = new LocalDefaultResolver();
        }

        public static readonly GridEmptyGridTextClass Instance = new GridEmptyGridTextClass();

        class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Always yields the class named TextBlock in that model and reports success by
                // returning true.
                value = new ClassType(ResolverHelper.GetModel(properties), "TextBlock");
                return true;
            }

            public string[] GetDependencies()
            {
                return new string[] { };
            }
        }
    }
}
