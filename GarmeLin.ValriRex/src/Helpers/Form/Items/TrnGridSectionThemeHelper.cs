/*
 * Supplies theme class names for items shown in grid sections of a transaction. One lazily created
 * instance serves every call, and each method reads a single entry of Settings.Theme.Transaction
 * from the item's ValriRexInstance. Descriptions and non-image values both use the AttributeInGrid
 * setting, while image data types switch the value class to ImageInGrid. Required variants append
 * "_Required" to the standard result, and three of the collapse-related methods are unsupported
 * and throw PatternApplicationException.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using Artech.Packages.Patterns;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;

using GarmeLin.ValriRex;

using LanviRa.Resources;

using System;
using System.Collections.Generic;

namespace GarmeLin.ValriRex.Helpers.Form.Items
{
    public class TrnGridSectionThemeHelper : ITabularSectionThemeHelper
    {
        /// <summary>
        /// Shared instance; stays null until getInstance is first called.
        /// </summary>
        private static TrnGridSectionThemeHelper _itemHelper;

        private TrnGridSectionThemeHelper() { }

        public static TrnGridSectionThemeHelper getInstance()
        {
            // Created on first request and reused afterwards, since the helper keeps no per-item
            // state.
            if (_itemHelper == null)
            {
                _itemHelper = new TrnGridSectionThemeHelper();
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
                // For example, with AttributeInGrid set to Grid, a block-layout item on a
                // non-responsive instance gets Grid_Block, and any other item gets Grid.
                return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.AttributeInGrid + "_Block";
            }

            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.AttributeInGrid;
        }

        public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // Items whose type EDBTypeHelper.IsImageDataType accepts get ImageInGrid; every other
            // type falls back to AttributeInGrid.
            if (EDBTypeHelper.IsImageDataType(item.GetTypeInfo().Type))
            {
                return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.ImageInGrid;
            }

            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.AttributeInGrid;
        }

        public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // A non-image item's description and value classes share the same base, so both become
            // Grid_Required unless the description took the _Block path, which gives
            // Grid_Block_Required.
            return StandardDescriptionThemeClass(parameters, item) + "_Required";
        }

        public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            // For an image item this yields the ImageInGrid value followed by _Required.
            return StandardThemeClass(parameters, item) + "_Required";
        }

        public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.RequiredSymbolTheme;
        }

        public string StandardTableContainerThemeClass(IBaseItem item)
        {
            // Reads the same TableAttributeContainer setting that the tabular-section helper uses.
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TableAttributeContainer;
        }

        public string StandardLeftTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TabularLeftText;
        }

        public string StandardRightTextThemeClass(IBaseItem item)
        {
            return (item as IK2BInstanceElement).GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TabularRightText;
        }

        public string GroupThemeClass(IK2BInstanceElement intanceElement)
        {
            // The group and left/right text classes reuse the Tabular-named settings rather than
            // grid-named ones.
            return intanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.TabularGroup;
        }

        public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
        {
            // The separator and collapse classes here are read from tabular collapse settings;
            // there are no grid-named separator entries in this helper.
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseCloseTabularTitle;
        }

        public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseContentOpenTabular;
        }

        public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
        {
            // Reads the same component setting that the tabular-section helper returns.
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.SectionTrnTabularTabularSectionComponent;
        }

        public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseContentCloseTabular;
        }

        public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseOpenTabularSection;
        }

        public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
        {
            return instanceElement.GetInstance<ValriRexInstance>().Settings.Theme.Transaction.LineSeparatorColapseCloseTabularSection;
        }

        public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
        {
            // Throws on every call, so grid sections cannot be asked for this class without an
            // exception.
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
        {
            // Also throws unconditionally, with the same message.
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }

        public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
        {
            // Also throws unconditionally, with the same message.
            throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
        }
    }
}
