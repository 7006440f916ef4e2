/*
 * Adds one simpleOrder child to the base element for each attribute the user picks in a
 * multi-selection attribute dialog. Each new child stores the picked attribute in its attribute
 * property.
 */
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.UI.Editor;
using System;
using System.Collections.Generic;
using GarmeLin.RaltaVio.Resources;
using Artech.Common.Framework.Commands;

namespace GarmeLin.RaltaVio.Editor
{
    class CommandAddOrder : PatternEditorCommand
    {
        public override string Text
        {
            get { return Messages.CmdAddOrder; }
        }

        public override void Exec(CommandData cmdData)
        {
            AttributeVariableDialogInfo info = new AttributeVariableDialogInfo();
            info.Filter = TypedObjectKind.Attribute;
            info.MultiSelection = true;
            IList<object> objects = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(info);
            // With a null result the method returns without adding anything.
            if (objects == null)
                return;
            // The foreach casts every returned object to the attribute type, so each selected item
            // yields its own new child, in selection order.
            foreach (Jalnora.Genexus.Common.Objects.Attribute att in objects)
            {
                this.BaseElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = att;
            }

        }
    }
}
