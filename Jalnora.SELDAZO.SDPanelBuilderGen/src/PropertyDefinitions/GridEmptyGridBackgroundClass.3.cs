/*
 * Declares a class-typed property whose default is the Image class of the current model. The
 * static constructor creates the shared Instance and attaches the local resolver that supplies
 * this default.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    internal class GridEmptyGridBackgroundClass : Property<ClassType>
    {
        static GridEmptyGridBackgroundClass()
        {
            Instance = new GridEmptyGridBackgroundClass();
            Instance.Resolvers.Add(new LocalDefaultResolver());
        }

        class LocalDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Always reports success and builds the value from the model taken from the property
            /// bag. GetDependencies lists no other properties that it relies on.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {

                KBModel model = properties.GetModel();
                value = new ClassType(model, "Image");
                return true;
            }

            public string[] GetDependencies() { return new string[] { }; }
        }
    }
}
