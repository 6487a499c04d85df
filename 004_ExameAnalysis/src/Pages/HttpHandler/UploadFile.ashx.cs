/*
 * Receives one uploaded file for an exam subject and saves it under a tick-based name in the
 * folder named by the FilePath setting. It records the file's virtual path on an ExamsubInfo
 * through ExamsubBLL and deletes the file that the update hands back as replaced. The outcome is
 * not written to the response. Instead it goes into HttpRuntime.Cache under "{cacheid}-state" as a
 * bracketed state and message string. The three helper checks compare the extension with the
 * FileType or PictureType settings and the size with FileSizeLimit.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Configuration;
using System.IO;
using System.Threading;
using Entity;
using BLL;

namespace ExameAnalysis.Pages.HttpHandler
{
	/// <summary>
	/// UploadFile 的摘要说明
	/// </summary>
	public class UploadFile : IHttpHandler, IRequiresSessionState
	{
		public void ProcessRequest(HttpContext context)
		{
            AccountInfo Account = (AccountInfo)context.Session["AccountInfo"];
            if (Account == null && !context.Request.Url.AbsolutePath.EndsWith("/Login.aspx"))
            {
                // The exception's Data["msg"] carries a message that includes Session.Timeout in
                // minutes. It is thrown before the try, so no cache state is written for this
                // case.
                throw new SystemException("Session已过期，请重新登录!") { Data = { { "msg", "您在" + context.Session.Timeout + "分钟内未使用过系统，为了安全,请重新登录!" } } };
            }

			context.Response.ContentType = "text/html";
			// cacheid is read outside the try so the catch can still key its error state by it.
			string cacheId = context.Request.Form["cacheid"];
			
			try
			{
				HttpFileCollection uploadFiles = context.Request.Files;
				string attachId = context.Request.Form["attachid"];
                Thread.Sleep(1000);
                if (uploadFiles.Count > 0)
                {
                    // attachid both picks which posted file to save and, below, which column
                    // receives the path: 0 is the exam paper, 1 the two-way table, 2 other files.
                    // A value that fails to parse or is out of range ends in the catch.
                    HttpPostedFile file = uploadFiles[int.Parse(attachId)];
                    string virtualDir = ConfigurationManager.AppSettings["FilePath"];
                    if (file.ContentLength > 0)
                    {
                        // A file passes if its extension is found in either the document list or
                        // the picture list.
                        if (IsAllowableFileType(file) || IsAllowablePictureType(file))
                        {
                            if (!Directory.Exists(context.Server.MapPath(virtualDir)))
                            {
                                Directory.CreateDirectory(context.Server.MapPath(virtualDir));
                            }
                            if (IsAllowableFileSize(file))
                            {
                                //上传文件路径：根据上传时间的时间戳来标识唯一文件名。
                                string directory = context.Server.MapPath(virtualDir);
                                string OldFileName = file.FileName;
                                // The extension is taken from the last dot. For example, if Ticks
                                // were 12345, "paper.docx" would be saved as "12345.docx".
                                string NewFileName = DateTime.Now.Ticks.ToString() + OldFileName.Substring(OldFileName.LastIndexOf("."));
                                //保存到指定路径
                                file.SaveAs(directory + "\\" + NewFileName);

                                //上传文件的信息保存至数据库
                                Guid exid, subid;
                                // The file is already on disk here. If exid or subid does not
                                // parse, nothing is recorded and no cache state is set.
                                if (Guid.TryParse(context.Request.Form["exid"], out exid) && Guid.TryParse(context.Request.Form["subid"], out subid))
                                {
                                    ExamsubInfo examsubInfo = new ExamsubInfo();
                                    examsubInfo.Examinfo.Exid = exid;
                                    examsubInfo.Subinfo.Subid = subid;
                                    // An AddOrUpdate call may fill deletedfile through ref. A
                                    // non-blank value is mapped to a disk path and deleted below.
                                    string deletedfile = "";
                                    // Any other attachid leaves the record untouched, yet the
                                    // state below still reports done.
                                    if (attachId == "0")
                                    {
                                        // The stored path is virtualDir plus "/" plus the new
                                        // name, the same form that MapPath turns back into a disk
                                        // path when deleting.
                                        examsubInfo.Exampaper = virtualDir + @"/" + NewFileName;
                                        ExamsubBLL.Instance.AddOrUpdateExampaper(examsubInfo, ref deletedfile);
                                    }
                                    else if (attachId == "1")
                                    {
                                        examsubInfo.Twowaytable = virtualDir + @"/" + NewFileName;
                                        ExamsubBLL.Instance.AddOrUpdateTwowaytable(examsubInfo, ref deletedfile);
                                    }
                                    else if (attachId == "2")
                                    {
                                        examsubInfo.Otherfiles = virtualDir + @"/" + NewFileName;
                                        ExamsubBLL.Instance.AddOrUpdateOtherfiles(examsubInfo, ref deletedfile);
                                    }

                                    //删除被替换的过期文件
                                    if (!string.IsNullOrWhiteSpace(deletedfile))
                                    {
                                        File.Delete(context.Server.MapPath(deletedfile));
                                    }
                                    //注意文件名的单引号
                                    HttpRuntime.Cache[cacheId + "-state"] = "['done', '上传成功']";
                                }
                            }
                            else
                            {
                                HttpRuntime.Cache[cacheId + "-state"] = "['error', '文件的大小超出了系统限制']";
                            }
                        }
                        else
                        {
                            HttpRuntime.Cache[cacheId + "-state"] = "['error', '不允许上传此种类型的文件']";
                        }
                    }
                    else
                    {
                        HttpRuntime.Cache[cacheId + "-state"] = "['error', '上传文件不能为空']";
                    }
                }
			}
			catch (System.Exception)
			{
                // Parse, save, database and delete errors all end here and are reported as one
                // generic failure state.
                HttpRuntime.Cache[cacheId + "-state"] = "['error', '上传失败']";
			}
		}
        /// <summary>
        /// 检查上传文件类型
        /// </summary>
        /// <param name="file"></param>
        protected bool IsAllowableFileType(HttpPostedFile file)
        {
            string strType = ConfigurationManager.AppSettings["FileType"];
            // The match is a plain substring search in the setting: with ".docx,.xls", both ".doc"
            // and ".xls" are found. Only the extension is lowercased, not the setting.
            if (strType.IndexOf(Path.GetExtension(file.FileName).ToLower()) != -1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 检查上传图片类型
        /// </summary>
        protected bool IsAllowablePictureType(HttpPostedFile file)
        {
            // Same substring test as IsAllowableFileType, against the PictureType setting.
            string strType = ConfigurationManager.AppSettings["PictureType"];
            if (strType.IndexOf(Path.GetExtension(file.FileName).ToLower()) != -1)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 检查上传文件大小
        /// </summary>
        private bool IsAllowableFileSize(HttpPostedFile file)
        {
            // FileSizeLimit is in kilobytes: a setting of 2048 gives 2,097,152 bytes, and the file
            // must be strictly smaller than that.
            double allowableSize = Convert.ToInt32(ConfigurationManager.AppSettings["FileSizeLimit"]) * 1024;            
            if (allowableSize > file.ContentLength)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
		/// <summary>
		/// A new handler instance serves each request.
		/// </summary>
		public bool IsReusable
		{
			get
			{
				return false;
			}
		}
	}
}
