/*
 * Describes an image element of a dynamic web layout, with a default image reference and a default
 * alternate text kept in Attributes through nested property classes. When abstract layout content
 * is generated for controls not yet placed, the node searches the layout XML and the HTML forms by
 * XPath for its image, keyed on GetControlNameFromId("Image"). It appends a table cell holding the
 * image only if neither search finds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Text.RegularExpressions;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes
{
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Image", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.InputUnknown, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.AlwaysVisible, "Image_{InternalName}", true)]
	[NodeDefinition("LayoutDefinitionImage", false, "Image", InternalNameVisible=true, InternalNameDescription="Name", CaptionProperties="InternalName", Description="Image" )]
	public class LayoutDefinitionImageNode : BaseDesignerNode, IDynamicLayoutDefinitionNode
	{
		public override string InternalCaption
		{
			get { return InternalName; }
		}

		#region DefaultImage property impl class

		private class DefaultImageProperty : LanviRa.Utils.Property<KBObjectReference>
		{
			static DefaultImageProperty()
			{
				Instance = new DefaultImageProperty();
				// The shared instance is created first, then given the two object-type GUIDs this
				// reference is declared with.
				Instance.ObjectTypes = new Guid[] { new Guid("5e100eba-498e-4f4f-ae11-b671628b91ca"), new Guid("4b259aae-0052-4b2e-88c0-1ab821addd13") };
			}
			
			#region LocalValidResolver impl class
			
			private class LocalValidResolver : IValidResolver
			{
				public string[] GetDependencies()
				{
					return new string[] {};
				}
				
				/// <summary>
				/// Any non-null value is valid; the property bag is not consulted, which matches
				/// the empty dependency list above.
				/// </summary>
				public bool IsValid(Jalnora.Common.Properties.IPropertyBag propertyBag, Object value)
				{
					return value != null;
				}
			}
			
			#endregion LocalValidResolver impl class
		}
		
		public KBObjectReference DefaultImage
		{
			get { return DefaultImageProperty.Instance.GetValue(Attributes); }
			set { DefaultImageProperty.Instance.SetValue(Attributes, value); }
		}

		#endregion DefaultImage property impl class

		#region DefaultAlternateText property impl class

		private class DefaultAlternateTextProperty : LanviRa.Utils.Property<string>
		{
			static DefaultAlternateTextProperty()
			{
				Instance = new DefaultAlternateTextProperty();
			}
			
			#region LocalDefaultResolver impl class
			
			private class LocalDefaultResolver : IDefaultResolver
			{
				public bool GetDefaultValue(Jalnora.Common.Properties.IPropertyBag properties, out Object value)
				{
					// Inserts a space at each lowercase-to-uppercase boundary, so an InternalName
					// of "MainLogoImage" becomes "Main Logo Image", while "URLImage" stays
					// unchanged because no lowercase letter precedes an uppercase one.
					value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					
					return value != null;
				}
				
				public string[] GetDependencies()
				{
					// Declares InternalName as the input, since the default text is computed from
					// it.
					return new string[] {"InternalName"};
				}
			}

			#endregion LocalDefaultResolver impl class
		}
		
		public string DefaultAlternateText
		{
			get { return DefaultAlternateTextProperty.Instance.GetValue(Attributes); }
			set { DefaultAlternateTextProperty.Instance.SetValue(Attributes, value); }
		}

		#endregion DefaultAlternateText property impl class

		public string ImageXpathSearchExpression
		{
			get
			{
				// Matches the abstract-layout image element by its controlName attribute; the HTML
				// expression below matches an img by id with the same control name.
				return ".//image[@controlName=\"" + GetControlNameFromId("Image") + "\"]";
			}
		}
		public string ImageHTMLXpathSearchExpression
		{
			get
			{
				return ".//img[@id=\"" + GetControlNameFromId("Image") + "\"]";
			}
		}

		public bool Optional
		{
			get { return false; }
		}

		public void AppendUnusedControlsAbtractLayoutContent(StringBuilder sb, XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			if (!LayoutElementExists(contentContainer, htmlForms))
			{
				sb.Append(WebLayoutHelper.BeginTableCell());
				// DefaultImage's key string becomes the image source of the appended cell.
				sb.Append(WebLayoutHelper.Image(GetControlNameFromId("Image"), null, DefaultImage.KeyString));
				sb.Append(WebLayoutHelper.EndTableCell());
			}
		}

		private bool LayoutElementExists(XmlNode contentContainer, List<XmlNode> htmlForms)
		{
			// A null container counts as absent, so the cell gets appended; otherwise the layout
			// XML is checked first, then each HTML form until one matches.
			return (contentContainer != null 
				&& (contentContainer.SelectSingleNode(ImageXpathSearchExpression) != null
					|| htmlForms.Any(hf => hf.SelectSingleNode(ImageHTMLXpathSearchExpression) != null) ));
		}

		public override int GetHelpPageId()
		{
			return 22476;
		}
	}
}
