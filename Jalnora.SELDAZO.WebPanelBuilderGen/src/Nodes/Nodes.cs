/*
 * Defines designer nodes for an image control and an embedded page control, plus an abstract base
 * for action nodes that take no part in label and description layout. Each concrete node keeps its
 * settings in the base node's property bag through GetPropertyValue and SetPropertyValue, keyed by
 * the property name. Each node renders those settings two ways: GetWebForm builds classic web form
 * markup and GetAbstractWebForm builds abstract layout markup. Both name the control with
 * GetControlNameFromId and a type prefix. ImageNode also computes a default alternate text from
 * its internal name. NoSkipAction answers the element-relative-position queries with fixed values
 * and forwards the three-argument GetAbstractWebForm to the one-argument overload.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.ComponentModel;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Image control node whose caption, markup and alternate-text default all derive from its
	/// internal name and its Image reference.
	/// </summary>
	[NodeDefinition("Image", false, "LanviRa.Resources.Icons, Image", typeof(Icons), CaptionProperties = "InternalName"
		, InternalNameVisible = true, InternalNameDescription = "ControlName")]
	[ControlDef("Image", ControlType_Enum.Action, ControlVisibilityType_Enum.Variable, "{InternalName}"
		, false)]
	public class ImageNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode
        , IWebFormGenerator, IAbstractWebFormGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// Falls back to the base caption until a control name is entered, so the tree shows the
		/// control name once one exists.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}
		/// <summary>
		/// Unlike the abstract form, the alt entry is added here even when AlternateText is null. A
		/// null Class becomes an empty class string, and the image source is the referenced Image's
		/// entity key.
		/// </summary>
		public string GetWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> customAttrs=new Dictionary<string,object>();
			customAttrs.Add("alt", this.AlternateText);
			return WebForm.Image(this.GetControlNameFromId("Image"),Class == null ? "" : Class.ToString(), Image.EntityKey.ToString(),"","", customAttrs);

		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			Dictionary<string, object> customAttrs = new Dictionary<string,object>();
			// Skips the alt entry when no alternate text is set, so the abstract markup carries no
			// alt value.
			if (this.AlternateText != null)
			{
				customAttrs.Add("alt", this.AlternateText);
			}
			return WebLayoutHelper.Image(this.GetControlNameFromId("Image"),Class == null ? "" : Class.ToString(), Image.EntityKey.ToString(), customAttrs);
		}
		
		/// <summary>
		/// Required reference to an Image object; both renderers dereference it for its entity key.
		/// </summary>
		[NodePropertyDefinition(NotNull=true)]
		[KBObjectReferenceSettings(typeof(Image))]
		public KBObjectReference Image
		{
			get { return GetPropertyValue<KBObjectReference>("Image"); }
			set { SetPropertyValue("Image", value); }
		}
		
		/// <summary>
		/// Its default is computed by GetDefaultValue from the internal name.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}
		
		/// <summary>
		/// Default comes from ControlClassDefaultResolver limited to image class types; a null
		/// value renders as an empty class.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.IMAGE)]
		[DefaultValue("")]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		/// <summary>
		/// Returns true with a null value for any property other than AlternateText. For
		/// AlternateText the regex puts a space between each lowercase letter and the uppercase
		/// letter after it, so "ProductPhoto" becomes "Product Photo", while "URLImage" stays
		/// unchanged because no lowercase letter precedes an uppercase one.
		/// </summary>
		public bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out Object value)
		{
			value = null;
			if (propertyName != "AlternateText")
			{
				return true;
			}
			value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
			return value != null;
		}
		public override int GetHelpPageId()
		{
			return 20184;
		}
	}
	/// <summary>
	/// Embedded page control node; its four layout settings are written out as attributes in both
	/// markup forms.
	/// </summary>
	[ControlDef("EmbeddedPage", ControlType_Enum.Action, ControlVisibilityType_Enum.Variable, "{InternalName}"
		, false), NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons), CaptionProperties = "InternalName"
		, InternalNameVisible = true, InternalNameDescription = "ControlName")]
	public class EmbeddedPageNode : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode
        , IWebFormGenerator, IAbstractWebFormGenerator
	{
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}
		public string GetWebForm(WebFormPart webFormPart)
		{
			// Values are inserted as-is into the tag; string.Format writes a null setting as an
			// empty attribute value.
			return string.Format("<gxEmbeddedPage align=\"{0}\" ControlName=\"{1}\" PROP_EMBPAGE_scrolling=\"{2}\" GxHeight=\"{3}\" GxWidth=\"{4}\" />", this.Align, this.GetControlNameFromId("EmbeddedPage"), this.ScrollBars, this.Height, this.Width);
		}
		public string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Uses the same attribute names as the classic tag, so both forms carry identical
			// settings; no class is passed.
			Dictionary<string, object> customAttrs = new Dictionary<string,object>();
			customAttrs.Add("align", this.Align);
			customAttrs.Add("PROP_EMBPAGE_scrolling", this.ScrollBars);
			customAttrs.Add("GxWidth", this.Width);
			customAttrs.Add("GxHeight", this.Height);
			return WebLayoutHelper.EmbeddedPage(this.GetControlNameFromId("EmbeddedPage"), null, customAttrs);
		}
		
		/// <summary>
		/// Restricted to the listed values, Center by default.
		/// </summary>
		[NodePropertyDefinition(Values = "{Right;Left;Center}")]
		[DefaultValue("Center")]
		public string Align
		{
			get { return GetPropertyValue<string>("Align"); }
			set { SetPropertyValue("Align", value); }
		}
		
		/// <summary>
		/// Written out as PROP_EMBPAGE_scrolling, Automatic by default.
		/// </summary>
		[NodePropertyDefinition(Values = "{Automatic;Yes;No}")]
		[DefaultValue("Automatic")]
		public string ScrollBars
		{
			get { return GetPropertyValue<string>("ScrollBars"); }
			set { SetPropertyValue("ScrollBars", value); }
		}
		
		/// <summary>
		/// Checked by MeasureValidResolver; empty by default, as is Height.
		/// </summary>
		[NodePropertyDefinition(ValidResolverType = typeof(MeasureValidResolver))]
		[DefaultValue("")]
		public string Width
		{
			get { return GetPropertyValue<string>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		
		[DefaultValue("")]
		[NodePropertyDefinition]
		public string Height
		{
			get { return GetPropertyValue<string>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
	public abstract partial class NoSkipAction : Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator
	{
		/// <summary>
		/// These fixed answers make the node always visible and included in the form, with no
		/// label, description, side texts or contextual help, and never required.
		/// </summary>
		public bool Visible
		{
			get { return true; }
		}
		public string Description
		{
			get { return string.Empty; }
		}
		public string LeftText
		{
			get { return string.Empty; }
		}
		public string RightText
		{
			get { return string.Empty; }
		}
		public bool Required
		{
			get { return false; }
		}
		public string DescriptionLayout
		{
			// Reported as Left even though the description text is always empty.
			get { return "Left"; }
		}
		public string GenerateWebDescription
		{
			get { return string.Empty; }
		}
		public bool ForceGenerateSeparateDescription
		{
			get { return false; }
		}
		public bool IsVariableControl
		{
			get
			{
				return false;
			}
		}
		public bool ShouldBeIncludedInForm()
		{
			return true;
		}
		public string GetDescriptionTheme()
		{
			return null;
		}
		/// <summary>
		/// Virtual so a subclass can name a containing table; null here means none.
		/// </summary>
		public virtual string GetTableContainerControlName()
		{
			return null;
		}
		public string GetLabelControlName()
		{
			return null;
		}
		public string GetLeftTextControlName()
		{
			return null;
		}
		public string GetRightTextControlName()
		{
			return null;
		}
		public string GetLeftTextTheme()
		{
			return null;
		}
		public string GetRightTextTheme()
		{
			return null;
		}
		public string GetContextualHelpValue()
		{
			return string.Empty;
		}
		public string GetContextualHelpImageControlName()
		{
			return null;
		}
		/// <summary>
		/// Ignored, since these nodes have no label to size.
		/// </summary>
		public void SetLabelWidth(string width)
		{
		}
		/// <summary>
		/// Label position and width are dropped; output is the same as the one-argument overload.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			return this.GetAbstractWebForm(webFormPart);
		}
	}
}
