/*
 * Adds a grid-level filter for an attribute by reusing the base filter-for-attribute command. It
 * then renames the created filter element with a "_Column" suffix and marks it to display in the
 * grid. Its existence check looks only at the grandparent's first "Filter" child. It reports a
 * match only for grid-displayed filter attributes that point at the same attribute as this
 * element.
 */
using System;
using System.Linq;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Util;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers;
using GarmeLin.RaltaVio.Resources;
using GarmeLin.WorkWithDevices.Resources;

namespace GarmeLin.RaltaVio.Editor
{
    internal class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
    {
        public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement) : base(onElement)
        { }

        public override string Text
        {
            get { return LanviRa.Resources.Messages.CmdAddColumnFilterForAttribute; }
        }

        protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
            // Runs the base configuration first so the suffix below is appended to whatever name
            // that step leaves; for example, a name "Price" becomes "Price_Column".
            base.ConfigureFilter(filterAttElement);
            filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
            filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.grdUsingFilter);
        }

        protected override bool FilterExistsForAttribute()
        {
            // Only the first child of type "Filter" under the grandparent is searched; without
            // one, the method returns false.
            PatternInstanceElement filter = (from c in this.BaseElement.Parent.Parent.Children
                                             where c.Type == "Filter"
                                             select c).FirstOrDefault();

            if (filter != null)
            {
                KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

                // References are compared by entity key id and type together, so two separate
                // reference objects to the same attribute still match.
                return (from f in filter.SelectElements("//filterAttribute")
                        where f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.grdUsingFilter
                        select f.Attributes["basedOnReference"] as KBObjectReference).Any(
                            k => k.EntityKey.Id == attKey.EntityKey.Id &&
                                 k.EntityKey.Type == attKey.EntityKey.Type);
            }

            return false;
        }
    }
}
