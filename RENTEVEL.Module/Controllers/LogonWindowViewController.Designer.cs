namespace RENTEVEL.Module.Controllers
{
    partial class LogonWindowViewController
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.ExpressApp.Actions.SimpleAction simpleAction1;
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
            this.simpleAction1 = new DevExpress.ExpressApp.Actions.SimpleAction();

            // 
            // simpleAction1
            // 
            this.simpleAction1.Caption = "Đăng ký";
            this.simpleAction1.Category = "PopupActions";
            this.simpleAction1.ConfirmationMessage = null;
            this.simpleAction1.Id = "fce35ced-c94d-4d98-9051-7d864576062e";
            this.simpleAction1.TargetObjectType = typeof(DevExpress.ExpressApp.Security.AuthenticationStandardLogonParameters);
            this.simpleAction1.ToolTip = null;
            this.simpleAction1.Execute += new DevExpress.ExpressApp.Actions.SimpleActionExecuteEventHandler(this.simpleAction1_Execute);

            this.Actions.Add(this.simpleAction1);
            this.TargetObjectType = typeof(DevExpress.ExpressApp.Security.AuthenticationStandardLogonParameters);
        }
        #endregion
    }
}
