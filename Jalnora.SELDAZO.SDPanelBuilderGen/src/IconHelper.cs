/*
 * Maps a layout element's visible, no-skip and required flags to one of ten icon names, each of
 * which has an attribute form and a variable form. GetIconNameFromProperties tests the flags in a
 * fixed order: visibility first, then no-skip, then required. It falls back to the plain attribute
 * or variable icon when none of them applies.
 */
using System;

namespace Jalnora.SELDAZO.SDPanelBuilderGen
{
	public static class IconHelper
	{
		#region Attribute And Variable Icons

		/// <summary>
		/// The icon names come in pairs that differ only in the Att or Var ending, and the
		/// isAttribute argument picks between the two forms.
		/// </summary>
		public const string NOSKIP_ATTRIBUTE_ICON = "NoSkipAtt";
		public const string NOSKIP_VARIABLE_ICON = "NoSkipVar";

		public const string REQUIRED_ATTRIBUTE_ICON = "RequiredAtt";
		public const string REQUIRED_VARIABLE_ICON = "RequiredVar";

		public const string INVISIBLE_ATTRIBUTE_ICON = "InvisibleAtt";
		public const string INVISIBLE_VARIABLE_ICON = "InvisibleVar";

		public const string NOSKIP_REQUIRED_ATTRIBUTE_ICON = "NoSkipRequiredAtt";
		public const string NOSKIP_REQUIRED_VARIABLE_ICON = "NoSkipRequiredVar";

		public const string ATTRIBUTE_ICON = "Attribute";
		public const string VARIABLE_ICON = "Variable";

        /// <summary>
        /// <para>Obtains the layout element icon name from the properties it may have.</para>
        /// </summary>
        /// <param name="isAttribute">Icon belongs to attribute or variable</param>
        /// <param name="visibleProperty">Visible property</param>
        /// <param name="noSkipProperty">NoSkip property</param>
        /// <param name="requiredProperty">Required property</param>
        public static string GetIconNameFromProperties(bool isAttribute, bool visibleProperty, bool noSkipProperty, bool requiredProperty)
        {
            // Visibility wins over the other flags, so an invisible element never gets a no-skip
            // or required icon. For example, (true, false, true, true) returns "InvisibleAtt".
            if (!visibleProperty)
            {
                if (isAttribute)
                {
                    return IconHelper.INVISIBLE_ATTRIBUTE_ICON;
                }
                else
                {
                    return IconHelper.INVISIBLE_VARIABLE_ICON;
                }
            }

            if (noSkipProperty)
            {
                // Inside this branch only requiredProperty decides between the two icons. For
                // example, (false, true, true, true) returns "NoSkipRequiredVar", and (false,
                // true, true, false) returns "NoSkipVar".
                if (noSkipProperty && requiredProperty)
                {
                    if (isAttribute)
                    {
                        return IconHelper.NOSKIP_REQUIRED_ATTRIBUTE_ICON;
                    }
                    else
                    {
                        return IconHelper.NOSKIP_REQUIRED_VARIABLE_ICON;
                    }
                }
                else
                {
                    if (isAttribute)
                    {
                        return IconHelper.NOSKIP_ATTRIBUTE_ICON;
                    }
                    else
                    {
                        return IconHelper.NOSKIP_VARIABLE_ICON;
                    }
                }
            }
            else
            {
                // When required is set without no-skip, the required icon is returned. When
                // neither flag is set, control falls through to the plain icons below.
                if (requiredProperty)
                {
                    if (isAttribute)
                    {
                        return IconHelper.REQUIRED_ATTRIBUTE_ICON;
                    }
                    else
                    {
                        return IconHelper.REQUIRED_VARIABLE_ICON;
                    }
                }
            }

            // This is reached only for a visible element that has neither no-skip nor required
            // set. For example, (true, true, false, false) returns "Attribute".
            if (isAttribute)
            {
                return IconHelper.ATTRIBUTE_ICON;
            }
            else
            {
                return IconHelper.VARIABLE_ICON;
            }
        }

		#endregion
	}
}
