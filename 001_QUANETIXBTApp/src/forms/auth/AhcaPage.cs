using System;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms.auth
{
    /// <summary>
    /// The CA key page of AuthFrm: the key's PIN and a login button. The login (or Enter in the
    /// PIN box) hands the PIN on through ChildValueEvent; the key itself is opened by the caller.
    /// </summary>
    public class AhcaPage : UIPage
    {
        public delegate void ChildValueHandler(bool isOK, object value);

        public event ChildValueHandler ChildValueEvent;

        private readonly UITextBox txtPin;
        private readonly UIButton btnLogin;

        public AhcaPage(Form owner)
        {
            BackColor = Color.White;
            var label = new UILabel { Text = "CA口令：", Location = new Point(40, 30), Size = new Size(90, 32), TextAlign = ContentAlignment.MiddleRight };
            txtPin = new UITextBox { Location = new Point(135, 30), Size = new Size(220, 32), PasswordChar = '*', Watermark = "请输入CA口令" };
            btnLogin = new UIButton { Text = "登录", Location = new Point(135, 85), Size = new Size(120, 35), Cursor = Cursors.Hand };
            txtPin.KeyPress += (sender, e) =>
            {
                if (e.KeyChar == (char)Keys.Enter)
                    Login();
            };
            btnLogin.Click += (sender, e) => Login();
            Controls.AddRange(new Control[] { label, txtPin, btnLogin });
        }

        private void Login()
        {
            if (string.IsNullOrWhiteSpace(txtPin.Text))
            {
                UIMessageTip.ShowError("请输入CA口令!");
                txtPin.Focus();
                return;
            }
            ChildValueEvent?.Invoke(true, txtPin.Text);
        }
    }
}
