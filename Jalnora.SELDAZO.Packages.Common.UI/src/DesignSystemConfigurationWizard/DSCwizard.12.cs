/*
 * Adds to the wizard form a set of static helpers. Each one casts its object arguments to a
 * concrete WinForms, GDI+, XML or design-system type and performs a single member access, call,
 * conversion or event subscription. The helpers cover general and grid settings, control sizing
 * and wiring, file and image dialogs, list and combo box items, NumericUpDown ranges, CSS class
 * values, and the preview provider's objects and theme content. None of them keeps state:
 * everything they read or change lives in the passed objects or in static settings and services. A
 * wrong argument type throws InvalidCastException, and a null object whose member is used throws
 * NullReferenceException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.UI;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Services;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Entities;
using GarmeLin.GarroTix;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class DSCwizard : WizardForm
	{
		/// <summary>
		/// Reads the static K2BGeneralSettings flag on every call and caches nothing, so the result
		/// follows whatever the setting holds at that moment.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetGenerateRecordCountTextblock()
		{
			return K2BGeneralSettings.GenerateRecordCountTextblock;
		}

		/// <summary>
		/// The grid element must be a SettingsWWGridElement; any other settings element fails the
		/// cast before DisplayPageCount is read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetDisplayPageCount(object gridElement)
		{
			return ((SettingsWWGridElement)gridElement).DisplayPageCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool GetGeneratePanelTitles()
		{
			return K2BGeneralSettings.GeneratePanelTitles;
		}

		/// <summary>
		/// The layout is cast with (string), so null is stored as null, while a non-string value
		/// such as a boxed enum throws InvalidCastException instead of being turned into text.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetActionLayout(object actionElement, object layout)
		{
			((SettingsActionElement)actionElement).Layout = (string)layout;
		}

		/// <summary>
		/// The cast names the exact type List&lt;MasterPage.Control&gt;; a list with another
		/// element type, or any other IList, fails it even if it holds the same controls.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetMasterPageControlCount(object controls)
		{
			return ((List<MasterPage.Control>)controls).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetStyleCount(object styles)
		{
			return ((TableLayoutStyleCollection)styles).Count;
		}

		/// <summary>
		/// Uses +=, so subscribing the same handler twice makes it run twice on each
		/// CheckedChanged; nothing here checks for an existing subscription.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddCheckedChangedHandler(object checkBox, object handler)
		{
			((CheckBox)checkBox).CheckedChanged += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetElementText(object element)
		{
			return ((MasterPage.Element)element).Text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCheckAlign(object checkBox, ContentAlignment alignment)
		{
			((CheckBox)checkBox).CheckAlign = alignment;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlWidth(object control, int width)
		{
			((Control)control).Width = width;
		}

		/// <summary>
		/// Resolves the design-system Image against the given KBModel through its Get method; both
		/// arguments must have the exact cast types.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetImageObject(object image, object model)
		{
			return ((Jalnora.SELDAZO.Common.DesignSystemCfg.Image)image).Get((KBModel)model);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEntityDescription(object entity)
		{
			return ((Entity)entity).Description;
		}

		/// <summary>
		/// Sets the caption for this control on the given ToolTip; one ToolTip can hold captions
		/// for many controls, and setting a control again replaces its caption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlToolTip(object toolTip, object control, object caption)
		{
			((ToolTip)toolTip).SetToolTip((Control)control, (string)caption);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetFolderIcon()
		{
			return LanviRa.Resources.Icons.Folder;
		}

		/// <summary>
		/// Icon.ToBitmap creates a new Bitmap on each call, so repeated calls for the same icon
		/// give separate images rather than a shared one.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object IconToBitmap(object icon)
		{
			return ((Icon)icon).ToBitmap();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlSize(object control, Size size)
		{
			((Control)control).Size = size;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetImageIcon()
		{
			return LanviRa.Resources.Icons.Image;
		}

		/// <summary>
		/// The filter uses the FileDialog format of description and pattern pairs separated by
		/// vertical bars, for example Images|*.png;*.jpg; an odd number of parts makes the setter
		/// throw ArgumentException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetDialogFilter(object dialog, object filter)
		{
			((FileDialog)dialog).Filter = (string)filter;
		}

		/// <summary>
		/// Accepts any CommonDialog, not only file dialogs, and blocks until the user closes it;
		/// the DialogResult tells whether the user confirmed, and the file name is meaningful only
		/// after OK.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowCommonDialog(object dialog)
		{
			return ((CommonDialog)dialog).ShowDialog();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDialogFileName(object dialog)
		{
			return ((FileDialog)dialog).FileName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStaticImageFilePath(object staticImage, object filePath)
		{
			((StaticImage)staticImage).FilePath = (string)filePath;
		}

		/// <summary>
		/// Both arguments are cast before the call, so a non-string message or a non-Exception
		/// object throws here instead of being traced.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void TraceError(object message, object exception)
		{
			Jalnora.Common.Tracing.TraceManager.Error((string)message, (Exception)exception);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetExceptionMessage(object exception)
		{
			return ((Exception)exception).Message;
		}

		/// <summary>
		/// Returns the DialogResult of the button the user pressed, for example Yes or No when
		/// buttons is YesNo.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowMessageBox(object text, object caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox.Show((string)text, (string)caption, buttons, icon);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSelectImageService()
		{
			return GenexusUIServices.SelectImage;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetReferenceEntityKey(object reference)
		{
			return ((KBObjectReference)reference).EntityKey;
		}

		/// <summary>
		/// Both sides are cast to EntityKey and compared with the != that EntityKey defines; with
		/// GetReferenceEntityKey this compares a referenced object's key with another key.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool EntityKeysDiffer(object left, object right)
		{
			return (EntityKey)left != (EntityKey)right;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetStaticImageLocalizableImage(object staticImage, object image)
		{
			((StaticImage)staticImage).LocalizableImage = (LocalizableImageReference)image;
		}

		/// <summary>
		/// Selects the matching entry already in the list's Items; the item is not added to the
		/// list here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetListBoxSelectedItem(object listBox, object item)
		{
			((ListBox)listBox).SelectedItem = item;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListBoxItems(object listBox)
		{
			return ((ListBox)listBox).Items;
		}

		/// <summary>
		/// Takes the ObjectCollection, not the ListBox, so the argument is what GetListBoxItems
		/// returns; AddListBoxItem follows the same pattern.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearListBoxItems(object items)
		{
			((ListBox.ObjectCollection)items).Clear();
		}

		/// <summary>
		/// Returns the index where the item was placed: its sorted position for a sorted ListBox,
		/// otherwise the end, for example 3 after three earlier adds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int AddListBoxItem(object items, object item)
		{
			return ((ListBox.ObjectCollection)items).Add(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListBoxSelectedItem(object listBox)
		{
			return ((ListBox)listBox).SelectedItem;
		}

		/// <summary>
		/// The cast targets TrackValue&lt;WebPanelItem&gt; exactly; each generic instantiation is a
		/// distinct type, so a TrackValue&lt;WebLayoutSet&gt; throws here and needs
		/// IsWebLayoutSetChanged instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsWebPanelItemChanged(object trackValue)
		{
			return ((TrackValue<WebPanelItem>)trackValue).Changed;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetDefaultImportOptions()
		{
			return ImportExport.DefaultImportOptions;
		}

		/// <summary>
		/// Takes the options as object, so the instance from GetDefaultImportOptions can be
		/// adjusted here before it is passed to ImportXmlInObject.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetAllowCreateParentObjects(object options, bool allow)
		{
			((ImportOptions)options).AllowCreateParentObjects = allow;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetPreviewObject(object provider, object previewObject)
		{
			((LanviRaPreviewProvider)provider).PreviewObject = (KBObject)previewObject;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetXpzObjectXml(object xpz, object objectName)
		{
			return ((ImportExport.Xpz)xpz).GetObjectXml((string)objectName);
		}

		/// <summary>
		/// OuterXml includes the node's own start and end tags as well as its children, unlike
		/// InnerXml.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetOuterXml(object node)
		{
			return ((XmlNode)node).OuterXml;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetPreviewObject(object provider)
		{
			return ((LanviRaPreviewProvider)provider).PreviewObject;
		}

		/// <summary>
		/// All three arguments are cast before the import call, so a wrong options or target type
		/// fails before any XML is processed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ImportXmlInObject(object xml, object options, object target)
		{
			ImportExport.ImportInObject((string)xml, (ImportOptions)options, (KBObject)target);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void NotifyWebFormDocumentChanged(object provider)
		{
			((LanviRaPreviewProvider)provider).WebFormDocumentChanged();
		}

		/// <summary>
		/// The wizard argument is cast back to DSCwizard, so only an instance of this form can be
		/// handed to the master page description.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeMasterPageControls(object description, object wizard)
		{
			((MasterPage.MasterPageDescription)description).InitializeControls((DSCwizard)wizard);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void UpdateMasterPagePreview(object description)
		{
			((MasterPage.MasterPageDescription)description).UpdateDesignMasterPagePreview();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddSelectedIndexChangedHandler(object comboBox, object handler)
		{
			((ComboBox)comboBox).SelectedIndexChanged += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetItemsGroupCount(object groups)
		{
			return ((List<ItemsGroup>)groups).Count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetThemeContent(object provider)
		{
			return ((LanviRaPreviewProvider)provider).ThemeContent;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlPadding(object control, Padding padding)
		{
			((Control)control).Padding = padding;
		}

		/// <summary>
		/// Color.FromKnownColor gives a color tied to a named system or web color, for example
		/// KnownColor.Control yields the current system face color.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Color GetKnownColor(KnownColor knownColor)
		{
			return Color.FromKnownColor(knownColor);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlRightToLeft(object control, RightToLeft rightToLeft)
		{
			((Control)control).RightToLeft = rightToLeft;
		}

		/// <summary>
		/// Font.Size is in the font's own Unit, which is points unless the font was created with
		/// another GraphicsUnit.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static float GetFontSize(object font)
		{
			return ((Font)font).Size;
		}

		/// <summary>
		/// SetColumnSpan needs a span of at least 1 and throws ArgumentOutOfRangeException
		/// otherwise.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetTableColumnSpan(object table, object control, int span)
		{
			((TableLayoutPanel)table).SetColumnSpan((Control)control, span);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetSizableItemCfgProperty(object item)
		{
			return ((SizableItem)item).CfgProperty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetBaseCssPropertyName(object property)
		{
			return ((Jalnora.SELDAZO.Common.DesignSystemCfg.CfgProperty)property).BaseCssPropertyName;
		}

		/// <summary>
		/// Reads one property inside one class of the CSS object; with GetBaseCssPropertyName a
		/// config property's current CSS value can be found by class and property name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCssClassPropertyValue(object css, object className, object propertyName)
		{
			return ((CSS)css).GetClassPropertyValue((string)className, (string)propertyName);
		}

		/// <summary>
		/// Stores the old value only as a string; a non-string argument throws InvalidCastException
		/// instead of being converted.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCfgPropertyOldValue(object property, object oldValue)
		{
			((Jalnora.SELDAZO.Common.DesignSystemCfg.CfgProperty)property).OldValue = (string)oldValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetComboBoxDropDownStyle(object comboBox, ComboBoxStyle style)
		{
			((ComboBox)comboBox).DropDownStyle = style;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetComboBoxItems(object comboBox)
		{
			return ((ComboBox)comboBox).Items;
		}

		/// <summary>
		/// The range is cast to object[]; array covariance lets a string[], such as the one
		/// GetEnumNames returns, pass this cast, while a List or other collection fails it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddComboBoxItemRange(object items, object range)
		{
			((ComboBox.ObjectCollection)items).AddRange((object[])range);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCfgPropertyOldValue(object property)
		{
			return ((Jalnora.SELDAZO.Common.DesignSystemCfg.CfgProperty)property).OldValue;
		}

		/// <summary>
		/// Subscribes at the ListControl level, so it works for both ListBox and ComboBox;
		/// subscribing twice again means two calls per event.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddSelectedValueChangedHandler(object listControl, object handler)
		{
			((ListControl)listControl).SelectedValueChanged += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetThemeItemTheme(object themeItem)
		{
			return ((ThemeItem)themeItem).Theme;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetFontCfgPropertyTheme(object property, object theme)
		{
			((FontCfgProperty)property).Theme = (Jalnora.Genexus.Common.Objects.Theme)theme;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetButtonAutoSizeMode(object button, AutoSizeMode mode)
		{
			((Button)button).AutoSizeMode = mode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetControlAnchor(object control, AnchorStyles anchor)
		{
			((Control)control).Anchor = anchor;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void RestoreFormSettings(object settings, object form)
		{
			((FormSizeAndPositionSettings)settings).Restore((Form)form);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnvironmentService()
		{
			return UIServices.Environment;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetMainWindow(object environment)
		{
			return ((IEnvironmentService)environment).MainWindow;
		}

		/// <summary>
		/// Blocks until the form closes and keeps it above the owner, such as the main window from
		/// GetMainWindow; the result is the form's DialogResult.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static DialogResult ShowFormDialog(object form, object owner)
		{
			return ((Form)form).ShowDialog((IWin32Window)owner);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SaveFormSettings(object settings, object form)
		{
			((FormSizeAndPositionSettings)settings).Save((Form)form);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static decimal GetSizeDecimalValue(object property)
		{
			return ((SizeCfgProperty)property).DecimalValue;
		}

		/// <summary>
		/// Setting Value outside the current Minimum and Maximum throws
		/// ArgumentOutOfRangeException, so the range must already admit the value; for example 150
		/// fails while Maximum is still at its default of 100.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNumericValue(object numeric, decimal value)
		{
			((NumericUpDown)numeric).Value = value;
		}

		/// <summary>
		/// Widens the int to decimal exactly, for example 24 becomes 24m, so integer sizes feed the
		/// decimal NumericUpDown setters without rounding.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static decimal ToDecimal(int value)
		{
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNumericMinimum(object numeric, decimal minimum)
		{
			((NumericUpDown)numeric).Minimum = minimum;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetNumericMaximum(object numeric, decimal maximum)
		{
			((NumericUpDown)numeric).Maximum = maximum;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int MeasureText(object text, object font)
		{
			return Fonts.MeasureString((string)text, (Font)font);
		}

		/// <summary>
		/// Gives the system's vertical scroll bar width in pixels, which depends on display
		/// settings rather than being fixed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetVerticalScrollBarWidth()
		{
			return SystemInformation.VerticalScrollBarWidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void AddNumericTextChangedHandler(object numeric, object handler)
		{
			((NumericUpDown)numeric).TextChanged += (EventHandler)handler;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetComboBoxItemsEnumerator(object items)
		{
			return ((ComboBox.ObjectCollection)items).GetEnumerator();
		}

		/// <summary>
		/// GetItemText formats an item as the control displays it, honoring DisplayMember and
		/// formatting, so it returns the visible text rather than only the item's ToString.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetListItemText(object listControl, object item)
		{
			return ((ListControl)listControl).GetItemText(item);
		}

		/// <summary>
		/// Returns the larger argument, for example MaxOf(120, 180) gives 180.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int MaxOf(int first, int second)
		{
			return Math.Max(first, second);
		}

		/// <summary>
		/// DropDownWidth must be at least 1; smaller values throw ArgumentOutOfRangeException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetComboBoxDropDownWidth(object comboBox, int width)
		{
			((ComboBox)comboBox).DropDownWidth = width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetComboBoxDropDownWidth(object comboBox)
		{
			return ((ComboBox)comboBox).DropDownWidth;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetControlWidth(object control)
		{
			return ((Control)control).Width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCfgPropertyValue(object property, object value)
		{
			((Jalnora.SELDAZO.Common.DesignSystemCfg.CfgProperty)property).Value = (string)value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSizeDecimalValue(object property, decimal value)
		{
			((SizeCfgProperty)property).DecimalValue = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCfgPropertyValue(object property)
		{
			return ((Jalnora.SELDAZO.Common.DesignSystemCfg.CfgProperty)property).Value;
		}

		/// <summary>
		/// Writes one property of one class in the CSS object; GetCssContent then gives the whole
		/// CSS text, which SetThemeContent can hand to the preview provider.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetCssClassPropertyValue(object css, object className, object propertyName, object value)
		{
			((CSS)css).SetClassPropertyValue((string)className, (string)propertyName, (string)value);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetCssContent(object css)
		{
			return ((CSS)css).Content;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetThemeContent(object provider, object content)
		{
			((LanviRaPreviewProvider)provider).ThemeContent = (string)content;
		}

		/// <summary>
		/// The cast names LanviRa.Utils.UI.Controls.WebBrowser explicitly, so a standard WinForms
		/// WebBrowser fails it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetBrowserHtml(object browser, object html)
		{
			((LanviRa.Utils.UI.Controls.WebBrowser)browser).SetHtml((string)html);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ClearComboBoxItems(object items)
		{
			((ComboBox.ObjectCollection)items).Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int AddComboBoxItem(object items, object item)
		{
			return ((ComboBox.ObjectCollection)items).Add(item);
		}

		/// <summary>
		/// Enum.GetNames returns the constant names ordered by their underlying values and throws
		/// ArgumentException when the type is not an enum.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetEnumNames(Type enumType)
		{
			return Enum.GetNames(enumType);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetComboBoxItemCount(object items)
		{
			return ((ComboBox.ObjectCollection)items).Count;
		}

		/// <summary>
		/// Reads by position; an index below 0 or at or beyond GetComboBoxItemCount throws
		/// ArgumentOutOfRangeException, so for three items the valid indexes are 0 to 2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetComboBoxItemAt(object items, int index)
		{
			return ((ComboBox.ObjectCollection)items)[index];
		}

		/// <summary>
		/// SelectedItem is null when nothing is selected.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetComboBoxSelectedItem(object comboBox)
		{
			return ((ComboBox)comboBox).SelectedItem;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWebLayoutObject(object webLayout, object model)
		{
			return ((WebLayout)webLayout).Get((KBModel)model);
		}

		/// <summary>
		/// The sample is cast to KBObject, so only a KBObject, such as a result of
		/// GetWebLayoutObject, can be stored on the provider.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSampleObject(object provider, object sample)
		{
			((LanviRaPreviewProvider)provider).SampleObject = (KBObject)sample;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetWebLayoutComponentSample(object webLayout, object model)
		{
			return ((WebLayout)webLayout).ComponentSample((KBModel)model);
		}

		/// <summary>
		/// Like SetSampleObject, accepts only a KBObject, here for the provider's sample component
		/// from GetWebLayoutComponentSample.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void SetSampleComponent(object provider, object component)
		{
			((LanviRaPreviewProvider)provider).SampleComponent = (KBObject)component;
		}

		/// <summary>
		/// Same check as IsWebPanelItemChanged, but the cast needs TrackValue&lt;WebLayoutSet&gt;;
		/// passing the other instantiation throws InvalidCastException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsWebLayoutSetChanged(object trackValue)
		{
			return ((TrackValue<WebLayoutSet>)trackValue).Changed;
		}

		/// <summary>
		/// Like the other count helpers, it needs the exact List&lt;WebLayout&gt; type; an empty
		/// list gives 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetWebLayoutCount(object webLayouts)
		{
			return ((List<WebLayout>)webLayouts).Count;
		}
	}
}
