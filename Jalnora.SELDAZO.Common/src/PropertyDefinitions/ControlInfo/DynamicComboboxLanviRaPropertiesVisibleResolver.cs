/*
 * Decides whether dynamic combo box properties are shown by comparing a control type read from the
 * bag with DynamicComboBoxLanviRa; subclasses name that property and read its value, and the same
 * name is reported as the only dependency.
 */
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.ControlInfo
{
	/// <summary>
	/// Shows dynamic combo box properties only when the control type property is set to
	/// DynamicComboBoxLanviRa.
	/// </summary>
	public abstract class DynamicComboboxLanviRaPropertiesVisibleResolver : IVisibleResolver
	{
		public virtual string[] GetDependencies()
		{
			return new string [] {GetControlTypePropertyName()};
		}

		protected abstract string GetControlTypePropertyName();
		/// <summary>
		/// Must read the same property whose name GetControlTypePropertyName returns, or the
		/// reported dependency and the value being tested refer to different properties.
		/// </summary>
		protected abstract LanviRaControlType_Enum GetControlType(IPropertyBag properties);

		public virtual bool IsVisible (IPropertyBag properties)
		{
			return GetControlType(properties) == LanviRaControlType_Enum.DynamicComboBoxLanviRa;
		}
	}
}
