/*
 * Abstract base for one block of a transaction level's generated form. Each subclass renders its
 * block twice: as web-form HTML and as abstract layout markup. A subclass may also add rule and
 * event text, which default to empty here. The class keeps the level the block belongs to and
 * gives subclasses a filter that drops attributes referenced as item descriptions by other
 * attributes.
 */
using System;
using System.Linq;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;



namespace GarmeLin.GarroTix.Helpers.Transaction.UpdateTransaction
{
    public abstract class BaseContent
    {
        protected TransactionLevel _level;

        public abstract string toHtml(GarroTixInstance esInstance);

        public abstract string ToAbstractLayout(GarroTixInstance esInstance);

        protected BaseContent(TransactionLevel level)
        {
            _level = level;
        }

        /// <summary>
        /// Changes and returns the same collection. For each attribute whose ControlType is 2, 4 or
        /// 7 and whose InputType is 1, every attribute named by its ControlItemDescription is
        /// removed. Attributes whose Attribute is not a PropertiesObject are skipped.
        /// </summary>
        protected IBaseCollection<TransactionAttribute> removeNoDisplayAttribute(IBaseCollection<TransactionAttribute> trnAttributes)
        {
            //Remove "No Display" attributes from the Content because they cannot appear in a web form
            foreach (TransactionAttribute trnAtt in trnAttributes.Cast<TransactionAttribute>().ToList())
            {
                ITypedObject typedObject = trnAtt.Attribute;
                if (typedObject != null && typedObject is PropertiesObject)
                {
                    PropertiesObject attribute = (PropertiesObject)typedObject;

                    int controlType = attribute.GetPropertyValue<int>("ControlType");
                    int inputType = attribute.GetPropertyValue<int>("InputType");

                    switch (controlType)
                    {
                        case 2:
                        case 4:
                        case 7:
                            if (inputType == 1)
                            {
                                string attributeDesc = attribute.GetPropertyValue<string>("ControlItemDescription");

                                // Removes every attribute whose name equals the described
                                // attribute, including duplicates; the outer loop enumerates a
                                // snapshot of the collection.
                                trnAttributes.RemoveAll(trnAttribute => trnAttribute.Name == attributeDesc);
                            }
                            break;
                    }
                }
            }
            // Returns the argument itself, so callers see the removals whether they use the result
            // or keep the original reference.
            return trnAttributes;
        }

        #region Public methods and properties


        public TransactionLevel Level
        {
            get { return _level; }
        }


        public virtual string rules()
        {
            return String.Empty;
        }


        public virtual string events()
        {
            return String.Empty;
        }


        #endregion

    }

}
