/*
 * Holds the settings of a delete action in a pattern instance, adding multiple-row delete options
 * to the width-aware action settings of its base class. Each option is a value field paired with a
 * flag that stays true until the value is set through its property or loaded as non-default, and
 * that flag decides whether SaveTo writes the option at all. LoadFrom and SaveTo move the options
 * to and from a PatternInstanceElement of type "DeleteAction", calling the base class before
 * touching these options. Clone builds a fresh instance by copying through the public properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using Microsoft.Win32;

namespace GarmeLin.GarroTix
{
	[PropertyTab(typeof(ActionAppearanceTab), PropertyTabScope.Component)]
	[PropertyTab(typeof(ActionLayoutTab), PropertyTabScope.Component)]
	public class SettingsDeleteActionElement : SettingsActionWidthElement, IGarroTixSettingsElement
	{

		/// <summary>
		/// Named string values for MultipleDeleteLayout, whose setter takes any string; Initialize
		/// starts from GridAssociatedLeft. The exact text, spaces and parentheses included, is what
		/// SaveTo writes under "multipleDeleteLayout".
		/// </summary>
		public static class MultipleDeleteLayoutValue
		{
			public const string Bottom = "Bottom";
			public const string Top = "Top";
			public const string TopRight = "Top (Right)";
			public const string TopLeft = "Top (Left)";
			public const string InGrid = "InGrid";
			public const string GridAssociatedLeft = "Grid-Associated (Left)";
			public const string GridAssociatedRight = "Grid-Associated (Right)";
			public const string DownloadsSection = "Downloads Section";
		}

		/// <summary>
		/// Named values for MultipleDeleteErrorHandling; Initialize starts from RollbackAll.
		/// </summary>
		public static class MultipleDeleteErrorHandlingValue
		{
			public const string RollbackAll = "RollbackAll";
			public const string CommitCorrectChanges = "CommitCorrectChanges";
		}

		/// <summary>
		/// Each option below is a value plus an Is...Default flag. The flag is true after
		/// Initialize and false after any property set. After LoadFrom it mirrors IsPropertyDefault
		/// for the attribute, and SaveAttribute skips the option while it is true.
		/// </summary>
		private bool m_EnableMultipleDeletes;
		private bool m_IsEnableMultipleDeletesDefault;

		private string m_MultipleDeleteLayout;
		private bool m_IsMultipleDeleteLayoutDefault;

		private string m_MultipleDeleteErrorHandling;
		private bool m_IsMultipleDeleteErrorHandlingDefault;

		private bool m_MultipleDeleteRequireConfirmation;
		private bool m_IsMultipleDeleteRequireConfirmationDefault;

		private string m_MultipleDeleteErrorMessage;
		private bool m_IsMultipleDeleteErrorMessageDefault;

		private string m_MultipleDeleteConfirmationMessage;
		private bool m_IsMultipleDeleteConfirmationMessageDefault;

		private string m_MultipleDeleteSuccessMessage;
		private bool m_IsMultipleDeleteSuccessMessageDefault;

		private string m_MultipleDeleteRollbackMessage;
		private bool m_IsMultipleDeleteRollbackMessageDefault;

		/// <summary>
		/// Calling Initialize here gives a new instance the same starting state that LoadFrom
		/// resets to.
		/// </summary>
		public SettingsDeleteActionElement() : base()
		{
			Initialize();
		}

		/// <summary>
		/// Resets the base settings and then every multiple-delete option, marking each as default.
		/// The four message texts start empty rather than null. LoadFrom calls this before reading
		/// attributes.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			m_EnableMultipleDeletes = false;
			m_IsEnableMultipleDeletesDefault = true;

			m_MultipleDeleteLayout = MultipleDeleteLayoutValue.GridAssociatedLeft;
			m_IsMultipleDeleteLayoutDefault = true;

			m_MultipleDeleteErrorHandling = MultipleDeleteErrorHandlingValue.RollbackAll;
			m_IsMultipleDeleteErrorHandlingDefault = true;

			m_MultipleDeleteRequireConfirmation = true;
			m_IsMultipleDeleteRequireConfirmationDefault = true;

			m_MultipleDeleteErrorMessage = string.Empty;
			m_IsMultipleDeleteErrorMessageDefault = true;

			m_MultipleDeleteConfirmationMessage = string.Empty;
			m_IsMultipleDeleteConfirmationMessageDefault = true;

			m_MultipleDeleteSuccessMessage = string.Empty;
			m_IsMultipleDeleteSuccessMessageDefault = true;

			m_MultipleDeleteRollbackMessage =string.Empty;
			m_IsMultipleDeleteRollbackMessageDefault = true;

		}

		/// <summary>
		/// Setting any of these properties clears its default flag, even when the new value equals
		/// the old one, so SaveTo writes it from then on.
		/// </summary>
		public bool EnableMultipleDeletes
		{
			get { return m_EnableMultipleDeletes; }
			set
			{
				m_EnableMultipleDeletes = value;
				m_IsEnableMultipleDeletesDefault = false;
			}
		}

		/// <summary>
		/// Stored exactly as given; MultipleDeleteLayoutValue lists the named choices.
		/// </summary>
		public string MultipleDeleteLayout
		{
			get { return m_MultipleDeleteLayout; }
			set
			{
				m_MultipleDeleteLayout = value;
				m_IsMultipleDeleteLayoutDefault = false;
			}
		}

		public string MultipleDeleteErrorHandling
		{
			get { return m_MultipleDeleteErrorHandling; }
			set
			{
				m_MultipleDeleteErrorHandling = value;
				m_IsMultipleDeleteErrorHandlingDefault = false;
			}
		}

		public bool MultipleDeleteRequireConfirmation
		{
			get { return m_MultipleDeleteRequireConfirmation; }
			set
			{
				m_MultipleDeleteRequireConfirmation = value;
				m_IsMultipleDeleteRequireConfirmationDefault = false;
			}
		}

		public string MultipleDeleteErrorMessage
		{
			get { return m_MultipleDeleteErrorMessage; }
			set
			{
				m_MultipleDeleteErrorMessage = value;
				m_IsMultipleDeleteErrorMessageDefault = false;
			}
		}

		public string MultipleDeleteConfirmationMessage
		{
			get { return m_MultipleDeleteConfirmationMessage; }
			set
			{
				m_MultipleDeleteConfirmationMessage = value;
				m_IsMultipleDeleteConfirmationMessageDefault = false;
			}
		}

		public string MultipleDeleteSuccessMessage
		{
			get { return m_MultipleDeleteSuccessMessage; }
			set
			{
				m_MultipleDeleteSuccessMessage = value;
				m_IsMultipleDeleteSuccessMessageDefault = false;
			}
		}

		public string MultipleDeleteRollbackMessage
		{
			get { return m_MultipleDeleteRollbackMessage; }
			set
			{
				m_MultipleDeleteRollbackMessage = value;
				m_IsMultipleDeleteRollbackMessageDefault = false;
			}
		}

		/// <summary>
		/// Replaces this object's state with the contents of a "DeleteAction" element. InternalPath
		/// is copied before the type check, so it is updated even when the check throws. Initialize
		/// resets state and base.LoadFrom reads the shared action settings. Each option then takes
		/// its value from GetPropertyValue and its flag from IsPropertyDefault under the same
		/// attribute name.
		/// </summary>
		internal override void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			this.InternalPath = element.InternalPath;
			if (element.Type != "DeleteAction")
			{
				throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Objects of class '{0}' can only be loaded from elements of type '{1}'", GetType().FullName, "DeleteAction"));
			}

			Initialize();
			base.LoadFrom(element);
			m_ElementName = element.Name;
			// These attribute names must match the ones in SaveTo exactly, including the
			// lower-case "multipleDeleteLayout".
			m_EnableMultipleDeletes = element.Attributes.GetPropertyValue<bool>("EnableMultipleDeletes");
			m_IsEnableMultipleDeletesDefault = element.Attributes.IsPropertyDefault("EnableMultipleDeletes");
			m_MultipleDeleteLayout = element.Attributes.GetPropertyValue<string>("multipleDeleteLayout");
			m_IsMultipleDeleteLayoutDefault = element.Attributes.IsPropertyDefault("multipleDeleteLayout");
			m_MultipleDeleteErrorHandling = element.Attributes.GetPropertyValue<string>("MultipleDeleteErrorHandling");
			m_IsMultipleDeleteErrorHandlingDefault = element.Attributes.IsPropertyDefault("MultipleDeleteErrorHandling");
			m_MultipleDeleteRequireConfirmation = element.Attributes.GetPropertyValue<bool>("MultipleDeleteRequireConfirmation");
			m_IsMultipleDeleteRequireConfirmationDefault = element.Attributes.IsPropertyDefault("MultipleDeleteRequireConfirmation");
			m_MultipleDeleteErrorMessage= element.Attributes.GetPropertyValue<string>("MultipleDeleteErrorMessage");
			m_IsMultipleDeleteErrorMessageDefault = element.Attributes.IsPropertyDefault("MultipleDeleteErrorMessage");
			m_MultipleDeleteConfirmationMessage = element.Attributes.GetPropertyValue<string>("MultipleDeleteConfirmationMessage");
			m_IsMultipleDeleteConfirmationMessageDefault = element.Attributes.IsPropertyDefault("MultipleDeleteConfirmationMessage");
			m_MultipleDeleteSuccessMessage = element.Attributes.GetPropertyValue<string>("MultipleDeleteSuccessMessage");
			m_IsMultipleDeleteSuccessMessageDefault = element.Attributes.IsPropertyDefault("MultipleDeleteSuccessMessage");
			m_MultipleDeleteRollbackMessage = element.Attributes.GetPropertyValue<string>("MultipleDeleteRollbackMessage");
			m_IsMultipleDeleteRollbackMessageDefault = element.Attributes.IsPropertyDefault("MultipleDeleteRollbackMessage");
		}

		/// <summary>
		/// Writes this object into a "DeleteAction" element. The element is initialized and the
		/// base settings are saved before the serializing marker is set. Options are then written
		/// only when non-default and non-null. The marker is reset after InternalPath is taken back
		/// from the element.
		/// </summary>
		internal override void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "DeleteAction")
			{
				throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Objects of class '{0}' can only be saved to elements of type '{1}'", GetType().FullName, "DeleteAction"));
			}
			element.Initialize();
			base.SaveTo(element);
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			// Example: after Initialize with no property set, every flag is true, so none of these
			// calls writes anything. Setting EnableMultipleDeletes = false then makes SaveTo write
			// "EnableMultipleDeletes" as false, even though that equals the Initialize value.
			SaveAttribute(element, "EnableMultipleDeletes", m_EnableMultipleDeletes, m_IsEnableMultipleDeletesDefault);
			SaveAttribute(element, "multipleDeleteLayout", m_MultipleDeleteLayout, m_IsMultipleDeleteLayoutDefault);
			SaveAttribute(element, "MultipleDeleteErrorHandling", m_MultipleDeleteErrorHandling, m_IsMultipleDeleteErrorHandlingDefault);
			SaveAttribute(element, "MultipleDeleteRequireConfirmation", m_MultipleDeleteRequireConfirmation, m_IsMultipleDeleteRequireConfirmationDefault);
			SaveAttribute(element, "MultipleDeleteErrorMessage", m_MultipleDeleteErrorMessage, m_IsMultipleDeleteErrorMessageDefault);
			SaveAttribute(element, "MultipleDeleteConfirmationMessage", m_MultipleDeleteConfirmationMessage, m_IsMultipleDeleteConfirmationMessageDefault);
			SaveAttribute(element, "MultipleDeleteSuccessMessage", m_MultipleDeleteSuccessMessage, m_IsMultipleDeleteSuccessMessageDefault);
			SaveAttribute(element, "MultipleDeleteRollbackMessage", m_MultipleDeleteRollbackMessage, m_IsMultipleDeleteRollbackMessageDefault);
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Writes one attribute silently, only when the option is marked non-default and the value
		/// is not null. Bool options box to non-null objects, so for them only the flag matters.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}

		/// <summary>
		/// Builds a new instance and copies the base action settings, ColumnWidth and every
		/// multiple-delete option through public setters. Each of this class's setters clears its
		/// default flag, so every copied option is non-default in the clone. The clone's SaveTo
		/// therefore writes options that the source's SaveTo would skip.
		/// </summary>
		public SettingsDeleteActionElement Clone()
		{
			SettingsDeleteActionElement newElement = new SettingsDeleteActionElement();
			newElement.Caption = this.Caption;
			newElement.Tooltip = this.Tooltip;
			newElement.Layout = this.Layout;
			newElement.DefaultMode = this.DefaultMode;
			newElement.Image = this.Image;
			newElement.DisabledImage = this.DisabledImage;
			newElement.ImageClass = this.ImageClass;
			newElement.AlternateText = this.AlternateText;
			newElement.ButtonClass = this.ButtonClass;
			newElement.EventKey = this.EventKey;
			newElement.ShowActionOnlyIfAvailable = this.ShowActionOnlyIfAvailable;
			newElement.ShowInExtraSmall = this.ShowInExtraSmall;
			newElement.ShowInSmall = this.ShowInSmall;
			newElement.ShowInMedium = this.ShowInMedium;
			newElement.ShowInLarge = this.ShowInLarge;
			newElement.ColumnWidth = this.ColumnWidth;
			newElement.EnableMultipleDeletes = this.EnableMultipleDeletes;
			newElement.MultipleDeleteLayout = this.MultipleDeleteLayout;
			newElement.MultipleDeleteErrorHandling = this.MultipleDeleteErrorHandling;
			newElement.MultipleDeleteRequireConfirmation = this.MultipleDeleteRequireConfirmation;
			newElement.MultipleDeleteErrorMessage = this.MultipleDeleteErrorMessage;
			newElement.MultipleDeleteConfirmationMessage = this.MultipleDeleteConfirmationMessage;
			newElement.MultipleDeleteSuccessMessage = this.MultipleDeleteSuccessMessage;
			newElement.MultipleDeleteRollbackMessage = this.MultipleDeleteRollbackMessage;
			return newElement;
		}

		/// <summary>
		/// Explicit interface member, so callers holding an IGarroTixSettingsElement reach the
		/// typed Clone.
		/// </summary>
		IGarroTixSettingsElement IGarroTixSettingsElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// There are no children. An empty path resolves to this object, and any other path throws
		/// naming its first segment; for example ["Foo"] gives "Child 'Foo' not found in ...".
		/// </summary>
		internal override object GetElement(List<string> path)
		{
			if (path.Count == 0)
			{
				return this;
			}
			string name = path[0];
			throw new PatternInstanceException(String.Format(CultureInfo.CurrentCulture, "Child '{0}' not found in '{1}'.", name, GetType()));
		}

		/// <summary>
		/// Shows ElementName, which LoadFrom takes from the element's Name.
		/// </summary>
		public override string ToString()
		{
			return String.Format(CultureInfo.CurrentCulture, "{0}", ElementName);
		}
	}
}
