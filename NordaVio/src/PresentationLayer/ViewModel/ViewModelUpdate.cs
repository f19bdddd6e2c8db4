/*
 * Starts the database update as soon as it is built and relays UpdaterLogic's events into
 * UpdateModel. Each progress message is appended to LogText, success sets the completion and
 * button flags, and failure shows an error box and closes the first application window.
 */
using System.ComponentModel;
using System.Windows;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Windows.Input;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using CaltaVia;
using CaltaVia.Migrations;
using NordaVio.BusinessLayer.BusinessLogic;
using DevExpress.Xpf.Core;
using NordaVio.PresentationLayer.Model;

namespace NordaVio.PresentationLayer.ViewModel
{
	/// <summary>
	///  ClassName: ViewModelUpdate
	///  Description: ViewModel for Updating Database
	/// </summary>
	public class ViewModelUpdate : IViewModelUpdate, INotifyPropertyChanged
	{
		public UpdateModel Model { get; set; }

		public ViewModelUpdate(UpdateModel model)
		{
			Model = model;
			Close = new RelayCommand(close);

			// UpdateDb reads Model, so Model must be set first.
			UpdateDb();
		}

		public void UpdateDb()
		{
			UpdaterLogic updater = new UpdaterLogic();

			// BackgroundWorker raises these callbacks on the thread that started it when that
			// thread has a synchronization context, such as the WPF UI thread.
			updater.ProgressReported += delegate(object s, InitializerEventArgs a)
			{
				Model.LogText = a.Stage;
				Model.OnPropertyChanged("LogText");
			};

			updater.Completed += delegate(object s, InitializerEventArgs a)
			{
				if (a.Successful)
				{
					Model.IsCompletedUpdate = true;
					Model.OnPropertyChanged("IsCompletedUpdate");
					// The window has no title-bar close button: its Close button is enabled once the update ends.
					Model.IsButtonsEnabled = true;
					Model.OnPropertyChanged("IsButtonsEnabled");
				}
				else
				{
					DXMessageBox.Show(a.ErrorInfo, "Ошибка обновления", MessageBoxButton.OK, MessageBoxImage.Error);
					// Windows[0] is the first open window of the application, which is not
					// necessarily this update window.
					Application.Current.Windows[0].Close();
				}
			};

			// GetDBPath gives the folder that holds the database; UpdaterLogic joins it with
			// Common.DbName to form the .sdf path.
			updater.Update(Model.OldVersion, Common.GetDBPath());

		}

		#region Buttons Commads
		public ICommand Close { get; set; }

		/// <summary>
		/// The parameter must be the Window; any other value makes the as cast give null, and the
		/// Close call then throws.
		/// </summary>
		public void close(object param)
		{
			(param as Window).Close();
		}
		#endregion Buttons Commads

		#region События
		public event PropertyChangedEventHandler PropertyChanged;

		public void OnPropertyChanged(string fieldName)
		{
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs(fieldName));
		}
		#endregion События


	}
}
