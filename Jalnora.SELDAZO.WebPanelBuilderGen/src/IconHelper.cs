using Jalnora.SELDAZO.Common.PropertyDefinitions;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
    public static class IconHelper
    {
        //Grid Attribute Icons
        /// <summary>
        /// Specifies the Attribute icon that does not have the skip property
        /// </summary>
        public const string NOSKIP_ATTRIBUTE_ICON = "NoSkipAtt";

        /// <summary>
        /// Specifies the variable icon that does not have the skip property.
        /// </summary>
        public const string NOSKIP_VARIABLE_ICON = "NoSkipVar";

        /// <summary>
        /// Specifies the attribute icon that has the required property.
        /// </summary>
        public const string REQUIRED_ATTRIBUTE_ICON = "RequiredAtt";

        /// <summary>
        /// Specifies the variable icon that has the required property..
        /// </summary>
        public const string REQUIRED_VARIABLE_ICON = "RequiredVar";

        /// <summary>
        /// Specifies the attribute icon that has the visible false property.
        /// </summary>
        public const string INVISIBLE_ATTRIBUTE_ICON = "InvisibleAtt";

        /// <summary>
        /// Specifies the variable icon that has visible property false.
        /// </summary>
        public const string INVISIBLE_VARIABLE_ICON = "InvisibleVar";

        /// <summary>
        /// Specifies the attribute icon that has the skip and required properties.
        /// </summary>
        public const string NOSKIP_REQUIRED_ATTRIBUTE_ICON = "NoSkipRequiredAtt";

        /// <summary>
        /// Specifies the variable icon that has the skip and required properties.
        /// </summary>
        public const string NOSKIP_REQUIRED_VARIABLE_ICON = "NoSkipRequiredVar";

        /// <summary>
        /// Specifies the default attribute icon.
        /// </summary>
        public const string ATTRIBUTE_ICON = "Attribute";

        /// <summary>
        /// Specifies the default variable icon.
        /// </summary>
        public const string VARIABLE_ICON = "Variable";

        public const string SDT_ITEM_SAMEROW_ICON = "SDTItemSameRow";
        public const string SDT_ITEM_SAMEROW_REQUIRED_ICON = "SDTItemSameRowRequired";
        public const string SDT_ITEM_REQUIRED_ICON = "SDTItemRequired";
        public const string SDT_ITEM_INVISIBLE_ICON = "InvisibleSDTItem";
        public const string SDT_ITEM_ICO = "SDT";

        public const string GridColumns_ICO = "GridColumns";
        public const string Columns_ICO = "Columns";

        /// <summary>
        /// Gets a grid column icon based on the properties.
        /// </summary>
        /// <param name="visibleProperty">Does the grid column have visible?</param>
        /// <param name="elementRelativePosition">Does the grid column have skip?</param>
        /// <param name="requiredProperty">Does the grid column have inputrequired?</param>
        /// <returns>The Grid Column icon.</returns>
        public static string GetIconNameFromPropertiesFromSDTItem(bool visibleProperty, ElementRelativePositionEnum elementRelativePosition, bool requiredProperty)
        {
            // Invisibility overrides every other property, so a hidden item gets the invisible
            // icon even when it is required or on the same row.
            if (!visibleProperty)
            {
                return SDT_ITEM_INVISIBLE_ICON;
            }
            // A set relative position together with required needs a combined icon, so it is
            // checked before either property alone.
            if (requiredProperty && elementRelativePosition != ElementRelativePositionEnum.Null)
            {
                return SDT_ITEM_SAMEROW_REQUIRED_ICON;
            }
            if (requiredProperty)
            {
                return SDT_ITEM_REQUIRED_ICON;
            }
            if (elementRelativePosition != ElementRelativePositionEnum.Null)
            {
                return SDT_ITEM_SAMEROW_ICON;
            }
            return SDT_ITEM_ICO;
        }

        /// <summary>
        /// Priority order: invisible first, then relative position, then required; the attribute or
        /// variable flag only chooses between the two versions of the chosen icon.
        /// </summary>
        public static string GetIconNameFromProperties(bool isAttribute, bool visibleProperty, ElementRelativePositionEnum elementRelativePosition, bool requiredProperty)
        {
            if (!visibleProperty)
            {
                if (!isAttribute) return INVISIBLE_VARIABLE_ICON;
                else return INVISIBLE_ATTRIBUTE_ICON;
            }
            // Any relative position other than Null gets a NoSkip icon.
            if (elementRelativePosition != ElementRelativePositionEnum.Null)
            {
                if (requiredProperty)
                {
                    if (!isAttribute) return NOSKIP_REQUIRED_VARIABLE_ICON;
                    else return NOSKIP_REQUIRED_ATTRIBUTE_ICON;
                }
                else
                {
                    if (isAttribute) return NOSKIP_ATTRIBUTE_ICON;
                    else return NOSKIP_VARIABLE_ICON;
                }
            }
            //Elementrelative Null, no visible == false
            else
            {
                if (requiredProperty)
                {
                    if (!isAttribute) return REQUIRED_VARIABLE_ICON;
                    else return REQUIRED_ATTRIBUTE_ICON;
                }
                else
                {
                    if (!isAttribute) return VARIABLE_ICON;
                    else return ATTRIBUTE_ICON;
                }
            }
        }
    }
}
