/*
 * Shows a fixed dialog with a label and a progress bar. The public setters may run on any thread,
 * including before the dialog opens. Each setter stores the bar's maximum, value, marquee mode,
 * text and close request under one lock, then asks the UI thread to apply them. Once the window
 * handle exists, that request goes through BeginInvoke. Before then, OnShown applies whatever was
 * stored, so even an early CloseBar takes effect as soon as the dialog appears.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElroNex
{
    /// <summary>
    /// 进度条对话框。各方法可在下载线程调用，也可在对话框打开之前调用：
    /// 状态先记下，对话框打开时及打开后在界面线程上生效。
    /// </summary>
    public class ProgressBarForm : Form
    {
        private Label labelInfo;
        private ProgressBar progressBar1;

        /// <summary>
        /// Guards the five state fields, which caller threads write and the UI thread reads.
        /// </summary>
        private object m_obLock = new object();
        private int m_nMax = 100;
        private int m_nCurrent;
        private bool m_bMarquee;
        private string m_strInfo = string.Empty;
        private bool m_bClose;

        public ProgressBarForm()
        {
            this.labelInfo = new Label();
            this.progressBar1 = new ProgressBar();
            this.SuspendLayout();
            this.labelInfo.Location = new Point(18, 16);
            this.labelInfo.Size = new Size(424, 24);
            this.progressBar1.Location = new Point(18, 50);
            this.progressBar1.Size = new Size(424, 28);
            this.ClientSize = new Size(460, 100);
            this.Controls.Add(this.labelInfo);
            this.Controls.Add(this.progressBar1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "ElroNex";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 部分进度：nCurrent / nMax
        /// </summary>
        public void SetProgress(int nMax, int nCurrent)
        {
            lock (m_obLock)
            {
                m_nMax = nMax;
                m_nCurrent = nCurrent;
                m_bMarquee = false;
                // Clears a close request that has not been applied yet, so a later SetProgress
                // keeps the dialog open.
                m_bClose = false;
            }
            UpdateBar();
        }

        /// <summary>
        /// 总量未知：滚动进度条
        /// </summary>
        public void SetAllProgress()
        {
            lock (m_obLock)
            {
                // Keeps the last maximum and value; ApplyState still writes them to the bar.
                m_bMarquee = true;
                m_bClose = false;
            }
            UpdateBar();
        }

        public void SetOprationInfo(string strInfo)
        {
            lock (m_obLock)
            {
                m_strInfo = strInfo;
            }
            UpdateBar();
        }

        /// <summary>
        /// 关闭对话框；若对话框尚未打开，则在打开时立即关闭
        /// </summary>
        public void CloseBar()
        {
            lock (m_obLock)
            {
                m_bClose = true;
            }
            UpdateBar();
        }

        private void UpdateBar()
        {
            // Without a handle the dialog is not open yet; OnShown applies the state then.
            if (this.IsHandleCreated)
            {
                // Queues the update without waiting for it. Each queued ApplyState reads the
                // latest state, so several queued calls simply reapply it.
                this.BeginInvoke(new MethodInvoker(ApplyState));
            }
        }

        private void ApplyState()
        {
            bool bClose;
            lock (m_obLock)
            {
                progressBar1.Style = m_bMarquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Blocks;
                progressBar1.Maximum = m_nMax;
                // Callers must keep nCurrent within 0..nMax, or this setter throws on the UI
                // thread.
                progressBar1.Value = m_nCurrent;
                labelInfo.Text = m_strInfo;
                bClose = m_bClose;
            }
            // Before the dialog is shown the flag stays set, and the ApplyState call in OnShown
            // closes it.
            if (bClose && this.Visible)
            {
                this.Close();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ApplyState();
        }
    }
}
