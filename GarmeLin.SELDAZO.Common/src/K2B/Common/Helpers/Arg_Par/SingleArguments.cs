/*
 * Produces an argument list in which each argument naming a grid column is replaced by that
 * column's member on the first item of the SDT variable. All other arguments pass through
 * unchanged. The argument list and the SDT variable name are stored by MultipleArguments.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;

namespace GarmeLin.SELDAZO.Common.Helpers.Arg_Par
{
    public class SingleArguments : MultipleArguments
    {
        private readonly IEnumerable<IGenericGridItem> _items;

        public SingleArguments(string sdtVariable, IBaseCollection<IValue> arguments, IEnumerable<IGenericGridItem> items)
          : base(arguments, sdtVariable)
        {
            this._items = items;
        }

        public SingleArguments(string sdtVariable, IGetArguments elementWithArguments, IEnumerable<IGenericGridItem> items)
          : base(elementWithArguments, sdtVariable)
        {
            this._items = items;
        }

        /// <summary>
        /// properties is not used. Argument order is preserved, and the first item whose column
        /// name matches the argument text, ignoring case, wins. With SDT "&amp;Sel" and column
        /// "CustomerId" mapped to member "CustomerId", the output is "&amp;Sel.Item(1).CustomerId".
        /// </summary>
        public override IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties)
        {
            IBaseCollection<IValue> baseCollection = new BaseCollection<IValue>();
            foreach (IValue argument in (IEnumerable<IValue>)this._arguments)
            {
                // Stays true until a column matches, and in that case the original IValue instance
                // is kept.
                bool flag = true;
                foreach (IGenericGridItem genericGridItem in this._items)
                {
                    if (genericGridItem.GetColumnName().ToLowerInvariant() == argument.GetValue().ToLowerInvariant())
                    {
                        ValueDataType valueDataType = new ValueDataType(string.Format("{0}.Item(1).{1}", _sdtVariable, genericGridItem.GetMultiRowSdtMemberName()));
                        baseCollection.Add(valueDataType);
                        flag = false;
                        break;
                    }
                }
                if (flag)
                    baseCollection.Add(argument);
            }
            return baseCollection;
        }
    }
}
