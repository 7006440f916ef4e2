/*
 * Supplies the theme class names for items laid out in free-style transaction sections. A single
 * lazily created instance answers every call. Each method finds the item's ValriRexInstance and
 * returns one entry of Settings.Theme.Transaction, so the names come from instance settings rather
 * than from this class. Description classes gain a "_Block" suffix for block-layout items when the
 * instance is not generating responsive output, and the Required variants append "_Required" to
 * whatever the standard methods return.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;

using GarmeLin.ValriRex;

using System.Collections.Generic;

namespace GarmeLin.ValriRex.Helpers.Form.Items
{
    public class TrnFreeStyleThemeHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Shared instance; stays null until getInstance is first called.
        /// </summary>
        private static TrnFreeStyleThemeHelper _itemHelper;

        /// <summary>
        /// Private, so getInstance is the only way to obtain the helper.
        /// </summary>
        private TrnFreeStyleThemeHelper() { }

        public static TrnFreeStyleThemeHelper getInstance()
        {
            // Created on first request and reused afterwards; the helper keeps no per-item state,
            // so one instance serves every item.
            if (_itemHelper == null)
            {
                _itemHelper = new TrnFreeStyleThemeHelper();
            }
            return _itemHelper;
        }

        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // True when the instance is not generating responsive output. It is computed before
            // the type test, so every item must be an IK2BInstanceElement whose Instance is a
            // ValriRexInstance, or this line throws.
            bool bootstrap3Responsive = !((item as IK2BInstanceElement).Instance as ValriRexInstance).IsGeneratingResponsive;
            // All three conditions must hold for the block class. For example, with
            // FreeStyleAttributeDescription set to Desc, a block-layout item on a non-responsive
            // instance gets Desc_Block, and any other item gets Desc.
            if ((item is IElementRelativePositionItem) &&
                ((item as IElementRelativePositionItem).DescriptionLayout() == DescriptionLayoutValue.Block) &&
                bootstrap3Responsive)
            {
                return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.FreeStyleAttributeDescription + "_Block";
            }

            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.FreeStyleAttributeDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {

            // Unlike the description class, the value class has no layout or data-type variants in
            // free-style sections.
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.FreeStyleAttribute;
        }

        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Builds on StandardDescriptionThemeClass, so the suffixes stack: the block case above
            // becomes Desc_Block_Required.
            return StandardDescriptionThemeClass(parameters, item) + "_Required";
        }

        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Appends to the plain free-style attribute class, so a setting of Attr becomes
            // Attr_Required.
            return StandardThemeClass(parameters, item) + "_Required";
        }

        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Returned without any suffix; the other section helpers in this namespace read the
            // same RequiredSymbolTheme setting.
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.RequiredSymbolTheme;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TableFreeStyleAttributeContainer;
        }

        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            // Takes the instance element directly, so a group class can be obtained without an
            // IBaseItem.
            return intanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.FreeStyleGroup;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.FreeStyleLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.FreeStyleRightText;
        }

        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            // The section and title separators read distinct free-style settings, so a section and
            // its title text block can be styled separately.
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorFreeStyleSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorFreeStyleTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SectionFreeStyleTabularSectionComponent;
        }

        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            // The collapse methods come in open/close pairs for titles, contents and sections, and
            // each one reads its own free-style setting; none of them throws.
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseOpenFreeStyleTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseCloseFreeStyleTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseContentOpenFreeStyle;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseContentCloseFreeStyle;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseOpenFreeStyleSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseCloseFreeStyleSection;
        }
    }
}
