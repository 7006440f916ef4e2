using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public partial class WebFormNode
    {
        // Returns true if any ControlInfo node anywhere in the node tree is a control with an
        // add-item action: a control type of the add-item list whose add-item value is on, as the
        // control itself reports it (ControlInfoNode.HasAddItemEnabled). A tree with no ControlInfo
        // nodes yields false.
        private bool ContainsSELDAZOControlWithAddItem()
        {
            // The XPath begins with "//", so the search covers every descendant level and not only
            // the direct children. Any stops at the first control that matches.
            return SelectElements<ControlInfoNode>("//ControlInfo").Any(c => c.HasAddItemEnabled());
        }
    }
}
