/*
 * Adds a filter attribute for an attribute element that sits under the Attributes node of a
 * WorkWith or SubWorkWith element. Query shows the command only in that position and disables it
 * when a grid-row filter on the same attribute already exists. Exec finds or creates the sibling
 * Filter element and appends a filterAttribute based on the attribute. It then calls the
 * ConfigureFilter hook and sets defaults from the attribute's control type and data type.
 */
#region

using System.Drawing;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using LanviRa.Resources;
#endregion

namespace GarmeLin.GarroTix.Editor
{
    class CommandAddFilterForAttribute : PatternEditorCommand
    {
        #region Properties

        /// <summary>
        ///     Gets the text of the command.
        /// </summary>
        public override string Text
        {
            get { return Messages.CmdAddFilterForAttribute; }
        }

        /// <summary>
        ///     Gets the image of the command.
        /// </summary>
        public override Image Image => Icons.Filters.ToBitmap();

        #endregion Properties

        #region Public methods

        /// <summary>
        ///     Executes the command.
        /// </summary>
        /// <param name="cmdData">The command data.</param>
        public override void Exec(CommandData cmdData)
        {
            // The null-conditional chain gives null instead of throwing when a parent or child
            // collection is missing.
            var filterAttPInst = BaseElement.Parent?.Parent?.Children?.FirstOrDefault(f => f.Type == "Filter");
            // A Filter node is created only when the element is in the expected WorkWith or
            // SubWorkWith position; elsewhere Exec does nothing.
            if (filterAttPInst == null && BaseElement.Parent.Type == "Attributes" &&
                (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
                filterAttPInst = (PatternInstanceElement)BaseElement.Parent.Parent.Children.AddNewElement("filter");
            if (filterAttPInst != null)
            {
                // When the value is not an Attribute, nothing is appended, and a Filter node
                // created above stays without children.
                var attribute = BaseElement.Attributes["attribute"] as Attribute;
                if (attribute != null)
                {
                    var filterAttElement = (PatternInstanceElement)filterAttPInst.Children.AddNewElement("filterAttribute");
                    filterAttElement.Attributes["name"] = attribute.Name;
                    filterAttElement.Attributes["basedOn"] = attribute;
                    // The hook runs before the defaults below, so allValue or filterType set here
                    // can be overwritten by them.
                    ConfigureFilter(filterAttElement);
                    // Only a ControlType of 0 sets allValue; other values leave it unset.
                    if (attribute.GetPropertyValue<int>("ControlType") == 0)
                        filterAttElement.Attributes["allValue"] = true;
                    // Date and DateTime attributes get a date-range filter.
                    if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                        filterAttElement.Attributes["filterType"] = "DateRange";
                }
            }
        }
        #endregion

        /// <summary>
        /// Empty here; subclasses receive the element after its name and basedOn are set.
        /// </summary>
        protected virtual void ConfigureFilter(PatternInstanceElement filterAttElement) { }

        /// <summary>
        ///     Queries the status of the command.
        /// </summary>
        /// <param name="cmdData">The command data.</param>
        /// <param name="status">The command status.</param>
        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            if (BaseElement.Parent.Type == "Attributes" &&
                (BaseElement.Parent.Parent.Type == "WorkWith" || BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                status.Visible(true);
                // Disabling when a matching filter exists keeps the same attribute from being
                // added twice.
                status.Enable(!this.FilterExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        /// <summary>
        /// Returns false without a Filter node. Otherwise it matches filterAttributes shown in
        /// GridRow whose basedOnReference equals this element's attributeReference by both entity
        /// Id and Type. A filter displayed elsewhere leaves the command enabled.
        /// </summary>
        protected virtual bool FilterExistsForAttribute()
        {
            var filter = this.BaseElement.Parent.Parent.Children.FirstOrDefault(f => f.Type == "Filter");
            if (filter == null)
                return false;
            KBObjectReference attKey = BaseElement.Attributes["attributeReference"] as KBObjectReference;
            return filter.SelectElements("//filterAttribute").Where(f => f.Attributes.GetPropertyValue<FilterDisplayIn_Enum>("displayIn") == FilterDisplayIn_Enum.GridRow).Select(f => f.Attributes["basedOnReference"] as KBObjectReference).Any(k => k.EntityKey.Id == attKey.EntityKey.Id && k.EntityKey.Type == attKey.EntityKey.Type);
        }
    }
}
