/*
 * Holds a reference to a knowledge-base object by its entity key, and exposes that object as
 * either an attribute or a domain along with its data type. The type helpers form a chain: the key
 * loads the object, the object is cast to a typed object, and its type is compared.
 */
using System;
using System.Collections.Generic;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using System.Windows.Forms;
using System.ComponentModel;
using Artech.Genexus.Common;
using Artech.Udm.Framework.References;

namespace Jalnora.SELDAZO.ObjectDesigner.Types
{
	[Serializable]
	[TypeConverter(typeof(BasedOnReferenceConverter))]
	[CustomPropertyFeel(Suggest = true, AutoCompleteSource = AutoCompleteSource.CustomSource)]
	public class BasedOnReference : IHasEntityReferences
	{
		private EntityKey m_objKey;
		private BasedOnType m_objType;

		public BasedOnReference()
		{
			this.m_objKey = null;
			this.m_objType = BasedOnType.None;
		}

		public BasedOnReference(EntityKey key)
		{
			this.m_objKey = key;
			this.m_objType = BasedOnType.None;
		}

		public EntityKey ObjKey
		{
			get
			{
				return this.m_objKey;
			}
			set
			{
				this.m_objKey = value;
				// Resetting the stored kind makes BasedOn derive the kind again from the new key.
				this.m_objType = BasedOnType.None;
			}
		}

		public string ObjData
		{
			get
			{
				if(this.m_objKey != null)
				{
					return this.m_objKey.Id.ToString();
				}
				// With no key set, "0" stands for the missing object.
				return "0";
			}
		}

		public BasedOnType BasedOn
		{
			get
			{
				if (this.m_objType == BasedOnType.None)
				{
					if (this.m_objKey == null)
						return BasedOnType.None;
					// Any key whose type is not the attribute GUID is treated as a domain.
					if (this.m_objKey.Type == typeof(Artech.Genexus.Common.Objects.Attribute).GUID)
						return BasedOnType.Attribute;
					else
						return BasedOnType.Domain;
				}
				return this.m_objType;
			}
		}

		public IEnumerable<EntityReferenceTo> GetReferences(ITypeDescriptorContext context)
		{
			// A key with an Id of zero or below yields no reference, so the sequence is empty.
			if (this.m_objKey != null && this.m_objKey.Id > 0)
				yield return new EntityReferenceTo(this.m_objKey, 1, ReferenceType.WeakExternal);
			yield break;
		}
						
		public KBObject GetKBObject(KBModel model)
		{
			return KBObject.Get(model, this.ObjKey);
		}

		public ITypedObject GetTypedObject(KBModel model)
		{
			return (this.GetKBObject(model) as ITypedObject);
		}

		public eDBType GeteDBType(KBModel model)
		{
			ITypedObject typedObject = this.GetTypedObject(model);
			// The as-cast gives null when the loaded object is missing or is not a typed object,
			// so both cases report UNDEFINED.
			if (typedObject == null)
			{
				return eDBType.UNDEFINED;
			}
			return typedObject.Type;
		}

		public bool IsDateTime(KBModel model)
		{
			return this.GeteDBType(model) == eDBType.DATETIME;
		}

		public bool IsDate(KBModel model)
		{
			return this.GeteDBType(model) == eDBType.DATE;
		}
	}
}
