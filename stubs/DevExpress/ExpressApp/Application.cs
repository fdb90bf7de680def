// Stand-in for the XAF application host: modules and their set-up, the database update through module updaters,
// object spaces over the in-memory XPO stand-in, the logon window, detail views with their controllers, and
// actions (SimpleAction and the [Action] methods of business classes).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Actions;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Security;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Updating;
using DevExpress.ExpressApp.Xpo;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;

namespace DevExpress.ExpressApp
{
    /// <summary>
    /// Hosts modules, object spaces, views, controllers and actions in memory. Setup pulls in
    /// required modules, registers their persistent types and public controllers, then runs each
    /// module's updaters against one shared DataStore that also keeps the module versions. Object
    /// spaces wrap a new UnitOfWork over that store, detail views activate the controllers whose
    /// target type fits the current object, and actions reach that object through their
    /// controller's view.
    /// </summary>
    public interface IObjectSpace : IDisposable
    {
        T FindObject<T>(CriteriaOperator criteria);
        IList<T> GetObjects<T>(CriteriaOperator criteria);
        T CreateObject<T>();
        void Delete(object obj);
        void CommitChanges();
        void Refresh();
        event EventHandler Reloaded;
    }

    public class XafApplication : IDisposable
    {
        readonly DataStore store = new DataStore();
        readonly List<Type> controllerTypes = new List<Type>();

        public List<ModuleBase> Modules { get; } = new List<ModuleBase>();
        public SecurityStrategyComplex Security { get; set; }
        public TypesInfo TypesInfo { get; } = new TypesInfo();

        public event EventHandler<CreateCustomLogonWindowControllersEventArgs> CreateCustomLogonWindowControllers;

        // Adds the required modules, lets each module set itself up and customize the types info, then updates
        // the database through the modules' updaters.
        public void Setup()
        {
            for (int i = 0; i < Modules.Count; i++)
            {
                foreach (Type required in Modules[i].RequiredModuleTypes.Where(t => Modules.All(m => m.GetType() != t)))
                {
                    Modules.Add((ModuleBase)Activator.CreateInstance(required));
                }
            }
            foreach (ModuleBase module in Modules)
            {
                TypesInfo.Register(module.GetType().Assembly.GetTypes().Where(t => typeof(PersistentBase).IsAssignableFrom(t)).Concat(module.AdditionalExportedTypes));
                controllerTypes.AddRange(module.GetType().Assembly.GetTypes().Where(t => typeof(Controller).IsAssignableFrom(t) && !t.IsAbstract && t.IsPublic && !controllerTypes.Contains(t)));
                module.Setup(this);
            }
            foreach (ModuleBase module in Modules) module.CustomizeTypesInfo(TypesInfo);
            using (IObjectSpace objectSpace = CreateObjectSpace())
            {
                foreach (ModuleBase module in Modules)
                {
                    string name = module.GetType().FullName;
                    Version versionFromDB = store.ModuleVersions.TryGetValue(name, out Version v) ? v : new Version(0, 0, 0, 0);
                    foreach (ModuleUpdater updater in module.GetModuleUpdaters(objectSpace, versionFromDB))
                    {
                        // Both updater steps run back to back with no schema update between them,
                        // while XAF updates the database schema after
                        // UpdateDatabaseBeforeUpdateSchema and before
                        // UpdateDatabaseAfterUpdateSchema.
                        updater.UpdateDatabaseBeforeUpdateSchema();
                        updater.UpdateDatabaseAfterUpdateSchema();
                    }
                    store.ModuleVersions[name] = module.GetType().Assembly.GetName().Version;
                }
                objectSpace.CommitChanges();
            }
        }

        public IObjectSpace CreateObjectSpace() => new XPObjectSpace(new UnitOfWork(store));

        public T CreateController<T>() where T : Controller, new() => new T { Application = this };

        // The logon window: the authentication's parameters, with the controllers the modules add to it.
        public DetailView ShowLogonWindow()
        {
            var args = new CreateCustomLogonWindowControllersEventArgs();
            CreateCustomLogonWindowControllers?.Invoke(this, args);
            var logonView = new DetailView(CreateObjectSpace(), Security.Authentication.LogonParameters);
            logonView.Activate(args.Controllers);
            return logonView;
        }

        // Shows the logon window (the caller has filled in the logon parameters), authenticates and makes the
        // returned user current.
        public void Logon()
        {
            AuthenticationBase authentication = Security.Authentication;
            authentication.SetLogonParameters(ShowLogonWindow().CurrentObject);
            object user = authentication.Authenticate(CreateObjectSpace());
            SecuritySystem.SetUser(user);
            authentication.ClearSecuredLogonParameters();
        }

