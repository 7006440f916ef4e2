/*
 * Offers an editor command that adds a simple order on an attribute in a WorkWith or SubWorkWith
 * attribute list. Query decides whether the command is visible and enabled from the element's
 * position and from whether an order for the same attribute reference already exists. Exec finds
 * or creates the orders section beside the attribute list and appends a simpleOrder holding the
 * attribute's value.
 */
using System;
using System.Linq;
using Artech.Packages.Patterns.Custom;
using Artech.Common.Framework.Commands;
using GarmeLin.GarroTix.Resources;
using GarmeLin.GarroTix;
using Artech.Packages.Patterns.Objects;
using Artech.Packages.Patterns;
using Artech.Common.Diagnostics;
using Artech.Packages.Patterns.Objects.Conditions;
using Artech.Packages.Patterns.ExpressionEvaluation;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common;
using Artech.Common.Caching;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;
using System.ComponentModel;
using Artech.Common.Helpers.Types;

using LanviRa.Resources;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddOrderForAttribute : PatternEditorCommand
	{
        public override string Text
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GarmeLin.GarroTix.Resources.Messages.CmdAddOrderForAttribute; }
        }

        public override System.Drawing.Image Image
        {
            // A new bitmap is produced from the icon on each read.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return LanviRa.Resources.Icons.Orders.ToBitmap(); }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
	    {
            // The orders section is looked up among the siblings of the attribute's parent
            // collection.
            PatternInstanceElement ordersElements = this.BaseElement.Parent.Parent.Children
                .FirstOrDefault(c => c.Type == "Orders");

            // A missing section is created only in the same WorkWith or SubWorkWith position that
            // Query requires; anywhere else, Exec adds nothing when no Orders child exists.
            if (ordersElements == null && this.BaseElement.Parent.Type == "Attributes"
                && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                ordersElements = (PatternInstanceElement)this.BaseElement.Parent.Parent.Children.AddNewElement("orders");
            }

            if (ordersElements != null)
            {
                // The new order copies the element's attribute value, not its attributeReference,
                // which is what OrderExistsForAttribute compares.
                PatternInstanceElement orderElement = ordersElements.Children.AddNewElement("simpleOrder");
                orderElement.Attributes["attribute"] = this.BaseElement.Attributes["attribute"];
            }
        }

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
        {
            // The base status is set first and is then overridden by the visibility and enablement
            // below.
            base.Query(cmdData, status);
            if (this.BaseElement.Parent.Type == "Attributes"
                && (this.BaseElement.Parent.Parent.Type == "WorkWith" || this.BaseElement.Parent.Parent.Type == "SubWorkWith"))
            {
                status.Visible(true);
                // The command stays visible but disabled once an order for this attribute exists.
                status.Enable(!OrderExistsForAttribute());
            }
            else
            {
                status.Visible(false);
                status.Enable(false);
            }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private bool OrderExistsForAttribute()
	    {
            var ordersElements = this.BaseElement.Parent.Parent.Children
                .FirstOrDefault(c => c.Type == "Orders");

            // Returns false when there is no Orders section; otherwise true if any SimpleOrder
            // child has an attributeReference equal, under KBObjectReference's == operator, to
            // this element's.
            return ordersElements != null && ordersElements.Children.Any(f => f.Type == "SimpleOrder"
                && (f.Attributes["attributeReference"] as KBObjectReference) == (this.BaseElement.Attributes["attributeReference"] as KBObjectReference));
        }
	}
}
