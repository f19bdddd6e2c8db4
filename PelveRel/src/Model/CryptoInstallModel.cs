/*
 * Installs a personal certificate from removable media. ContName names both the container and the
 * .cer file, and the Install command is enabled only while ContName is non-empty. install looks
 * for the drive and the CryptoPro CSP path before it attempts installation, then reports the
 * outcome in a message box.
 */
using System.Windows;
using System.Windows.Input;
using DalsaZo;
using DevExpress.Xpf.Core;
using DraroRo;

namespace PelveRel.Model
{
    /// <summary>
    /// Модель окна установки личного сертификата (frmCryptoInstall): сертификат "имя контейнера.cer" с флеш-накопителя
    /// ставится в контейнер КриптоПро CSP.
    /// </summary>
    public class CryptoInstallModel : ModelBase
    {
        private string _ContName;

        public CryptoInstallModel()
        {
            // The command's availability rests on ContName alone; a name made only of spaces
            // passes this check.
            Install = new RelayCommand(install, p => !string.IsNullOrEmpty(ContName));
        }

        /// <summary>Имя контейнера (и файла сертификата на носителе)</summary>
        public string ContName
        {
            get { return _ContName; }
            set
            {
                if (_ContName != value)
                {
                    _ContName = value;
                    RaisePropertyChanged("ContName");
                }
            }
        }

        public ICommand Install { get; private set; }

        /// <summary>Параметр команды - окно; после успешной установки оно закрывается.</summary>
        private void install(object param)
        {
            string drive = CryptoLogic.IsFlashDriveInstalled(ContName);
            string cspTest = CryptoLogic.GetCryptoProPath();
            // The checks are ordered so that the first failure wins: no drive, then no CSP path,
            // then a failed install. Both lookups above always run, but installation is attempted
            // only when both succeeded.
            string error = drive == null ? "Не найден съемный носитель с файлом " + ContName + ".cer."
                : string.IsNullOrEmpty(cspTest) ? "Не найден КриптоПро CSP."
                : !CryptoLogic.InstallCertPersonal(drive, cspTest, ContName) ? "Сертификат не установлен. Подробности в файле " + CryptoLogic.LogFileName + "."
                : null;
            if (error != null)
            {
                DXMessageBox.Show(error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            DXMessageBox.Show("Личный сертификат установлен.", "Установка сертификата", MessageBoxButton.OK, MessageBoxImage.Information);
            // If the command parameter is not a Window, the window stays open after the success
            // message.
            var window = param as Window;
            if (window != null) window.Close();
        }
    }
}
