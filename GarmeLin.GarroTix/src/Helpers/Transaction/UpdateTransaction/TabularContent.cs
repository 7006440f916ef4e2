/*
 * Renders a transaction level's attributes as a two-part layout of description and input control,
 * once as web form markup through toHtml and once as abstract layout through ToAbstractLayout.
 * Both paths pick each control's CSS class from the attribute's data type or control type, and
 * both add the edit control properties for key attributes that are not foreign keys and carry
 * dynamic control info. Description placement follows the general TransactionDescriptionsLayout
 * setting. SummaryContent derives from this class and reuses _attributes with its own rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.Helpers;

namespace GarmeLin.GarroTix.Helpers.Transaction.UpdateTransaction
{
    /// <summary>
    /// Holds the attribute set for one level; BaseContent holds the level.
    /// </summary>
    public class TabularContent : BaseContent
    {
        /// <summary>
        /// Enumerated once per rendering call, in the order given to the constructor.
        /// </summary>
        protected IEnumerable<TransactionAttribute> _attributes;

        public TabularContent(IEnumerable<TransactionAttribute> attributes, TransactionLevel level) : base(level)
        {
            _attributes = attributes;
        }

        /// <summary>
        /// Emits one table named from the level, with one row per attribute.
        /// </summary>
        public override String toHtml(GarroTixInstance esInstance)
        {
            // The theme is read from the instance's own settings.
            SettingsThemeElement theme = esInstance.Settings.Theme;
            DescriptionLayoutValue descriptionLayout = SELDAZOGeneralSettings.Get(esInstance.Model).GetPropertyValue<string>("TransactionDescriptionsLayout").ToDescriptionLayoutValue();

            StringBuilder tabularDataBuilder = new StringBuilder();
            // Table name example: a level named "Customer" gives "K2BTableTabularDataCustomer".
            tabularDataBuilder.Append(WebForm.BeginTable(string.Format("K2BTableTabularData{0}", Level.Name), theme.Transaction.TableAttributeContainer, 0, 0));

            foreach (TransactionAttribute attr in _attributes)
            {
                string attributeClassString;
                // The data type is checked before the control type, so a date attribute shown as a
                // check box still gets the date class.
                if (attr.Attribute.Type == eDBType.DATE)
                {
                    attributeClassString = theme.Transaction.DateAttribute;
                }
                else if (attr.Attribute.Type == eDBType.DATE_TIME)
                {
                    attributeClassString = theme.Transaction.DateTimeAttribute;
                }
                else if (attr.Attribute.GetPropertyValue<int>("ControlType") == (int)eControlType.CHECK_BOX)
                {
                    attributeClassString = theme.Transaction.CheckBox;
                }
                else if (attr.Attribute.GetPropertyValue<int>("ControlType") == (int)eControlType.LIST_BOX)
                {
                    attributeClassString = theme.Transaction.CheckBox;
                }
                else
                {
                    attributeClassString = theme.Transaction.Attribute;
                }
                

                Dictionary<string, object> attributes = null;

                // The extra control properties apply only to a key that is not also a foreign key
                // and has dynamic control info; every other attribute gets null properties.
                if (attr.IsKey && !attr.IsForeignKey && Jalnora.SELDAZO.Common.Helpers.Helpers.Item.IsDynamicControlInfo(attr.Attribute))
                {
                    attributes = Helper.ItemHelper.GetEditControlTypeAndValuesImputTypeProperties;
                }

                tabularDataBuilder.Append("<TR><TD>");


                // Left layout closes the description cell and opens one for the attribute;
                // otherwise both share one cell and the description class gets "_Block".
                if (descriptionLayout == DescriptionLayoutValue.Left)
                {
                    tabularDataBuilder.Append(WebForm.TextBlock(string.Format("TextBlock{0}", attr.Name), theme.Transaction.TabularAttributeDescription, Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(attr, true, false)));
                    tabularDataBuilder.Append("</TD><TD>");
                }
                else
                {
                    tabularDataBuilder.Append(WebForm.TextBlock(string.Format("TextBlock{0}", attr.Name), theme.Transaction.TabularAttributeDescription + "_Block", Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(attr, true, false)));
                }
                // Sends the optional properties found above along with the attribute name and
                // class.
                tabularDataBuilder.Append(WebForm.Attribute(attr.Name, attributeClassString, null, attributes));
                tabularDataBuilder.Append("</TD></TR>");
            }
            tabularDataBuilder.Append(WebForm.EndTable());

            return tabularDataBuilder.ToString();
        }

        /// <summary>
        /// Starts with a row and cell rather than a table, so the result is a row fragment that
        /// must go inside an enclosing table; the responsive table opened inside it is closed
        /// before the cell and row.
        /// </summary>
        public override string ToAbstractLayout(GarroTixInstance esInstance)
        {
            SettingsThemeElement theme = esInstance.Settings.Theme;
            SELDAZOGeneralSettings gSettings = SELDAZOGeneralSettings.Get(esInstance.Model);
            StringBuilder strBuilder = new StringBuilder();

                //Instance tabular attributes
            strBuilder.Append(WebLayoutHelper.BeginTableRow());
            // Cell and table names are built from the level name, for example
            // "K2BTabularDataCellContainerCustomer".
            strBuilder.Append(WebLayoutHelper.BeginTableCell("K2BTabularDataCellContainer" + Level.Name, ""));
            strBuilder.Append(WebLayoutHelper.BeginResponsiveTable(null, "K2BTableTabularData" + Level.Name, theme.Transaction.TableAttributeContainer));


            foreach (TransactionAttribute attr in _attributes)
            {
                string attributeClassString;
                // Same class selection as toHtml: the date types first, then control type, then
                // the default attribute class.
                if (attr.Attribute.Type == eDBType.DATE)
                {
                    attributeClassString = theme.Transaction.DateAttribute;
                }
                else if (attr.Attribute.Type == eDBType.DATE_TIME)
                {
                    attributeClassString = theme.Transaction.DateTimeAttribute;
                }
                else if (attr.Attribute.GetPropertyValue<int>("ControlType") == (int)eControlType.CHECK_BOX)
                {
                    attributeClassString = theme.Transaction.CheckBox;
                }
                else if (attr.Attribute.GetPropertyValue<int>("ControlType") == (int)eControlType.LIST_BOX)
                {
                    attributeClassString = theme.Transaction.CheckBox;
                }
                else
                {
                    attributeClassString = theme.Transaction.Attribute;
                }

                Dictionary<string, object> attrProperties = null;

                // Same key and dynamic control rule as toHtml.
                if (attr.IsKey && !attr.IsForeignKey && Jalnora.SELDAZO.Common.Helpers.Helpers.Item.IsDynamicControlInfo(attr.Attribute))
                {
                    attrProperties = Helper.ItemHelper.GetEditControlTypeAndValuesImputTypeProperties;
                }
                
                // An empty dictionary replaces null so that the Top branch can set labelPosition
                // on it.
                if (attrProperties == null)
                {
                    attrProperties = new Dictionary<string, object>();                  
                }

                strBuilder.Append(WebLayoutHelper.BeginTableRow());
                strBuilder.Append(WebLayoutHelper.BeginTableCell(string.Format("TabularCell_" + attr.Name), ""));
                // The raw setting string is compared with "Left" here, rather than the parsed
                // layout value toHtml uses; in the Left case the attribute control carries its own
                // description as its label.
                if (gSettings.GetPropertyValue<string>("TransactionDescriptionsLayout") == "Left")
                {
                    strBuilder.Append(WebLayoutHelper.Attribute(attr.Name, attributeClassString, Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(attr, true, false), null, attrProperties));
                }
                else
                {
                    // Otherwise the attribute is wrapped in a section named from the control
                    // prefix and the attribute name, carrying these two classes.
                    CssClasses cssClasses = new CssClasses();
                    cssClasses.AddClass("K2BT_NGA");
                    cssClasses.AddClass("LanviRaTable_TopAttributeContainer");
                    strBuilder.Append(WebLayoutHelper.BeginSection(LanviRa.Utils.Constants.ControlPrefix.AttributeContainerTable + attr.Name, cssClasses.GetValueForWebFormProperty()));
                    strBuilder.Append(WebLayoutHelper.BeginSectionItem());

                    // The label is placed above the control; in the dynamic control case this
                    // entry is added to the dictionary the helper returned.
                    attrProperties["labelPosition"] = "Top";
                    strBuilder.Append(WebLayoutHelper.Attribute(attr.Name, attributeClassString, Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(attr, true, false), null, attrProperties));

                    strBuilder.Append(WebLayoutHelper.EndSectionItem());
                    strBuilder.Append(WebLayoutHelper.EndSection());
                }
                strBuilder.Append(WebLayoutHelper.EndTableCell());
                strBuilder.Append(WebLayoutHelper.EndTableRow());
            }
            // Closes the responsive table, then the cell and row opened at the start, leaving the
            // enclosing table to the caller.
            strBuilder.Append(WebLayoutHelper.EndTable());
            strBuilder.Append(WebLayoutHelper.EndTableCell());
            strBuilder.Append(WebLayoutHelper.EndTableRow());
            return strBuilder.ToString();
        }
    }
}
