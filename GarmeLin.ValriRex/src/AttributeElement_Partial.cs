/*
 * Implements the CommonAttribute accessors by returning this element's own stored settings, so
 * shared generation code reads them through the base class. A few members do more than a plain
 * read: IsRequired combines Required with a resolver check against the parent transaction,
 * GetDisplay parses the Display string into an enum, and the IsUsedIn and selection members return
 * fixed answers. The ILink property casts between CommonLink and LinkElement.
 */
using System;
using System.Globalization;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.CommonElements;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using GarmeLin.ValriRex.Editor;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.ValriRex.Helpers;
using CommonControlInfo = GarmeLin.SELDAZO.Common.CommonElements.CommonControlInfo;
using CommonLink = Jalnora.SELDAZO.Common.CommonLink;
using GxProperties = Artech.Genexus.Common.Properties;

namespace GarmeLin.ValriRex
{
	partial class AttributeElement
	{
		public override string ToString()
		{
			// When no attribute is set, AttributeName is null and string.Format turns it into an
			// empty string.
			return string.Format(CultureInfo.CurrentCulture, "{0}", this.AttributeName);
		}

		public override Artech.Genexus.Common.Objects.Attribute GetAttribute()
		{
			// This goes through the Attribute property, which may resolve the stored reference on
			// first use and then needs Parent.
			return this.Attribute;
		}

		public override string GetAttributeName()
		{
			return this.AttributeName;
		}

		protected override string GetAttributeName(Artech.Architecture.Common.Objects.KBModel model)
		{
			// Reads the name straight from the reference for the given model, bypassing the cached
			// Attribute. It throws when no reference is set.
			return this.m_AttributeReference.GetKBObject(model).Name;
		}

		public override bool GetAutolink()
		{
			return this.Autolink;
		}

		public override string GetDescription()
		{
			return this.Description;
		}

		public override bool GetVisible()
		{
			return this.Visible;
		}

		public override string GetThemeClass()
		{
			return this.ThemeClass;
		}

		public override string GetFormat()
		{
			return this.Format;
		}

		public override string GetContextualHelpValue()
		{
			return this.ContextualHelpValue;
		}

		public override CommonLink GetLink()
		{
			// Returns the Link sub-element as a CommonLink through ILink.
			return this.ILink;
		}

		public override CommonPopOver GetPopOver()
		{
			return this.PopOver;
		}

		public override bool GetAutoPopOver()
		{
			return this.AutomaticSummaryPopOver;
		}

		public override CommonPopOver CreateAndSetPopOverElement()
		{
			// Replaces any existing pop-over, and the PopOver setter makes this attribute the new
			// element's Parent.
			PopOverElement popOver = new PopOverElement();
			this.PopOver = popOver;
			return popOver;
		}

		public override CommonControlInfo GetControlInfo()
		{
			return this.ControlInfo;
		}

		public override ElementRelativePositionEnum GetElementRelativePosition()
		{
			return this.ElementRelativePosition;
		}

		public override string GetDescriptionThemeClass()
		{
			return this.DescriptionThemeClass;
		}

		public override bool GetDatePicker()
		{
			return this.DatePicker;
		}

		public override bool GetDisplayFlat()
		{
			return this.DisplayFlat;
		}

		public override string GetTooltip()
		{
			return this.Tooltip;
		}

		public override string GetAlternateText()
		{
			return this.AlternateText;
		}

		public override string GetInviteMessage()
		{
			return this.InviteMessage;
		}

		public override int GetMaxNumberOfLines()
		{
			return this.MaxNumbersOfLines;
		}

		public override string GetHorizontalAlignment()
		{
			return this.HorizontalAlignment;
		}

		public override bool GetShowInExtraSmall()
		{
			return this.ShowInExtraSmall;
		}

		public override bool GetShowInSmall()
		{
			return this.ShowInSmall;
		}

		public override bool GetShowInMedium()
		{
			return this.ShowInMedium;
		}

		public override bool GetShowInLarge()
		{
			return this.ShowInLarge;
		}

		public override string GetLeftText()
		{
			return this.LeftText;
		}

		public override string GetRightText()
		{
			return this.RightText;
		}

		/// <summary>
		/// Required takes effect only when the resolver confirms that the property applies to this
		/// attribute in the parent transaction.
		/// </summary>
		public override bool IsRequired()
		{
			// The && stops early, so when Required is false neither the resolver nor Instance is
			// used. When it is true, Instance and therefore Parent must be available.
			return this.Required && RequiredResolver.RequiredPropertyAppliesToAttributeInTransaction(this.GetAttribute(), this.Instance.ParentObject);
		}

		public override string GetRequiredMessage()
		{
			return this.RequiredMessage;
		}

		public override bool IsUsedInWebPanelGrid()
		{
			// This element counts as used in web panel grids. The members below return fixed false
			// answers for reports, exports, CSV import/export, key selection, runtime column
			// selection, default selection and ordering.
			return true;
		}

		public override bool IsUsedInReport
		{
			get
			{
				return false;
			}
		}

		public override bool IsUsedInExport()
		{
			return false;
		}

		public override bool IsUsedInCSVImportExport()
		{
			return false;
		}

		public override bool GetIsSelectedKey()
		{
			return false;
		}

		public override bool GetHasRunTimeColumnSelection()
		{
			return false;
		}

		public override bool ShouldGenerateRuntimeColumnSelection()
		{
			return false;
		}

		public override bool ShouldBeSelectedByDefault()
		{
			return false;
		}

		public override bool HasAssociatedOrder()
		{
			return false;
		}

		public override bool CanBeReadonly()
		{
			// An attribute can always be read-only, and IsReadonly returns the ReadOnly setting as
			// it is.
			return true;
		}

		public override bool IsReadonly()
		{
			return this.ReadOnly;
		}

		/// <summary>
		/// Display must exactly match a Display_Enum member name; any other text makes Enum.Parse
		/// throw.
		/// </summary>
		public override Artech.Genexus.Common.Properties.ATT.Display_Enum GetDisplay()
		{
			// A null Display makes Enum.Parse throw ArgumentNullException. Numeric text such as
			// "1" is also accepted and converted to that underlying value.
			return (Artech.Genexus.Common.Properties.ATT.Display_Enum)Enum.Parse(typeof(Artech.Genexus.Common.Properties.ATT.Display_Enum), this.Display);
		}

		public CommonLink ILink
		{
			get { return this.Link; }
			// The cast throws InvalidCastException for any CommonLink that is not a LinkElement.
			// Null passes through and clears Link.
			set { this.Link = (LinkElement)value; }
		}

		public CommonLink CreateLinkElement()
		{
			// The new LinkElement is not attached; the caller must assign it through ILink or Link
			// to make it this element's link.
			return new LinkElement();
		}

		bool ILinkAttribute.IsControlInfoLinkeable()
		{
			// Exposes the base class check through the ILinkAttribute interface.
			return base.IsControlInfoLinkeable();
		}
	}
}
