/*
 * Handles a login post: the userid and password are passed through InputText, the password is
 * hashed with SHA1, and AccountBLL.CheckLogin checks them against the posted ayid and role. On
 * success, the filled AccountInfo is stored in session under "AccountInfo", which UploadFile and
 * the report pages read back. The numeric result code is written as plain text.
 */
using System;
using System.Web;
using System.Web.SessionState;
using Entity;
using BLL;
using ExameAnalysis.WebUtility;

namespace ExameAnalysis.Pages.HttpHandler
{
	/// <summary>
	/// Login 的摘要说明
	/// </summary>
	public class Login : IHttpHandler, IRequiresSessionState
	{
		public void ProcessRequest(HttpContext context)
		{
			context.Response.ContentType = "text/plain";
			string userid = context.Request.Form["userid"];
			string password = context.Request.Form["password"];
			
			userid = WebUtility.WebUtility.InputText(userid, userid.Length);
			password = WebUtility.WebUtility.InputText(password, password.Length);
            // CheckLogin receives the SHA1 digest of the filtered password, not the plain text.
            password = Common.Encrypt.EncryptStringHelper.EncryptStringBySHA1(password);
			AccountInfo Account = new AccountInfo();

			Guid ayid;
			RoleTypeEnum role;
			int result = 0;	
			try
			{
                ayid = Guid.Parse(context.Request.Form["ayid"]);
                role = (RoleTypeEnum)int.Parse(context.Request.Form["role"]);
                string roleName = Common.EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(role)[0].Desc;
                // Session is set only when CheckLogin returns true, but the result code is written
                // either way.
                if (AccountBLL.Instance.CheckLogin(ayid, ref Account, role, userid, password, out result))
				context.Session["AccountInfo"]=Account;
                System.Threading.Thread.Sleep(500);//延迟0.5秒，允许对话框等待，体验好
				context.Response.Write(Convert.ToString(result));
			}
			catch (System.Exception)
			{
				throw;
			}			
		}
		public bool IsReusable
		{
			get
			{
				return false;
			}
		}
	}
}
