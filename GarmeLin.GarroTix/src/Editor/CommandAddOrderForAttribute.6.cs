/*
 * Adds a simple order on the selected attribute to the Orders node of its enclosing WorkWith or
 * SubWorkWith element. Query shows the command only for elements inside an Attributes node under
 * one of those two parents, and enables it only when OrderExistsForAttribute finds no matching
 * SimpleOrder. Exec looks up the Orders child of the grandparent, creates an "orders" child when
 * none exists under the same conditions, then appends a "simpleOrder" child that copies the
 * attribute.
 */
using System;
using System.Linq;
using System.Drawing;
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

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddOrderForAttribute : PatternEditorCommand
    {
        //========================================================================

        public override string Text
        {
            get
            {
                return Patterns.GarroTix.Resources.Messages.CmdAddOrderForAttribute;
            }
        }

        //========================================================================        

        public override Image Image
        {
            get
            {
                return LanviRa.Resources.Icons.Orders.ToBitmap();
            }
        }

        //======================================================================== 

        public override void Exec(CommandData cmdData)
        {
            PatternInstanceElement orders = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

            // An orders element is created only where Query would show the command; elsewhere a
            // missing Orders child leaves Exec doing nothing.
            if (null == orders && this.BaseElement.Parent.Type == "Attributes")
            {
                if (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith")
                {
                    orders = this.BaseElement.Parent.Parent.Children.AddNewElement("orders");
                }
            }

            if (null != orders)
            {
                // The variable is reused to hold the new simpleOrder element, so the assignment
                // below targets the order rather than its container.
                orders = orders.Children.AddNewElement("simpleOrder");

                orders.Attributes["attribute"] = this.BaseElement.Attributes["attribute"];
            }
        }

        //========================================================================

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base status is set first, then visibility and enabled state are overridden
            // below.
            base.Query(cmdData, status);

            if (this.BaseElement.Parent.Type == "Attributes" &&
                (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                status.Visible(true);
                // For example, an attribute already ordered stays visible but greyed out.
                status.Enable(!OrderExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
        }

        //========================================================================

        private bool OrderExistsForAttribute()
        {
            PatternInstanceElement orders = this.BaseElement.Parent.Parent.Children.FirstOrDefault(c => c.Type == "Orders");

            if (null != orders)
            {
                // Children are matched on type "SimpleOrder" and on attributeReference values
                // compared with the == operator of KBObjectReference; with no Orders child the
                // method returns false.
                return orders.Children.Any(f => f.Type == "SimpleOrder" &&
                    (f.Attributes["attributeReference"] as KBObjectReference) == (this.BaseElement.Attributes["attributeReference"] as KBObjectReference));
            }
            else 
                return false;
        }

        //========================================================================
    }
}
