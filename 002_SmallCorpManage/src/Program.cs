using System;
using System.Windows.Forms;

namespace SmallCorpManage
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new SplashForm());
            // Ends the process as Windows does, with the download thread still running: on return
            // from Main, Mono would abort it, and its catch would show an error box on cancel.
            Environment.Exit(0);
        }
    }
}
