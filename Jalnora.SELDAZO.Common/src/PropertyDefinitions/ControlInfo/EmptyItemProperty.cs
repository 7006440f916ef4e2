/*
 * Defines the abstract boolean EmptyItem property, false by default, and the resolver that decides
 * when it is shown. The resolver requires both that ControlType is one of SupportingControlTypes
 * and that the proxy does not report a collection context.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Types;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	public abstract class EmptyItemProperty : Property<bool>
	{
		#region PropertyName
		public const string PropertyName = "EmptyItem";
		#endregion

		#region Constructors
		protected EmptyItemProperty(IControlInfoResolverProxy proxy) : base(PropertyName)
		{
			// The quote marks are written as &quot; entities inside the description text.
			Description = "Use an special &quot;empty&quot; item in dynamic combo and dynamic listboxes.";
			DefaultValue = false;

			VisibleResolver = new EmptyItemVisibleResolver(proxy);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Both static and dynamic list, combo and radio controls allow an empty item, as does
		/// ToggleLanviRa.
		/// </summary>
		public static readonly LanviRaControlType_Enum[] SupportingControlTypes = new LanviRaControlType_Enum[]
		{
			LanviRaControlType_Enum.DynamicListBox,
			LanviRaControlType_Enum.ListBox,
			LanviRaControlType_Enum.ComboBox,
			LanviRaControlType_Enum.DynamicComboBox,
			LanviRaControlType_Enum.RadioButton,
			LanviRaControlType_Enum.DynamicComboBoxLanviRa,
			LanviRaControlType_Enum.DynamicListBoxLanviRa,
			LanviRaControlType_Enum.ToggleLanviRa,
		};
		#endregion
	}

	#region EmptyItemVisibleResolver
	class EmptyItemVisibleResolver : IVisibleResolver
	{
		private readonly IControlInfoResolverProxy proxy;

		public EmptyItemVisibleResolver(IControlInfoResolverProxy proxy)
		{
			this.proxy = proxy;
		}

		public virtual string[] GetDependencies()
		{
			return new string[] { "ControlType" };
		}

		/// <summary>
		/// Both resolver methods are virtual, so a derived resolver can change the rule.
		/// </summary>
		public virtual bool IsVisible(IPropertyBag properties)
		{
			// Worked cases: ComboBox outside a collection is visible. ToggleLanviRa in a
			// collection context is hidden even though it is listed. Edit is never visible, since
			// it is not in the list.
			return EmptyItemProperty.SupportingControlTypes.Contains(properties.GetPropertyValue<LanviRaControlType_Enum>("ControlType")) && !proxy.IsInCollectionContext(properties);
		}
	}
	#endregion
}
