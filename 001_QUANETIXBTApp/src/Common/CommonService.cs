using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.Common
{
    public static class CommonService
    {
        /// <summary>
        /// The last step of the signing forms: packs the unencrypted bid (the pieces and TbFile.xml
        /// that EncryptFiles lists) into plainFilePath, copies the encrypted one into the project's
        /// folder, and saves both where the user chooses (the encrypted one under the name chosen,
        /// the other beside it); the form's DialogResult is then OK. Both packages are the caller's
        /// temp files, done with when this returns.
        /// </summary>
        public static void SaveTbFile(UIForm form, AuthTpyeEnum authType, ConfData confData, string bdh, string encryptFileName, string encryptFilePath, string plainFileName, string plainFilePath, Tuple<bool, List<string>> encryptResult)
        {
            WaitHelper.Close();
            if (!SevZipHelper.Zip7zFiles(encryptResult.Item2, plainFilePath))
                throw new Exception("未加密投标文件生成失败！");
            File.Copy(encryptFilePath, Path.Combine(confData.FilePath, encryptFileName), true);
            using (var dialog = new SaveFileDialog { Title = "保存投标文件", FileName = encryptFileName, Filter = "已加密投标文件|*.JMTBWJ" })
            {
                if (dialog.ShowDialog(form) != DialogResult.OK)
                    return;
                File.Copy(encryptFilePath, dialog.FileName, true);
                File.Copy(plainFilePath, Path.Combine(Path.GetDirectoryName(dialog.FileName), plainFileName), true);
                LogManager.Instance.Info("投标文件已保存", EnumUtil.GetDescription(GlobalHelper.AuthTpye, true), bdh, dialog.FileName);
            }
            form.DialogResult = DialogResult.OK;
        }
    }
}
