// Stand-in for Mono/IL2CPP's AOT.MonoPInvokeCallbackAttribute (marks methods called back from native code; only a marker here).
using System;

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
            this.type = type;
        }

        public Type type { get; }
    }
}
