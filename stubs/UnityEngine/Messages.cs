// Stand-in for Unity's message dispatch: finds a method by name on the most derived class, private and base ones included.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            MethodInfo found;
            if (cache.TryGetValue((type, name), out found)) return found;
            for (Type t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        if (m.GetParameters().Length == 0) break;
                    }
                if (found != null) break;
            }
            cache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the method; true when the component has one. Exceptions are logged, as Unity does.</summary>
        internal static bool Call(Component target, string name, object arg, out object result)
        {
            result = null;
            MethodInfo m = Find(target.GetType(), name);
            if (m == null) return false;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
            try
            {
                result = m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return true;
        }

        internal static bool Send(Component target, string name, object arg)
        {
            object result;
            if (!Call(target, name, arg, out result)) return false;
            var routine = result as System.Collections.IEnumerator;
            if (routine != null && target is MonoBehaviour mb) Engine.StartCoroutine(mb, routine, name);
            return true;
        }
    }
}
