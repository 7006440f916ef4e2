/*
 * Describes an image control for the web panel designer, renders it as plain or abstract markup,
 * and binds it to a named image slot of a layout. When the parent is a LayoutContentNode and
 * LayoutSlotName is set, the defaults for Image and AlternateText come from the matching
 * LayoutDefinitionImageNode. The transformation methods find that same slot definition, then use
 * its XPath expressions to stamp this node's control name and image key onto the layout XML or
 * HTML. The slot lookup matches the slot's InternalName against LayoutSlotName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[ControlDef("Image", ControlType_Enum.Other, ControlVisibilityType_Enum.HiddenReadOnly, "{InternalName}", false)]
	[NodeDefinition("Image", false, "Image", InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	public class ImageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IDynamicLayoutContentNode
	{
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(base.InternalName))
				{
					return base.InternalCaption;
				}
				return base.InternalName;
			}
		}

		/// <summary>
		/// Always adds "alt", even when AlternateText is null, whereas GetAbstractWebForm adds it
		/// only when it is non-null. Class becomes an empty string when unset.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> additionalAttributes = new Dictionary<string, object>();
			additionalAttributes.Add("alt", this.AlternateText);
			return WebForm.Image(base.GetControlNameFromId("Image"), ((this.Class != null) ? this.Class.ToString() : ""), this.Image.EntityKey.ToString(), "", "", additionalAttributes);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> additionalAttributes = new Dictionary<string, object>();
			if (this.AlternateText != null)
			{
				additionalAttributes.Add("alt", this.AlternateText);
			}
			return WebLayoutHelper.Image(base.GetControlNameFromId("Image"), ((this.Class != null) ? this.Class.ToString() : ""), this.Image.EntityKey.ToString(), additionalAttributes);
		}

		[BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
		[KBObjectReferenceSettings(typeof(Image))]
		[NodePropertyDefinition(NotNull=true)]
		public KBObjectReference Image
		{
			get
			{
				return base.GetPropertyValue<KBObjectReference>("Image");
			}
			set
			{
				base.SetPropertyValue("Image", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string AlternateText
		{
			get
			{
				return base.GetPropertyValue<string>("AlternateText");
			}
			set
			{
				base.SetPropertyValue("AlternateText", value);
			}
		}

		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.HTML)]
		[Description("Class")]
		[NodePropertyDefinition]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				base.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Read-only in the designer. An empty value means the image is not bound to a layout slot,
		/// so the defaults fall back as described in GetDefaultValue.
		/// </summary>
		[DefaultValue("")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get
			{
				return base.GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				base.SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Returns true only when it produced a non-null default. Image gets a default only from a
		/// layout slot, so without a slot the result is false. AlternateText uses the slot's text
		/// when available. Otherwise it splits the InternalName taken from the supplied property
		/// bag at each lowercase-to-uppercase boundary, so "imgCompanyLogo" becomes "img Company
		/// Logo" and "Logo2Main" stays unchanged.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Image")
			{
				if (base.Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
				{
					value = GetLayoutDefinition().DefaultImage;
				}
			}
			else if (propertyName == "AlternateText")
			{
				if (base.Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
				{
					value = GetLayoutDefinition().DefaultAlternateText;
				}
				else
				{
					value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
				}
			}
			return value != null;
		}

		/// <summary>
		/// Yields null when the parent is not a LayoutContentNode, because the null content
		/// propagates through the overload below.
		/// </summary>
		private LayoutDefinitionImageNode GetLayoutDefinition()
		{
			return GetLayoutDefinition((base.Parent as LayoutContentNode)?.GetLayoutDefinitionUIElements());
		}

		private LayoutDefinitionImageNode GetLayoutDefinition(LayoutDefinitionUIElementsNode content)
		{
			// Picks the first child that is an image slot whose InternalName equals
			// LayoutSlotName. Returns null if the content is null or no child matches.
			return (content?.Children)?.FirstOrDefault((BaseDesignerNode c) => c is LayoutDefinitionImageNode && ((LayoutDefinitionImageNode)c).InternalName == LayoutSlotName) as LayoutDefinitionImageNode;
		}

		/// <summary>
		/// Expects layoutNode to contain a slot named LayoutSlotName, because the found definition
		/// is used directly. Every XML node that the slot's XPath selects gets this node's control
		/// name and the image key string.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			foreach (XmlNode xmlNode in xml.SelectNodes(layoutDefinition.ImageXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(xmlNode, "controlName", base.GetControlNameFromId("Image"));
				WebLayoutHelper.SetProperty(xmlNode, "image", Image.KeyString);
			}
		}

		/// <summary>
		/// Works like ApplyTransformation, but uses the slot's HTML XPath and the attribute names
		/// "id" and "imagereference" for the HTML form.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			foreach (XmlNode xmlNode in htmlForm.SelectNodes(layoutDefinition.ImageHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(xmlNode, "id", base.GetControlNameFromId("Image"));
				WebLayoutHelper.SetProperty(xmlNode, "imagereference", Image.KeyString);
			}
		}

		/// <summary>
		/// Records the slot's own image control name as mapping to this node's control name. The
		/// indexer replaces any earlier entry for the same key. Only controlNameMap is filled, and
		/// the variable maps stay untouched.
		/// </summary>
		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			controlNameMap[layoutDefinition.GetControlNameFromId("Image")] = base.GetControlNameFromId("Image");
		}

		public override int GetHelpPageId()
		{
			return 20184;
		}
	}
}
