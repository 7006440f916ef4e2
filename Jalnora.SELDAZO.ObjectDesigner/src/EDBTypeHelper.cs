/*
 * Classifies GeneXus data types, mainly whether a type is unsupported for selection (bitmap, blob
 * or video). The overloads resolve the effective type from a based-on reference, an attribute
 * reference or an SDT item, by loading the domain or attribute from the KB model, and then defer
 * to the eDBType check. DefineVariableBasedOnSDTITem applies the same precedence as the SDT
 * overload (attribute, then domain, then the item's own type) to configure a variable.
 */
using System.Runtime.CompilerServices;

using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using BasedOnReference = Jalnora.SELDAZO.ObjectDesigner.Types.BasedOnReference;

namespace Jalnora.SELDAZO.ObjectDesigner
{
	public static class EDBTypeHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsImageDataType(eDBType dataType)
		{
			return dataType == eDBType.IMAGE;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSelectionUnsupportedDataType(eDBType dataType)
		{
			return dataType == eDBType.BITMAP || dataType == eDBType.BLOB || dataType == eDBType.VIDEO;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSelectionUnsupportedDataType(BasedOnReference basedOn, KBModel model)
		{
			// If the key resolves to neither a domain nor an attribute, the method falls through
			// and returns false.
			KBObject refObj = KBObject.Get(model, basedOn.ObjKey);
			if (refObj is Domain)
				return IsSelectionUnsupportedDataType(((Domain)refObj).Type);
			if (refObj is Attribute)
				return IsSelectionUnsupportedDataType(((Attribute)refObj).Type);
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSelectionUnsupportedDataType(KBObjectReference attributeReference, KBModel model)
		{
			// The as-cast yields null when the reference is not an attribute, and that case is
			// reported as supported.
			KBObject attr = attributeReference.GetKBObject(model) as Attribute;
			return attr != null ? IsSelectionUnsupportedDataType(((Attribute)attr).Type) : false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool IsSelectionUnsupportedDataType(SDTItem sdtItem)
		{
			// The based-on attribute takes precedence over the domain, and the item's own type is
			// used only when neither is set.
			if (sdtItem.AttributeBasedOn != null)
				return IsSelectionUnsupportedDataType(sdtItem.AttributeBasedOn.Type);
			else if (sdtItem.DomainBasedOn != null)
				return IsSelectionUnsupportedDataType(sdtItem.DomainBasedOn.Type);
			else
				return IsSelectionUnsupportedDataType(sdtItem.Type);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void DefineVariableBasedOnSDTITem(Variable var, SDTItem sdtItem)
		{
			if (sdtItem.AttributeBasedOn != null)
				var.AttributeBasedOn = sdtItem.AttributeBasedOn;
			else if (sdtItem.DomainBasedOn != null)
				var.DomainBasedOn = sdtItem.DomainBasedOn;
			else
			{
				// Only in this branch are type, length and decimals copied from the item; Boolean
				// returns early, so its length is left unchanged.
				var.Type = sdtItem.Type;
				// Bug in GX9 - Check with latest patch
				if (var.Type == eDBType.Boolean)
					return;

				var.Length = sdtItem.Length;
				// Decimals are copied only for NUMERIC; for other types the variable keeps its
				// existing decimals.
				if (var.Type == eDBType.NUMERIC)
					var.Decimals = sdtItem.Decimals;
			}
		}
	}
}
