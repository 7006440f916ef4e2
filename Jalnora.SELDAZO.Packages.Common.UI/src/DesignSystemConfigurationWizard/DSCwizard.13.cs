/*
 * Gives the DSCwizard form a flat set of internal static helpers. Each one reads or writes a
 * single property, or makes one call, on a settings object, a Windows Forms control, an XML node,
 * an image or a string. Most take their target as object and cast it inside, so a wrong type shows
 * up as InvalidCastException at the cast rather than at compile time. Every helper is marked
 * NoInlining, so the JIT keeps each one as a separate call. The methods share no fields: the only
 * state they touch is the objects passed in, the static SELDAZOGeneralSettings properties, and the
 * Instance objects they return.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Patterns;
using Jalnora.Common.Helpers.Patterns.SELDAZOParametrizedPatterns;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Packages.PlatformServices.Common.Entities;
using Jalnora.Packages.Patterns.Errors;
using LanviRa.Utils.ColorHandling;
using LanviRa.Utils.ColorHandling.ColorScheme;
using LanviRa.Utils.Preview;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using GarmeLin.GarroTix;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.UI.Framework.Wizards;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.SELDAZO.Common.Extensions;
using Jalnora.Architecture.UI.Framework.CustomTypeEditors;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class DSCwizard : WizardForm
	{
		/// <summary>
		/// Sets DisplayPageCount on a work-with grid element. SetSubWWGridDisplayPageCount and
		/// SetWebPanelDisplayPageCount set the same flag on their own settings types, so one choice
		/// in the wizard has to be written through all three.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetWWGridDisplayPageCount(object a, bool e)
		{
			((SettingsWWGridElement)a).DisplayPageCount = e;
		}

		/// <summary>
		/// Returns SubWorkWithGrid typed as object. Whatever it holds must match the cast inside
		/// whichever setter it is later handed to, or that setter throws InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSubWorkWithGrid(object a)
		{
			return ((SettingsGridElement)a).SubWorkWithGrid;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetSubWWGridDisplayPageCount(object a, bool e)
		{
			((SettingsSubWWGridElement)a).DisplayPageCount = e;
		}

		/// <summary>
		/// Returns WebPanelDesignerSettings.Instance as object. The WebPanel setters in this class
		/// cast their first argument back to WebPanelDesignerSettings, so this result can be passed
		/// to them as is.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetWebPanelDesignerSettings()
		{
			return WebPanelDesignerSettings.Instance;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetWebPanelDisplayPageCount(object a, bool e)
		{
			((WebPanelDesignerSettings)a).DisplayPageCount = e;
		}

		/// <summary>
		/// Writes a static property of SELDAZOGeneralSettings, so the value is shared by everything
		/// in the process rather than tied to one settings instance. The same holds for the other
		/// SELDAZOGeneralSettings setters here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetGenerateRecordCountTextblock(bool a)
		{
			SELDAZOGeneralSettings.GenerateRecordCountTextblock = a;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetGeneratePanelTitles(bool a)
		{
			SELDAZOGeneralSettings.GeneratePanelTitles = a;
		}

		/// <summary>
		/// The parameter is already a GridActionsVisibility, so unlike the object-based setters
		/// there is no cast that can fail here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetGridActionsVisibility(GridActionsVisibility a)
		{
			SELDAZOGeneralSettings.GridActionsVisibility = a;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetIncludeGenericFilter(bool a)
		{
			SELDAZOGeneralSettings.IncludeGenericFilter = a;
		}

		/// <summary>
		/// Web panel counterpart of SetIncludeGenericFilter. It writes the flag on the given
		/// instance instead of on the static general settings.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetWebPanelIncludeGenericFilter(object a, bool e)
		{
			((WebPanelDesignerSettings)a).IncludeGenericFilter = e;
		}

		/// <summary>
		/// The (string)e cast lets null through and stores it as null, while any non-string value
		/// throws InvalidCastException before the property is touched.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetEntityGridPageDefaultOptions(object a, object e)
		{
			((SettingsGridElement)a).PageDefaultOptions = (string)e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetWebPanelPageDefaultOptions(object a, object e)
		{
			((WebPanelDesignerSettings)a).PageDefaultOptions = (string)e;
		}

		/// <summary>
		/// Returns the RaltaVioSettings Instance. Its Grid and StandardActions are reached through
		/// GetPromptGridSettings and GetPromptStandardActions, which cast it back to
		/// RaltaVioSettings.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPromptSettings()
		{
			return GarmeLin.RaltaVio.RaltaVioSettings.Instance;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPromptGridSettings(object a)
		{
			return ((GarmeLin.RaltaVio.RaltaVioSettings)a).Grid;
		}

		/// <summary>
		/// Casts to GarmeLin.RaltaVio.SettingsGridElement, a different type from the
		/// SettingsGridElement resolved through the usings. Passing an entity grid element here, or
		/// a prompt grid element to SetEntityGridPageDefaultOptions, throws InvalidCastException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPromptGridPageDefaultOptions(object a, object e)
		{
			((GarmeLin.RaltaVio.SettingsGridElement)a).PageDefaultOptions = (string)e;
		}

		/// <summary>
		/// Entity grid form of the runtime column selection flag;
		/// SetWebPanelAllowRuntimeColumnSelection writes the web panel form.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetEntityGridAllowRuntimeColumnSelection(object a, bool e)
		{
			((SettingsGridElement)a).AllowRuntimeColumnSelection = e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetWebPanelAllowRuntimeColumnSelection(object a, bool e)
		{
			((WebPanelDesignerSettings)a).AllowRuntimeColumnSelection = e;
		}

		/// <summary>
		/// The general settings take a DescriptionLayoutValue, but the web panel counterpart takes
		/// the layout as a string, so one choice is stored in two shapes. The same split applies to
		/// the filter description layout.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTransactionDescriptionLayout(DescriptionLayoutValue a)
		{
			SELDAZOGeneralSettings.TransactionDescriptionLayout = a;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetWebPanelDescriptionsLayout(object a, object e)
		{
			((WebPanelDesignerSettings)a).DescriptionsLayout = (string)e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFilterDescriptionLayout(DescriptionLayoutValue a)
		{
			SELDAZOGeneralSettings.FilterDescriptionLayout = a;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetWebPanelFilterDescriptionLayout(object a, object e)
		{
			((WebPanelDesignerSettings)a).FilterDescriptionLayout = (string)e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetDeleteAction(object a)
		{
			return ((SettingsStandardActionsElement)a).Delete;
		}

		/// <summary>
		/// Disabling a container control in Windows Forms also disables its child controls, so one
		/// call can switch off a whole group of inputs.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlEnabled(object a, bool e)
		{
			((Control)a).Enabled = e;
		}

		/// <summary>
		/// This and GetSupportsGenericFilters read capability flags from a LayoutObject. They only
		/// report the flags and change nothing.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GetHasRecordCountTextblock(object a)
		{
			return ((LayoutObject)a).HasRecordCountTextblock;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GetSupportsGenericFilters(object a)
		{
			return ((LayoutObject)a).SupportsGenericFilters;
		}

		/// <summary>
		/// Adds a named action to the LayoutPreviewProvider. RemovePreviewAction is its opposite,
		/// taking the same string name.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddPreviewAction(object a, object e)
		{
			((LayoutPreviewProvider)a).AddAction((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RemovePreviewAction(object a, object e)
		{
			((LayoutPreviewProvider)a).RemoveAction((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetActionDefaultMode(object a, bool e)
		{
			((SettingsActionElement)a).DefaultMode = e;
		}

		/// <summary>
		/// Reads StandardActions from a RaltaVioSettings object. GetPromptInsertAction then reads
		/// Insert from a RaltaVio standard-actions element, and SetPromptActionLayout writes Layout
		/// on a RaltaVio action element.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPromptStandardActions(object a)
		{
			return ((GarmeLin.RaltaVio.RaltaVioSettings)a).StandardActions;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPromptInsertAction(object a)
		{
			return ((GarmeLin.RaltaVio.SettingsStandardActionsElement)a).Insert;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPromptActionLayout(object a, object e)
		{
			((GarmeLin.RaltaVio.SettingsActionElement)a).Layout = (string)e;
		}

		/// <summary>
		/// ActionsLayout is written separately for the work-with grid, the sub work-with grid and
		/// the prompt grid. Each setter casts to its own element type, so the three are not
		/// interchangeable.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetWWGridActionsLayout(object a, object e)
		{
			((SettingsWWGridElement)a).ActionsLayout = (string)e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetSubWWGridActionsLayout(object a, object e)
		{
			((SettingsSubWWGridElement)a).ActionsLayout = (string)e;
		}

		/// <summary>
		/// Reads PromptGrid from a RaltaVio grid element. SetPromptGridActionsLayout expects a
		/// RaltaVio SettingsPromptGridElement.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPromptGrid(object a)
		{
			return ((GarmeLin.RaltaVio.SettingsGridElement)a).PromptGrid;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetPromptGridActionsLayout(object a, object e)
		{
			((GarmeLin.RaltaVio.SettingsPromptGridElement)a).ActionsLayout = (string)e;
		}

		/// <summary>
		/// ObjectCollection.Contains compares items with Equals, so an equal string held in a
		/// different instance still counts as present.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ComboItemsContains(object a, object e)
		{
			return ((ComboBox.ObjectCollection)a).Contains(e);
		}

		/// <summary>
		/// SelectedRows is a DataGridViewSelectedRowCollection, which derives from BaseCollection.
		/// GetCollectionCount therefore gives the selection size, and GetSelectedRow accepts
		/// indexes from 0 to Count-1; others throw ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSelectedRows(object a)
		{
			return ((DataGridView)a).SelectedRows;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetCollectionCount(object a)
		{
			return ((BaseCollection)a).Count;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSelectedRow(object a, int e)
		{
			return ((DataGridViewSelectedRowCollection)a)[e];
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRowCells(object a)
		{
			return ((DataGridViewRow)a).Cells;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetColumnName(object a)
		{
			return ((DataGridViewColumn)a).Name;
		}

		/// <summary>
		/// Looks up a cell by its column Name, the value GetColumnName returns. A name that matches
		/// no column throws ArgumentException rather than returning null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCellByName(object a, object e)
		{
			return ((DataGridViewCellCollection)a)[(string)e];
		}

		/// <summary>
		/// The cell Style is per cell. Colors set on it override the column and grid defaults for
		/// that cell only.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCellStyle(object a)
		{
			return ((DataGridViewCell)a).Style;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetCellValue(object a)
		{
			return ((DataGridViewCell)a).Value;
		}

		/// <summary>
		/// FromHtml parses "#RRGGBB", the "#RGB" shorthand and known color names. For example,
		/// "#FF8000" gives R=255, G=128, B=0, and "#F80" gives R=255, G=136, B=0. An empty string
		/// yields Color.Empty, and a malformed string throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color ColorFromHtml(object a)
		{
			return ColorTranslator.FromHtml((string)a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetSelectionBackColor(object a, Color e)
		{
			((DataGridViewCellStyle)a).SelectionBackColor = e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetThemeColorScheme(object a, object e)
		{
			return ((ThemeItem)a).GetColorScheme((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetGridRows(object a)
		{
			return ((DataGridView)a).Rows;
		}

		/// <summary>
		/// Clear throws InvalidOperationException while the grid is bound to a DataSource.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ClearRows(object a)
		{
			((DataGridViewRowCollection)a).Clear();
		}

		/// <summary>
		/// Add(params object[]) builds one row whose values fill the columns in order and returns
		/// the new row's index. The first row added to an empty grid gets 0, which can then be
		/// passed to GetRow.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int AddRow(object a, object e)
		{
			return ((DataGridViewRowCollection)a).Add((object[])e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetRow(object a, int e)
		{
			return ((DataGridViewRowCollection)a)[e];
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetStyleBackColor(object a, Color e)
		{
			((DataGridViewCellStyle)a).BackColor = e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetStyleBackColor(object a)
		{
			return ((DataGridViewCellStyle)a).BackColor;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetSampleComponent(object a)
		{
			return ((LanviRaPreviewProvider)a).SampleComponent;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetHtmlBodyDocument(object a)
		{
			return ((LanviRaPreviewProvider)a).HtmlBodyDocument;
		}

		/// <summary>
		/// SelectNodes evaluates an XPath expression against the node, and an invalid expression
		/// throws XPathException. The enumerator from GetNodeListEnumerator is the non-generic
		/// IEnumerator, so MoveNext must be called before Current is read.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectXmlNodes(object a, object e)
		{
			return ((System.Xml.XmlNode)a).SelectNodes((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeListEnumerator(object a)
		{
			return ((System.Xml.XmlNodeList)a).GetEnumerator();
		}

		/// <summary>
		/// Attributes is null for nodes that are not elements, and looking up a missing attribute
		/// by name returns null. Both cases reach the caller as null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeAttributes(object a)
		{
			return ((System.Xml.XmlNode)a).Attributes;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetAttributeByName(object a, object e)
		{
			return ((System.Xml.XmlAttributeCollection)a)[(string)e];
		}

		/// <summary>
		/// For an attribute or text node Value is its text; for an element it is null.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetNodeValue(object a)
		{
			return ((System.Xml.XmlNode)a).Value;
		}

		/// <summary>
		/// IndexOf returns -1 when the text is absent and 0 for an empty search string. For
		/// example, IndexOfText("data:x", ":", StringComparison.Ordinal) returns 4, and
		/// SubstringFrom on that string with 5 returns "x".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfText(object a, object e, StringComparison g)
		{
			return ((string)a).IndexOf((string)e, g);
		}

		/// <summary>
		/// Substring at exactly the string length returns an empty string. A start beyond the
		/// length, or a negative start such as -1, throws ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SubstringFrom(object a, int e)
		{
			return ((string)a).Substring(e);
		}

		/// <summary>
		/// Each group of 4 Base64 characters decodes to up to 3 bytes, so 8 characters ending in
		/// one "=" give 5 bytes. Invalid characters or lengths throw FormatException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object DecodeBase64(object a)
		{
			return Convert.FromBase64String((string)a);
		}

		/// <summary>
		/// GDI+ needs the source stream to stay open for the life of the returned Image. Closing
		/// the stream first can make later reads or saves of the image fail.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ImageFromStream(object a)
		{
			return Image.FromStream((Stream)a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConvertUrlToFile(object a)
		{
			return LanviRa.Utils.FileUtils.UrlToFile((string)a);
		}

		/// <summary>
		/// Returns the text after the last directory separator, or an empty string when the path
		/// ends with a separator.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetFileNameOfPath(object a)
		{
			return Path.GetFileName((string)a);
		}

		/// <summary>
		/// The Bitmap cast throws InvalidCastException for an Image that is not a bitmap, such as a
		/// Metafile. The two colors are passed through to ImageColorConverter unchanged.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConvertImageColor(object a, Color e, Color g)
		{
			return ImageColorConverter.ConvertImage((Bitmap)a, e, g);
		}

		/// <summary>
		/// PNG is the format used by SaveImage. MemoryStream.ToArray then copies the whole written
		/// buffer whatever the stream Position is, so no rewind is needed before StreamToArray.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPngFormat()
		{
			return System.Drawing.Imaging.ImageFormat.Png;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SaveImage(object a, object e, object g)
		{
			((Image)a).Save((Stream)e, (System.Drawing.Imaging.ImageFormat)g);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object StreamToArray(object a)
		{
			return ((MemoryStream)a).ToArray();
		}

		/// <summary>
		/// ToBase64String pads its output to a multiple of 4 characters, so 5 bytes become 8
		/// characters ending in one "=".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object EncodeBase64(object a)
		{
			return Convert.ToBase64String((byte[])a);
		}

		/// <summary>
		/// String concatenation treats a null operand as empty, so ConcatTwo(null, "x") returns
		/// "x". The same rule holds for ConcatThree.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatTwo(object a, object e)
		{
			return (string)a + (string)e;
		}

		/// <summary>
		/// Setting Value works for attribute and text nodes. On an element node it throws
		/// InvalidOperationException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetNodeValue(object a, object e)
		{
			((System.Xml.XmlNode)a).Value = (string)e;
		}

		/// <summary>
		/// Releases the GDI+ handle. Any later use of the same Image throws ArgumentException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DisposeImage(object a)
		{
			((Image)a).Dispose();
		}

		/// <summary>
		/// OwnerDocument is null when the node is itself an XmlDocument. CreateXmlAttribute needs a
		/// real XmlDocument to build the attribute.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetOwnerDocument(object a)
		{
			return ((System.Xml.XmlNode)a).OwnerDocument;
		}

		/// <summary>
		/// CreateAttribute returns an attribute not yet attached to any element. AppendAttribute
		/// attaches it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateXmlAttribute(object a, object e)
		{
			return ((System.Xml.XmlDocument)a).CreateAttribute((string)e);
		}

		/// <summary>
		/// Append replaces any attribute already present with the same name and returns the
		/// appended attribute. An attribute created by a different document throws
		/// ArgumentException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object AppendAttribute(object a, object e)
		{
			return ((System.Xml.XmlAttributeCollection)a).Append((System.Xml.XmlAttribute)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object PreviewWrapHtmlBody(object a, object e, object g)
		{
			return ((LanviRaPreviewProvider)a).WrapHtmlBody((string)e, (string)g);
		}

		/// <summary>
		/// Escape makes a literal safe to use as a pattern; for example, "a.b" becomes "a\.b".
		/// Regex.Replace swaps every match, and "$" sequences such as "$1" in the replacement are
		/// still read as group substitutions.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object RegexEscape(object a)
		{
			return System.Text.RegularExpressions.Regex.Escape((string)a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object RegexReplace(object a, object e, object g, System.Text.RegularExpressions.RegexOptions m)
		{
			return System.Text.RegularExpressions.Regex.Replace((string)a, (string)e, (string)g, m);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetPreviewColorByName(object a, object e)
		{
			return ((LanviRaPreviewProvider)a).GetColorByName((string)e);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatThree(object a, object e, object g)
		{
			return (string)a + (string)e + (string)g;
		}

		/// <summary>
		/// SelectSingleNode returns the first match in document order, or null when nothing
		/// matches.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SelectXmlSingleNode(object a, object e)
		{
			return ((System.Xml.XmlNode)a).SelectSingleNode((string)e);
		}

		/// <summary>
		/// Returns true for null and for "", but false for a string of spaces.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool IsNullOrEmptyText(object a)
		{
			return string.IsNullOrEmpty((string)a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool GetTrackValueChanged(object a)
		{
			return ((TrackValue<string>)a).Changed;
		}

		/// <summary>
		/// ColumnIndex is -1 when the event comes from the row header, and GetEventRowIndex gives
		/// -1 for the column header row. Neither value can be used directly as a row or column
		/// index.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetEventColumnIndex(object a)
		{
			return ((DataGridViewCellEventArgs)a).ColumnIndex;
		}

		/// <summary>
		/// BeginEdit(true) selects all of the cell's text. It returns false when the current cell
		/// cannot enter edit mode, for example because it is read-only.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool BeginGridEdit(object a, bool e)
		{
			return ((DataGridView)a).BeginEdit(e);
		}

		/// <summary>
		/// FullOpen set to true opens the dialog with the custom color section already expanded.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetColorDialogFullOpen(object a, bool e)
		{
			((ColorDialog)a).FullOpen = e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetEventRowIndex(object a)
		{
			return ((DataGridViewCellEventArgs)a).RowIndex;
		}

		/// <summary>
		/// Color holds the color selected in the dialog and keeps its starting value if the user
		/// cancels, so it should be read only after the dialog returns OK.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Color GetColorDialogColor(object a)
		{
			return ((ColorDialog)a).Color;
		}

		/// <summary>
		/// ToHtml drops the alpha channel and writes known colors as names. For example, Color.Red
		/// gives "Red", while Color.FromArgb(255, 16, 32, 48) gives "#102030".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ColorToHtml(Color a)
		{
			return ColorTranslator.ToHtml(a);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetCellValue(object a, object e)
		{
			((DataGridViewCell)a).Value = e;
		}

		/// <summary>
		/// As a static member of DSCwizard, this method may call the protected Dispose(bool) on an
		/// instance. Passing true also releases managed components.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DisposeForm(object a, bool e)
		{
			((DSCwizard)a).Dispose(e);
		}

		/// <summary>
		/// Each SuspendLayout needs a matching ResumeLayout before layout runs again.
		/// SuspendContainerLayout has the same body as this method.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SuspendControlLayout(object a)
		{
			((Control)a).SuspendLayout();
		}

		/// <summary>
		/// BeginInit must be paired with EndInit on the same component; until then, the component
		/// may hold back work that depends on its full property set.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void BeginComponentInit(object a)
		{
			((ISupportInitialize)a).BeginInit();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SuspendContainerLayout(object a)
		{
			((Control)a).SuspendLayout();
		}

		/// <summary>
		/// ApplyResources sets the component's properties from resource entries keyed by the given
		/// name, looked up in the current UI culture. For example, the name "okButton" picks up an
		/// entry such as "okButton.Text".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ApplyControlResources(object a, object e, object g)
		{
			((ComponentResourceManager)a).ApplyResources(e, (string)g);
		}

		/// <summary>
		/// A control that already has a parent is taken out of that parent's collection when it is
		/// added here. New controls go to the back of the z-order, which decides docking order.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddChildControl(object a, object e)
		{
			((Control.ControlCollection)a).Add((Control)e);
		}

		/// <summary>
		/// Name is the key that Controls[name] lookups and ApplyResources entries use.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetControlName(object a, object e)
		{
			((Control)a).Name = (string)e;
		}

		/// <summary>
		/// A value of -1 leaves no tab selected, and a value below -1 throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTabSelectedIndex(object a, int e)
		{
			((TabControl)a).SelectedIndex = e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTabUseVisualStyleBackColor(object a, bool e)
		{
			((TabPage)a).UseVisualStyleBackColor = e;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetGroupBoxTabStop(object a, bool e)
		{
			((GroupBox)a).TabStop = e;
		}

		/// <summary>
		/// FormattingEnabled makes the list control apply its Format event and FormatString to the
		/// displayed items.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetFormattingEnabled(object a, bool e)
		{
			((ListControl)a).FormattingEnabled = e;
		}

		/// <summary>
		/// Each call adds one more subscription. Passing the same handler twice makes it run twice
		/// for every selection change.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void AddListBoxSelectedIndexChanged(object a, object e)
		{
			((ListBox)a).SelectedIndexChanged += (EventHandler)e;
		}

		/// <summary>
		/// A row span below 1 throws ArgumentOutOfRangeException.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetTableRowSpan(object a, object e, int g)
		{
			((TableLayoutPanel)a).SetRowSpan((Control)e, g);
		}
	}

}
