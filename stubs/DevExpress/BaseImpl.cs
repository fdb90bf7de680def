// Stand-in for DevExpress.Persistent.BaseImpl: BaseObject with its Guid key, the audit trail records, and the
// library business classes the module exports (kept as plain persistent classes).
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.ExpressApp;
using DevExpress.Xpo;

namespace DevExpress.Persistent.BaseImpl
{
    public enum OidInitializationMode { OnObjectCreation, AfterConstruction }

    public class BaseObject : PersistentBase
    {
        public static OidInitializationMode OidInitializationMode = OidInitializationMode.OnObjectCreation;

        Guid oid = OidInitializationMode == OidInitializationMode.OnObjectCreation ? Guid.NewGuid() : Guid.Empty;

        public BaseObject(Session session) : base(session) { }

        public Guid Oid => oid;

        internal override object KeyValue => oid;

        public override void AfterConstruction()
        {
            base.AfterConstruction();
            if (OidInitializationMode == OidInitializationMode.AfterConstruction && oid == Guid.Empty) oid = Guid.NewGuid();
        }
    }

    // Points at one audited object by type and key.
    public class AuditedObjectWeakReference : BaseObject
    {
        public AuditedObjectWeakReference(Session session) : base(session) { }

        public Type TargetType { get; internal set; }
        public object TargetKey { get; internal set; }

        public static XPCollection<AuditDataItemPersistent> GetAuditTrail(Session session, object obj)
        {
            var target = (PersistentBase)obj;
            return new XPCollection<AuditDataItemPersistent>(session,
                () => session.Store.Objects.OfType<AuditDataItemPersistent>().Where(a => Equals(a.AuditedObject.TargetKey, target.KeyValue)), null);
        }
    }

    public class AuditDataItemPersistent : BaseObject
    {
        public AuditDataItemPersistent(Session session) : base(session) { }

        public AuditedObjectWeakReference AuditedObject { get; internal set; }
        public DateTime ModifiedOn { get; internal set; }
        public string UserName { get; internal set; }
        public string OperationType { get; internal set; }
        public string PropertyName { get; internal set; }
        public string OldValue { get; internal set; }
        public string NewValue { get; internal set; }
    }

    // Writes one record per created or deleted object, and per changed property, at each commit.
    static class AuditTrailWriter
    {
        internal static void Write(Session session, IEnumerable<PersistentBase> created, IEnumerable<PersistentBase> changed, IEnumerable<PersistentBase> deleted)
        {
            foreach (var o in created.Where(o => !(o is AuditDataItemPersistent || o is AuditedObjectWeakReference)))
            {
                Add(session, o, "ObjectCreated", null, null, null);
            }
            foreach (var o in changed)
            {
                foreach (var change in o.OriginalValues)
                {
                    object newValue = o.GetMemberValue(change.Key);
                    if (!Equals(change.Value, newValue)) Add(session, o, "ObjectChanged", change.Key, change.Value, newValue);
                }
            }
            foreach (var o in deleted) Add(session, o, "ObjectDeleted", null, null, null);
        }

        static void Add(Session session, PersistentBase target, string operation, string property, object oldValue, object newValue)
        {
            var store = session.Store.Objects;
            var reference = store.OfType<AuditedObjectWeakReference>().FirstOrDefault(r => Equals(r.TargetKey, target.KeyValue));
            if (reference == null)
            {
                reference = new AuditedObjectWeakReference(session) { TargetType = target.GetType(), TargetKey = target.KeyValue };
                session.NewObjects.Remove(reference);
                store.Add(reference);
            }
            var item = new AuditDataItemPersistent(session)
            {
                AuditedObject = reference,
                ModifiedOn = DateTime.Now,
                UserName = SecuritySystem.CurrentUserName,
                OperationType = operation,
                PropertyName = property,
                OldValue = oldValue?.ToString(),
                NewValue = newValue?.ToString()
            };
            session.NewObjects.Remove(item);
            store.Add(item);
        }
    }

    // A stored report, found by its display name.
    public class ReportDataV2 : BaseObject, DevExpress.ExpressApp.ReportsV2.IReportDataV2
    {
        string displayName;
        public ReportDataV2(Session session) : base(session) { }
        public string DisplayName { get => displayName; set => SetPropertyValue(nameof(DisplayName), ref displayName, value); }
    }

    /// <summary>
    /// These classes carry no members beyond the key here. In the library, FileData holds a file
    /// name and content, and ModelDifference holds a user id and its aspects.
    /// </summary>
    public class ModelDifference : BaseObject { public ModelDifference(Session session) : base(session) { } }
    public class ModelDifferenceAspect : BaseObject { public ModelDifferenceAspect(Session session) : base(session) { } }
    public class FileData : BaseObject { public FileData(Session session) : base(session) { } }
    public class FileAttachmentBase : BaseObject { public FileAttachmentBase(Session session) : base(session) { } }
    public class Analysis : BaseObject { public Analysis(Session session) : base(session) { } }
    public class Event : BaseObject { public Event(Session session) : base(session) { } }
    public class Resource : BaseObject { public Resource(Session session) : base(session) { } }
    public class HCategory : BaseObject { public HCategory(Session session) : base(session) { } }
}
