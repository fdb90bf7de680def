// Stand-in for the XAF modules the module requires. They are declarations only: the behaviour they stand for
// (validation, audit trail, reports) lives in the stand-in's session, object space and report classes.
namespace DevExpress.ExpressApp.AuditTrail { public sealed class AuditTrailModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Objects { public sealed class BusinessClassLibraryCustomizationModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Chart { public sealed class ChartModule : ModuleBase { } }
namespace DevExpress.ExpressApp.CloneObject { public sealed class CloneObjectModule : ModuleBase { } }
namespace DevExpress.ExpressApp.ConditionalAppearance { public sealed class ConditionalAppearanceModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Dashboards { public sealed class DashboardsModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Kpi { public sealed class KpiModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Notifications { public sealed class NotificationsModule : ModuleBase { } }
namespace DevExpress.ExpressApp.PivotChart { public class PivotChartModuleBase : ModuleBase { } }
namespace DevExpress.ExpressApp.PivotGrid { public sealed class PivotGridModule : ModuleBase { } }
namespace DevExpress.ExpressApp.ReportsV2 { public sealed class ReportsModuleV2 : ModuleBase { } }
namespace DevExpress.ExpressApp.Scheduler { public class SchedulerModuleBase : ModuleBase { } }
namespace DevExpress.ExpressApp.ScriptRecorder { public class ScriptRecorderModuleBase : ModuleBase { } }
namespace DevExpress.ExpressApp.StateMachine { public sealed class StateMachineModule : ModuleBase { } }
namespace DevExpress.ExpressApp.TreeListEditors { public class TreeListEditorsModuleBase : ModuleBase { } }
namespace DevExpress.ExpressApp.Validation { public sealed class ValidationModule : ModuleBase { } }
namespace DevExpress.ExpressApp.ViewVariantsModule { public sealed class ViewVariantsModule : ModuleBase { } }
namespace DevExpress.ExpressApp.Workflow { public sealed class WorkflowModule : ModuleBase { } }
