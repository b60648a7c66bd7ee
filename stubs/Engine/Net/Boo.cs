// Stand-in for the Boo runtime's ICallable and RuntimeServices, as the converted script code calls them.
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace Boo.Lang
{
    public interface ICallable
    {
        object Call(object[] args);
    }
}

namespace Boo.Lang.Runtime
{
    public static class RuntimeServices
    {
        // a + b as a script writes it: concatenation when either side is a string, numeric addition
        // (with promotion to the wider type) when both are numbers.
        public static string op_Addition(string lhs, string rhs)
        {
            return lhs + rhs;
        }

        public static string op_Addition(string lhs, object rhs)
        {
            return lhs + rhs;
        }

        public static string op_Addition(object lhs, string rhs)
        {
            return lhs + rhs;
        }

        public static object op_Addition(object lhs, object rhs)
        {
            if (lhs is string || rhs is string)
            {
                return string.Concat(lhs, rhs);
            }
            if (IsNumber(lhs) && IsNumber(rhs))
            {
                lhs = CharAsInt(lhs);
                rhs = CharAsInt(rhs);
                switch (WiderType(lhs, rhs))
                {
                    case TypeCode.Decimal:
                        return Convert.ToDecimal(lhs, CultureInfo.InvariantCulture) + Convert.ToDecimal(rhs, CultureInfo.InvariantCulture);
                    case TypeCode.Double:
                        return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) + Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
                    case TypeCode.Single:
                        return Convert.ToSingle(lhs, CultureInfo.InvariantCulture) + Convert.ToSingle(rhs, CultureInfo.InvariantCulture);
                    case TypeCode.UInt64:
                        return Convert.ToUInt64(lhs, CultureInfo.InvariantCulture) + Convert.ToUInt64(rhs, CultureInfo.InvariantCulture);
                    case TypeCode.Int64:
                        return Convert.ToInt64(lhs, CultureInfo.InvariantCulture) + Convert.ToInt64(rhs, CultureInfo.InvariantCulture);
                    default:
                        return Convert.ToInt32(lhs, CultureInfo.InvariantCulture) + Convert.ToInt32(rhs, CultureInfo.InvariantCulture);
                }
            }
            if (lhs != null && rhs != null)
            {
                MethodInfo op = FindOperator("op_Addition", lhs.GetType(), rhs.GetType());
                if (op != null)
                {
                    return op.Invoke(null, new object[] { lhs, rhs });
                }
            }
            throw new InvalidOperationException("Operator '+' cannot be used with " + TypeName(lhs) + " and " + TypeName(rhs) + ".");
        }

        // a == b as a script writes it: numbers compare by value across types; a destroyed engine
        // object equals null.
        public static bool EqualityOperator(object lhs, object rhs)
        {
            if (ReferenceEquals(lhs, rhs))
            {
                return true;
            }
            if (lhs == null)
            {
                return IsNullLike(rhs);
            }
            if (rhs == null)
            {
                return IsNullLike(lhs);
            }
            if (IsNumber(lhs) && IsNumber(rhs))
            {
                lhs = CharAsInt(lhs);
                rhs = CharAsInt(rhs);
                switch (WiderType(lhs, rhs))
                {
                    case TypeCode.Decimal:
                        return Convert.ToDecimal(lhs, CultureInfo.InvariantCulture) == Convert.ToDecimal(rhs, CultureInfo.InvariantCulture);
                    case TypeCode.Double:
                    case TypeCode.Single:
                        return Convert.ToDouble(lhs, CultureInfo.InvariantCulture) == Convert.ToDouble(rhs, CultureInfo.InvariantCulture);
                    case TypeCode.UInt64:
                        return Convert.ToUInt64(lhs, CultureInfo.InvariantCulture) == Convert.ToUInt64(rhs, CultureInfo.InvariantCulture);
                    default:
                        return Convert.ToInt64(lhs, CultureInfo.InvariantCulture) == Convert.ToInt64(rhs, CultureInfo.InvariantCulture);
                }
            }
            System.Array left = lhs as System.Array;
            System.Array right = rhs as System.Array;
            if (left != null && right != null)
            {
                return op_Equality(left, right);
            }
            return lhs.Equals(rhs);
        }

        // Arrays are equal when they have the same length and equal elements.
        public static bool op_Equality(System.Array lhs, System.Array rhs)
        {
            if (ReferenceEquals(lhs, rhs))
            {
                return true;
            }
            if (lhs == null || rhs == null || lhs.Length != rhs.Length)
            {
                return false;
            }
            for (int i = 0; i < lhs.Length; i++)
            {
                if (!EqualityOperator(lhs.GetValue(i), rhs.GetValue(i)))
                {
                    return false;
                }
            }
            return true;
        }

