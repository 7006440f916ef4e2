/*
 * Designer node for an image control that refers to an Image object of the knowledge base.
 * GetWebForm and GetAbstractWebForm generate it with its class, image key and alternate text. When
 * the node sits in a LayoutContentNode and has a LayoutSlotName, GetLayoutDefinition finds the
 * LayoutDefinitionImageNode whose InternalName equals that slot name. That definition supplies the
 * default image and alternate text. It also gives the XPath expressions and control name used to
 * rewrite the layout XML, the HTML form and the control name map.
 */
using System;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework;
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using System.Xml;
using System.Xml.XPath;
using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
using Artech.Genexus.Common.Resolvers;
using System.Linq;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The caption comes from InternalName, and the single user-visible image control is named from
	/// it.
	/// </summary>
	[NodeDefinition("Image", InternalNameVisible=true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	[ControlDef(ControlsId.Image, ControlType_Enum.Image, ControlVisibilityType_Enum.User, "{InternalName}", false)]
	public class ImageNode : BaseDesignerNode, IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue, IDynamicLayoutContentNode
	{
		
		public ImageNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) 
            : base(parent, formDesignerPart)
        { }

		public override string InternalCaption
		{
			get
			{
                if (string.IsNullOrEmpty(this.InternalName)) 
                    return base.InternalCaption;
                else
                    return this.InternalName;
			}
		}

        public string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			// In this path "alt" is added even when AlternateText is null.
			props.Add("alt", AlternateText);
			// Image must be set, because its EntityKey is read directly. A null Class is written
			// as an empty string.
			return Artech.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId(ControlsId.Image), Class != null ? Class.ToString() : "" , Image.EntityKey.ToString(), "", "", props);
		}

        public string GetAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            Dictionary<string, object> props = new Dictionary<string, object>();
            // The abstract form leaves out "alt" when there is no alternate text.
            if (AlternateText != null)
            {
                props.Add("alt", AlternateText);
            }
				return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(GetControlNameFromId(ControlsId.Image), Class != null ? Class.ToString() : "", Image.EntityKey.ToString(), props);
		}
		
		/// <summary>
		/// Required property. Its default comes from the layout slot, so it is resolved again when
		/// LayoutSlotName changes.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)] 
		[BaseDesignerNodeDefaultValueResolver(nameof(LayoutSlotName))]
		[KBObjectReferenceSettings(typeof(Artech.Genexus.Common.Objects.Image))]		
		public KBObjectReference Image
		{
			get{	return GetPropertyValue<KBObjectReference>("Image");	}
			set{	SetPropertyValue("Image", value);	}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(DependencyProperties.OnParentChange)]
		public string AlternateText
		{
			get{	return GetPropertyValue<string>("AlternateText");	}
			set{	SetPropertyValue("AlternateText", value);	}
		}

        [Category("Appearance")]
        [DefaultValue("")]
        [Description("Class")]
        [BaseClassType(BaseClassTypesEnum.ClassPicture)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [NodePropertyDefinition]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
      
        /// <summary>
        /// Read-only in the designer; it names the slot of the parent layout that this image fills,
        /// and empty means no slot.
        /// </summary>
        [DefaultValue("")]
		[ReadOnly(true)]
		[NodePropertyDefinition]
		public string LayoutSlotName
		{
			get { return GetPropertyValue<string>("LayoutSlotName"); }
			set { SetPropertyValue("LayoutSlotName", value); }
		}

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Image":
					// Outside a layout slot, Image has no default and the method returns false.
					if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
						value = GetLayoutDefinition().DefaultImage;
					break;
				case "AlternateText":
					if (Parent is LayoutContentNode && !string.IsNullOrEmpty(LayoutSlotName))
						value = GetLayoutDefinition().DefaultAlternateText;
					else
						value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2"); // add space before uppercase letter after lowercase
					break;
				
			}
			// Property names with no case here return false instead of throwing.
			return value != null;
		}
      
		private LayoutDefinitionImageNode GetLayoutDefinition()
		{
			// Looks in the parent's layout UI elements; a parent that is not a LayoutContentNode
			// passes null, and the result is then null.
			return GetLayoutDefinition((Parent as LayoutContentNode)?.GetLayoutDefinitionUIElements());
		}

		private LayoutDefinitionImageNode GetLayoutDefinition(LayoutDefinitionUIElementsNode content)
		{
			// Gives null when content or its children are null, or when no image definition has an
			// InternalName equal to LayoutSlotName.
			var node = content?.Children?.FirstOrDefault(c => c is LayoutDefinitionImageNode && (c as LayoutDefinitionImageNode).InternalName == LayoutSlotName);
			return node as LayoutDefinitionImageNode;
		}

		/// <summary>
		/// The slot must resolve to a definition. Each node matched by its XPath gets this node's
		/// control name and the image key.
		/// </summary>
		public void ApplyTransformation(XmlNode xml, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			foreach (XmlNode nodeToChange in xml.SelectNodes(layoutDefinition.ImageXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(nodeToChange, "controlName", GetControlNameFromId(ControlsId.Image));
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(nodeToChange, "image", Image.KeyString);			
			}
		}

		/// <summary>
		/// Same as ApplyTransformation, but it uses the HTML XPath and sets the "id" and
		/// "imagereference" attributes instead.
		/// </summary>
		public void ApplyTransformationToHtmlForm(XmlNode htmlForm, LayoutDefinitionUIElementsNode layoutNode)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			foreach (XmlNode nodeToChange in htmlForm.SelectNodes(layoutDefinition.ImageHTMLXpathSearchExpression))
			{
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(nodeToChange, "id", GetControlNameFromId(ControlsId.Image));
				Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SetProperty(nodeToChange, "imagereference", Image.KeyString);
			}
		}

		public void AddControlsToTransformationMap(LayoutDefinitionUIElementsNode layoutNode, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap)
		{
			LayoutDefinitionImageNode layoutDefinition = GetLayoutDefinition(layoutNode);
			// Maps the definition's control name to this node's control name; the indexer
			// overwrites any entry already there. The variable maps are left unchanged.
			controlNameMap[layoutDefinition.GetControlNameFromId(ControlsId.Image)] = GetControlNameFromId(ControlsId.Image);
		}
		
		public override int GetHelpPageId()
		{
			return 20184;
		}

      internal static class ControlsId
      {
         /// <summary>
         /// Must match the id in the ControlDef attribute on the class.
         /// </summary>
         public const string Image = "Image";
      }
   }
}
