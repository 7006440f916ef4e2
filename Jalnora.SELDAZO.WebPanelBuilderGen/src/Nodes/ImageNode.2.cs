/*
 * Represents an image control that can sit freely on a web panel or inside a layout slot.
 * WebForm.Image and WebLayoutHelper.Image render it from the referenced image's key, its alternate
 * text and its class. When LayoutSlotName is set and the parent is a LayoutContentNode, the
 * default image and alternate text come from the matching LayoutDefinitionImageNode, which is
 * found by comparing its InternalName with LayoutSlotName. The transformation methods use that
 * same slot definition's XPath expressions to write this node's control name and image key into
 * layout XML and HTML. They also map the slot's control name to this node's control name.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	[NodeDefinition("Image", false, "Image", InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[ControlDef("Image", ControlType_Enum.LabelField, ControlVisibilityType_Enum.NoChange, "{InternalName}", false)]
	public class ImageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IDynamicLayoutContentNode
	{
		/// <summary>
		/// A null or empty internal name falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> imageProperties = new Dictionary<string, object>();
			// The alt entry is added even when AlternateText is null, unlike GetAbstractWebForm,
			// which leaves the entry out for null.
			imageProperties.Add("alt", AlternateText);
			// A null Class is passed as an empty string; otherwise the class's string form is
			// used.
			return WebForm.Image(GetControlNameFromId("Image"), (Class != null) ? Class.ToString() : "", Image.EntityKey.ToString(), "", "", imageProperties);
		}

		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> imageProperties = new Dictionary<string, object>();
			if (AlternateText != null)
			{
				imageProperties.Add("alt", AlternateText);
			}
			return WebLayoutHelper.Image(GetControlNameFromId("Image"), (Class != null) ? Class.ToString() : "", Image.EntityKey.ToString(), imageProperties);
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Image))]
		[BaseDesignerNodeDefaultValueResolver("LayoutSlotName")]
		public KBObjectReference Image
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("Image");
			}
			set
			{
				SetPropertyValue("Image", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string AlternateText
		{
			get
			{
				return GetPropertyValue<string>("AlternateText");
			}
			set
			{
				SetPropertyValue("AlternateText", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[Description("Class")]
		[BaseClassType(BaseClassTypesEnum.Image)]
		public ClassType Class
		{
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		[NodePropertyDefinition]
		[ReadOnly(true)]
		[DefaultValue("")]
		public string LayoutSlotName
		{
			get
			{
				return GetPropertyValue<string>("LayoutSlotName");
			}
			set
			{
				SetPropertyValue("LayoutSlotName", value);
			}
		}

		/// <summary>
		/// Returns true only when a non-null default was produced. Any property name other than
		/// Image or AlternateText yields null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (!(propertyName == "Image"))
			{
				if (!(propertyName == "AlternateText"))
				{
					value = null;
				}
				else
				{
					// Outside a layout slot, the default is InternalName with a space inserted at
					// each lowercase-to-uppercase boundary, so "MainLogo" becomes "Main Logo".
					// Inside a slot, it is the slot definition's DefaultAlternateText.
					value = ((string.IsNullOrEmpty(LayoutSlotName) || !(Parent is LayoutContentNode)) ? Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2") : GetLayoutDefinition().DefaultAlternateText);
				}
			}
			else
			{
				// Outside a layout slot there is no default image, so the method returns false for
				// Image.
				value = ((string.IsNullOrEmpty(LayoutSlotName) || !(Parent is LayoutContentNode)) ? null : GetLayoutDefinition().DefaultImage);
			}
			return value != null;
		}

		private LayoutDefinitionImageNode GetLayoutDefinition()
		{
			// If the parent is not a LayoutContentNode, the null-conditional passes null, and the
			// overload then returns null.
			return GetLayoutDefinition((Parent as LayoutContentNode)?.GetLayoutDefinitionUIElements());
		}

		private LayoutDefinitionImageNode GetLayoutDefinition(LayoutDefinitionUIElementsNode content)
		{
			// Picks the first child that is a LayoutDefinitionImageNode whose InternalName equals
			// LayoutSlotName, skipping every other node type. A null content or a null Children
			// list yields null.
			return (content?.Children?.FirstOrDefault((BaseDesignerNode c) =>
			{
				if (c is LayoutDefinitionImageNode layoutNode)
				{
					return layoutNode.InternalName == LayoutSlotName;
				}
				return false;
			}) as LayoutDefinitionImageNode);
		}

		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode imageSearchExpressionHolder = GetLayoutDefinition(layoutNode);
			// Every node matched by the slot's XPath receives this node's control name and the
			// image's key string, so each occurrence of the slot in the layout XML points at this
			// image.
			foreach (XmlNode node in xml.SelectNodes(imageSearchExpressionHolder.ImageXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Image"));
				WebLayoutHelper.SetProperty(node, "image", Image.KeyString);
			}
		}

		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode imageSearchExpressionHolder = GetLayoutDefinition(layoutNode);
			// Mirrors ApplyTransformation for the HTML form, using the HTML XPath expression and
			// the id and imagereference attributes.
			foreach (XmlNode node in htmlForm.SelectNodes(imageSearchExpressionHolder.ImageHTMLXpathSearchExpression))
			{
				WebLayoutHelper.SetProperty(node, "id", GetControlNameFromId("Image"));
				WebLayoutHelper.SetProperty(node, "imagereference", Image.KeyString);
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionImageNode imageSearchExpressionHolder = GetLayoutDefinition(layoutNode);
			// The key is the control name the slot definition itself would produce, and the value
			// is this node's control name. An earlier entry with the same key is overwritten. The
			// variable maps are left untouched.
			controlNameMap[imageSearchExpressionHolder.GetControlNameFromId("Image")] = GetControlNameFromId("Image");
		}

		public override int GetHelpPageId()
		{
			return 20184;
		}
	}
}
