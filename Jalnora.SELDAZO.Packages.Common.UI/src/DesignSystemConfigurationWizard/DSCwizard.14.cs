/*
 * Defines the data model of the DSCwizard form, plus small helpers that configure its grids and
 * form. DscWizardResult gathers the user's choices. Theme, master page, layout set and color
 * scheme are held in TrackValue wrappers, whose Changed flag is read and cleared in one step so a
 * caller reacts once per change. ObjectItem pairs a type GUID with a name and a description, and
 * WebPanelItem and ThemeItem specialise it; ThemeItem also resolves its Theme from the current
 * model or imports one. Each static helper casts an untyped target to a Windows Forms type and
 * then sets one property, adds one handler or makes one call.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.BL.Framework;
using Artech.Architecture.UI.Framework.Extensions;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.UI.Framework.Items;
using Artech.Architecture.UI.Framework.SmartText;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.DesignSystemCfg;
using Jalnora.SELDAZO.Common.Dialogs;
using Artech.K2b.ObjectDesigner;
using Jalnora.SELDAZO.Patterns.Common;
using Artech.Packages.Patterns;
using GarmeLin.RaltaVio;
using Artech.Udm.Framework;

using System.Xml.XPath;
using System.Xml.Schema;

using LanviRa;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using LanviRa.Resources;
using LanviRa.Resources.Localization;
using LanviRa.Utils.KBUtilities;
using LanviRa.Utils.PropertiesDefinition;
using LanviRa.Utils.Settings;
using LanviRa.Utils.Settings.DesignSystemConfigurationWizard;

using K2BWebPanelBuilderGen;
using K2BWebPanelBuilderGen.PropertyDefinition;
using Artech.Architecture.UI.Framework.Form;
using Artech.Common.Helpers.LocalizationHelper;

namespace Jalnora.SELDAZO.Packages.Common.UI.DesignSystemConfigurationWizard
{
	public partial class DSCwizard : WizardForm
	{
		//Model object

		public class DscWizardResult
		{

			/// <summary>
			/// A selection wrapped in TrackValue can be polled through Changed to learn whether a
			/// different value was assigned since the last poll.
			/// </summary>
			public TrackValue<ThemeItem> SelectedThemeItem = new TrackValue<ThemeItem>();
			public TrackValue<WebPanelItem> SelectedMasterPageItem = new TrackValue<WebPanelItem>();
			/// <summary>
			/// The lists start empty, so callers can add to them or enumerate them without null
			/// checks.
			/// </summary>
			public List<MasterPageElement> MasterPageDefaults = new List<MasterPageElement>();
			public List<SizableItem> SelectedSizes = new List<SizableItem>();
			public TrackValue<Jalnora.SELDAZO.Common.DesignSystemCfg.WebLayoutSet> SelectedWebLayoutSet = new TrackValue<WebLayoutSet>();
			public TrackValue<string> SelectedColorSchemeName = new TrackValue<string>();
			public string SelectedColorPaletteColor;

			/// <summary>
			/// Unlike the lists, this field has no initializer, so it stays null until something
			/// assigns it.
			/// </summary>
			public Dictionary<string, HtmlColorMap> SelectedColorSchemeColors;
			public List<StaticImage> Images = new List<StaticImage>();
			public string OutMasterPageName;
			public string OutMasterPageDescription;
			public bool OverwriteMasterPage;
			public bool SetDefaultMasterPage;
			public bool SetDefaultTheme;
			/// <summary>
			/// Also null until assigned. Each tuple carries a property name, its value and its
			/// display caption, in that order.
			/// </summary>
			public List<(string propertyName, string value, string propertyCaption)> MasterPageProperties;

			public DscWizardResult()
			{

			}
		}

		/// <summary>
		/// Pairs a value with a dirty flag. The setter raises the flag and the Changed getter
		/// clears it.
		/// </summary>
		public class TrackValue<T>
		{
      private T m_value;
			private bool m_changed;

			public T Value
			{
        get
				{
          return m_value;
				}
        set
				{
          // A null current value cannot call Equals, so the change is found by testing the new
          // value against null. For a non-nullable value type T this test is false, and the Equals
          // branch below runs instead.
          if ( m_value == null )
					{
            if ( value != null )
						{
              m_changed = true;
						}
					}
          else if ( !m_value.Equals( value ) )
					{
            // Equals decides: assigning "A" over "A" leaves the flag alone, while "B" raises it.
            // Assigning null over "A" calls "A".Equals(null), which is false, so the flag is
            // raised.
            m_changed = true;
					}
          // The value is stored even when unchanged. The setter only ever raises the flag, so "A"
          // to "B" and back to "A" still reports a change.
          m_value = value;
				}
			}

			/// <summary>
			/// Reading consumes the flag. After one change the first read returns true and each
			/// later read returns false until the value changes again, so only one reader sees each
			/// change.
			/// </summary>
			public bool Changed
			{
				get
				{
					if ( m_changed )
					{
						m_changed = false;
						return true;
					}
					return false;
				}
			}
		}

		public class ObjectItem
		{
			/// <summary>
			/// Together with Name this forms the item's identity, so objects of different kinds may
			/// share a name.
			/// </summary>
			public readonly Guid Type;
			public readonly string Name;
			public readonly string Description;

			public ObjectItem(Guid type, string name, string description)
			{
				this.Type = type;
				this.Name = name;
				this.Description = description;
			}

			/// <summary>
			/// Text-based displays such as list or combo controls call ToString, so they show
			/// Description.
			/// </summary>
			public override string ToString()
			{
				return Description;
			}

			public override bool Equals(object obj)
			{
				// Equality requires both Name (an ordinal, case-sensitive string comparison) and
				// Type. Description is ignored, so two items with different captions but the same
				// name and kind are equal.
				if ( obj is ObjectItem && Name.Equals( ( (ObjectItem)obj ).Name ) )
					return Type.Equals( ( (ObjectItem)obj ).Type );
				return false;
			}

			public override int GetHashCode()
			{
				// The hash mixes Name with the GUID's string form. Equal items share both, so they
				// hash alike, which keeps Contains and dictionary lookups consistent with Equals.
				return (Name + Type).GetHashCode();
			}
		}

		public class WebPanelItem : ObjectItem
		{
			/// <summary>
			/// Type is fixed to the WebPanel GUID, so two WebPanelItems are equal exactly when
			/// their names match.
			/// </summary>
			public WebPanelItem(string name, string description) :
				base(typeof(WebPanel).GUID, name, description)
			{

			}
		}

		public partial class ThemeItem : ObjectItem
		{
			public DefaultUXConfiguration DefaultUX;

			public string DefaultColorSchemeName;
			public List<WebPanelItem> MasterPages;
			public List<WebLayoutSet> WebLayoutSets;

			public List<ColorSchemeDescription> ColorSchemes;
			public List<ImageDescription> Images;
			public List<ItemsGroup> ItemsGroup;
			public string SampleImageFile;
			public string BasedOnThemeName;

			/// <summary>
			/// A null name returns null without touching ColorSchemes. Otherwise the first scheme
			/// whose Name matches exactly is returned. With schemes "Light" and "Dark", "Dark"
			/// yields the second and "dark" yields null.
			/// </summary>
			public ColorSchemeDescription GetColorScheme(string colorSchemeName)
			{
				if ( colorSchemeName != null )
				{
					return ColorSchemes.FirstOrDefault( css => css.Name == colorSchemeName );
				}
				return null;
			}

			/// <summary>
			/// Nothing is cached, so each read queries the model again.
			/// </summary>
			public Theme Theme
			{
				get
				{
					// Looks up an existing theme by this item's Name in the current model.
					Theme theme = Theme.Get( (Jalnora.Architecture.Common.Objects.KBModel)LanviRa.Utils.Context.Model, Name );
					if ( theme == null )
					{
						// When the model has none, a new Theme is created in that model and filled
						// from the XML stored in DesignSystemCfg.Xpz under this name and the Theme
						// GUID. Each such read builds a fresh object.
						theme = new Jalnora.Genexus.Common.Objects.Theme( (Jalnora.Architecture.Common.Objects.KBModel)LanviRa.Utils.Context.Model );
						LanviRa.Utils.ImportExport.ImportInObject( Jalnora.SELDAZO.Common.DesignSystemCfg.DesignSystemCfg.Xpz.GetObjectXml( Name, typeof( Theme ).GUID ).OuterXml, LanviRa.Utils.ImportExport.DefaultImportOptions, theme );
					}
					return theme;
				}
			}
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static object GetResourceString( object target, object name )
		{
			// ResourceManager.GetString returns null when the key is absent, so callers must allow
			// a null result.
			return ((ResourceManager)target).GetString( (string)name );
		}

		/// <summary>
		/// Like the helpers below, this throws InvalidCastException if target is not of the
		/// expected type. NoInlining keeps each helper a distinct method call.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetAllowUserToAddRows( object target, bool value )
		{
			((DataGridView)target).AllowUserToAddRows = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetAllowUserToDeleteRows( object target, bool value )
		{
			((DataGridView)target).AllowUserToDeleteRows = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetAllowUserToResizeColumns( object target, bool value )
		{
			((DataGridView)target).AllowUserToResizeColumns = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetAllowUserToResizeRows( object target, bool value )
		{
			((DataGridView)target).AllowUserToResizeRows = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetAutoSizeColumnsMode( object target, DataGridViewAutoSizeColumnsMode value )
		{
			((DataGridView)target).AutoSizeColumnsMode = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static Color GetWindowColor()
		{
			// Reads the system Window color at call time, so the result follows the user's current
			// color settings.
			return SystemColors.Window;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetBackgroundColor( object target, Color value )
		{
			((DataGridView)target).BackgroundColor = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetBorderStyle( object target, BorderStyle value )
		{
			((DataGridView)target).BorderStyle = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetClipboardCopyMode( object target, DataGridViewClipboardCopyMode value )
		{
			((DataGridView)target).ClipboardCopyMode = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetColumnHeadersHeightSizeMode( object target, DataGridViewColumnHeadersHeightSizeMode value )
		{
			((DataGridView)target).ColumnHeadersHeightSizeMode = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static object GetColumns( object target )
		{
			// Returns the grid's column collection untyped; AddColumnRange expects exactly this
			// object.
			return ((DataGridView)target).Columns;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void AddColumnRange( object target, object columns )
		{
			((DataGridViewColumnCollection)target).AddRange( (DataGridViewColumn[])columns );
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetMultiSelect( object target, bool value )
		{
			((DataGridView)target).MultiSelect = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetRowHeadersVisible( object target, bool value )
		{
			((DataGridView)target).RowHeadersVisible = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetSelectionMode( object target, DataGridViewSelectionMode value )
		{
			((DataGridView)target).SelectionMode = value;
		}

		/// <summary>
		/// Handlers accumulate: adding the same delegate twice makes it run twice per click.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void AddCellContentClickHandler( object target, object value )
		{
			((DataGridView)target).CellContentClick += (DataGridViewCellEventHandler)value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void AddCellValueChangedHandler( object target, object value )
		{
			((DataGridView)target).CellValueChanged += (DataGridViewCellEventHandler)value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void AddSelectionChangedHandler( object target, object value )
		{
			((DataGridView)target).SelectionChanged += (EventHandler)value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetColumnName( object target, object value )
		{
			((DataGridViewColumn)target).Name = (string)value;
		}

		/// <summary>
		/// Takes any DataGridViewBand, so it works for a row or a column alike.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetBandReadOnly( object target, bool value )
		{
			((DataGridViewBand)target).ReadOnly = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetBandResizable( object target, DataGridViewTriState value )
		{
			((DataGridViewBand)target).Resizable = value;
		}

		/// <summary>
		/// Only a DataGridViewTextBoxColumn is accepted; any other column type fails the cast.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetTextBoxColumnSortMode( object target, DataGridViewColumnSortMode value )
		{
			((DataGridViewTextBoxColumn)target).SortMode = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetColumnAutoSizeMode( object target, DataGridViewAutoSizeColumnMode value )
		{
			((DataGridViewColumn)target).AutoSizeMode = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetUseVisualStyleBackColor( object target, bool value )
		{
			((ButtonBase)target).UseVisualStyleBackColor = value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetFileName( object target, object value )
		{
			((FileDialog)target).FileName = (string)value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetAutoScaleMode( object target, AutoScaleMode value )
		{
			((ContainerControl)target).AutoScaleMode = value;
		}

		/// <summary>
		/// Returns the control collection untyped, so callers must cast it back before adding
		/// children.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static object GetControls( object target )
		{
			return ((Control)target).Controls;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetControlName( object target, object value )
		{
			((Control)target).Name = (string)value;
		}

		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void SetShowInTaskbar( object target, bool value )
		{
			((Form)target).ShowInTaskbar = value;
		}

		/// <summary>
		/// Passing true makes any layout suspended on this control run at once; false defers it to
		/// the next layout pass.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void ResumeControlLayout( object target, bool value )
		{
			((Control)target).ResumeLayout( value );
		}

		/// <summary>
		/// Ends a batch of initialization, and must pair with an earlier BeginInit on the same
		/// object.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void EndInitialize( object target )
		{
			((ISupportInitialize)target).EndInit();
		}

		/// <summary>
		/// Forces an immediate layout pass. It is typically run after ResumeLayout(false) so that
		/// the pending changes are applied in one pass.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void PerformControlLayout( object target )
		{
			((Control)target).PerformLayout();
		}

		/// <summary>
		/// Makes the same ResumeLayout call as ResumeControlLayout, applied here to the form
		/// itself.
		/// </summary>
		[MethodImplAttribute( MethodImplOptions.NoInlining )]
		internal static void ResumeFormLayout( object target, bool value )
		{
			((Control)target).ResumeLayout( value );
		}
	}
}
