/*
 * Holds the update window's state. Setting LogText appends the value as a new line instead of
 * replacing the text, and raises PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace NordaVio.PresentationLayer.Model
{
	public class UpdateModel: IUpdateModel, INotifyPropertyChanged
	{
		public UpdateModel(Version oldVersion, Version newVersion)
		{
			OldVersion = oldVersion;
			NewVersion = newVersion;
			IsCompletedUpdate = false;
		}

		public Version OldVersion { get; set; }
		public Version NewVersion { get; set; }
		public bool IsButtonsEnabled { get; set; }
		public bool IsCompletedUpdate { get; set; }

		private string _LogText { get; set; }

		public string LogText
		{
			get
			{
				return _LogText;
			}
			set
			{
				// A value starting with '#' replaces the last line, so "a\r\nb\r\n" plus "#c"
				// gives "a\r\nc\r\n". An empty value throws on value[0].
				if (value[0] == '#')
				{ 
					_LogText = _LogText.Remove(_LogText.LastIndexOf(Environment.NewLine, _LogText.Length - 2) + 2);
					value = value.Substring(1);
				}
				_LogText = _LogText + value + Environment.NewLine;
				OnPropertyChanged("LogText");
			}
		}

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
