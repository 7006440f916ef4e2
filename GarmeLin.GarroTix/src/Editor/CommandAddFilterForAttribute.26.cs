/*
 * Adds a filter entry for the attribute selected in a pattern instance editor tree. Query shows
 * the command only for an element whose parent is "Attributes" under a "WorkWith" or "SubWorkWith"
 * node. It enables the command only when FilterExistsForAttribute finds no matching filter. Exec
 * finds the grandparent's "Filter" child, or creates a container, and appends a "filterAttribute"
 * based on the selected attribute. Subclasses can adjust that entry through ConfigureFilter before
 * type-based defaults are set.
 */
using System;
using System.Drawing;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Genexus.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.UI.Framework;
using GarmeLin.K2B.Common;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Agrega un filtro para un atributo seleccionado
    /// </summary>
    internal class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text
        {
            get
            {
                return Messages.CmdAddFilterForAttribute;
            }
        }


        public override Image Image
        {
            get
            {
                return Icons.Filters.ToBitmap();
            }
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement parentForFilter = null;
            // The filter container sits beside the "Attributes" node, so it is searched among the
            // grandparent's children. An element with no grandparent leaves the grandparent as
            // null.
            PatternInstanceElement grandParent = this.BaseElement.Parent != null ? this.BaseElement.Parent.Parent : null;
            if (grandParent != null && grandParent.Children != null)
            {
                parentForFilter = grandParent.Children.FirstOrDefault(c => c.Type == "Filter");
            }
            // A new container is created only in the same WorkWith/SubWorkWith context that Query
            // checks; in any other case nothing is added.
            if (parentForFilter == null && this.BaseElement.Parent.Type == "Attributes")
            {
                if (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith")
                {
                    parentForFilter = this.BaseElement.Parent.Parent.Children.AddNewElement("filter");
                }
            }

            if (parentForFilter != null)
            {
                // If the element holds no Attribute object the command stops here, even when a
                // container was just created above.
                Attribute attribute = this.BaseElement.Attributes["attribute"] as Attribute;
                if (attribute != null)
                {
                    PatternInstanceElement filterAttElement = parentForFilter.Children.AddNewElement("filterAttribute");
                    filterAttElement.Attributes["name"] = attribute.Name;
                    filterAttElement.Attributes["basedOn"] = attribute;
                    // The subclass hook runs before the allValue and filterType settings, so those
                    // two defaults are written after any change it makes.
                    ConfigureFilter(filterAttElement);
                    if (attribute.GetPropertyValue<int>("ControlType") == 0)
                    {
                        filterAttElement.Attributes["allValue"] = true;
                    }
                    // Date and datetime attributes get a "DateRange" filter type instead of the
                    // default.
                    if (attribute.Type == Jalnora.Genexus.Common.eDBType.DATE || attribute.Type == Jalnora.Genexus.Common.eDBType.DATETIME)
                    {
                        filterAttElement.Attributes["filterType"] = "DateRange";
                    }
                }
            }
        }

        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            if (this.BaseElement.Parent.Type == "Attributes" &&
                (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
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

        protected virtual bool FilterExistsForAttribute()
        {
            // With no "Filter" child this returns false, so Query enables the command.
            PatternInstanceElement parent = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");
            if (parent != null)
            {
                KBObjectReference attKey = this.BaseElement.Attributes["attributeReference"] as KBObjectReference;
                // Only filterAttribute entries whose displayIn is WorkWithAndChildPatterns count.
                // A match needs the same entity key Id and Type as the element's attribute
                // reference, so a filter on the same attribute with another displayIn value leaves
                // the command enabled.
                return parent.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.WorkWithAndChildPatterns).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            return false;
        }
    }
}
