/*
 * Supplies source for the layout's declared methods and exposes its event and UI element children.
 * GetMethod returns a placeholder comment for the grid subroutines and for the Start, Refresh and
 * Load events. Grid-only entries return null on other layout types, and unknown ids fall through
 * to the base class. The other members read generated event source from the Events part and find
 * event child nodes by method name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Genexus.Common.Types;
using Artech.GXplorer.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common.Collections;
using LanviRa.Utils.PropertiesDefinition;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.CodeParseHelper;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    public partial class LayoutDefinitionRootNode
    {
        #region Action Methods

        /// <summary>
        /// For the subroutine ids and Load, a non-Grid layout gets null. Start and Refresh get the
        /// placeholder on every layout type; for example, Load on a Grid layout gets the comment
        /// text with the method's MethodType inserted.
        /// </summary>
        public override string GetMethod(MethodDefAttribute method)
        {
            switch (method.InternalId)
            {
                case "UpdatePagingControls":
                case "LoadGridState":
                case "SaveGridState":
                case "SaveGridSettings":
                case "UserPagingFirst":
                case "UserPagingPrevious":
                case "UserPagingNext":
                case "UserPagingLast":
                case "UMultirowItemSelected":
                case "MultirowItemSelectedSubroutine":
                case "SubGridSearch":
                case "DisplaySingleActions":
                case "DisplayMultipleActions":
                case "DisplayPersistentActions":
                case "RefreshGridPanelActions":
                case "HideSingleActions":
                case "HideMultipleActions":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return "// LanviRa Method Stub - Will be replaced with full implementation in the final Web Panel";
                    }
                    return null;
                case "Start":
                case "Refresh":
                    return String.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                case "Load":
                    if (this.LayoutType == DynamicLayoutTypeEnum.Grid)
                    {
                        return String.Format(@"// LanviRa - Code in this {0} will be included in the final Web Panel. You should delete these comments", method.MethodType);
                    }
                    return null;
                default:
                    return base.GetMethod(method);
            }
        }

        /// <summary>
        /// Parses the current Events part source, keeps the events this node generated, and returns
        /// the source of the one whose MethodDef InternalId equals eventId, or null when none
        /// matches.
        /// </summary>
        public string GetStandardEventNameSourceFromId(string eventId)
        {
            var parsedEvents = CodeFragment.GetParsedEventLines(this.FormDesignerPart.KBObject.Parts.Get<EventsPart>().Source);
            var generatedEvents = GetEventsPartGeneratedEvents(parsedEvents);

            var methodDef = generatedEvents.Keys
                .FirstOrDefault(key => key.InternalId == eventId);

            if (methodDef != null)
            {
                return generatedEvents[methodDef].Source;
            }

            return null;
        }

        /// <summary>
        /// Returns null for every method, whatever the definition passed.
        /// </summary>
        public string GetMethodParameters(MethodDefAttribute method)
        {
            return null;
        }

        /// <summary>
        /// Returns false for every method definition.
        /// </summary>
        public bool KeepUserParameters(MethodDefAttribute methodDef)
        {
            return false;
        }
        #endregion Action Methods

        /// <summary>
        /// One entry per UI element child, taken from its InternalName, in child order.
        /// </summary>
        public override List<string> GetCustomizableContentFields()
        {
            List<string> fields = new List<string>();
            foreach (BaseDesignerNode node in GetChildByType<LayoutDefinitionUIElementsNode>().Children)
            {
                fields.Add(node.InternalName);
            }
            return fields;
        }

        /// <summary>
        /// Takes the first event child whose MethodName matches; returns null when none does,
        /// because the as cast of a missing match is null.
        /// </summary>
        internal LayoutDefinitionEventNode GetLayoutDefinitionEventNode(string methodName)
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            return eventsNode.Children.FirstOrDefault(n => n is LayoutDefinitionEventNode && ((LayoutDefinitionEventNode)n).MethodName == methodName) as LayoutDefinitionEventNode;
        }

        /// <summary>
        /// Yields an empty sequence when there is no events child, and skips children that are not
        /// event nodes.
        /// </summary>
        public IEnumerable<LayoutDefinitionEventNode> GetLayoutDefinitionEventNodes()
        {
            LayoutDefinitionEventsNode eventsNode = GetChildByType<LayoutDefinitionEventsNode>();
            if (eventsNode == null)
            {
                return Enumerable.Empty<LayoutDefinitionEventNode>();
            }

            return eventsNode.Children.Where(n => n is LayoutDefinitionEventNode).Select(n => n as LayoutDefinitionEventNode);
        }
    }
}
