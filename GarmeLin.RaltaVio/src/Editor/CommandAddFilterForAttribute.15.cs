/*
 * Adds a filter entry for the selected attribute of a Prompt pattern instance. The command is
 * offered only when the element sits under an "Attributes" node whose parent is "Prompt". It is
 * enabled only while no Body-displayed filter already points to the same attribute. Exec locates
 * or creates the filters node next to "Attributes" and appends a "filterAttribute" child. It then
 * lets subclasses adjust that child and applies defaults based on the attribute's control type and
 * data type.
 */
using Jalnora.Packages.Patterns.Custom;
using System;
using System.Linq;
using Jalnora.SELDAZO.Common;
using Jalnora.Packages.Patterns.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resources;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using GarmeLin.RaltaVio.Resources;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using System.Drawing;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        public override string Text => Messages.CmdAddFilterForAttribute;
        public override Image Image => LanviRa.Resources.Icons.Filters.ToBitmap();

        public override void Exec(CommandData cmdData)
        {
            // The null-conditional chain gives null when the element has no parent or grandparent,
            // as well as when no child of type "Filter" exists.
            PatternInstanceElement filtersNode = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(c => c.Type == "Filter");
            // A new filters node is created only in the Prompt/Attributes position that Query
            // accepts.
            if (filtersNode == null && BaseElement.Parent.Type == "Attributes" && BaseElement.Parent.Parent.Type == "Prompt")
            {
                filtersNode = BaseElement.Parent.Parent.Children.AddNewElement("filter");
            }
            if (filtersNode == null)
            {
                return;
            }

            // If the element holds no Attribute, the method stops here, though a filters node
            // created above remains.
            var doMain = BaseElement.Attributes["attribute"] as Jalnora.Genexus.Common.Objects.Attribute;
            if (doMain == null)
            {
                return;
            }

            var newFilter = filtersNode.Children.AddNewElement("filterAttribute");
            newFilter.Attributes["name"] = doMain.Name;
            newFilter.Attributes["basedOn"] = doMain;
            // The hook runs before the allValue and filterType assignments, so those two keys end
            // with the values set below.
            ConfigureFilter(newFilter);
            // A ControlType of 0 marks the filter to include an "all values" option.
            if (((PropertiesObject)doMain).GetPropertyValue<int>("ControlType") == 0)
            {
                newFilter.Attributes["allValue"] = true;
            }

            // Date and datetime attributes get a range filter rather than a single-value one.
            if (doMain.Type == eDBType.DATE || doMain.Type == eDBType.DATETIME)
            {
                newFilter.Attributes["filterType"] = "DateRange";
            }
        }

        /// <summary>
        /// Extension point for subclasses; the base version leaves the new filter unchanged.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement)
        {

        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            if (BaseElement.Parent.Type == "Attributes" &&
              BaseElement.Parent.Parent.Type == "Prompt")
            {
                status.Visible(true);
                // For example, if a Body filter based on this attribute already exists, the
                // command is shown but disabled.
                status.Enable(!FilterExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        protected virtual bool FilterExistsForAttribute()
        {
            PatternInstanceElement filtersNode = BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Filter");

            if (filtersNode != null)
            {
                var attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
                // Only filters displayed in the Body count, and attributes are matched by both
                // entity key Id and Type, so a filter shown elsewhere does not disable the
                // command.
                return filtersNode.SelectElements("//filterAttribute")
                    .Where((PatternInstanceElement f) => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.Body)
                    .Select((PatternInstanceElement f) => f.Attributes["basedOnReference"] as KBObjectReference)
                    .Any((KBObjectReference k) => k != null && k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
            }
            return false;
        }
    }
}
