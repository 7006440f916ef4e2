/*
 * Preview provider for a ValriRex pattern element. The constructor keeps the element and its
 * instance key, and forwards every InstanceChanged event from the pattern part to the base
 * InstanceChanged. GetObjectForElement regenerates the parent transaction's variables and web form
 * from the instance before returning that transaction. GetStyleObject picks the theme, and
 * GetInvisibleControlNames lists the controls to hide. The templates path and both DKT getters
 * return null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Udm.Framework;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Preview;
using LanviRa.Utils;
using LanviRa.Utils.Preview;

namespace GarmeLin.ValriRex.Editor
{
	public class ValriRexPatternPreviewProvider : PatternPreviewProvider
	{
		private readonly PatternInstanceElement m_element;
		/// <summary>
		/// The key is captured once at construction, and GetObjectKey returns it unchanged.
		/// </summary>
		private readonly EntityKey m_instanceKey;

		public ValriRexPatternPreviewProvider(PatternInstanceElement element)
			: base(element.Instance.Model)
		{
			m_element = element;
			m_instanceKey = element.Instance.Key;
			GetPatternInstance().PatternPart.InstanceChanged += PatternPart_InstanceChanged;
		}

		private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
		{
			this.InstanceChanged();
		}


		protected override KBObject GetStyleObject()
		{
			// The instance's own Theme wins. Otherwise the general settings supply it: from the
			// responsive web theme property when the instance generates responsive output, and
			// from "Theme" when it does not. With neither set, the result is null.
			ValriRexInstance instance = ValriRexInstance.Load(m_element.Instance as PatternInstance);
			KBObject styleObject = instance.Theme;
			if (styleObject == null)
			{
				Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings settings = Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.Get(instance.Model);
				string themeProperty = instance.IsGeneratingResponsive ? LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.Name : "Theme";
				if (settings.GetPropertyValue<Artech.Genexus.Common.CustomTypes.ThemeWebReference>(themeProperty) != null)
				{
					styleObject = settings.GetPropertyValue<Artech.Genexus.Common.CustomTypes.ThemeWebReference>(themeProperty).GetKBObject(instance.Model);
				}
			}


			return styleObject;
		}



		protected override KBObject GetObjectForElement()
		{
			ValriRexInstance instance = ValriRexInstance.Load(m_element.Instance as PatternInstance);

			// Both updaters write into the parent transaction using the instance's current
			// settings and responsive flag. That same transaction is then returned as the object
			// to preview.
			ValriRexTransactionUpdater.UpdateVariables(instance, m_element.Instance.Parent as Artech.Genexus.Common.Objects.Transaction, instance.IsGeneratingResponsive);

			ValriRexTransactionUpdater.UpdateWebForm(instance, instance.Settings, m_element.Instance.Parent as Artech.Genexus.Common.Objects.Transaction,
				instance.IsGeneratingResponsive);

			return m_element.Instance.Parent;
		}

		public override EntityKey GetObjectKey()
		{
			return m_instanceKey;
		}

		public override Guid GetPatternGuid()
		{
			return Constants.ValriRexGUID;
		}

		public override PatternInstance GetPatternInstance()
		{
			return m_element.Instance as PatternInstance;
		}

		public override string GetTemplatesPath()
		{
			return null;
		}

		public override PatternInstanceElement GetPatternInstanceElement()
		{
			return m_element;
		}

		public override string GetVariablesDKT()
		{
			return null;
		}

		public override string GetWebFormDKT()
		{
			return null;
		}

		/// <summary>
		/// Each invisible item yields its control name plus its LanviRa container name, e.g.
		/// attribute CustomerName gives "CustomerName" and
		/// "LanviRaTable_AttributeContainerCustomerName".
		/// </summary>
		protected override List<string> GetInvisibleControlNames()
		{
			// Only elements whose "visible" property is false contribute. Variable and BC variable
			// control names get an "&" prefix. Union drops any name that appears in more than one
			// of the three groups.
			return m_element.SelectElements("//attribute").Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
				.SelectMany(v => new string[] { v.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute").Name, "LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute").Name })
				.Union(
				m_element.SelectElements("//variable").Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
				.SelectMany(v => new string[] { "&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_VariableContainer" + v.Attributes.GetPropertyValue<string>("name") })
				).Union(
				m_element.SelectElements("//bcVariable").Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
				.SelectMany(v => new string[] { "&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_BCVarContainer" + v.Attributes.GetPropertyValue<string>("name") })
				)
				.ToList();
		}
	}
}
