namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	using System;
	using System.Runtime.CompilerServices;
	using System.Windows.Forms;

	using Artech.Architecture.UI.Framework.Services;
	using Jalnora.SELDAZO.Common.DesignSystemCfg;
	using LanviRa.Utils.Preview;
	using LanviRa.Utils.UI;

	/// <summary>
	/// Form that hosts all of the DSC wizard pages
	/// </summary>
	public partial class DSCwizard : WizardForm
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OpenFontDlgButton_Click(SizableItem item, FontCfgProperty fontCfgProperty, CSS cSS, Control sizeCtl)
		{
			ChangeFontCfgPropertyDialog changeFontCfgPropertyDialog = new ChangeFontCfgPropertyDialog();
			FormSizeAndPositionSettings settings = new FormSizeAndPositionSettings("ChangeFontCfgPropertyDialog");
			settings.RestoreSizeAndPosition(changeFontCfgPropertyDialog);
			changeFontCfgPropertyDialog.FontCfgProperty = fontCfgProperty;
			DialogResult dialogResult = changeFontCfgPropertyDialog.ShowDialog(UIServices.Environment.MainWindow);
			// Saved whatever the dialog result, so a cancelled dialog still keeps the size and
			// position it was left at.
			settings.SaveSizeAndPosition(changeFontCfgPropertyDialog);
			if (dialogResult != DialogResult.OK)
			{
				return;
			}
			// While the flag is set, refreshes triggered by writing the size text into the control
			// skip the preview, so the dialog's change redraws it once, in the CfgPropertyChanged
			// call below.
			IgnoreSizPreviewChanges = true;
			sizeCtl.Text = fontCfgProperty.Size.DecimalValue.ToString();
			IgnoreSizPreviewChanges = false;
			CfgPropertyChanged(item, fontCfgProperty, cSS);
		}

		/// <summary>
		/// Creates a numeric control for a size property
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private NumericUpDown CreateSizeControl(CSS cSS, SizableItem item, SizeCfgProperty sizeCfgProperty)
		{
			NumericUpDown numberCtl = new NumericUpDown();
			// Maximum is raised before Value is set, so a stored size up to 9999 fits; Value is set
			// before Minimum, so it must not be negative or the setter throws.
			numberCtl.Maximum = 9999;
			numberCtl.Value = sizeCfgProperty.DecimalValue;
			// A MinSize of zero or below falls back to 0, so sizes are never negative.
			numberCtl.Minimum = item.MinSize > 0 ? item.MinSize : 0;
			numberCtl.Dock = DockStyle.Fill;
			// Wide enough for four digits plus the spin buttons, matching the Maximum of 9999.
			numberCtl.Width = GetTextWidth("9999", numberCtl.Font) + SystemInformation.VerticalScrollBarWidth;
			numberCtl.ValueChanged += (sender, args) => SizableItemValue_TextChanged(item, sizeCfgProperty, numberCtl.Text, cSS);
			return numberCtl;
		}

		/// <summary>
		/// Changes the combo box width to fit the richest ComboBoxItem or the DropDownWidth to fit the richest ComboBoxItem
		/// if the ComboBoxItem takes more space than the ComboBox
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AdjustComboBoxWidth(ComboBox comboBox)
		{
			int maxWidth = 0;
			foreach (object current in comboBox.Items)
			{
				maxWidth = Math.Max(maxWidth, GetTextWidth(comboBox.GetItemText(current), comboBox.Font));
			}
			// With no items, the drop-down width ends up as 0.
			comboBox.DropDownWidth = maxWidth;
			if (comboBox.DropDownWidth < comboBox.Width)
			{
				// Shrinks the combo box to its widest item plus room for the arrow; a wider item
				// only widens the drop-down list.
				comboBox.Width = comboBox.DropDownWidth + SystemInformation.VerticalScrollBarWidth;
			}
		}

		/// <summary>
		/// A CfgProperty is changed in the designBench
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SizableItemValue_TextChanged(SizableItem sizableItem, SizeCfgProperty sizeCfgProperty, string value, CSS cSS)
		{
			if (string.IsNullOrEmpty(value))
			{
				// An empty text clears the property rather than setting it to zero.
				sizeCfgProperty.Value = null;
			}
			else
			{
				decimal value3 = default(decimal);
				// Text that does not parse leaves value3 at 0, which is then stored as the size.
				decimal.TryParse(value, out value3);
				sizeCfgProperty.DecimalValue = value3;
			}
			CfgPropertyChanged(sizableItem, sizeCfgProperty, cSS);
		}

		// The comboBox with the values for a CfgProperty 
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CfgPropertyComboBox_SelectedValueChanged(SizableItem sizableItem, CfgProperty cfgProperty, object currentValue, CSS cSS)
		{
			if (currentValue == null)
			{
				return;
			}
			// The keep-current entry leaves the property and the style sheet untouched.
			if (currentValue as string == cfgProperty.KEEP_CURRENT_CFG)
			{
				return;
			}
			cfgProperty.Value = currentValue.ToString();
			CfgPropertyChanged(sizableItem, cfgProperty, cSS);
		}

		/// <summary>
		/// A CfgProperty is changed in the designbench
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CfgPropertyChanged(SizableItem sizableItem, CfgProperty cfgProperty, CSS cSS)
		{
			// Each property is written to the item's own class and to every synched class, so they
			// stay identical.
			foreach (ValueTuple<string, string, string, string> current in cfgProperty.PropertiesToSet)
			{
				cSS.SetProperty(sizableItem.ClassName, current.Item1, current.Item4);
				foreach (SynchedClass synchedClass in sizableItem.SynchedClasses)
				{
					cSS.SetProperty(synchedClass.Name, current.Item1, current.Item4);
				}
			}
			// The style sheet is updated even when the preview refresh below is being skipped.
			PagePreviewProvider.UpdateCss(cSS.GetText());
			SelectedSizesPreviewChanged();
		}

		// Refresh preview if sizes have been changed from the SelectSizeForm
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SelectedSizesPreviewChanged()
		{
			if (IgnoreSizPreviewChanges)
			{
				return;
			}
			// The other previews are flagged stale, so they rebuild with the new styles.
			SelectMasterPageUpdated = false;
			SelectLayoutPreviewUpdated = false;
			SelectedSizesPreviewUpdated = false;
			SelectThemeColorsPreviewUpdated = false;
			RefreshSelectSizesPreview();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshSelectSizesPreview()
		{
			SizingPreviewCtl.HTML = GetPreviewHtmlNoHighlight();
			SelectedSizesPreviewUpdated = true;
		}
	}
}
