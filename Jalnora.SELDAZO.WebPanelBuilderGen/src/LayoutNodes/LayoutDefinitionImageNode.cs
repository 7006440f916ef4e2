/*
 * Represents an image element in a layout definition. Its default image and default alternate text
 * are stored in the node's Attributes bag through shared property definitions. When the image
 * control is found neither in the abstract layout nor in any HTML form, a table cell holding the
 * image markup is generated for it.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
    
    [NodeDefinition("LayoutDefinitionImage", false, "Image", InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName", Description = "Image")]
    [ControlDefAttribute( ControlsId.Image, ControlType_Enum.Label, ControlVisibilityType_Enum.ReadOnly, "Image_{InternalName}", true)]
	public class LayoutDefinitionImageNode : BaseDesignerNode, IDynamicLayoutDefinitionNode
	{
        public LayoutDefinitionImageNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
        {
            // The caption shown for this node is its internal name.
            get { return InternalName; }
        }

        [NodePropertyDefinition(Definition = typeof(DefaultImageProperty))]
        public KBObjectReference DefaultImage
        {
            // Reads and writes go through the shared property instance, so validation and defaults
            // apply to every node.
            get { return DefaultImageProperty.Instance.GetValue(Attributes); }
            set { DefaultImageProperty.Instance.SetValue(Attributes, value); }
        }

        [NodePropertyDefinition(Definition = typeof(DefaultAlternateTextProperty))]
        public string DefaultAlternateText
        {
            get { return DefaultAlternateTextProperty.Instance.GetValue(Attributes); }
            set { DefaultAlternateTextProperty.Instance.SetValue(Attributes, value); }
        }

        public string ImageXpathSearchExpression
        {
            // Looks for the image in the abstract layout by its controlName attribute; the name is
            // derived from the Image control id.
            get { return ".//image[@controlName=\"" + GetControlNameFromId(ControlsId.Image) + "\"]"; }
        }

        public string ImageHTMLXpathSearchExpression
        {
            // Looks for the same control in the rendered HTML, where it appears as an img element
            // whose id is the control name.
            get { return ".//img[@id=\"" + GetControlNameFromId(ControlsId.Image) + "\"]"; }
        }

        public bool Optional
        {
            // An image element is never optional in a dynamic layout.
            get { return false; }
        }

        public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // Markup is appended only when the control is missing, so calling this on a layout
            // that already holds the image adds nothing.
            if (!LayoutElementExists(contentContainer, htmlForms))
            {
                sb.Append(WebLayoutHelper.BeginTableCell());

                sb.Append(WebLayoutHelper.Image(GetControlNameFromId(ControlsId.Image), null, DefaultImage.KeyString));

                sb.Append(WebLayoutHelper.EndTableCell());
            }
        }

        private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
        {
            // A null content container counts as missing, and the HTML forms are not searched in
            // that case.
            return contentContainer != null &&
                (contentContainer.SelectSingleNode(ImageXpathSearchExpression) != null ||
                htmlForms.Any((hf) => hf.SelectSingleNode(ImageHTMLXpathSearchExpression ) != null));
        }

        class DefaultImageProperty : Property<KBObjectReference>
		{
			private const string PropertyName = "DefaultImage";

			public static readonly DefaultImageProperty Instance = new DefaultImageProperty();

			public DefaultImageProperty()
				: base(PropertyName)
			{
				ObjectTypes = new Guid[] { ObjClass.Image };
                // Only image objects can be chosen, and any non-null reference is valid.
                ValidResolver = new LocalValidResolver();
			}

			private class LocalValidResolver : IValidResolver
			{
				#region IValidResolver Members

				public string[] GetDependencies()
				{
					// Validity depends on no other property.
					return new string[] { };
				}

				public bool IsValid(IPropertyBag propertyBag, object value)
				{
					return value != null;
				}

				#endregion
			}
		}

		class DefaultAlternateTextProperty : Property<string>
		{
			private const string PropertyName = "DefaultAlternateText";

			
			public static readonly DefaultAlternateTextProperty Instance = new DefaultAlternateTextProperty();
			
			public DefaultAlternateTextProperty()
				: base(PropertyName)
			{
                DefaultResolver = new LocalDefaultResolver();
			}

			private class LocalDefaultResolver : IDefaultResolver
			{
                #region IDefaultResolver Members
				private const string InternalName_PropertyName = "InternalName";
				public bool GetDefaultValue(IPropertyBag properties, out object value)
				{
					// Builds the default from InternalName by inserting a space wherever a
					// lowercase letter is followed by an uppercase one, e.g. "ProductPhoto"
					// becomes "Product Photo" and "myURL" becomes "my URL".
					value = Regex.Replace(properties.GetPropertyValue<string>(InternalName_PropertyName), "([a-z])([A-Z])", "$1 $2");

					return value != null;
				}

				public string[] GetDependencies()
				{
					// Declares InternalName as the only input to the default alternate text.
					return new string[] { InternalName_PropertyName };
				}
				#endregion
			}

		}

		internal static class ControlsId
		{
			public const string Image = "Image";
        }

		#region Help
        public override int GetHelpPageId()
        {
            return 22476;
        }
		#endregion

	}
}
