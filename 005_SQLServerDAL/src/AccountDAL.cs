/*
 * Checks login credentials against SQL Server tables with one query per role type, and fills the
 * caller's AccountInfo with user details, role name and type. For the grade, grade-subject,
 * head-teacher and normal-teacher roles it also adds a permission list of grades, classes and
 * subjects for the given ayid. CheckLogin picks the role-specific check, which runs a
 * parameterized query through SQLHelper and reads rows with a SqlDataReader that is closed in
 * finally. A locked user gets accountInfo set to null, and a successful login stamps the last
 * login time. Results come back as a bool plus an errorcode, with exceptions caught rather than
 * thrown; ChangePassword confirms the old password with a count query before updating.
 */
using System;
using System.Linq;
using IDAL;
using Entity;
using DBUtility;
using System.Data.SqlClient;
using System.Data;
using Common;

namespace SQLServerDAL
{
    /// <summary>
    /// Holds no fields, so every call builds its own SQL text, parameters and reader, and calls
    /// share no state apart from the caller's AccountInfo.
    /// </summary>
    public class AccountDAL : IAccountDAL
    {
        #region CheckLogin + bool CheckLogin(Guid ayid, ref AccountInfo accountInfo, RoleTypeEnum roleType, string userid, string password, out int errorcode)
        /// <summary>
        /// 验证当前登录用户是否有权限
        /// </summary>
        /// <param name="ayid">学年学期编号</param>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="roleType">角色类型</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        public bool CheckLogin(Guid ayid, ref AccountInfo accountInfo, RoleTypeEnum roleType, string userid, string password, out int errorcode)
        {
            // Each role check fills accountInfo through the same ref, so a check that sets it to
            // null hands null back to the caller of CheckLogin.
            switch (roleType)
            { 
                case RoleTypeEnum.SchoolMaster:
                    // Every role check returns true with errorcode 0 on success; whether 1 or 2
                    // means an exception differs between checks, so callers must not rely on a
                    // single meaning for those codes.
                    return CheckSchoolMasterLogin(ayid, ref accountInfo, userid, password, out errorcode);
                case RoleTypeEnum.ExaminationMaster:
                    return CheckExaminationMasterLogin(ayid, ref accountInfo, userid, password, out errorcode);
                case RoleTypeEnum.GradeMaster:
                    return CheckGradeMasterLogin(ayid, ref accountInfo, userid, password, out errorcode);
                case RoleTypeEnum.GradeSubjectMaster:
                    return CheckGradeSubjectMasterLogin(ayid, ref accountInfo, userid, password, out errorcode);
                case RoleTypeEnum.HeadTeacher:
                    return CheckHeadTeacherLogin(ayid, ref accountInfo, userid, password, out errorcode);
                case RoleTypeEnum.NormalTeacher:
                    return CheckNormalTeacherLogin(ayid, ref accountInfo, userid, password, out errorcode);
                case RoleTypeEnum.Student:
                    return CheckStudentLogin(ayid, ref accountInfo, userid, password, out errorcode);
                case RoleTypeEnum.SystemAdministrator:
                    return CheckAdministratorLogin(ayid, ref accountInfo, userid, password, out errorcode);
                default:
                    // A roleType outside the eight handled cases returns false with errorcode 1
                    // and leaves accountInfo exactly as it was passed in.
                    errorcode = 1;
                    return false;
            }
        }

