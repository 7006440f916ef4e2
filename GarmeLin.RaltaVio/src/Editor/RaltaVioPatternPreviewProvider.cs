/*
 * Supplies the preview framework with what it needs to render a prompt pattern instance: the
 * instance key, the pattern GUID, the element, the web form and variables template names, a style
 * object and the controls to hide. The constructor subscribes to the instance's pattern part, so
 * each instance change is forwarded through the base InstanceChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.RaltaVio.Editor
{
    public partial class RaltaVioPatternPreviewProvider : PatternPreviewProvider
    {
		// The fields and constructor, as in 012's ValriRexPatternPreviewProvider.
		private readonly PatternInstanceElement m_element;
		private readonly EntityKey m_instanceKey;

		public RaltaVioPatternPreviewProvider(PatternInstanceElement element)
			: base(element.Instance.Model)
		{
			m_element = element;
			m_instanceKey = element.Instance.Key;
			// This requires element.Instance to be a PatternInstance, since GetPatternInstance
			// returns null otherwise and the subscription would throw.
			GetPatternInstance().PatternPart.InstanceChanged += PatternPart_InstanceChanged;
		}

		private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
        {
			this.InstanceChanged();
        }

		/// <summary>
		/// The theme is chosen in order: the instance's own Theme, then the general settings
		/// property named by ResponsiveWebThemeProperty when generating responsive or "Theme"
		/// otherwise, and null when neither is set.
		/// </summary>
		protected override KBObject GetStyleObject()
		{
			RaltaVioInstance promptInstance = RaltaVioInstance.Load(m_element.Instance as PatternInstance);
			if (promptInstance.Theme != null)
				return promptInstance.Theme;

			KBModel model = promptInstance.Model;
			SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(model);
			string propertyName = (promptInstance.IsGeneratingResponsive) ? ResponsiveWebThemeProperty.Instance.Name : "Theme";

			if (settings.GetPropertyValue<KBObjectReference>(propertyName) != null)
				return settings.GetPropertyValue<KBObjectReference>(propertyName).GetKBObject(model);

			return null;
		}

		public override EntityKey GetObjectKey()
		{
			return m_instanceKey;
		}

		public override Guid GetPatternGuid()
		{
			return K2BPattern.Prompt.Guid;
		}

		public override PatternInstance GetPatternInstance()
		{
			return m_element.Instance as PatternInstance;
		}

		public override string GetWebFormDKT()
		{
			return "PromptWebForm";
		}

		public override PatternInstanceElement GetPatternInstanceElement()
		{
			return m_element;
		}

		public override string GetVariablesDKT()
		{
			return "PromptVariables";
		}

		protected override List<string> GetInvisibleControlNames()
		{
			// Each hidden filter attribute yields two names; for example, name "CustomerId" with
			// visible false gives "&CustomerId" and "LanviRaTable_AttributeContainerCustomerId".
			return m_element.SelectElements("//filterAttribute").Where(v => !v.Attributes.GetPropertyValue<bool>("visible")).SelectMany(v => new[] { $"&{v.Attributes.GetPropertyValue<string>("name")}", $"LanviRaTable_AttributeContainer{v.Attributes.GetPropertyValue<string>("name")}" }).ToList();
		}
	}
}
