/*
 * Records the name an object had before conversion and the name it gets afterwards, both under one
 * object type, and exposes them read-only.
 */
#region USINGS

using System;

#endregion

namespace GarmeLin.GarroTix
{
    public class ObjectTransformation
    {
        /// <summary>
        /// This is a value type stored directly in the two fields below, so the constructor assigns
        /// its members in place with no separate allocation.
        /// </summary>
        internal struct MyKBObject
        {
            public string Name;
            public Guid Type;
        }

        private MyKBObject oldObject;
        private MyKBObject newObject;

        public enum K2BESGeneratedObjectType
        {
            WorkWith,
            EntityManager,
            SubordinatedWorkWith,
            Report,
            Export,
            ParalelComponent,
            GeneralComponent,
            MultiRowSDT
        }

        public ObjectTransformation(string oldName, Guid type, string newName, 
            K2BESGeneratedObjectType generatedObjectType)
        {
            oldObject.Name = oldName;
            newObject.Name = newName;
            oldObject.Type = type;
            // Both copies receive the same type, so OldType and NewType always return the same
            // Guid.
            newObject.Type = type;
        }

        public string OldName
        {
            get
            {
                return oldObject.Name;
            }
        }

        public string NewName
        {
            get
            {
                return newObject.Name;
            }
        }

        public Guid OldType
        {
            get
            {
                return oldObject.Type;
            }
        }

        public Guid NewType
        {
            get
            {
                return newObject.Type;
            }
        }
        
    }
}
