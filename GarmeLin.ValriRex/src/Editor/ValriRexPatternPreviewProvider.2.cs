/*
 * Supplies a preview of a pattern instance from the element held in m_element: it loads the
 * instance, refreshes the parent transaction's variables and web form before handing that object
 * over, picks a theme and lists the controls to hide. The templates path and both DKT getters
 * return null.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.Packages.Patterns.Objects;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Jalnora.Udm.Framework;
using Jalnora.Common.Helpers.WaitDialog;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.SELDAZO.Common.Presentation.WebForm;
using Jalnora.SELDAZO.Common.GridLayout.Preview;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.Common.Properties;
using Attribute = Jalnora.Genexus.Common.Objects.Attribute;

namespace GarmeLin.ValriRex.Editor
{
	public class ValriRexPatternPreviewProvider : PatternPreviewProvider
	{
		void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
		{
			InstanceChanged();
		}

		/// <summary>
		/// The instance's own theme wins. Otherwise the model's general settings are read under the
		/// responsive theme property name when generating responsive, or under "Theme" when not. If
		/// that setting is unset too, this returns null, since theme is null at that point.
		/// </summary>
		protected override KBObject GetStyleObject()
		{
			ValriRexInstance tpi = ValriRexInstance.Load(m_element.Instance as PatternInstance);
			KBObject theme = tpi.Theme;
			if (theme != null)
				return theme;

			SELDAZOGeneralSettings modelSettings = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(tpi.Model);
			string themePropertyName;
			if (tpi.IsGeneratingResponsive)
			{
				Property<ThemeWebReference> themePropertyDef = PropertiesDefinition.ResponsiveWebThemeProperty.Instance;
				themePropertyName = themePropertyDef.Name;
			}
			else
				themePropertyName = "Theme";

			if (modelSettings.GetPropertyValue<KBObjectReference>(themePropertyName) != null)
			{
				KBObject defaultTheme = modelSettings.GetPropertyValue<KBObjectReference>(themePropertyName).GetKBObject(tpi.Model);
				return defaultTheme;
			}

			return theme;
		}

		/// <summary>
		/// Variables are updated before the web form, and both updates act on the parent cast to
		/// Transaction. The returned object is that same parent, now carrying the updated variables
		/// and form.
		/// </summary>
		protected override KBObject GetObjectForElement()
		{
			ValriRexInstance instance = ValriRexInstance.Load(m_element.Instance as PatternInstance);
			ValriRexTransactionUpdater.UpdateVariables(instance, m_element.Instance.Parent as Transaction, instance.IsGeneratingResponsive);
			ValriRexTransactionUpdater.UpdateWebForm(instance, instance.Settings, m_element.Instance.Parent as Transaction, instance.IsGeneratingResponsive);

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

		public override string GetVariablesDKT() { return null; }
		public override string GetWebFormDKT() { return null; }

		/// <summary>
		/// For every attribute, variable and bcVariable element whose visible property is false,
		/// both the control name and its container name are added. For example, a hidden variable
		/// named Mode gives "&amp;Mode" and "LanviRaTable_VariableContainerMode". Union drops
		/// duplicate names across the three groups.
		/// </summary>
		protected override List<string> GetInvisibleControlNames()
		{
			return m_element.SelectElements("//attribute").Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
				.SelectMany(v => new[] { v.Attributes.GetPropertyValue<Attribute>("attribute").Name, "LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<Attribute>("attribute").Name }).Union(
					 m_element.SelectElements("//variable").Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
					.SelectMany(v => new[] { "&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_VariableContainer" + v.Attributes.GetPropertyValue<string>("name") }))
					.Union(
						m_element.SelectElements("//bcVariable").Where(v => !v.Attributes.GetPropertyValue<bool>("visible"))
						.SelectMany(v => new[] { "&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_BCVarContainer" + v.Attributes.GetPropertyValue<string>("name") }))
					.ToList();
		}
	}
}
