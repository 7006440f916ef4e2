/*
 * Declares a class-typed property whose default is the TextBlock class of the current model. The
 * static constructor creates the shared Instance and registers the local resolver below.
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
    internal class GridEmptyGridTextClass : Property<ClassType>
    {
        static GridEmptyGridTextClass()
        {
            Instance = new GridEmptyGridTextClass();
            Instance.Resolvers.Add(new LocalDefaultResolver());
        }

        class LocalDefaultResolver : IDefaultResolver
        {
            /// <summary>
            /// Always succeeds, building the default from the property bag's model. The empty
            /// GetDependencies result means no other property feeds it.
            /// </summary>
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                KBModel model = properties.GetModel();
                value = new ClassType(model, "TextBlock");
                return true;
            }

            public string[] GetDependencies() { return new string[] { }; }
        }
    }
}
