/*
 * Decides whether an attribute node renders as one of the free-layout selector or input controls,
 * by combining the parent's free-style mode, the control type on the node's ControlInfoNode child,
 * and the referenced attribute's database type with the node's edit format. Each per-kind check
 * first calls IsSDInFreeStyle and only then tests its own condition, so the kinds form a subset of
 * the gate's control list. IsRequiredAndAlphanumeric stands apart: it has no free-style gate and
 * joins the required flag with the CHARACTER type.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	partial class AttributeNode
	{
		/// <summary>
		/// Outside free-style mode this is always false, so every Is...SDinFreeLayout check below
		/// is false too.
		/// </summary>
		private Boolean IsSDInFreeStyle()
		{
			// Tested first, so the ControlInfoNode child is only read when the parent is in
			// free-style mode.
			if (!this.ParentIsInFreeStyleMode())
				return false;

			ControlInfoNode controlInfo = this.GetChild<ControlInfoNode>();
			// CheckBox is not in this list, so a checkbox selector in free style yields false here
			// even though IsDataSelectorControl counts it as a selector.
			return this.IsAutomaticLoadDataSelector() ||
					this.IsSelectionMultipleConfigurableControl() ||
					this.IsSelectionWithResources() ||
					controlInfo.ControlType == LanviRaControlType_Enum.NumericSlider ||
					controlInfo.ControlType == LanviRaControlType_Enum.PercentControl ||
					controlInfo.ControlType == LanviRaControlType_Enum.CurrencyControl ||
					controlInfo.ControlType == LanviRaControlType_Enum.DateTimeControl ||
					controlInfo.ControlType == LanviRaControlType_Enum.TimeControl ||
					controlInfo.ControlType == LanviRaControlType_Enum.DateControl ||
					controlInfo.ControlType == LanviRaControlType_Enum.RadioGroupSelector ||
					controlInfo.ControlType == LanviRaControlType_Enum.ImageRegionSelector ||
					controlInfo.ControlType == LanviRaControlType_Enum.ColorOptionPicker;
		}

		private bool IsNumericSDinFreeLayout(ControlDefAttribute attribute)
		{
			if (this.IsSDInFreeStyle())
			{
				// A null referenced attribute gives false rather than an exception.
				var referencedAttr = this.GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName);

				// Numeric display also covers DATETIME attributes when the edit format is numeric.
				return referencedAttr != null
						&& (referencedAttr.Type == eDBType.NUMERIC || referencedAttr.Type == eDBType.DATETIME)
						&& this.EditFormat == DataDisplayFormat.Numeric;
			}
			return false;
		}
		private bool IsDateSDinFreeLayout(ControlDefAttribute attribute)
		{
			if (this.IsSDInFreeStyle())
			{
				var referencedAttr = this.GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName);

				// A DATE attribute passes only with the Date edit format; with Numeric format it
				// fails both here and in the numeric check, which does not accept DATE.
				return referencedAttr != null
						&& (referencedAttr.Type == eDBType.DATE)
						&& this.EditFormat == DataDisplayFormat.Date;
			}
			return false;
		}
		private bool IsTimeSDinFreeLayout(ControlDefAttribute attribute)
		{
			if (this.IsSDInFreeStyle())
			{
				var referencedAttr = this.GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName);

				// Time and DateTime checks share the DATETIME type and differ only by edit format.
				return referencedAttr != null
						&& (referencedAttr.Type == eDBType.DATETIME)
						&& this.EditFormat == DataDisplayFormat.Time;
			}

			return false;
			
		}

		private bool IsDateTimeSDinFreeLayout(ControlDefAttribute attribute)
		{
			if (this.IsSDInFreeStyle())
			{
				var referencedAttr = this.GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName);

				// For example, a DATETIME attribute with the DateTime edit format is true here but
				// false for the Time and numeric checks, since each needs its own format.
				return referencedAttr != null
						&& (referencedAttr.Type == eDBType.DATETIME)
						&& this.EditFormat == DataDisplayFormat.DateTime;
			}
			return false;
		}

		private bool IsCurrencySDinFreeLayout(ControlDefAttribute attribute)
		{
			if (this.IsSDInFreeStyle())
			{
				ControlInfoNode controlInfo = this.GetChild<ControlInfoNode>();
				// Currency, percentage and slider checks go by control type alone and never look
				// at the referenced attribute.
				return controlInfo.ControlType == LanviRaControlType_Enum.CurrencyControl;
			}
			return false;
		}
		private bool IsPercentageSDinFreeLayout(ControlDefAttribute attribute)
		{
			if (this.IsSDInFreeStyle())
			{
				ControlInfoNode controlInfo = this.GetChild<ControlInfoNode>();
				return controlInfo.ControlType == LanviRaControlType_Enum.PercentControl;
			}
			return false;
		}

		private bool IsNumericSliderSD(ControlDefAttribute attribute)
		{
			if (this.IsSDInFreeStyle())
			{
				ControlInfoNode controlInfo = this.GetChild<ControlInfoNode>();
				// A NumericSlider on a character attribute still returns true, because the
				// attribute type is not checked.
				return controlInfo.ControlType == LanviRaControlType_Enum.NumericSlider;
			}
			return false;
		}

		private Boolean IsRequiredAndAlphanumeric()
		{
			// Throws when the referenced attribute cannot be resolved, unlike the free-layout
			// checks above that test for null.
			return this.IsRequired() && this.GetReferencedObject<Artech.Genexus.Common.Objects.Attribute>(AttributeAttrib.AttributeName).Type == eDBType.CHARACTER;
		}
	}
}
