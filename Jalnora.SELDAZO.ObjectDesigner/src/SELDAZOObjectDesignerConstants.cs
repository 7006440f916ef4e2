/*
 * Static string constants grouped into property names and wiki page addresses.
 */
namespace Jalnora.SELDAZO.ObjectDesigner
{
    public static class SELDAZOObjectDesignerConstants
    {
        /// <summary>
        /// Property key constants; each value is its constant's name prefixed with
        /// SELDAZOObjectDesigner_.
        /// </summary>
        public static class Properties
        {
            public const string IsDesignerDynamicLayout = "SELDAZOObjectDesigner_IsDesignerDynamicLayout";
            public const string GeneratedByDesigner = "SELDAZOObjectDesigner_GeneratedByDesigner";
        }

        /// <summary>
        /// Four help page addresses on one wiki host, differing only in the trailing query value.
        /// </summary>
        public static class WikiLinks
        {
            public const string HOWTO_MANAGE_LANVIRA_LICENSES = "http://wiki.example/servlet/hwikibypageid?20361";
            public const string OBJECT_IS_NOT_BASIC_LAYOUT   = "http://wiki.example/servlet/hwikibypageid?20802";
            public const string USE_DEPRECATED_MULTIROW_LOGIC = "http://wiki.example/servlet/hwikibypageid?21032";
            public const string LAYOUT_DOES_NOT_CONTAIN_ACTIONSRIGHT = "http://wiki.example/servlet/hwikibypageid?21042";
        }
    }
}
