/*
 * Maps each styling slot of the right attributes section in a nested listing to a class name
 * stored in the SubWorkWith theme of the item's GarroTixInstance. getInstance returns one shared
 * object, and each Standard method resolves the instance from the item or element it is given and
 * returns one setting. The description class is the only one built conditionally: a "_Block"
 * suffix is added when the description is positioned on top and WebFormDefaults selects
 * previous-version compatibility. The separator and collapse classes are shared with the other
 * section positions, and the Required methods throw.
 */
using System.Collections.Generic;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Genexus.Common;
using GarmeLin.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Architecture.Language;
using Artech.Packages.Patterns.Objects;
using System.Runtime.CompilerServices;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using System.Windows.Forms;
using Artech.Architecture.Common.Descriptors;
using Artech.Udm.Framework;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts.WebForm;
using System.Windows.Forms.Design;
using Artech.Architecture.UI.Framework.Services;
using GarmeLin.GarroTix.Helpers.Item;

namespace GarmeLin.GarroTix.Helpers.Item
{
    /// <summary>
    /// Same shape as the Left, Top and Bottom helpers. Only the properties read for item-level
    /// classes differ, here the Right-named ones.
    /// </summary>
    public class SubWorkWithAttributesSectionRightItemHelper : ITabularSectionThemeHelper
    {

        /// <summary>
        /// Lazily filled by getInstance. Before the first call it is null.
        /// </summary>
        private static SubWorkWithAttributesSectionRightItemHelper _itemHelper;

        /// <summary>
        /// Private, so no object can be created except through getInstance.
        /// </summary>
        private SubWorkWithAttributesSectionRightItemHelper()
        { }

        /// <summary>
        /// The first call stores a new object and later calls return it. Because the class holds no
        /// per-item data, one object can answer for all items.
        /// </summary>
        public static SubWorkWithAttributesSectionRightItemHelper getInstance()
        {
            if (_itemHelper == null)
            {
                _itemHelper = new SubWorkWithAttributesSectionRightItemHelper();
            }

            return _itemHelper;
        }

        #region ThemeHelper

        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            bool compatibilityMode;
            // This uses a case-sensitive, exact string comparison. A null or differently worded
            // WebFormDefaults gives false. If Instance is not a GarroTixInstance, the
            // cast gives null and the property read throws.
            compatibilityMode = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";

            // The flag is tested last, but it was already computed above for every item. Example:
            // with DescriptionLayout() returning Top and the flag true, a setting "Right" becomes
            // "Right_Block". With the flag false, or any other layout, the method returns "Right".
            if ((item is IElementRelativePositionItem) && ((item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top) &&
                compatibilityMode)
            {
                return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionRightDescription + "_Block";
            }

            // Non-top layouts, items without a relative position, and instances without the
            // compatibility setting all get the unsuffixed class.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionRightDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // The as-cast gives null when the item is not an IK2BInstanceElement, and this access
            // then throws NullReferenceException. Each IBaseItem method here behaves the same way.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionRightAttribute;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // Reads the NoSkipItems table setting. The item contributes nothing but the instance
            // it belongs to.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.TableAttributesSectionRightNoSkipItems;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionRightLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionRightRightText;
        }

        /// <summary>
        /// The element is passed in directly, so there is no cast. A null element fails on the
        /// GetInstance call.
        /// </summary>
        public string GroupThemeClass(GarmeLin.SELDAZO.Common.IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.AttributesSectionRightGroup;
        }

        /// <summary>
        /// From here on, the properties read are not specific to the right section. The Bottom,
        /// Left and Top helpers return the same values, so editing one of these settings affects
        /// every section position.
        /// </summary>
        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorAttributesSectionSection;
        }
        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorAttributesSectionTitle;
        }
        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.SectionAttributesSectionTabularSectionComponent;
        }
        /// <summary>
        /// Open and close variants exist for the title, the content and the section. Each reads a
        /// separate setting, so the caller must request the one that matches the collapse state.
        /// </summary>
        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseOpenAttributesSectionTitle;
        }
        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseCloseAttributesSectionTitle;
        }
        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseContentOpenAttributesSection;
        }
        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseContentCloseAttributesSection;
        }
        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseOpenAttributesSectionSection;
        }
        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseCloseAttributesSectionSection;
        }


        #region Required

        /// <summary>
        /// Throws PatternApplicationException with the invalid-invocation message on every call. A
        /// caller that asks for required classes here fails pattern application instead of getting
        /// a class.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        /// <summary>
        /// Always throws, like RequiredDescriptionThemeClass.
        /// </summary>
        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        /// <summary>
        /// Always throws as well, so the right section has no required-symbol class through this
        /// helper.
        /// </summary>
        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        #endregion

        #endregion
    }
}
