/*
 * Splash window that asks the update server for the latest client version at startup. The
 * constructor parses the returned XML into an EntitySoftware kept in a static field and compares
 * versions with VersionCheck. For a newer version it starts a thread that waits for the window
 * handle and marshals ShowDownLoad onto the UI thread. With no reply or no update, timer1 closes
 * the form; any failure shows a message and exits.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;
using System.Configuration;


namespace SmallCorpManage
{
    /// <summary>
    /// 启动窗口
    /// </summary>
    public partial class SplashForm : Form
    {
        private Thread _CheckThread;//使用线程下载
        private static EntitySoftware _entity;//安装对象

        private string _LocalVersion;// 获取本地客户端版本

        /// <summary>
        /// 软件更新版本文件地址
        /// </summary>
        public static string VersionURL
        {
            // Read from the config file's appSettings on each access; null when the key is
            // missing.
            get { return ConfigurationManager.AppSettings["VersionURL"]; }
        }
        public SplashForm()
        {
            this._LocalVersion = Application.ProductVersion;

            InitializeComponent();

            try
            {
                //初始化,在服务器端读取软件版本号不同,给出提示,提示用户更新

                string result = HttpWebRequestHelper.GetXMLurl(VersionURL, null, "UTF-8", null);
                // No reply from the version request: the update check is skipped and the timer
                // closes the splash.
                if (result == null)
                {
                    timer1.Start();
                    return;
                }

                _entity = new EntitySoftware();
                DataSet dstemp = new DataSet();
               
                StringReader sr = new StringReader(result);
                XmlTextReader xmlReader = new XmlTextReader(sr);
                xmlReader.XmlResolver = null;
                dstemp.ReadXml(xmlReader);

                #region 获取文件信息

                if (dstemp.Tables[0] != null && dstemp.Tables[0].Rows.Count > 0)
                {
                    DataTable dt = dstemp.Tables[0];
                    _entity.Name = dt.Rows[0]["Name"].ToString();
                    _entity.Size = long.Parse(dt.Rows[0]["Size"].ToString());
                    // The URL is the server's Address, then the DSourceID setting, then
                    // /SmSetup.msi; the download form takes the installer file name from the last
                    // segment.
                    _entity.DownLoadUrl = dt.Rows[0]["Address"].ToString() + System.Configuration.ConfigurationManager.AppSettings["DSourceID"].ToString() + "/SmSetup.msi";
                    _entity.Version = dt.Rows[0]["NewVersion"].ToString();
                }
                else
                {
                    throw new Exception("服务端配置文件解析错误");
                }
                #endregion

                #region 检查是更新

                // Any exception above, or from VersionCheck, lands in the catch below and exits
                // the application.
                if (VersionCheck(_LocalVersion, _entity.Version))//true 要更新
                {
                    _CheckThread = new Thread(ClientUpdate);
                    _CheckThread.Start();
                }
                else
                {
                    timer1.Start();
                }

                #endregion
            }
            catch (Exception err)
            {
                string err_msg = err.Message;
                if (err_msg == "")
                {
                    err_msg = "更新服务器没有响应。请稍后重新启动客户端。";
                }
                MessageBox.Show(err_msg);
                Application.Exit();
            }
        }


 

        /// <summary>
        /// 启动线程下载
        /// </summary>
        private void ClientUpdate()
        {
            // BeginInvoke needs a handle, and this thread can run before the form is shown, so it
            // waits here.
            while (!IsHandleCreated)
            {
            }
            ShowDownLoadDelegate newclient = new ShowDownLoadDelegate(ShowDownLoad);
            BeginInvoke(newclient);
        }
        /// <summary>
        /// 检测是否要下载
        /// </summary>
        /// <param name="LocalVersion">本地版本号(格式如1.4.25.1332)</param>
        /// <param name="ServerVersion">服务器端版本号(格式如1.4.25.1332)</param>
        /// <returns>返回true表示要下载，false表示不需要下载</returns>
        public bool VersionCheck(string LocalVersion, string ServerVersion)
        {
            bool bCheck = false;

            try
            {
                // A string that Version cannot parse throws here and is rethrown as a general
                // exception for the constructor's handler.
                Version localVersion = new Version(LocalVersion);
                Version serverVersion = new Version(ServerVersion);

                if (serverVersion > localVersion)
                {
                    bCheck = true;
                }
            }
            catch
            { throw new Exception("检测版本格式不正确"); }
            return bCheck;
        }
        //显示下载窗口
        private void ShowDownLoad()
        {
            DownLoadSafeware frm = new DownLoadSafeware(_entity);
            // Runs on the UI thread through BeginInvoke; the splash is hidden while the download
            // form is shown.
            this.Hide();
            frm.Show();
        }
        private delegate void ShowDownLoadDelegate();
        private void timer1_Tick(object sender, EventArgs e)
        {
            // The designer sets the timer interval to 2000 ms, so a start without an update shows
            // the splash for about two seconds.
            this.Close();
        }


    }
}
