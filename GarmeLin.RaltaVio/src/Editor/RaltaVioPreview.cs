/*
 * Adds a "Show Preview" editor command and the provider that feeds the pattern preview. The
 * command builds a RaltaVioPatternPreviewProvider for the selected element and hands it to
 * LanviRaPreviewWindow. The provider answers the preview's questions: which instance, key and
 * pattern GUID to use, which DKT names to render, which style object applies and which controls to
 * hide.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Preview;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Udm.Framework;
using SELDAZO.Packages.Editors.UI;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.RaltaVio.Editor
{
	internal class CommandShowPreview : PatternEditorCommand
	{
		public override string Text
		{
			get { return "Show Preview"; }
		}

		public override void Exec(CommandData cmdData)
		{
			LanviRaPreviewWindow.GetPreviewWindow(new RaltaVioPatternPreviewProvider(this.BaseElement));
		}

		/// <summary>
		/// Keeps the base status, then shows the command only when the element's type is in
		/// supportedElements.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			base.Query(cmdData, status);
			status.Visible(supportedElements.Contains(this.BaseElement.Type));
		}
	}



	public partial class RaltaVioPatternPreviewProvider : PatternPreviewProvider
	{
		/// <summary>
		/// Passes every instance change on to the base InstanceChanged and ignores the event
		/// details.
		/// </summary>
		private void PatternPart_InstanceChanged(object sender, InstanceChangedEventArgs e)
		{
			InstanceChanged();
		}

		/// <summary>
		/// Uses the instance's own Theme first. If none is set, it reads a theme reference from the
		/// model's general settings. If that reference is also absent, it returns null.
		/// </summary>
		protected override KBObject GetStyleObject()
		{
			RaltaVioInstance instance = RaltaVioInstance.Load(m_element.Instance as PatternInstance);
			KBObject styleObject = instance.Theme;
			if (styleObject == null)
			{
				// The setting read depends on the output type: a responsive instance uses
				// ResponsiveWebThemeProperty's name, any other uses "Theme".
				string propDef = instance.IsGeneratingResponsive ? ResponsiveWebThemeProperty.Instance.Name : "Theme";
				K2BGeneralSettings settings = K2BGeneralSettings.GetK2BGeneralSettings(instance.Model);
				if (settings.GetPropertyValue<KBObjectReference>(propDef) != null)
				{
					styleObject = settings.GetPropertyValue<KBObjectReference>(propDef).GetKBObject(instance.Model);
				}
			}
			return styleObject;
		}

		public override EntityKey GetObjectKey()
		{
			return m_instanceKey;
		}

		public override Guid GetPatternGuid()
		{
			// Returns the Prompt pattern GUID whatever the element's instance is.
			return K2BPattern.Prompt.Guid;
		}

		public override PatternInstance GetPatternInstance()
		{
			return m_element.Instance as PatternInstance;
		}

		public override string GetWebFormDKT()
		{
			// Pairs with GetVariablesDKT below; both name the Prompt templates used to render the
			// preview.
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
			// Each filter attribute whose "visible" property is false hides two controls, its
			// variable "&" + name and its container "LanviRaTable_AttributeContainer" + name; for
			// a filter named X that gives "&X" and "LanviRaTable_AttributeContainerX".
			return m_element.SelectElements(@"//filterAttribute").Where(v => !v.Attributes.GetPropertyValue<bool>("visible")).SelectMany(v => new string[] { "&" + v.Attributes.GetPropertyValue<string>("name"), "LanviRaTable_AttributeContainer" + v.Attributes.GetPropertyValue<string>("name") }).ToList();
		}
	}
}
