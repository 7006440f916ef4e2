/*
 * Finds layout definitions that dynamic layout generators offer for an object class, and builds
 * those definitions from designer layout objects in a knowledge base model.
 * DynamicLayoutDefinition is the record passed around: title, description, categories, preview
 * image, a reference to the layout object, layout type and customizable content fields. The public
 * GetDynamicLayouts filters definitions that generator managers already hold in their caches. The
 * internal GetDynamicLayouts scans the model for flagged objects and turns each into a definition
 * through GetDynamicLayoutDefinitionFromDynamicLayoutObject.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.ObjectDesigner
{
    public class DynamicLayoutDefinition
    {
        public DynamicLayoutDefinition(string name, string description, string categories, KBObjectReference image, KBObjectReference layoutObject, DynamicLayoutTypeEnum layoutType, List<string> customizableContentFields)
        {
            Title = name;
            Image = image;
            DynamicLayoutObject = layoutObject;
            Description = description;
            CustomizableContentFields = customizableContentFields;
            // A null categories argument is stored as an empty string, but the setter stays
            // public, so readers still test for null.
            Categories = categories ?? string.Empty;
            LayoutType = layoutType;
        }
        public string Title { get; set; }

        public string Description { get; set; }

        public string Categories { get; set; }

        public KBObjectReference Image { get; set; }

        public KBObjectReference DynamicLayoutObject { get; set; }

        public List<string> CustomizableContentFields { get; set; }

        public DynamicLayoutTypeEnum LayoutType { get; set; }
    }

    public static class DynamicLayoutFinderHelper
    {
        public static List<DynamicLayoutDefinition> GetDynamicLayouts(string namePattern, Guid objClass, DynamicLayoutTypeEnum layoutType)
        {
            var ret = new List<DynamicLayoutDefinition>();
            // The pattern is split on commas, and every part must appear in the title or in at
            // least one category. Matching is case-sensitive Contains. For example, "grid,mobile"
            // matches title "Grid list" with categories "mobile;forms". An empty pattern gives one
            // empty part, which every title contains, so all definitions of the layout type match.
            string[] filterNameParts = namePattern.Split(',');

            // Only managers that are dynamic layout generators and generate objClass are searched.
            foreach (Jalnora.SELDAZO.ObjectDesigner.Managers.IGeneratorManager manager in Package.GetPackage.GetIGeneratorsManagers().GetGenerators())
            {
                if (manager.GeneratorType != ObjectDesignerGeneratorType.DynamicLayoutGenerator)
                    continue;//is not a dynamic layout generator

                if (manager.GetGeneratedObjectGuid() != objClass)
                    continue;//is not generated for the selected object class.
                foreach (var def in manager.LayoutDefinitionCache)
                {
                    // Categories are a ';'-separated list, so each entry is tested against each
                    // name part.
                    var categories = def.Categories != null ? def.Categories.Split(';') : new string[] { };
                    if (def.LayoutType == layoutType && filterNameParts.All(namePart => def.Title.Contains(namePart) || categories.Any(cat => cat.Contains(namePart))))
                        ret.Add(def);
                }
            }

            return ret;
        }

        internal static IEnumerable<DynamicLayoutDefinition> GetDynamicLayouts(KBModel model, IGeneratorEntryPoint generator)
        {
            // Results are yielded lazily while the model is enumerated. The property tested here
            // is the flag that Helpers.SetDynamicLayoutProperties sets.
            foreach (KBObject dynamicLayoutObject in model.GetObjects<KBObject>().GetByPropertyValue("SELDAZOObjectDesigner_IsDesignerDynamicLayout", true))
            {
                // A flagged object counts only when its type is the generator's layout objects
                // class.
                if (dynamicLayoutObject.Type != generator.LayoutObjectsClass) continue;
                DynamicLayoutDefinition definition = DynamicLayoutFinderHelper.GetDynamicLayoutDefinitionFromDynamicLayoutObject(dynamicLayoutObject, generator.Id);
                if (definition != null)
                    yield return definition;
            }
        }

        public static DynamicLayoutDefinition GetDynamicLayoutDefinitionFromDynamicLayoutObject(KBObject dynamicLayoutObject, Guid genGuid)
        {
            var part = dynamicLayoutObject.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
            // Returns null when the object has no designer part, the part has no generator
            // manager, or the manager belongs to another generator.
            if (part != null && part.GeneratorManager != null && part.GeneratorManager.Id == genGuid)
            {
                // The root element is read as a dynamic layout root node, which supplies the
                // title, description, categories, image, type and customizable fields.
                var root = part.RootElement as BaseDesignerDynamicLayoutRootNode;
                return new DynamicLayoutDefinition(root.Title, root.Description, root.Categories,
                    root.PreviewImage != null ? root.PreviewImage : null, new KBObjectReference(dynamicLayoutObject), root.LayoutType,
                    root.GetCustomizableContentFields());
            }

            return null;
        }
    }
}
