using System;

namespace DalsaZo.ApplicationFacade
{
	/// <summary>
	/// Длительная операция в фоне (создание БД, обновление, экспорт), сообщающая о ходе работы.
	/// </summary>
	public interface IInitializer : IDisposable
	{
		event InitializerEventHandler ProgressReported;
		event InitializerEventHandler Completed;
		void Initialize(bool suppressExceptions = false);
		void Cancel();
	}

	/// <summary>
	/// Создает инициализатор БД.
	/// </summary>
	public interface IInitializationWorkflow
	{
		IInitializer CreateInitializer();
	}

	public delegate void InitializerEventHandler(object sender, InitializerEventArgs e);

	/// <summary>
	/// Этап, процент выполнения, признак успеха и текст ошибки операции.
	/// </summary>
	public class InitializerEventArgs : EventArgs
	{
		public string Stage { get; set; }
		public double Progress { get; set; }
		public bool Successful { get; set; }
		public string ErrorInfo { get; set; }

		public InitializerEventArgs()
		{
		}

		public InitializerEventArgs(string stage, double progress, bool successful, string errorInfo)
		{
			Stage = stage;
			Progress = progress;
			Successful = successful;
			ErrorInfo = errorInfo;
		}
	}
}
