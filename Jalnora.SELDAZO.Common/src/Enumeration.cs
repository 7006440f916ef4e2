/*
 * Groups string constants into nested static classes, one per property, each listing text values
 * for that property: row selection, apply parts, section types, layouts, formats, operators,
 * security types and targets. Most values equal their member names, except FormatValue.Default
 * ("<default>"), RawHTML ("Raw HTML"), TextWithMeaningfulSpaces (with spaces), TargetValue.Blank
 * ("_blank") and the lowercase OperatorValue entries. Nothing here computes, so any text change
 * reaches every caller.
 */
using System;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.Common
{
	public static class Enumeration
	{
		#region ActionRowSelection
		/// <summary>
		/// Holds the same three strings as RowSelectionValue, in a separate class.
		/// </summary>
		public static class ActionRowSelectionValue
		{
			public const string None = "None";
			public const string Single = "Single";
			public const string Multiple = "Multiple";
		}

		#endregion

		/// <summary>
		/// Seven values: three single parts, three pairs and All; each pair is its own literal, not
		/// built from the single values.
		/// </summary>
		public static class ApplyPartsValue
		{
			public const string Events = "Events";
			public const string Conditions = "Conditions";
			public const string Rules = "Rules";
			public const string EventsAndConditions = "EventsAndConditions";
			public const string EventsAndRules = "EventsAndRules";
			public const string ConditionsAndRules = "ConditionsAndRules";
			public const string All = "All";
		}

		public static class AttributeSectionTypeValue
		{
			public const string Attributes = "Attributes";
			public const string FreeStyleGrid = "FreeStyleGrid";
		}

		#region FormSection
		public static class FormSectionLayoutValue
		{
			public const string Bottom = "Bottom";
			public const string Top = "Top";
			public const string Right = "Right";
			public const string Left = "Left";
		}
		#endregion
		public static class FormatValue
		{
			/// <summary>
			/// Same text as CommonConstants.Default, kept separately.
			/// </summary>
			public const string Default = "<default>";
			public const string Text = "Text";
			public const string HTML = "HTML";
			public const string RawHTML = "Raw HTML";
			public const string TextWithMeaningfulSpaces = "Text with meaningful spaces";
		}

		#region GridHeaderRowActions
		public static class InGridActionsLayoutValue
		{
			public const string Right = "Right";
			public const string Left = "Left";
		}
		#endregion

		public static class OperatorValue
		{
			public const string Or = "or";
			public const string And = "and";
			public const string Not = "not";
		}

		#region AttributeRowSelection
		/// <summary>
		/// Two scopes, visible rows only or all selected rows.
		/// </summary>
		public static class RowSelectionScope
		{
			public const string OnlyVisibleRows = "OnlyVisibleRows";
			public const string AllSelectedRows = "AllSelectedRows";
		}

		public static class RowSelectionValue
		{
			public const string None = "None";
			public const string Single = "Single";
			public const string Multiple = "Multiple";
		}
		#endregion

		/// <summary>
		/// Matches the bare member names of five CommonConstants.Activity* values plus None; there
		/// is no Maintenance entry.
		/// </summary>
		public static class StandardSecurityType
		{
			public const string List = "List";
			public const string Display = "Display";
			public const string Insert = "Insert";
			public const string Update = "Update";
			public const string Delete = "Delete";
			public const string None = "None";
		}

		public static class TargetValue
		{
			public const string Standard = "Standard";
			public const string PopUp = "PopUp";
			/// <summary>
			/// "_blank" is the HTML target keyword for a new browsing context, unlike the plain
			/// words around it.
			/// </summary>
			public const string Blank = "_blank";
			public const string Component = "Component";
		}
	}
}
