/*
 * Refers by entity key to the attribute or domain a value is based on, and exposes that key
 * through IHasEntityReferences. Helper methods resolve the key against a model to get the object
 * and its data type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.Common.Types
{
    [Serializable]
    [TypeConverter(typeof(BasedOnReferenceConverter))]
    public class BasedOnReference : IHasEntityReferences
    {
        public readonly EntityKey ObjKey;

        /// <summary>
        /// Leaves ObjKey null, which BasedOn reports as None and ObjData as "0".
        /// </summary>
        public BasedOnReference()
        {

        }

        public BasedOnReference(EntityKey key)
        {
            ObjKey = key;
        }

        public string ObjData => ObjKey != null ? ObjKey.Id.ToString() : "0";

        public BasedOnType BasedOn
        {
            get
            {
                if (ObjKey != null)
                {
                    // Any key whose type is not Attribute, whether a domain or another object
                    // type, is reported as Domain.
                    if (ObjKey.Type == typeof(Artech.Genexus.Common.Objects.Attribute).GUID)
                        return BasedOnType.Attribute;
                    return BasedOnType.Domain;
                }
                return BasedOnType.None;
            }
        }

        public IEnumerable<EntityReferenceTo> GetReferences(ITypeDescriptorContext context)
        {
            // Keys with an Id of 0 or less produce no reference.
            if (ObjKey != null && ObjKey.Id > 0)
                yield return new EntityReferenceTo(ObjKey, 1, ReferenceType.Inner);
        }

        public KBObject GetKBObject(KBModel model)
        {
            return KBObject.Get(model, ObjKey);
        }

        public Artech.Genexus.Common.ITypedObject GetTypedObject(KBModel model)
        {
            return GetKBObject(model) as Artech.Genexus.Common.ITypedObject;
        }

        public Artech.Genexus.Common.eDBType GeteDBType(KBModel model)
        {
            Artech.Genexus.Common.ITypedObject typedObj = GetTypedObject(model);
            // A missing or untyped object defaults to CHARACTER, so IsDate and IsDateTime both
            // return false for it.
            return typedObj != null ? typedObj.Type : Artech.Genexus.Common.eDBType.CHARACTER;
        }

        public bool IsDateTime(KBModel model)
        {
            return GeteDBType(model) == Artech.Genexus.Common.eDBType.DBTIME;
        }

        public bool IsDate(KBModel model)
        {
            return GeteDBType(model) == Artech.Genexus.Common.eDBType.DATE;
        }
    }
}
