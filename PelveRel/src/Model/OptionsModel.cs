/*
 * Backs a settings window: it exposes bindable calculation, Moscow OKATO, auto-update and proxy
 * options, plus Save, Defaults and Cancel commands. The constructor fills the Moscow OKATO list
 * from the business layer, then LoadSettings copies the persisted Properties.Settings.Default
 * values into the properties. Save checks the OKATO choice, then SaveChanges writes the values
 * back to the settings store and, for the calculation options, also to the static CommonHelper
 * copies, persists them and calls the business layer's CLLoadSettings. Defaults resets the store,
 * reloads it into the model and saves it at once, while Cancel closes the window without writing
 * anything.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using PelveRel.Utils;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;
using System.Linq;
using PelveRel.Model.Shared;
using System.Collections.ObjectModel;
using CaltaVia;

namespace PelveRel.Model
{
    /// <summary>
    /// Модель настроек
    /// </summary>
    public class OptionsModel : ModelBase
    {
        /// <summary>
        /// Свойство - Применять коэффициент (0,25) к городским объектам
        /// </summary>
        public bool CalcUseMGFon
        {
            // Each property stores its value in a private backing field and notifies bindings
            // through RaisePropertyChanged with its own name as a string literal, so renaming a
            // property means editing that literal too.
            get { return calcUseMGFon; }
            set
            {
                // Notification fires only on a real change; setting the same value again is
                // silent, which is why LoadSettings raises some notifications explicitly.
                if (calcUseMGFon != value)
                {
                    calcUseMGFon = value;
                    RaisePropertyChanged("CalcUseMGFon");
                }
            }
        }
        /// <summary>
        /// Свойство - Применять коэффициент (0,25) к объектам других регионов
        /// </summary>
        public bool CalcUseLowCoeffOnForeignObjs
        {
            get { return calcUseLowCoeffOnForeignObjs; }
            set
            {
                if (calcUseLowCoeffOnForeignObjs != value)
                {
                    calcUseLowCoeffOnForeignObjs = value;
                    RaisePropertyChanged("CalcUseLowCoeffOnForeignObjs");
                }
            }
        }

        /// <summary>
        /// Свойство - Подписывать все страницы расчета категории на которых еъесть расчитанные видищ
        /// </summary>
        public bool SignAllCalcPages
        {
            get { return signAllCalcPages; }
            set
            {
                if (signAllCalcPages != value)
                {
                    signAllCalcPages = value;
                    RaisePropertyChanged("SignAllCalcPages");
                }
            }
        }

        /// <summary>
        /// Свойство - Разделить вредные вещества из отходов на 2 листа
        /// </summary>
        public bool SeparateWastePollutions
        {
            get { return separateWastePollutions; }
            set
            {
                if (separateWastePollutions != value)
                {
                    separateWastePollutions = value;
                    RaisePropertyChanged("SeparateWastePollutions");
                }
            }
        }

        /// <summary>
        /// Свойство - Расчет категории: Создавать файл без нормативов ПДВ и ВСВ
        /// </summary>
        public bool CalcCreateSeparateWthoutLimits
        {
            get { return calcCreateSeparateWthoutLimits; }
            set
            {
                if (calcCreateSeparateWthoutLimits != value)
                {
                    calcCreateSeparateWthoutLimits = value;
                    RaisePropertyChanged("CalcCreateSeparateWthoutLimits");
                }
            }
        }

        /// <summary>
        /// Свойство - расчет ПНВ: применить повышающий коэффициент к отходам вскрыши
        /// </summary>
        public bool CalcUseHighCfFbMining
        {
            get { return calcUseHighCfFbMining; }
            set
            {
                if (calcUseHighCfFbMining != value)
                {
                    calcUseHighCfFbMining = value;
                    RaisePropertyChanged("CalcUseHighCfFbMining");
                }
            }
        }

        /// <summary>
        /// Свойство - расчет ПНВ: применить повышающий коэффициент к отходам горно-обогатительного производства
        /// </summary>
        public bool CalcUseHighCfFbProcessing
        {
            get { return calcUseHighCfFbProcessing; }
            set
            {
                if (calcUseHighCfFbProcessing != value)
                {
                    calcUseHighCfFbProcessing = value;
                    RaisePropertyChanged("CalcUseHighCfFbProcessing");
                }
            }
        }

        /// <summary>
        /// Свойство - расчет ПНВ: применить повышающий коэффициент к опасным отходам (пром.блоки и т.п.)
        /// </summary>
        public bool CalcUseHighCfFbOther
        {
            get { return calcUseHighCfFbOther; }
            set
            {
                if (calcUseHighCfFbOther != value)
                {
                    calcUseHighCfFbOther = value;
                    RaisePropertyChanged("CalcUseHighCfFbOther");
                }
            }
        }

        /// <summary>
        /// Использовать 2020 год в 7 графе расчета ПНВУ
        /// </summary>
        public bool CalcConstLimit
        {
            get { return calcConstLimit; }
            set
            {
                if (calcConstLimit != value)
                {
                    calcConstLimit = value;
                    RaisePropertyChanged("CalcConstLimit");
                }
            }
        }

        /// <summary>
        /// Список ОКАТО (Москва)
        /// </summary>
        public ObservableCollection<OkatoRowModel> MskOkatos
        {
            get { return mskOkatos; }
            set
            {
                // Reference comparison: replacing the collection with a new instance notifies, but
                // adding or removing rows is reported by the ObservableCollection itself, not by
                // this setter.
                if (mskOkatos != value)
                {
                    mskOkatos = value;
                    RaisePropertyChanged("MskOkatos");
                }
            }
        }

        /// <summary>
        /// Свойство - Использовать общее ОКАТО для всех объектов Москвы
        /// </summary>
        public bool UseCommonOkatoMsk
        {
            get { return useCommonOkatoMsk; }
            set
            {
                if (useCommonOkatoMsk != value)
                {
                    useCommonOkatoMsk = value;
                    RaisePropertyChanged("UseCommonOkatoMsk");
                }
            }
        }

        /// <summary>
        /// Свойство - Выбранное ОКАТО (при useCommonOkatoMsk = true === проставявиться во все объекты Москвы при расчете)
        /// </summary>
        public string CommonOkatoMskId
        {
            get { return commonOkatoMskId; }
            set
            {
                // String comparison is by value, so null and an empty string count as different
                // values and both trigger a notification.
                if (commonOkatoMskId != value)
                {
                    commonOkatoMskId = value;
                    RaisePropertyChanged("CommonOkatoMskId");
                }
            }
        }

        /// <summary>
        /// Свойство - Проверять при запуске наличие обновлений
        /// </summary>
        public bool IsAutoUpdate
        {
            get { return isAutoUpdate; }
            set
            {
                if (isAutoUpdate != value)
                {
                    isAutoUpdate = value;
                    RaisePropertyChanged("IsAutoUpdate");
                }
            }
        }

        /// <summary>
        /// Свойство - Использовать свойства прокси-сервера
        /// </summary>
        public bool ProxyEnabled
        {
            get { return proxyEnabled; }
            set
            {
                if (proxyEnabled != value)
                {
                    proxyEnabled = value;
                    RaisePropertyChanged("ProxyEnabled");
                }
            }
        }

        /// <summary>
        /// Свойство - Хост прокси-сервера
        /// </summary>
        public string ProxyServer
        {
            get { return proxyServer; }
            set
            {
                if (proxyServer != value)
                {
                    proxyServer = value;
                    RaisePropertyChanged("ProxyServer");
                }
            }
        }

        /// <summary>
        /// Свойство - Порт прокси-сервера
        /// </summary>
        public int? ProxyPort
        {
            get { return proxyPort; }
            set
            {
                // Nullable comparison: null and 0 are different values here, even though
                // SaveChanges stores null as 0.
                if (proxyPort != value)
                {
                    proxyPort = value;
                    RaisePropertyChanged("ProxyPort");
                }
            }
        }

        /// <summary>
        /// Свойство - Пользователь прокси-сервера
        /// </summary>
        public string ProxyUser
        {
            get { return proxyUser; }
            set
            {
                if (proxyUser != value)
                {
                    proxyUser = value;
                    RaisePropertyChanged("ProxyUser");
                }
            }
        }

        /// <summary>
        /// Свойство - Пароль прокси-сервера
        /// </summary>
        public string ProxyPass
        {
            get { return proxyPass; }
            set
            {
                if (proxyPass != value)
                {
                    proxyPass = value;
                    RaisePropertyChanged("ProxyPass");
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public OptionsModel()
        {
            // The commands are created before any settings are read, so they are in place by the
            // time the window binds to the model.
            Cancel = new RelayCommand(cancel);
            Save = new RelayCommand(save);
            Defaults = new RelayCommand(defaults);
            // Each business-layer OKATO entity is projected to a row model with its id, name, code
            // and parent id; reading a.Parent.Id requires every returned entity to have a non-null
            // Parent.
            MskOkatos = new ObservableCollection<OkatoRowModel>(ApplicationFacade.TheBusinessLayer.GeneralLogic.GetMskOkatos(t => t.Select(a => new OkatoRowModel
            {
                Id = a.Id,
                Name = a.Name,
                Code = a.Code,
                ParentId = a.Parent.Id
            })));
            // Settings are loaded after the OKATO list is built, so the list already exists when
            // CommonOkatoMskId is assigned.
            LoadSettings();
        }

        /// <summary>
        /// Copies every persisted option into the matching property; it is also called by defaults
        /// right after the store is reset.
        /// </summary>
        void LoadSettings()
        {
            CalcUseMGFon = Properties.Settings.Default.CalcUseMGFon;
            // The explicit notification refreshes bindings even when the loaded value equals the
            // field's current value, a case in which the setter itself stays silent.
            RaisePropertyChanged("CalcUseMGFon");

            CalcUseLowCoeffOnForeignObjs = Properties.Settings.Default.CalcUseLowCoeffOnForeignObjs;
            RaisePropertyChanged("CalcUseLowCoeffOnForeignObjs");

            SignAllCalcPages = Properties.Settings.Default.SignAllCalcPages;
            RaisePropertyChanged("SignAllCalcPages");

            SeparateWastePollutions = Properties.Settings.Default.SeparateWastePollutions;
            RaisePropertyChanged("SeparateWastePollutions");

            CalcCreateSeparateWthoutLimits = Properties.Settings.Default.CalcCreateSeparateWthoutLimits;
            RaisePropertyChanged("CalcCreateSeparateWthoutLimits");

            CalcConstLimit = Properties.Settings.Default.CalcConstLimit;
            RaisePropertyChanged("CalcConstLimit");

            // UseCommonOkatoMsk gets no explicit notification here and relies on the setter alone.
            UseCommonOkatoMsk = Properties.Settings.Default.UseCommonOkatoMsk;
            CommonOkatoMskId = Properties.Settings.Default.CommonOkatoMskId;
            RaisePropertyChanged("CommonOkatoMskId");

            CalcUseHighCfFbMining = Properties.Settings.Default.CalcUseHighCfFbMining;
            RaisePropertyChanged("CalcUseHighCfFbMining");
            CalcUseHighCfFbProcessing = Properties.Settings.Default.CalcUseHighCfFbProcessing;
            RaisePropertyChanged("CalcUseHighCfFbProcessing");
            CalcUseHighCfFbOther = Properties.Settings.Default.CalcUseHighCfFbOther;
            RaisePropertyChanged("CalcUseHighCfFbOther");

            IsAutoUpdate = Properties.Settings.Default.IsAutoUpdate;
            RaisePropertyChanged("IsAutoUpdate");

            // ProxyEnabled, ProxyPort, ProxyUser and ProxyPass likewise rely only on their setters
            // for notification.
            ProxyEnabled = Properties.Settings.Default.ProxyEnabled;
            ProxyServer = Properties.Settings.Default.ProxyServer;
            RaisePropertyChanged("ProxyServer");

            // The settings store keeps the port as a plain number with 0 meaning no port; for
            // example, a stored 8080 becomes ProxyPort 8080, while a stored 0 becomes null so the
            // field shows empty.
            if (Properties.Settings.Default.ProxyPort != 0)
                ProxyPort = Properties.Settings.Default.ProxyPort;
            else
                ProxyPort = null;

            ProxyUser = Properties.Settings.Default.ProxyUser;
            // The password is kept in the store in the form produced by AppHelper.Protect and is
            // turned back into plain text here with AppHelper.UnProtect before it is shown.
            ProxyPass = AppHelper.UnProtect(Properties.Settings.Default.ProxyPass);
        }

        /// <summary>
        /// Сохранить
        /// </summary>
        public ICommand Save
        {
            // Bound to the window's save action; the command is created in the constructor and
            // wraps the save method.
            get { return saveCommand; }
            set
            {
                if (saveCommand != value)
                {
                    saveCommand = value;
                    RaisePropertyChanged("Save");
                }
            }
        }

        /// <summary>
        /// Command handler; param must be the settings Window, because on success it is cast and
        /// closed.
        /// </summary>
        public void save(object param)
        {
            // A common Moscow OKATO may only be saved together with a chosen id; with the flag on
            // and the id null or empty, an error box appears, nothing is written and the window
            // stays open for correction.
            if (UseCommonOkatoMsk && string.IsNullOrEmpty(CommonOkatoMskId))
            {
                DXMessageBox.Show("Не указано ОКАТО для объектов г. Москвы!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Values are persisted before the window closes, so a failure inside SaveChanges
            // leaves the window open.
            SaveChanges();
            (param as Window).Close();
        }

        /// <summary>
        /// Writes the model back in three places: the persisted settings, the static CommonHelper
        /// fields for the calculation and OKATO options, and finally the business layer through
        /// CLLoadSettings once the store is saved.
        /// </summary>
        void SaveChanges()
        {
            // Each chained assignment gives the settings entry and the CommonHelper field the same
            // value, so later calculations see the change without a restart.
            Properties.Settings.Default.CalcUseMGFon = CommonHelper.CalcUseMGFon = CalcUseMGFon;
            Properties.Settings.Default.CalcUseLowCoeffOnForeignObjs = CommonHelper.CalcUseLowCoeffOnForeignObjs = CalcUseLowCoeffOnForeignObjs;
            Properties.Settings.Default.SignAllCalcPages = CommonHelper.SignAllCalcPages = SignAllCalcPages;
            Properties.Settings.Default.SeparateWastePollutions = CommonHelper.SeparateWastePollutions = SeparateWastePollutions;
            Properties.Settings.Default.CalcCreateSeparateWthoutLimits = CommonHelper.CalcCreateSeparateWthoutLimits = CalcCreateSeparateWthoutLimits;
            Properties.Settings.Default.CalcConstLimit = CommonHelper.CalcConstLimit = CalcConstLimit;
            Properties.Settings.Default.UseCommonOkatoMsk = CommonHelper.UseCommonOkatoMsk = UseCommonOkatoMsk;
            Properties.Settings.Default.CommonOkatoMskId = CommonHelper.CommonOkatoMskId = CommonOkatoMskId;
            Properties.Settings.Default.CalcUseHighCfFbMining = CommonHelper.CalcUseHighCfFbMining = CalcUseHighCfFbMining;
            Properties.Settings.Default.CalcUseHighCfFbProcessing = CommonHelper.CalcUseHighCfFbProcessing = CalcUseHighCfFbProcessing;
            Properties.Settings.Default.CalcUseHighCfFbOther = CommonHelper.CalcUseHighCfFbOther = CalcUseHighCfFbOther;
            // IsAutoUpdate and the proxy options go only to the settings store; CommonHelper
            // receives no copy of them.
            Properties.Settings.Default.IsAutoUpdate = IsAutoUpdate;

            Properties.Settings.Default.ProxyEnabled = ProxyEnabled;
            Properties.Settings.Default.ProxyServer = ProxyServer;
            // The reverse of the mapping in LoadSettings: a null port is stored as 0, so a port of
            // 0 cannot be kept as a real value.
            Properties.Settings.Default.ProxyPort = ProxyPort ?? 0;
            Properties.Settings.Default.ProxyUser = ProxyUser;
            // The password is passed through AppHelper.Protect before storing, matching the
            // UnProtect call in LoadSettings.
            Properties.Settings.Default.ProxyPass = AppHelper.Protect(ProxyPass);

            // The store is persisted before CLLoadSettings runs, so that call happens only after
            // the new values are saved.
            Properties.Settings.Default.Save();
            ApplicationFacade.TheBusinessLayer.GeneralLogic.CLLoadSettings();
        }

        /// <summary>
        /// По умолчанию
        /// </summary>
        public ICommand Defaults
        {
            // Bound to the reset action; the command wraps the defaults method.
            get { return defaultsCommand; }
            set
            {
                if (defaultsCommand != value)
                {
                    defaultsCommand = value;
                    RaisePropertyChanged("Defaults");
                }
            }
        }

        /// <summary>
        /// Command handler; unlike save it does not close the window, so the user sees the restored
        /// values in place.
        /// </summary>
        public void defaults(object param)
        {
            // Only an explicit No cancels; any other result of the Yes/No box goes on to reset.
            if (DXMessageBox.Show("Будут установлены параметры по умолчанию. Продолжить?", "Подтверждение", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.No) return;
            // The order matters: Reset must come before LoadSettings so the defaults, not the old
            // values, are read into the model, and SaveChanges must come after it because
            // SaveChanges reads from the model properties and also pushes the defaults to
            // CommonHelper and the business layer.
            Properties.Settings.Default.Reset();
            LoadSettings();
            SaveChanges();
        }

        /// <summary>
        /// Отмена
        /// </summary>
        public ICommand Cancel
        {
            // Bound to the window's cancel action; the command wraps the cancel method.
            get { return cancelCommand; }
            set
            {
                if (cancelCommand != value)
                {
                    cancelCommand = value;
                    RaisePropertyChanged("Cancel");
                }
            }
        }

        /// <summary>
        /// Closes the window passed as param; since edits live only in this model until
        /// SaveChanges, nothing reaches the settings store or CommonHelper.
        /// </summary>
        public void cancel(object param)
        {
            (param as Window).Close();
        }

        #region Private fields

        /// <summary>
        /// Every backing field is marked DebuggerBrowsable Never, so the debugger lists only the
        /// public properties and not each value twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool calcUseMGFon;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool calcUseLowCoeffOnForeignObjs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool signAllCalcPages;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool separateWastePollutions;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool calcCreateSeparateWthoutLimits;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool calcUseHighCfFbMining;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool calcUseHighCfFbProcessing;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool calcUseHighCfFbOther;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool calcConstLimit;

        /// <summary>
        /// Filled once in the constructor from the business layer; it is not read from or written
        /// to the settings store.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ObservableCollection<OkatoRowModel> mskOkatos;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool useCommonOkatoMsk;

        /// <summary>
        /// Holds the id of the chosen Moscow OKATO; save rejects a null or empty value only when
        /// UseCommonOkatoMsk is on.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string commonOkatoMskId;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool isAutoUpdate;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool proxyEnabled;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string proxyServer;

        /// <summary>
        /// Null here stands for a port that is not set, and it is stored as 0 in the settings.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? proxyPort;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string proxyUser;

        /// <summary>
        /// Holds the password in plain text while the window is open; only the stored copy goes
        /// through AppHelper.Protect.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string proxyPass;

        /// <summary>
        /// The three command fields are set once in the constructor through their public setters.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand saveCommand;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand defaultsCommand;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand cancelCommand;

        #endregion
    }
}