        public void Logoff()
        {
            Security.Authentication.Logoff();
            SecuritySystem.SetUser(null);
        }

        // A detail view of the object, with every module controller whose target type fits it.
        public DetailView CreateDetailView(IObjectSpace objectSpace, object obj)
        {
            var view = new DetailView(objectSpace, obj);
            view.Activate(controllerTypes.Select(t => { var c = (Controller)Activator.CreateInstance(t); c.Application = this; return c; }));
            return view;
        }

        public void Dispose() { }
    }

    public class CreateCustomLogonWindowControllersEventArgs : EventArgs
    {
        public List<Controller> Controllers { get; } = new List<Controller>();
    }

    public abstract class ModuleBase : Component
    {
        public List<Type> AdditionalExportedTypes { get; } = new List<Type>();
        public List<Type> RequiredModuleTypes { get; } = new List<Type>();
        public XafApplication Application { get; private set; }

        public virtual void Setup(XafApplication application) { Application = application; }
        public virtual void CustomizeTypesInfo(ITypesInfo typesInfo) { }
        public virtual IEnumerable<ModuleUpdater> GetModuleUpdaters(IObjectSpace objectSpace, Version versionFromDB) => new ModuleUpdater[0];
    }

    public class View
    {
        internal View(IObjectSpace objectSpace, object currentObject) { ObjectSpace = objectSpace; CurrentObject = currentObject; }

        public IObjectSpace ObjectSpace { get; }
        public object CurrentObject { get; }
        public List<ViewController> Controllers { get; } = new List<ViewController>();
        public IEnumerable<ActionBase> Actions => Controllers.SelectMany(c => c.Actions);

        public ActionBase FindAction(string idOrCaption) => Actions.FirstOrDefault(a => a.Id == idOrCaption || a.Caption == idOrCaption);

        internal void Activate(IEnumerable<Controller> controllers)
        {
            foreach (ViewController controller in controllers.OfType<ViewController>())
            {
                if (controller.TargetObjectType != null && !controller.TargetObjectType.IsInstanceOfType(CurrentObject)) continue;
                controller.View = this;
                Controllers.Add(controller);
                controller.Activate();
            }
        }
    }

    public class DetailView : View
    {
        internal DetailView(IObjectSpace objectSpace, object currentObject) : base(objectSpace, currentObject) { }
    }

    public abstract class Controller : Component
    {
        protected Controller() { Actions = new ActionList(this); }
        public XafApplication Application { get; internal set; }
        public ActionList Actions { get; }
    }

    public class ViewController : Controller
    {
        public Type TargetObjectType { get; set; }
        public View View { get; internal set; }
        public IObjectSpace ObjectSpace => View?.ObjectSpace;

        /// <summary>
        /// Calls OnActivated and then OnViewControlsCreated at once; nothing here ever calls
        /// OnDeactivated, whereas XAF calls it when the controller is deactivated, for example when
        /// its view closes.
        /// </summary>
        internal void Activate()
        {
            OnActivated();
            OnViewControlsCreated();
        }

        protected virtual void OnActivated() { }
        protected virtual void OnViewControlsCreated() { }
        protected virtual void OnDeactivated() { }
    }
}

namespace DevExpress.ExpressApp.Actions
{
    public class ActionList : System.Collections.ObjectModel.Collection<ActionBase>
    {
        readonly Controller owner;
        internal ActionList(Controller owner) { this.owner = owner; }
        protected override void InsertItem(int index, ActionBase item)
        {
            item.Controller = owner;
            base.InsertItem(index, item);
        }
    }

    public abstract class ActionBase
    {
        public string Id { get; set; }
        public string Caption { get; set; }
        public string Category { get; set; }
        public string ConfirmationMessage { get; set; }
        public string ToolTip { get; set; }
        public Type TargetObjectType { get; set; }
        public Controller Controller { get; internal set; }

        protected object CurrentObject => (Controller as ViewController)?.View?.CurrentObject;

        public virtual bool Active => TargetObjectType == null || TargetObjectType.IsInstanceOfType(CurrentObject);

        protected void CheckActive()
        {
            if (!Active) throw new InvalidOperationException($"The action \"{Caption}\" is not available for this object.");
        }
    }

    public delegate void SimpleActionExecuteEventHandler(object sender, SimpleActionExecuteEventArgs e);

    public class SimpleActionExecuteEventArgs : EventArgs
    {
        public SimpleActionExecuteEventArgs(ActionBase action, object currentObject) { Action = action; CurrentObject = currentObject; }
        public ActionBase Action { get; }
        public object CurrentObject { get; }
    }

