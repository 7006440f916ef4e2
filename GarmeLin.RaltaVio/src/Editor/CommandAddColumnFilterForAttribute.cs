/*
 * Adds a filter for the current element's attribute that is set to display in a column. The base
 * command drives the work; this subclass renames the new filter element and marks it as a Column
 * filter. When checking for an existing filter, it looks only at filterAttribute entries marked
 * Column under the Filter element two levels up.
 */
using System;
using System.Linq;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using Artech.Common.UI;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using LanviRa.Utils;
using GarmeLin.K2B.Common;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using System.Windows.Forms;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework;
using Artech.Common.Framework;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
    {
        public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement)
			: base(onElement)
		{
		}

		public override string Text
		{
			get { return Messages.CmdAddColumnFilterForAttribute; }
		}

        protected override void ConfigureFilter(Jalnora.Packages.Patterns.Objects.PatternInstanceElement filterAttElement)
        {
            base.ConfigureFilter(filterAttElement);
            // The name gets a _Column suffix: CustomerId becomes CustomerId_Column, and a missing
            // name yields just _Column, because the null-conditional gives null and string
            // concatenation treats null as empty.
            filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"]?.ToString() + "_Column";
            filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.Column);
        }

        protected override bool FilterExistsForAttribute()
        {
            // Searches the children of BaseElement's grandparent, and only the first child of type
            // Filter is examined, so any later Filter element is not looked at.
            PatternInstanceElement filterElement = BaseElement.Parent.Parent.Children.FirstOrDefault(delegate(PatternInstanceElement c)
            {
                return c.Type == "Filter";
            });

            if (filterElement != null)
            {
                KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;

                // Only entries whose displayIn is Column are kept, so a non-column filter on the
                // same attribute does not count as an existing filter here.
                var attrList = filterElement.SelectElements("//filterAttribute")
                                            .Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Column)
                                            .Select(f => f.Attributes["basedOnReference"] as Jalnora.Architecture.Common.Objects.KBObjectReference);

                // Two references match when both the entity id and the entity type of their keys
                // are equal; when no Filter element is found the method returns false.
                return attrList.Any(k => k.EntityKey.Id == attKey.EntityKey.Id
                                         && k.EntityKey.Type == attKey.EntityKey.Type);
            }

            return false;
        }
	}
}
