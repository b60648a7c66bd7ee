// Stand-in for the UnityScript runtime library (Array, Extensions, UnityRuntimeServices, UnityBuiltins).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace UnityScript.Lang
{
    // The script language's growable list of objects.
    public class Array : IEnumerable
    {
        private readonly List<object> items;

        public Array()
        {
            items = new List<object>();
        }

        public Array(params object[] values)
        {
            items = new List<object>(values ?? new object[0]);
        }

        internal static Array From(IEnumerable values)
        {
            Array result = new Array();
            foreach (object value in values)
            {
                result.items.Add(value);
            }
            return result;
        }

        // Setting length cuts the list or pads it with nulls.
        public int length
        {
            get { return items.Count; }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("value");
                }
                if (value < items.Count)
                {
                    items.RemoveRange(value, items.Count - value);
                }
                while (items.Count < value)
                {
                    items.Add(null);
                }
            }
        }

        // Writing past the end grows the list.
        public object this[int index]
        {
            get { return items[index]; }
            set
            {
                if (index >= items.Count)
                {
                    length = index + 1;
                }
                items[index] = value;
            }
        }

        public void Add(object value)
        {
            items.Add(value);
        }

        public void RemoveAt(int index)
        {
            items.RemoveAt(index);
        }

        public void Unshift(object value)
        {
            items.Insert(0, value);
        }

        // A typed array (e.g. int[] for typeof(int)) holding the elements converted to type.
        public System.Array ToBuiltin(Type type)
        {
            System.Array result = System.Array.CreateInstance(type, items.Count);
            for (int i = 0; i < items.Count; i++)
            {
                result.SetValue(Boo.Lang.Runtime.RuntimeServices.Coerce(items[i], type), i);
            }
            return result;
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal List<object> Items
        {
            get { return items; }
        }
    }

    public static class Extensions
    {
        public static int get_length(this System.Array a)
        {
            return a.Length;
        }

        public static int get_length(this string s)
        {
            return s.Length;
        }
    }

    // The helpers behind a script's for-in loop: GetEnumerator walks a list by index, and Update
    // writes the loop variable back into the list slot that the loop is on.
    public static class UnityRuntimeServices
    {
        public static IEnumerator EmptyEnumerator
        {
            get { return new object[0].GetEnumerator(); }
        }

        public static IEnumerator GetEnumerator(object value)
        {
            Array scriptArray = value as Array;
            if (scriptArray != null)
            {
                return new SlotEnumerator(scriptArray.Items);
            }
            IList list = value as IList;
            if (list != null)
            {
                return new SlotEnumerator(list);
            }
            IEnumerable enumerable = value as IEnumerable;
            if (enumerable != null)
            {
                return enumerable.GetEnumerator();
            }
            IEnumerator enumerator = value as IEnumerator;
            if (enumerator != null)
            {
                return enumerator;
            }
            return EmptyEnumerator;
        }

        public static void Update(IEnumerator enumerator, object newValue)
        {
            SlotEnumerator slots = enumerator as SlotEnumerator;
            if (slots != null)
            {
                slots.Set(newValue);
            }
        }

        private sealed class SlotEnumerator : IEnumerator
        {
            private readonly IList list;
            private int index = -1;

            internal SlotEnumerator(IList list)
            {
                this.list = list;
            }

            public object Current
            {
                get { return list[index]; }
            }

            public bool MoveNext()
            {
                index++;
                return index < list.Count;
            }

            public void Reset()
            {
                index = -1;
            }

            internal void Set(object value)
            {
                if (index >= 0 && index < list.Count && !ReferenceEquals(list[index], value) && !Equals(list[index], value))
                {
                    list[index] = value;
                }
            }
        }
    }

    public static class UnityBuiltins
    {
        public static int parseInt(string value)
        {
            return int.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
