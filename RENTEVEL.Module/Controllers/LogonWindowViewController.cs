/*
 * Adds a sign-up action to the logon window, and the designer part targets it at the standard
 * logon parameters. When executed, the action passes a fixed Amazon Cognito hosted sign-up address
 * to Process.Start, which opens it outside the application. The lifecycle overrides only call
 * their base methods.
 */
using System.Diagnostics;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Actions;

namespace RENTEVEL.Module.Controllers
{
    public partial class LogonWindowViewController : ViewController
    {
        public LogonWindowViewController()
        {
            InitializeComponent();
        }
        protected override void OnActivated()
        {
            base.OnActivated();
            
        }
        protected override void OnViewControlsCreated()
        {
            base.OnViewControlsCreated();
        }
        protected override void OnDeactivated()
        {
            base.OnDeactivated();
        }

        private void dangKyAction_Execute(object sender, SimpleActionExecuteEventArgs e)
        {
            // The address is a constant, so nothing entered on the logon form is passed along.
            Process.Start("https://rentevel.auth.ap-southeast-1.amazoncognito.com/signup?client_id=YOUR_COGNITO_CLIENT_ID&response_type=code&scope=phone+email+openid+aws.cognito.signin.user.admin+profile&redirect_uri=https://signup-redirect.example/");
        }
    }
}
