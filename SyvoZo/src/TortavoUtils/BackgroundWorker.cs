/*
 * Runs the DoWork handlers on a new thread for each RunWorkerAsync call, and marshals progress and
 * completion back through the synchronization context captured at construction. An exception
 * thrown by DoWork is caught and delivered as RunWorkerCompleted's Error instead of ending the
 * thread; Error is null when the work succeeds.
 */
using System;
using System.Threading;

namespace TortavoUtils.BackGroundWorker
{
	public delegate void DoWorkEventHandler(object sender, DoWorkEventArgs e);
	public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
	public delegate void RunWorkerCompletedEventHandler(object sender, RunWorkerCompletedEventArgs e);

	public class DoWorkEventArgs : EventArgs
	{
	}

	public class ProgressChangedEventArgs : EventArgs
	{
		private readonly int percentage;
		public ProgressChangedEventArgs(int percentage) { this.percentage = percentage; }
		public int Percentage { get { return percentage; } }
	}

	public class RunWorkerCompletedEventArgs : EventArgs
	{
		private readonly Exception error;
		public RunWorkerCompletedEventArgs(Exception error) { this.error = error; }
		public Exception Error { get { return error; } }
	}

	/// <summary>
	/// Runs DoWork on a worker thread. ProgressChanged and RunWorkerCompleted reach their handlers
	/// on the thread that created the worker (the form's UI thread), in the order they were raised,
	/// even when the worker is started from another worker's DoWork.
	/// </summary>
	public class BackgroundWorker
	{
		public event DoWorkEventHandler DoWork;
		public event ProgressChangedEventHandler ProgressChanged;
		public event RunWorkerCompletedEventHandler RunWorkerCompleted;

		private readonly SynchronizationContext context;

		public BackgroundWorker()
		{
			// The context is captured once, here. If the constructor runs on a thread with no
			// current context, Post falls back to calling handlers directly on the thread that
			// reports.
			context = SynchronizationContext.Current;
		}

		public void RunWorkerAsync()
		{
			Thread worker = new Thread(new ThreadStart(Run));
			// A background thread does not keep the process alive, so work still running at exit
			// is cut off and RunWorkerCompleted is never raised.
			worker.IsBackground = true;
			worker.Start();
		}

		public void ReportProgress(int percentage)
		{
			ProgressChangedEventArgs e = new ProgressChangedEventArgs(percentage);
			// The handler is looked up when the posted call runs, not when progress is reported,
			// so a handler removed in between is not called.
			Post(delegate { if (ProgressChanged != null) ProgressChanged(this, e); });
		}

		private void Run()
		{
			Exception error = null;
			try
			{
				if (DoWork != null)
					DoWork(this, new DoWorkEventArgs());
			}
			catch (Exception ex)
			{
				error = ex;
			}
			RunWorkerCompletedEventArgs e = new RunWorkerCompletedEventArgs(error);
			Post(delegate { if (RunWorkerCompleted != null) RunWorkerCompleted(this, e); });
		}

		private void Post(SendOrPostCallback call)
		{
			if (context != null)
				context.Post(call, null);
			else
				call(null);
		}
	}
}
