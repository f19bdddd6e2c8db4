using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

using BelleVex.BusinessLayer.BusinessLogic;
using BelleVex.PresentationLayer.View;

using DalsaZo;
using DalsaZo.ApplicationFacade;

namespace BelleVex.PresentationLayer.Model
{
    /// <summary>
    /// Класс, содержит представление автоматического обновления приложения.
    /// </summary>
    public class AutoUpdateModel : INotifyPropertyChanged
    {
        #region Register of Property Side "Notify"

        /// <summary>
        /// Событие, вызываемое при изменении свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Уведомление об изменении свойства.
        /// </summary>
        /// <param name="fieldName">имя поля, значение которого изменилось</param>
        public void OnPropertyChanged(string fieldName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(fieldName));
        }

        #endregion

        /// <summary>
        /// Конструктор класса.
        /// </summary>
        /// <param name="updater">бизнес-логика автоматического обновления приложения</param>
        public AutoUpdateModel(AutoUpdaterLogic updater)
        {
            IsButtonsEnabled = true;
            Update = new RelayCommand(update);
            Cancel = new RelayCommand(cancel);
            Updater = updater;
            Updater.ProgressReported += OnProgressReported;
            Updater.Completed += OnUpdateComplete;
            // The setup size is fetched over the network while the model is built. A failure
            // propagates out of ShowAutoUpdateWindow into the catch of GetInfoAboutAutoUpdate.
            Label = "0 / " + Updater.GetSetupFileSize().ToString("### ### ###") + " Байт";
            OnPropertyChanged("Label");
        }

        /// <summary>
        /// Бизнес-логика автоматического обновления приложения.
        /// </summary>
        public AutoUpdaterLogic Updater { get; set; }
                
        /// <summary>
        /// Команда, запускающая процесс загрузки и установки обновления.
        /// </summary>
        public ICommand Update { get; protected set; }

        /// <summary>
        /// Выполняет загрузку и установку обновления.
        /// </summary>
        /// <param name="param">параметры команды</param>
        public void update(Object param)
        {            
            Window.Cursor = System.Windows.Input.Cursors.Wait;
            // Buttons are disabled before the download starts, so the command cannot start a
            // second download. IsButtonsEnabled is an auto-property, so the notification is raised
            // by hand.
            IsButtonsEnabled = false;
            OnPropertyChanged("IsButtonsEnabled");

            Updater.DownloadSetupFiles();
        }

        /// <summary>
        /// Команда, отменяющая запланированное обновление.
        /// </summary>
        public ICommand Cancel { get; protected set; }

        /// <summary>
        /// Выполняет отмену запланированного обновления.
        /// </summary>
        /// <param name="param">параметры команды</param>
        public void cancel(Object param)
        {
            Updater.WriteLog(DateTime.Now + ": Отменено пользователем.");
            // Closes without setting DialogResult, so ShowDialog returns false.
            Window.Close();
        }

        /// <summary>
        /// Обработка прогресса копирования файла обновления.
        /// </summary>
        /// <param name="s">объект, инициировавший событие</param>
        /// <param name="a">аргументы события прогресса копирования файла</param>
        private void OnProgressReported(object s, InitializerEventArgs a)
        {
            Label = a.Stage;
            OnPropertyChanged("Label");
            Progress = a.Progress;
            OnPropertyChanged("Progress");
        }

        /// <summary>
        /// Обработка завершения копирования файла обновления.
        /// </summary>
        /// <param name="s">объект, инициировавший событие</param>
        /// <param name="a">аргументы события завершения копирования файла</param>
        private void OnUpdateComplete(object s, InitializerEventArgs a)
        {
            Window.Cursor = System.Windows.Input.Cursors.Arrow;
            // Runs for success, error and cancellation alike. The completion arrives on the UI
            // thread through BackgroundWorker, so the window may be touched here.
            Window.DialogResult = true;
            Window.Close();
        }        

        /// <summary>
        /// Окно автоматического обновления приложения.
        /// </summary>
        public AutoUpdateWindow Window { get; set; }

        /// <summary>
        /// Текущая версия модуля.
        /// </summary>
        public string CurrentVersion { get; set; }

        /// <summary>
        /// Новая версия модуля.
        /// </summary>
        public string NewVersion { get; set; }

        /// <summary>
        /// Тескст сообщения от администратора.
        /// </summary>
        public string Message { get; set; }

        /// <summary>
        /// Видимость сообщения от администратора.
        /// </summary>
        public Visibility IsMsgVisible
        {
            get
            {
                // Computed from Message without its own notification, so Message must be set
                // before the window binds, as ShowAutoUpdateWindow does before ShowDialog.
                if (!String.IsNullOrEmpty(Message))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Информация об обновлении.
        /// </summary>
        public string ChangeLog { get; set; }

        /// <summary>
        /// Значение, указывающее, что возвращено ли окно автоматического обновления с отменой.
        /// </summary>
        public bool IsCancelUpdate { get; set; }

        /// <summary>
        /// Значение, указывающее, активны ли кнопки.
        /// </summary>
        public bool IsButtonsEnabled { get; set; }

        #region Поле "Label"

        // состояния выполнения операции
        protected string _label;

        // состояния выполнения операции
        public string Label
        {
            get { return _label; }
            set
            {
                // Assigning an equal value raises no notification.
                if (_label == value)
                    return;

                _label = value;

                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs("Label"));
            }
        }

        #endregion

        #region Поле "Progress"

        // состояния выполнения операции
        protected double _progress;

        // состояния выполнения операции
        public double Progress
        {
            get { return _progress; }
            set
            {
                // Exact double comparison: almost every buffer changes the value, so nearly every
                // report notifies.
                if (_progress == value)
                    return;

                _progress = value;

                if (PropertyChanged != null)
                    PropertyChanged(this,
                        new PropertyChangedEventArgs("Progress"));
            }
        }
        #endregion
    }
}
