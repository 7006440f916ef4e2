/*
 * Defines the master page step of the wizard: its title, icons and HTML, and what runs when the
 * step is activated or skipped. OnActivate validates the chosen master page and clears the content
 * placeholder and sample components. It then selects the current master page through the script
 * methods, so the element list and preview are sent to the page. MasterPageItems builds the
 * serializable element list from the master page description and overlays the saved enabled flags
 * and property values.
 */
using LanviRa.KBUtilities;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
    public partial class MasterPagesPage : Page
	{
		/// <summary>
		/// Reinitializes master page state when Result's master page changes; sender must be the
		/// State, or the cast throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Result_MasterPageChanged(object sender, EventArgs e)
		{
			LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.InitializeMasterPage((LanviRa.KBUtilities.DesignSystemConfiguration.State)sender);
		}

		public override string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "Master page";
			}
		}

		public override string SelectedIconName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "MasterPage_Selected.svg";
			}
		}

		public override string UnselectedIconName
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return "MasterPage_Normal.svg";
			}
		}

		public override string Html
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.MasterPagesPageHtml.Html;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void OnActivate()
		{
			// Validation runs before the position lookup; the position is 0-based, hence the +1
			// passed to SetMasterPage.
			LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(base.Result);
			this.Result.PreviewProvider.ObjectInContentPlaceHolder = null;
			this.Result.PreviewProvider.ClearSampleComponents();
			((JavascriptMethods)this.JavascriptMethodsClass).SetMasterPage(base.Result.DscTheme.GetMasterPagePosition(base.Result.MasterPage) + 1);
			base.OnActivate();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool OnSkipped()
		{
			// The master page is validated on skip as well as on activation.
			LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.CheckMasterPage(base.Result);
			return base.OnSkipped();
		}

		/// <summary>
		/// Built lazily with yield, so each enumeration creates new items from the current Result
		/// state.
		/// </summary>
		private IEnumerable<MasterPageItem> MasterPageItems
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Element element in this.Result.MasterPageDescription.Elements)
				{
					MasterPageItem item = new MasterPageItem();
					item.Id = element.Id;
					// Enabled and Checked both start from the element's availability for the
					// theme's style object.
					item.Enabled = element.Available(this.Result.DscTheme.StyleObject);
					item.Checked = element.Available(this.Result.DscTheme.StyleObject);
					item.Controls = new List<Control>();

					LanviRa.Utils.Settings.DesignSystemConfigurationWizard.MasterPageItemValue itemValue = LanviRa.KBUtilities.DesignSystemConfiguration.Helpers.GetMasterPageItemValue(this.Result.MasterPageItemsValues, element.Id);
					if (itemValue != null)
					{
						// A saved value can only uncheck an item, so an unavailable element stays
						// unchecked even if it was saved as enabled.
						item.Checked = itemValue.Enabled && element.Available(this.Result.DscTheme.StyleObject);
					}

					foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Control elementControl in element.Controls)
					{
						Control control = new Control();
						control.Properties = new List<Control.ConfigProperty>();
						foreach (LanviRa.KBUtilities.DesignSystemConfiguration.Control.ConfigProperty elementProperty in elementControl.Properties)
						{
							Control.ConfigProperty property = new Control.ConfigProperty();
							property.ControlId = elementProperty.ControlId;
							property.Type = elementProperty.Type;
							property.Value = elementProperty.Value;

							// A saved property value overrides the default; a missing item value
							// or property keeps the default.
							string value = itemValue?.GetPropertyByName(elementProperty.ControlName, elementProperty.PropertyName)?.Value;
							if (value != null)
							{
								property.Value = value;
							}
							control.Properties.Add(property);
						}
						item.Controls.Add(control);
					}
					yield return item;
				}
			}
		}
	}
}
