/*
 * Provides the class names for the top attributes section of a nested listing, taking each from
 * the SubWorkWith theme of the item's GarroTixInstance. Callers get the shared object from
 * getInstance and then call the Standard methods. Each looks up the instance from its argument and
 * returns one property, with nothing kept between calls. StandardDescriptionThemeClass is the only
 * method with a branch: it adds "_Block" when the item's description is on top and WebFormDefaults
 * selects compatibility with previous versions. Separator and collapse classes come from settings
 * shared by all section positions. Requests for required-field classes throw.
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
    /// Item-level classes are read from Top-named properties. Everything else matches the Bottom,
    /// Left and Right helpers.
    /// </summary>
    public class SubWorkWithAttributesSectionTopItemHelper : ITabularSectionThemeHelper
    {
       /// <summary>
       /// Empty until getInstance is first called. After that it always returns the same object.
       /// </summary>
       private static SubWorkWithAttributesSectionTopItemHelper _itemHelper;

       /// <summary>
       /// Private, so callers have to go through getInstance.
       /// </summary>
       private SubWorkWithAttributesSectionTopItemHelper()
       { }

       /// <summary>
       /// Lazily creates the single object and returns it on every call. The class stores no item
       /// data, so one object serves every item in turn.
       /// </summary>
       public static SubWorkWithAttributesSectionTopItemHelper getInstance()
       {
           if (_itemHelper == null)
           {
               _itemHelper = new SubWorkWithAttributesSectionTopItemHelper();
           }

           return _itemHelper;
       }

        #region ThemeHelper

        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            bool compatibilityMode;
            // The comparison uses ==, so it is an exact, case-sensitive string match. Any other
            // spelling, or a null WebFormDefaults, counts as false. If Instance is not a
            // GarroTixInstance, the "as" cast yields null and reading WebFormDefaults
            // throws NullReferenceException.
            compatibilityMode = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";

            // The suffix needs all three tests to pass. Example: with
            // AttributesSectionTopDescription "TopDesc", layout Top and the compatibility flag
            // set, the result is "TopDesc_Block". If the flag is clear, the result is "TopDesc"
            // even with layout Top. The Bottom helper ignores the flag in that case.
            if ((item is IElementRelativePositionItem) && ((item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top) &&
                compatibilityMode)
            {
                return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionTopDescription + "_Block";
            }

            // This is the fallback for every item that fails one of the three tests above.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionTopDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // If the item does not implement IK2BInstanceElement, the as-cast returns null and
            // this line throws NullReferenceException. Every IBaseItem method here behaves the
            // same way.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionTopAttribute;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // The container class is the TableAttributesSectionTopNoSkipItems setting, taken as
            // is. The item only identifies the instance.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.TableAttributesSectionTopNoSkipItems;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionTopLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionTopRightText;
        }

        /// <summary>
        /// Takes the element directly, with no cast. A null argument throws at GetInstance.
        /// </summary>
        public string GroupThemeClass(GarmeLin.SELDAZO.Common.IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.AttributesSectionTopGroup;
        }

        /// <summary>
        /// The remaining getters read settings that are not tied to the top section. The other
        /// three section helpers return the very same properties, so a change here restyles all
        /// four positions.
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
        /// The collapse classes come in open and close pairs for the title, the content and the
        /// section. Each pair member reads its own setting, and the caller selects by state.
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
        /// Every call throws PatternApplicationException with the invalid-invocation message, so
        /// top-section items cannot get required-field classes from this helper.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        /// <summary>
        /// Throws the same exception unconditionally.
        /// </summary>
        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        /// <summary>
        /// Also unconditional. Any caller that routes a required symbol here fails pattern
        /// application.
        /// </summary>
        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        #endregion


        #endregion
    }
}
