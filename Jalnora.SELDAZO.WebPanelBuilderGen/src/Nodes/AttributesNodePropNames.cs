/*
 * Holds the string constants for the section node's property names, control ids and event id. They
 * are nested in AttributesNode so the property accessors, the visibility and default switches, and
 * the control lookups all share one spelling.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    partial class AttributesNode
    {
        /// <summary>
        /// Each value equals the name of the matching AttributesNode property; note that
        /// COLLAPSABLE holds "Collapsible". The same strings are passed to GetPropertyValue and
        /// SetPropertyValue and matched in IsVisibleProperty and GetDefaultValue, so they must stay
        /// in step with the property names.
        /// </summary>
        internal static class AttributesNodePropertiesNames
        {
            internal const string TITLE = "Title";
            internal const string ICONIMAGE = "IconImage";
            internal const string ALIGN = "Align";
            internal const string COLLAPSABLE = "Collapsible";
            internal const string STARTCOLLAPSED = "StartCollapsed";
            internal const string LAYOUTSLOTNAME = "LayoutSlotName";
            internal const string DESCRIPTIONSLAYOUT = "DescriptionsLayout";
            internal const string SECTIONCLASS = "SectionClass";
            internal const string BASEDONSDT = "BasedOnSDT";
            internal const string BASEDONSDTLEVEL = "BasedOnSDTLevel";
            internal const string RESPONSIVE_SIZES = "ResponsiveSizes";
        }

        /// <summary>
        /// These values must equal the ControlDef ids declared on the class, because the control
        /// accessors resolve names through them.
        /// </summary>
        internal static class AttributesNodeControlNames
        {
            internal const string ATTRIBUTES_SECTION_COLLAPSIBLE_IMAGE_CONTAINER = "CollapsibleImageContainer";
            internal const string ATTRIBUTES_SECTION_COLLAPSIBLE_IMAGE = "CollapsibleImage";
            internal const string ATTRIBUTES_SECTION_TITLE = "TitleTextblock";
            internal const string ATTRIBUTES_SECTION_ATTRIBUTES_CONTAINER_TABLE = "AttributesContainerTable";
        }

        /// <summary>
        /// The value must match the MethodDef id of the toggle subroutine, because
        /// EventToggleSubroutine resolves the event name from it.
        /// </summary>
        internal static class AttributesNodeEventNames
        {            
            internal const string TOGGLE_SUBROUTINE = "ToggleSubroutine";
        }
    }
}
