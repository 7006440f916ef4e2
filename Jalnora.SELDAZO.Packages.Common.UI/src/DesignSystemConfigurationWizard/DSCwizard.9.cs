/*
 * Shows the selected color scheme's colors in a grid and builds an HTML preview of the master page
 * with the chosen colors applied. GetPreviewHTML recolors img elements in the provider's body
 * document and tags each with its image object. It then marks elements that use the selected
 * palette color and merges the body with CSS whose url() images are recolored. Last, it swaps
 * every changed stored hex color for its selected one. The two wrapper methods clear shared state
 * (the provider's Referrer, or SelectedColorPaletteColor) around that call and put it back
 * afterward. Grid events write edited colors into WizardResult.SelectedColorSchemeColors and
 * refresh the preview.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using Artech.Architecture.UI.Framework;
using Artech.Architecture.Common.Services;
using System.Xml;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.Preview;
using LanviRa.Utils.ColorHandling;
using System.IO.Compression;
using System.Drawing.Imaging;
using Jalnora.SELDAZO.Common.ThemesManagment;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class DSCwizard : WizardForm
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
private void ColorSchemeColorsList_Reload()
		{
			// The flag is true only while the rows are being rebuilt.
			LoadingColorsList = true;
			ColorSchemeColorsListCtl.Rows.Clear();
			// Sorting by color name gives a stable row order. Each row holds name, selected hex,
			// an empty sample cell and the button text, so the column indices are 0 to 3.
			foreach (KeyValuePair<string, HtmlColorMap> ColorScheme in WizardResult.SelectedColorSchemeColors.OrderBy(l => l.Key))
			{
				int rowIdx = ColorSchemeColorsListCtl.Rows.Add(new object[] { ColorScheme.Key, ColorScheme.Value.SelectedHtmlColor, "", "Change" });
				// The sample background is parsed from the hex string just placed in the color
				// column.
				ColorSchemeColorsListCtl.Rows[rowIdx].Cells[ColorSampleColumn.Name].Style.BackColor = ImageColorConverter.HexStringToColor((string)ColorSchemeColorsListCtl.Rows[rowIdx].Cells[ColorColumn.Name].Value);
				// Matching SelectionBackColor keeps the sample visible while its row is selected.
				ColorSchemeColorsListCtl.Rows[rowIdx].Cells[ColorSampleColumn.Name].Style.SelectionBackColor = ColorSchemeColorsListCtl.Rows[rowIdx].Cells[ColorSampleColumn.Name].Style.BackColor;
			}
			LoadingColorsList = false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
public string GetMasterPagePreviewHTML()
		{
			// Both Referrer and MasterPage are saved and restored, though only Referrer is cleared
			// here, so the provider ends in the state it started in.
			KBObject previousReferrer, previousMasterPage;
			previousReferrer = PagePreviewProvider.Referrer;
			previousMasterPage = PagePreviewProvider.MasterPage;
			PagePreviewProvider.Referrer = null;
			string Html = GetPreviewHtmlNoHighlight();
			PagePreviewProvider.Referrer = previousReferrer;
			PagePreviewProvider.MasterPage = previousMasterPage;
			return Html;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
public string GetPreviewHtmlNoHighlight()
		{
			// With no palette color selected, HighlightPreview adds no K2BT_Dashed classes.
			string PreviousColor = WizardResult.SelectedColorPaletteColor;
			WizardResult.SelectedColorPaletteColor = null;
			string Html = GetPreviewHTML();
			WizardResult.SelectedColorPaletteColor = PreviousColor;
			return Html;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
public string GetPreviewHTML()
		{
			// This node is edited in place: src, data-k2bt-imageobject and class attributes are
			// rewritten.
			XmlNode htmlBodyDoc = PagePreviewProvider.GetHtmlDocBody;
			foreach (XmlNode imgNode in htmlBodyDoc.SelectNodes("//img[@src]"))
			{
				Bitmap Img = null;
				string Filename = null;
				string src = imgNode.SelectSingleNode("@src").Value;
				// 22 is the length of the "data:image/png;base64," prefix. Filename stays null for
				// inline images.
				if (src.IndexOf("data:image/png;base64,", StringComparison.InvariantCulture) == 0)
				{
					using (MemoryStream base64Image = new MemoryStream(Convert.FromBase64String(src.Substring(22))))
						Img = new Bitmap(System.Drawing.Image.FromStream(base64Image));
				}
				else
				{
					// If the file is missing, Img stays null and the node is left untouched.
					string XmlImageFilePath = FileUtils.UrlToFile(src);
					try
					{
						Img = new Bitmap(System.Drawing.Image.FromFile(XmlImageFilePath));
						Filename = Path.GetFileName(XmlImageFilePath);
					}
					catch (FileNotFoundException) { }
				}
				if (Img != null)
				{
					string Path = null;
					string ColorReferenced = null;
					// An explicit data-lanvira-imageColor attribute wins. Otherwise the image
					// object is found by file name, and the first theme color in it is used. Path
					// is set only on that branch.
					XmlAttribute selectedHighlightThemeColorAttr = (XmlAttribute)imgNode.SelectSingleNode("@data-lanvira-imageColor");
					if (selectedHighlightThemeColorAttr != null)
					{
						ColorReferenced = selectedHighlightThemeColorAttr.Value;
					}
					else
					{
						LanviRaPreviewProvider.GetImageObjectNameByFileName(Filename, out string FirstColorName, out Path);
						ColorReferenced = WizardResult.SelectedThemeItem.Value.ColorsInImage(Path).FirstOrDefault();
					}
					// Only colors present in the current scheme take part.
					if (ColorReferenced != null && WizardResult.SelectedColorSchemeColors != null && WizardResult.SelectedColorSchemeColors.ContainsKey(ColorReferenced))
					{
						HtmlColorMap ColorMap = WizardResult.SelectedColorSchemeColors[ColorReferenced];
						if (ColorMap.Changed)
						{
							// Recolored pixels are re-encoded as an inline PNG data URI, so the
							// preview needs no file on disk.
							Img = ImageColorConverter.ConvertImage(Img, ColorMap.StoredColor, ColorMap.SelectedColor);
							using (MemoryStream base64Img = new MemoryStream())
							{
								Img.Save(base64Img, ImageFormat.Png);
								string Base64Image = Convert.ToBase64String(base64Img.ToArray());
								imgNode.SelectSingleNode("@src").Value = "data:image/png;base64," + Base64Image;
							}
						}
						Img.Dispose();
						// Stores the image object name so HighlightPreview can find this img
						// through data-k2bt-imageobject.
						if (Path != null)
						{
							XmlAttribute imageObjectAttr = (XmlAttribute)imgNode.SelectSingleNode("@data-k2bt-imageobject");
							if (imageObjectAttr == null)
							{
								imageObjectAttr = imgNode.OwnerDocument.CreateAttribute("data-k2bt-imageobject");
								imgNode.Attributes.Append(imageObjectAttr);
							}
							imageObjectAttr.Value = Path;
						}
					}
				}
			}
			// Highlighting runs after the image loop so it can read the data-k2bt-imageobject
			// attributes just written.
			HighlightPreview(htmlBodyDoc);
			string MasterPage = PagePreviewProvider.CombineWebPanelMasterPage(htmlBodyDoc.OuterXml, ChangeThemeImagesColors(PagePreviewProvider.StoredCss, WizardResult.SelectedColorSchemeColors));
			if (WizardResult.SelectedColorSchemeColors != null)
			{
				// A literal, case-insensitive text swap over the whole page. For example, stored
				// "#1A2B3C" with selected "#FF0000" turns every "#1a2b3c" into "#FF0000".
				foreach (HtmlColorMap ColorScheme in WizardResult.SelectedColorSchemeColors.Values)
				{
					if (ColorScheme.Changed)
						MasterPage = Regex.Replace(MasterPage, Regex.Escape(ColorScheme.StoredHtmlColor), ColorScheme.SelectedHtmlColor, RegexOptions.IgnoreCase);
				}
			}
			return MasterPage;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
private string ChangeThemeImagesColors(string css, Dictionary<string, HtmlColorMap> selectedColorSchemeColors)
		{
			if (selectedColorSchemeColors == null)
				return css;
			// Only the path inside each url('...') match is passed to ChangeThemeImageColor,
			// and the return value is put back inside the url(' wrapper.
			css = Regex.Replace(css, @"url\('(.*?)'\)", m => "url('" + ChangeThemeImageColor(m.Groups[1].Value, selectedColorSchemeColors) + "')", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			return css;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
private string ChangeThemeImageColor(string src, Dictionary<string, HtmlColorMap> selectedColorSchemeColors)
		{
			// A missing file falls through the catch, and the original src is returned unchanged.
			string sourceImagePath = FileUtils.UrlToFile(src);
			Bitmap bitmap = null;
			try
			{
				using (bitmap = new Bitmap(System.Drawing.Image.FromFile(sourceImagePath)))
				{
					string Filename = Path.GetFileName(sourceImagePath);
					LanviRaPreviewProvider.GetImageObjectNameByFileName(Filename, out string FirstColorName, out string ImagePath);
					string ThemeColorName = WizardResult.SelectedThemeItem.Value.ColorsInImage(ImagePath).FirstOrDefault();
					if (ThemeColorName != null && selectedColorSchemeColors.ContainsKey(ThemeColorName))
					{
						HtmlColorMap ColorMap = selectedColorSchemeColors[ThemeColorName];
						if (ColorMap.Changed)
						{
							using (Bitmap resultBitmap = ImageColorConverter.ConvertImage(bitmap, ColorMap.StoredColor, ColorMap.SelectedColor))
							{
								// For example, FirstColorName "Base", ImagePath "logo", color
								// "Primary" and file "logo.png" give "Base_logo_Primary.png" in
								// the temp folder. The same inputs reuse the same name on every
								// preview.
								string TempFileConverted = Path.Combine(Path.GetTempPath(), FirstColorName + "_" + ImagePath + "_" + ThemeColorName + Path.GetExtension(Filename));
								resultBitmap.Save(TempFileConverted);
								src = FileUtils.FileToUrl(TempFileConverted);
							}
						}
					}
				}
			}
			catch (FileNotFoundException) { }
			return src;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
private void HighlightPreview(XmlNode htmlBodyDoc)
		{
			if (WizardResult.SelectedColorPaletteColor != null)
			{
				PreviewColor ColorWithReferrers = PagePreviewProvider.GetPreviewColor(WizardResult.SelectedColorPaletteColor);
				if (ColorWithReferrers != null)
				{
					foreach (ReferrerClass Referrer in ColorWithReferrers.ReferrerClasses)
					{
						// add the highlight style to class of this type
						XmlNode colorNodeFound = htmlBodyDoc.SelectSingleNode("//*[contains(@class,'" + Referrer.Name + "')]");
						if (colorNodeFound != null)
							AddClass(colorNodeFound, "K2BT_Dashed");
					}
				}
				// Images are scanned only when the theme cache reports at least one image
				// containing this color.
				if (ThemesCache.GetImagesWithColor(WizardResult.SelectedColorPaletteColor).FirstOrDefault() != null)
				{
					foreach (XmlNode imgNode in htmlBodyDoc.SelectNodes("//img[@data-k2bt-imageobject]"))
					{
						XmlAttribute imageObjectAttr = (XmlAttribute)imgNode.SelectSingleNode("@data-k2bt-imageobject");
						foreach (string ColorName in WizardResult.SelectedThemeItem.Value.ColorsInImage(imageObjectAttr.Value))
						{
							// The break marks each image once, even if the color appears in it
							// more than once.
							if (ColorName == WizardResult.SelectedColorPaletteColor)
							{
								AddClass(imgNode, "K2BT_Dashed");
								break;
							}
						}
					}
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
private void AddClass(XmlNode node, string HighlightClass)
		{
			XmlAttribute classAttr = (XmlAttribute)node.SelectSingleNode("@class");
			// A missing class attribute is created empty. An existing value gets a space
			// separator, so "btn" becomes "btn K2BT_Dashed". The class is not checked for
			// duplicates.
			if (classAttr == null)
			{
				classAttr = (XmlAttribute)node.OwnerDocument.CreateNode(XmlNodeType.Attribute, "class", "");
				node.Attributes.Append(classAttr);
			}
			if (!string.IsNullOrEmpty(classAttr.Value))
				classAttr.Value += " ";
			classAttr.Value += HighlightClass;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
private void ColorSchemeListCtl_SelectedIndexChanged(object sender, EventArgs e)
		{
			// InitializingColors suppresses this handler while the list is filled by code.
			if (!InitializingColors)
			{
				WizardResult.SelectedColorSchemeName.Value = (string)ColorSchemeListCtl.SelectedItem;
				if (!string.IsNullOrEmpty(WizardResult.SelectedColorSchemeName))
				{
					// Order matters: the scheme's colors are loaded first, then the grid is
					// rebuilt from them, then the preview is refreshed.
					UpdateSchemeColorsList();
					ColorSchemeColorsList_Reload();
					RefreshThemeColorsPreview();
				}
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
private void ColorSchemeColorsList_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// Index 1 is the hex color column, which is edited in place.
			if (e.ColumnIndex == 1)
			{
				ColorSchemeColorsListCtl.BeginEdit(true);
				return;
			}
			if (e.ColumnIndex == 3)
			{
				// Pressed "Change" button
				colorDialog.FullOpen = true;
				if (colorDialog.ShowDialog() == DialogResult.OK)
				{
					// ChangingColor stays true while the map, grid cell and preview are updated.
					ChangingColor = true;
					string ColorName = (string)ColorSchemeColorsListCtl.Rows[e.RowIndex].Cells[ColorIdColumn.Name].Value;
					HtmlColorMap ColorMap = WizardResult.SelectedColorSchemeColors[ColorName];
					ColorMap.SelectedHtmlColor = ImageColorConverter.ColorToHexString(colorDialog.Color);
					// Writing the map back keeps the dictionary entry current whether HtmlColorMap
					// is a value or a reference type.
					WizardResult.SelectedColorSchemeColors[ColorName] = ColorMap;
					DataGridViewCell ColorCell = ColorSchemeColorsListCtl.Rows[e.RowIndex].Cells[ColorColumn.Name];
					DataGridViewCell ColorSampleCell = ColorSchemeColorsListCtl.Rows[e.RowIndex].Cells[ColorSampleColumn.Name];
					ColorCell.Value = WizardResult.SelectedColorSchemeColors[ColorName].SelectedHtmlColor;
					ColorSampleCell.Style.SelectionBackColor = ColorSampleCell.Style.BackColor;
					UpdateSelectThemeColorsPreview();
					ChangingColor = false;
				}
			}
		}
	}
}
