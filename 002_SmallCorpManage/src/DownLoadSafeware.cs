/*
 * Downloads a newer client installer on a BackgroundWorker thread while the form shows progress,
 * then launches the installer and exits the application. The constructor stores the entity and
 * starts the worker at once. DownLoad waits for the window handle, then sends every UI change back
 * to the UI thread through Invoke and the small delegate wrappers. A partial download is kept in
 * the download folder under a version-named file and resumed with an HTTP range request. A
 * CheckDownLoad.xml marker records a finished download, so IsNewVersion can go straight to
 * installing that version next time.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Diagnostics;
using System.ComponentModel;
using System.Xml;


namespace SmallCorpManage
{
    /// <summary>
    /// 自动下载控件
    /// </summary>
    public partial class DownLoadSafeware : Form
    {
        /// <summary>
        /// Shared by DownLoad and StreamDispose: the local partial file and the HTTP response
        /// stream, closed in the finally block whatever the outcome.
        /// </summary>
        private FileStream fs = null;
        private Stream ns = null;

        /// <summary>
        /// 软件实体
        /// </summary>
        private EntitySoftware _Entity;

        /// <summary>
        /// 软件实体
        /// </summary>
        public EntitySoftware Entity
        {
            get { return _Entity; }
            set { _Entity = value; }
        }

        
        /// <summary>
        /// 构造函数
        /// </summary>
        public DownLoadSafeware(EntitySoftware _entity)
        {
            InitializeComponent();
            this.Entity = _entity;

            // The worker starts before the form has a window handle, which is why DownLoad spins
            // until IsHandleCreated before it calls Invoke.
            backgroundWorker1.RunWorkerAsync();//开始下载线程
        }

        #region 界面相应调用

        private delegate void SoftwareSizeDelegate(string msg);
        private void SoftwareSize(string msg)
        {
            // Runs on the UI thread via Invoke; the same text goes to the tray icon tooltip, so
            // progress is still visible while the form is hidden.
            this.lblDownloadMessage.Text = msg;

            this.notifyIcon1.Text = msg;


        }

        private delegate void BarValueDelegate(long value);
        private void BarValue(long value)
        {
            // Byte counts are divided by 10000 to fit the int range of ProgressBar, e.g. 2,500,000
            // bytes written gives a value of 250.
            this.BarDownload.Value = Convert.ToInt32(value / 10000);
        }

        private delegate void BarMaxValueDelegate(long value);
        private void BarMaxValue(long value)
        {
            // Uses the same scale as BarValue, so a 3,000,000-byte package gives Maximum 300 and
            // the bar is full when the file is complete.
            this.BarDownload.Maximum = Convert.ToInt32(value / 10000);

        }

        #endregion
        private void DownLoad()
        {
            // Control.Invoke needs a created handle, and the worker is started from the
            // constructor, so this waits until the form has been shown.
            do { } while (!this.IsHandleCreated);

            BarValueDelegate newvalue = new BarValueDelegate(BarValue);
            BarMaxValueDelegate maxvalue = new BarMaxValueDelegate(BarMaxValue);
            SoftwareSizeDelegate nmessage = new SoftwareSizeDelegate(SoftwareSize);
            bool isExists = Directory.Exists(System.Windows.Forms.Application.StartupPath + "\\download");
            if (!isExists)
            {
                System.IO.Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "\\download");
            }

            // Takes the text after the last slash, e.g. a URL ending in /SmSetup.msi gives
            // SmSetup.msi, which becomes the final installer name.
            string FileSourceName = Entity.DownLoadUrl.Substring(Entity.DownLoadUrl.LastIndexOf('/') + 1);
            // The partial-download name keeps the text up to and including the last dot, then adds
            // the version and a fixed suffix, e.g. SmSetup. + 1.4.25.1332 + suffix, so a different
            // version never resumes this partial file.
            string FileName = FileSourceName.Substring(0, FileSourceName.LastIndexOf('.')+1) + Entity.Version + ".Ctrip";
            string DownFileName = Application.StartupPath + "\\download\\" + FileName;
            string SourceFileName = Application.StartupPath + "\\download\\" + FileSourceName;

            // The marker says this exact version already finished downloading, so the installer
            // already in the folder is run without a new download; the marker is deleted first so
            // a later start does not reuse it.
            if (IsNewVersion())
            {
                //取消更新
                File.Delete(Application.StartupPath + "\\download\\CheckDownLoad.xml");
                RunInstall(FileSourceName, Application.StartupPath + "\\download");
                return;
            }

            // Invoke is synchronous, so the bar's maximum is set before any value is written to
            // it.
            BarDownload.Invoke(maxvalue, Entity.Size);


            long StartPoint = 0;

            // An existing partial file means an earlier run stopped midway; its length becomes the
            // byte offset to resume from.
            if (File.Exists(DownFileName))//=true?文件正在下载中:要生成新文件或下载出错
            {
                fs = File.OpenWrite(DownFileName);
                StartPoint = fs.Length;
                fs.Seek(StartPoint, SeekOrigin.Current);
                BarDownload.Invoke(newvalue, Convert.ToInt32(fs.Length));

            }
            else
            {

                // With no partial file the download starts from byte zero in a new file.
                fs = new FileStream(DownFileName, FileMode.Create); //Exist 尚不存在的文件
                StartPoint = 0;
                BarDownload.Invoke(newvalue, 0);
            }

            // Shows whole megabytes (integer division by 1048576) already present and in total,
            // before the transfer starts.
            lblDownloadMessage.Invoke(nmessage, new object[] { "剩余时间:小于59分钟" +
                "(" + StartPoint / 1048576 + "M,共" + Entity.Size / 1048576 + "M)" });

            try
            {
                //下载实现代码
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Entity.DownLoadUrl);

                //从服务器的该文件断点之后继续开始下载                 
                if (StartPoint > 0)
                    request.AddRange((int)StartPoint);
                // When resuming, the range request above asks the server only for bytes from
                // StartPoint onward, so the response is appended after the bytes already in fs.
                ns = request.GetResponse().GetResponseStream();               
                // Reads in 512-byte chunks: each chunk is written, the next one is read before
                // progress is updated, and a read of 0 ends the loop.
                byte[] nbytes = new byte[512];
                int nReadSize = 0;
                nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                DateTime timebegin = DateTime.Now;
                while (nReadSize > 0)
                {
                    // CancelAsync from the Cancel button or from FormClosed sets this flag;
                    // returning here still runs the finally block, and the partial file stays on
                    // disk for a later resume.
                    if (backgroundWorker1.CancellationPending) return;
                    fs.Write(nbytes, 0, nReadSize);
                    nReadSize = ns.Read(nbytes, 0, nbytes.Length);
                    BarDownload.Invoke(newvalue, Convert.ToInt32(fs.Length));
                    //剩余时间计算=剩余文件大小/平均速度,
                    TimeSpan span = DateTime.Now.Subtract(timebegin);
                    // Counts whole elapsed seconds and drops the fraction, so during the first
                    // second span_seconds is 0 and no estimate is shown.
                    int span_seconds = span.Seconds + span.Minutes * 60 + span.Hours * 60 * 60 + span.Days * 24 * 60 * 60;

                    if (span_seconds != 0)
                    {
                        // Remaining bytes divided by the average speed of this session only. E.g.
                        // Size 10,000,000, StartPoint 0 and 2,000,000 written after 4 s: the speed
                        // is 500,000 B/s, and 8,000,000 / 500,000 gives 16 seconds.
                        long useTime = (Entity.Size - fs.Length) / ((fs.Length - StartPoint) / span_seconds);
                        //时间格式化
                        string str_line;
                        if (useTime < 60)
                        {
                            str_line = "剩余时间:小于" + useTime + "秒";
                        }
                        else
                        {
                            // At 60 seconds or more the estimate is shown in whole minutes by
                            // integer division, e.g. 150 seconds shows 2 minutes.
                            str_line = "剩余时间:小于" + Convert.ToString(useTime / 60) + "分钟";
                        }
                        // Sizes here are megabytes rounded to one decimal, unlike the whole
                        // megabytes in the first message.
                        lblDownloadMessage.Invoke(nmessage, new object[] {
                                                str_line+ " ("
                                                +Math.Round((double)fs.Length / 1048576,1)
                                                +"M,共"+
                                                Math.Round((double)Entity.Size / 1048576,1)+"M)" });
                    }
                }
                lblDownloadMessage.Invoke(nmessage, new[] { "下载完成" });
                // Streams are closed before the file operations below so the partial file is not
                // held open while it is copied and deleted. The finally block then calls this
                // again on streams already closed.
                StreamDispose();
             
                // The marker is written before the rename, so from now on IsNewVersion treats this
                // version as downloaded.
                CreateXml();

                //先删除源文件
                if (File.Exists(SourceFileName)) 
                {            
                    // File.Copy without overwrite fails if the target exists, so an older
                    // installer with the same name is removed first.
                    File.Delete(SourceFileName);
                }

                //拷贝原文件
                File.Copy(DownFileName, SourceFileName);  
                //删除原文件
                File.Delete(DownFileName);

                //运行安装程序
                RunInstall(FileSourceName, Application.StartupPath + "\\download");
            }
            catch (Exception err)
            {
                // Any failure in the request, the transfer or the file handling shows this message
                // and ends the whole application.
                MessageBox.Show("客户端升级程序出错" + err.Message); Application.Exit();
                return;
            }
            finally
            {
                StreamDispose();
            }
        }

        #region 下载中取消动作

        /// <summary>
        /// Brings back a form hidden by the minimize button when the tray icon is double-clicked.
        /// </summary>
        private void notifyIcon1_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            this.Visible = true;
            this.WindowState = FormWindowState.Normal;
        }

        private void btnMin_Click_1(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            
            // This only signals the worker; Application.Exit follows at once without waiting for
            // the loop to see the flag.
            backgroundWorker1.CancelAsync();
            Application.Exit();

        }
        #endregion


        private void backgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            // The whole download runs on the worker thread. The worker reports no progress or
            // completion of its own; all UI updates go through Invoke inside DownLoad.
            DownLoad();
        }

        private void DownLoadSafeware_FormClosed(object sender, FormClosedEventArgs e)
        {
            backgroundWorker1.CancelAsync();
        }

        /// <summary>
        /// 释放流文件
        /// </summary>
        private void StreamDispose()
        {
            // Either stream may still be null if a failure happens before it was opened.
            if (fs != null)
            {
                fs.Close();
                fs.Dispose();
            }
            if (ns != null)
            {
                ns.Close();
                ns.Dispose();
            }
        }

        /// <summary>
        /// 生成Xml文件
        /// </summary>
        private void CreateXml()
        {
            // Writes the marker by hand: a CheckDownLoad root holding status T and the target
            // version, which IsNewVersion reads back.
            string fileName = Application.StartupPath + "\\download\\CheckDownLoad.xml";
            if (File.Exists(fileName))
            {
                File.Delete(fileName);
            }
            // Any old marker was deleted just above, so Append creates a new file here.
            FileStream fs = new FileStream(fileName, FileMode.Append);
            StreamWriter sw = new StreamWriter(fs, Encoding.GetEncoding("utf-8"));
            sw.WriteLine("<CheckDownLoad>");
            sw.WriteLine("<status>{0}</status>", "T");
            sw.WriteLine("<version>{0}</version>", Entity.Version);
            sw.WriteLine("</CheckDownLoad>");
            sw.Close();
            sw.Dispose();
            fs.Close();
            fs.Dispose();
        }

        /// <summary>
        /// 检测该版本是否已经下载
        /// </summary>
        private bool IsNewVersion()
        {
            string fileName = Application.StartupPath + "\\download\\CheckDownLoad.xml";
            if (File.Exists(fileName))
            {
                StreamReader sr = new StreamReader(fileName, true);
                string strtemp = sr.ReadToEnd();
                sr.Close();
                DataSet ds = new DataSet();
                StringReader sr1 = new StringReader(strtemp);
                XmlTextReader xmlReader = new XmlTextReader(sr1);
                xmlReader.XmlResolver = null;
                ds.ReadXml(xmlReader);
                // DataSet.ReadXml turns the marker into one table with one row. The version column
                // is checked for before it is read, and && stops at the first test that fails.
                if (ds.Tables[0].Rows[0]["status"].ToString() == "T" && ds.Tables[0].Columns.Contains("version")
                    && ds.Tables[0].Rows[0]["version"].ToString() == Entity.Version)
                {
                    return true;
                }
                else
                {
                    return false;
                }

            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Starts the installer by its bare file name, with the download folder as working
        /// directory, then exits the application. A Win32Exception only shows a message, and the
        /// application keeps running.
        /// </summary>
        private void RunInstall(string exename, string workingDirectory)
        {
            ProcessStartInfo info = new ProcessStartInfo();
            info.FileName = exename;
            info.WorkingDirectory = workingDirectory;

            try
            {

                Process.Start(info);
                Application.Exit();
            }
            catch (System.ComponentModel.Win32Exception e)
            {
                System.Windows.Forms.MessageBox.Show("系统找不到指定的程序文件。\r" + e);

            }
        }




    }
}
