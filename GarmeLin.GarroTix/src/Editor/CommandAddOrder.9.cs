/*
 * Adds ordering entries to a pattern instance. The user picks one or more attributes in the
 * attribute/variable selector, and each chosen attribute becomes a new "simpleOrder" child of the
 * element the command runs on, in selection order.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.UI.Framework.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Framework.Commands;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;

namespace GarmeLin.GarroTix.Editor
{
	class CommandAddOrder : PatternEditorCommand
	{			
	    public override void Exec(CommandData cmdData)
	    {					
		    AttributeVariableDialogInfo dInfo = new AttributeVariableDialogInfo();

		    dInfo.Filter = TypedObjectKind.Attribute;
		    dInfo.MultiSelection = true;
		    // A null result from the selector leaves the element unchanged.
		    IList<object> selection = ((ISelectAttributeVariableService)(GenexusUIServices.SelectAttributeVariable)).SelectAttributeVariable(dInfo);
		    if(selection != null)
		    {						
			    foreach(Jalnora.Genexus.Common.Objects.Attribute att in selection)
			    {
                    // Each pick gets its own new child, so choosing an attribute that is already
                    // present adds a second entry.
                    BaseElement.Children.AddNewElement("simpleOrder").Attributes["attribute"] = att;
                }
		    }
        }

        public override string Text
        {
            get
            {
                return Resources.Messages.CmdAddOrder;
            }
        }
    }
}
