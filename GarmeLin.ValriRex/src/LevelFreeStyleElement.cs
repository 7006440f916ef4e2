/*
 * Renders this level into form markup in two styles. ToHtml builds nested HTML sections with a
 * clickable, collapsible header, and ToAbstractLayout builds the responsive layout. Both wrap
 * every child that implements ILayoutGenerator in a free-style grid whose id comes from
 * LevelHtmlId. The class also emits row-count settings for the grid tree and exposes line
 * separators for the container interface. Element ids and names are derived from Name, so two
 * levels with the same Name produce the same ids.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.ElementInterfaces.IItem;
using Artech.Genexus.Common.CustomTypes;
using GarmeLin.SELDAZO.Common;
using Artech.Common.Collections;

namespace GarmeLin.ValriRex
{
    public partial class LevelFreeStyleElement : IItemContainer, ILayoutGenerator, ITabularSectionComponent
	{
		public string ToHtml(ItemInForm itemInForm)
		{
			StringBuilder sb = new StringBuilder();
		    // Instance delegates up the Parent chain, so rendering requires this level to be
		    // attached to a tree.
		    ValriRexSettings settings = Instance.Settings;

            sb.Append(WebFormHelper.BeginSection(String.Format("div_level_container_{0}", Name), settings.Theme.Transaction.SectionFreeStyleLevelContainer));

            Dictionary<string, string> attributes = new Dictionary<string, string>();
            string divLevelHeadeId = $"div_level_header_{Name}";
            // The header's click handler receives the open and collapsed class names for both the
            // header and the content, so one click can swap the classes on each section.
            attributes.Add("onclick", $"ChangeDivClassAndColapseDiv(event, '{"Section_FreeStyleLevelHeaderOpen"}', '{"Section_FreeStyleLevelHeaderColapse"}', '{"Section_FreeStyleLevelContent"}', '{"Section_FreeStyleLevelContentColapse"}')");
            attributes.Add("id", divLevelHeadeId);
            attributes.Add("class", settings.Theme.Transaction.FreeStyleLevelHeaderSection);
            attributes.Add("title", SELDAZOGeneralSettings.Get(Instance.Model).GetPropertyValue<string>("FreeStyleLevelHeaderTitle"));

            string divLevelContentId = $"div_level_content_{Name}";
            sb.Append(WebFormHelper.BeginSection(attributes, Instance.Model));
            // Unlike ToAbstractLayout, the header text block is emitted even when Description is
            // empty.
            sb.Append(WebForm.TextBlock($"textBlock_header_{Name}", settings.Theme.Transaction.LevelFreeStyleHaderTitle, Description));
            sb.Append(WebFormHelper.EndSection());//Header

            attributes.Clear();
            attributes.Add("id", divLevelContentId);
            attributes.Add("class", settings.Theme.Transaction.GridLevelContentSection);
            // The content section receives its id and class directly as arguments.
            sb.Append(WebForm.BeginSection(divLevelContentId, settings.Theme.Transaction.GridLevelContentSection));

            Dictionary<string, object> freeStyleGridOptions = new Dictionary<string, object>{ { "BackColorStyle", 3 } };
            sb.Append(WebForm.BeginFreeStyleGrid(LevelHtmlId, settings.Theme.Transaction.FreeStyleGrid, properties: freeStyleGridOptions));

            // All children share a single grid row and cell, each wrapped in its own
            // "TrnContainer" section in item order.
            sb.Append("<TR><TD>");
            foreach (ILayoutGenerator element in Items.OfType<ILayoutGenerator>())
            {
                sb.Append(WebFormHelper.BeginSection("TrnContainer"));
                sb.Append(element.ToHtml(itemInForm));
                sb.Append(WebFormHelper.EndSection());
            }
            sb.Append("</TD></TR>");
            sb.Append(WebForm.EndFreeStyleGrid());//FreeStyleGrid
            sb.Append(WebFormHelper.EndSection());//Content
            sb.Append(WebFormHelper.EndSection());//Container
            return sb.ToString();
        }

        public string ToAbstractLayout(ItemInForm itemInForm)
        {
            StringBuilder sb = new StringBuilder();
            ValriRexSettings settings = Instance.Settings;
            sb.Append(WebLayoutHelper.BeginSection("div_level_container_" + Name, settings.Theme.Transaction.SectionFreeStyleLevelContainer));

            // The header item appears only when there is a description to show.
            if (!string.IsNullOrEmpty(Description))
            {
                sb.Append(WebLayoutHelper.BeginSectionItem());
                sb.Append(WebLayoutHelper.TextBlock("textBlock_header_" + Name, settings.Theme.Transaction.LevelFreeStyleHaderTitle, Description));
                sb.Append(WebLayoutHelper.EndSectionItem());
            }

            sb.Append(WebLayoutHelper.BeginSectionItem());

            Dictionary<string, object> freeStyleGridOptions = new Dictionary<string, object> { { "RenderingMode", "Tabular" } };
            sb.Append(WebLayoutHelper.BeginGrid(LevelHtmlId, settings.Theme.Transaction.FreeStyleGrid, 1, null, null, freeStyleGridOptions));

            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, $"FreeStyleContainer_{Name}"));    
            // Supplies a name for each table cell, using a prefix built from this level's Name.
            var names = new ControlNamingHelper($"FreeStyleContainerCell_{Name}");
            // Each layout-capable child gets its own row and its own cell, in item order.
            foreach (ILayoutGenerator element in Items.OfType<ILayoutGenerator>())
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell(names.GetControlName()));
                sb.Append(element.ToAbstractLayout(itemInForm));
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }

            sb.Append(WebLayoutHelper.EndTable());
            sb.Append(WebLayoutHelper.EndGrid());
            sb.Append(WebLayoutHelper.EndSectionItem());

            sb.Append(WebLayoutHelper.EndSection());
            return sb.ToString();
        }

        public string GetResponsiveSizesDescription()
        {
            return "Free Style Grid: " + Name;
        }

        internal void GenrarateGridRowsSettingsContent(StringBuilder sb)
        {
            // For example, a level named "Lines" emits "FreeStyleGridLinesRows"-style settings as
            // "FreeStyleGridLines.Rows = 1 If &Mode = K2BTrnMode.Insert;" followed by the matching
            // 0 line for every other mode.
            sb.AppendLine($"{LevelHtmlId}.Rows = 1 If &Mode = K2BTrnMode.Insert;");
            sb.AppendLine($"{LevelHtmlId}.Rows = 0 If &Mode <> K2BTrnMode.Insert;");
            // Recurses into nested grid levels first and then into nested free-style levels,
            // regardless of how they are interleaved in Items; other child kinds emit nothing.
            foreach (LevelGridElement levelGrid in LevelGrids)
            {
                levelGrid.GenrarateGridRowsSettingsContent(sb);
            }

            foreach (LevelFreeStyleElement levelFreeStyle in LevelFreeStyles)
            {
                levelFreeStyle.GenrarateGridRowsSettingsContent(sb);
            }
        }

        private string LevelHtmlId
        {
            get
            {
                return $"FreeStyleGrid{Name}";
            }
        }

        #region IItemContainer

        public IList<GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem> GetIItems()
		{
            // Returns a new, empty list on every call.
            return new List<GarmeLin.SELDAZO.Common.Item.IElementRelativePositionItem>
            {
            };
        }

        public IEnumerable<GarmeLin.SELDAZO.Common.CommonElements.CommonLineSeparator> GetLineSeparators()
        {
            // Collects the line separators inside attribute sections first, then this level's own.
            // Enumerable.Union drops duplicates by default equality. Separators in nested levels
            // are not included.
            return Attributes.SelectMany(a => a.GetLineSeparators()).Union(LineSeparators);
        }
		#endregion
	}
}