        /// <summary>
        /// 验证当前角色是否为系统管理员
        /// </summary>
        /// <param name="ayid">学年学期编号</param>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        private bool CheckAdministratorLogin(Guid ayid, ref AccountInfo accountInfo, string userid, string password, out int errorcode)
        {
            // Administrators are looked up in their own table with no ayid condition, so ayid is
            // accepted but unused here; of the selected columns only lastlogintime (column 1) is
            // read below, and no lock status is checked.
            string sql = @"select userid, lastlogintime, errorcount 
                                    from [tab_systemadministrator] 
                                    where userid=@userid and password=@password";
            // Uses the same parms array as the select; @password is supplied as well, but this
            // statement only references @userid.
            string updateSql = @"update [tab_systemadministrator] set lastlogintime=GETDATE() where userid=@userid";
            SqlParameter[] parms = new SqlParameter[] 
                {
                    new SqlParameter("@userid", SqlDbType.VarChar, 50),
                    new SqlParameter("@password", SqlDbType.VarChar, 50)
                };
            // Declared outside try so that finally can close it on every return path; it stays
            // null if ExecuteReader throws.
            SqlDataReader dr = null;
            try
            {
                parms[0].Value = userid;
                parms[1].Value = password;

                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
                // A single Read is done, so only the first matching row is used and any further
                // rows are ignored.
                if (dr.Read()) //选择到数据
                {
                    // UserId comes from the input rather than the row, and UserName, UserCode and
                    // the lock and creation fields are not set for administrators.
                    accountInfo.Userinfo.UserId = userid;
                    // The DBNull check stops Convert.ToDateTime from throwing for an administrator
                    // with no recorded login; in that case LastLoginDateTime keeps whatever the
                    // passed-in object held.
                    if (!DBNull.Value.Equals(dr[1]))
                        accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(dr[1]);
                    //设置角色的名称和类型
                    accountInfo.Roleinfo.RoleName = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(RoleTypeEnum.SystemAdministrator)[0].Desc;
                    accountInfo.Roleinfo.RoleType = RoleTypeEnum.SystemAdministrator;
                    //修改用户的最后登录时间
                    SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, updateSql, parms);
                    // The update above has already set lastlogintime to the server's GETDATE(),
                    // while accountInfo still holds the value read before it, which is the
                    // previous login time.
                    errorcode = 0;
                    return true;
                }
                else//未选择到数据
                {
                    // An unknown userid and a wrong password both land here with errorcode 2; they
                    // are not told apart.
                    errorcode = 2;
                    return false;
                }
            }
            catch (Exception)
            {
                // Any exception, including one from the update statement, also yields errorcode 2
                // here, while the school-master check uses 1 for exceptions.
                errorcode = 2;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// 验证当前角色是否为校领导
        /// </summary>
        /// <param name="ayid">学年学期编号</param>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        private bool CheckSchoolMasterLogin(Guid ayid, ref AccountInfo accountInfo, string userid, string password, out int errorcode)
        {
            // Both inner joins must match: the user has to be listed as school master for this
            // ayid and have a teacher row whose tccode equals the user's usercode, so valid
            // credentials alone are not enough. The reads below depend on this column order,
            // indexes 0 to 5.
            string sql = @"select a.userid, 
		                                a.usercode, 
		                                a.islockedout, 
		                                a.createdate, 
		                                a.lastlogindate,
		                                c.tcname
		                                from [tab_users] a
                                inner join [tab_usersinschoolmaster] b 
		                                on a.usercode=b.usercode
                                inner join [tab_teacher] c
		                                on a.usercode=c.tccode
                                where b.ayid=@ayid 
                                and a.userid=@userid 
                                and a.password=@password";
            // Parameter order must match the index assignments below: 0 is ayid, 1 is userid, 2 is
            // password.
            SqlParameter[] parms = new SqlParameter[] 
               {
                   new SqlParameter("@ayid",SqlDbType.UniqueIdentifier),
                   new SqlParameter("@userid",SqlDbType.VarChar,50),
                   new SqlParameter("@password", SqlDbType.VarChar, 50)
               };
            SqlDataReader dr = null;
            try
            {
                parms[0].Value = ayid;
                parms[1].Value = userid;
                parms[2].Value = password;
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
                if (dr.Read()) //选择到数据
                {
                    accountInfo.Userinfo.UserId = userid;
                    // tcname (column 5) from the teacher table becomes the displayed user name.
                    accountInfo.Userinfo.UserName = Convert.ToString(dr[5]);
                    accountInfo.Userinfo.UserCode = Convert.ToString(dr[1]);
                    // A DBNull islockedout makes Convert.ToInt32 throw, which the catch turns into
                    // errorcode 1.
                    accountInfo.Userinfo.IsLockedOut = Convert.ToInt32(dr[2]);
                    if (!DBNull.Value.Equals(dr[3]))
                        accountInfo.Userinfo.CreateDateTime = Convert.ToDateTime(dr[3]);
                    if (!DBNull.Value.Equals(dr[4]))
                        accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(dr[4]);
                    //判断用户登录信息
                    if (accountInfo.Userinfo.IsLockedOut.HasValue && Convert.ToInt32(accountInfo.Userinfo.IsLockedOut) == (int)LockStatusEnum.Locked)
                    { 
                        //用户已经被锁定
                        accountInfo = null;
                        // A locked account did match userid and password, but the caller's
                        // reference is replaced with null through ref, so the fields filled above
                        // are discarded and callers must null-check accountInfo when this returns
                        // errorcode 1.
                        errorcode = 1;
                        return false;
                    }
                    else
                    {
                        //设置角色的名称和类型
                        accountInfo.Roleinfo.RoleName = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(RoleTypeEnum.SchoolMaster)[0].Desc;
                        accountInfo.Roleinfo.RoleType = RoleTypeEnum.SchoolMaster;
                        //修改用户的最后登录时间
                        UpdateLastLoginTime(userid);
                        // UpdateLastLoginTime runs its own command on [tab_users]; if it throws,
                        // the catch returns false with errorcode 1 even though credentials were
                        // valid and accountInfo is already filled.
                        errorcode = 0;
                        return true;
                    }
                }
                else//未选择到数据
                {
                    // No row covers a wrong userid, a wrong password or no school-master
                    // assignment for this ayid, all as errorcode 2.
                    errorcode = 2;
                    return false;
                }
            }
            catch (Exception)
            {
                // Exceptions give errorcode 1 here, the same code as a locked account, so callers
                // cannot tell the two apart.
                errorcode = 1;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// 验证当前角色是否为教务管理员
        /// </summary>
        /// <param name="ayid">学年学期编号</param>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        private bool CheckExaminationMasterLogin(Guid ayid, ref AccountInfo accountInfo, string userid, string password, out int errorcode)
        {
            // Same shape and column order as the school-master query, but membership comes from
            // the examination-master table for this ayid.
            string sql = @"select a.userid, 
		                                a.usercode, 
		                                a.islockedout, 
		                                a.createdate, 
		                                a.lastlogindate,
		                                c.tcname
		                                from [tab_users] a
                                inner join [tab_usersinexaminationmaster] b 
		                                on a.usercode=b.usercode
                                inner join [tab_teacher] c
		                                on a.usercode=c.tccode
                                where b.ayid=@ayid 
                                and a.userid=@userid 
                                and a.password=@password";
            SqlParameter[] parms = new SqlParameter[] 
               {
                   new SqlParameter("@ayid",SqlDbType.UniqueIdentifier),
                   new SqlParameter("@userid",SqlDbType.VarChar,50),
                   new SqlParameter("@password", SqlDbType.VarChar, 50)
               };
            SqlDataReader dr = null;
            try
            {
                parms[0].Value = ayid;
                parms[1].Value = userid;
                parms[2].Value = password;
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
                if (dr.Read()) //选择到数据
                {
                    accountInfo.Userinfo.UserId = userid;
                    // tcname (column 5) is used as the displayed user name, as in the
                    // school-master check.
                    accountInfo.Userinfo.UserName = Convert.ToString(dr[5]);
                    accountInfo.Userinfo.UserCode = Convert.ToString(dr[1]);
                    accountInfo.Userinfo.IsLockedOut = Convert.ToInt32(dr[2]);
                    if (!DBNull.Value.Equals(dr[3]))
                        accountInfo.Userinfo.CreateDateTime = Convert.ToDateTime(dr[3]);
                    if (!DBNull.Value.Equals(dr[4]))
                        accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(dr[4]);
                    //判断用户登录信息
                    if (accountInfo.Userinfo.IsLockedOut.HasValue && Convert.ToInt32(accountInfo.Userinfo.IsLockedOut) == (int)LockStatusEnum.Locked)
                    {
                        //用户已经被锁定
                        accountInfo = null;
                        // Because accountInfo is nulled here, the ExaminationMaster role is never
                        // written for a locked user.
                        errorcode = 1;
                        return false;
                    }
                    else
                    {
                        //设置角色的名称和类型
                        accountInfo.Roleinfo.RoleName = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(RoleTypeEnum.ExaminationMaster)[0].Desc;
                        accountInfo.Roleinfo.RoleType = RoleTypeEnum.ExaminationMaster;
                        //修改用户的最后登录时间
                        UpdateLastLoginTime(userid);
                        errorcode = 0;
                        return true;
                    }
                }
                else//未选择到数据
                {
                    errorcode = 2;
                    return false;
                }
            }
            catch (Exception)
            {
                // Exceptions, including a failure in UpdateLastLoginTime, give errorcode 1.
                errorcode = 1;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// 验证当前角色是否为学生
        /// </summary>
        /// <param name="ayid">学年学期编号</param>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        private bool CheckStudentLogin(Guid ayid, ref AccountInfo accountInfo, string userid, string password, out int errorcode)
        {
            // Students are matched by joining usercode to stcode with no ayid condition, so the
            // result does not depend on the ayid passed in. The column order differs from the
            // teacher queries: stname is column 2 and islockedout column 3.
            string sql = @"select 
                                    a.userid,
	                                a.usercode,
	                                b.stname,
	                                a.islockedout,
	                                a.createdate,
	                                a.lastlogindate
                                from [tab_users] a
	                                inner join [tab_student] b on a.usercode=b.stcode
                                where a.userid=@userid 
	                                and a.password=@password";
            // Only two parameters, because this query has no ayid placeholder.
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@userid", SqlDbType.VarChar, 50),
                    new SqlParameter("@password", SqlDbType.VarChar, 50)
                };
            SqlDataReader dr = null;
            try
            {
                parms[0].Value = userid;
                parms[1].Value = password;

                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
                if (dr.Read()) //选择到数据
                {
                    accountInfo.Userinfo.UserId = userid;
                    // The indexes are shifted compared with the teacher checks: stname is read
                    // from column 2, islockedout from 3 and the two dates from 4 and 5.
                    accountInfo.Userinfo.UserName = Convert.ToString(dr[2]);
                    accountInfo.Userinfo.UserCode = Convert.ToString(dr[1]);
                    accountInfo.Userinfo.IsLockedOut = Convert.ToInt32(dr[3]);
                    if (!DBNull.Value.Equals(dr[4]))
                        accountInfo.Userinfo.CreateDateTime = Convert.ToDateTime(dr[4]);
                    if (!DBNull.Value.Equals(dr[5]))
                        accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(dr[5]);
                    //判断用户登录信息
                    if (accountInfo.Userinfo.IsLockedOut.HasValue && Convert.ToInt32(accountInfo.Userinfo.IsLockedOut) == (int)LockStatusEnum.Locked)
                    {
                        //用户已经被锁定
                        accountInfo = null;
                        // Locked students get accountInfo set to null and errorcode 1, the same
                        // handling as the other user-table roles.
                        errorcode = 1;
                        return false;
                    }
                    else
                    {
                        //设置角色的名称和类型
                        accountInfo.Roleinfo.RoleName = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(RoleTypeEnum.Student)[0].Desc;
                        accountInfo.Roleinfo.RoleType = RoleTypeEnum.Student;
                        //修改用户的最后登录时间
                        UpdateLastLoginTime(userid);
                        errorcode = 0;
                        return true;
                    }
                }
                else//未选择到数据
                {
                    errorcode = 2;
                    return false;
                }
            }
            catch (Exception)
            {
                // As with the school-master and examination-master checks, exceptions map to
                // errorcode 1 rather than 2.
                errorcode = 1;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// 验证当前角色是否为年纪负责人
        /// </summary>
        /// <param name="ayid">学年学期编号</param>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        private bool CheckGradeMasterLogin(Guid ayid, ref AccountInfo accountInfo, string userid, string password, out int errorcode)
        {
            // The grade-master table can list one user under several grades for the same ayid, so
            // this query may return several rows that repeat the user columns and differ in
            // b.grade (column 6).
            string sql = @"select a.userid, 
		                                a.usercode, 
		                                a.islockedout, 
		                                a.createdate, 
		                                a.lastlogindate,
		                                c.tcname,
                                        b.grade
		                                from [tab_users] a
                                inner join [tab_usersingrademaster] b 
		                                on a.usercode=b.usercode
                                inner join [tab_teacher] c
		                                on a.usercode=c.tccode
                                where b.ayid=@ayid
                                        and a.userid=@userid
                                        and a.password=@password";
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@ayid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@userid", SqlDbType.VarChar, 50),
                    new SqlParameter("@password", SqlDbType.VarChar, 50)
                };
            SqlDataReader dr = null;
            try
            {
                parms[0].Value = ayid;
                parms[1].Value = userid;
                parms[2].Value = password;
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
                // found records whether any row was read at all; after the loop it decides between
                // errorcode 2 and success.
                bool found = false;
                int i = 0;
                // Ayid is written to the permission info before any row is read, so it is already
                // set on accountInfo even when no row matches.
                accountInfo.Permissioninfo.Ayid = ayid;
                // Each row read appends one GradeMasterInfo, so a user managing grades 1 and 2 in
                // this ayid ends up with two entries; the list is appended to, not cleared, so
                // entries already on the passed-in object remain.
                while (dr.Read()) //选择到数据
                {
                    if (i == 0)
                    {
                        found = true;
                        accountInfo.Userinfo.UserId = userid;
                        // tcname (column 5) supplies the user name and usercode (column 1) the
                        // user code, as in the other teacher checks.
                        accountInfo.Userinfo.UserName = Convert.ToString(dr[5]);
                        accountInfo.Userinfo.UserCode = Convert.ToString(dr[1]);
                        accountInfo.Userinfo.IsLockedOut = Convert.ToInt32(dr[2]);
                        if (!DBNull.Value.Equals(dr[3]))
                            accountInfo.Userinfo.CreateDateTime = Convert.ToDateTime(dr[3]);
                        if (!DBNull.Value.Equals(dr[4]))
                            accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(dr[4]);
                        //判断用户登录信息
                        if (accountInfo.Userinfo.IsLockedOut.HasValue && Convert.ToInt32(accountInfo.Userinfo.IsLockedOut) == (int)LockStatusEnum.Locked)
                        {
                            //用户已经被锁定
                            accountInfo = null;
                            // Returning from inside the loop leaves the reader for finally to
                            // close, and since accountInfo is now null no grade entries reach the
                            // caller.
                            errorcode = 1;
                            return false;
                        }
                        else
                        {
                            //设置角色的名称和类型
                            accountInfo.Roleinfo.RoleName = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(RoleTypeEnum.GradeMaster)[0].Desc;
                            accountInfo.Roleinfo.RoleType = RoleTypeEnum.GradeMaster;
                        }
                    }
                    GradeMasterInfo itemInfo = new GradeMasterInfo();
                    // b.grade must be present and convertible to int; a DBNull here throws and the
                    // catch returns errorcode 2.
                    itemInfo.Grade = Convert.ToInt32(dr[6]);
                    accountInfo.Permissioninfo.GradeMasterList.Add(itemInfo);
                }

                // No rows means bad credentials or no grade-master assignment for this ayid.
                if (!found)
                {
                    errorcode = 2;
                    return false;
                }
                //修改用户的最后登录时间
                UpdateLastLoginTime(userid);
                // The last login time is updated once, after all rows have been read.
                errorcode = 0;
                return true;
            }
            catch (Exception)
            {
                // Exceptions here, including from UpdateLastLoginTime, give errorcode 2, whereas
                // the school-master, examination-master and student checks use 1.
                errorcode = 2;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// 验证当前角色是否为年纪科目负责人
        /// </summary>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        private bool CheckGradeSubjectMasterLogin(Guid ayid, ref AccountInfo accountInfo, string userid, string password, out int errorcode)
        {
            // Each row carries one grade and subject pair in columns 6 and 7, so a user
            // responsible for two subjects in one grade returns two rows.
            string sql = @"select a.userid, 
		                                a.usercode, 
		                                a.islockedout, 
		                                a.createdate, 
		                                a.lastlogindate,
		                                c.tcname,
                                        b.grade,
                                        b.subid
		                                from [tab_users] a
                                inner join [tab_usersingradesubjectmaster] b 
		                                on a.usercode=b.usercode
                                inner join [tab_teacher] c
		                                on a.usercode=c.tccode
                                where b.ayid=@ayid
                                        and a.userid=@userid
                                        and a.password=@password";
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@ayid", SqlDbType.UniqueIdentifier),
                    new SqlParameter("@userid", SqlDbType.VarChar, 50),
                    new SqlParameter("@password", SqlDbType.VarChar, 50)
                };
            SqlDataReader dr = null;
            try
            {
                parms[0].Value = ayid;
                parms[1].Value = userid;
                parms[2].Value = password;
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
                bool found = false;
                int i = 0;
                // Ayid is set before reading, as in the grade-master check, so it stays on
                // accountInfo when no row matches.
                accountInfo.Permissioninfo.Ayid = ayid;
                while (dr.Read()) //选择到数据
                {
                    if (i == 0)
                    {
                        found = true;
                        accountInfo.Userinfo.UserId = userid;
                        accountInfo.Userinfo.UserName = Convert.ToString(dr[5]);
                        accountInfo.Userinfo.UserCode = Convert.ToString(dr[1]);
                        accountInfo.Userinfo.IsLockedOut = Convert.ToInt32(dr[2]);
                        if (!DBNull.Value.Equals(dr[3]))
                            accountInfo.Userinfo.CreateDateTime = Convert.ToDateTime(dr[3]);
                        if (!DBNull.Value.Equals(dr[4]))
                            accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(dr[4]);
                        //判断用户登录信息
                        if (accountInfo.Userinfo.IsLockedOut.HasValue && Convert.ToInt32(accountInfo.Userinfo.IsLockedOut) == (int)LockStatusEnum.Locked)
                        {
                            //用户已经被锁定
                            accountInfo = null;
                            errorcode = 1;
                            return false;
                        }
                        else
                        {
                            //设置角色的名称和类型
                            RoleInfo roleInfo = new RoleInfo();
                            roleInfo.RoleName = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(RoleTypeEnum.GradeSubjectMaster)[0].Desc;
                            roleInfo.RoleType = RoleTypeEnum.GradeSubjectMaster;
                            // A new RoleInfo replaces accountInfo.Roleinfo instead of the existing
                            // object being edited, so anything else the caller had set on the
                            // previous Roleinfo is not carried over.
                            accountInfo.Roleinfo = roleInfo;
                        }
                    }
                    GradeSubjectMasterInfo itemInfo = new GradeSubjectMasterInfo();
                    itemInfo.Grade = Convert.ToInt32(dr[6]);
                    // subid is parsed from its string form; a DBNull becomes an empty string,
                    // Guid.Parse then throws, and the catch returns errorcode 2.
                    itemInfo.Subid = Guid.Parse(Convert.ToString(dr[7]));
                    // One GradeSubjectMasterInfo is added per row, for example grade 2 with two
                    // subjects yields two entries with the same Grade.
                    accountInfo.Permissioninfo.GradeSubjectMasterList.Add(itemInfo);
                }

                if (!found)
                {
                    errorcode = 2;
                    return false;
                }
                //修改用户的最后登录时间
                UpdateLastLoginTime(userid);
                errorcode = 0;
                return true;
            }
            catch (Exception)
            {
                // Any exception, including a bad grade or subid value, ends as errorcode 2.
                errorcode = 2;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// 验证当前角色是否为班主任
        /// </summary>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        private bool CheckHeadTeacherLogin(Guid ayid, ref AccountInfo accountInfo, string userid, string password, out int errorcode)
        {
            // Head teachers are found through [tab_class.subject.teacher] rows whose subid equals
            // the Guid literal in the query, while CheckNormalTeacherLogin takes the rows with any
            // other subid. The user links to the teacher by usercode and tccode, then to the link
            // table by tcid; column 5 is the class year aliased as grade, column 6 the class id
            // and column 7 tcname.
            string sql = @"select a.userid, 
                                        a.usercode, 
                                        a.islockedout,
		                                a.createdate, 
                                        a.lastlogindate, 
                                        d.year grade,
                                        c.clid,
                                        b.tcname
		                                from [tab_users] a 
                                    inner join [tab_teacher] b on a.usercode=b.tccode
                                    inner join [tab_class.subject.teacher] c on b.tcid=c.tcid
                                    inner join [tab_class] d on c.clid=d.clid
                                    where a.userid=@userid 
                                    and a.password=@password 
                                    and c.ayid=@ayid
	                                and c.subid='00000000-0000-0000-0000-000000000000'";//不授课
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@ayid",SqlDbType.UniqueIdentifier),
                    new SqlParameter("@userid",SqlDbType.VarChar,50),
                    new SqlParameter("@password", SqlDbType.VarChar, 50)
                };
            SqlDataReader dr = null;
            try
            {
                parms[0].Value = ayid;
                parms[1].Value = userid;
                parms[2].Value = password;
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
                bool found = false;
                int i = 0;
                // Ayid is recorded before reading, so it is set even when no row matches.
                accountInfo.Permissioninfo.Ayid = ayid;
                while (dr.Read()) //选择到数据
                {
                    if (i == 0)
                    {
                        found = true;
                        accountInfo.Userinfo.UserId = userid;
                        // tcname sits at column 7 here because the class columns come before it.
                        accountInfo.Userinfo.UserName = Convert.ToString(dr[7]);
                        accountInfo.Userinfo.UserCode = Convert.ToString(dr[1]);
                        accountInfo.Userinfo.IsLockedOut = Convert.ToInt32(dr[2]);
                        if (!DBNull.Value.Equals(dr[3]))
                            accountInfo.Userinfo.CreateDateTime = Convert.ToDateTime(dr[3]);
                        if (!DBNull.Value.Equals(dr[4]))
                            accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(dr[4]);
                        //判断用户登录信息
                        if (accountInfo.Userinfo.IsLockedOut.HasValue && Convert.ToInt32(accountInfo.Userinfo.IsLockedOut) == (int)LockStatusEnum.Locked)
                        {
                            //用户已经被锁定
                            accountInfo = null;
                            errorcode = 1;
                            return false;
                        }
                        else
                        {
                            //设置角色的名称和类型
                            accountInfo.Roleinfo.RoleName = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(RoleTypeEnum.HeadTeacher)[0].Desc;
                            accountInfo.Roleinfo.RoleType = RoleTypeEnum.HeadTeacher;
                        }
                    }
                    HeadTeacher itemInfo = new HeadTeacher();
                    // The class's year column is what gets stored as the grade.
                    itemInfo.Grade = Convert.ToInt32(dr[5]);
                    itemInfo.Clid = Guid.Parse(Convert.ToString(dr[6]));
                    // Each class headed in this ayid adds one HeadTeacher entry, so heading two
                    // classes gives two entries in HeadTeacherList.
                    accountInfo.Permissioninfo.HeadTeacherList.Add(itemInfo);
                }

                if (!found)
                {
                    // No rows covers bad credentials as well as a teacher with no matching
                    // head-teacher rows for this ayid.
                    errorcode = 2;
                    return false;
                }
                //修改用户的最后登录时间
                UpdateLastLoginTime(userid);
                errorcode = 0;
                return true;
            }
            catch (Exception)
            {
                // Exceptions, including from the Guid parse of clid or from UpdateLastLoginTime,
                // give errorcode 2.
                errorcode = 2;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }

        /// <summary>
        /// 验证当前角色是否为普通教师
        /// </summary>
        /// <param name="accountInfo">当前登录的实体类</param>
        /// <param name="userid">当前登录账户的用户名</param>
        /// <param name="password">当前登录帐户的密码</param>
        /// <param name="errorcode">错误码</param>
        /// <returns>true：操作成功；false：操作失败</returns>
        private bool CheckNormalTeacherLogin(Guid ayid, ref AccountInfo accountInfo, string userid, string password, out int errorcode)
        {
            // Uses the same joins as the head-teacher query but keeps rows whose subid differs
            // from the Guid literal; each row is one class and subject the teacher is linked to,
            // with subid as column 7 and tcname moved to column 8.
            string sql = @"select a.userid, 
                                        a.usercode, 
                                        a.islockedout,
		                                a.createdate, 
                                        a.lastlogindate, 
                                        d.year grade,
                                        c.clid,
                                        c.subid,
                                        b.tcname
		                                from [tab_users] a 
                                    inner join [tab_teacher] b on a.usercode=b.tccode
                                    inner join [tab_class.subject.teacher] c on b.tcid=c.tcid
                                    inner join [tab_class] d on c.clid=d.clid
                                    where a.userid=@userid 
                                    and a.password=@password 
                                    and c.ayid=@ayid
	                                and c.subid<>'00000000-0000-0000-0000-000000000000'";//授课
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@ayid",SqlDbType.UniqueIdentifier),
                    new SqlParameter("@userid",SqlDbType.VarChar,50),
                    new SqlParameter("@password", SqlDbType.VarChar, 50)
                };
            SqlDataReader dr = null;
            try
            {
                parms[0].Value = ayid;
                parms[1].Value = userid;
                parms[2].Value = password;
                dr = SQLHelper.ExecuteReader(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
                bool found=false;
                int i = 0;
                // Ayid is set before reading, matching the other list-building checks.
                accountInfo.Permissioninfo.Ayid = ayid;
                while (dr.Read()) //选择到数据
                {
                    if (i == 0)
                    {
                        found = true;
                        accountInfo.Userinfo.UserId = userid;
                        // tcname is read from column 8, one further than in the head-teacher query
                        // because subid is added before it.
                        accountInfo.Userinfo.UserName = Convert.ToString(dr[8]);
                        accountInfo.Userinfo.UserCode = Convert.ToString(dr[1]);
                        accountInfo.Userinfo.IsLockedOut = Convert.ToInt32(dr[2]);
                        if (!DBNull.Value.Equals(dr[3]))
                            accountInfo.Userinfo.CreateDateTime = Convert.ToDateTime(dr[3]);
                        if (!DBNull.Value.Equals(dr[4]))
                            accountInfo.Userinfo.LastLoginDateTime = Convert.ToDateTime(dr[4]);
                        //判断用户登录信息
                        if (accountInfo.Userinfo.IsLockedOut.HasValue && Convert.ToInt32(accountInfo.Userinfo.IsLockedOut) == (int)LockStatusEnum.Locked)
                        {
                            //用户已经被锁定
                            accountInfo = null;
                            errorcode = 1;
                            return false;
                        }
                        else
                        {
                            //设置角色的名称和类型
                            accountInfo.Roleinfo.RoleName = EnumDescInfo<RoleTypeEnum>.GetFlagsEnumInfo(RoleTypeEnum.NormalTeacher)[0].Desc;
                            accountInfo.Roleinfo.RoleType = RoleTypeEnum.NormalTeacher;
                        }
                    }
                    NormalTeacher itemInfo = new NormalTeacher();
                    itemInfo.Grade = Convert.ToInt32(dr[5]);
                    itemInfo.Clid = Guid.Parse(Convert.ToString(dr[6]));
                    itemInfo.Subid = Guid.Parse(Convert.ToString(dr[7]));
                    // A teacher linked to two subjects in the same class gets two NormalTeacher
                    // entries with the same Clid and different Subid.
                    accountInfo.Permissioninfo.NormalTeacherList.Add(itemInfo);
                }

                // A teacher with only rows matching the head-teacher Guid literal has none here
                // and is refused with errorcode 2.
                if (!found)
                {
                    errorcode = 2;
                    return false;
                }
                //修改用户的最后登录时间
                UpdateLastLoginTime(userid);
                errorcode = 0;
                return true;
            }
            catch (Exception)
            {
                // Exceptions, including a failed Guid parse of clid or subid, give errorcode 2.
                errorcode = 2;
                return false;
            }
            finally
            {
                if (dr != null)
                {
                    dr.Close();
                }
            }
        }
        #endregion

        #region UpdateLastLoginTime - 修改用户的最后登录时间 private void UpdateLastLoginTime(string userid)
        /// <summary>
        /// 修改用户的最后登录时间
        /// </summary>
        /// <param name="userid">用户Id</param>
        private void UpdateLastLoginTime(string userid)
        {
            // Updates [tab_users] only; administrator logins update their own table inside
            // CheckAdministratorLogin instead of calling this.
            string sql = "update [tab_users] set lastlogindate=GETDATE() where userid=@userid";
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@userid", SqlDbType.VarChar, 50)
                };
            // A null userid is sent as an empty string rather than a null parameter value.
            parms[0].Value = userid ?? string.Empty;
            // Exceptions are not caught here; they reach the calling check's catch and become that
            // check's failure errorcode.
            SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms);
        }
        #endregion

        #region ChangePassword + bool ChangePassword(string userid, string sourcePassword, string password, RoleTypeEnum roleType, out int errorcode)
        /// <summary>
        /// 修改登录账户的密码
        /// </summary>
        /// <param name="userid">账户的用户名</param>
        /// <param name="sourcePassword">账户的原密码</param>
        /// <param name="password">账户的现密码</param>
        /// <param name="roleType">角色类型</param>
        /// <param name="errorcode">
        /// 0：操作成功
        /// 3：原密码输入错误
        /// 4：操作失败
        /// </param>
        /// <returns>true：操作成功；false：操作失败</returns>
        public bool ChangePassword(string userid, string sourcePassword, string password, RoleTypeEnum roleType, out int errorcode)
        {
            // sql1 and sql3 work on [tab_users], sql2 and sql4 on [tab_systemadministrator]; a
            // count is used so that a match can be tested through ExecuteScalar.
            string sql1 = @"select count(*) from [tab_users] where userid=@userid and password=@sourcePassword";
            string sql2 = @"select count(*) from [tab_systemadministrator] where userid=@userid and password=@sourcePassword";
            string sql3 = @"update [tab_users] set password=@password where userid=@userid";
            string sql4 = @"update [tab_systemadministrator] set password=@password where userid=@userid";
            // One array serves both the count and the update statement; each statement uses only
            // the parameters it names.
            SqlParameter[] parms = new SqlParameter[]
                {
                    new SqlParameter("@userid",SqlDbType.VarChar),
                    new SqlParameter("@sourcePassword",SqlDbType.VarChar),
                    new SqlParameter("password",SqlDbType.VarChar)
                };
            // Any role other than SystemAdministrator, including Student and every teacher role,
            // checks and updates [tab_users].
            string sql = RoleTypeEnum.SystemAdministrator.Equals(roleType) ? sql2 : sql1;
            string sql0 = RoleTypeEnum.SystemAdministrator.Equals(roleType) ? sql4 : sql3;
            try
            {
                parms[0].Value = userid;
                parms[1].Value = sourcePassword;
                parms[2].Value = password;
                // A count of zero means the old password does not match that userid, so errorcode
                // 3 is returned without running the update.
                if (Convert.ToInt32(SQLHelper.ExecuteScalar(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql, parms)) <= 0)
                { 
                    errorcode = 3;
                    return false;
                }
             
                // The update matches by userid alone; zero rows affected, such as when the user
                // was removed between the two statements, gives errorcode 4.
                if (SQLHelper.ExecuteNonQuery(SQLHelper.connectionStringToExamAnalysis, CommandType.Text, sql0, parms) > 0)
                {
                    errorcode = 0;
                    return true;
                }
                else
                {
                    errorcode = 4;
                    return false;
                }
            }
            catch (Exception ex)
            {
                // Any exception, from either statement or the conversion of the count, is reported
                // as errorcode 4.
                errorcode = 4;
                return false;
            }
        }
        #endregion
    }
}
