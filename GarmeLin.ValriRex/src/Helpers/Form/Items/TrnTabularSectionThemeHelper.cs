/*
 * Supplies theme class names for items in tabular transaction sections. One lazily created
 * instance serves every call, and each method reads one entry of Settings.Theme.Transaction from
 * the item's ValriRexInstance. The value class is chosen by data type and control: dates,
 * date-times, two control checks and then a default attribute class, tried in that order.
 * Descriptions take "_Block" for block-layout items on non-responsive instances, Required variants
 * append "_Required" to the standard results, and all six collapse methods return tabular
 * settings.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.ValriRex;

using System;
using System.Collections.Generic;

namespace GarmeLin.ValriRex.Helpers.Form.Items
{
    public class TrnTabularSectionThemeHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Shared instance; stays null until getInstance is first called.
        /// </summary>
        private static TrnTabularSectionThemeHelper _itemHelper;

        /// <summary>
        /// Private, so getInstance is the only way to obtain the helper.
        /// </summary>
        private TrnTabularSectionThemeHelper() { }

        public static TrnTabularSectionThemeHelper getInstance()
        {
            // Created on first request and reused afterwards, since the helper keeps no per-item
            // state.
            if (_itemHelper == null)
            {
                _itemHelper = new TrnTabularSectionThemeHelper();
            }
            return _itemHelper;
        }

        public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // True when the instance is not generating responsive output; the item must be an
            // IK2BInstanceElement whose Instance is a ValriRexInstance, or this line throws.
            bool bootstrap3Responsive = !((item as IK2BInstanceElement).Instance as ValriRexInstance).IsGeneratingResponsive;
            if ((item is IElementRelativePositionItem) &&
                ((item as IElementRelativePositionItem).DescriptionLayout() == DescriptionLayoutValue.Block) &&
                bootstrap3Responsive)
            {
                // For example, with TabularAttributeDescription set to Tab, a block-layout item on
                // a non-responsive instance gets Tab_Block, and any other item gets Tab.
                return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TabularAttributeDescription + "_Block";
            }

            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TabularAttributeDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Assigned in exactly one branch below; the first test that matches wins.
            string theme;

            // The type tests run before any control check, so a DATE item gets DateAttribute even
            // when an IsControlInfo test would also match it.
            if (item.GetTypeInfo().Type == eDBType.DATE)
            {
                theme = (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.DateAttribute;
            }
            else if (item.GetTypeInfo().Type == eDBType.DATETIME)
            {
                theme = (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.DateTimeAttribute;
            }
            else if (Helper.ItemHelper.IsControlInfo(item, 3))
            {
                theme = (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.CheckBox;
            }
            else if (Helper.ItemHelper.IsControlInfo(item, 1))
            {
                theme = (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.RadioButton;
            }
            else
            {
                // Every other type and control falls back to the plain Attribute class.
                theme = (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.Attribute;
            }
            return theme;
        }

        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // The suffixes stack, so the block case above becomes Tab_Block_Required.
            return StandardDescriptionThemeClass(parameters, item) + "_Required";
        }

        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Appends to whichever class the branches above chose; for example, a DateAttribute
            // setting of Date becomes Date_Required.
            return StandardThemeClass(parameters, item) + "_Required";
        }

        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Returned without any suffix; this is the same RequiredSymbolTheme setting that the
            // other section helpers use.
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.RequiredSymbolTheme;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // Reads the same TableAttributeContainer setting that the grid helper uses.
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TableAttributeContainer;
        }

        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            // TabularGroup is also what the grid helper returns for groups.
            return intanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TabularGroup;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TabularLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TabularRightText;
        }

        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            // The section and title separators read distinct tabular settings.
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorTabularSection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorTabularTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SectionTrnTabularTabularSectionComponent;
        }

        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            // Open and close classes come in pairs for titles, contents and sections, each read
            // from its own tabular setting.
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseOpenTabularTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseCloseTabularTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseContentOpenTabular;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseContentCloseTabular;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseOpenTabularSection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseCloseTabularSection;
        }
    }
}
