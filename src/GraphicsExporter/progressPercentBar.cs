  /*
   * A fixed-size, centred WinForms window that shows export progress. The caller drives it by
   * calling changBar with a percentage and a stage code. Each call sets the bar, picks the status
   * text and pumps the message loop so the window repaints while the caller keeps the UI thread
   * busy. On load the control box is hidden, so the title bar offers no close button. A
   * BackgroundWorker is wired to report the stored percentage and react to cancellation.
   */
  using System;
  using System.Windows.Forms;
  using System.Runtime.ExceptionServices;
using System.Diagnostics;
using System.Security.Permissions;

namespace GraphicsExporter
{
    /// <summary>
    /// This is a Progress Bar form
    /// </summary>
    public class progressPercentBar : Form
    {
        // the process number, defines which process 
        // it's in at the time
        protected int processNumber;
        //  the bar number, defines the number of the
        // bar at the time.
        protected int barNum;

        public progressPercentBar()
        {
            // condition turns true only after InitializeComponent returns. If that call throws,
            // the finally disposes the half-built form before the exception propagates.
            bool condition = false;
            try
            {
                InitializeComponent();
                condition = true;
            }
            finally
            {
                if ((!condition))
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Changes the progress bar to value percent
        /// </summary>
        public void changBar(int percent, int process)
        {
            barNum = percent;
            // The designer leaves Minimum and Maximum at their defaults of 0 and 100.
            // ProgressBar.Value throws ArgumentOutOfRangeException outside that range, so percent
            // must lie between 0 and 100.
            progressBar1.Value = percent;

            // Code 0 means initializing and codes 2, 3 and 4 are the three stages. Any other code,
            // 1 included, clears the text.
            if (process == 0)
            {
                messageText.Text = "Initializing...";
            }
            else if(process == 2)
            {
                messageText.Text = "Process 1 of 3: Reading Geometries";
            }
            else if (process == 3)
            {
                messageText.Text = "Process 2 of 3: Optimizing Geometries";
            }
            else if (process == 4)
            {
                messageText.Text = "Process 3 of 3: Writing GDX File...";
            }
            else
            {
                messageText.Text = "";
            }
             // Processes pending window messages so the new value and text are painted even though
             // the caller holds the thread.
             Application.DoEvents(); 
            
        }

        protected override void
            Dispose(bool
                disposing)
        {
            try
            {
                // The component container is disposed only on explicit disposal. base.Dispose in
                // the finally runs even if that throws.
                if (disposing)
                {
                    if ((components != null))
                    {
                        components.Dispose();
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }

        private System.Windows.Forms.Label NumofProcesses;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.ComponentModel.BackgroundWorker bgWorkerBar;
        private System.Windows.Forms.Label messageText;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.ComponentModel.Container components = null;


        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(progressPercentBar));
            this.NumofProcesses = new System.Windows.Forms.Label();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.bgWorkerBar = new System.ComponentModel.BackgroundWorker();
            this.messageText = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // NumofProcesses
            // 
            this.NumofProcesses.AutoSize = true;
            this.NumofProcesses.Location = new System.Drawing.Point(161, 179);
            this.NumofProcesses.Name = "NumofProcesses";
            this.NumofProcesses.Size = new System.Drawing.Size(207, 13);
            this.NumofProcesses.TabIndex = 1;
            this.NumofProcesses.Text = "Process 1 of 4: Reading Element Materials";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(15, 31);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(358, 23);
            this.progressBar1.TabIndex = 2;
            this.progressBar1.Click += new System.EventHandler(this.progressBar1_Click);
            // 
            // bgWorkerBar
            // 
            this.bgWorkerBar.WorkerReportsProgress = true;
            this.bgWorkerBar.WorkerSupportsCancellation = true;
            this.bgWorkerBar.DoWork += new System.ComponentModel.DoWorkEventHandler(this.bgWorkerBar_DoWork);
            this.bgWorkerBar.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.bgWorkerBar_ProgressChanged);
            this.bgWorkerBar.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.bgWorkerBar_RunWorkerCompleted);
            // 
            // messageText
            // 
            this.messageText.Location = new System.Drawing.Point(12, 9);
            this.messageText.Name = "messageText";
            this.messageText.Size = new System.Drawing.Size(356, 21);
            this.messageText.TabIndex = 4;
            this.messageText.Text = "Initializing...";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(12, 89);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(356, 21);
            this.label1.TabIndex = 4;
            this.label1.Text = "Process 1 of 4: Reading Materials";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(12, 110);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(356, 21);
            this.label3.TabIndex = 4;
            this.label3.Text = "Process 2 of 4: Reading Element Geometries";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(12, 131);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(356, 21);
            this.label4.TabIndex = 4;
            this.label4.Text = "Process 3 of 4: Optimizing Geometries";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(12, 152);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(356, 21);
            this.label5.TabIndex = 4;
            this.label5.Text = "Process 4 of 4: Writing GDX File...";
            // 
            // progressPercentBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(385, 68);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.messageText);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.NumofProcesses);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "progressPercentBar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Exporting GDX File";
            this.Load += new System.EventHandler(this.progressPercentBar_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private void bgWorkerBar_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            // This runs on the worker thread. A pending cancel marks the run cancelled and reports
            // 0. Otherwise it reports the last barNum once and then requests cancellation itself.
            if (bgWorkerBar.CancellationPending)
            {
                e.Cancel = true;
                bgWorkerBar.ReportProgress(0);
            }
            else
            {
                bgWorkerBar.ReportProgress(barNum);
                bgWorkerBar.CancelAsync();
            }
        }

        private void bgWorkerBar_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            progressBar1.Value = e.ProgressPercentage;
            
            int increment = processNumber;

            // Shows processNumber as "n of 5 ...".
            NumofProcesses.Text = increment.ToString() + " of 5 ...";
        }


        private void bgWorkerBar_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // Cancelled is true when DoWork set e.Cancel.
            if (e.Cancelled == true)
            {
                NumofProcesses.Text = " Cancelled";
            }
        }

        private void CancelExporting_Click(object sender, EventArgs e)
        {
            // CancelAsync only sets CancellationPending, which DoWork checks, so it is asked only
            // while the worker runs.
            if (bgWorkerBar.IsBusy)
            {
                bgWorkerBar.CancelAsync();
            }
        }

        private void progressPercentBar_Load(object sender, EventArgs e)
        {
            this.ControlBox = false;
        }

        private void progressBar1_Click(object sender, EventArgs e)
        {

        }

        private void NumofProcesses_Click(object sender, EventArgs e)
        {

        }
    }
}
