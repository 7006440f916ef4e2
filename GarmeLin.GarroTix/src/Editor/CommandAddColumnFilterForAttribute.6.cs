/*
 * Adds a filter that shows an attribute in the list, building on the base attribute filter
 * command. ConfigureFilter lets the base set up the new filter element, then tags its name and
 * sets it to show in the list. FilterExistsForAttribute looks in the Filter group beside the
 * attribute's parent for a list filter on the same attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
    class CommandAddColumnFilterForAttribute : CommandAddFilterForAttribute
    {
        public CommandAddColumnFilterForAttribute(PatternInstanceElement onElement) : base(onElement)
        {
        }

        #region implementation
        public override string Text
        {
            get
            {
                return LanviRa.Resources.Messages.CmdAddColumnFilterForAttribute;
            }
        }

        protected override void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
            base.ConfigureFilter(filterAttElement);
            // The suffix goes on after the base has set the name, so a base name of CustomerName
            // becomes CustomerName_Column.
            filterAttElement.Attributes["name"] = filterAttElement.Attributes["name"] + "_Column";
            filterAttElement.Attributes.SetPropertyValue("displayIn", FilterDisplayIn_Enum.List);
        }

        protected override bool FilterExistsForAttribute()
        {
            KBObjectReference attKey = (this.BaseElement.Attributes["attributeReference"] as KBObjectReference);
            PatternInstanceElement groupWorkWith = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (groupWorkWith != null)
            {
                // Only filters whose displayIn is List count, and a match needs the entity Id and
                // the Type to be equal together; a filter on the same attribute shown elsewhere is
                // not treated as existing.
                return groupWorkWith.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.List).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            return false;
        }
        #endregion
    }
}
