/*
 * Holds a notice with a Guid key, a title, remark text, a post time and a UserId string. PostDate
 * is a non-nullable DateTime, so an unset value reads as DateTime.MinValue. UserId has the same
 * type as UserInfo.UserId.
 */
using System;

namespace Entity
{
    public class NoticeInfo
    {
        public Guid NoticeId
        {
            get { return noticeId; }
            set { noticeId = value; }
        }

        public string Title
        {
            get { return title; }
            set { title = value; }
        }

        public string Remark
        {
            get { return remark; }
            set { remark = value; }
        }

        public DateTime PostDate
        {
            get { return postDate; }
            set { postDate = value; }
        }

        public string UserId
        {
            get { return userId; }
            set { userId = value; }
        }

        private Guid noticeId;
        private string title;
        private string remark;
        private DateTime postDate;
        private string userId;
    }
}
