// Stand-in for DevExpress XPO sessions: one in-memory data store shared by the sessions of an application.
// Committed objects are seen by every session; new ones by their own session until committed. Committed objects
// are shared instances, so their pending changes and deletions are kept by the store and saved by the next commit
// of any session; an object read through a session joins it. A commit runs OnSaving, checks the Save rules,
// stores the objects, writes the audit trail, then runs OnSaved.
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.BaseImpl;
using DevExpress.Persistent.Validation;

namespace DevExpress.Xpo
{
    public class DataStore
    {
        internal static readonly DataStore Default = new DataStore();
        internal readonly List<PersistentBase> Objects = new List<PersistentBase>();
        internal readonly List<PersistentBase> ChangedObjects = new List<PersistentBase>();
        internal readonly List<PersistentBase> DeletedObjects = new List<PersistentBase>();
        internal readonly Dictionary<string, Version> ModuleVersions = new Dictionary<string, Version>();
    }

    public class Session : IDisposable
    {
        internal readonly DataStore Store;
        internal readonly List<PersistentBase> NewObjects = new List<PersistentBase>();
        internal object Owner;

        public Session() : this(DataStore.Default) { }
        public Session(DataStore store) { Store = store; }

        public bool IsNewObject(object theObject) => NewObjects.Contains(theObject as PersistentBase);

        internal IEnumerable<T> Query<T>()
        {
            foreach (PersistentBase o in Store.Objects.ToList().Concat(NewObjects.ToList()))
            {
                if (o is T t && o.GCRecord == null && !Store.DeletedObjects.Contains(o))
                {
                    o.Session = this;
                    yield return t;
                }
            }
        }

        public IEnumerable<T> Query<T>(CriteriaOperator criteria) => Query<T>().Where(o => CriteriaOperator.Fit(criteria, o));

        public T GetObjectByKey<T>(object key) => Query<T>().FirstOrDefault(o => Equals(((PersistentBase)(object)o).KeyValue, key));

        public T FindObject<T>(CriteriaOperator criteria) => Query<T>(criteria).FirstOrDefault();

        public void Save(object theObject) => MarkChanged((PersistentBase)theObject);

        // Deferred deletion: the object gets a GCRecord and drops out of queries and collections.
        public void Delete(object theObject)
        {
            var o = (PersistentBase)theObject;
            if (o.Session.NewObjects.Remove(o)) return;
            Store.ChangedObjects.Remove(o);
            if (!Store.DeletedObjects.Contains(o)) Store.DeletedObjects.Add(o);
        }

        internal void MarkChanged(PersistentBase o)
        {
            if (!o.Session.NewObjects.Contains(o) && !Store.ChangedObjects.Contains(o)) Store.ChangedObjects.Add(o);
        }

        public virtual void CommitChanges()
        {
            var saved = new List<PersistentBase>();
            while (true)
            {
                var pending = NewObjects.Concat(Store.ChangedObjects).Where(o => !saved.Contains(o)).ToList();
                if (pending.Count == 0) break;
                foreach (var o in pending)
                {
                    saved.Add(o);
                    o.CallOnSaving();
                }
            }
            Validator.CheckSave(this, saved.Where(o => !Store.DeletedObjects.Contains(o)));
            var created = NewObjects.ToList();
            var changed = Store.ChangedObjects.ToList();
            var deleted = Store.DeletedObjects.ToList();
            NewObjects.Clear();
            Store.ChangedObjects.Clear();
            Store.DeletedObjects.Clear();
            Store.Objects.AddRange(created);
            foreach (var o in deleted)
            {
                o.GCRecord = new Random().Next(1, int.MaxValue);
            }
            AuditTrailWriter.Write(this, created, changed, deleted);
            foreach (var o in created.Concat(changed)) o.ClearOriginalValues();
            foreach (var o in saved.Where(o => !deleted.Contains(o))) o.CallOnSaved();
        }

        public void Dispose() { }
    }

    public class UnitOfWork : Session
    {
        public UnitOfWork() { }
        public UnitOfWork(DataStore store) : base(store) { }
    }
}
