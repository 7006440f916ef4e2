/*
 * Adds a filter entry for an attribute in a pattern instance tree when the command runs on an
 * element whose parent is an Attributes node under a Prompt. Exec looks for a Filter node among
 * the grandparent's children and, in the Prompt case, creates one if none exists. It then appends
 * a filterAttribute child copied from the element's attribute. Query shows the command only in the
 * Prompt case and disables it once a matching grid-header filter exists.
 */
using System;
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common;
using LanviRa.Resources;
using GarmeLin.RaltaVio.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        #region overrides

        public override string Text
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Messages.CmdAddFilterForAttribute; }
        }

        public override Image Image
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Icons.Filters.ToBitmap(); }
        }
        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement baseElement = this.BaseElement as PatternInstanceElement;
            PatternInstanceElement filterElement = null;

            PatternInstanceElement parent = baseElement.Parent as PatternInstanceElement;
            // The Filter node is a sibling of the parent node, found under the grandparent, and
            // the first child typed Filter is used.
            if (parent != null && parent.Parent != null && (parent.Parent as PatternInstanceElement).Children != null)
            {
                filterElement = (parent.Parent as PatternInstanceElement).Children
                    .FirstOrDefault(c => c.Type == "Filter");
            }

            // A missing Filter node is created only under Prompt then Attributes; in any other
            // tree with no Filter node, Exec adds nothing.
            if (filterElement == null && parent.Type == "Attributes" && (parent.Parent as PatternInstanceElement).Type == "Prompt")
            {
                filterElement = (parent.Parent as PatternInstanceElement).Children.AddNewElement("filter");
            }

            if (filterElement != null)
            {
                // If the element's attribute value is not an Attribute, no filterAttribute is
                // added, though a Filter node created above stays.
                Jalnora.Genexus.Common.Objects.Attribute att = baseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
                if (att != null)
                {
                    PatternInstanceElement filterAttElement = filterElement.Children.AddNewElement("filterAttribute");

                    filterAttElement.Attributes["name"] = att.Name;
                    filterAttElement.Attributes["basedOn"] = att;
                    // The hook runs after name and basedOn are set but before allValue and
                    // filterType, so the two steps below can overwrite values an override sets.
                    ConfigureFilter(filterAttElement);

                    // Only a ControlType of 0 sets allValue; any other value leaves it unset.
                    if (att.GetPropertyValue<int>("ControlType") == 0)
                    {
                        filterAttElement.Attributes["allValue"] = true;
                    }

                    // Date and datetime attributes get a DateRange filter type; all other types
                    // keep the element's default.
                    if (att.Type == Jalnora.Genexus.Common.eDBType.DATE || att.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
                    {
                        filterAttElement.Attributes["filterType"] = "DateRange";
                    }
                }
            }
        }

        protected virtual void ConfigureFilter(Jalnora.Packages.Patterns.Objects.PatternInstanceElement filterAttElement)
        {


		}

        /// <summary>
        /// Visibility follows the same Prompt then Attributes test that lets Exec create a Filter
        /// node; enabling also needs no existing match.
        /// </summary>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            var parent = (this.BaseElement as PatternInstanceElement).Parent as PatternInstanceElement;
            if (parent.Type == "Attributes" && (parent.Parent as PatternInstanceElement).Type == "Prompt")
            {
                status.Visible(true);
                status.Enable(!this.FilterExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        /// <summary>
        /// A match is a filterAttribute anywhere under the Filter node, shown in the grid header,
        /// whose basedOnReference has the same entity Id and Type as this element's
        /// attributeReference. For example, an entry with the same Id but a different displayIn
        /// does not count, so the command stays enabled.
        /// </summary>
        protected virtual bool FilterExistsForAttribute()
        {
            var filter = (((this.BaseElement as PatternInstanceElement).Parent as PatternInstanceElement).Parent as PatternInstanceElement).Children.FirstOrDefault(c => c.Type == "Filter");

            if (filter != null)
            {
                var attKey = (this.BaseElement as PatternInstanceElement).Attributes["attributeReference"] as KBObjectReference;

                return (from f in (filter.SelectElements("//filterAttribute")).Where(f => f.Attributes.GetPropertyValue<Jalnora.SELDAZO.Common.FilterDisplayIn_Enum>("displayIn") == Jalnora.SELDAZO.Common.FilterDisplayIn_Enum.GridHeader)
                        select f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }

            // With no Filter node there is nothing to duplicate, so Query keeps the command
            // enabled.
            return false;


        }
        #endregion

    }
}
