/*
 * Builds an argument list that puts an SDT variable in front of the arguments held by the
 * Arguments base class, which either constructor fills from a ready collection or from an element
 * that supplies them.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Collections;
using Jalnora.SELDAZO.Common;

namespace GarmeLin.SELDAZO.Common.Helpers.Arg_Par
{
    public class MultipleArguments : Arguments
    {
        /// <summary>
        /// Set once by either constructor, and wrapped in a new ValueDataType on each call.
        /// </summary>
        protected string _sdtVariable;

        public MultipleArguments(IBaseCollection<IValue> arguments, string sdtVariable)
          : base(arguments)
        {
            this._sdtVariable = sdtVariable;
        }

        public MultipleArguments(IGetArguments elementWithArguments, string sdtVariable)
          : base(elementWithArguments)
        {
            this._sdtVariable = sdtVariable;
        }

        /// <summary>
        /// The SDT variable is always the first argument, ahead of the stored arguments and in
        /// their order.
        /// </summary>
        public override IBaseCollection<IValue> getArgumentsList(IDictionary<string, object> properties)
        {
            // Each call builds a new collection.
            IBaseCollection<IValue> baseCollection = new BaseCollection<IValue>();
            ValueDataType valueDataType = new ValueDataType(this._sdtVariable);
            baseCollection.Add(valueDataType);
            this._arguments.ForEach(new Action<IValue>(argt => baseCollection.Add(argt)));
            return baseCollection;
        }
    }
}
