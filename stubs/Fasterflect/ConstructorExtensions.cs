// Stand-in for the Fasterflect package, which the registry here does not serve: only the one
// member this project calls, written from its caller.
using System;
using System.Reflection;

namespace Fasterflect
{
    public static class ConstructorExtensions
    {
        /// <summary>
        /// Creates the type through its constructor, of any visibility, that takes these arguments.
        /// </summary>
        public static object CreateInstance(this Type type, params object[] parameters)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            return Activator.CreateInstance(type, flags, null, parameters, null);
        }
    }
}
