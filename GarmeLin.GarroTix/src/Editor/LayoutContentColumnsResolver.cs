/*
 * Computes default responsive column counts for a layout content element from the web panel held
 * in its dynamicLayout property. Each of the four size resolvers passes one property name
 * (multi_columns_xs, sm, md or lg) to the shared base routine. That routine parses the web form
 * XML, then the custom-properties XML stored on its grid element, and returns the matching Value
 * as an int. It returns 1 when anything along that path is absent.
 */
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.GarroTix.Editor
{
	public class LayoutContentColumnsResolver
	{
		/// <summary>
		/// Names dynamicLayout as the only property these defaults depend on; every instance
		/// returns this same array.
		/// </summary>
		readonly string[] dependencies = new string[] { "dynamicLayout" };

		/// <summary>
		/// Forwards unchanged to GetDefaultFromLayout_Impl and is the entry point the size
		/// subclasses call.
		/// </summary>
		protected static bool GetDefaultFromLayout(IPropertyBag properties, out object value, string propName)
		{
			return GetDefaultFromLayout_Impl(properties, out value, propName);
		}

		#region Implementation
		protected static bool GetDefaultFromLayout_Impl(IPropertyBag properties, out object value, string propName)
		{
			WebPanel layout = properties.GetPropertyValue<WebPanel>("dynamicLayout");
			if (layout != null)
			{
				// The editable content is XML; the first grid element in document order carries
				// the layout's custom properties as an attribute.
				string layoutCode = layout.Parts.Get<Artech.Genexus.Common.Parts.WebFormPart>().EditableContent;

				XmlDocument doc = new XmlDocument();
				doc.LoadXml(layoutCode);

				//We look for the grid element, which is the root of the container.
				XmlAttribute rootCustomPropsElement = doc.SelectSingleNode("//grid").Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"];
				if (rootCustomPropsElement != null)
				{
					//We get the custom properties defined in the layout.
					string customProperties = rootCustomPropsElement.Value;

					XmlDocument docCustomProps = new XmlDocument();
					// The attribute value is itself an XML document, so it is parsed a second
					// time.
					docCustomProps.LoadXml(customProperties);

					//We look for the property with the name of the given propName
					XmlNode cols = docCustomProps.SelectSingleNode("//Property/Name[text()='" + propName + "']");
					// cols is the Name node, and its sibling Value holds the count. For example,
					// <Property><Name>multi_columns_md</Name><Value>3</Value></Property> gives 3
					// for the medium resolver.
					if (cols != null)
					{
						XmlNode colsValue = cols.ParentNode.SelectSingleNode("./Value");
						// The Value text must parse as an integer; int.Parse throws otherwise.
						value = int.Parse(colsValue.InnerText);
						return true;
					}
				}
			}

			// Falls back to one column when there is no layout, no custom-properties attribute or
			// no property with this name, so every path that completes returns true.
			value = 1;
			return true;
		}
		#endregion

		public string[] GetDependencies()
		{
			return this.dependencies;
		}
	}

	/// <summary>
	/// The size resolvers differ only in the property name they look up.
	/// </summary>
	public class LayoutContentColumnsExtraSmallResolver : LayoutContentColumnsResolver, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			string propName = "multi_columns_xs";
			return GetDefaultFromLayout(properties, out value, propName);
		}
	}
	public class LayoutContentColumnsSmallResolver : LayoutContentColumnsResolver, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			string propName = "multi_columns_sm";
			return GetDefaultFromLayout(properties, out value, propName);
		}
	}
	public class LayoutContentColumnsMediumResolver : LayoutContentColumnsResolver, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			string propName = "multi_columns_md";
			return GetDefaultFromLayout(properties, out value, propName);
		}
	}
	public class LayoutContentColumnsLargeResolver : LayoutContentColumnsResolver, IDefaultResolver
	{
		public bool GetDefaultValue(IPropertyBag properties, out object value)
		{
			string propName = "multi_columns_lg";
			return GetDefaultFromLayout(properties, out value, propName);
		}
	}
}
