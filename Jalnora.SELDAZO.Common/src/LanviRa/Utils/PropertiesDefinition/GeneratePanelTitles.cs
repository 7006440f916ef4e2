/*
 * Declares a set of model-level properties, each paired with a static PropertyDefinition that
 * gives its identifiers, name, description and value type, and a static Instance used to read and
 * write the value. Most definitions reuse the same GlobalConstants identifiers and differ only in
 * description text and type. The two collapsible-image properties carry their own literal GUIDs
 * and names instead. Several definitions attach a custom UI editor or a type converter that
 * controls how the value is edited and shown.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using Artech.Architecture.UI.Framework;
using Artech.Architecture.UI.Framework.Controls;
using Artech.Common.Properties;

using LanviRa.Resources;
using LanviRa.Utils;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects.Properties;

using LanviRa.Utils.PropertiesDefinition;

namespace LanviRa.Utils.PropertiesDefinition
{
    #region Generate Panel Titles

    /// <summary>
    /// Boolean property. Its private constructor makes Instance the only object of this type.
    /// </summary>
    public sealed class GeneratePanelTitlesProperty : ModelProperty<bool>
    {
        public static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                GlobalConstants.GUIDPropertyClass,
                GlobalConstants.GUIDPropertyToSet,
                GlobalConstants.Description,
                LanviRa.Resources.Messages.GeneratePanelTitlesPropertyDescription,
                typeof(bool)
            );

        public static readonly GeneratePanelTitlesProperty Instance = new GeneratePanelTitlesProperty();

        private GeneratePanelTitlesProperty()
        {
        }

        /// <summary>
        /// Delegates entirely to the base implementation, so the definition is extended exactly as
        /// for any boolean model property.
        /// </summary>
        public override void ExtendDefinitionElement(PropDefinition definition)
        {
            base.ExtendDefinitionElement(definition);
        }
    }

    #endregion
}
namespace LanviRa.Utils.PropertiesDefinition
{
    #region Generate Record Count In Textbox Caption

    /// <summary>
    /// Boolean property described by its own localized message. The private constructor keeps
    /// Instance as the single object.
    /// </summary>
    public sealed class GenerateRecordCountTextblockProperty : ModelProperty<bool>
    {
        public static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                GlobalConstants.GUIDPropertyClass,
                GlobalConstants.GUIDPropertyToSet,
                GlobalConstants.Description,
                LanviRa.Resources.Messages.GenerateRecordCountTextblockPropertyDescription,
                typeof(bool)
            );

        public static readonly GenerateRecordCountTextblockProperty Instance = new GenerateRecordCountTextblockProperty();

        private GenerateRecordCountTextblockProperty()
        {
        }
    }

    #endregion

    #region Hide Grid Actions

    /// <summary>
    /// String-valued property. Its definition is internal, so it can be referenced only from within
    /// this assembly, while Instance stays public.
    /// </summary>
    public sealed class GridActionsVisibilityProperty : ModelProperty<string>
    {
        internal static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                GlobalConstants.GUIDPropertyClass,
                GlobalConstants.GUIDPropertyToSet,
                GlobalConstants.Description,
                LanviRa.Resources.Messages.GridActionsVisibilityPropertyDescription,
                typeof(string)
            );

        public static readonly GridActionsVisibilityProperty Instance = new GridActionsVisibilityProperty();

        private GridActionsVisibilityProperty()
        {
        }
    }
    #endregion

    #region Show Record Count in Textbox Caption
    /// <summary>
    /// Holds a RecordCountCaptionHelper value that is edited through RecordCountCaptionUITypeEditor
    /// instead of the default grid editor.
    /// </summary>
    public class RecordCountCaptionProperty : ModelProperty<RecordCountCaptionHelper>
    {
        public static readonly PropertyDefinition PropertyDefinition =
           new PropertyDefinition(
               GlobalConstants.GUIDPropertyClass,
               GlobalConstants.GUIDPropertyToSet,
               GlobalConstants.Description,
               LanviRa.Resources.Messages.RecordCountCaptionHelper,
               typeof(RecordCountCaptionHelper)
           )
           {
               Editor = new UITypeEditorAttribute(typeof(RecordCountCaptionUITypeEditor)),
           };

        public static readonly RecordCountCaptionProperty Instance = new RecordCountCaptionProperty();
    }
    #endregion

    #region Responsive Web Theme

    /// <summary>
    /// Its string value is the theme name that the general settings compare against the flat theme
    /// list when choosing Fluent.
    /// </summary>
    public sealed class ResponsiveWebThemeProperty : ModelProperty<string>
    {
        /// <summary>
        /// The converter is named by the type-name string in GlobalConstants.GUIDPropertyType, so
        /// that type is resolved by name rather than referenced directly.
        /// </summary>
        internal static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                GlobalConstants.GUIDPropertyClass,
                GlobalConstants.GUIDPropertyToSet,
                GlobalConstants.Description,
                LanviRa.Resources.Messages.ResponsiveWebThemeProperty,
                typeof(string)
            )
            {
                Editor = new UITypeEditorAttribute(typeof(ResponsiveWebThemeUITypeEditor)),
                Converter = new TypeConverterAttribute(GlobalConstants.GUIDPropertyType),
            };

        public static readonly ResponsiveWebThemeProperty Instance = new ResponsiveWebThemeProperty();
    }
    #endregion

    #region ResponsiveDefaultDevice
    /// <summary>
    /// Typed as OverflowMenuPositionEnum and edited with OverflowMenuPositionEnumUITypeEditor, so
    /// stored values come from that enum.
    /// </summary>
    public class ResponsiveDefaultDeviceProperty : ModelProperty<OverflowMenuPositionEnum>
    {
        public static readonly PropertyDefinition PropertyDefinition = new PropertyDefinition(
                    GlobalConstants.GUIDPropertyClass,
                    GlobalConstants.GUIDPropertyToSet,
                    GlobalConstants.Description,
                    LanviRa.Resources.Messages.ResponsiveDefaultDevice,
                    typeof(OverflowMenuPositionEnum)
                )
        {
            Converter = new TypeConverterAttribute(GlobalConstants.GUIDPropertyType),
            Editor = new UITypeEditorAttribute(typeof(OverflowMenuPositionEnumUITypeEditor))
        };
        public static readonly ResponsiveDefaultDeviceProperty Instance = new ResponsiveDefaultDeviceProperty();
    }
    #endregion

    #region Collapsible Expand Image
    public sealed class CollapsibleExpandImageProperty : ModelProperty<KBObjectReference>
    {
        /// <summary>
        /// Unlike most definitions here, this one uses literal GUIDs and a fixed English name and
        /// description rather than the shared constants and resources.
        /// </summary>
        public static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                "0e4d3d84-2382-49ff-8cba-182dc6d3c315", // Guid
                "b0cf0e6e-0b9a-4764-8f9a-48bc8b27c0c8", // Guid
                "CollapsibleExpandImage",
                "Expand image to be used on collapsible group headers. Opened icon.",
                typeof(KBObjectReference)
            )
            {
                Converter = new TypeConverterAttribute(GlobalConstants.GUIDPropertyType),
            };
        /// <summary>
        /// Value is a KBObjectReference, so it points at another knowledge-base object rather than
        /// holding the image data.
        /// </summary>
        public static readonly CollapsibleExpandImageProperty Instance = new CollapsibleExpandImageProperty();
    }
    #endregion

    #region Collapsible Collapse Image
    public sealed class CollapsibleCollapseImageProperty : ModelProperty<KBObjectReference>
    {
        /// <summary>
        /// Mirrors the expand-image property with its own GUIDs, name and description, so the two
        /// values are stored separately.
        /// </summary>
        public static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                "60ff7b7f-0148-482d-94a4-5a2762070867", // Guid 
                "74e69a1c-9164-4fdd-8ea8-f458dfdaf85a", // Guid
                "CollapsibleCollapseImage",
                "Collapse image to be used on collapsible group headers. Closed icon.",
                typeof(KBObjectReference)
            )
            {
                Converter = new TypeConverterAttribute(GlobalConstants.GUIDPropertyType),
            };

        public static readonly CollapsibleCollapseImageProperty Instance = new CollapsibleCollapseImageProperty();
    }
    #endregion

    #region DateRangeSetSpanishProperty
    /// <summary>
    /// One of three language variants. All three share DateRangeSetUITypeEditor and the same
    /// converter, and differ only in the description resource they use.
    /// </summary>
    public sealed class DefaultDateRangeSetSpanishProperty : ModelProperty<string>
    {
        public static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                GlobalConstants.GUIDPropertyClass,
                GlobalConstants.GUIDPropertyToSet,
                GlobalConstants.Description,
                Resources.DefaultDateRangeSetSpanish,
                typeof(string)
            )
            {
                Editor = new UITypeEditorAttribute(typeof(DateRangeSetUITypeEditor)),
                Converter = new TypeConverterAttribute(GlobalConstants.GUIDPropertyType),
            };

        public static readonly DefaultDateRangeSetSpanishProperty Instance = new DefaultDateRangeSetSpanishProperty();
    }
    #endregion

    #region DateRangeSetEnglishProperty
    public sealed class DefaultDateRangeSetEnglishProperty : ModelProperty<string>
    {
        /// <summary>
        /// English variant. The description comes from Resources rather than Messages, unlike most
        /// definitions above.
        /// </summary>
        public static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                GlobalConstants.GUIDPropertyClass,
                GlobalConstants.GUIDPropertyToSet,
                GlobalConstants.Description,
                Resources.DefaultDateRangeSetEnglish,
                typeof(string)
            )
            {
                Editor = new UITypeEditorAttribute(typeof(DateRangeSetUITypeEditor)),
                Converter = new TypeConverterAttribute(GlobalConstants.GUIDPropertyType),
            };

        public static readonly DefaultDateRangeSetEnglishProperty Instance = new DefaultDateRangeSetEnglishProperty();
    }
    #endregion

    #region DefaultDateRangeSetPortuguese
    public sealed class DefaultDateRangeSetPortugueseProperty : ModelProperty<string>
    {
        /// <summary>
        /// Portuguese variant, configured exactly like the Spanish and English ones apart from its
        /// description resource.
        /// </summary>
        public static readonly PropertyDefinition PropertyDefinition =
            new PropertyDefinition(
                GlobalConstants.GUIDPropertyClass,
                GlobalConstants.GUIDPropertyToSet,
                GlobalConstants.Description,
                Resources.DefaultDateRangeSetPortuguese,
                typeof(string)
            )
            {
                Editor = new UITypeEditorAttribute(typeof(DateRangeSetUITypeEditor)),
                Converter = new TypeConverterAttribute(GlobalConstants.GUIDPropertyType),
            };

        public static readonly DefaultDateRangeSetPortugueseProperty Instance = new DefaultDateRangeSetPortugueseProperty();
    }
    #endregion

}
