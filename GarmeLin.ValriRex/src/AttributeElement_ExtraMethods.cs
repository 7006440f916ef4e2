/*
 * Builds the HTML label shown for an attribute. HtmlDescription uses IsRequired to choose between
 * a single themed description text block and a required-symbol text block followed by the
 * description. Each theme class comes from the item helper that GetIGetItemHelper returns and is
 * merged with the element's own DescriptionThemeClass through MergeProperty. The required symbol
 * text and the IsRequired check both go through Instance, so the element must have a Parent before
 * this is called.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.ValriRex.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common;
using Artech.Genexus.Common.Properties;
using GarmeLin.ValriRex.Editor;
using GarmeLin.SELDAZO.Common.Helpers.Attribute_Variable;
using GarmeLin.SELDAZO.Common.Helpers.Form;
using Artech.Packages.Patterns.Objects;
using Artech.Genexus.Common.Helpers;

namespace GarmeLin.ValriRex
{
	partial class AttributeElement
	{
		/// <summary>
		/// Without Required, only a themed description is rendered. With Required, the required
		/// symbol is rendered first, followed by the description only when Description is
		/// non-empty.
		/// </summary>
		public override string HtmlDescription(Dictionary<string, object> properties)
		{
			// IsRequired also needs the resolver to accept the attribute in the parent
			// transaction, so an element with Required set to true can still take this branch.
			if(!this.IsRequired())
			{
				// The helper gets an empty property dictionary; the caller's properties are passed
				// only to the TextBlock call.
				string standardDescriptionThemeClass = this.GetIGetItemHelper().GetItemHelper(this).StandardDescriptionThemeClass(new Dictionary<string, object>(), this);
				// The id is "TextBlock" plus the attribute name, the same id the required branch
				// gives its description, so the description control keeps one id whether or not
				// the attribute is required.
				return Artech.Genexus.Common.Helpers.WebForm.TextBlock("TextBlock" + this.GetAttributeName(),
				                                                        GarmeLin.SELDAZO.Common.Helper.MergeProperty(this.GetDescriptionThemeClass(), standardDescriptionThemeClass),
				                                                        this.GetDescription(),
				                                                        properties);
			}

			var htmlBuilder = new StringBuilder();
			// The required symbol comes first and has its own id from
			// GetRequiredTextBlockControlId, so it can be addressed apart from the description.
			htmlBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock(this.GetRequiredTextBlockControlId(), this.GetRequiredSymbolThemeClass(), this.GetRequiredSymbol(), properties));
			// The Description property is tested here, while the rendered text comes from
			// GetDescription; an empty description leaves only the symbol.
			if(!string.IsNullOrEmpty(this.Description))
			{
				// Required attributes ask the helper for RequiredDescriptionThemeClass instead of
				// StandardDescriptionThemeClass.
				string requiredDescriptionThemeClass = this.GetIGetItemHelper().GetItemHelper(this).RequiredDescriptionThemeClass(new Dictionary<string, object>(), this);
				htmlBuilder.Append(Artech.Genexus.Common.Helpers.WebForm.TextBlock("TextBlock" + this.GetAttributeName(),
				                                                                    GarmeLin.SELDAZO.Common.Helper.MergeProperty(this.GetDescriptionThemeClass(), requiredDescriptionThemeClass),
				                                                                    this.GetDescription(),
				                                                                    properties));
			}
			// The two blocks are joined with no separator between them.
			return htmlBuilder.ToString();
		}

		protected string GetRequiredSymbolThemeClass()
		{
			string requiredSymbolThemeClass = this.GetIGetItemHelper().GetItemHelper(this).RequiredSymbolThemeClass(new Dictionary<string, object>(), this);
			// The element's DescriptionThemeClass is merged into the symbol's class too, so the
			// symbol and the description share the element's own class.
			return GarmeLin.SELDAZO.Common.Helper.MergeProperty(this.GetDescriptionThemeClass(), requiredSymbolThemeClass);
		}

		protected string GetRequiredSymbol()
		{
			// The symbol comes from the instance's label settings, so every attribute of one
			// instance shows the same symbol.
			return this.Instance.Settings.Labels.RequiredSymbol;
		}

		/// <summary>
		/// This id must match the one the read-only initializer hides for non-responsive layouts.
		/// </summary>
		protected string GetRequiredTextBlockControlId()
		{
			// For an attribute named CustomerName this gives "TextBlock_RequiredCustomerName".
			return "TextBlock_Required" + this.GetAttributeName();
		}
	}
}
