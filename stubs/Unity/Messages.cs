// Part of the stand-in for Unity (not Unity): sends Unity's messages (OnGUI, OnFocus, OnDestroy,
// Start, Update) the way Unity does, to a parameterless instance method of that name, public or
// not, declared on the object's type or on one of its bases.
using System;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityStandIn
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                MethodInfo method = t.GetMethod(name, Flags, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    return method;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns false when the object has no such method. An exception of the method is thrown
        /// as it is, not wrapped.
        /// </summary>
        internal static bool Send(object target, string name)
        {
            MethodInfo method = Find(target.GetType(), name);
            if (method == null)
            {
                return false;
            }

            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }
    }
}
