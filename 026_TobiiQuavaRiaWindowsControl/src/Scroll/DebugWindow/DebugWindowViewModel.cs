/*
 * Holds the text shown by the debug window: each error the scanner worker reports replaces Output
 * with its message and stack trace, and the setter raises PropertyChanged only when the text
 * actually changes.
 */
using System;
using System.ComponentModel;
using Tobii.QuavaRia.WindowsControl.Scroll.Scrollables;

namespace Tobii.QuavaRia.WindowsControl.Scroll.DebugWindow
{
	public class DebugWindowViewModel : INotifyPropertyChanged
	{
		public DebugWindowViewModel(ScrollableScannerWorker sw)
		{
			sw.InternalError += sw_InternalError;
		}

		private void sw_InternalError(object sender, ScrollableScannerWorkerErrorEventArgs e)
		{
			Output = e.Exception.Message + Environment.NewLine + e.Exception.StackTrace;
		}

		private void OnScanResult(object sender, ScrollScanResultEventArgs e)
		{
			Output = e.Text;
		}

		private string _output = "";
		public string Output
		{
			get { return _output; }
			set
			{
				// An equal string raises no event, for example when the same error is reported
				// twice in a row.
				if (value != _output)
				{
					_output = value;
					OnPropertyChanged("Output");
				}
			}
		}

		public void ShowDebugWindow()
		{
			// Each call opens a new window bound to this same view model.
			var window = new DebugWindow(this);
			window.Show();
		}

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
