/*
 * Opens the KB object held in the element's gxobject attribute. Text, Query and Exec all read it
 * through GetRelatedGXObject, so the label, the availability and the opened document follow the
 * attribute's current value.
 */
using System;
using Artech.Common.Framework.Commands;
using Artech.Packages.Patterns.Custom;
using LanviRa.Resources;
using Artech.Architecture.UI.Framework.Services;
using Artech.Architecture.Common.Descriptors;
using Jalnora.SELDAZO.Common.Helpers; 

namespace GarmeLin.GarroTix.Editor
{
    class CommandOpenGXObject : PatternEditorCommand
    {
        public CommandOpenGXObject(Artech.Packages.Patterns.Objects.PatternInstanceElement baseElement) 
            : base(baseElement)
        { }
        
        public override string Text
        {
            get
            {
                var relatedObject = this.GetRelatedGXObject();

                // With no object, the label gets an empty name and the word "object"; otherwise
                // the type description is lowercased, so a description "Procedure" becomes
                // "procedure".
                return string.Format(Messages.OpenGXObject, relatedObject?.QualifiedNameString ?? string.Empty,
                                     relatedObject?.TypeDescriptor?.Description?.ToLowerInvariant() ?? "object");
            }
        }

        private Artech.Architecture.Common.Objects.KBObject GetRelatedGXObject()
        {
            return BaseElement.Attributes
                .GetPropertyValue<Artech.Architecture.Common.Objects.KBObject>("gxobject");
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(GetRelatedGXObject(), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Query returns None when the attribute is empty and Enabled otherwise.
            if (GetRelatedGXObject() != null)
            {
                status.State = CommandState.Enabled;
            }
            else
            {
                status.State = CommandState.None;
            }
        }
    }
}
