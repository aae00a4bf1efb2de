using System;
using System.Configuration;
using System.Drawing;
using System.IO;

namespace QUANETIX.BT.Common
{
    public static class Util
    {
        /// <summary>The setting under key in the program's App.config (null when it has none).</summary>
        public static string GetAppSettingsValueByKey(string key)
        {
            return ConfigurationManager.OpenExeConfiguration(typeof(Util).Assembly.Location).AppSettings.Settings[key]?.Value;
        }

        /// <summary>The image in a data URI ("data:image/png;base64,...").</summary>
        public static Image SaveDataUriAsImageFile(string dataUri)
        {
            byte[] bytes = Convert.FromBase64String(dataUri.Substring(dataUri.IndexOf(',') + 1));
            using (var stream = new MemoryStream(bytes))
            using (var image = Image.FromStream(stream))
                return new Bitmap(image);
        }
    }
}
