/*
 * Builds the theme-selection page of the wizard. SelectTheme_Initialize reads the themes of the
 * design system configuration and matches each one to a theme object in the xpz export. It then
 * attaches the master pages that reference each theme and copies inherited collections from base
 * themes. Finally it lays out one clickable tile per theme in a three-column grid and picks an
 * initial selection. Each tile built by GetThemeImage carries its ThemeItem in Tag, and every
 * click on it goes to ThemeImage_Click. ThemeImage_Click stores the choice in WizardResult, shows
 * the marker bar on that tile only, and raises SelectedTheme_Changed.
 */
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Properties;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Language;
using Jalnora.Architecture.UI.Framework;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Core;
using Jalnora.Common.Framework.Layout;
using Jalnora.Common.Framework.Organizer;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.ImportExport;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Infrastructure.WBP;
using Jalnora.SELDAZO.ObjectDesigner.Builds;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Properties.WBP;
using Jalnora.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using LanviRa.Utils;
using LanviRa.Utils.ImportExport;
using Jalnora.Lanvira.Utils.UI;
using LanviRa.KBUtilities;
using Jalnora.SELDAZO.ObjectDesigner.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class DSCwizard : WizardForm
	{

		#region SelectTheme pages

		void SelectTheme_Initialize()
		{
			// The list is recreated on every call, so running the initialization again does not
			// duplicate themes.
			AvailableThemes = new List<ThemeItem>();

			foreach(Jalnora.SELDAZO.Common.DesignSystemCfg.Theme gxTheme in GetDesignSystemCfg().Themes)
			{
				IExportItem gxRelatedTheme = GetXpz().GetFirstByGuid (typeof(Jalnora.Genexus.Common.Objects.Theme).GUID, gxTheme.Name);
				// A configured theme with no matching theme object in the xpz is reported and
				// skipped, so it gets no tile.
				if(gxRelatedTheme==null)
				{
					Error ("DSC theme \"" + gxTheme.Name + "\" not found in \"" + GetXpz().FullXpzFileName + "\".");
					continue;
				}
				ThemeItem themeItem = new ThemeItem(gxTheme.Name, gxRelatedTheme.GetPropertyValue<string>(Properties.Description))
					{
						DefaultUX = gxTheme.DefaultUX,
						DefaultColorSchemeName = gxTheme.DefaultColorSchemeName,
						SampleImageFile = gxTheme.SampleImageFile,
						BasedOnThemeName = gxTheme.BasedOnThemeName
					};				
				AvailableThemes.Add(themeItem);

				// Only themes without a base copy their own collections here; derived themes
				// receive theirs in the third pass below.
				if(gxTheme.BasedOnThemeName==null)
				{
					foreach (WebLayoutSet item in gxTheme.WebLayoutSets)
						themeItem.WebLayoutSets.Add(item);
					foreach (ColorSchemeDescription item in gxTheme.ColorSchemes)
						themeItem.ColorSchemes.Add(item);
					foreach (ImageDescription item in gxTheme.Images)
						themeItem.Images.Add(item);
					foreach (ItemsGroup item in gxTheme.ItemsGroups)
						themeItem.ItemsGroup.Add(item);
				}
			}
			
			// Second pass: master pages are web panels whose Type property is MasterPage, attached
			// to the theme named by their Theme reference.
			foreach (IExportItem item in GetXpz().ObjectsInXpz)
			{
				KBObjectReference themeRef = null;
				if(item.TypeGuid!=typeof(WebPanel).GUID)
					continue;

				XmlNode xmlNode = GetXpz().GetXmlPropertiesItem (item.Key, item.TypeGuid);
				if(xmlNode==null)
					continue;
				if(WbpProperties.Type.GetValue(xmlNode)!=Type_Enum.MasterPage)
					continue;

				themeRef = 
					(KBObjectReference)Jalnora.Common.Properties.Reference.Get(WbpProperties.Theme, xmlNode, Jalnora.Common.Properties.Reference.KeyName);
				if(themeRef == null || themeRef == KBObjectReference.Empty)
					continue;

				// A master page whose theme is not in AvailableThemes, for example one skipped
				// above, is ignored.
				ThemeItem themeItem = AvailableThemes.FirstOrDefault (dg=>dg.Name==themeRef.Name);
				if(themeItem != null)
					themeItem.MasterPages.Add(new WebPanelItem(item.Guid.ToString(), item.GetPropertyValue<string>(Properties.Description)));
			}
			
			// Third pass runs after every theme has been added, so a base theme is found wherever
			// it sits in the list. The derived theme takes over the base theme's collection
			// objects and DefaultUX. Its own MasterPages are kept.
			foreach(ThemeItem themeItem in AvailableThemes)
			{
				if(themeItem.BasedOnThemeName!=null)
				{
					ThemeItem themeItemBasedOnTo = AvailableThemes.FirstOrDefault (dg=>dg.Name==themeItem.BasedOnThemeName);
					if(themeItemBasedOnTo!=null)
					{
						themeItem.ColorSchemes = themeItemBasedOnTo.ColorSchemes;
						themeItem.DefaultUX = themeItemBasedOnTo.DefaultUX;
						themeItem.ItemsGroup = themeItemBasedOnTo.ItemsGroup;
						themeItem.Images = themeItemBasedOnTo.Images;
						themeItem.WebLayoutSets = themeItemBasedOnTo.WebLayoutSets;
					}
					else
						Error ("DSC theme \"" + themeItem.Name + "\" is based on theme \"" + themeItem.BasedOnThemeName + "\" that is not defined in \"" + GetXpz().FullXpzFileName + "\".");
				}
			}

			AvailableThemesCtl.Controls.Clear();
			AvailableThemesCtl.ColumnStyles.Clear();
			
			AvailableThemesCtl.ColumnCount=3;

			for(int i=0; i<AvailableThemesCtl.ColumnCount; i++)
				AvailableThemesCtl.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f / AvailableThemesCtl.ColumnCount));

			AvailableThemesCtl.RowStyles.Clear();
			// Rows needed for three columns, rounded up: 7 themes give (7-1)/3+1 = 3 rows. With 0
			// themes, -1/3 truncates to 0, giving 1 row.
			AvailableThemesCtl.RowCount = (AvailableThemes.Count()-1)/AvailableThemesCtl.ColumnCount+1;

			for(int i=0; i<AvailableThemesCtl.RowCount; i++)
				AvailableThemesCtl.RowStyles.Add(new RowStyle(SizeType.Percent, 100f / AvailableThemesCtl.RowCount));

			int row = 0;
			int column = 0;
			foreach(ThemeItem themeItem in AvailableThemes)
			{
				// After the third column the tile wraps to the next row, so the fourth theme lands
				// at row 1, column 0.
				if(column > AvailableThemesCtl.ColumnCount-1)
				{
					column = 0;
					row++;
				}
				AvailableThemesCtl.Controls.Add(GetThemeImage(themeItem), column, row);
				column++;			
			}

			// Cleared first so a selection from an earlier run never survives if no tile matches.
			WizardResult.SelectedThemeItem.Value = null;

			// Preselected theme
			if(!String.IsNullOrEmpty(GenexusDesignSystemService.Configuration.DesignSystemConfigurationWizard.SelectedThemeName))
			{
				for (int i = 0; i < AvailableThemesCtl.Controls.Count; i++)
				{				
					// Tiles carry their ThemeItem in Tag, set by GetThemeImage.
					ThemeItem themeItem = AvailableThemesCtl.Controls[i].Tag as ThemeItem;
					if (themeItem != null)
					{
						if(themeItem.Name == GenexusDesignSystemService.Configuration.DesignSystemConfigurationWizard.SelectedThemeName)
						{
							WizardResult.SelectedThemeItem.Value = themeItem;
							break;
						}
					}
				}
			}
			// Falls back to the first tile. The selection stays null when there are no themes.
			if(WizardResult.SelectedThemeItem.Value==null && AvailableThemesCtl.Controls.Count > 0)
				WizardResult.SelectedThemeItem.Value = AvailableThemesCtl.Controls[0].Tag as ThemeItem;
		}

		Control GetThemeImage(ThemeItem themeItem)
		{
			TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
			tableLayoutPanel.RowCount = 3;
			tableLayoutPanel.ColumnCount = 3;
			tableLayoutPanel.Tag = themeItem;
			tableLayoutPanel.Dock = DockStyle.Fill;
			
			// Three rows: a 30-pixel title, the sample image taking the remaining height, and a
			// 10-pixel selection bar.
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 10));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100)); 

			Label lbl = new Label();
			lbl.Dock = DockStyle.Top;
			lbl.AutoSize = true;
			lbl.Text = themeItem.Description;
			lbl.TextAlign = ContentAlignment.MiddleCenter;
			lbl.Font = new Font(lbl.Font.FontFamily, 14);
			lbl.Click += (s,e) => ThemeImage_Click(themeItem);
			tableLayoutPanel.Controls.Add(lbl, 0, 0);
			
			PictureBox pictureBox = new PictureBox();
			pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
			pictureBox.Dock = DockStyle.Top;
			pictureBox.Height = 260;
			pictureBox.Margin = new Padding(5);
			pictureBox.BackColor = Color.FromArgb(245, 245, 245);
			// With no sample image file, or a file whose loading fails with an IOException, the
			// LockRed resource is shown instead.
			if(themeItem.SampleImageFile != null)
			{
				try
				{pictureBox.Image = System.Drawing.Image.FromFile(themeItem.SampleImageFile);}
				catch (IOException)
				{pictureBox.Image = Resources.LockRed;}
			}
			else 
				pictureBox.Image = Resources.LockRed;
			pictureBox.Click += (s,e) => ThemeImage_Click(themeItem);
			tableLayoutPanel.Controls.Add(pictureBox, 0, 1);

			// Added third, so it is Controls[2] of the tile, the index ThemeImage_Click toggles to
			// mark the selection.
			HorizontalLine hl = new HorizontalLine();
			hl.Height=10;
			hl.Dock=DockStyle.Fill;
			hl.BackColor=selectedThemeColor;
			tableLayoutPanel.Controls.Add(hl, 0, 2);

			// The title, the image and the panel itself all route clicks to the same handler.
			tableLayoutPanel.Click += (s,e) => ThemeImage_Click (themeItem);

			return tableLayoutPanel;
		}

		void ThemeImage_Click(ThemeItem themeItem)
		{
			WizardResult.SelectedThemeItem.Value = themeItem;
			foreach (Control control in AvailableThemesCtl.Controls)
			{
				// Compares by reference against the tile's Tag, so only the tile holding this
				// exact ThemeItem shows its bar. A null themeItem hides every bar.
				if((object)themeItem == control.Tag)
				{
					control.Controls[2].Visible = true;
				}
				else
				{
					control.Controls[2].Visible = false;
				}
			}
			SelectedTheme_Changed();
		}

		void SelectTheme_OnActivate()
		{
			// Re-applies the stored selection so the marker bars and SelectedTheme_Changed match
			// it whenever the page is shown.
			ThemeImage_Click(WizardResult.SelectedThemeItem.Value);
		}

		void SelectTheme_OnSkiped()
		{
			// A skipped page still applies the stored selection, so the result stays consistent
			// without user interaction.
			SelectTheme_OnActivate();
		}

		#endregion
	}

}
