// Stand-in for DevExpress XPO persistent objects and collections, kept in memory. A reference property and a
// collection property with the same [Association] name are two sides of one link.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;

namespace DevExpress.Xpo
{
    public abstract class PersistentBase
    {
        readonly Dictionary<string, object> originalValues = new Dictionary<string, object>();
        readonly Dictionary<string, object> collections = new Dictionary<string, object>();

        protected PersistentBase(Session session)
        {
            Session = session;
            session.NewObjects.Add(this);
            AfterConstruction();
        }

        public Session Session { get; internal set; }

        internal int? GCRecord { get; set; }

        internal abstract object KeyValue { get; }

        public bool IsDeleted => GCRecord != null;

        public virtual void AfterConstruction() { }
        protected virtual void OnSaving() { }
        protected virtual void OnSaved() { }
        internal void CallOnSaving() => OnSaving();
        internal void CallOnSaved() => OnSaved();

        internal IDictionary<string, object> OriginalValues => originalValues;
        internal void ClearOriginalValues() => originalValues.Clear();

        protected bool SetPropertyValue<T>(string propertyName, ref T propertyValueHolder, T newValue)
        {
            if (Equals(propertyValueHolder, newValue)) return false;
            if (!originalValues.ContainsKey(propertyName)) originalValues[propertyName] = propertyValueHolder;
            propertyValueHolder = newValue;
            Session.MarkChanged(this);
            return true;
        }

        public object GetMemberValue(string propertyName)
        {
            if (propertyName == "GCRecord") return GCRecord;
            return GetType().GetProperty(propertyName).GetValue(this);
        }

        public void SetMemberValue(string propertyName, object newValue)
        {
            if (propertyName == "GCRecord")
            {
                if (!originalValues.ContainsKey(propertyName)) originalValues[propertyName] = GCRecord;
                GCRecord = (int?)newValue;
                Session.MarkChanged(this);
                return;
            }
            GetType().GetProperty(propertyName).SetValue(this, newValue);
        }

        /// <summary>
        /// Only marks the object changed until a session commits, unlike an XPO Session outside a
        /// transaction, which saves at once.
        /// </summary>
        public void Save() => Session.Save(this);

        /// <summary>
        /// Takes effect only at the next commit, unlike an XPO Session outside a transaction, which
        /// deletes at once.
        /// </summary>
        public void Delete() => Session.Delete(this);

        // The collection side of an association: the T objects whose reference with the same [Association] points here.
        protected XPCollection<T> GetCollection<T>(string propertyName)
        {
            if (collections.TryGetValue(propertyName, out object existing)) return (XPCollection<T>)existing;
            string association = GetType().GetProperty(propertyName).GetCustomAttribute<AssociationAttribute>().Name;
            PropertyInfo reference = typeof(T).GetProperties().First(p =>
                p.GetCustomAttribute<AssociationAttribute>()?.Name == association && p.PropertyType.IsAssignableFrom(GetType()));
            var collection = new XPCollection<T>(Session,
                () => Session.Query<T>().Where(o => reference.GetValue(o) == this),
                item => reference.SetValue(item, this));
            collections[propertyName] = collection;
            return collection;
        }
    }

    // A live view over the objects of a session: read again on every use, so it follows changes at once.
    public class XPCollection<T> : IEnumerable<T>
    {
        readonly Func<IEnumerable<T>> source;
        readonly Action<T> add;

        public XPCollection(Session session) : this(session, (CriteriaOperator)null) { }

        public XPCollection(Session session, CriteriaOperator criteria)
            : this(session, () => session.Query<T>(criteria), null) { }

        internal XPCollection(Session session, Func<IEnumerable<T>> source, Action<T> add)
        {
            Session = session;
            this.source = source;
            this.add = add;
        }

        public Session Session { get; }

        public int Count => source().Count();

        public T this[int index] => source().ElementAt(index);

        public int Add(T item)
        {
            if (!source().Contains(item)) add(item);
            return source().ToList().IndexOf(item);
        }

        public IEnumerator<T> GetEnumerator() => source().ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
