/*
 * Signs in from a dialog. OnLogin checks that both fields are filled, disables input, writes the
 * credentials to Program.Settings and calls Program.Api.LoginAsync; the callback is moved to the
 * UI thread and handled in OnLoggedIn. Success sets DialogResult to OK, a URL answer opens the
 * browser and cancels, and any other error is shown with input enabled again. The Login button has
 * no DialogResult, so neither a click nor Enter closes the form by itself. The login box is filled
 * from Settings.ApiLogin, and on show focus goes to the password when a login is already there.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using MetroFramework.Forms;
using EvlaLia.Windows.Common;

namespace EvlaLia.Windows.Forms.Onboarding
{
    /// <summary>
    /// Signs in to the server. The login and password are stored in the settings first and then
    /// sent from there, the same way the silent start-up sign-in sends them. OK closes the form
    /// only after the server accepts them.
    /// </summary>
    public class LoginForm : MetroForm
    {
        private readonly Label loginLabel;
        private readonly TextBox loginTextBox;
        private readonly Label passwordLabel;
        private readonly TextBox passwordTextBox;
        private readonly Label errorLabel;
        private readonly LinkLabel signUpLabel;
        private readonly LinkLabel resetPasswordLabel;
        private readonly Button okButton;
        private readonly Button cancelButton;

        public LoginForm()
        {
            loginLabel = new Label { Location = new Point(20, 64), Size = new Size(360, 20), Text = "Email" };
            loginTextBox = new TextBox { Location = new Point(20, 86), Size = new Size(360, 23) };
            passwordLabel = new Label { Location = new Point(20, 118), Size = new Size(360, 20), Text = "Password" };
            passwordTextBox = new TextBox { Location = new Point(20, 140), Size = new Size(360, 23), UseSystemPasswordChar = true };
            errorLabel = new Label { Location = new Point(20, 170), Size = new Size(360, 36), ForeColor = Color.OrangeRed };
            signUpLabel = new LinkLabel { Location = new Point(20, 212), Size = new Size(170, 20), Text = "Sign up" };
            // Mono's LinkLabel moves right-aligned text right once more and cuts it off.
            resetPasswordLabel = new LinkLabel { Location = new Point(200, 212), Size = new Size(180, 20), Text = "Forgot password?", TextAlign = Win.IsMono ? ContentAlignment.TopLeft : ContentAlignment.TopRight };
            okButton = new Button { Location = new Point(174, 246), Size = new Size(100, 28), Text = "Login", Tag = "Button.Login", FlatStyle = FlatStyle.Flat };
            cancelButton = new Button { Location = new Point(280, 246), Size = new Size(100, 28), Text = "Cancel", Tag = "Button.Cancel", DialogResult = DialogResult.Cancel, FlatStyle = FlatStyle.Flat };

            okButton.Click += OnLogin;
            signUpLabel.LinkClicked += (sender, args) => Win.OpenBrowser(Program.Settings.Help.SignUpUrl);
            // The reset URL is built from the trimmed text of the login box at the moment of the
            // click.
            resetPasswordLabel.LinkClicked += (sender, args) => Win.OpenBrowser(Program.Settings.Help.ResetPasswordUrl(loginTextBox.Text.Trim()));

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;
            ClientSize = new Size(400, 294);
            Controls.AddRange(new Control[] { loginLabel, loginTextBox, passwordLabel, passwordTextBox, errorLabel, signUpLabel, resetPasswordLabel, okButton, cancelButton });
            AcceptButton = okButton;
            CancelButton = cancelButton;
            Padding = new Padding(20, 60, 20, 20);
            ShadowType = MetroFormShadowType.None;
            Resizable = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Login";
            Shown += (sender, args) =>
            {
                if (loginTextBox.Text.HasValue())
                    passwordTextBox.Focus();
                else
                    loginTextBox.Focus();
            };

            if (!Program.IsRunning)
                return;

            // Each English text is used as its own translation key, so the labels are translated
            // before Extentions.Translate handles the rest of the form.
            Text = "Login to {0}".Translate().R(Settings.Product.Name);
            loginLabel.Text = loginLabel.Text.Translate();
            passwordLabel.Text = passwordLabel.Text.Translate();
            signUpLabel.Text = signUpLabel.Text.Translate();
            resetPasswordLabel.Text = resetPasswordLabel.Text.Translate();
            Extentions.Translate(this);

            // Set after translation; a null stored login gives an empty box, and the Shown handler
            // then focuses the login box.
            loginTextBox.Text = Program.Settings.ApiLogin ?? "";
        }

        private void OnLogin(object sender, EventArgs e)
        {
            // Only the login is trimmed; the password is sent exactly as typed, spaces included.
            var login = loginTextBox.Text.Trim();
            var password = passwordTextBox.Text;
            if (!login.HasValue() || !password.HasValue())
            {
                errorLabel.Text = "Enter your email and password".Translate();
                return;
            }

            errorLabel.Text = "";
            // Disabling the fields and the Login button keeps a second click or Enter from
            // starting another request while one is pending.
            SetBusy(true);

            // The new login stays in the settings even if the server rejects it; only the password
            // is cleared on failure.
            Program.Settings.ApiLogin = login;
            Program.Settings.ApiPassword = password;
            Program.Api.LoginAsync(Program.Settings.ApiLogin, Program.Settings.ApiPassword, error =>
            {
                // The answer may come from a worker thread; the form is changed on its own.
                if (IsDisposed)
                    return;
                // When the callback already runs on the UI thread, the result is handled at once.
                if (InvokeRequired)
                    BeginInvoke(new Action(() => OnLoggedIn(error)));
                else
                    OnLoggedIn(error);
            });
        }

        private void OnLoggedIn(string error)
        {
            // Checked again because the form can be closed, for example by Cancel, between
            // BeginInvoke and this call.
            if (IsDisposed)
                return;

            if (!error.HasValue())
            {
                // Setting DialogResult on a modal form closes it; the login and password stay in
                // the settings.
                DialogResult = DialogResult.OK;
                return;
            }

            // A rejected password is not kept, so the next start asks again instead of failing
            // silently.
            Program.Settings.ApiPassword = null;

            // As with the silent sign-in, an answer that is a URL is a page to open; the start-up
            // then ends as after Cancel.
            if (error.IsUrl())
            {
                Win.OpenBrowser(error);
                DialogResult = DialogResult.Cancel;
                return;
            }

            // The server's message is shown as received, while the empty-field message is
            // translated.
            errorLabel.Text = error;
            SetBusy(false);
            // Focus and selection return to the password so it can be retyped at once.
            passwordTextBox.Focus();
            passwordTextBox.SelectAll();
        }

        /// <summary>
        /// Cancel and the links stay enabled while busy, so the dialog can still be left during a
        /// pending request.
        /// </summary>
        private void SetBusy(bool busy)
        {
            loginTextBox.Enabled = !busy;
            passwordTextBox.Enabled = !busy;
            okButton.Enabled = !busy;
            Cursor = busy ? Cursors.WaitCursor : Cursors.Default;
        }
    }
}
