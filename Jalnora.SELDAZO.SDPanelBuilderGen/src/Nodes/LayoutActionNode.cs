/*
 * An action node bound to a named slot of a layout definition. Each transformation step looks up
 * the LayoutDefinitionActionNode whose InternalName equals LayoutSlotName. Where that slot is
 * optional and the action is excluded, the XML elements matched by the slot's XPath are removed.
 * Otherwise those elements are rewritten as a text button or an image button. The node also
 * registers the definition's control name against its own name, so the caller can rename controls.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Xml;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("LayoutActionNode", false, "Action", InternalNameVisible = true, CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source")]
	public class LayoutActionNode : BaseStandaloneAction, IDynamicLayoutContentNode, INodeIsVisibleProperty
	{
		#region PROPERTIES

		/// <summary>
		/// Marked read-only for the designer; its value is the key that matches this node to a slot
		/// by InternalName.
		/// </summary>
		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>(nameof(LayoutSlotName)); }
			set { SetPropertyValue(nameof(LayoutSlotName), value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Include
		{
			get { return GetPropertyValue<bool>(nameof(Include)); }
			set { SetPropertyValue(nameof(Include), value); }
		}

		/// <summary>
		/// Inclusion depends only on the Include flag.
		/// </summary>
		public override bool IsIncluded()
		{
			return Include;
		}

		#endregion

		public LayoutActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		#region Internal Captions
		/// <summary>
		/// For example, InternalName "Save" with slot "Primary" gives "Save (Primary)"; an empty
		/// slot gives just "Save".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(LayoutSlotName))
					return base.InternalName;
				else
					return base.InternalName + " (" + LayoutSlotName + ")";
			}
		}
		#endregion

		#region IIsVisibleProperty implementation

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == nameof(Include))
			{
				// Include is shown only for optional slots; when no slot matches, the lookup
				// yields null and the property stays visible.
				bool? isOptional = ((LayoutDefinitionActionNode)(Parent as LayoutContentNode).GetLayoutDefinitionUIElements().Children.FirstOrDefault(n => n.InternalName == LayoutSlotName))?.Optional;
				return isOptional ?? true;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		#endregion

		#region IDynamicLayoutContentNode implementation

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode, List<XmlNode> modifiedNodes, XmlNode layoutRoot, LayoutSize s)
		{
			// The first child whose InternalName equals LayoutSlotName is taken as this node's
			// slot.
			LayoutDefinitionActionNode layoutDefActionNode =
				(LayoutDefinitionActionNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));

			// Removal needs both conditions, so a non-optional slot is always rewritten even when
			// Include is false.
			if (layoutDefActionNode.Optional && !Include)
			{
				// Matches are collected first so that removing nodes does not alter the node list
				// while it is being enumerated.
				List<XmlNode> nodesToRemove = new List<XmlNode>();

				foreach (XmlNode actionNode in xml.SelectNodes(layoutDefActionNode.ActionXpathSearchExpression))
				{
					nodesToRemove.Add(actionNode);
				}

				foreach (XmlNode nodeToRemove in nodesToRemove)
				{
					nodeToRemove.ParentNode.RemoveChild(nodeToRemove);
				}
			}
			else
			{
				// Action types other than Button and Image leave the XML unchanged and add nothing
				// to modifiedNodes.
				switch (layoutDefActionNode.Type)
				{
					case ActionTypeEnum.Button:
						foreach (XmlNode actionNode in xml.SelectNodes(layoutDefActionNode.ActionXpathSearchExpression))
						{
							SDLayoutHelper.SetProperty(actionNode, "controlName", GetControlNameFromId("Action"));
							SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("Event"));
							SDLayoutHelper.SetProperty(actionNode, "caption", Caption);
							// The image properties are removed so the slot renders as a
							// caption-only button.
							SDLayoutHelper.RemoveProperty(actionNode, "image");
							SDLayoutHelper.RemoveProperty(actionNode, "disabledImage");

							// modifiedNodes tells the caller which elements this node has
							// rewritten.
							modifiedNodes.Add(actionNode);
						}

						break;
					case ActionTypeEnum.Image:
						foreach (XmlNode actionNode in xml.SelectNodes(layoutDefActionNode.ActionXpathSearchExpression))
						{
							SDLayoutHelper.SetProperty(actionNode, "controlName", GetControlNameFromId("Action"));
							SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("Event"));
							SDLayoutHelper.SetProperty(actionNode, "image", Image);
							SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
							// The caption is cleared so the slot renders as an image-only button.
							SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);

							modifiedNodes.Add(actionNode);
						}

						break;
				}
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap)
		{
			LayoutDefinitionActionNode layoutDefActionNode =
				(LayoutDefinitionActionNode)(layoutNode.Children.FirstOrDefault(n => n.InternalName == LayoutSlotName));
			// The definition's control name is mapped to this node's control name; an existing
			// entry under the same key is overwritten.
			controlNameMap[layoutDefActionNode.GetControlNameFromId("Action")] = GetControlNameFromId("Action");
		}

		#endregion

		internal void InferPropertiesFromLayout(LayoutDefinitionActionNode actionDef)
		{
		}
	}
}
