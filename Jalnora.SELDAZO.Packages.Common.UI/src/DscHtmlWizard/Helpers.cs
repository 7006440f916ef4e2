/*
 * Builds the live preview for a design-system wizard. It makes sure the chosen master page belongs
 * to the theme, imports that master page into a scratch web panel and keeps one value object per
 * master-page element. It then strips disabled elements from the form XML and from
 * marker-delimited rule text. Finally it renders preview HTML whose recolored images are inlined
 * as base64 PNG. A `State` object carries all shared data between steps: theme, master page, item
 * values, preview provider, CSS and selected colors. `CheckMasterPage` should run before
 * `InitializeMasterPage`, because the import reads `result.MasterPage.Name`.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Packages.Common.UI.MasterPage;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.Preview;
using static LanviRa.Utils.Settings.DesignSystemConfigurationWizard;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace Jalnora.SELDAZO.Packages.Common.UI.DscHtmlWizard
{
	public static class Helpers
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void CheckMasterPage(State result)
		{
			// Falls back to the theme's default master page when none is chosen or the chosen one
			// is not part of the current theme.
			if (result.MasterPage == null || !result.DscTheme.HasMasterPage(result.MasterPage))
			{
				result.MasterPage = result.DscTheme.DefaultMasterPage;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitializeMasterPage(State result)
		{
			// Parent objects may not be created, so the import only fills the preview panel given
			// to it.
			ImportOptions importOptions = ImportExport.DefaultImportOptions;
			importOptions.AllowCreateParentObjects = false;
			// A new web panel is created on every call, so earlier preview content is never
			// reused.
			result.PreviewProvider.PreviewObject = new WebPanel(LanviRa.Utils.Context.Model);
			XmlNode xmlNode = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(result.MasterPage.Name);
			// When the package holds no XML for this master page, the method stops here, leaving
			// the panel empty and the item values unchanged.
			if (xmlNode == null)
			{
				return;
			}
			ImportExport.ImportInObject(xmlNode.OuterXml, importOptions, result.PreviewProvider.PreviewObject);
			// The provider is told the form changed before the options are read, so `WebFormPart`
			// reflects the imported form. Control removal then acts on the document given back by
			// `RestoreOriginalWebForm`.
			result.PreviewProvider.WebFormDocumentChanged();
			Helpers.LoadMasterPageOptions(result, result.PreviewProvider.WebFormPart);
			Helpers.InitializeMasterPageItemValues(result);
			result.PreviewProvider.RestoreOriginalWebForm();
			Helpers.RemoveUnusedControls(result.MasterPageItemsValues, result.PreviewProvider.WebFormDocument);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void InitializeMasterPageItemValues(State result)
		{
			// Existing values, matched case-insensitively by element id, are kept so earlier
			// choices survive; only missing elements get defaults.
			foreach (Element element in result.MasterPageDescription.Elements)
			{
				MasterPageItemValue masterPageItemValue = Helpers.GetMasterPageItemValue(result.MasterPageItemsValues, element.Id);
				if (masterPageItemValue == null)
				{
					// A new item starts enabled only if the element is both enabled and enabled by
					// default.
					masterPageItemValue = new MasterPageItemValue(element.Id, element.EnabledByDefault && element.Enabled);
					foreach (Control control in element.Controls)
					{
						foreach (Control.ConfigProperty prop in control.Properties)
						{
							// The first non-null default for each control/property pair wins. Its
							// sync targets get the same value, e.g. property Color = red with one
							// sync target on control B sets both.
							if (masterPageItemValue.GetPropertyByName(prop.ControlName, prop.PropertyName) == null && prop.Value != null)
							{
								masterPageItemValue.SetPropertyValue(prop.ControlName, prop.PropertyName, prop.Value);
								foreach (Control.ConfigProperty.SynchProperty syncProperty in prop.SyncProperties)
								{
									masterPageItemValue.SetPropertyValue(syncProperty.ControlName, syncProperty.PropertyName, prop.Value);
								}
							}
						}
					}
					result.MasterPageItemsValues.Add(masterPageItemValue);
				}
				// Recomputed for every element, including ones that already had a value, so a
				// change of style object is picked up.
				masterPageItemValue.AllowedInStyle = element.Available(result.DscTheme.StyleObject);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void LoadMasterPageOptions(State result, WebFormPart webFormPart)
		{
			XmlDocument xmlDoc = webFormPart.Document;
			// `First` throws `InvalidOperationException` when the document holds no form.
			MultiFormSerializer.Form patternForm = MultiFormSerializer.GetForms(xmlDoc).First<MultiFormSerializer.Form>();
			foreach (Element master in result.MasterPageDescription.Elements)
			{
				foreach (Control control in master.Controls)
				{
					// Caches the control's XML node and copies its parent's `cellClass` attribute
					// as container classes when present.
					control.Xml = control.GetNode(xmlDoc);
					if (control.Xml != null)
					{
						XmlAttribute cellClass = control.Xml.ParentNode.Attributes["cellClass"];
						if (cellClass != null)
						{
							control.ContainerClasses = cellClass.Value;
						}
					}
					foreach (Control.ConfigProperty prop in control.Properties)
					{
						// Finds the form control whose control-name property equals the configured
						// name, or null when none matches. The control list is fetched again for
						// each property.
						prop.GxControl = patternForm.Handler.GetControls(webFormPart, patternForm.RootElement, false)
							.FirstOrDefault(gv => PropertiesDefinition.ControlNameProperty.Instance.GetValue(gv.Properties) == prop.ControlName);
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static MasterPageItemValue GetMasterPageItemValue(List<MasterPageItemValue> masterPageItemsValues, string id)
		{
			// Case-insensitive match on name; returns null when no item has that id.
			return masterPageItemsValues.FirstOrDefault((MasterPageItemValue x) => Strings.EqualsIgnoreCase(x.Name, id));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string RemoveUnusedEventsCode(List<MasterPageItemValue> masterPageItemValues, StyleObject styleObject, string rules)
		{
			// Rule text is split into blocks by marker lines such as "//- start style=X" and "//-
			// end style=X". With an undefined style, these style blocks are left untouched.
			AllowedStyles allowedStyle = GetAllowedStyle(styleObject);
			if (allowedStyle != AllowedStyles.Undefined)
			{
				// Unwraps blocks for the allowed style: the markers are dropped and the body is
				// kept. Singleline lets the lazy body span lines, stopping at the first matching
				// end marker.
				string pattern = string.Format("//-\\s+start\\s+style={0}\\s*?\\r?\\n(.*?)//-\\s+end\\s+style={1}\\s*?\\r?\\n", allowedStyle, allowedStyle);
				string replacement = "$1";
				RegexOptions options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
				rules = Regex.Replace(rules, pattern, replacement, options);
				// Any style blocks left over (other styles) are removed whole, markers included,
				// and replaced by a newline.
				rules = Regex.Replace(rules, "//-\\s+start\\s+style=.*?//-\\s+end\\s+style=.*?\\s+", "\n", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			foreach (MasterPageItemValue itemValue in masterPageItemValues)
			{
				if (itemValue.Enabled && itemValue.AllowedInStyle)
				{
					// Enabled and allowed items keep their block body without the start and end
					// markers.
					rules = Regex.Replace(rules, "//-\\s+start\\s+" + itemValue.Name + "\\s*?\\r?\\n(.*?)//-\\s+end\\s+" + itemValue.Name + "\\s*?\\r?\\n", "$1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				}
				else
				{
					// Disabled or disallowed items lose their whole block, markers included,
					// replaced by a newline.
					rules = Regex.Replace(rules, "//-\\s+start\\s+" + itemValue.Name + "\\s+.*?//-\\s+end\\s+" + itemValue.Name + "\\s*", "\n", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				}
			}
			return rules;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void RemoveUnusedControls(List<MasterPageItemValue> masterPageItemValues, XmlDocument webFormDocument)
		{
			// Walks the shared description instance rather than the one held in a state object;
			// elements without a stored value are skipped.
			foreach (Element element in MasterPageDescription.Instance.Elements)
			{
				MasterPageItemValue masterPageItemValue = Helpers.GetMasterPageItemValue(masterPageItemValues, element.Id);
				if (masterPageItemValue != null)
				{
					// Controls of disabled items are removed first. The property writes below
					// still run, but find no node for removed controls and return.
					if (!masterPageItemValue.Enabled || !masterPageItemValue.AllowedInStyle)
					{
						foreach (Control ctl in element.Controls)
						{
							Helpers.RemoveWebControl(ctl, webFormDocument);
						}
					}
					foreach (Control control in element.Controls)
					{
						foreach (Control.ConfigProperty controlProperty in control.Properties)
						{
							MasterPagePropertyValue propertyByName = masterPageItemValue.GetPropertyByName(controlProperty.ControlName, controlProperty.PropertyName);
							if (propertyByName != null)
							{
								// Writes the stored value to the control's property and to each of
								// its sync targets in the form XML.
								Helpers.UpdatePropertyValue(controlProperty.ControlName, controlProperty.AttributeName, controlProperty.PropertyName, propertyByName.Value, webFormDocument);
								foreach (Control.ConfigProperty.SynchProperty syncProperty in controlProperty.SyncProperties)
								{
									Helpers.UpdatePropertyValue(syncProperty.ControlName, syncProperty.AttributeName, syncProperty.PropertyName, propertyByName.Value, webFormDocument);
								}
							}
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void UpdatePropertyValue(string controlName, string attributeName, string propertyName, object value, XmlDocument webFormDocument)
		{
			XmlNode xmlNode = Control.GetNode(webFormDocument, controlName, attributeName);
			if (xmlNode == null)
			{
				return;
			}
			// A direct attribute with the property name is preferred. Otherwise the value goes
			// into the custom-properties attribute. If neither exists, nothing is written.
			if (xmlNode.Attributes[propertyName] != null)
			{
				xmlNode.Attributes[propertyName].Value = value.ToString();
				return;
			}
			if (xmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] == null)
			{
				return;
			}
			LanviRa.Utils.WebFormAttributes.Custom custom = new LanviRa.Utils.WebFormAttributes.Custom(xmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value);
			custom.SetProperty(propertyName, value.ToString());
			xmlNode.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = custom.GetXmlString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RemoveWebControl(Control ctl, XmlDocument webFormDocument)
		{
			if (ctl == null)
			{
				return;
			}
			XmlNode xmlNode = Control.GetNode(webFormDocument, ctl.Identifier, ctl.IdentifierAttribute);
			if (xmlNode == null)
			{
				return;
			}
			// A control that is the only child of a cell takes the cell with it, and a cell that
			// is the only child of a row takes the row. This way, no empty containers remain.
			if (xmlNode.ParentNode.Name == "cell" && xmlNode.ParentNode.ChildNodes.Count == 1)
			{
				xmlNode = xmlNode.ParentNode;
				if (xmlNode.ParentNode.Name == "row" && xmlNode.ParentNode.ChildNodes.Count == 1)
				{
					xmlNode = xmlNode.ParentNode;
				}
			}
			xmlNode.ParentNode.RemoveChild(xmlNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetPreviewHtml(State result)
		{
			KBModel model = LanviRa.Utils.Context.Model;
			PerformanceHelper performanceHelper = new PerformanceHelper("GetPreviewHtml", "");
			XmlNode htmlBody = result.PreviewProvider.HtmlBodyDocument;
			performanceHelper.Step("HtmlBody");
			// Each image in the preview body is mapped from file name to image object name. Only
			// images with a theme color are loaded, recolored for the selected variant if that
			// color changed, and inlined as a PNG data URI.
			foreach (XmlNode xmlNode in htmlBody.SelectNodes("//img[@src]"))
			{
				string src = xmlNode.Attributes["src"].Value;
				if (!string.IsNullOrWhiteSpace(src))
				{
					string fileName = FileUtils.UrlToFile(src);
					string objectPrefix;
					string imageName;
					LanviRaPreviewProvider.GetImageObjectNameByFileName(Path.GetFileName(fileName), out objectPrefix, out imageName);
					string colorName = result.DscTheme.ActualImages.Find((ImageDescription x) => x.Name == imageName)?.ColorName;
					if (colorName != null)
					{
						Bitmap bitmap = Helpers.GetImageBitmap(fileName, imageName, model);
						if (bitmap != null)
						{
							HtmlColorMap.ColorState colorState = result.GetColorMap(colorName).GetColorState(result.SelectedColorVariant);
							if (colorState.ColorChanged)
							{
								bitmap = Helpers.ChangeBitmapColor(bitmap, colorState.StoredColor, colorState.SelectedColor);
							}
							using (MemoryStream memoryStream = new MemoryStream())
							{
								bitmap.Save(memoryStream, ImageFormat.Png);
								xmlNode.Attributes["src"].Value = "data:image/png;base64," + Convert.ToBase64String(memoryStream.ToArray());
							}
							bitmap.Dispose();
						}
					}
				}
			}
			performanceHelper.Step("Images in html");
			// Works on a clone so the state's own CSS is not modified by preview edits.
			CSS css = (CSS)result.CSS.Clone();
			// The CSS is rebuilt by copying text between matches and swapping only the `url(...)`
			// contents; `startIndex` marks where the last copied span ended.
			int startIndex = 0;
			StringBuilder stringBuilder = new StringBuilder();
			string imageNameGroup = "imageName";
			string imageFileGroup = "imageFile";
			// Matches variable declarations like `--GX-Image_name : url(file);`, where whitespace
			// is required on both sides of the colon.
			MatchCollection matchCollection = Regex.Matches(css.Content, "--GX-Image_(?<" + imageNameGroup + ">[a-z0-9_]+?)\\s+:\\s+url\\((?<" + imageFileGroup + ">.*?)\\);", RegexOptions.IgnoreCase | RegexOptions.Multiline);
			foreach (Match match in matchCollection)
			{
				string imageName = match.Groups[imageNameGroup].Value;
				string colorName = result.DscTheme.ActualImages.Find((ImageDescription x) => x.Name == imageName)?.ColorName;
				if (colorName != null)
				{
					string fileName = FileUtils.UrlToFile(match.Groups[imageFileGroup].Value);
					// Only files for the selected color variant are replaced: the path must
					// contain the color-variant option name, an underscore and the variant.
					if (fileName.Contains(((DesignSystemOptions.Definition)DesignSystemOptions.Definitions.ColorVariant).OptionName + "_" + result.SelectedColorVariant))
					{
						// Drops a leading "..\" and resolves the file under the web target's
						// Resources folder.
						if (fileName.StartsWith("..\\"))
						{
							fileName = fileName.Substring(3);
						}
						fileName = Path.Combine(LanviRa.Utils.KnowledgeBase.GetWebTargetPath(model), "Resources", fileName);
						Bitmap bitmap = Helpers.GetImageBitmap(fileName, imageName, model);
						if (bitmap != null)
						{
							HtmlColorMap.ColorState colorState = result.GetColorMap(colorName).GetColorState(result.SelectedColorVariant);
							// `NotSupportedException` is ignored so the remaining matches are
							// still processed.
							try
							{
								if (colorState.ColorChanged)
								{
									bitmap = Helpers.ChangeBitmapColor(bitmap, colorState.StoredColor, colorState.SelectedColor);
								}
								using (MemoryStream memoryStream = new MemoryStream())
								{
									stringBuilder.Append(css.Content.Substring(startIndex, match.Groups[imageFileGroup].Index - startIndex));
									startIndex = match.Groups[imageFileGroup].Index + match.Groups[imageFileGroup].Length;
									bitmap.Save(memoryStream, ImageFormat.Png);
									stringBuilder.Append("data:image/png;base64," + Convert.ToBase64String(memoryStream.ToArray()));
								}
							}
							catch (NotSupportedException)
							{
							}
						}
					}
				}
			}
			// Appends the tail after the last replacement; with no replacements this copies the
			// whole content.
			stringBuilder.Append(css.Content.Substring(startIndex));
			css.SetContent(stringBuilder.ToString());
			performanceHelper.Step("Images in variables");
			// Writes every color changed for the selected variant into the cloned CSS.
			foreach (HtmlColorMap htmlColorMap in result.SelectedColorSchemeColors.Values)
			{
				HtmlColorMap.ColorState colorState = htmlColorMap.GetColorState(result.SelectedColorVariant);
				if (colorState.ColorChanged)
				{
					result.DscTheme.StyleObject.SetColorValueInCss(css, htmlColorMap.Name, colorState.SelectedHtmlColor);
				}
			}
			performanceHelper.Step("Colors in css");
			// Applies each color configuration item whose property changed for the selected
			// variant.
			foreach (SizableItem sizableItem in result.ColorCfgItems)
			{
				if (sizableItem.CfgProperty.Changed(result.SelectedColorVariant))
				{
					State.ApplyItemChanges(css, sizableItem, result.DscTheme, result.ActiveDesignSystemOptionsValues);
				}
			}
			performanceHelper.Step("Color cfg properties");
			// Remaining single-quoted `url('...')` references are recolored into temporary files
			// before the body and CSS are wrapped into the final HTML.
			string html = result.PreviewProvider.WrapHtmlBody(htmlBody.OuterXml, Helpers.ChangeThemeImagesColors(css.Content, result));
			performanceHelper.Step("WrapHtml");
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Bitmap GetImageBitmap(string imageFile, string imageObjectName, KBModel model)
		{
			Bitmap bitmap = null;
			try
			{
				// Copying into a new `Bitmap` lets the loaded image be disposed, which releases
				// the file lock that `Image.FromFile` holds.
				using (System.Drawing.Image loadedImage = System.Drawing.Image.FromFile(imageFile))
				{
					bitmap = new Bitmap(loadedImage);
				}
			}
			catch (FileNotFoundException)
			{
				Jalnora.Genexus.Common.Objects.Image image = new Jalnora.Genexus.Common.Objects.Image(model);
				XmlNode objectXml = LanviRa.Utils.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml(imageObjectName);
				if (objectXml != null)
				{
					ImportExport.ImportInObject(objectXml.OuterXml, image);
					ImageItem imageItem = KBObjectUtils.GetImageItem(image, null, null, null);
					if (imageItem != null)
					{
						bitmap = new Bitmap(((SingleImage)imageItem.Image).Data.GetStream());
					}
				}
			}
			return bitmap;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static Bitmap ChangeBitmapColor(Bitmap bm, Color fromColor, Color toColor)
		{
			try
			{
				// On `InvalidOperationException` the error is logged to the event viewer and the
				// input bitmap is returned unchanged.
				bm = ImageUtils.ChangeImageColor(bm, fromColor, toColor);
			}
			catch (InvalidOperationException ex)
			{
				K2BOutput.ExceptionToEventViewer(ex);
			}
			return bm;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ChangeThemeImagesColors(string css, State result)
		{
			if (result.SelectedColorSchemeColors != null)
			{
				// Only single-quoted URL forms are rewritten; with no selected color scheme the
				// CSS is returned as is.
				css = Regex.Replace(css, "url\\('(.*?)'\\)", (Match m) => "url('" + Helpers.ChangeThemeImageColor(m.Groups[1].Value, result) + "')", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}
			return css;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ChangeThemeImageColor(string src, State result)
		{
			string file = FileUtils.UrlToFile(src);
			try
			{
				string path = Path.GetFileName(file);
				string objectPrefix;
				string imageName;
				LanviRaPreviewProvider.GetImageObjectNameByFileName(path, out objectPrefix, out imageName);
				string colorName = result.DscTheme.ActualImages.Find((ImageDescription x) => x.Name == imageName)?.ColorName;
				// `ContainsKey` guards the indexer below, which would throw for a color missing
				// from the scheme.
				if (colorName != null && result.SelectedColorSchemeColors.ContainsKey(colorName))
				{
					HtmlColorMap.ColorState colorState = result.SelectedColorSchemeColors[colorName].GetColorState(result.SelectedColorVariant);
					if (colorState.ColorChanged)
					{
						using (System.Drawing.Image loadedImage = System.Drawing.Image.FromFile(file))
						using (Bitmap bitmap = new Bitmap(loadedImage))
						{
							using (Bitmap bitmap2 = ImageUtils.ChangeImageColor(bitmap, colorState.StoredColor, colorState.SelectedColor))
							{
								// The temp file name joins prefix, image name and color name with
								// the original extension, e.g. P, N and C with ".png" give
								// "P_N_C.png".
								string text = Path.Combine(Path.GetTempPath(), objectPrefix + "_" + imageName + "_" + colorName + Path.GetExtension(path));
								bitmap2.Save(text);
								src = FileUtils.FileToUrl(text);
							}
						}
					}
				}
			}
			catch (FileNotFoundException ex)
			{
				// A missing file is logged and the original `src` is returned.
				K2BOutput.ExceptionToEventViewer(ex);
			}
			return src;
		}
	}
}
