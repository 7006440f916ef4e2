/*
 * Defines a designer node for an image control that either stands alone or fills a named image
 * slot of a layout definition when its parent is a LayoutContentNode. Image, AlternateText, Class
 * and LayoutSlotName are stored in the node's property bag. GetDefaultValue takes the Image and
 * AlternateText defaults from the matching slot definition when a slot is set. Otherwise it offers
 * no Image default and derives AlternateText from the internal name. The slot definition is found
 * by matching LayoutSlotName against the InternalName of LayoutDefinitionImageNode children. The
 * transformation methods use that definition to write this node's control name and image key into
 * layout XML and into the control name map.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using System.ComponentModel;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Represents Image Node
	/// </summary>
	[NodeDefinition("Image", false, "LanviRa.Resources.Icons, Image", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Image", ControlType_Enum.Input, ControlVisibilityType_Enum.Full, "{InternalName}", false)]
	public class ImageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Gets the internal caption.
		/// </summary>
		/// <value>
		/// The internal caption.
		/// </value>
		public override string InternalCaption
		{
			get
			{
				// A non-empty internal name is used as the caption; otherwise the base caption
				// applies.
				if (!string.IsNullOrEmpty(this.InternalName)) { return this.InternalName; }
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Gets the web form.
		/// </summary>
		/// <param name="webFormPart">The web form part.</param>
		/// <returns></returns>
		public string GetWebForm(WebFormPart webFormPart)
		{
			// The alt entry is added even when AlternateText is null, unlike GetAbstractWebForm;
			// Class falls back to an empty string, while Image is dereferenced directly, so it has
			// to be set, as its NotNull definition requires.
			Dictionary<string, object> properties = new Dictionary<string, object>();

			properties.Add("alt", this.AlternateText);

		    return WebForm.Image(GetControlNameFromId("Image"), Class != null ? Class.ToString() : "", Image.EntityKey.ToString(), "", "", properties);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> properties = new Dictionary<string, object>();

			// The alt entry is only added when AlternateText is not null, so an unset value leaves
			// the attribute out entirely.
			if (AlternateText != null)
			{
				properties.Add("alt", this.AlternateText);
			}
			return WebLayoutHelper.Image(GetControlNameFromId("Image"), Class != null ? Class.ToString() : "", Image.EntityKey.ToString(), properties);
		}

		/// <summary>
		/// The image
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			// The reference's EntityKey feeds both form generators, while its KeyString is what
			// the layout transformations write into XML.
			get { return this.GetPropertyValue<KBObjectReference>("Image"); }
			set { this.SetPropertyValue<KBObjectReference>("Image", value); }
		}

		/// <summary>
		/// Alternate text
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public string AlternateText
		{
			get { return this.GetPropertyValue<string>("AlternateText"); }
			set { this.SetPropertyValue<string>("AlternateText", value); }
		}

		/// <summary>
		/// Class
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition()]
		[BaseClassType(BaseClassTypesEnum.WWPBaseObjectsExtended)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue<ClassType>("Class", value); }
		}

		/// <summary>
		/// Layout Slot Name
		/// </summary>
		[DefaultValue("")]
		[NodePropertyDefinition()]
        [ReadOnly(true)]
		public string LayoutSlotName
		{
			// Read-only in the designer; it names the slot in the parent's layout definition and
			// decides both which defaults GetDefaultValue offers and which definition
			// GetLayoutDefinition finds.
			get { return this.GetPropertyValue<string>("LayoutSlotName"); }
			set { this.SetPropertyValue<string>("LayoutSlotName", value); }
		}

		public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			// Only Image and AlternateText get defaults; the method returns true only when a
			// non-null value was produced, so every other property name yields false.
			switch (propertyName)
			{
				case "Image":
					// The slot's DefaultImage is used only when the node sits in a layout content
					// node and has a slot name; in every other case no default image is offered.
					if ((this.Parent is LayoutContentNode) && !string.IsNullOrEmpty(this.LayoutSlotName))
					{
						value = GetLayoutDefinition().DefaultImage;
					}
					else
					{
						value = null;
					}
					break;

				case "AlternateText":
					if (!(this.Parent is LayoutContentNode) || string.IsNullOrEmpty(this.LayoutSlotName))
					{
						// The internal name read from the supplied property bag gets a space at
						// each lowercase-to-uppercase boundary, for example "ProductPhoto" becomes
						// "Product Photo", while "HTMLImage" stays unchanged because no lowercase
						// letter precedes an uppercase one.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = this.GetLayoutDefinition().DefaultAlternateText;
					}
					break;

				default:
					value = null;
					break;
			}

			return (value != null);
		}

		private LayoutDefinitionImageNode GetLayoutDefinition()
		{
			// When the parent is not a LayoutContentNode the null-conditional call yields null,
			// which the overload turns into a null result.
			return GetLayoutDefinition((Parent as LayoutContentNode)?.GetLayoutDefinitionUIElements());
		}

		private LayoutDefinitionImageNode GetLayoutDefinition(LayoutDefinitionUIElementsNode content)
		{
			// Returns the first LayoutDefinitionImageNode child whose InternalName equals
			// LayoutSlotName, or null when the content, its children or a match is absent.
			return (content?.Children?.FirstOrDefault(c => (c is LayoutDefinitionImageNode) && (c as LayoutDefinitionImageNode).InternalName == LayoutSlotName)) as LayoutDefinitionImageNode;
		}

		/// <summary>
		/// Apply xslt transformation
		/// </summary>
		/// <param name="xml"></param>
        /// <param name="layoutNode"></param>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			// Every node selected by the slot's xpath expression receives this node's control name
			// and image key, so one slot definition can update several places in the layout XML.
			LayoutDefinitionImageNode imageNode = GetLayoutDefinition(layoutNode);

			foreach (XmlNode node in xml.SelectNodes(imageNode.ImageXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Image"));
				WebLayoutHelper.SetProperty(node, "image", Image.KeyString);
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode imageNode = GetLayoutDefinition(layoutNode);

			// Mirrors ApplyTransformation for the HTML form, using the slot's HTML xpath and the
			// id and imagereference property names instead.
			foreach (XmlNode node in htmlForm.SelectNodes(imageNode.ImageHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("Image"));
				WebLayoutHelper.SetProperty(node, "imagereference", Image.KeyString);
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionImageNode imageNode = this.GetLayoutDefinition(layoutNode);
			// Maps the slot definition's own control name to this node's control name, overwriting
			// any earlier entry for that key; the variable maps are left untouched.
			controlNameMap[imageNode.GetControlNameFromId("Image")] = GetControlNameFromId("Image");
		}

        public override int GetHelpPageId()
        {
            // Fixed help page identifier returned for this node type.
            return 20184;
        }
	}
}
