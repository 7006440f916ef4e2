/*
 * Control-info property definitions for the web panel builder: a query viewer auto-resize type
 * property with its own visibility resolver, and subclasses of common control-info properties.
 * Each class hides the static Instance with one of its own type and fills it in its static
 * constructor.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using LanviRa;
using LanviRa.Utils;
using Artech.Udm.Framework.References;
using Artech.Genexus.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions
{
	internal class QueryViewerAutoResizeTypeProperty : Property<QueryViewerAutoResizeType>
	{
		static QueryViewerAutoResizeTypeProperty()
		{
			Instance = new QueryViewerAutoResizeTypeProperty();
		}
		static public new QueryViewerAutoResizeTypeProperty Instance { get; }

		public class LocalResolver : Artech.Common.Properties.IVisibleResolver
		{
			static LocalResolver()
			{
				// Built once, when the resolver type is first used.
				dependencies = new string[] { "AutoResize" };
			}

			public string[] GetDependencies()
			{
				return (string[])dependencies;
			}

			/// <summary>
			/// Shown only while the bag's AutoResize value is true; AutoResize, the one dependency
			/// name, is the property read here.
			/// </summary>
			public bool IsVisible(IPropertyBag properties)
			{
				return properties.GetPropertyValue<bool>("AutoResize");
			}
		}
	}
	internal class ControlTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.ControlTypeProperty
	{
		static ControlTypeProperty()
		{
			Instance = new ControlTypeProperty();
		}
		static public new ControlTypeProperty Instance { get; }
	}

	public class SuggestProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.SuggestProperty
	{
		static SuggestProperty()
		{ 
			Instance = new SuggestProperty();
		}
		static public new SuggestProperty Instance { get; }
	}

	public class InputTypeProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.InputTypeProperty
	{
		static InputTypeProperty()
		{
			Instance = new InputTypeProperty();
		}
		static public new InputTypeProperty Instance { get; }
	}

	public class FilterOperatorProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.FilterOperatorProperty
	{
		static FilterOperatorProperty()
		{
			Instance = new FilterOperatorProperty();
		}
		static public new FilterOperatorProperty Instance { get; }
	}

	public class CaseSensitiveProperty : Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo.CaseSensitiveProperty
	{
		static CaseSensitiveProperty()
		{
			Instance = new CaseSensitiveProperty();
		}
		static public new CaseSensitiveProperty Instance { get; }

	}
}
