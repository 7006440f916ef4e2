/*
 * Editor command that adds a simple order on the selected attribute of a WorkWith or SubWorkWith
 * attribute list. Query shows the command only for elements whose parent is "Attributes" under one
 * of those nodes. It enables the command only while no matching SimpleOrder exists. Exec then
 * takes the "Orders" sibling container, creating an "orders" element when it is missing, and
 * appends a "simpleOrder" that copies the element's "attribute" value.
 */
using System;
using System.Linq;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers.Patterns;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Selection;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Error;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Custom.Actions;
using Artech.Packages.Patterns.UI;
using Artech.Packages.Common;
using Artech.Packages.Common.Utils;
using Artech.Packages.Common.UI;
using Artech.Packages.Common.UI.Presenters;
using Artech.Architecture.Common.Objects;

using Jalnora.SELDAZO.Common;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	internal class CommandAddOrderForAttribute : PatternEditorCommand
	{
        #region PatternEditorCommand

        public override string Text
        {
            get { return Messages.CmdAddOrderForAttribute; }
        }

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement elForOrderAttribute=null;
            // The existing container is looked up by type among the grandparent's children, the
            // same place OrderExistsForAttribute checks.
            elForOrderAttribute = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
            // A container is created only under the parent and grandparent shape that Query
            // requires. Elsewhere, with no Orders node, Exec changes nothing.
            if (elForOrderAttribute == null && this.BaseElement.Parent.Type == "Attributes"
                && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                elForOrderAttribute = this.BaseElement.Parent.Parent.Children.AddNewElement("orders");
            }
            if (elForOrderAttribute != null)
            {
                elForOrderAttribute.Children.AddNewElement("simpleOrder").Attributes["attribute"] = this.BaseElement.Attributes["attribute"];
            }
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            base.Query(cmdData, status);
            if (this.BaseElement.Parent.Type == "Attributes"
                && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                status.Visible(true);
                // The command stays visible but is disabled once the order exists, which keeps a
                // second identical order from being added.
                status.Enable(!OrderExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }


        private bool OrderExistsForAttribute()
        {
            PatternInstanceElement orderel = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");
            if (orderel != null)
            {
                // Matches SimpleOrder children whose attributeReference equals the selected
                // element's through the == operator on KBObjectReference. It does not compare
                // EntityKey id and type explicitly, as the column filter check does.
                return orderel.Children.Any(f => f.Type == "SimpleOrder" && (f.Attributes["attributeReference"] as KBObjectReference == this.BaseElement.Attributes["attributeReference"] as KBObjectReference));
            }
            return false;
        }
        #endregion


    }
}
