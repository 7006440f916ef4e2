/*
 * Lazily lists the knowledge-base objects whose designer part is bound to a given generator. It
 * scans every entity of this part's type in the model and resolves each to its compound key. It
 * keeps only keys whose type matches the generator manager's generated object type, then loads the
 * owning object and yields it when its designer part stores the same generator guid.
 */
namespace Jalnora.SELDAZO.ObjectDesigner {
    
    
    [System.Runtime.InteropServices.GuidAttribute("0b6c8a65-e172-4196-a2b6-abd64ebd96d6")]
    [Jalnora.Architecture.Common.Descriptors.KBObjectPartDescriptorAttribute("FormDesigner", "Artech.SELDAZO.ObjectDesigner.Resources, Folder", Description="Designer")]
    public partial class FormDesignerPart : Jalnora.Architecture.Common.Objects.KBObjectPart, System.Xml.XPath.IXPathNavigable, Jalnora.Architecture.Common.Objects.IOptionalPart, Jalnora.Architecture.Common.Objects.ISource {
        
        /// <summary>
        /// Because results use yield return, nothing runs until the caller starts iterating, and
        /// the model is scanned only as far as iteration goes.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<Jalnora.Architecture.Common.Objects.KBObject> GetObjectsByGenerator(Jalnora.Architecture.Common.Objects.KBModel model, System.Guid genGuid) {
            // The manager is looked up once, before the loop, and its generated-object guid is
            // compared for every entity.
            Jalnora.SELDAZO.ObjectDesigner.Managers.IGeneratorManager manager = ((Jalnora.SELDAZO.ObjectDesigner.Managers.IGeneratorManager)(Package.GetPackage.GetIGeneratorsManagers().GetGeneratorManager(genGuid)));
            foreach (Jalnora.Udm.Framework.Entity entity in ((Jalnora.Udm.Framework.Model)(model)).GetEntitiesByType(Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.PartGuid)) {
                Jalnora.Udm.Framework.EntityKey key = ((Jalnora.Udm.Framework.EntityKey)(((Jalnora.Udm.Framework.Model)(model)).GetCompoundKey(entity.Key)));
                if ((key == null)) {
                    continue;
                }
                if ((key.Type != manager.GetGeneratedObjectGuid())) {
                    continue;
                }
                Jalnora.Architecture.Common.Objects.KBObject obj;
                // WebPanel keys load through KBObject.Get with the full key, while any other type
                // loads as an SDPanel by id alone.
                if ((key.Type == Jalnora.Genexus.Common.ObjClass.WebPanel)) {
                    obj = Jalnora.Architecture.Common.Objects.KBObject.Get(model, key);
                }
                else {
                    obj = GarmeLin.WorkWithDevices.Objects.SDPanel.Get(model, key.Id);
                }
                if ((obj == null)) {
                    continue;
                }
                Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart part = obj.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
                if ((part == null)) {
                    continue;
                }
                // A part with no generator guid set is skipped, as is one bound to another
                // generator.
                if ((part.GeneratorManagerGuid.HasValue 
                            && (part.GeneratorManagerGuid.Value == genGuid))) {
                    yield return obj;
                }
            }
        }
    }
}
