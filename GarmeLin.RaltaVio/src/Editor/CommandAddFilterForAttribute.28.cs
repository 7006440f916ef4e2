/*
 * Pattern editor command that takes an attribute element under a Prompt's Attributes list and adds
 * a matching filterAttribute to the Prompt's Filter element, creating that Filter first if none
 * exists. Query shows the command only in that position and disables it once a filterAttribute
 * based on the same attribute exists. Exec performs no duplicate check of its own and relies on
 * that enable state.
 */
using System.Linq;
using System.Windows.Forms;
using Artech.Common.Framework.Commands;
using Artech.Common.Messages;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Controllers;
using Artech.Packages.Patterns.Objects;
using System.Drawing;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Catalog;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns.TypeCatalog;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return GarmeLin.RaltaVio.Resources.Messages.CmdAddFilterForAttribute;
            }
        }

        public override Image Image
        {
            get
            {
                return global::LanviRa.Resources.Icons.Filters.ToBitmap();
            }
        }

        public override void Exec(CommandData cmdData)
        {
            // The grandparent owns both the Attributes list holding BaseElement and the Filter
            // child; null-conditional access yields null when either level is missing.
            PatternInstanceElement element = BaseElement.Parent?.Parent;

            PatternInstanceElement filter = element?.Children?.FirstOrDefault(c => c.Type == "Filter");

            // A new filter is created only when the selection sits in a Prompt's Attributes list;
            // otherwise a missing Filter leaves the method doing nothing.
            if (filter == null && BaseElement.Parent.Type == "Attributes" && element.Type == "Prompt")
                filter = element.Children.AddNewElement("filter");

            if (filter != null)
            {
                Attribute attr = BaseElement.Attributes["attribute"] as Attribute;

                if (attr != null)
                {
                    PatternInstanceElement filterAttribute = filter.Children.AddNewElement("filterAttribute");

                    filterAttribute.Attributes["name"] = attr.Name;
                    filterAttribute.Attributes["basedOn"] = attr;
                    // When the attribute's ControlType property reads 0, allValue is set to true;
                    // any other value leaves it unset.
                    if (attr.GetPropertyValue<int>("ControlType") == 0)
                        filterAttribute.Attributes["allValue"] = true;
                    // Date and datetime attributes get a DateRange filter type; other types keep
                    // the element's default.
                    if (attr.Type == eDBType.DATE || attr.Type == eDBType.DATETIME)
                        filterAttribute.Attributes["filterType"] = "DateRange";
                }
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);

            if (BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                // For example, after the command has run once for an attribute, the new
                // filterAttribute is found here and the command is disabled for that attribute.
                status.Enable(!FilterExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }


        private bool FilterExistsForAttribute()
        {
            PatternInstanceElement filter = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (filter == null)
                return false;

            KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;

            // Searches every filterAttribute below the Filter and compares entity key Id and Type,
            // so distinct reference instances to the same attribute still match; entries without a
            // basedOnReference are skipped.
            return filter.SelectElements("//filterAttribute").Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
        }
    }
}
