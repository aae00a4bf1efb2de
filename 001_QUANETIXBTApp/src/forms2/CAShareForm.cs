/*
 * Runs one signing round. The click prepares a watermarked copy in a fresh folder and starts the
 * client on a background task. A 500 ms timer then waits until that task faults or the sealed file
 * appears, and copies the result over the project's bid PDF. The timer is started only after
 * _sending and _sealedFile are set, because each tick reads both.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using QUANETIX.BT.App.forms.cashare;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms2
{
    /// <summary>
    /// The wizard's last step for the sign-in CA互认 (EC_exe). 签章 copies the bid PDF (the merged one
    /// when a bill or project-manager information goes with it) into a folder of its own with the
    /// project's name as watermark, hands it to the local CAShare client (forms/cashare, on a
    /// worker thread: it retries 10 s for the client to answer) and watches that folder for the sealed
    /// file the client writes; the sealed file becomes the project's bid PDF (TbFileName). The
    /// backup timer is paused meanwhile.
    /// </summary>
    public class CAShareForm : UIPage
    {
        private readonly ConfData _confData;
        private readonly MainFrm _mainFrm;
        private readonly UIButton btnSign;
        private readonly Label lblTip;
        private readonly Timer timerSealed = new Timer { Interval = 500 };
        /// <summary>
        /// The running call to CAShareDetectInstallTool.Start; a fault in it ends the wait.
        /// </summary>
        private Task _sending;
        private string _sealedFile;

        public CAShareForm(ConfData confData, MainFrm mainFrm)
        {
            _confData = confData;
            _mainFrm = mainFrm;
            BackColor = Color.White;
            btnSign = new UIButton { Text = "签章", Location = new Point(40, 30), Size = new Size(120, 35), Cursor = Cursors.Hand, Font = new Font("微软雅黑", 11F) };
            btnSign.Click += btnSign_Click;
            lblTip = new Label { Location = new Point(40, 85), AutoSize = true, Font = new Font("微软雅黑", 11F), Text = "点击签章，在CA互认客户端中为投标文件签章" };
            timerSealed.Tick += timerSealed_Tick;
            Controls.Add(btnSign);
            Controls.Add(lblTip);
        }

        private void btnSign_Click(object sender, EventArgs e)
        {
            try
            {
                // The merged PDF is used whenever a bill or project-manager information exists;
                // otherwise the raw one is used.
                string token = GlobalHelper.IsExistBill || GlobalHelper.IsExistPMInfo ? "投标文件PDF_merge" : "投标文件PDF_raw";
                string pdf = _confData.Configuration?.Attachments?.AttachmentList.Find(a => a.Token == token)?.Value;
                // Both a missing attachment entry and a file absent from the project folder end up
                // here.
                if (string.IsNullOrWhiteSpace(pdf) || !File.Exists(Path.Combine(_confData.FilePath, pdf)))
                    throw new Exception("投标文件不存在！");
                // Each click gets a new GUID folder, so the File.Copy without overwrite cannot
                // collide with an earlier round.
                string folder = Path.Combine(PathHelper.AppTemporaryDir, Guid.NewGuid() + "_CAShare"), awaiting = Path.Combine(folder, "awaiting.pdf");
                FileHelper.CreateDir(folder);
                File.Copy(Path.Combine(_confData.FilePath, pdf), awaiting);
                // Only the copy gets the watermark; the project's own PDF is left unchanged.
                var waterMark = PDFHelperByITextSharp.SetWaterMark(awaiting, GlobalHelper.GetZbValueByToken("ZB_PRJ_XMMC"));
                if (!waterMark.Item1)
                    throw new Exception(waterMark.Item2);
                var document = new Document
                {
                    awaitingSignatureFilePath = awaiting,
                    awaitingSignatureFileName = Path.GetFileName(awaiting),
                    awaitingSignatureFileType = "pdf",
                    signatureFileSavePath = folder,
                    signatureFileName = GlobalHelper.TbFileName
                };
                string message = ClientParameterGeneration.CAShareSignatureClientParameter(document, string.Empty);
                // The file to wait for is the one the document tells the client to save:
                // TbFileName in the same folder.
                _sealedFile = Path.Combine(folder, GlobalHelper.TbFileName);
                _sending = Task.Run(() => CAShareDetectInstallTool.Start(message));
                // Stays disabled until the round ends, so a second click cannot start another
                // round.
                btnSign.Enabled = false;
                _mainFrm?.timerBackup?.Stop();
                lblTip.Text = "请在CA互认客户端中完成签章...";
                timerSealed.Start();
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        private void timerSealed_Tick(object sender, EventArgs e)
        {
            // Keeps waiting while the task has not faulted and no sealed file exists. A task that
            // completes without writing the file also keeps the timer waiting.
            if (!_sending.IsFaulted && !File.Exists(_sealedFile))
                return;
            // The timer, button and backup timer are restored before the copy, so they also come
            // back when the copy fails.
            timerSealed.Stop();
            btnSign.Enabled = true;
            _mainFrm?.timerBackup?.Start();
            try
            {
                // Rethrows the inner exception, so the message shown is the client's own and not
                // the AggregateException wrapper's.
                if (_sending.IsFaulted)
                    throw _sending.Exception.InnerException;
                // Overwrites the existing bid PDF in the project folder.
                File.Copy(_sealedFile, Path.Combine(_confData.FilePath, GlobalHelper.TbFileName), true);
                lblTip.Text = "签章完成：" + GlobalHelper.TbFileName;
                UIMessageDialog.ShowInfoDialog(this, "签章完成！", Style);
            }
            catch (Exception ex)
            {
                Fail(ex);
            }
        }

        private void Fail(Exception ex)
        {
            // The page and the dialog show only the message; the log keeps the full exception text
            // with its stack trace.
            lblTip.Text = ex.Message;
            UIMessageDialog.ShowErrorDialog(this, ex.Message, UIStyle.Red);
            LogManager.Instance.Error("CAShareForm", ex.ToString());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timerSealed.Dispose();
            base.Dispose(disposing);
        }
    }
}
