using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Zalledor.Core.AZ
{
    /// <summary>
    /// Finds types among the assemblies loaded in the program and creates an implementation of a
    /// contract.
    /// </summary>
    public static class MyActivator
    {
        /// <summary>
        /// An instance of the first class with a parameterless constructor that implements T, or
        /// null when there is none.
        /// </summary>
        public static T CreateObject<T>() where T : class
        {
            var type = FIndTypeByPredicate(x => x.IsClass && !x.IsAbstract && typeof(T).IsAssignableFrom(x) && x.GetConstructor(Type.EmptyTypes) != null).FirstOrDefault();
            return type == null ? null : (T)Activator.CreateInstance(type);
        }

        public static IEnumerable<Type> FIndTypeByPredicate(Func<Type, bool> predicate)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types.Where(x => x != null).ToArray();
                }
                Type[] found;
                try
                {
                    found = types.Where(predicate).ToArray();
                }
                catch (Exception e) when (e is TypeLoadException || e is System.IO.IOException)
                {
                    // Its types name an assembly not here (WPF's on Mono): the assembly is passed over.
                    continue;
                }
                foreach (var type in found)
                    yield return type;
            }
        }
    }
}
