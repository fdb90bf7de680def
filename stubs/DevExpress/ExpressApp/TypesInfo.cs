// Stand-in for the XAF types info: the persistent types the modules export, their members, and the attributes
// a module adds to a member while it customizes the types info.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace DevExpress.ExpressApp.DC
{
    /// <summary>
    /// Builds one type info per registered type, skipping types already registered, with its public
    /// instance properties declared on that type as members; a member's FindAttribute returns a
    /// matching attribute added through AddAttribute before one declared on the property.
    /// </summary>
    public interface ITypesInfo
    {
        IEnumerable<ITypeInfo> PersistentTypes { get; }
    }

    public interface ITypeInfo
    {
        Type Type { get; }
        IEnumerable<IMemberInfo> OwnMembers { get; }
    }

    public interface IMemberInfo
    {
        string Name { get; }
        T FindAttribute<T>() where T : Attribute;
        void AddAttribute(Attribute attribute);
    }

    public class TypesInfo : ITypesInfo
    {
        readonly Dictionary<Type, TypeInfo> types = new Dictionary<Type, TypeInfo>();

        public IEnumerable<ITypeInfo> PersistentTypes => types.Values;

        internal void Register(IEnumerable<Type> persistentTypes)
        {
            foreach (Type type in persistentTypes.Where(t => !types.ContainsKey(t))) types[type] = new TypeInfo(type);
        }

        class TypeInfo : ITypeInfo
        {
            public TypeInfo(Type type)
            {
                Type = type;
                OwnMembers = type.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly).Select(p => new MemberInfo(p)).ToList();
            }
            public Type Type { get; }
            public IEnumerable<IMemberInfo> OwnMembers { get; }
        }

        class MemberInfo : IMemberInfo
        {
            readonly PropertyInfo property;
            readonly List<Attribute> added = new List<Attribute>();
            public MemberInfo(PropertyInfo property) { this.property = property; }
            public string Name => property.Name;
            public T FindAttribute<T>() where T : Attribute => added.OfType<T>().FirstOrDefault() ?? property.GetCustomAttribute<T>();
            public void AddAttribute(Attribute attribute) => added.Add(attribute);
        }
    }
}
