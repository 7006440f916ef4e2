/*
 * Binds a designer action node to a named slot of a dynamic layout and rewrites the layout so the
 * slot points at this action's control or variable and its event. Each public method finds the
 * layout child whose InternalName equals LayoutSlotName. Type, copied from that child by
 * InferPropertiesFromLayout, then picks either the button path or the variable path.
 * ApplyTransformation edits the layout XML, ApplyTransformationToHtmlForm edits the HTML form, and
 * AddControlsToTransformationMap records layout-to-node name pairs in caller-owned dictionaries.
 * Asking this node for a web form throws instead of producing one.
 */
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using System.Collections.Generic;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Parts;

using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    [NodeDefinition("Action", false, "Action", InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source")]
    public class DynamicLayoutActionNode : BaseStandaloneAction, IDynamicLayoutContentNode, INodeIsVisibleProperty, INodeGetDefaultValue
    {
        public DynamicLayoutActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Control id used for the button case; GetControlName passes the same literal
        /// "ActionControl".
        /// </summary>
        internal static class LayoutControlsId
        {
            public const string Action = "ActionControl";
        }

        /// <summary>
        /// Variable id of the layout's action slot; VariableInternalId and GetVariableNameFromId
        /// calls in this class use the same "Action" string.
        /// </summary>
        internal static class LayoutVariablesId
        {
            public const string Action = "Action";
        }

        public override string InternalCaption
        {
            get
            {
                // With no slot the caption is just the internal name; otherwise, for InternalName
                // "Action1" and slot "Save", it becomes "Action1 (Save)".
                if (string.IsNullOrEmpty(LayoutSlotName)) return InternalName;
                return InternalName + " (" + LayoutSlotName + ")";
            }
        }

        /// <summary>
        /// Read-only in the property grid because InferPropertiesFromLayout copies it from the
        /// layout definition.
        /// </summary>
        [ReadOnly(true)]
        [NodePropertyDefinition]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        [DefaultValue("")]
        [ReadOnly(true)]
        [NodePropertyDefinition]
        public string LayoutSlotName
        {
            get { return GetPropertyValue<string>("LayoutSlotName"); }
            set { SetPropertyValue("LayoutSlotName", value); }
        }

        public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
        {
            // Expects a child whose InternalName equals LayoutSlotName and whose type is
            // LayoutDefinitionActionNode, because the cast and the XPath lookups below rely on it.
            LayoutDefinitionActionNode layoutActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            switch (this.Type)
            {
                // Every button node matched by the slot's XPath gets this node's control name, its
                // "Event" event and its caption.
                case ActionTypeEnum.Button:
                    foreach (XmlNode node in xml.SelectNodes(layoutActionNode.ButtonXpathSearchExpression))
                    {
                        WebLayoutHelper.SetProperty(node, "controlName", this.GetControlName());
                        WebLayoutHelper.SetProperty(node, "onClickEvent", this.GetEventNameFromId("Event"));
                        WebLayoutHelper.SetProperty(node, "caption", this.Caption);
                    }
                    break;

                case ActionTypeEnum.Variable:
                case ActionTypeEnum.Direct:
                // Variable, Direct and any other value share this path, which binds by variable
                // rather than by control.
                default:
                    foreach (XmlNode node in xml.SelectNodes(layoutActionNode.VariableXpathSearchExpression))
                    {
                        // The node must already carry an "attribute" attribute, because the
                        // indexer is used directly. A variable named "MyAct" yields "&MyAct".
                        node.Attributes["attribute"].Value = "&" + GetVariableNameFromId("Action");
                        WebLayoutHelper.SetProperty(node, "onClickEvent", this.GetEventNameFromId("Event"));
                    }
                    break;
            }
        }

        public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
        {
            LayoutDefinitionActionNode layoutActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    // Same rewrite as ApplyTransformation, but uses the HTML-form XPath and that
                    // form's property names.
                    foreach (XmlNode node in htmlForm.SelectNodes(layoutActionNode.ButtonHTMLXpathSearchExpression))
                    {
                        WebLayoutHelper.SetProperty(node, "ControlName", this.GetControlName());
                        WebLayoutHelper.SetProperty(node, "Event", this.GetEventNameFromId("Event"));
                        WebLayoutHelper.SetProperty(node, "CaptionExpression", this.Caption);
                    }
                    break;

                case ActionTypeEnum.Variable:
                case ActionTypeEnum.Direct:
                default:
                    foreach (XmlNode node in htmlForm.SelectNodes(layoutActionNode.VariableHTMLXpathSearchExpression))
                    {
                        // The variable reference goes into the existing "AttID" attribute with the
                        // same "&" prefix as in the layout XML.
                        node.Attributes["AttID"].Value = "&" + GetVariableNameFromId("Action");
                        WebLayoutHelper.SetProperty(node, "eventGX", this.GetEventNameFromId("Event"));
                    }
                    break;
            }
        }

        public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
        {
            LayoutDefinitionActionNode layoutActionNode = (LayoutDefinitionActionNode)layoutNode.Children.FirstOrDefault(n => n.InternalName == this.LayoutSlotName);

            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    // Maps the layout's own control name to this node's name. Dictionary.Add
                    // throws on a duplicate key, so each layout name can be added only once per
                    // map.
                    controlNameMap.Add(layoutActionNode.GetControlNameFromId("Action"), this.GetControlName());
                    break;

                case ActionTypeEnum.Direct:
                case ActionTypeEnum.Variable:
                default:
                    // Both sides carry the "&" prefix, so the keys match variable references as
                    // written in the form, such as "&LayoutVar" mapping to "&MyAct".
                    variableNameMap.Add("&" + layoutActionNode.GetVariableNameFromId(LayoutVariablesId.Action), "&" + GetVariableNameFromId("Action"));
                    break;
            }
        }

        internal void InferPropertiesFromLayout(LayoutDefinitionActionNode actionDef)
        {
            // Only Type is inferred, and it decides the branch taken by every switch in this
            // class.
            this.Type = actionDef.Type;
        }

        /// <summary>
        /// Buttons are named by control id, and everything else by variable reference. For a
        /// variable "MyAct", this returns "&amp;MyAct".
        /// </summary>
        internal override string GetControlName()
        {
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    return GetControlNameFromId("ActionControl");

                case ActionTypeEnum.Direct:
                case ActionTypeEnum.Variable:
                default:
                    return string.Format("&{0}", GetVariableNameFromId("Action"));
            }
        }

        internal override string VariableInternalId
        {
            get { return "Action"; }
        }

        public override string GetWebForm(WebFormPart webFormPart)
        {
            // Layout action nodes only patch an existing layout, so generating a form from them is
            // refused.
            throw new WebPanelDesignerException(Messages.PELRETECLayoutActionNodesDoNotGenerateWebForms);
        }

        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            throw new WebPanelDesignerException(Messages.PELRETECLayoutActionNodesDoNotGenerateWebForms);
        }

        /// <summary>
        /// The position is fixed at None, and the setter discards any assigned value.
        /// </summary>
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get
            {
                return ElementRelativePositionEnum.None;
            }
            set
            {
            }
        }

        /// <summary>
        /// Returns a fixed help page id.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 19952;
        }
    }
}
