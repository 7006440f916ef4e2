/*
 * Supplies the class names used to style the bottom attributes section of a nested listing. Each
 * value comes from the SubWorkWith theme settings of the item's GarroTixInstance. Callers get the
 * one shared object through getInstance and then call the Standard methods. Each of those finds
 * the instance from its argument and returns one property, so nothing is cached between calls.
 * Only the description class depends on the input: it gets a "_Block" suffix when the description
 * is laid out on top. The Required methods throw instead of returning, so this helper cannot serve
 * required-field styling.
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
    /// Supplies the theme class names for the attributes section at the bottom of a nested entity
    /// listing. Every value is read from Settings.Theme.SubWorkWith on the item's
    /// GarroTixInstance.
    /// </summary>
    public class SubWorkWithAttributesSectionBottomItemHelper : ITabularSectionThemeHelper
    {
       /// <summary>
       /// Holds the single shared object. It stays null until the first getInstance call creates
       /// it.
       /// </summary>
       private static SubWorkWithAttributesSectionBottomItemHelper _itemHelper;

       /// <summary>
       /// The constructor is private, so getInstance is the only way to get an object.
       /// </summary>
       private SubWorkWithAttributesSectionBottomItemHelper()
       { }

       /// <summary>
       /// Creates the object on the first call and returns that same object on every later call.
       /// The class has no instance fields, so one object can serve every item.
       /// </summary>
       public static SubWorkWithAttributesSectionBottomItemHelper getInstance()
       {
           if (_itemHelper == null)
           {
               _itemHelper = new SubWorkWithAttributesSectionBottomItemHelper();
           }

           return _itemHelper;
       }

        #region ThemeHelper

        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // The suffix depends only on the item's type and its layout. Unlike the Left, Right
            // and Top helpers, this one does not check WebFormDefaults. Example: if
            // AttributesSectionBottomDescription is "Desc" and DescriptionLayout() returns Top,
            // the result is "Desc_Block". Any other layout gives "Desc", and so does an item that
            // is not an IElementRelativePositionItem, because && skips the layout call for it.
            if ( (item is IElementRelativePositionItem )&&( (item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top ) )
            {
               return  ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionBottomDescription + "_Block";
            }

            // If the item does not implement IK2BInstanceElement, the as-cast gives null and this
            // call throws NullReferenceException. The same holds for every method here that takes
            // an IBaseItem.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionBottomDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionBottomAttribute;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // The item only supplies the instance. The container class is that single NoSkipItems
            // setting, whatever else is true of the item.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.TableAttributesSectionBottomNoSkipItems;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionBottomLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionBottomRightText;
        }

        /// <summary>
        /// This takes the instance element directly, so there is no cast. A null element throws on
        /// the GetInstance call.
        /// </summary>
        public string GroupThemeClass(GarmeLin.SELDAZO.Common.IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.AttributesSectionBottomGroup;
        }

        /// <summary>
        /// This method and the separator and collapse methods below read settings that are not
        /// specific to the bottom section. The Left, Right and Top helpers read the same
        /// properties, so changing one of these values restyles all four positions.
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
        /// The open and close variants of the title, content and section come in pairs. Each
        /// returns its own setting, so the caller must choose the variant that matches the collapse
        /// state it is rendering.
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
        /// Every call throws PatternApplicationException with the invalid-invocation message. A
        /// caller that sends required items here fails pattern application instead of getting a
        /// class name.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Throws the same exception as RequiredDescriptionThemeClass, whatever the arguments.
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Also always throws, so there is no required-symbol class for the bottom section.
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        #endregion


        #endregion
    }
}
