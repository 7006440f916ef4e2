/*
 * Defines the confirm-related properties of an item, all grouped under one category. Confirm
 * chooses the confirm type and defaults to No; the no-subroutine flag and the message expression
 * are visible only while Confirm is Conditional, through a shared visibility resolver. The message
 * default comes from the web panel designer settings.
 */
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
    internal class ConfirmProperty : Property<ConfirmTypeEnum>
    {
        /// <summary>
        /// Shared category path for all three confirm properties so they appear together.
        /// </summary>
        public static string ConfirmCategory = "item\\Confirm";
        public static readonly string PropertyName = "Confirm";
        public static ConfirmProperty Instance { get; } = new ConfirmProperty();
        private ConfirmProperty() : base(PropertyName, PropertyName)
        {
            DefaultValue = ConfirmTypeEnum.No;
            Category = ConfirmCategory;
        }
    }

    internal class GenerateConfirmNoSubroutineProperty : Property<bool>
    {
        public static readonly string PropertyName = "GenerateConfirmNoSubroutine";
        public static GenerateConfirmNoSubroutineProperty Instance { get; } = new GenerateConfirmNoSubroutineProperty();
        private GenerateConfirmNoSubroutineProperty() : base(PropertyName, PropertyName)
        {
            Category = ConfirmProperty.ConfirmCategory;
            // Shown only when Confirm is Conditional.
            VisibleResolver = new HasConfirmVisibleResolver();
        }        
    }

    public class HasConfirmVisibleResolver : IVisibleResolver
    {
        public string[] GetDependencies()
        {
            // Re-evaluated when the parent changes or when Confirm itself changes, so the
            // dependent properties appear or hide as the user edits Confirm.
            return new[] {"OnParentChange", ConfirmProperty.PropertyName};
        }

        public bool IsVisible(IPropertyBag properties)
        {
            // Only Conditional shows the dependents; No and any other value hide them.
            return properties.GetPropertyValue<ConfirmTypeEnum>(ConfirmProperty.PropertyName) ==
                   ConfirmTypeEnum.Conditional;
        }
    }

    internal class ConfirmMessageProperty : Property<string>
    {
        public static readonly string PropertyName = "ConfirmMessage";

        public static ConfirmMessageProperty Instance { get; } = new ConfirmMessageProperty();
        /// <summary>
        /// Stored as ConfirmMessage but shown with the display name "Confirm Message Expression".
        /// </summary>
        private ConfirmMessageProperty() : base(PropertyName,"Confirm Message Expression")
        {
            Category = ConfirmProperty.ConfirmCategory;
            VisibleResolver = new HasConfirmVisibleResolver();
            DefaultResolver = new LocalDefaultResolver();
        }

        public class LocalDefaultResolver : IDefaultResolver
        {
            public bool GetDefaultValue(IPropertyBag properties, out object value)
            {
                // Reads the ConfirmMessage of the owner node's WebPanelDesignerSettings.
                WebPanelDesignerSettings settings = ObjectDesignerResolverHelper.GetOwnerNode<BaseDesignerNode>(properties)
                    .FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                value = settings.ConfirmMessage;
                // Returns true even when the setting is null, so that value is taken as the
                // default.
                return true;
            }

            public string[] GetDependencies()
            {
                return null;
            }
        }
    }
}
