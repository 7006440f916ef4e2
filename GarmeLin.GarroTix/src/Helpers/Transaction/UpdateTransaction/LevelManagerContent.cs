/*
 * Lays out a transaction level by splitting its items into child contents and rendering them in
 * order. Runs of consecutive attributes become a tabular block before the first sublevel and
 * summary blocks after it. Each sublevel becomes a plain grid when it has no sublevels of its own;
 * otherwise it becomes another nested instance of this class. The root instance just stacks its
 * children, while a nested one wraps them in a clickable header section and a free-style grid.
 * Rules and events are gathered recursively from the children.
 */
#region Usings

using System;
using Artech.Genexus.Common.Objects;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Collections;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Genexus.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers;

#endregion

namespace GarmeLin.GarroTix.Helpers.Transaction.UpdateTransaction
{
    public class LevelManagerContent : GridTypeContent
    {
        #region Fields
        /// <summary>
        /// Child contents in item order. The constructor fills it once; every render, rules and
        /// events call walks it.
        /// </summary>
        private readonly IBaseCollection<BaseContent> _childContent;
        private readonly GarroTixInstance _esIntance;
        /// <summary>
        /// True only for the instance built for the top level. Nested instances are built with
        /// false and get their own header and free-style grid.
        /// </summary>
        private readonly bool _isRootLevel;
        #endregion

        #region Constructors

        public LevelManagerContent(TransactionLevel level, GarroTixInstance esInstance, bool isRootLevel) 
            : base(string.Format("FreeStyleGrid{0}", level.Name), 
            string.Format("'FreeStyleGridAddLine{0}'", level.Name),
            string.Format("AddLine{0}", level.Name),
            level)
        {
            this._isRootLevel = isRootLevel;
            this._esIntance = esInstance;
            this._childContent = new BaseCollection<BaseContent>();

            // Walks the items with a manual index because the inner for loop consumes each
            // attribute run. That loop leaves index on the first non-attribute item, or at n.
            int index = 0;
            int n = level.Items.Count;

            // Becomes true after the first sublevel, so attribute runs that follow any sublevel
            // are summarised instead of tabulated. Example: items A, B, sublevel S, C give
            // TabularContent(A, B), then S's content, then SummaryContent(C).
            bool attributesAreGrouped = false;
            while (index < n)
            {
                IStructureItem item = level.Items[index];
                if (item is TransactionAttribute)
                {
                    IBaseCollection<TransactionAttribute> attributes = new BaseCollection<TransactionAttribute>();
                    for (; index < n && (level.Items[index] as TransactionAttribute) != null; index++) {
                        attributes.Add(level.Items[index] as TransactionAttribute);
                    }
                    if (attributesAreGrouped)
                    {
                        this._childContent.Add(new SummaryContent(attributes, level));
                    }
                    else
                    {
                        this._childContent.Add(new TabularContent(attributes, level));
                    }
                }
                else
                {
                    // Non-attribute items are taken as sublevels. A sublevel with no levels of its
                    // own becomes a GridContent over its attributes; one with levels recurses with
                    // isRootLevel false.
                    TransactionLevel subLevel = item as TransactionLevel;
                    if (subLevel.Levels.Count == 0)
                    {
                        this._childContent.Add(new GridContent(subLevel.Attributes, subLevel));
                    }
                    else 
                    {
                        this._childContent.Add(new LevelManagerContent(subLevel, esInstance, false));
                    }
                    attributesAreGrouped = true;
                    // The sublevel branch advances index itself, just as the attribute branch does
                    // through its for loop.
                    index++;
                }
            }
        }
        #endregion

        #region Public methods and Properties

