/*
 * Represents an action placed into a named slot of a dynamic layout, and rewrites layout XML, HTML
 * form nodes and rename maps so that the slot's button or variable points at this node's control,
 * event and variable. Each transformation method finds the layout's action definition whose
 * InternalName equals LayoutSlotName, then branches on Type: Button edits button nodes, and every
 * other type edits variable nodes. InferPropertiesFromLayout copies Type from a layout definition,
 * which decides those branches. Web form generation is refused with an exception.
 */
using System;
using Jalnora.Common.Helpers.Strings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Utils;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Parts;
using LanviRa.Resources;
using System.ComponentModel;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "Action", CaptionProperties = "LayoutSlotName:InternalName", ImageProperties = "Source", InternalNameVisible = true)]
	public class DynamicLayoutActionNode : BaseStandaloneAction, IDynamicLayoutContentNode, INodeIsVisibleProperty, INodeGetDefaultValue
	{
		[NodePropertyDefinition]
		[ReadOnly(true)]
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue("LayoutSlotName", value); }
		}

		/// <summary>
		/// For example, InternalName "Save" with slot "Footer" gives "Save (Footer)"; a null or
		/// empty slot gives just InternalName.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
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

		public DynamicLayoutActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// LayoutSlotName must name a LayoutDefinitionActionNode child of layoutNode, because
			// actionDef is dereferenced below without a null check.
			LayoutDefinitionActionNode actionDef = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName ==LayoutSlotName) as LayoutDefinitionActionNode;
			switch (Type)
			{
				case ActionTypeEnum.Button:
					// Each matched button node gets this node's control name, click event and
					// caption.
					foreach (XmlNode item in xml.SelectNodes(actionDef.ButtonXpathSearchExpression))
					{
						item.SetProperty("controlName", ControlName);
						item.SetProperty("onClickEvent", GetEventNameFromId("Event"));
						item.SetProperty("caption", Caption);
					}
					break;
				default:
					foreach (XmlNode item2 in xml.SelectNodes(actionDef.VariableXpathSearchExpression))
					{
						// The "&" prefix marks a variable reference; every matched node must
						// already carry an "attribute" attribute, or the indexer returns null.
						item2.Attributes["attribute"].Value = "&" + GetVariableNameFromId("Action");
						item2.SetProperty("onClickEvent", GetEventNameFromId("Event"));
					}
					break;
			}
		}

		/// <summary>
		/// Same lookup and branching as ApplyTransformation, but uses the HTML XPath expressions
		/// and the HTML property names ControlName, Event, CaptionExpression, AttID and eventGX.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionActionNode actionDef = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName == LayoutSlotName) as LayoutDefinitionActionNode;
			switch (Type)
			{
				case ActionTypeEnum.Button:
					foreach (XmlNode item in htmlForm.SelectNodes(actionDef.ButtonHTMLXpathSearchExpression))
					{
						item.SetProperty("ControlName", ControlName);
						item.SetProperty("Event", GetEventNameFromId("Event"));
						item.SetProperty("CaptionExpression", Caption);
					}
					break;
				default:
					foreach (XmlNode item2 in htmlForm.SelectNodes(actionDef.VariableHTMLXpathSearchExpression))
					{
						item2.Attributes["AttID"].Value = "&" + GetVariableNameFromId("Action");
						item2.SetProperty("eventGX", GetEventNameFromId("Event"));
					}
					break;
			}
		}

		/// <summary>
		/// Records renames from the layout's names to this node's names; varAsControlNameMap is not
		/// touched here.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionActionNode actionDef = layoutNode.Children.FirstOrDefault(n => ((BaseDesignerNode)n).InternalName ==LayoutSlotName) as LayoutDefinitionActionNode;
			switch (Type)
			{
				case ActionTypeEnum.Button:
					// Dictionary.Add throws on a duplicate key, so two action nodes that yield the
					// same layout control or variable name cannot both be added to one map.
					controlNameMap.Add(actionDef.GetControlNameFromId("Action"), ControlName);
					break;
				default:
					variableNameMap.Add(("&" + actionDef.GetVariableNameFromId("Action")), ("&" + base.GetVariableNameFromId("Action")));
					break;
			}
		}

		internal override string ControlName
		{
			get
			{
				// A Button uses the "ActionControl" control name; other types use "&" plus the
				// variable name, the same form written into the XML attributes.
				return Type == ActionTypeEnum.Button ? GetControlNameFromId("ActionControl") : string.Format("&{0}", this.GetVariableNameFromId("Action"));
			}
		}

		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		public override string GetWebForm(WebFormPart webFormPart)
		{
			throw new WebPanelDesignerException(Messages.PELRETECLayoutActionNodesDoNotGenerateWebForms);
		}

		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			throw new WebPanelDesignerException(Messages.PELRETECLayoutActionNodesDoNotGenerateWebForms);
		}

		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get
			{
				return ElementRelativePositionEnum.Default;
			}
			// Assignments are ignored, so the position always reads as Default.
			set
			{
			}
		}

		internal void InferPropertiesFromLayout(LayoutDefinitionActionNode actionDef)
		{
			// Type picks the branch in all three transformation methods, so this copy decides
			// which XPath expressions and which map they use.
			this.Type = actionDef.Type;
		}
		public override int GetHelpPageId()
		{
			return 19952;
		}
	}
}
