// Stand-in for the Unity engine: AndroidJavaClass/AndroidJavaObject hand calls to .NET objects the host registers.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class AndroidJavaObject : IDisposable
    {
        readonly object m_Target;

        /// <summary>
        /// Unity builds this from a Java class name and arguments; this stub wraps a given .NET
        /// object instead.
        /// </summary>
        public AndroidJavaObject(object target) { m_Target = target; }

        public void Call(string methodName, params object[] args)
        {
            args = args ?? new object[0];
            if (m_Target == null) throw new InvalidOperationException("AndroidJavaObject wraps no object; cannot call " + methodName);
            foreach (var m in m_Target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                if (m.Name == methodName && m.GetParameters().Length == args.Length)
                {
                    try { m.Invoke(m_Target, args); }
                    catch (TargetInvocationException e) { throw e.InnerException ?? e; }
                    return;
                }
            throw new MissingMethodException(m_Target.GetType().FullName, methodName + " with " + args.Length + " argument(s)");
        }

        // The engine releases the Java reference here; the wrapped .NET object needs nothing.
        public void Dispose() { }

    }

    public partial class AndroidJavaClass : AndroidJavaObject
    {
        static readonly Dictionary<string, object> s_Statics = new Dictionary<string, object>();
        readonly string m_ClassName;

        public AndroidJavaClass(string className) : base(null) { m_ClassName = className; }

        public static void RegisterStatic(string className, string fieldName, object value)
        {
            lock (s_Statics) s_Statics[className + "." + fieldName] = value;
        }

        /// <summary>
        /// Unity reads the Java static field; here only values set through RegisterStatic are
        /// found.
        /// </summary>
        public T GetStatic<T>(string fieldName)
        {
            lock (s_Statics)
                if (s_Statics.TryGetValue(m_ClassName + "." + fieldName, out var v)) return (T)v;
            throw new InvalidOperationException("No static field " + fieldName + " registered for " + m_ClassName);
        }
    }
}
