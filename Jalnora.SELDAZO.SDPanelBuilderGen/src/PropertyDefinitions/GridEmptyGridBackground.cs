/*
 * Defines the EmptyGridBackground property as one shared definition that holds a KB object
 * reference, listed under item\Appearance.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDefinitions
{
    /// <summary>
    /// Gets or sets the GridEmptyGridBackground
    /// </summary>
    class GridEmptyGridBackground : Property<KBObjectReference>
    {
        const string PropertyName = "EmptyGridBackground";

        protected GridEmptyGridBackground() : base(PropertyName)
        {
            // Limits the allowed object types to the image class; with a null default, no image is
            // referenced until one is set.
            ObjectTypes = new System.Guid[] { ObjClass.Image };
            DefaultValue = null;
            Category = "item\\Appearance";
        }

        public static readonly GridEmptyGridBackground Instance = new GridEmptyGridBackground();
    }
}
