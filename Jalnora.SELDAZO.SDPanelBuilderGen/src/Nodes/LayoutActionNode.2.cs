/*
 * Represents an action placed into a named slot of a layout definition, and applies that layout to
 * XML. The node stores the slot name and an Include flag, and shows the slot next to its internal
 * name as the caption. When a layout is applied, it finds the slot's definition by name. It then
 * either deletes that slot's XML nodes, or rewrites them as a button or as an image bound to this
 * node's control and event. It also records the definition's control name against this node's
 * control name in a shared map.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Models;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("LayoutActionNode", false, "Action", CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source", InternalNameVisible = true)]
    public class LayoutActionNode : BaseStandaloneAction, IDynamicLayoutContentNode, INodeIsVisibleProperty
    {
        public LayoutActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {            
        }
                
		public override string InternalCaption
		{
            get
			{ 
                // With InternalName "Save" and slot "Primary", the caption becomes "Save
                // (Primary)"; with no slot, it is just "Save".
                if (string.IsNullOrEmpty(LayoutSlotName))
                {
                    return InternalName;
                }
                else
                {
                    return InternalName + " (" + LayoutSlotName + ")";
                }
			}
		}

        /// <summary>
        /// The property grid shows this read-only. Its value must equal the InternalName of a child
        /// of the layout definition, because each layout method looks the slot up that way.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinition, DefaultValue("")]
        public string LayoutSlotName
        {
            get { return base.GetPropertyValue<string>("LayoutSlotName"); }
            set { base.SetPropertyValue("LayoutSlotName", value); }
        }

        [NodePropertyDefinition, DefaultValue(true)]
        public bool Include
        {
            get { return base.GetPropertyValue<bool>("Include"); }
            set { base.SetPropertyValue("Include", value); }
        }
        /// <summary>
        /// Inclusion follows the Include flag alone, whose declared default is true.
        /// </summary>
        public override bool IsIncluded()
        {
            return Include;
        }

        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            // Include is only shown when the layout slot is optional
            if (propertyName == "Include")
            {
                // The slot's definition is found among the parent layout's definition children by
                // name. If none matches, the null result falls through to true, so Include stays
                // visible.
                return ((LayoutDefinitionActionNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional ?? true;
            }

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        #region Layout

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
        {
            // The first definition child whose InternalName equals this node's slot name supplies
            // the XPath and the action type used below.
            var actionDef = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionNode;

            // If the action is optional, and we want to exclude it, then remove it from the layout
            if (actionDef.Optional && !this.Include)
            {
                // Matches are gathered into a list before any are removed, so removal doesn't
                // change the node list while it is still being enumerated.
                List<XmlNode> nodesToDelete = new List<XmlNode>();
                foreach (XmlNode node in xml.SelectNodes(actionDef.ActionXpathSearchExpression))
                {
                    nodesToDelete.Add(node);
                }
                foreach (XmlNode node in nodesToDelete)
                {
                    node.ParentNode.RemoveChild(node);
                }
            }
            else
            {

                // Action types other than Button and Image leave the matched nodes unchanged and
                // don't add them to modifiedNodes.
                switch (actionDef.Type)
                {
                    case ActionTypeEnum.Button:
                        foreach (XmlNode node in xml.SelectNodes(actionDef.ActionXpathSearchExpression))
                        {
                            SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Action"));
                            SDLayoutHelper.SetProperty(node, "onClickEvent", GetEventNameFromId("Event"));
                            SDLayoutHelper.SetProperty(node, "caption", Caption);
                            // A button keeps only a caption. Both image properties are removed so
                            // no template image remains on the control.
                            SDLayoutHelper.RemoveProperty(node, "image");
                            SDLayoutHelper.RemoveProperty(node, "disabledImage");
                            // modifiedNodes builds up across calls, so the caller can collect
                            // every node changed by all actions.
                            modifiedNodes.Add(node);
                        }
                        break;
                    case ActionTypeEnum.Image:
                        foreach (XmlNode node in xml.SelectNodes(actionDef.ActionXpathSearchExpression))
                        {
                            SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Action"));
                            SDLayoutHelper.SetProperty(node, "onClickEvent", GetEventNameFromId("Event"));
                            SDLayoutHelper.SetProperty(node, "image", Image);
                            SDLayoutHelper.SetProperty(node, "disabledImage", DisabledImage);
                            // An image sets the caption to an empty string rather than removing
                            // the property.
                            SDLayoutHelper.SetProperty(node, "caption", String.Empty);
                            modifiedNodes.Add(node);
                        }
                        break;
                }
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
        {
            var actionDef = layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName) as LayoutDefinitionActionNode;
            // The key is the definition's control name and the value is this node's. If two slots
            // produce the same key, the later call overwrites the earlier entry.
            controlNameMap[actionDef.GetControlNameFromId("Action")] = this.GetControlNameFromId("Action");
        }

        internal void InferPropertiesFromLayout(LayoutDefinitionActionNode actionDef)
        {
        }
        #endregion

    }
}
