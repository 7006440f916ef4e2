/*
 * Renders a transaction level as an editable grid with one column per attribute, in two forms. The
 * web-form HTML version sits inside a clickable header section and a content section. The abstract
 * layout version sits inside a table row and cell. Both forms add a leading GxRemove checkbox
 * column when the transaction settings enable it. Its rules are the row-count rules inherited from
 * GridTypeContent, keyed on the grid name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Properties;
using TransactionAttribute = Artech.Genexus.Common.Parts.TransactionAttribute;

namespace GarmeLin.GarroTix.Helpers.Transaction.UpdateTransaction
{
    public class GridContent : GridTypeContent
    {
        /// <summary>
        /// Attributes in the order their grid columns are emitted; each render method enumerates
        /// them once.
        /// </summary>
        private readonly IEnumerable<TransactionAttribute> _attributes;

        /// <summary>
        /// For a level named Item, the grid name becomes GridItem, the event name becomes
        /// 'GridAddLineItem' with its single quotes, and the control name becomes AddLineItem.
        /// </summary>
        public GridContent(IEnumerable<TransactionAttribute> attributes,
            Artech.Genexus.Common.Parts.TransactionLevel level): base(string.Format("Grid{0}", level.Name),
            string.Format("'GridAddLine{0}'", level.Name),
            string.Format("AddLine{0}", level.Name),
            level)
        {
            this._attributes = attributes;
        }

        #region Public methods and properties

        public override string toHtml(GarroTixInstance esInstance)
        {
            SettingsTransactionThemeElement transactionTheme = esInstance.Settings.Theme.Transaction;
            StringBuilder webForm = new StringBuilder();
            Dictionary<string, string> dictOptions = new Dictionary<string, string>();

            string levelHeaderSectionName = string.Format("div_level_header_{0}", _level.Name);
            // The header's onclick calls ChangeDivClassAndColapseDiv, passing the open and
            // collapsed class names for the grid-level header and for the grid-level content.
            dictOptions.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", "Section_GridLevelHeaderOpen", "Section_GridLevelHeaderColapse", "Section_GridLevelContent", "Section_GridLevelContentColapse"));
            dictOptions.Add("id", levelHeaderSectionName);
            dictOptions.Add("class", transactionTheme.GridLevelHeaderSection);

            dictOptions.Add("title", SELDAZOGeneralSettings.Get(esInstance.Model).GetPropertyValue<string>("GridLevelHeaderTitle"));

            string levelContentSectionName = string.Format("div_level_content_{0}", _level.Name);
            // The header section holds only a text block with the level description. It is closed
            // before the content section opens, so the two sections are siblings whose ids differ
            // only in their header/content prefix.
            webForm.Append(WebFormHelper.BeginSection(dictOptions, esInstance.Model));
            webForm.Append(WebForm.TextBlock(string.Format("textBlock_header_{0}", _level.Name), transactionTheme.LevelGridHeaderTitle, _level.Description));
            webForm.Append(WebFormHelper.EndSection());

            webForm.Append(WebForm.BeginSection(levelContentSectionName, transactionTheme.GridLevelContentSection));
            webForm.Append(WebForm.BeginGrid(_gridName, transactionTheme.Grid, string.Empty, string.Empty, 1, Artech.Genexus.Common.Properties.HTMLSFL.BackColorStyle_Enum.Report, 1, 1));

            // When enabled, the GxRemove variable column comes before every attribute column.
            if (esInstance.Settings.Transaction.GenerateGxRemoveVariableInWebForm)
            {
                webForm.Append(WebForm.GridVariable("GxRemove", transactionTheme.CheckBoxGxRemoveVariable, string.Empty, true));
            }

            // Each column is titled by the attribute description expression. The HTML form passes
            // false as the third argument, where the abstract layout passes true.
            foreach (TransactionAttribute att in _attributes)
            {
                webForm.Append(WebForm.GridAttribute(att.Name,
                    transactionTheme.AttributeInGrid,
                    Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(att.Transaction, att.Attribute, false, false), true));
            }

            webForm.Append(WebForm.EndGrid());
            webForm.Append(WebFormHelper.EndSection()); // End Grid Level Section
            return webForm.ToString();
        }

        /// <summary>
        /// Produces one table row and cell, named CellGridContainer_ plus the level name. The cell
        /// wraps a simple grid with the same grid name and columns as the HTML form; no header
        /// section is emitted here.
        /// </summary>
        public override string ToAbstractLayout(GarroTixInstance esInstance)
        {
            SettingsTransactionThemeElement transactionTheme = esInstance.Settings.Theme.Transaction;
            StringBuilder webForm = new StringBuilder();

            webForm.Append(WebLayoutHelper.BeginTableRow());
            webForm.Append(WebLayoutHelper.BeginTableCell(string.Format("CellGridContainer_{0}", this.Level.Name), ""));

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            
            webForm.Append(WebLayoutHelper.BeginSimpleGrid(_gridName, transactionTheme.Grid, string.Empty, string.Empty, parameters));
            if (esInstance.Settings.Transaction.GenerateGxRemoveVariableInWebForm)
            {
                webForm.Append(WebLayoutHelper.SimpleGridVariable("GxRemove", transactionTheme.CheckBoxGxRemoveVariable, string.Empty));
            }
            
            foreach (TransactionAttribute att in _attributes)
            {
                webForm.Append(WebLayoutHelper.SimpleGridAttribute(att.Name,
                    transactionTheme.AttributeInGrid,
                    Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(att.Transaction, att.Attribute, true, false)));
            }

            webForm.Append(WebLayoutHelper.EndSimpleGrid());
            webForm.Append(WebLayoutHelper.EndTableCell());
            webForm.Append(WebLayoutHelper.EndTableRow());
            return webForm.ToString();
        }

        /// <summary>
        /// A grid level contributes only its row-count rules, so it shows one row when inserting
        /// and none otherwise.
        /// </summary>
        public override string rules()
        {
            return gridRowsSettingsText();
        }

        #endregion
    }
}
