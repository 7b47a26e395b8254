using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Tobii.QuavaRia.Client.Services
{
    /// <summary>
    /// Copies the server's data objects into the client's types and back by member name (public
    /// and internal properties): enums by name (else by value), nullable and plain values into
    /// each other, lists and dictionaries item by item, and classes member by member. A member
    /// without a counterpart keeps its default.
    /// </summary>
    internal static class DataMapper
    {
        public static T Map<T>(object source)
        {
            return (T)Map(source, typeof(T));
        }

        public static object Map(object source, Type target)
        {
            if (source == null)
            {
                return target.IsValueType && Nullable.GetUnderlyingType(target) == null ? Activator.CreateInstance(target) : null;
            }
            var underlying = Nullable.GetUnderlyingType(target) ?? target;
            var sourceType = source.GetType();
            if (underlying.IsAssignableFrom(sourceType))
            {
                return source;
            }
            if (underlying.IsEnum)
            {
                return sourceType.IsEnum ? MapEnum(source, underlying) : Enum.ToObject(underlying, Convert.ToInt64(source));
            }
            if (underlying.IsPrimitive || underlying == typeof(decimal))
            {
                return Convert.ChangeType(source, underlying);
            }
            if (underlying.IsGenericType && typeof(IDictionary).IsAssignableFrom(ConcreteType(underlying)) && source is IDictionary)
            {
                var args = underlying.GetGenericArguments();
                var result = (IDictionary)Activator.CreateInstance(ConcreteType(underlying));
                foreach (DictionaryEntry entry in (IDictionary)source)
                {
                    result[Map(entry.Key, args[0])] = Map(entry.Value, args[1]);
                }
                return result;
            }
            if (underlying.IsGenericType && source is IEnumerable && typeof(IList).IsAssignableFrom(ConcreteType(underlying)))
            {
                var itemType = underlying.GetGenericArguments()[0];
                var result = (IList)Activator.CreateInstance(ConcreteType(underlying));
                foreach (var item in (IEnumerable)source)
                {
                    result.Add(Map(item, itemType));
                }
                return result;
            }
            return MapOnto(source, Activator.CreateInstance(underlying, true));
        }

        /// <summary>
        /// Copies the source's members onto an existing object (nested objects too), so members
        /// the source does not have keep their values.
        /// </summary>
        public static object MapOnto(object source, object target)
        {
            var sourceType = source.GetType();
            foreach (var property in target.GetType().GetProperties(Members).Where(p => IsVisible(p.GetSetMethod(true)) && p.GetIndexParameters().Length == 0))
            {
                var from = sourceType.GetProperty(property.Name, Members);
                if (from == null || !IsVisible(from.GetGetMethod(true)) || from.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                var value = from.GetValue(source, null);
                var current = property.GetGetMethod(true) != null ? property.GetValue(target, null) : null;
                if (value != null && current != null && IsMemberwise(property.PropertyType) && IsMemberwise(value.GetType()))
                {
                    MapOnto(value, current);
                }
                else
                {
                    property.SetValue(target, Map(value, property.PropertyType), null);
                }
            }
            return target;
        }

        /// <summary>
        /// Public and internal instance members: both sides keep values that need WPF types
        /// (colours, dock sides) in internal members of the same name.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        private static bool IsVisible(MethodInfo accessor)
        {
            return accessor != null && (accessor.IsPublic || accessor.IsAssembly);
        }

        /// <summary>
        /// By a name the value has (an enum value may have several), else by a name of the
        /// other side that means the same; fails when neither names a member.
        /// </summary>
        private static object MapEnum(object source, Type target)
        {
            var sourceType = source.GetType();
            var names = Enum.GetNames(sourceType).Where(n => Equals(Enum.Parse(sourceType, n), source)).ToList();
            foreach (var name in names.Concat(names.SelectMany(n => Aliases.Where(a => a[0] == n).Select(a => a[1]))))
            {
                if (Enum.IsDefined(target, name))
                {
                    return Enum.Parse(target, name);
                }
            }
            throw new InvalidCastException(string.Format("{0}.{1} has no counterpart in {2}.", sourceType.Name, source, target.Name));
        }

        /// <summary>
        /// Names the client and the server give the same value: client name first, then the
        /// server's; the server's names that fold into one client value follow.
        /// </summary>
        private static readonly string[][] Aliases =
        {
            new[] { "Enabled", "Active" }, new[] { "Active", "Enabled" },
            new[] { "Blocked", "Suspended" }, new[] { "Suspended", "Blocked" },
            new[] { "Simulating", "Enabled" },
            new[] { "Dot", "Basic" }, new[] { "Basic", "Dot" },
            new[] { "Two", "TwoPoint" }, new[] { "TwoPoint", "Two" },
            new[] { "Five", "FivePoint" }, new[] { "FivePoint", "Five" }, new[] { "RegularFivePoint", "Five" },
            new[] { "LeftEye", "Left" }, new[] { "RightEye", "Right" },
            new[] { "BothEyes", "Both" }, new[] { "Both", "BothEyes" },
            new[] { "UnknownEye", "Unknown" }, new[] { "Unknown", "UnknownEye" }, new[] { "None", "UnknownEye" },
            new[] { "Finished", "Success" }
        };

        private static bool IsMemberwise(Type type)
        {
            return type.IsClass && type != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(type);
        }

        private static Type ConcreteType(Type type)
        {
            if (!type.IsInterface)
            {
                return type;
            }
            var args = type.GetGenericArguments();
            if (args.Length == 2)
            {
                return typeof(Dictionary<,>).MakeGenericType(args);
            }
            return args.Length == 1 ? typeof(List<>).MakeGenericType(args) : type;
        }
    }
}
