/*
 * Keeps a QuanLyRuouGui view's totals current after its object space reloads. The handler is
 * attached on activation and detached on deactivation, so each active view holds one subscription.
 * On a reload it calls CapNhatSoLuongGuiActionMethod on the current card.
 */
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;
using DevExpress.Xpo;
using RENTEVEL.Module.BusinessObjects.QuanLyRuou;
using System;

namespace RENTEVEL.Module.Controllers
{
    public partial class QuanLyRuouGuiViewController : ViewController
    {
        
        public QuanLyRuouGuiViewController()
        {
            InitializeComponent();
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            // The handler is attached here and detached in OnDeactivated. Without the detach, a
            // closed view would keep receiving reloads.
            ObjectSpace.Reloaded += ObjectSpace_Reloaded;
        }

        /// <summary>
        /// The "as" cast and the null-conditional call skip the recount when there is no current
        /// object or the current object is not a QuanLyRuouGui.
        /// </summary>
        private void ObjectSpace_Reloaded(object sender, EventArgs e)
        {
            (View.CurrentObject as QuanLyRuouGui)?.CapNhatSoLuongGuiActionMethod();
        }

        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }
        protected override void OnDeactivated()
        {
            ObjectSpace.Reloaded -= ObjectSpace_Reloaded;
            base.OnDeactivated();
        }
    }
}