        // Converts a value to toType: the value itself when it already is one, numeric and enum
        // conversions, element-wise conversion into arrays and script Arrays, and user-defined
        // conversion operators. Anything else is an invalid cast.
        public static object Coerce(object value, Type toType)
        {
            if (value == null || toType == typeof(object) || toType.IsInstanceOfType(value))
            {
                return value;
            }
            if (toType == typeof(UnityScript.Lang.Array) && value is IEnumerable && !(value is string))
            {
                return UnityScript.Lang.Array.From((IEnumerable)value);
            }
            if (toType.IsArray && value is IEnumerable && !(value is string))
            {
                ArrayList items = new ArrayList();
                foreach (object item in (IEnumerable)value)
                {
                    items.Add(item);
                }
                Type elementType = toType.GetElementType();
                System.Array result = System.Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    result.SetValue(Coerce(items[i], elementType), i);
                }
                return result;
            }
            if (toType.IsEnum && IsNumber(value))
            {
                return Enum.ToObject(toType, Convert.ToInt64(CharAsInt(value), CultureInfo.InvariantCulture));
            }
            if (value is IConvertible && (toType.IsPrimitive || toType == typeof(decimal) || toType == typeof(string)))
            {
                return Convert.ChangeType(value, toType, CultureInfo.InvariantCulture);
            }
            MethodInfo conversion = FindConversion(value.GetType(), toType);
            if (conversion != null)
            {
                return conversion.Invoke(null, new object[] { value });
            }
            throw new InvalidCastException("Cannot convert " + value.GetType() + " to " + toType + ".");
        }

        public static int UnboxInt32(object value)
        {
            if (value is int)
            {
                return (int)value;
            }
            return ((IConvertible)value).ToInt32(CultureInfo.InvariantCulture);
        }

        public static float UnboxSingle(object value)
        {
            if (value is float)
            {
                return (float)value;
            }
            return ((IConvertible)value).ToSingle(CultureInfo.InvariantCulture);
        }

        public static bool UnboxBoolean(object value)
        {
            if (value is bool)
            {
                return (bool)value;
            }
            return ((IConvertible)value).ToBoolean(CultureInfo.InvariantCulture);
        }

        // Truthiness: null, false, zero, "" and destroyed engine objects are false; anything else is true.
        public static bool ToBool(object value)
        {
            if (value == null)
            {
                return false;
            }
            if (value is bool)
            {
                return (bool)value;
            }
            if (value is UnityEngine.Object)
            {
                return (bool)(UnityEngine.Object)value;
            }
            if (value is UnityEngine.TrackedReference)
            {
                return (bool)(UnityEngine.TrackedReference)value;
            }
            string text = value as string;
            if (text != null)
            {
                return text.Length != 0;
            }
            if (IsNumber(value))
            {
                return Convert.ToDouble(CharAsInt(value), CultureInfo.InvariantCulture) != 0.0;
            }
            return true;
        }

        private static bool IsNullLike(object value)
        {
            if (value is UnityEngine.Object)
            {
                return !(bool)(UnityEngine.Object)value;
            }
            if (value is UnityEngine.TrackedReference)
            {
                return !(bool)(UnityEngine.TrackedReference)value;
            }
            return value.Equals(null);
        }

        private static bool IsNumber(object value)
        {
            if (value == null)
            {
                return false;
            }
            if (value is Enum)
            {
                return true;
            }
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.Char:
                    return true;
                default:
                    return false;
            }
        }

        private static object CharAsInt(object value)
        {
            return value is char ? (object)(int)(char)value : value;
        }

        private static TypeCode WiderType(object lhs, object rhs)
        {
            TypeCode a = NumberCode(lhs);
            TypeCode b = NumberCode(rhs);
            TypeCode[] order = { TypeCode.Decimal, TypeCode.Double, TypeCode.Single, TypeCode.UInt64, TypeCode.Int64 };
            foreach (TypeCode code in order)
            {
                if (a == code || b == code)
                {
                    return code;
                }
            }
            if (a == TypeCode.UInt32 || b == TypeCode.UInt32)
            {
                return TypeCode.Int64;
            }
            return TypeCode.Int32;
        }

        private static TypeCode NumberCode(object value)
        {
            Type type = value.GetType();
            return Type.GetTypeCode(type.IsEnum ? Enum.GetUnderlyingType(type) : type);
        }

        private static MethodInfo FindOperator(string name, Type lhs, Type rhs)
        {
            foreach (Type owner in new[] { lhs, rhs })
            {
                foreach (MethodInfo m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                {
                    ParameterInfo[] p = m.GetParameters();
                    if (m.Name == name && p.Length == 2 && p[0].ParameterType.IsAssignableFrom(lhs) && p[1].ParameterType.IsAssignableFrom(rhs))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        private static MethodInfo FindConversion(Type from, Type to)
        {
            foreach (string name in new[] { "op_Implicit", "op_Explicit" })
            {
                foreach (Type owner in new[] { from, to })
                {
                    foreach (MethodInfo m in owner.GetMethods(BindingFlags.Public | BindingFlags.Static))
                    {
                        ParameterInfo[] p = m.GetParameters();
                        if (m.Name == name && p.Length == 1 && p[0].ParameterType.IsAssignableFrom(from) && to.IsAssignableFrom(m.ReturnType))
                        {
                            return m;
                        }
                    }
                }
            }
            return null;
        }

        private static string TypeName(object value)
        {
            return value == null ? "null" : value.GetType().ToString();
        }
    }
}
