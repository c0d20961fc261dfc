/*
 * A serializable data holder for one downloadable client package. SplashForm fills it from the
 * server's version XML and passes it to the download form.
 */
using System;

namespace SmallCorpManage
{
    /// <summary>
    /// 下载实体
    /// </summary>
    [Serializable]
    public class EntitySoftware
    {
        /// <summary>
        /// 名称
        /// </summary>       
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        /// <summary>
        /// 软件大小
        /// </summary>
        private long _Size;
        /// <summary>
        /// Size in bytes; the download form scales it for the progress bar and divides it by
        /// 1048576 to show megabytes.
        /// </summary>
        public long Size
        {
            get { return _Size; }
            set { _Size = value; }
        }
        /// <summary>
        /// 软件版本号
        /// </summary>
        private string _Version;
        public string Version
        {
            get { return _Version; }
            set { _Version = value; }
        }
        /// <summary>
        /// 下载地址
        /// </summary>
        private string _DownLoadUrl;
        /// <summary>
        /// Full installer URL; the text after its last slash becomes the local installer file name.
        /// </summary>
        public string DownLoadUrl
        {
            get { return _DownLoadUrl; }
            set { _DownLoadUrl = value; }
        }
                   
        /// <summary>
        /// 来源ID
        /// </summary>
        private string _DSourceID;
        public string DSourceID
        {
            get { return _DSourceID; }
            set { _DSourceID = value; }
        }

    }
}
