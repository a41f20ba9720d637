/*
 * Holds a list of name/value announcement items and fills it from text fetched with
 * NetWork.GetUrlText, where each item is written as {name}value. The indexer and RemoveAt share
 * IndexOK's bounds check, so a bad index returns an empty item or false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace quaravel.Type
{
    /// <summary>
    /// 公告项
    /// </summary>
    public class TAnnouncementItme
    {
        /// <summary>
        /// 项目名
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 项目值
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// 初始化公告项
        /// </summary>
        public TAnnouncementItme()
        {
            // Empty strings rather than null, so a caller who reads the indexer with a bad index
            // gets empty text.
            this.Name = "";
            this.Value = "";
        }

        /// <summary>
        /// 初始化公告项
        /// </summary>
        /// <param name="name">公告名</param>
        /// <param name="value">公告值</param>
        public TAnnouncementItme(string name, string value)
        {
            this.Name = name;
            this.Value = value;
        }
    }

    /// <summary>
    /// 公告类
    /// </summary>
    public class TAnnouncement
    {
        /// <summary>
        /// 公告项容器
        /// </summary>
        public List<TAnnouncementItme> Items { get; set; }

        /// <summary>
        /// 获取公告项个数
        /// </summary>
        public int Count
        {
            get
            {
                if (Items != null) return Items.Count;
                // -1 marks a null Items list, which the public setter allows, as distinct from 0
                // for an empty list.
                return -1;
            }
        }

        /// <summary>
        /// 公告项索引器
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns>返回指定索引的公告项</returns>
        public TAnnouncementItme this[int index]
        {
            get
            {
                if (IndexOK(index)) return Items[index];
                // A new empty item, not added to the list, is returned for an out-of-range index.
                return new TAnnouncementItme();
            }
            set
            {
                // Writes to an out-of-range index are ignored; the list grows only through Add.
                if (IndexOK(index)) Items[index] = value;
            }
        }

        /// <summary>
        /// 初始化公告类
        /// </summary>
        public TAnnouncement()
        {
            Items = new List<TAnnouncementItme>();
        }

        /// <summary>
        /// 从服务器获取公告
        /// </summary>
        /// <param name="Url">Url</param>
        /// <returns>返回公告实例</returns>
        static public TAnnouncement LoadAnnouncement(string Url)
        {
            TAnnouncement RetVal = new TAnnouncement();
            string AnnouncementStr = Func.NetWork.GetUrlText(Url);
            if (!string.IsNullOrEmpty(AnnouncementStr))
            {
                // Splitting on '{' and then on '}' turns "{title}Hello{body}World" into
                // "title}Hello" and "body}World", which become the items (title, Hello) and (body,
                // World).
                string[] FStr = AnnouncementStr.Split(new char[] { '{' }, StringSplitOptions.RemoveEmptyEntries);
                if (FStr != null && FStr.Length > 0)
                {
                    foreach (string s in FStr)
                    {
                        string[] SubFStr = s.Split(new char[] { '}' }, StringSplitOptions.RemoveEmptyEntries);
                        // Only pieces that split into exactly two non-empty parts are kept. "a}"
                        // (one part) and "a}b}c" (three parts) are skipped.
                        if (FStr != null && SubFStr.Length == 2)
                        {
                            RetVal.Add(SubFStr[0], SubFStr[1]);
                        }
                    }
                }
            }
            // When the download fails or nothing matches, an empty announcement is returned rather
            // than null.
            return RetVal;
        }

        /// <summary>
        /// 从服务器获取公告
        /// </summary>
        /// <param name="SoftID">软件ID</param>
        /// <param name="OEMID">软件标识符</param>
        /// <returns>返回公告实例</returns>
        static public TAnnouncement LoadAnnouncement(string SoftID, string OEMID)
        {
            // SoftID and OEMID fill the softid and username query values as given.
            return LoadAnnouncement(string.Format("http://www.softhost.example/validate/announce.asp?softid={0}&username={1}", SoftID, OEMID));
        }

        /// <summary>
        /// 新增一个公告
        /// </summary>
        /// <param name="name">公告名</param>
        /// <param name="value">公告值</param>
        public int Add(string name, string value)
        {
            int RetVal = -1;
            if (Items != null)
            {
                TAnnouncementItme AnnouncementItme = new TAnnouncementItme(name, value);
                Items.Add(AnnouncementItme);
                // The new item's index is Count - 1; -1 means Items was null and nothing was
                // added.
                RetVal = Items.Count - 1;
            }
            return RetVal;
        }

        /// <summary>
        /// 移除指定索引的公告
        /// </summary>
        /// <param name="index">索引</param>
        /// <returns></returns>
        public bool RemoveAt(int index)
        {
            if (IndexOK(index))
            {
                Items.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 清除公告
        /// </summary>
        public void Clear()
        {
            Items.Clear();
        }

        private bool IndexOK(int index)
        {
            // Valid indexes run from 0 to Count - 1 on a non-null list: with three items, 0 to 2
            // pass while 3 and -1 fail.
            if (Items != null && index > -1 && index < Items.Count) return true;
            return false;
        }
    }
}