    public class SimpleAction : ActionBase
    {
        public event SimpleActionExecuteEventHandler Execute;

        public void DoExecute()
        {
            CheckActive();
            Execute?.Invoke(this, new SimpleActionExecuteEventArgs(this, CurrentObject));
        }
    }

    // An [Action] method of a business class. A method with one parameter gets a parameter object, which
    // CreateParameterObject makes (from the target object where its class has such a constructor) and the caller
    // fills in before DoExecute; the method runs only on objects that TargetObjectsCriteria accepts.
    public class ObjectMethodAction : ActionBase
    {
        readonly MethodInfo method;
        readonly Persistent.Base.ActionAttribute attribute;

        internal ObjectMethodAction(MethodInfo method, Persistent.Base.ActionAttribute attribute)
        {
            this.method = method;
            this.attribute = attribute;
            ParameterType = method.GetParameters().FirstOrDefault()?.ParameterType;
            Id = method.DeclaringType.Name + "." + method.Name + (ParameterType != null ? "." + ParameterType.Name : "");
            Caption = attribute.Caption ?? method.Name;
            Category = attribute.Category;
            ConfirmationMessage = attribute.ConfirmationMessage;
            ToolTip = attribute.ToolTip;
            TargetObjectType = method.DeclaringType;
        }

        public Type ParameterType { get; }

        public override bool Active => base.Active && CriteriaOperator.Fit(CriteriaOperator.Parse(attribute.TargetObjectsCriteria), CurrentObject);

        public object CreateParameterObject()
        {
            ConstructorInfo fromTarget = ParameterType.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(CurrentObject));
            return fromTarget != null ? fromTarget.Invoke(new[] { CurrentObject }) : Activator.CreateInstance(ParameterType);
        }

        public void DoExecute(object parameter = null)
        {
            CheckActive();
            try
            {
                method.Invoke(CurrentObject, ParameterType != null ? new[] { parameter } : new object[0]);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
            if (attribute.AutoCommit) ((ViewController)Controller).ObjectSpace.CommitChanges();
        }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    using DevExpress.ExpressApp.Actions;

    public sealed class SystemModule : ModuleBase { }

    // Makes an action of each [Action] method of the viewed object's class.
    public class ObjectMethodActionsViewController : ViewController
    {
        protected override void OnActivated()
        {
            base.OnActivated();
            foreach (MethodInfo method in View.CurrentObject.GetType().GetMethods())
            {
                var attribute = method.GetCustomAttribute<Persistent.Base.ActionAttribute>();
                if (attribute != null) Actions.Add(new ObjectMethodAction(method, attribute));
            }
        }
    }
}

namespace DevExpress.ExpressApp.Xpo
{
    public class XPObjectSpace : IObjectSpace
    {
        public XPObjectSpace(UnitOfWork session)
        {
            Session = session;
            session.Owner = this;
        }

        public Session Session { get; }

        public event EventHandler Reloaded;

        public static IObjectSpace FindObjectSpaceByObject(object obj) => (obj as PersistentBase)?.Session.Owner as IObjectSpace;

        public T FindObject<T>(CriteriaOperator criteria) => Session.FindObject<T>(criteria);
        public IList<T> GetObjects<T>(CriteriaOperator criteria) => Session.Query<T>(criteria).ToList();
        public T CreateObject<T>() => (T)Activator.CreateInstance(typeof(T), Session);

        // XAF checks the Delete rules before it deletes.
        public void Delete(object obj)
        {
            Validator.CheckCriteria(obj, DefaultContexts.Delete);
            Session.Delete(obj);
        }

        public void CommitChanges() => Session.CommitChanges();
        /// <summary>
        /// Only raises Reloaded; the DevExpress XPObjectSpace.Refresh also reloads the objects from
        /// the database.
        /// </summary>
        public void Refresh() => Reloaded?.Invoke(this, EventArgs.Empty);
        public void Dispose() { }
    }
}

namespace DevExpress.ExpressApp.Updating
{
    public abstract class ModuleUpdater
    {
        protected ModuleUpdater(IObjectSpace objectSpace, Version currentDBVersion) { ObjectSpace = objectSpace; CurrentDBVersion = currentDBVersion; }
        protected IObjectSpace ObjectSpace { get; }
        protected Version CurrentDBVersion { get; }
        public virtual void UpdateDatabaseBeforeUpdateSchema() { }
        public virtual void UpdateDatabaseAfterUpdateSchema() { }
    }
}

namespace DevExpress.ExpressApp.Utils.Reflection
{
    public static class AssemblyHelper
    {
        public static Version GetVersion(Assembly assembly) => assembly.GetName().Version;
    }
}
