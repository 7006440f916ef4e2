using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using LanviRa.Utils.DesignSystemCfg;
using LanviRa.Utils.ImageHandling;
using LanviRa.Utils.Preview;
using LanviRa.Utils.PropertiesDefinition;
using static LanviRa.Utils.Settings;
using static LanviRa.Utils.WebFormAttributes;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using static LanviRa.Utils.DesignSystemCfg.DesignSystemCfg;
using Artech.Common.Collections;
using Artech.Genexus.Common.Parts.WebForm;
using ImageUtils = LanviRa.Utils.ImageHandling.ImageUtils;

namespace LanviRa.KBUtilities.DesignSystemConfiguration
{
	public static class Helpers {
		private const string DataK2btImageAttribute = "data-k2bt-imageobject";

		/// <summary>
		/// A null master page, or one the current theme lacks, falls back to the theme's default,
		/// so later steps always have a master page of this theme.
		/// </summary>
		public static void CheckMasterPage(State result)
		{
			// When the style in an image changes, there's no need to reload the theme. In this case,
			// the master page information is lost, so the theme's default master page is used.
			if (result.MasterPage == null || !result.DscTheme.HasMasterPage(result.MasterPage))
				result.MasterPage = result.DscTheme.DefaultMasterPage;
		}

		/// <summary>
		/// Inspects the theme master page to identify the definition of the desired input elements.
		/// </summary>
		/// <param name="result"></param>
		public static void InitializeMasterPage(State result)
		{
			// Parent objects are not created, because the import only serves to read the WebForm
			// of a temporary object.
			var importOptions = ImportExport.DefaultImportOptions;
			importOptions.AllowCreateParentObjects = false;

			var previewProvider = (LanviRaPreviewProvider)result.PreviewProvider;
			previewProvider.PreviewObject = new WebPanel(Context.Model);

			// If the package has no XML for the master page, nothing is loaded and the item values
			// stay as they were.
			var xmlMasterPage = DesignSystemCfg.Xpz.GetObjectXml(new QualifiedName(result.MasterPage.Name));
			if (xmlMasterPage == null)
				return;

			// Import the xml content in a temporal WebPanel object to identify the WebForm.
			ImportExport.ImportInObject(xmlMasterPage.OuterXml, importOptions, previewProvider.PreviewObject);
			// The provider must see the new WebForm before its controls are read; without this the
			// nodes would come from the previous document.
			previewProvider.WebFormDocumentChanged();

			LoadMasterPageOptions(result, previewProvider.WebFormPart);
			InitializeMasterPageItemValues(result);

			// Restore the preview object for performance.
			previewProvider.RestoreOriginalWebForm();

			// Remove master page unused controls from the WebForm document.
			RemoveUnusedControls(result.MasterPageItemsValues, previewProvider.WebFormDocument);
		}

		/// <summary>
		/// Only elements that have no value yet get defaults, so earlier choices survive;
		/// AllowedInStyle is recalculated for every element because the style may have changed.
		/// </summary>
		public static void InitializeMasterPageItemValues(State result)
		{
			foreach (var element in result.MasterPageDescription.Elements)
			{
				var itemValue = GetMasterPageItemValue(result.MasterPageItemsValues, element.Id);

				if (itemValue == null) {
					// An element starts enabled only when it is both enabled by default and
					// enabled.
					itemValue = new DesignSystemConfigurationWizard.MasterPageItemValue(element.Id, element.EnabledByDefault && element.Enabled);

					// Setting controls
					foreach (Control control in element.Controls) {
						foreach (Control.ConfigProperty prop in control.Properties) {
							// The first control that gives a value to a property wins, and null
							// values are never stored.
							if (itemValue.GetPropertyByName(prop.ControlName, prop.PropertyName) == null && prop.Value != null) {
								itemValue.SetPropertyValue(prop.ControlName, prop.PropertyName, prop.Value);

								// Updating synchronized properties
								foreach (Control.ConfigProperty.SynchProperty syncProp in prop.SyncProperties) {
									itemValue.SetPropertyValue(syncProp.ControlName, syncProp.PropertyName, prop.Value);
								}
							}
						}
					}

					result.MasterPageItemsValues.Add(itemValue);
				}

				// Recalculate the item's allowance in the style
				itemValue.AllowedInStyle = element.Available(result.DscTheme.StyleObject);
			}
		}

