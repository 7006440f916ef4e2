/*
 * Defines the width, height, toolbar, toolbar-can-collapse and toolbar-expanded settings for the
 * FCK HTML editor control. Each property builds its own FCKEditorPropertiesVisibleResolver over
 * the given proxy, and each is shown only when the proxy reports FCKHtmlEditor as the control
 * type. Width and height are stored as strings, with defaults of 800 and 350.
 */
using LanviRa.Utils;
using Artech.Common.Properties;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public class FCKEditorPropertiesVisibleResolver : IVisibleResolver
	{
        /// <summary>
        /// Public readonly field; the resolver gets the control type through this proxy rather than
        /// reading the bag directly.
        /// </summary>
        public readonly IControlInfoResolverProxy m_proxy;

        public FCKEditorPropertiesVisibleResolver(IControlInfoResolverProxy proxy)
        {
            m_proxy = proxy;
        }
		/// <summary>
		/// Declares ControlType as the dependency even though IsVisible obtains the value through
		/// the proxy.
		/// </summary>
		public string[] GetDependencies()
		{
			return new string[] { "ControlType" };
		}

		public bool IsVisible(IPropertyBag properties)
		{
			return m_proxy.GetControlType(properties) == Types.LanviRaControlType_Enum.FCKHtmlEditor;
		}
	}
	public class FCKEditorWidthProperty : LanviRa.Utils.Property<string>
	{
		public const string PropertyName = "FCKEditorWidth";
		/// <summary>
		/// The second base argument is the display name, so FCKEditorWidth is shown as Width; the
		/// other properties follow the same pattern.
		/// </summary>
		protected FCKEditorWidthProperty(IControlInfoResolverProxy proxy) : base(PropertyName, "Width")
		{
			DefaultValue = "800";
			VisibleResolver = new FCKEditorPropertiesVisibleResolver(proxy);
		}
	}
	public class FCKEditorHeightProperty : LanviRa.Utils.Property<string>
	{
		public const string PropertyName = "FCKEditorHeight";
		protected FCKEditorHeightProperty(IControlInfoResolverProxy proxy) : base(PropertyName, "Height")
		{
			DefaultValue = "350";
			VisibleResolver = new FCKEditorPropertiesVisibleResolver(proxy);
		}
	}
	public class FCKEditorToolbarProperty : LanviRa.Utils.Property<FCKEditorToolbarValues>
	{
		public const string PropertyName = "FCKEditorToolbar";
		protected FCKEditorToolbarProperty(IControlInfoResolverProxy proxy) : base(PropertyName, "Toolbar")
		{
			// The toolbar defaults to the Default member of FCKEditorToolbarValues.
			DefaultValue = FCKEditorToolbarValues.Default;
			VisibleResolver = new FCKEditorPropertiesVisibleResolver(proxy);
		}

	}
	public class FCKEditorToolbarCanCollapseProperty : LanviRa.Utils.Property<bool>
	{
		public const string PropertyName = "FCKEditorToolbarCanCollapse";
		protected FCKEditorToolbarCanCollapseProperty(IControlInfoResolverProxy proxy) : base(PropertyName, "Toolbar Can Collapse")
		{
			// Both toolbar flags default to true.
			DefaultValue = true;
			VisibleResolver = new FCKEditorPropertiesVisibleResolver(proxy);
		}
	}
	public class FCKEditorToolbarExpandedProperty : LanviRa.Utils.Property<bool>
	{
		public const string PropertyName = "FCKEditorToolbarExpanded";
		protected FCKEditorToolbarExpandedProperty(IControlInfoResolverProxy proxy) : base(PropertyName, "Toolbar Expanded")
		{
			DefaultValue = true;
			VisibleResolver = new FCKEditorPropertiesVisibleResolver(proxy);
		}
	}
}
