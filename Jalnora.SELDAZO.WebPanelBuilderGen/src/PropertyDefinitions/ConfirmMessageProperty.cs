/*
 * Declares the ConfirmMessage string property. Its default resolver reads the confirm message from
 * the web panel designer settings of the owning node's form designer part.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    internal class ConfirmMessageProperty : LanviRa.Utils.Property<string>
    {
        public new static ConfirmMessageProperty Instance { get; private set; }

        static ConfirmMessageProperty()
        {
            // The name is assigned before the instance is built, so it is already in place when
            // the constructor runs.
            PropertyName = "ConfirmMessage";
            ConfirmMessageProperty.Instance = new ConfirmMessageProperty()
            {
            };

        }

        public class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Goes from the owner node to its form designer part, then asks that part for its
                // WebPanelDesignerSettings.
                WebPanelDesignerSettings settings = ObjectDesignerResolverHelper
                                                            .GetOwnerNode<BaseDesignerNode>(properties)
                                                            .Do(m => m.FormDesignerPart)
                                                            .GetSettingsProperties<WebPanelDesignerSettings>();

                value = settings.ConfirmMessage;
                // True is returned for any message, so an empty or null message still counts as
                // the default.
                return true;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }
    }
}
