/*
 * Renders the attribute sections of a generated form, either as an HTML table or as a responsive
 * abstract layout, by wrapping a CommonAttributesSection that supplies the attributes, alignment
 * and layout. The plain section opens a container table with one row and cell, hands the attribute
 * items to TabularWebFormHelper to fill that cell, and then closes them in reverse order. Table
 * and container names get numeric suffixes from static counters shared by every plain section, so
 * numbering runs on between calls until ResetIndex sets both back to zero.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.CommonElements;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using GarmeLin.SELDAZO.Common.SettingInterfaces;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.FormSections;

namespace GarmeLin.SELDAZO.Common.Helpers.FormSections
{
	#region Section
	/// <summary>
	/// Holds the wrapped common section and passes variable definitions and layout requests
	/// straight to it.
	/// </summary>
	public abstract class AttributesSection : ILayout
	{
		protected CommonAttributesSection _CommonAttributesSection;
		protected AttributesSection(CommonAttributesSection attributesSectionElement)
		{
			_CommonAttributesSection = attributesSectionElement;
		}

		public void DefineVariables(IDictionary<string, string> varDefinitions)
		{
			_CommonAttributesSection.GetAttributes().DefineVariables(varDefinitions);
		}

		public string GetLayout()
		{
			return _CommonAttributesSection.GetLayout();
		}
	}

	public class FreeStyleGridSection : AttributesSection, IFormSectionImplementation
	{
		public FreeStyleGridSection(CommonAttributesSection _attributesSectionElement)
			: base(_attributesSectionElement)
		{
		}

		public string ToHtml(ItemInForm itemInForm)
		{
			throw new System.NotImplementedException();
		}

		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			throw new System.NotImplementedException();
		}

		public void LoadCode(StringBuilder sb)
		{
			throw new System.NotImplementedException();
		}

		public string GetAlign()
		{
			throw new System.NotImplementedException();
		}
	}

	public class PlainAttributesSection : AttributesSection, IFormSectionImplementation
	{
		/// <summary>
		/// These counters are static, so they count across all instances. For example, after a
		/// reset the first rendered container is named "K2BTablePlainAttributesContainer0" and the
		/// next one "...Container1".
		/// </summary>
		private static int _TableIndex;
		private static int _TableContainerIndex;
		private const string TableName = "K2BTablePlainAttributes";
		private const string TableContainerName = "K2BTablePlainAttributesContainer";

		public PlainAttributesSection(CommonAttributesSection attributesSectionElement)
			: base(attributesSectionElement)
		{
		}

		private IFormSectionTheme GetIFormSectionTheme()
		{
			// The theme is looked up on the section's own instance, and the section itself is
			// passed as the element it is themed for.
			return ((_CommonAttributesSection as IK2BInstanceElement).Instance as IGetObjectTheme).GetObjectTheme<IFormSectionTheme>(_CommonAttributesSection as IK2BInstanceElement);
		}

		public static void ResetIndex()
		{
			_TableIndex = 0;
			_TableContainerIndex = 0;
		}

		private static int NextTableContainerIndex()
		{
			// Post-increment returns the current value and then advances it, so the first call
			// after ResetIndex returns 0.
			return _TableContainerIndex++;
		}

		private static int NextTableIndex()
		{
			return _TableIndex++;
		}

		#region Attributes

		private string TableThemeClass
		{
			get { return GetIFormSectionTheme().TableAttributesSectionTop; }
		}
		#endregion

		#region IFormSectionImplementation Members

		public string ToHtml(ItemInForm itemInForm)
		{
			// When there are no attributes, nothing is emitted and no counter is consumed.
			if (_CommonAttributesSection.GetAttributes() != null)
			{
				StringBuilder sb = new StringBuilder();

				sb.Append(WebForm.BeginTable(TableContainerName + NextTableContainerIndex(), TableThemeClass));
				sb.Append("<TR>");

				sb.Append(WebFormHelper.BeginCell(_CommonAttributesSection.GetAlign(), string.Empty));
				sb.Append(TabularWebFormHelper.PutSection(_CommonAttributesSection.GetAttributes().IItems, itemInForm));
				// Closes the cell opened by BeginCell and the row started by the literal "<TR>"
				// above.
				sb.Append("</TD></TR>");

				sb.Append(WebForm.EndTable());

				return sb.ToString();
			}
			return string.Empty;
		}

		public string ToAbstractLayout(ItemInForm itemInForm)
		{
			if (_CommonAttributesSection.GetAttributes() != null)
			{
				Dictionary<string, object> attributes = new Dictionary<string, object>();

				// The alignment comes from the common section via GetAlign and is passed to the
				// table as an attribute.
				attributes["align"] = GetAlign();

				StringBuilder sb = new StringBuilder();

				// This path consumes a container index and also a table index, while ToHtml
				// consumes only a container index, so the two counters can diverge. For example,
				// one ToHtml call followed by one ToAbstractLayout call leaves the container
				// counter at 2 and the table counter at 1.
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, TableContainerName + NextTableContainerIndex(), TableThemeClass, attributes));
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());

				TabularWebFormHelper.GenerateResponsiveAttributesInFormSection(TableName + NextTableIndex(), _CommonAttributesSection.GetAttributes().GetLanviRaResponsiveSizes(), _CommonAttributesSection.GetAttributes().IItems, sb, itemInForm);

				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
				sb.Append(WebLayoutHelper.EndTable());

				return sb.ToString();
			}
			return string.Empty;
		}

		public void LoadCode(StringBuilder sb)
		{
			// The plain section contributes no code, so sb is left unchanged.
			return;
		}

		public string GetAlign()
		{
			return _CommonAttributesSection.GetAlign();
		}
		#endregion
	}
	#endregion
}
