/*
 * Opens the KB object held in the element's contentWebComponent attribute. It follows the same
 * pattern as CommandOpenGXObject: Text, Query and Exec all read the value through
 * GetRelatedGXObject, so label, availability and opened document stay in step.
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
    class CommandOpenWebComponent : PatternEditorCommand
    {
        public CommandOpenWebComponent(Artech.Packages.Patterns.Objects.PatternInstanceElement baseElement) 
            : base(baseElement)
        { }
        
        public override string Text
        {
            get
            {
                var relatedObject = this.GetRelatedGXObject();

                // The label uses the object's qualified name and lowercased type description; with
                // no object it shows an empty name and the word "object".
                return string.Format(Messages.OpenGXObject, relatedObject?.QualifiedNameString ?? string.Empty,
                                     relatedObject?.TypeDescriptor?.Description?.ToLowerInvariant() ?? "object");
            }
        }

        private Artech.Architecture.Common.Objects.KBObject GetRelatedGXObject()
        {
            return BaseElement.Attributes
                .GetPropertyValue<Artech.Architecture.Common.Objects.KBObject>("contentWebComponent");
        }

        public override void Exec(CommandData cmdData)
        {
            UIServices.DocumentManager.OpenDocument(GetRelatedGXObject(), new OpenDocumentOptions());
        }

        public override void Query(CommandData cmdData, CommandStatus status)
        {
            // Enabled when the attribute holds an object, None when it is empty.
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
