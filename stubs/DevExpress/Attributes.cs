// Stand-in for DevExpress XAF/XPO declarations (attributes and enums) that the module names.
// They carry their values only; the stand-in's session, validation and action code read the few that act.
using System;

namespace DevExpress.ExpressApp.DC
{
    [AttributeUsage(AttributeTargets.All)]
    public class XafDisplayNameAttribute : Attribute
    {
        public XafDisplayNameAttribute(string displayName) { DisplayName = displayName; }
        public string DisplayName { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class XafDefaultPropertyAttribute : Attribute
    {
        public XafDefaultPropertyAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface)]
    public class DomainComponentAttribute : Attribute { }
}

namespace DevExpress.ExpressApp.Model
{
    public enum LayoutGroupType { SimpleEditorsGroup, TabbedGroup, SeparateTabbedGroup }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class ModelDefaultAttribute : Attribute
    {
        public ModelDefaultAttribute(string propertyName, string propertyValue) { PropertyName = propertyName; PropertyValue = propertyValue; }
        public string PropertyName { get; }
        public string PropertyValue { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class DetailViewLayoutAttribute : Attribute
    {
        public DetailViewLayoutAttribute(string columnName) : this(columnName, 0) { }
        public DetailViewLayoutAttribute(string columnName, int index) { ColumnName = columnName; Index = index; }
        public DetailViewLayoutAttribute(LayoutGroupType groupType) { GroupType = groupType; }
        public string ColumnName { get; }
        public int Index { get; }
        public LayoutGroupType GroupType { get; }
    }
}

namespace DevExpress.Xpo
{
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class SizeAttribute : Attribute
    {
        public SizeAttribute(int size) { Size = size; }
        public int Size { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AssociationAttribute : Attribute
    {
        public AssociationAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public class PersistentAttribute : Attribute
    {
        public PersistentAttribute() { }
        public PersistentAttribute(string mapTo) { MapTo = mapTo; }
        public string MapTo { get; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class, Inherited = false)]
    public class NonPersistentAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class PersistentAliasAttribute : Attribute
    {
        public PersistentAliasAttribute(string aliasExpression) { AliasExpression = aliasExpression; }
        public string AliasExpression { get; }
    }
}

namespace DevExpress.Persistent.Base
{
    /// <summary>
    /// Only some of the library's categories are listed here. The library also has others, such as
    /// Unspecified and Reports.
    /// </summary>
    public enum PredefinedCategory { Tools, RecordEdit, Filters, View, ObjectsCreation, Export, Edit, PopupActions }
    public enum SecurityPermissionState { Allow, Deny }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultClassOptionsAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class NavigationItemAttribute : Attribute
    {
        public NavigationItemAttribute(string groupName) { GroupName = groupName; }
        public NavigationItemAttribute(bool isNavigationItem) { IsNavigationItem = isNavigationItem; }
        public bool IsNavigationItem { get; } = true;
        public string GroupName { get; set; }
    }

    [AttributeUsage(AttributeTargets.All)]
    public class ImageNameAttribute : Attribute
    {
        public ImageNameAttribute(string imageName) { ImageName = imageName; }
        public string ImageName { get; }
    }

    // Marks a business-class method as an action; the stand-in's ObjectMethodActionsViewController runs it.
    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute() { }
        public ActionAttribute(PredefinedCategory category) { Category = category.ToString(); }
        public string Caption { get; set; }
        public string Category { get; set; }
        public string ImageName { get; set; }
        public bool AutoCommit { get; set; }
        public string TargetObjectsCriteria { get; set; }
        public string ConfirmationMessage { get; set; }
        public string ToolTip { get; set; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class VisibleInDetailViewAttribute : Attribute { public VisibleInDetailViewAttribute(bool visible) { Visible = visible; } public bool Visible { get; } }

    [AttributeUsage(AttributeTargets.Property)]
    public class VisibleInListViewAttribute : Attribute { public VisibleInListViewAttribute(bool visible) { Visible = visible; } public bool Visible { get; } }

    [AttributeUsage(AttributeTargets.Property)]
    public class VisibleInLookupListViewAttribute : Attribute { public VisibleInLookupListViewAttribute(bool visible) { Visible = visible; } public bool Visible { get; } }

    [AttributeUsage(AttributeTargets.Property)]
    public class ImmediatePostDataAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class DataSourceCriteriaAttribute : Attribute { public DataSourceCriteriaAttribute(string criteria) { Criteria = criteria; } public string Criteria { get; } }

    [AttributeUsage(AttributeTargets.Property)]
    public class IndexAttribute : Attribute { public IndexAttribute(int index) { Index = index; } public int Index { get; } }
}

namespace DevExpress.Persistent.Validation
{
    public enum DefaultContexts { Save, Delete }

    public abstract class RuleBaseAttribute : Attribute
    {
        public bool SkipNullOrEmptyValues { get; set; } = true;
        public string CustomMessageTemplate { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RuleCriteriaAttribute : RuleBaseAttribute
    {
        public RuleCriteriaAttribute(string id, DefaultContexts targetContexts, string criteria) { Id = id; TargetContexts = targetContexts; Criteria = criteria; }
        public string Id { get; }
        public DefaultContexts TargetContexts { get; }
        public string Criteria { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class RuleRequiredFieldAttribute : RuleBaseAttribute { }

    [AttributeUsage(AttributeTargets.Property)]
    public class RuleUniqueValueAttribute : RuleBaseAttribute { }
}

namespace DevExpress.ExpressApp.Editors
{
    public enum ViewItemVisibility { Show, Hide, ShowEmptySpace }
}

namespace DevExpress.ExpressApp.ConditionalAppearance
{
    using DevExpress.ExpressApp.Editors;

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public class AppearanceAttribute : Attribute
    {
        public AppearanceAttribute(string id) { Id = id; }
        public string Id { get; }
        public string AppearanceItemType { get; set; }
        public string TargetItems { get; set; }
        public string Criteria { get; set; }
        public string Context { get; set; }
        public ViewItemVisibility Visibility { get; set; }
        public string BackColor { get; set; }
        public string FontColor { get; set; }
        public int Priority { get; set; }
    }
}

namespace DevExpress.ExpressApp
{
    public enum MasterDetailMode { ListViewOnly, ListViewAndDetailView }
    public enum NewItemRowPosition { None, Top, Bottom }

    [AttributeUsage(AttributeTargets.Class)]
    public class DefaultListViewOptionsAttribute : Attribute
    {
        public DefaultListViewOptionsAttribute(MasterDetailMode masterDetailMode, bool allowEdit, NewItemRowPosition newItemRowPosition)
        {
            MasterDetailMode = masterDetailMode; AllowEdit = allowEdit; NewItemRowPosition = newItemRowPosition;
        }
        public MasterDetailMode MasterDetailMode { get; }
        public bool AllowEdit { get; }
        public NewItemRowPosition NewItemRowPosition { get; }
    }
}

namespace DevExpress.ExpressApp.SystemModule
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ListViewFilterAttribute : Attribute
    {
        public ListViewFilterAttribute(string caption, string criteria, bool isDefault) { Caption = caption; Criteria = criteria; IsDefault = isDefault; }
        public string Caption { get; }
        public string Criteria { get; }
        public bool IsDefault { get; }
        public int Index { get; set; }
    }
}
