/*
 * A modal text editor that picks its part type from the edited property. Rules maps to the Rules
 * part type and Events to the Events part type; every other parser type maps to Conditions.
 */
using System.Drawing.Design;
using Artech.Packages.Genexus.UI.TypeEditors;
using Artech.Genexus.Common;
using System;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Architecture.Language.Parser;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.UITypeEditors
{
    public class K2BParseableModalTextUITypeEditor : ModalTextUITypeEditor
    {
        /// <summary>
        /// Set on each EditValue call from the property's attribute, so GetPartType, which takes no
        /// context, reflects the property currently being edited.
        /// </summary>
        private ParserType _parserType;

        
        public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            SELDAZOParseableStringTypeAttribute concreteAttribute = context.PropertyDescriptor.Attributes[typeof(SELDAZOParseableStringTypeAttribute)] as SELDAZOParseableStringTypeAttribute;
            // The parser type is stored before the base EditValue runs, so it is already in place
            // for that edit.
            _parserType = concreteAttribute.ParserType;
            return base.EditValue(context, provider, value);
        }

        protected override Guid GetPartType()
        {
            if (_parserType == ParserType.Rules)
                return PartType.Rules;
            else if (_parserType == ParserType.Events)
                return PartType.Events;
            else
                return PartType.Conditions;

        }
    }
}
