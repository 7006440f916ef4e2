/*
 * Converts between the three relative positions of an element and their display strings, in both
 * directions. The strings are set once in the static constructor. GetStoredValue and the nested
 * values resolver share those strings. In every conversion, an unrecognised enum value, a non-enum
 * object, null or an unknown name falls back to SameCell or its name.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Enums;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers;
using Artech.Common.Diagnostics;
using Artech.Common.Exceptions;
using Artech.Common.Util;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Common;
using LanviRa.Utils;
using Strings = LanviRa.Utils.Strings;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.Common.PropertyDefinitions
{
    public enum ElementRelativePositionEnum
    {
        NewRow,
        SameCell,
        NewCell
    }

    public abstract partial class ElementRelativePositionProperty : Property<ElementRelativePositionEnum>
    {
        public static string GetStoredValue(ElementRelativePositionEnum elementRelativePositionEnum)
        {
            switch (elementRelativePositionEnum)
            {
                case ElementRelativePositionEnum.NewCell: return NewCellName;
                case ElementRelativePositionEnum.NewRow: return NewRowName;
                case ElementRelativePositionEnum.SameCell: return SameCellName;
            }

            // Reached only for a value outside the three named members, such as
            // (ElementRelativePositionEnum)7, which is then stored under the same-cell name.
            return SameCellName;
        }

        /// <summary>
        /// Assigns the shared name strings before any static member runs, so stored values and
        /// resolver lookups compare against identical text.
        /// </summary>
        static ElementRelativePositionProperty()
        {
            NewRowName = "New row";
            SameCellName = "Same cell";
            NewCellName = "New cell";
        }

        public class ElementRelativePositionValues : IValuesResolver
        {
            public string GetNameFromValue(object value)
            {
                // object.Equals compares the boxed enum with the incoming object, so null or a
                // value of another type, such as the int 0, never matches and yields the same-cell
                // name.
                if (object.Equals(ElementRelativePositionEnum.NewRow, value))
                    return NewRowName;
                else if (object.Equals(ElementRelativePositionEnum.NewCell, value))
                    return NewCellName;
                else
                    return SameCellName;

            }

            /// <summary>
            /// Returning false marks the values as exclusive, so only one position is chosen at a
            /// time.
            /// </summary>
            public bool GetNonExclusiveValuesSupported()
            {
                return false;
            }

            public object GetValueFromName(string name)
            {
                // Names are compared exactly and case-sensitively, so "new cell" or a null name
                // resolves to SameCell.
                if (name == NewCellName)
                    return ElementRelativePositionEnum.NewCell;
                else if (name == NewRowName)
                    return ElementRelativePositionEnum.NewRow;

                return ElementRelativePositionEnum.SameCell;
            }


            /// <summary>
            /// The property bag is not read; the three options are always yielded in this fixed
            /// order.
            /// </summary>
            public IEnumerable<ValuesItem> GetValues(IPropertyBag properties)
            {
                yield return new ValuesItem(ElementRelativePositionEnum.NewRow, NewRowName);
                yield return new ValuesItem(ElementRelativePositionEnum.SameCell, SameCellName);
                yield return new ValuesItem(ElementRelativePositionEnum.NewCell, NewCellName);
            }
        }
    }
}
