/*
 * Renders a transaction level's attributes as a right-aligned summary table, one row per attribute
 * with its description text block and its attribute control. toHtml emits classic web form markup
 * and ToAbstractLayout emits the same structure through the abstract layout helper with named
 * tables and cells. Both take CSS classes from the theme of the transaction's model and choose the
 * description placement from the general TransactionDescriptionsLayout setting.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common;


namespace GarmeLin.GarroTix.Helpers.Transaction.UpdateTransaction
{
    /// <summary>
    /// Reuses the attribute list and level stored by TabularContent and replaces only the
    /// rendering.
    /// </summary>
    public class SummaryContent : TabularContent
    {
        public SummaryContent(IEnumerable<TransactionAttribute> attributes, TransactionLevel level) : base(attributes, level)
        {

        }

        /// <summary>
        /// Nests the attribute table inside a single cell of a full-width table, with that cell
        /// right-aligned in this output.
        /// </summary>
        public override string toHtml(GarroTixInstance esInstance)
        {
            StringBuilder summaryBuilder = new StringBuilder();
            // The theme comes from the settings of the level's transaction model, not from
            // esInstance.Settings as in TabularContent.
            SettingsThemeElement theme = GarroTixSettings.Get(Level.Transaction.Model).Theme;
            // Layout Left puts the description and the attribute in separate cells; any other
            // value puts both in one cell.
            DescriptionLayoutValue descriptionLayout = SELDAZOGeneralSettings.Get(esInstance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout").ToDescriptionLayoutValue();
            string attributeClassString = theme.Transaction.SummaryAttribute;
            string attributeDescriptionClassString = theme.Transaction.SummaryAttributeDescription;

            Dictionary<string, object> attributes = new Dictionary<string, object>();
            attributes.Add("width", "100%");
            // The outer table is opened first, and the closing calls at the end run in reverse
            // order: inner table, cell, row, outer table.
            summaryBuilder.Append(WebForm.BeginTable("", "", 0, 0, attributes));

            summaryBuilder.Append("<TR>");
            summaryBuilder.Append("<TD align=\"right\">");
            summaryBuilder.Append(WebForm.BeginTable("", theme.Transaction.TableSummaryAttributeContainer, 0, 0));

            //Attributes
            foreach (TransactionAttribute attr in _attributes)
            {
                summaryBuilder.Append("<TR>");

                // In Left layout the description cell is closed and a second cell opened, so the
                // attribute sits in a column of its own.
                if (descriptionLayout == DescriptionLayoutValue.Left)
                {
                    summaryBuilder.Append("<TD>");
                    summaryBuilder.Append(WebForm.TextBlock(string.Format("TextBlock{0}", attr.Name), attributeDescriptionClassString, Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(attr.Transaction, attr.Attribute, true, false)));
                    summaryBuilder.Append("</TD>"); summaryBuilder.Append("<TD>");
                }
                else
                {
                    // Otherwise the description and attribute share one cell, and the description
                    // class gets a "_Block" suffix so the theme can style it differently.
                    summaryBuilder.Append("<TD>");
                    summaryBuilder.Append(WebForm.TextBlock(string.Format("TextBlock{0}", attr.Name), attributeDescriptionClassString + "_Block", Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(attr.Transaction, attr.Attribute, true, false)));
                }
                summaryBuilder.Append(WebForm.Attribute(attr.Name, attributeClassString));
                summaryBuilder.Append("</TD>");
                summaryBuilder.Append("</TR>");
            }
            summaryBuilder.Append(WebForm.EndTable());
            summaryBuilder.Append("</TD>");
            summaryBuilder.Append("</TR>");
            summaryBuilder.Append(WebForm.EndTable());

            return summaryBuilder.ToString();
        }


        /// <summary>
        /// Same structure as toHtml, but tables and cells get names built from the level name, such
        /// as MainTable_ and SummaryContainer_ with that name appended.
        /// </summary>
        public override string ToAbstractLayout(GarroTixInstance esInstance)
        {
            StringBuilder strBuilder = new StringBuilder();
            SettingsThemeElement theme = GarroTixSettings.Get(Level.Transaction.Model).Theme;
            DescriptionLayoutValue descriptionLayout = SELDAZOGeneralSettings.Get(esInstance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout").ToDescriptionLayoutValue();
            string attributeClassString = theme.Transaction.SummaryAttribute;
            string attributeDescriptionClassString = theme.Transaction.SummaryAttributeDescription;

            Dictionary<string, object> attributes = new Dictionary<string, object>();
            attributes.Add("width", "100%");
            // The outer table is named from Level.Name and the inner cell and container from
            // _level.Name; both are used for the same naming purpose here.
            strBuilder.Append(WebLayoutHelper.BeginTable(string.Format("MainTable_{0}", Level.Name), null, attributes));
            strBuilder.Append(WebLayoutHelper.BeginTableRow());
            strBuilder.Append(WebLayoutHelper.BeginTableCell(string.Format("MainCell_{0}", _level.Name), ""));

            // The inner container is a responsive table styled with the theme's summary container
            // class.
            strBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, String.Format("SummaryContainer_{0}", _level.Name), theme.Transaction.TableSummaryAttributeContainer));

            // Each description cell gets its name from this helper, which is seeded with the level
            // name.
            ControlNamingHelper controlNamingHelper = new ControlNamingHelper(string.Format("SummaryContent_Cell{0}", _level.Name));

            foreach (TransactionAttribute attr in _attributes)
            {
                strBuilder.Append(WebLayoutHelper.BeginTableRow());
                // In Left layout only the description cell is named; the attribute cell opened
                // after it uses the unnamed overload.
                if (descriptionLayout == DescriptionLayoutValue.Left)
                {
                    strBuilder.Append(WebLayoutHelper.BeginTableCell(controlNamingHelper.GetControlName(), ""));
                    strBuilder.Append(WebLayoutHelper.TextBlock(string.Format("TextBlock{0}", attr.Name), attributeDescriptionClassString, Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(attr, true, false)));
                    strBuilder.Append(WebLayoutHelper.EndTableCell());

                    strBuilder.Append(WebLayoutHelper.BeginTableCell());
                }
                else
                {
                    strBuilder.Append(WebLayoutHelper.BeginTableCell(controlNamingHelper.GetControlName(), ""));
                    strBuilder.Append(WebLayoutHelper.TextBlock(string.Format("TextBlock{0}", attr.Name), attributeDescriptionClassString + "_Block", Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(attr, true, false)));
                }
                strBuilder.Append(WebLayoutHelper.Attribute(attr.Name, attributeClassString));
                strBuilder.Append(WebLayoutHelper.EndTableCell());
                strBuilder.Append(WebLayoutHelper.EndTableRow());
            }
            // The closing sequence mirrors the opening one: inner responsive table, main cell,
            // main row, main table.
            strBuilder.Append(WebLayoutHelper.EndTable());

            strBuilder.Append(WebLayoutHelper.EndTableCell());
            strBuilder.Append(WebLayoutHelper.EndTableRow());
            strBuilder.Append(WebLayoutHelper.EndTable());


            return strBuilder.ToString();
        }

    }
}