        public override string toHtml(GarroTixInstance esInstance)
        {
            StringBuilder webForm = new StringBuilder();
            GarroTixSettings settings = esInstance.Settings;

            // Each root child is wrapped in a plain section, with no header or grid.
            if (this._isRootLevel)
            {
                foreach (BaseContent content in this._childContent)
                {
                    webForm.Append(WebFormHelper.BeginSection());
                    webForm.Append(content.toHtml(esInstance));
                    webForm.Append(WebFormHelper.EndSection());
                }
            }
            else
            {
                // A nested level gets a clickable header section like GridContent's, but with
                // free-style class names and the FreeStyleLevelHeaderTitle general setting. A
                // content section holding the grid follows it.
                Dictionary<string, string> dictOptions = new Dictionary<string, string>();

                string levelHeaderSectionName = string.Format("div_level_header_{0}", _level.Name);
                dictOptions.Add("onclick", string.Format("ChangeDivClassAndColapseDiv(event, '{0}', '{1}', '{2}', '{3}')", "Section_FreeStyleLevelHeaderOpen", "Section_FreeStyleLevelHeaderColapse", "Section_FreeStyleLevelContent", "Section_FreeStyleLevelContentColapse"));
                dictOptions.Add("id", levelHeaderSectionName);
                dictOptions.Add("class", settings.Theme.Transaction.FreeStyleLevelHeaderSection);
                dictOptions.Add("title", SELDAZOGeneralSettings.Get(esInstance.Model).GetPropertyValue<string>("FreeStyleLevelHeaderTitle"));

                string levelContentSectionName = string.Format("div_level_content_{0}", _level.Name);
                // The header section's model and the GxRemove check below use the instance
                // captured at construction. Theme settings come from the esInstance argument
                // instead.
                webForm.Append(WebFormHelper.BeginSection(dictOptions, this._esIntance.Model));
                webForm.Append(WebForm.TextBlock(string.Format("textBlock_header_{0}", _level.Name), settings.Theme.Transaction.LevelFreeStyleHaderTitle, _level.Description));
                webForm.Append(WebFormHelper.EndSection());
                dictOptions.Clear();

                webForm.Append(WebForm.BeginSection(levelContentSectionName, settings.Theme.Transaction.GridLevelContentSection));

                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("BackColorStyle", 3);

                // The free-style grid is named FreeStyleGrid plus the level name, which equals the
                // base _gridName. This is what lets the Rows rules from rules() address this grid.
                webForm.Append(WebForm.BeginFreeStyleGrid(this.LevelHtmlId, settings.Theme.Transaction.FreeStyleGrid,-1, -1, string.Empty, string.Empty, 0, 0, parameters));

                // The grid body is a single row written as raw TR/TD markup: an optional
                // top-aligned GxRemove cell, then one cell stacking every child in its own
                // TrnContainer section.
                webForm.Append("<TR>");

                if (this._esIntance.Settings.Transaction.GenerateGxRemoveVariableInWebForm)
                {
                    webForm.Append("<TD valign=\"top\" >");
                    webForm.Append(WebForm.Variable("GxRemove", settings.Theme.Transaction.CheckBoxGxRemoveVariable));
                    webForm.Append("</TD>");
                }
                webForm.Append("<TD>");

                foreach (BaseContent content in this._childContent)
                {
                    webForm.Append(WebFormHelper.BeginSection("TrnContainer"));
                    webForm.Append(content.toHtml(esInstance));
                    webForm.Append(WebFormHelper.EndSection());
                }

                webForm.Append("</TD>");
                webForm.Append("</TR>");

                // Closes in reverse order of opening: cell, row, grid, then the content section.
                webForm.Append(WebForm.EndFreeStyleGrid());

                webForm.Append(WebFormHelper.EndSection());
            }

            return webForm.ToString();
        }


