/*
 * Adds a filter on an attribute that is shown as a column, building on the general add-filter
 * command for attributes. ConfigureFilter lets the base set up the new filterAttribute element
 * first, then renames it and marks it for column display. FilterExistsForAttribute reports whether
 * a column filter on the same attribute already exists under the Filter node of the element's
 * grandparent.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Xml.Serialization;

using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Storages;
using Artech.Architecture.Common.Services;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
    {
        //========================================================================

        public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
            : base(onElement)
        {
        }

        //========================================================================

        public override string Text
        {
            get
            {
                return LanviRa.Resources.Messages.CmdAddColumnFilterForAttribute;
            }
        }

        //========================================================================

        protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
            base.ConfigureFilter(filterAttElement);
            // The suffix is appended to whatever name the base step assigned, so "CustomerId"
            // becomes "CustomerId_Column"; this needs the base call to run first.
            filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
            // This column marker is the value FilterExistsForAttribute filters on, so filters
            // created here count as existing column filters.
            filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.column);
        }

        //========================================================================

        protected override bool FilterExistsForAttribute()
        {
            KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

            // The grandparent's first Filter-type child is searched; when there is none, the
            // method returns false.
            PatternInstanceElement filterAtts = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            if (filterAtts != null)
            {
                // Only filterAttribute elements with column display count, matched by entity Id
                // and Type. For example, a column filter based on Id 12 of the same type returns
                // true, while a filter on that attribute shown elsewhere does not.
                return filterAtts.SelectElements("//filterAttribute")
                    .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.column)
                    .Select(f => f.Attributes["basedOnReference"] as KBObjectReference)
                    .Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            return false;
        }

        //========================================================================
    }
}
