/*
 * Shows a QR-code image file with a tip, and closes itself when that file disappears or after
 * about 300 seconds. The constructor that takes a path loads the image into picBox, then starts a
 * one-second WinForms timer. Each tick checks whether the file still exists. The DialogResult the
 * tick sets tells a ShowDialog caller whether the image was shown and then removed (OK) or not
 * (Cancel).
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace USBListener
{
    public partial class ImageForm : Form
    {
        public ImageForm()
        {
            InitializeComponent();
            this.TopMost = true;
        }

        string _tip = "";
        string _imagePath = "";
        private int _timeCount = 0;
        private System.Windows.Forms.Timer _timer;

        public ImageForm(string imagePath, string tip)
        {
            InitializeComponent();
            _tip = tip;
            _imagePath = imagePath;
            this.TopMost = true;
            ShowTipAndImage();
            InitTimer();
        }

        private void InitTimer()
        {
            if (_timer == null)
            {
                _timer = new System.Windows.Forms.Timer();
                _timer.Interval = 1000;
                _timer.Tick += Timer_Tick;
                _timer.Start();
                // Ties the timer's disposal to the form, so it stops firing once the form is
                // disposed.
                this.Disposed += (s, e) => _timer.Dispose();
            }
        }

         private void Timer_Tick(object sender, EventArgs e)
        {
            _timeCount++;
            // With a 1000 ms interval the count passes 300 on the 301st tick, roughly five minutes
            // after the timer starts.
            if (!System.IO.File.Exists(_imagePath) || _timeCount > 300)
            {
                _timer.Stop();
                // 显示过的二维码图片被删除才是扫码成功；超时或图片未能显示不算
                this.DialogResult = picBox.Image != null && !System.IO.File.Exists(_imagePath) ? System.Windows.Forms.DialogResult.OK : System.Windows.Forms.DialogResult.Cancel;
                Close(); // 关闭窗体
                this.Dispose(); // 释放窗体资源
            }
        }

        /// <summary>
        /// Only updates the fields: the shown image and tip are not reloaded, although the timer
        /// will watch the new path from its next tick.
        /// </summary>
        public void ResetInfo(string imagePath, string tip)
        {
            _tip = tip;
            _imagePath = imagePath;
        }

        private void ShowTipAndImage()
        {
            try
            {
                if (!System.IO.File.Exists(_imagePath))
                {
                    MessageBox.Show(@"二维码图片不存在");
                    return;
                }
                var imageByte = System.IO.File.ReadAllBytes(_imagePath);
                // Loading from an in-memory byte copy leaves the file unlocked, so another process
                // can delete it, and the timer reports that deletion as OK.
                picBox.Image = Image.FromStream(new System.IO.MemoryStream(imageByte));
                txtTip.Text = _tip;
            }
            catch
            {
                MessageBox.Show(@"二维码图片无法读取");
            }
        }

        private void ImageForm_FormClosed(object sender, FormClosedEventArgs e)
        {
        }


        private void ImageForm_Load(object sender, EventArgs e)
        {
            this.Visible = true;
            this.TopMost = true;
        }
    }
}
