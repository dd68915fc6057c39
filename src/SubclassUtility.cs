using System;
using System.Collections.Generic;

/// <summary>
/// Turns the class name stored in a SubclassProperty into an instance of that class. The name is
/// the plain type name (for example "ProductBehavior_Processed"); T itself and every non-abstract
/// class of T's assembly deriving from it, with a public parameterless constructor, can be named.
/// </summary>
public static class SubclassUtility<T> where T : class
{
    // class name -> type, built on first use from the assembly that declares T
    static Dictionary<string, Type> ms_types;

    /// <summary>
    /// Makes a new instance on every call. An unknown name, such as the default "invalid", gives
    /// null.
    /// </summary>
    public static T GetObjectInstance(string typeName)
    {
        Type type;
        if (typeName == null || !GetTypes().TryGetValue(typeName, out type))
        {
            return null;
        }
        return (T)Activator.CreateInstance(type);
    }

    static Dictionary<string, Type> GetTypes()
    {
        if (ms_types == null)
        {
            ms_types = new Dictionary<string, Type>();
            foreach (var type in typeof(T).Assembly.GetTypes())
            {
                if (!type.IsAbstract && !type.ContainsGenericParameters && typeof(T).IsAssignableFrom(type)
                    && type.GetConstructor(Type.EmptyTypes) != null && !ms_types.ContainsKey(type.Name))
                {
                    ms_types.Add(type.Name, type);
                }
            }
        }
        return ms_types;
    }
}
