/*
 * Represents an image control in a designer tree, renders it to web form markup, supplies default
 * property values and rewrites layout XML. Image, AlternateText, Class and LayoutSlotName are read
 * and written through the base class's property storage. When the node's parent is a
 * LayoutContentNode and LayoutSlotName is set, defaults and transformations use the
 * LayoutDefinitionImageNode whose InternalName equals that slot name. Otherwise AlternateText
 * defaults to InternalName with spaces inserted. The transformation methods write this node's
 * control name and image key into the XML nodes selected by that layout definition's XPath
 * expressions.
 */
using Jalnora.Architecture.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Properties;
using System.Text.RegularExpressions;
using Jalnora.Genexus.Common.Resolvers;
using System.Linq;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("Image", ControlType_Enum.NotChild, ControlVisibilityType_Enum.AlwaysVisible, "{InternalName}", false)]
	[NodeDefinition("Image", false
		, "LanviRa.Resources.Icons, Image"
		, typeof(LanviRa.Resources.Icons)
		, InternalNameVisible = true
		, InternalNameDescription = "ControlName"
		, CaptionProperties = "InternalName")]
	public class ImageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IDynamicLayoutContentNode
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption { get { return !string.IsNullOrEmpty(this.InternalName) ? this.InternalName : base.InternalCaption; } }

		public string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			// The "alt" entry is added even when AlternateText is null, whereas GetAbstractWebForm
			// leaves it out in that case.
			attributes.Add("alt", this.AlternateText);
			// A null Class becomes an empty string, so the class argument is never null.
			return WebForm.Image(this.GetControlNameFromId("Image"), this.Class != null ? this.Class.ToString() : "", this.Image.EntityKey.ToString(), "", "", attributes);
		}

		public string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			if (this.AlternateText != null)
				attributes.Add("alt", this.AlternateText);
			return WebLayoutHelper.Image(this.GetControlNameFromId("Image"), this.Class != null ? this.Class.ToString() : "", this.Image.EntityKey.ToString(), attributes);
		}

		[BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
		[ NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}

		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[NodePropertyDefinition()]
		[DefaultValue("")]
		[Description("Class")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition()]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get { return base.GetPropertyValue<string>("LayoutSlotName"); }
			set { base.SetPropertyValue("LayoutSlotName", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			// Image takes a default only inside a layout slot, and the value is the matching slot
			// definition's DefaultImage.
			if (propertyName == "Image" && ((this.Parent as LayoutContentNode) != null) && (!string.IsNullOrEmpty(this.LayoutSlotName)))
			{
				value = GetLayoutDefinition().DefaultImage;
			}
			
			// This condition and the next one are exact complements, so exactly one of them sets
			// the AlternateText default.
			if (propertyName == "AlternateText" && ((this.Parent as LayoutContentNode) != null) && (!string.IsNullOrEmpty(this.LayoutSlotName)))
			{
				value = GetLayoutDefinition().DefaultAlternateText;
			}
			
			if (propertyName == "AlternateText" && (((this.Parent as LayoutContentNode) == null) || (string.IsNullOrEmpty(this.LayoutSlotName))))
			{
				// Inserts a space wherever a lowercase letter is followed by an uppercase letter.
				// For example, "CustomerPhoto" becomes "Customer Photo", and "myXMLImage" becomes
				// "my XMLImage" because uppercase runs are not split.
				value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			}
			
			// Any other property name leaves value null, so the method reports false and no
			// default is applied.
			return (value != null);
		}
		
		private LayoutDefinitionImageNode GetLayoutDefinition()
		{
			// The ?. operator passes null when the parent is not a LayoutContentNode.
			return GetLayoutDefinition((this.Parent as LayoutContentNode)?.GetLayoutDefinitionUIElements());
		}
		
		private LayoutDefinitionImageNode GetLayoutDefinition(LayoutDefinitionUIElementsNode content)
		{
			// Returns the first child that is an image definition with the same InternalName as
			// this node's LayoutSlotName. The result is null when content or its Children is null,
			// or when no child matches.
			return content?.Children?.FirstOrDefault(c => c is LayoutDefinitionImageNode && (c as LayoutDefinitionImageNode).InternalName == this.LayoutSlotName) as LayoutDefinitionImageNode;
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			// Every node matched by the layout's XPath receives the same controlName and image
			// key.
			foreach (XmlNode xmlNode in xml.SelectNodes(layoutDefinition.ImageXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(xmlNode, "controlName", this.GetControlNameFromId("Image"));
				WebLayoutHelper.SetProperty(xmlNode, "image", this.Image.KeyString);
			}
		}
		
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			// Uses the HTML-specific XPath and writes the id and imagereference attributes instead
			// of controlName and image.
			foreach (XmlNode xmlNode in htmlForm.SelectNodes(layoutDefinition.ImageHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(xmlNode, "id", this.GetControlNameFromId("Image"));
				WebLayoutHelper.SetProperty(xmlNode, "imagereference", this.Image.KeyString);
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			// Maps the slot definition's control name to this node's control name. The indexer
			// overwrites an existing entry with the same key rather than failing.
			controlNameMap[layoutDefinition.GetControlNameFromId("Image")] = this.GetControlNameFromId("Image");
		}

		public override int GetHelpPageId()
		{
			return 20184;
		}
	}
}
