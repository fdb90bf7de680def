namespace RENTEVEL.Module.Controllers
{
    partial class LogonWindowViewController
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.ExpressApp.Actions.SimpleAction dangKyAction;
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.dangKyAction = new DevExpress.ExpressApp.Actions.SimpleAction();

            // 
            // dangKyAction
            // 
            this.dangKyAction.Caption = "Đăng ký";
            this.dangKyAction.Category = "PopupActions";
            this.dangKyAction.ConfirmationMessage = null;
            this.dangKyAction.Id = "fce35ced-c94d-4d98-9051-7d864576062e";
            this.dangKyAction.TargetObjectType = typeof(DevExpress.ExpressApp.Security.AuthenticationStandardLogonParameters);
            this.dangKyAction.ToolTip = null;
            this.dangKyAction.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.dangKyAction_Execute);

            this.Actions.Add(this.dangKyAction);
            this.TargetObjectType = typeof(DevExpress.ExpressApp.Security.AuthenticationStandardLogonParameters);
        }
        #endregion
    }
}
