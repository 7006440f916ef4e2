/*
 * Gives the default for whether an attribute is a selected key. It is true when the transaction
 * related to the element has the bag's attribute in the primary key of its root level or of any
 * level under the root. It is false otherwise, including when no transaction is found.
 */
using System;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Attribute = Artech.Genexus.Common.Objects.Attribute;
using Artech.Genexus.Common;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.SELDAZO.Common.Resolvers
{
    public class SelectedKeyResolver : IDefaultResolver
    {
        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            Transaction transaction = ResolversBasicFunctions.FindRelatedTransaction(((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element);
            if (transaction != null)
            {
                Attribute att = properties.GetPropertyValue<Attribute>("attribute");
                // Attributes are matched by name. The root key is checked first, and the levels
                // are searched only if that check fails.
                if (transaction.Structure.Root.PrimaryKey.Find(trnAtt => trnAtt.Attribute.Name == att?.Name) != null)
                {
                    value = true;
                    return true;
                }
                else
                {
                    foreach (TransactionLevel level in transaction.Structure.Root.Levels)
                    {
                        if (level.PrimaryKey.Find(trnAtt => trnAtt.Attribute.Name == att?.Name) != null)
                        {
                            value = true;
                            return true;
                        }
                    }
                }
            }
            value = false;
            // A default is always supplied, so the method returns true even when the value is
            // false.
            return true;
        }

        public string[] GetDependencies()
        {
            return null;
        }
    }
}
