/*
 * Shows a progress dialog that runs queued exporters one after another on a worker thread, while a
 * 100 ms UI timer copies their state onto the controls. Exporters must be added before the form is
 * shown, since OnShown starts the thread. The worker writes status, progress, file name and
 * coloured output lines into shared fields under a lock on m_progressOutput, and UpdateProgress
 * drains them into the rich text box. Once the thread has stopped, the Done button is enabled and
 * labelled Done or Failed from the last exporter's result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace ToolFramework
{
	public class ExportMultipleDocumentsForm : Form
	{
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonAbort;
		private System.Windows.Forms.Label labelExporting;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label labelStatus;
		private System.Windows.Forms.RichTextBox textBoxDetails;
		private System.Windows.Forms.Button buttonDone;

		/// <summary>
		/// The worker thread dequeues from this queue; AddExporter fills it beforehand.
		/// </summary>
		private Queue<IExporter>		m_exporters = new Queue<IExporter>();
		private IExporter				m_currentExporter = null;
		/// <summary>
		/// Also serves as the lock object for the progress, status and file fields that the worker
		/// writes and the UI reads.
		/// </summary>
		private List<IExporter.ExportOutput>	m_progressOutput = new List<IExporter.ExportOutput>();
		private int						m_progressValue = 0;
		private string					m_progressStatus = "";
		private string					m_exportFile = "";
		private bool					m_abort = false;
		private Thread					m_thread = null;
		private System.Windows.Forms.Timer	m_progressTimer;
		private int m_numExporters = 0;

		public ExportMultipleDocumentsForm()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.buttonAbort = new System.Windows.Forms.Button();
			this.labelExporting = new System.Windows.Forms.Label();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.labelStatus = new System.Windows.Forms.Label();
			this.textBoxDetails = new System.Windows.Forms.RichTextBox();
			this.buttonDone = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// buttonAbort
			// 
			this.buttonAbort.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonAbort.Location = new System.Drawing.Point(319, 238);
			this.buttonAbort.Name = "buttonAbort";
			this.buttonAbort.Size = new System.Drawing.Size(75, 23);
			this.buttonAbort.TabIndex = 0;
			this.buttonAbort.Text = "&Cancel";
			this.buttonAbort.UseVisualStyleBackColor = true;
			this.buttonAbort.Click += new System.EventHandler(this.buttonAbort_Click);
			// 
			// labelExporting
			// 
			this.labelExporting.AutoSize = true;
			this.labelExporting.Location = new System.Drawing.Point(12, 9);
			this.labelExporting.Name = "labelExporting";
			this.labelExporting.Size = new System.Drawing.Size(63, 13);
			this.labelExporting.TabIndex = 1;
			this.labelExporting.Text = "Exporting ...";
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(15, 34);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(481, 23);
			this.progressBar.TabIndex = 2;
			// 
			// labelStatus
			// 
			this.labelStatus.AutoSize = true;
			this.labelStatus.ForeColor = System.Drawing.SystemColors.ActiveCaption;
			this.labelStatus.Location = new System.Drawing.Point(25, 68);
			this.labelStatus.Name = "labelStatus";
			this.labelStatus.Size = new System.Drawing.Size(37, 13);
			this.labelStatus.TabIndex = 3;
			this.labelStatus.Text = "Status";
			// 
			// textBoxDetails
			// 
			this.textBoxDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.textBoxDetails.Location = new System.Drawing.Point(15, 84);
			this.textBoxDetails.Name = "textBoxDetails";
			this.textBoxDetails.ReadOnly = true;
			this.textBoxDetails.Size = new System.Drawing.Size(480, 148);
			this.textBoxDetails.TabIndex = 6;
			this.textBoxDetails.Text = "";
			this.textBoxDetails.LinkClicked += new System.Windows.Forms.LinkClickedEventHandler(this.textBoxDetails_LinkClicked);
			// 
			// buttonDone
			// 
			this.buttonDone.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.buttonDone.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonDone.Enabled = false;
			this.buttonDone.Location = new System.Drawing.Point(419, 237);
			this.buttonDone.Name = "buttonDone";
			this.buttonDone.Size = new System.Drawing.Size(75, 23);
			this.buttonDone.TabIndex = 7;
			this.buttonDone.Text = "&Done";
			this.buttonDone.UseVisualStyleBackColor = true;
			this.buttonDone.Click += new System.EventHandler(this.buttonDone_Click);
			// 
			// ExportMultipleDocumentsForm
			// 
			this.AcceptButton = this.buttonDone;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonAbort;
			this.ClientSize = new System.Drawing.Size(510, 273);
			this.ControlBox = false;
			this.Controls.Add(this.buttonDone);
			this.Controls.Add(this.textBoxDetails);
			this.Controls.Add(this.labelStatus);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.labelExporting);
			this.Controls.Add(this.buttonAbort);
			this.Name = "ExportMultipleDocumentsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Export Multiple Documents";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public void AddExporter( IExporter exporter )
		{
			m_exporters.Enqueue( exporter );
			// Keeps the total so overall progress can still be computed after items have been
			// dequeued.
			m_numExporters = m_exporters.Count;
		}

		/// <summary>
		/// The timer ticks on the UI thread, so UpdateProgress can touch controls; it is started
		/// before the worker so polling covers the whole run.
		/// </summary>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			m_progressTimer = new System.Windows.Forms.Timer();
			m_progressTimer.Interval = 100;
			m_progressTimer.Tick += new EventHandler(progressTimer_Tick);
			m_progressTimer.Start();
			m_thread = new Thread( DoExport );
			m_thread.Name = "Export Thread";
			m_thread.Start();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			if ( m_progressTimer != null )
			{
				m_progressTimer.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Flushes pending output, then sets the abort flag and blocks the UI thread until the
		/// worker sees the flag after its current step and returns.
		/// </summary>
		void buttonAbort_Click(object sender, EventArgs e)
		{
			m_progressTimer.Stop();
			UpdateProgress();
			m_abort = true;
			m_thread.Join();
			this.Close();
		}

		void progressTimer_Tick(object sender, EventArgs e)
		{
			UpdateProgress();
		}

		private void textBoxDetails_LinkClicked( object sender, LinkClickedEventArgs e )
		{
			// Strips a file:\\\ prefix from the clicked link and opens the containing folder in
			// Explorer, but only if that folder exists.
			string dir = System.IO.Path.GetDirectoryName(e.LinkText.Replace(@"file:\\\",""));
			if ( System.IO.Directory.Exists( dir ) )
			{
				System.Diagnostics.Process.Start("Explorer.exe", dir);
			}
		}

		private void UpdateProgress()
		{
			lock( m_progressOutput )
			{
				progressBar.Value = m_progressValue;
				this.labelStatus.Text = m_progressStatus;
				this.labelExporting.Text = String.Format( "Exporting to {0}...", m_exportFile );

				while(m_progressOutput.Count > 0)
				{
					string line = m_progressOutput[0].line.Replace("\r","");
					LogFile.Print(line);
					this.textBoxDetails.AppendText( line );
					// Selects just the line that was appended so that SelectionColor applies the
					// entry's colour to it alone.
					this.textBoxDetails.Select(textBoxDetails.TextLength - line.Length, line.Length);
					this.textBoxDetails.SelectionColor = m_progressOutput[0].color;
					this.textBoxDetails.AppendText("\r\n");
					m_progressOutput.RemoveAt(0);
				}
			}
			// The state shown here comes from m_currentExporter alone; because DoExport stops at
			// the first failure, a failed run ends on the failing exporter.
			if ( m_thread.ThreadState == System.Threading.ThreadState.Stopped )
			{
				this.labelStatus.Text = ( m_currentExporter != null && m_currentExporter.Result != IExporter.eResult.Success ) ? "Failed" : "Done";
				buttonAbort.Enabled = false;
				buttonDone.Enabled = true;
				buttonDone.Text = ( m_currentExporter != null && m_currentExporter.Result != IExporter.eResult.Success ) ? "Failed" : "Done";
				buttonDone.ForeColor = ( m_currentExporter != null && m_currentExporter.Result != IExporter.eResult.Success ) ? Color.Red : Color.Green;
			}
		}

		private void DoExport()
		{
			while ( m_exporters.Count > 0 )
			{
				m_currentExporter = m_exporters.Dequeue();
				try
				{
					m_currentExporter.StartExport();

					while ( m_currentExporter.Result == IExporter.eResult.Exporting && m_abort == false )
					{
						List<IExporter.ExportOutput> output = m_currentExporter.StepExport();

						lock( m_progressOutput )
						{
							if ( output != null )
							{
								m_progressOutput.AddRange( output );
							}
							m_progressStatus = m_currentExporter.Status;
							// Overall percent is the current exporter's progress plus 100 for each
							// finished one, divided by the total. With 3 exporters, during the
							// second (one still queued) at 50%, this gives (50 + (3-1-1)*100)/3 =
							// 50.
							m_progressValue = (int)(( (float)(m_currentExporter.Progress + ( m_numExporters - m_exporters.Count - 1 ) * 100) / m_numExporters ) );
							m_exportFile = m_currentExporter.Filename;
						}
					}

					// Marking an aborted exporter as failed makes the dialog show Failed and stops
					// the queue below.
					if ( m_abort )
					{
						m_currentExporter.Result = IExporter.eResult.Fail;
					}
				}
				catch( Exception ex )
				{
					IExporter.ExportOutput output;
					output.line = String.Format("Exception during export: {0}", ex.ToString());
					output.color = Color.Red;

					lock( m_progressOutput )
					{
						m_progressOutput.Add( output );
					}
					m_currentExporter.Result = IExporter.eResult.Fail;
				}
				finally
				{
					m_currentExporter.EndExport();
					// Counts this exporter as complete: with 3 exporters, after the second one
					// this gives (100 + 100)/3 = 66.
					m_progressValue = (int)(( (float)(100 + ( m_numExporters - m_exporters.Count - 1 ) * 100) / m_numExporters ) );
				}

				// A failure or abort ends the whole run, leaving any later exporters in the queue
				// unstarted.
				if ( m_currentExporter.Result == IExporter.eResult.Fail )
				{
					return;
				}
			}
		}

		private void buttonDone_Click(object sender, EventArgs e)
		{
			Close();
		}
	}
}
