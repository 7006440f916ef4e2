/*
 * Concrete conditional-class editor. It finds the knowledge base model through the pattern element
 * being edited, then reads both the offered class names and the theme style object from that
 * model's general settings.
 */
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Types;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils;
using System;
using System.CodeDom;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SELDAZO.Packages.Editors.UI
{
	internal class ConditionalThemeClassesEditor : ConditionalThemeClassesAbstractEditor
	{
		protected override string[] GetAvailableClasses(ITypeDescriptorContext context)
		{
			// context.Instance is cast to PatternInstanceElementAttributes. The model is reached
			// through that element's pattern instance.
			KBModel model = (context.Instance as PatternInstanceElementAttributes).Element.Instance.Model;
			SELDAZOGeneralSettings ks = SELDAZOGeneralSettings.Get(model);

			// The setting is one comma-separated string, so "a,b" gives ["a","b"]. No trimming is
			// done, so "a, b" yields " b" with its leading space.
			return ks.GetPropertyValue<string>("AvailableConditionalClasses").Split(',');
		}

		public override StyleObject GetStyleObject(ITypeDescriptorContext context)
		{
			KBModel model = (context.Instance as PatternInstanceElementAttributes).Element.Instance.Model;
			SELDAZOGeneralSettings ks = SELDAZOGeneralSettings.Get(model);

			// The theme object is resolved through the responsive web theme property of the same
			// settings. It is then wrapped in a new StyleObject.
			return new StyleObject(LanviRa.Utils.PropertiesDefinition.ResponsiveWebThemeProperty.Instance.GetValue(ks).GetKBObject(model));
		}
	}
}
