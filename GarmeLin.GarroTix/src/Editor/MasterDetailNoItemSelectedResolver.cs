/*
 * Provides the caption shown when no item is selected, and hides the property unless the parent
 * element's EditMode is "Master Detail". The default comes from the model's GarroTixSettings. A
 * "<TrnDescription>" token in it is replaced by the description of the transaction related to the
 * element's parent.
 */
using System;
using Artech.Common.Properties;
using Artech.Packages.Patterns.Objects;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;
using Artech.Udm.Framework;

namespace GarmeLin.GarroTix.Editor
{
    internal class MasterDetailNoItemSelectedResolver : IVisibleResolver, IResolver, IDefaultResolver
    {
        #region IDefaultResolver Members

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            PatternInstance instance = attributes.Element.Instance as PatternInstance;
            KBModel model = instance.Model;
            GarroTixSettings settings = GarroTixSettings.Get(model);
            // The related transaction is looked up only when the token is present. For example,
            // "Select a <TrnDescription>" with description "Customer" becomes "Select a Customer".
            if (settings.Transaction.NoItemSelectedDefaultCaption.Contains("<TrnDescription>"))
            {
                Entity transaction = GarmeLin.SELDAZO.Common.Resolvers.ResolversBasicFunctions.FindRelatedTransaction(attributes.Element.Parent);
                // Replace substitutes every occurrence of the token, not just the first.
                value = settings.Transaction.NoItemSelectedDefaultCaption.Replace("<TrnDescription>", transaction.Description);
            }
            else
                value = settings.Transaction.NoItemSelectedDefaultCaption;
            // Reports whether a caption was produced.
            return (value != null);
        }

        public string[] GetDependencies()
        {
            return null;
        }

        #endregion

        #region IVisibleResolver Members

        public bool IsVisible(IPropertyBag properties)
        {
            PatternInstanceElementAttributes attributes = (PatternInstanceElementAttributes)((PropertyManager)properties).Owner;
            // Compares the parent's EditMode text with the exact string "Master Detail"; any other
            // mode hides the property.
            return attributes.Element.Parent.Attributes["EditMode"].ToString() == "Master Detail";
        }

        #endregion
    }
}
