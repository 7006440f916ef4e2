/*
 * Base for the strategies that wrap a group of form items: BeginContainer, then BeginItemContainer
 * and EndItemContainer per item, then EndContainer. CreateItemContainer picks the strategy from
 * layout and cell type and adds CSS classes to the caller's class set as a side effect. The
 * remaining static methods write label, side text and context help items as section items.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.CustomTypes;
using Artech.Udm.Framework;
using LanviRa.Utils.Helpers;
using System;
using System.Linq;
using System.Text;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public abstract class TabularMainContainerHelper
	{
		protected TabularMainContainerHelper()
		{
		}
		/// <summary>
		/// The checks run in order and the first match wins. A "Top" layout always gives a section.
		/// OneDescriptionInCell, an att/var control with an empty description, or multiple items in
		/// the main table give a responsive table. Only after those does SimpleItem give no
		/// container, and any other case gives a section with a left description class. For
		/// example, SimpleItem with an empty description on an att/var control gives a responsive
		/// table, not NoContainer.
		/// </summary>
		public static TabularMainContainerHelper CreateItemContainer(
			string currentNodeDescription,
			bool isAttVarControl,
			string descriptionLayout,
			CellType cellType,
			CssClasses containerItemClasses,
			bool isMainTable)
		{
			TabularMainContainerHelper mainContainerHelper;
			if (descriptionLayout == "Top")
			{
				mainContainerHelper = new SectionContainer();
				containerItemClasses.AddClass("LanviRaTable_TopAttributeContainer");
				if (cellType == CellType.OneDescriptionInCell)
					containerItemClasses.AddClass("K2BT_FormGroup");

			}
			else if (cellType == CellType.OneDescriptionInCell || ((string.IsNullOrEmpty(currentNodeDescription) && isAttVarControl) || (cellType == CellType.MultipleItems && isMainTable)))
			{
				mainContainerHelper = new ResponsiveTableContainer();
				containerItemClasses.AddClass("LanviRaTable_AttributeContainer");
				containerItemClasses.AddClass("K2BT_LeftAttributeContainer");
			}
			else if (cellType == CellType.SimpleItem)
			{
				mainContainerHelper = new NoContainer();
			}
			else
			{
				containerItemClasses.AddClass("K2BT_DescriptionLeftFieldContainer");
				mainContainerHelper = new SectionContainer();
			}

			return mainContainerHelper;
		}

		public abstract void BeginContainer(StringBuilder sb, string controlName, string themeClass, ResponsiveSizes sizes);
		public abstract void BeginItemContainer(StringBuilder sb);
		public abstract void EndContainer(StringBuilder sb);
		public abstract void EndItemContainer(StringBuilder sb);

		/// <summary>
		/// Only NoContainer overrides this to false.
		/// </summary>
		public virtual bool GeneratesContainer => true;

		/// <summary>
		/// Any layout other than "Top" gets the left label class; the required class is added after
		/// the theme.
		/// </summary>
		public static CssClasses GetTextBlockClasses(string descriptionLayout, string descriptionTheme, bool isRequired)
		{
			CssClasses classControl = new CssClasses();
			if (descriptionLayout == "Top")
			{
				classControl.AddClass("K2BT_LabelTop");
			}
			else
			{
				classControl.AddClass("K2BT_LabelLeft");
			}
			classControl.AddClass(descriptionTheme);
			if (isRequired)
			{
				classControl.AddClass("Attribute_RequiredLabel");
			}
			return classControl;
		}

		public static void AppendEmptyLabelRequiredText(StringBuilder sb, string labelControlName, string descriptionTheme)
		{
			sb.Append(WebLayoutHelper.BeginSectionItem());
			// TrimStart drops the leading space when the theme is empty, giving just the required
			// label class.
			sb.Append(WebLayoutHelper.TextBlock(labelControlName, (descriptionTheme + " Attribute_RequiredLabel").TrimStart(), String.Empty));
			sb.Append(WebLayoutHelper.EndSectionItem());
		}

		public static void AppendSideTextTextBlock(StringBuilder sb, string controlName, string theme, string text)
		{
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.TextBlock(controlName, theme, text));
			sb.Append(WebLayoutHelper.EndSectionItem());

		}

		public static void AppendContextHelp(StringBuilder sb, KBModel model, string controlName)
		{
			// The context help image is found by name in the model, and its key is passed as the
			// image reference.
			Artech.Genexus.Common.Objects.Image img = Artech.Genexus.Common.Objects.Image.Get(model, "K2BContextHelp");
			sb.Append(WebLayoutHelper.BeginSectionItem());
			sb.Append(WebLayoutHelper.Image(controlName, "K2BImage_ContextHelp", img.Key.ToString(), null));
			sb.Append(WebLayoutHelper.EndSectionItem());
		}

	}
}