        public override string ToAbstractLayout(GarroTixInstance esInstance)
        {
            StringBuilder entityAbsLay = new StringBuilder();
            GarroTixSettings settings = esInstance.Settings;

            // In abstract layout, the root gives each child its own row, cell and responsive
            // table. Cell and table names are drawn from two ControlNamingHelper instances,
            // prefixed GarroTixRootTableCell and GarroTixRootTable.
            if (this._isRootLevel)
            {
                ControlNamingHelper cellNaming = new ControlNamingHelper("GarroTixRootTableCell");
                ControlNamingHelper tableNaming = new ControlNamingHelper("GarroTixRootTable");

                foreach (BaseContent content in this._childContent)
                {
                    entityAbsLay.Append(WebLayoutHelper.BeginTableRow());
                    entityAbsLay.Append(WebLayoutHelper.BeginTableCell(cellNaming.GetControlName()));
                    entityAbsLay.Append(WebLayoutHelper.BeginResponsiveTable(tableNaming: tableNaming.GetControlName()));
                    entityAbsLay.Append(content.ToAbstractLayout(esInstance));
                    entityAbsLay.Append(WebLayoutHelper.EndTable());
                    entityAbsLay.Append(WebLayoutHelper.EndTableCell());
                    entityAbsLay.Append(WebLayoutHelper.EndTableRow());
                }
            }
            else
            {
                // A nested level nests, from outside in: row and cell; grid with BackColorStyle 3
                // and Tabular rendering; responsive table; row; optional GxRemove cell; content
                // cell; content table; then one row, cell and table per child. The End calls below
                // close these in exact reverse order, so each added Begin needs a matching End at
                // the mirrored position.
                entityAbsLay.Append(WebLayoutHelper.BeginTableRow());
                entityAbsLay.Append(WebLayoutHelper.BeginTableCell(string.Format("FreeStyleLevelCell{0}", this._level.Name)));
                Dictionary<string, object> options = new Dictionary<string, object>();
                
                options.Add("BackColorStyle", 3);
                options["RenderingMode"] = "Tabular";
                entityAbsLay.Append(WebLayoutHelper.BeginGrid(this.LevelHtmlId, settings.Theme.Transaction.FreeStyleGrid, 1, string.Empty, string.Empty, options));
                entityAbsLay.Append(WebLayoutHelper.BeginResponsiveTable(tableNaming: string.Format("FreeStyleLevelTableContainer{0}", this.Level.Name)));

                entityAbsLay.Append(WebLayoutHelper.BeginTableRow());

                if (this._esIntance.Settings.Transaction.GenerateGxRemoveVariableInWebForm)
                {
                    entityAbsLay.Append(WebLayoutHelper.BeginTableCell(string.Format("GXRemoveCell{0}", this._level.Name)));
                    entityAbsLay.Append(WebLayoutHelper.Variable("GxRemove", settings.Theme.Transaction.CheckBoxGxRemoveVariable));
                    entityAbsLay.Append(WebLayoutHelper.EndTableCell());
                }
                
                entityAbsLay.Append(WebLayoutHelper.BeginTableCell(string.Format("FreeStyleContentCell{0}", this._level.Name)));

                entityAbsLay.Append(WebLayoutHelper.BeginResponsiveTable(tableNaming: string.Format("FreeStyleContentTable{0}", this._level.Name)));
                // Both naming helpers are created fresh on each call, with prefixes that include
                // the level name.
                ControlNamingHelper innerTable = new ControlNamingHelper(string.Format("InnerFreeStyleTable{0}", this._level.Name));
                ControlNamingHelper innerTableCell = new ControlNamingHelper(string.Format("InnerFreeStyleCell{0}", this._level.Name));
                foreach (BaseContent content in this._childContent)
                {
                    entityAbsLay.Append(WebLayoutHelper.BeginTableRow());
                    entityAbsLay.Append(WebLayoutHelper.BeginTableCell(innerTableCell.GetControlName()));
                    entityAbsLay.Append(WebLayoutHelper.BeginResponsiveTable(tableNaming: innerTable.GetControlName()));
                    entityAbsLay.Append(content.ToAbstractLayout(esInstance));
                    entityAbsLay.Append(WebLayoutHelper.EndTable());
                    entityAbsLay.Append(WebLayoutHelper.EndTableCell());
                    entityAbsLay.Append(WebLayoutHelper.EndTableRow());
                }

                entityAbsLay.Append(WebLayoutHelper.EndTable());
                entityAbsLay.Append(WebLayoutHelper.EndTableCell());

                entityAbsLay.Append(WebLayoutHelper.EndTableRow());

                entityAbsLay.Append(WebLayoutHelper.EndTable());
                entityAbsLay.Append(WebLayoutHelper.EndGrid());


                entityAbsLay.Append(WebLayoutHelper.EndTableCell());
                entityAbsLay.Append(WebLayoutHelper.EndTableRow());
            }

            return entityAbsLay.ToString();
        }

        private string LevelHtmlId
        {
            get { return String.Format("FreeStyleGrid{0}", _level.Name); }
        }

        /// <summary>
        /// Nested levels start with their own Rows rules. Every child's rules follow, each with a
        /// newline appended even when the text is empty. So a nested GridContent adds its Rows
        /// rules, and a child returning the base default adds a blank line.
        /// </summary>
        public override string rules()
        {
            StringBuilder sb = new StringBuilder();

            if (!this._isRootLevel)
            {
                sb.Append(gridRowsSettingsText());
            }
            foreach (BaseContent content in this._childContent)
            {
                sb.Append(content.rules() + Environment.NewLine);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Unlike rules(), this skips empty child events, so only children with event text add a
        /// line.
        /// </summary>
        public override string events()
        {
            StringBuilder sb = new StringBuilder();

            foreach (BaseContent content in this._childContent)
            {
                string contentEvents = content.events();
                if (contentEvents != string.Empty)
                {
                    sb.Append(contentEvents + Environment.NewLine );
                }
            }
            return sb.ToString();
        }

        #endregion
    }
}
