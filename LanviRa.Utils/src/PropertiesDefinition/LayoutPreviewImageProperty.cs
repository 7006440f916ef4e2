/*
 * Declares the object-reference property "K2BT_LayoutPreviewImage". It accepts only image objects,
 * shares the layout procedure property's category, and is visible only while the layout flag is
 * true.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using System;

namespace LanviRa.Utils.PropertiesDefinition
{
    public class LayoutPreviewImageProperty : KBObjectReferenceProperty
    { 
        public const string Name = "K2BT_LayoutPreviewImage";
        /// <summary>
        /// This lists the shared layout flag key, so visibility is rechecked whenever that flag
        /// changes.
        /// </summary>
        private static string[] dependencies = new[] { IsLayoutProcedureProperty.Name };


        public LayoutPreviewImageProperty() : base(Name, displayName: "Layout preview image")
        {
            // Reading Instance here runs IsLayoutProcedureProperty's static initialization first,
            // so the category it copies is already set.
            Category = IsLayoutProcedureProperty.Instance.Category;
            ObjectTypes = new Guid[] { ObjClass.Image };
            // Resolvers receives a visibility-only resolver; this property has no default or
            // validity logic of its own.
            Resolvers = new LocalResolvers();
        }

        public static LayoutPreviewImageProperty Instance = new LayoutPreviewImageProperty();


        private class LocalResolvers : IVisibleResolver
        {
            public string[] GetDependencies()
            {
                return dependencies;
            }

            public bool IsVisible(IPropertyBag properties)
            {
                return IsLayoutProcedureProperty.Instance.GetValue(properties);
            }

        }

    }
}