		/// <summary>
		/// Caches each control's XML node, its cell classes and its GxControl on the shared
		/// description, which later reads of original values rely on.
		/// </summary>
		private static void LoadMasterPageOptions(State result, WebFormPart webFormPart) {
			var document = webFormPart.Document;

			// Getting XML content from the node that contains the desired control
			var form = MultiFormSerializer.GetForms(document).First();
			// Obtain the GxControl to get the original values of the properties and then allow the user to overwrite
			// with their values.
			foreach (var element in result.MasterPageDescription.Elements) {
				foreach (Control control in element.Controls) {
					control.Xml = control.GetNode(document);
					// The cellClass attribute is read only when the parent has it, and a missing
					// node is skipped.
					if (control.Xml != null && control.Xml.ParentNode.Attributes?["cellClass"] != null) {
						control.ContainerClasses = control.Xml.ParentNode.Attributes["cellClass"].Value;
					}

					foreach (Control.ConfigProperty prop in control.Properties) {
						// The first control whose name matches is used; if none matches, GxControl
						// is null.
						prop.GxControl = form.Handler.GetControls(webFormPart, form.RootElement, false).FirstOrDefault(x => ControlNameProperty.Instance.GetValue(x.Properties) == prop.ControlName);
					}
				}
			}
		}

		public static DesignSystemConfigurationWizard.MasterPageItemValue GetMasterPageItemValue(List<DesignSystemConfigurationWizard.MasterPageItemValue> masterPageItemsValues, string id) {
			return masterPageItemsValues.FirstOrDefault(x => x.Name.EqualsIgnoreCase(id));
		}

