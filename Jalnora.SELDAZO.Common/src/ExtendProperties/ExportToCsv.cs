/*
 * Declares abstract property descriptors for an item's Export to CSV settings: an on/off flag, the
 * generated object's name, a layout procedure and an availability condition. The last three share
 * one visibility resolver, which shows them only while the flag is true for the same property bag.
 * The default name is built from the name format of the CSV action obtained through
 * GlobalSettings.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Resources;
using Strings = LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.Common.ExtendProperties
{
    public abstract class ExportToCsvProperty : Property<bool>
    {
        public const string PropertyName = "ExportToCsvEnabled";
        /// <summary>
        /// PropertyName is public and const so that resolvers can list this flag as a dependency by
        /// name.
        /// </summary>
        protected ExportToCsvProperty() : base(PropertyName, "Export to CSV enabled")
        {
            Category = "item\\Export to CSV";
            Description = "Enables/Disables generation of export to Comma Separated Values (CSV)";
            ReturnDefault = ReturnDefaultOption.WhenInvisible;
        }
    }

    public abstract class ExportToCsvGeneratedObjectNameProperty : Property<string>
    {
        /// <summary>
        /// The base constructor reads this abstract property, so a derived class's override runs
        /// before that class's own constructor body. The override must not rely on fields that
        /// constructor sets.
        /// </summary>
        protected abstract ExportToCsvProperty ExportToCsvProperty { get; }

        protected ExportToCsvGeneratedObjectNameProperty() : base("ExportToCsvGeneratedObjectName", "Export to CSV generated object name")
        {
            Category = "item\\Export to CSV";
            Description = "Sets the name of the generated object";
            VisibleResolver = new VisibleResolverInstance(ExportToCsvProperty);
        }

        /// <summary>
        /// The object name and grid name are joined with nothing between them and passed as the
        /// replacement for the keyword. For example, "Customer" and "Grid" give "CustomerGrid".
        /// </summary>
        public static string GetDefaultValue(IPropertyBag properties, string objectName, string gridName)
        {
            // This returns null when the companion package or its method is absent; the name is
            // then null, as ReplaceKeyword gives for a null format.
            IExportToCsv exportToCsv = GlobalSettings.GetExportCsvStandardAction(ResolverHelper.GetModel(properties));
            return Strings.ReplaceKeyword(exportToCsv?.GeneratedObjectNameFormat, "<ObjectName>", objectName + gridName);
        }

        /// <summary>
        /// The flag's name is the single dependency reported by every VisibleResolverInstance,
        /// whichever property owns the resolver.
        /// </summary>
        private static readonly string[] dependencies = { ExportToCsvProperty.PropertyName };

        public class VisibleResolverInstance : IVisibleResolver
        {
            /// <summary>
            /// Holds the flag descriptor whose value decides visibility.
            /// </summary>
            readonly ExportToCsvProperty ExportToCsvProperty;
            public string[] GetDependencies() => dependencies;

            public VisibleResolverInstance(ExportToCsvProperty ExportToCsvProperty)
            {
                this.ExportToCsvProperty = ExportToCsvProperty;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                // Visible exactly when the flag reads true for this property bag.
                return ExportToCsvProperty.GetValue(properties);
            }
        }
    }

    public abstract class ExportToCsvLayoutObjectProperty : KBObjectReferenceProperty
    {
        protected abstract ExportToCsvProperty ExportToCsvProperty { get; }

        protected ExportToCsvLayoutObjectProperty() : base("ExportToCsvLayoutObject", "Export to CSV Layout procedure")
        {
            Category = "item\\Export to CSV";
            ObjectTypes = new[] { Artech.Genexus.Common.ObjClass.Procedure };
            Description = "Procedure used to customize Export to CSV generated objects.";
            // Reuses the name property's resolver, so the layout procedure is shown only while
            // export to CSV is enabled.
            VisibleResolver = new ExportToCsvGeneratedObjectNameProperty.VisibleResolverInstance(ExportToCsvProperty);
        }
    }

    public abstract class ExportToCsvConditionProperty : Property<Code>
    {
        protected abstract ExportToCsvProperty ExportToCsvProperty { get; }

        protected ExportToCsvConditionProperty() : base("ExportToCsvCondition", "Export to CSV condition")
        {
            Category = "item\\Export to CSV";
            Description = "A condition that must be true, to make the Export to CSV action available to the application user.";
            // Same flag-based visibility as the name and layout properties.
            VisibleResolver = new ExportToCsvGeneratedObjectNameProperty.VisibleResolverInstance(ExportToCsvProperty);
        }
    }
}
