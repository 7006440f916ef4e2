/*
 * Supplies theme class names for items in transaction summary sections. A single lazily created
 * instance handles all calls, and every method reads one entry of Settings.Theme.Transaction from
 * the item's ValriRexInstance. Descriptions get "_Block" appended for block-layout items when the
 * instance is not generating responsive output, and Required variants add "_Required" on top.
 * Value classes do not vary with data type, and every collapse and separator method returns a
 * summary setting rather than throwing.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using GarmeLin.ValriRex;

using System.Collections.Generic;

namespace GarmeLin.ValriRex.Helpers.Form.Items
{
    public class TrnSummarySectionThemeHelper : ITabularSectionThemeHelper
    {
  /// <summary>
  /// Shared instance; stays null until getInstance is first called.
  /// </summary>
  private static TrnSummarySectionThemeHelper _itemHelper;

        /// <summary>
        /// Private, so getInstance is the only way to obtain the helper.
        /// </summary>
        private TrnSummarySectionThemeHelper() { }

        public static TrnSummarySectionThemeHelper getInstance()
        {
            // Created on first request and reused afterwards, since the helper keeps no per-item
            // state.
            if (_itemHelper == null)
            {
                _itemHelper = new TrnSummarySectionThemeHelper();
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
                // For example, with SummaryAttributeDescription set to Sum, a block-layout item on
                // a non-responsive instance gets Sum_Block, and any other item gets Sum.
                return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SummaryAttributeDescription + "_Block";
            }

                return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SummaryAttributeDescription;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Every summary value gets the same class whatever its data type, unlike the grid and
            // tabular helpers, which branch on type.
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SummaryAttribute;
        }

        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // The suffixes stack, so the block case above becomes Sum_Block_Required.
            return StandardDescriptionThemeClass(parameters, item) + "_Required";
        }

        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Appends to the single summary attribute class, so a setting of SumAttr becomes
            // SumAttr_Required.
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
            // Summary sections have their own table container setting instead of sharing
            // TableAttributeContainer.
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TableSummaryAttributeContainer;
        }

        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            return intanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SummaryGroup;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SummaryLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SummaryRightText;
        }

        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            // The section and title separators read distinct summary settings.
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorSummarySection;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorSummaryTitle;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SectionTrnSummaryTabularSectionComponent;
        }

        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            // Open and close classes come in pairs for titles, contents and sections, each read
            // from its own summary setting.
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseOpenSummaryTitle;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseCloseSummaryTitle;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseContentOpenSummary;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseContentCloseSummary;
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
           return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseOpenSummarySection;
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseCloseSummarySection;
        }
    }
}
