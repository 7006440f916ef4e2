/*
 * Supplies the default caption shown when no item is selected in two-pane mode, taken from the
 * model's GarroTix transaction settings. If the template holds the <TrnDescription> placeholder,
 * the related transaction is found from the parent element and its description is put in its
 * place. The property is visible only when the parent's EditMode is TwoPane.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common.Resolvers;
using System;
using System.Linq;
using TransactionBase = Artech.Genexus.Common.Objects.Transaction;

namespace GarmeLin.GarroTix.Editor
{
    internal class TwoPaneNoItemSelectedResolver : IVisibleResolver, IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes patternInstanceElementAttributes = (properties as PropertyManager).Owner as PatternInstanceElementAttributes;
            GarroTixSettings settings = GarroTixSettings.Get((patternInstanceElementAttributes).Element.Instance.Model);
            // Example: the template "Select a <TrnDescription>" with the description Customer
            // becomes "Select a Customer"; Replace substitutes every occurrence.
            if (settings.Transaction.NoItemSelectedDefaultCaption.Contains("<TrnDescription>"))
            {
                TransactionBase transaction = ResolversBasicFunctions.FindRelatedTransaction((patternInstanceElementAttributes).Element.Parent);
                value = settings.Transaction.NoItemSelectedDefaultCaption.Replace("<TrnDescription>", transaction.Description);
            }
            else
                value = settings.Transaction.NoItemSelectedDefaultCaption;
           
            // Reports a default only when a caption was produced.
            return value != null;
        }

        public string[] GetDependencies()
        {
            return null;
        }

        public bool IsVisible(IPropertyBag properties)
        {
            return ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Parent.Attributes["EditMode"].ToString() == "TwoPane";
        }
    }
}
