// Stand-in for the host IDE SDK: conversion of enums to and from their stored text ([EnumerationValue] or name).
using System;
using System.Collections.Generic;
using System.Linq;
using Artech.Common;

namespace Artech.Common
{
    public static class Enumeration
    {
        public static T GetEnum<T>(string value) where T : struct
        {
            foreach (System.Reflection.FieldInfo f in typeof(T).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                var att = (EnumerationValueAttribute)Attribute.GetCustomAttribute(f, typeof(EnumerationValueAttribute));
                if (string.Equals(att?.Value?.ToString() ?? f.Name, value, StringComparison.OrdinalIgnoreCase))
                    return (T)f.GetValue(null);
            }
            return default(T);
        }

        public static string GetValue<T>(T value) where T : struct
        {
            System.Reflection.FieldInfo f = typeof(T).GetField(value.ToString());
            var att = f == null ? null : (EnumerationValueAttribute)Attribute.GetCustomAttribute(f, typeof(EnumerationValueAttribute));
            return att?.Value?.ToString() ?? value.ToString();
        }
    }
}
