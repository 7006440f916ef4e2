/*
 * Resolves the class names for the left attributes section of a nested listing from the
 * SubWorkWith theme settings of the item's GarroTixInstance. One shared object is handed out by
 * getInstance. Every Standard method finds the instance from its argument and returns a single
 * property. The description class alone depends on more than the instance: it gets "_Block" only
 * when the description sits on top and the instance's WebFormDefaults marks compatibility with
 * previous versions. Requests for required-field classes are rejected with an exception.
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
    /// Item-specific classes come from Left-named properties. Separator and collapse classes come
    /// from settings shared with the other section positions.
    /// </summary>
    public class SubWorkWithAttributesSectionLeftItemHelper : ITabularSectionThemeHelper
    {

       /// <summary>
       /// Stays null until getInstance first runs, then holds the one object used by every caller.
       /// </summary>
       private static SubWorkWithAttributesSectionLeftItemHelper _itemHelper;

       private SubWorkWithAttributesSectionLeftItemHelper()
       { }

       /// <summary>
       /// Builds the object on demand the first time and returns the stored reference afterwards.
       /// No instance state exists, so sharing it across items is harmless.
       /// </summary>
       public static SubWorkWithAttributesSectionLeftItemHelper getInstance()
       {
           if (_itemHelper == null)
           {
               _itemHelper = new SubWorkWithAttributesSectionLeftItemHelper();
           }

           return _itemHelper;
       }

        #region ThemeHelper

        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            bool compatibilityMode;
            // This runs before the type check below. Even an item that is not an
            // IElementRelativePositionItem must therefore have a GarroTixInstance as its Instance,
            // or this line throws. Only that exact literal sets the flag.
            compatibilityMode = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";

            // All three conditions must hold. Example: layout Top with the compatibility value in
            // WebFormDefaults returns AttributesSectionLeftDescription plus "_Block". Layout Top
            // with any other WebFormDefaults returns the plain value, whereas the Bottom helper
            // would still add the suffix.
            if ((item is IElementRelativePositionItem) && ((item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top) &&
                compatibilityMode)
            {
                return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionLeftDescription + "_Block";
            }

            // This is the result for every other combination, including items without a relative
            // position.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionLeftDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionLeftAttribute;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // An item that is not an IK2BInstanceElement becomes null through the as-cast and
            // throws here. The same applies to each IBaseItem overload.
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.TableAttributesSectionLeftNoSkipItems;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionLeftLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return ((item as IK2BInstanceElement).GetInstance<GarroTixInstance>()).Settings.Theme.SubWorkWith.AttributesSectionLeftRightText;
        }

        /// <summary>
        /// This overload receives the element itself, so there is no cast. A null element throws as
        /// soon as GetInstance is called.
        /// </summary>
        public string GroupThemeClass(GarmeLin.SELDAZO.Common.IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.AttributesSectionLeftGroup;
        }

        /// <summary>
        /// This and the following methods read settings that are not tied to the left section. The
        /// Bottom, Right and Top helpers return the same properties for these calls.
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
        /// The collapse getters come in open and close pairs for the title, the content and the
        /// section. The caller picks the one that matches the current state.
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
        /// Always throws PatternApplicationException with the invalid-invocation message, so
        /// left-section items cannot take required-field styling through this helper.
        /// </summary>
        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        /// <summary>
        /// Throws on every call, in the same way as RequiredDescriptionThemeClass.
        /// </summary>
        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        /// <summary>
        /// Also always throws. Callers needing a required symbol class must not route left-section
        /// items here.
        /// </summary>
        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        #endregion

        #endregion
    }
}
