/*
 * Adds filter attributes to the pattern element the command runs on. The user picks one or more
 * attributes in a selection dialog, and each one becomes a new filterAttribute child of
 * BaseElement. Each child takes the attribute's name and a basedOn reference to the attribute, and
 * some flags are set from the attribute itself.
 */
using System;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common;
using Artech.Common.Commands;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers.Encoding;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Services;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;
using Strings = GarmeLin.GarroTix.Resources.Messages;

namespace GarmeLin.GarroTix.Editor
{
    internal class CommandAddFilterVariable : PatternEditorCommand
    {
    

        public override string Text
        {
            get { return Strings.CmdAddFilterVariable; }
        }

        public override void Exec(CommandData cmdData)
        {

            AttributeVariableDialogInfo selectionInfo =
                new AttributeVariableDialogInfo();
            // Only attributes can be picked, several at once, so the loop below treats every
            // selected item as an attribute.
            selectionInfo.Filter = TypedObjectKind.Attribute;
            selectionInfo.MultiSelection = true;
            System.Collections.Generic.IList<object> objectSelected;
            objectSelected = GenexusUIServices.SelectAttributeVariable.SelectAttributeVariable(selectionInfo);

            // A null selection leaves the element unchanged.
            if (objectSelected != null)
            {

                foreach(Jalnora.Genexus.Common.Objects.Attribute attribute in objectSelected)
                {   
                    PatternInstanceElement newChild = (PatternInstanceElement)((PatternEditorCommand)this).BaseElement.Children.AddNewElement("filterAttribute");

                    newChild.Attributes["name"] = attribute.Name;

                    //Assign base object to the new child
                    newChild.Attributes["basedOn"] = attribute;

                    // An attribute whose ControlType property reads 0 gets allValue set to true;
                    // any other value leaves allValue unset here.
                    if (attribute.GetPropertyValue<int>("ControlType") == 0)
                    {
                        newChild.Attributes["allValue"] = true;
                    }

                    // Date and datetime attributes get a DateRange filter type; other types leave
                    // filterType unset here.
                    if (attribute.Type == eDBType.DATE || attribute.Type == eDBType.DATETIME)
                    {
                        newChild.Attributes["filterType"] = "DateRange";
                    }
                }

            }
        }

    }
}
