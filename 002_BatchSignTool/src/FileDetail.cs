/*
 * Gathers per-file facts for a batch of PDF files and keeps the program's shared settings in
 * static fields. Building a FileDetail reads the file's size and access time, then opens the PDF
 * with iTextSharp to get the page count and the first page's visible size as a "WidthxHeight"
 * string. The static size lookup answers page one from the cached strings in ParamInfo and other
 * pages by reopening the file. Failures are swallowed, leaving empty or null results.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.IO;
using System.Xml;

namespace BatchSignTool
{
    /// <summary>
    /// PDF文件详细内容
    /// </summary>
    public class FileDetail
    {
        /// <summary>
        /// 文件路径，文件名。
        /// </summary>
        public string filePath;
        /// <summary>
        /// 文件页数
        /// </summary>
        public int filePage;
        /// <summary>
        /// 文件大小,单位(kb) 
        /// </summary>
        public int fileSize;

        /// <summary>
        /// 文件的时间 日期
        /// </summary>
        public string fileTime;
        /// <summary>
        /// Width, "x", height of the first page, for example "612x792"; stays null if the PDF could
        /// not be read.
        /// </summary>
        public string pageSize;

        public FileDetail(string _filePath)
        {
            this.filePath = _filePath;
            FileInfo fi = new FileInfo(filePath);
            this.fileTime = fi.LastAccessTime.ToString("yyyy-MM-dd HH:mm");
            // Integer division truncates, so a 1500-byte file gives 1 and any file under 1024
            // bytes gives 0.
            this.fileSize  =(int)(fi.Length / 1024);
            this.GetFilePageSize();
        }

        /// <summary>
        /// 获取文件中第一页的页面大小
        /// </summary>
        private void GetFilePageSize()
        {
            // Any failure while reading is caught and ignored, leaving filePage at 0 and pageSize
            // null; the finally block closes the reader if it is still open.
            PdfReader reader = null;
            try
            {
                reader = new PdfReader(this.filePath);
                this.filePage = reader.NumberOfPages;

                Rectangle psize = reader.GetPageSizeWithRotation(1);//获取页面大小

                // When page one has a crop box, its size replaces the page size so the result
                // matches the visible area.
                Rectangle rect = reader.GetBoxSize(1, "crop");//获取页面的可显示区域，类似于PDF裁切区
                if (rect != null)
                {
                    int rotation = psize.Rotation;
                    // The crop box is unrotated, so it is turned once per 90 degrees of page
                    // rotation: with rotation 90 a 612x792 box becomes 792x612.
                    for (; rotation > 0; rotation -= 90)
                    {
                        rect = rect.Rotate();
                    }
                    psize = rect;
                }

                StringBuilder sb = new StringBuilder();
                sb.Append(psize.Width);
                sb.Append("x");
                sb.Append(psize.Height);

                this.pageSize = sb.ToString();
                // Nulling the reader after closing keeps the finally block from closing it a
                // second time.
                reader.Close();
                reader = null;
            }
            catch { }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// 获取文件中某页的大小
        /// </summary>
        /// <param name="file"></param>
        /// <param name="atPage"></param>
        /// <returns>0位宽度，1位高度</returns>
        public static float[] GetFilePageSize(string file, int atPage)
        {
            PdfReader reader = null;
            try
            {
                
                float[] psize = new float[2];//宽度、高度

                // Page one is answered without opening the file, from the size string cached in
                // ParamInfo.PageSizeList.
                if (atPage == 1)
                {
                    List<string> filePaths = ParamInfo.FileList;
                    int index = 0;
                    // The loop does not stop at a match, so the last equal path wins; a path not
                    // in the list leaves index at 0 and reads the first file's size.
                    for (int i = 0; i < filePaths.Count; i++)
                    {					

                        if (file.Equals(filePaths[i]))
                            index = i;
                    }

                    // Assumes PageSizeList is parallel to FileList; a shorter list throws here and
                    // the method returns null.
                    string sPageSize = ParamInfo.PageSizeList[index];

                    string[] pageSizes = sPageSize.Split('x');
                    float tempW;
                    float tempH;

                    // A part that fails to parse leaves 0, so "612x" yields width 612 and height
                    // 0; a string with no "x" throws on pageSizes[1] and gives null.
                    float.TryParse(pageSizes[0], out tempW);
                    float.TryParse(pageSizes[1], out tempH);

                    psize[0] = tempW;
                    psize[1] = tempH;
                }
                else
                {


                    reader = new PdfReader(file);
                    int totalPage = reader.NumberOfPages;
                    // Requests past the end fall back to the last page, so page 9 of a 5-page file
                    // reads page 5.
                    atPage = atPage > totalPage ? totalPage : atPage;//在总页数和页数选择中取最小值，限制页数范围

                    // Unlike the page-one path, this size ignores page rotation and the crop box.
                    Rectangle size = reader.GetPageSize(atPage);

                    psize[0] = size.Width;
                    psize[1] = size.Height;

                }

                return psize;
            }
            catch
            {
                return null;
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                    reader = null;
                }
            }
        }

        /// <summary>
        /// 从配置中获取TrustReader标题栏
        /// </summary>
        /// <returns></returns>
        public static string GetAppTitle()
        {
            try
            {
                string sPath = @"C:\Program Files (x86)\TrustReader\apppref.config";

                byte[] byteArray = File.ReadAllBytes(sPath);
                MemoryStream stream = new MemoryStream(byteArray);

                XmlDocument xDoc = new XmlDocument();
                xDoc.Load(stream);

                // Picks the first Title element at any depth; a missing file or malformed XML
                // gives an empty title.
                XmlNode xNode = xDoc.SelectSingleNode("//Title");

                return xNode == null ? "" : xNode.InnerText;
            }
            catch
            {
                return "";
            }
            
        }
        
    }




    public static class ParamInfo
    {
        public static EStamper.Token.OBVAVANStamp selectStamp;

        /// <summary>
        /// 文件路径
        /// </summary>
        public static string FilePath;

        /// <summary>
        /// 目标文件路径 ，自动保存的时候用的到
        /// </summary>
        public static List<string> FileList = new List<string>();
        /// <summary>
        /// Holds the size string for each FileList entry at the same index.
        /// </summary>
        public static List<string> PageSizeList = new List<string>();
        public static string OutPutPath = "";


        /// <summary> 最初的签章
        /// </summary>
        public static List<EStamper.Token.OBVAVANStamp> ListStamp = new List<EStamper.Token.OBVAVANStamp>();

        /// <summary>
        /// 宽度的比例
        /// </summary>
        public static float percentX;

        /// <summary>
        /// 高度的比例
        /// </summary>
        public static float percentY;

        /// <summary>
        /// PDF放大
        /// </summary>
        private static float _zoom = 0.5f;//缩小PDF
        public static float Zoom
        {
            get { return _zoom; }
            set
            {
                _zoom = value;

                // Clamps the zoom to 0.25 through 3, so setting 5 stores 3 and setting 0.1 stores
                // 0.25.
                _zoom = _zoom > 3f ? 3f : _zoom;
                _zoom = _zoom < 0.25f ? 0.25f : _zoom;
            }
        }

        /// <summary>
        /// Returns the folder of FilePath, or an empty string when FilePath is null, empty or
        /// cannot be parsed.
        /// </summary>
        public static string GetFloderPath()
        {
            try
            {
                if (String.IsNullOrEmpty(FilePath))
                {
                    return "";
                }
                else
                {
                    return Path.GetDirectoryName(FilePath);

                }
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 分辨率
        /// </summary>
        public static float DPI = 72f;

        /// <summary>
        /// 当前显示页面
        /// </summary>
        public static int AtPage = 0;//0表示首页，加载
        public static int PageCount = 1;
        public static string PIN = "";
        public static int X = 0;
        public static int Y = 0;
    }

}