		/// <summary>
		/// Parses the master page events and keeps only the ones
		/// corresponding to the selected input elements.
		/// Lines are tagged with conditional comments (like
		/// '//- start sitename' and '//- end sitename' either in individual
		/// lines or at start and end of a block of code).
		/// </summary>
		/// <param name="masterPageItemValues"></param>
		/// <param name="styleObject"></param>
		/// <param name="rules"></param>
		/// <returns></returns>
		public static string RemoveUnusedEventsCode(List<DesignSystemConfigurationWizard.MasterPageItemValue> masterPageItemValues, StyleObject styleObject, string rules) {
			var allowedStyle = DesignSystemConfigurationWizard.GetAllowedStyle(styleObject);
			if (allowedStyle != DesignSystemConfigurationWizard.AllowedStyles.Any) {
				// Example: with style X, "//- start style=X\n a\n//- end style=X\n" becomes "
				// a\n".
				rules = Regex.Replace(rules, $"//-\\s+start\\s+style={allowedStyle}\\s*?\\r?\\n(.*?)//-\\s+end\\s+style={allowedStyle}\\s*?\\r?\\n", "$1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				rules = Regex.Replace(rules, "//-\\s+start\\s+style=.*?//-\\s+end\\s+style=.*?\\s+", "\n", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			}

			// Item names go into the patterns unescaped, so regex characters in a name change the
			// match; tags that differ only in case are treated as the same tag.
			foreach (var itemValue in masterPageItemValues) {
				if (itemValue.Enabled && itemValue.AllowedInStyle) {
					rules = Regex.Replace(rules, $"//-\\s+start\\s+{itemValue.Name}\\s*?\\r?\\n(.*?)//-\\s+end\\s+{itemValue.Name}\\s*?\\r?\\n", "$1", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				} else {
					// Disabled or disallowed blocks are replaced by one newline, so the code
					// around them stays on separate lines.
					rules = Regex.Replace(rules, $"//-\\s+start\\s+{itemValue.Name}\\s+.*?//-\\s+end\\s+{itemValue.Name}\\s*", "\n", RegexOptions.IgnoreCase | RegexOptions.Singleline);
				}
			}

			return rules;
		}

		/// <summary>
		/// Removal works on MasterPageDescription.Instance rather than the State description, and
		/// only elements that have an item value take part.
		/// </summary>
		public static void RemoveUnusedControls(List<DesignSystemConfigurationWizard.MasterPageItemValue> masterPageItemValues, XmlDocument webFormDocument) {
			// For each master page element (File Upload, Breadcrumb, etc.) check
			// if the master page item value is enabled and allowed. If it is not,
			// remove all the related controls from the web panel.
			// The WebForm part is taken from the master page to find the controls.
			foreach (var element in MasterPageDescription.Instance.Elements) {
				var itemValue = GetMasterPageItemValue(masterPageItemValues, element.Id);
				// Master page item value not set in the configuration wizard.
				if (itemValue == null)
					continue;

				if (!itemValue.Enabled || !itemValue.AllowedInStyle) {
					foreach (Control control in element.Controls) {
						RemoveWebControl(control, webFormDocument);
					}
				}

				// Check for the properties affected by the config wizard
				// and replace the values in the webFormDocument.
				foreach (var control in element.Controls) {
					foreach (var configProp in control.Properties) {
						var itemProp = itemValue.GetPropertyByName(configProp.ControlName, configProp.PropertyName);
						// The proerty has not been modified in the configuration wizard.
						if (itemProp == null)
							continue;

						// Properties are updated even on removed controls; GetNode then returns
						// null and the update is skipped.
						UpdatePropertyValue(configProp.ControlName, configProp.AttributeName, configProp.PropertyName, itemProp.Value, webFormDocument);

						// Update synchronized properties
						foreach (var syncProp in configProp.SyncProperties) {
							UpdatePropertyValue(syncProp.ControlName, syncProp.AttributeName, syncProp.PropertyName, itemProp.Value, webFormDocument);
						}
					}
				}
			}
		}

		/// <summary>
		/// A real attribute is preferred; otherwise the value goes into the custom pattern
		/// properties XML; if neither exists, nothing changes.
		/// </summary>
		private static void UpdatePropertyValue(string controlName, string attributeName, string propertyName, object value, XmlDocument webFormDocument) {
			var node = Control.GetNode(webFormDocument, controlName, attributeName);
			if (node != null) {
				if (node.Attributes[propertyName] != null) {
					node.Attributes[propertyName].Value = value.ToString();
				} else if (node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"] != null) {
					var propCustomPattern = new Custom(node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value);
					propCustomPattern.SetProperty(propertyName, value.ToString());
					node.Attributes["PATTERN_ELEMENT_CUSTOM_PROPERTIES"].Value = propCustomPattern.GetXmlString();
				}
			}
		}

		private static void RemoveWebControl(Control ctl, XmlDocument webFormDocument) {
			if (ctl == null)
				return;

			var node = Control.GetNode(webFormDocument, ctl.Identifier, ctl.IdentifierAttribute);
			if (node == null)
				return;

			// Example for two elements in the same row
			//	<Table Class="Table" Width="100%" CellPadding="0" CellSpacing="0" Border="0">
			//		<row>
			//			<cell class="pattern_0" Class="Invisible" cellClass="HCenter">
			//				<HTMLMessage Alignment="2" Caption="Debug is accessible only to administrators" k2btrackingid="040BB3CFBB984E7FBE8A6F45A3B6FF69">
			//				</HTMLMessage>
			//			</cell>
			//			<cell class="pattern_1" Class="Invisible" cellClass="HCenter">
			//				<Combobox Caption="Select calendar" k2btrackingid="8FA3D38C799449CDB65B8BCA20D345D2">
			//				</Combobox>
			//			</cell>
			//		</row>
			//	</Table>
			// If we want to remove the combobox, the HTMLMessage remains in the table.
			if (node.ParentNode.Name == "cell" && node.ParentNode.ChildNodes.Count == 1) {
				node = node.ParentNode;
				if (node.ParentNode.Name == "row" && node.ParentNode.ChildNodes.Count == 1) {
					node = node.ParentNode;
				}
			}

			node.ParentNode.RemoveChild(node);
		}

		/// <summary>
		/// Images and CSS are recoloured only in copies, so the stored files and the theme keep
		/// their original colours.
		/// </summary>
		public static string GetPreviewHtml(State result) {
			var model = Context.Model;
			XmlNode bodyNode = result.PreviewProvider.HtmlBodyDocument;

			// Calculate images with selected colors
			// Need to calculate with colors checking property selections
			foreach (XmlNode imgNode in bodyNode.SelectNodes("//img[@src]"))
			{
				var src = imgNode.Attributes["src"].Value;
				if (!string.IsNullOrWhiteSpace(src))
				{
					var imageFile = FileUtils.UrlToFile(src);
					// With the file name, we find the object type and the image name (unqualified)
					var imageCacheName = CacheToFile.StyleImageNameFromFileName(model, imageFile);
					string imageType, imageName;
					LanviRaPreviewProvider.GetImageObjectNameByFileName(imageCacheName, out imageType, out imageName);
					// With the image name, we find its pairing color in the theme definition
					var imageColor = result.DscTheme.ActualImages.Find(x => x.Name == imageName)?.ColorName;
					if (imageColor != null)
					{
						var encodedImage = GetImageUrlEncoding(result, imageColor, imageFile, imageName, model);
						imgNode.Attributes["src"].Value = encodedImage;
					}
				}
			}

			var newCSS = result.CSS.Clone();

			// We can't directly touch the original images, as we would be modifying the original file and then the customer
			// would end up seeing a color that is not the one selected in K2B Design.
			// So we create an encoded image with the selected color and assign it in the URL.

			int lastIndex = 0;
			var imagesCache = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
			var text = new StringBuilder();

			const string imageNameGroupName = "imageName";
			const string imageFileGroupName = "imageFile";

			// Only the url part of each --GX-Image_ variable is replaced; the text between matches
			// is copied as it is, and lastIndex marks how far it has been copied.
			foreach (Match m in Regex.Matches(newCSS.Content, $"--GX-Image_(?<{imageNameGroupName}>[a-z0-9_]+?)\\s+:\\s+url\\((?<{imageFileGroupName}>.*?)\\);", RegexOptions.IgnoreCase | RegexOptions.Multiline))
			{
				// We want to find the image references in the css, with no quotes.
				var imageName = m.Groups[imageNameGroupName].Value;
				var imageColor = result.DscTheme.ActualImages.Find(x => x.Name == imageName)?.ColorName;
				if (imageColor != null)
				{
					text.Append(newCSS.Content.Substring(lastIndex, m.Groups[imageFileGroupName].Index - lastIndex));
					lastIndex = m.Groups[imageFileGroupName].Index + m.Groups[imageFileGroupName].Length;

					// Repeated image names are encoded only once per call.
					if (!imagesCache.ContainsKey(imageName))
					{
						imagesCache.Add(imageName, GetImageUrlEncoding(result, imageColor, m.Groups[imageFileGroupName].Value, imageName, model));
					}

					text.Append(imagesCache[imageName]);
				}
			}

			//Finish reading the rules
			text.Append(newCSS.Content.Substring(lastIndex));

			//Copy the content with the images and the colors stored as is.
			newCSS.Content = text.ToString();

			// Recalculate CSS colors
			foreach (var colorName in result.SelectedColorSchemeColors.Values)
			{
				// Change the colors for the current colors defined in the UI (it could be different than the stored one)
				var newColor = colorName.GetColorState(result.SelectedColorVariant, result.SelectedBaseColor);

                // Only colours that differ from the stored definition are rewritten in the CSS.
                if (newColor.ColorChanged)
                {
                    // The definition of this color changed!
                    result.DscTheme.StyleObject.SetColorValueInCss(newCSS, colorName.Name, newColor.SelectedHtmlColor);
                }
            }

			return result.PreviewProvider.WrapHtmlBody(model, bodyNode.OuterXml, newCSS.Content);
		}

		/// <summary>
		/// A file on disk is used first, and one that starts with an XML declaration is handled as
		/// SVG; otherwise the image object is imported from the package. If neither is available,
		/// the result is null.
		/// </summary>
		private static string GetImageUrlEncoding(State result, string colorName, string imageFile, string imageObjectName, KBModel model) {
			var colorState = result.GetColorMap(colorName).GetColorState(result.SelectedColorVariant, result.SelectedBaseColor);

			if (File.Exists(imageFile)) {
				if (File.ReadLines(imageFile).FirstOrDefault()?.StartsWith("<?xml version=\"1.0\"") ?? false) {
					var svg = new XmlDocument();
					svg.Load(imageFile);
					return ImageUtils.GetImageUrlEncodingForSVG(colorState, svg);
				} else {
					using (var loadedImage = System.Drawing.Image.FromFile(imageFile)) {
						var oldBitmap = new Bitmap(loadedImage);
						return ImageUtils.GetImageUrlEncodingForPNG(colorState, oldBitmap);
					}
				}
			}

			// We can't modify the WebPanel XML, as we would lose any modification done by the user before writing the style.
			// At download it would be too late.
			var modifiedImage = new Artech.Genexus.Common.Objects.Image(model);
			var modifiedImageXml = DesignSystemCfg.Xpz.GetObjectXml(imageObjectName);

			if (modifiedImageXml != null) {
				// The number of ImageItems before the one for the current theme gives its index;
				// when that index is out of range, the first item is used.
				var imageIndex = modifiedImageXml.SelectNodes($".//ImageItem[contains(ThemeReference, '{result.DscTheme.ActualTheme}')]/preceding-sibling::ImageItem").Count;
				ImportExport.ImportInObject(modifiedImageXml.OuterXml, modifiedImage);
				var imageItem = modifiedImage.LocalizableImagePart.Images.Count > imageIndex ? modifiedImage.LocalizableImagePart.Images[imageIndex] : modifiedImage.LocalizableImagePart.Images.FirstOrDefault();
				return ImageUtils.GetImageItemUrlEncoding(colorState, imageItem);
			}
			return null;
		}

		private static string ChangeThemeImagesColors(string css, State result, KBModel model) {
			if (result.SelectedColorSchemeColors == null)
				return css;

			css = System.Text.RegularExpressions.Regex.Replace(css, @"url\('(.*?)'\)",
				m => $"url('{ChangeThemeImageColor(m.Groups[1].Value, result, model)}')",
				System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Singleline);
			return css;
		}

		/// <summary>
		/// The file is rewritten only when the colour changed; the temporary name is
		/// type_name_colour plus the extension, so the same image and colour always reuse one path.
		/// A missing file is logged and the original src is returned.
		/// </summary>
		private static string ChangeThemeImageColor(string src, State result, KBModel model) {
			string imageFile = FileUtils.UrlToFile(src);
			Bitmap bmp = null;

			try {
				var imageCacheName = CacheToFile.StyleImageNameFromFileName(model, imageFile);
				string imageType, imageName;
				LanviRaPreviewProvider.GetImageObjectNameByFileName(imageCacheName, out imageType, out imageName);

				var imageColor = result.DscTheme.ActualImages.Find(x => x.Name == imageName)?.ColorName;
				if (imageColor != null && result.SelectedColorSchemeColors.ContainsKey(imageColor))
				{
					var colorState = result.SelectedColorSchemeColors[imageColor].GetColorState(result.SelectedColorVariant, result.SelectedBaseColor);

					if (colorState.ColorChanged)
                    {
						using (var loadedImage = System.Drawing.Image.FromFile(imageFile))
						using (bmp = new Bitmap(loadedImage))
						using (var changedBmp = ImageColorChanger.ChangePngImageColor(bmp, colorState.StoredColor, colorState.SelectedColor))
						{
							var newName = Path.Combine(Path.GetTempPath(), imageType + "_" + imageName + "_" + imageColor + Path.GetExtension(imageCacheName));
							changedBmp.Save(newName);
							src = FileUtils.FileToUrl(newName);
						}
					}
				}
			} catch (FileNotFoundException ex) {
				ErrorHandler.ErrorToEventViewer(ex, Context.Model);
			}
			return src;
		}
	}
}
