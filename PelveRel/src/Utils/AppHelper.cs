/*
 * Shared static helpers for the WPF client. It holds caption constants for tree nodes, documents
 * and reports, and DevExpress message boxes for delete, save and navigation prompts. It also
 * checks the check digits of ОГРН and ОКПО codes, splits integers into bits, maps row states to
 * model actions, moves to a tab and node through the main window's view model, and builds a web
 * proxy from user settings. Proxy passwords are read back through UnProtect inside GetProxy, so
 * they must have been stored with Protect under the same Windows user. Static fields are set up
 * the first time the class is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Security.Cryptography;
using System.Text;
using DevExpress.Xpf.Core;
using PelveRel.Model;
using PelveRel.Model.ReestrTree;
using PelveRel.Model.CalculateTree;
using PelveRel.Model.ReportTree;
using System.Net;
using System.IO;
using PelveRel.View;

namespace PelveRel.Utils {
    public static class AppHelper {
        private const string ProductCode = "PNV";
        #region константы
        /// <summary>
        /// Several constants share the same text: CpApgAll and CpApg, CpVehiclesAll and CpVehicles,
        /// CpWater and CobjectOut, and both 2-ТП pairs. Code that compares captions as text cannot
        /// tell these apart.
        /// </summary>
        public const string CpStatAll = "Выбросы стационарными объектами";
        public const string CpApgAll = "Выбросы при сжигании ПНГ";
        public const string CpVehiclesAll = "Выбросы передвижными объектами";
        public const string CpWaterAll = "Сбросы в водные объекты";
        public const string CpWasteAll = "Размещение отходов";
        public const string CpStat = "Промплощадка";
        public const string CpApg = "Выбросы при сжигании ПНГ";
        public const string CpVehicles = "Выбросы передвижными объектами";
        public const string CpWater = "Выпуск";
        public const string CpWaste = "Объект негативного воздействия";
        public const string CpWasteTko = "Размещение отходов ТКО";
        public const string CalcPayment = "Расчет / Декларация";
        public const string CpTotalOkato = "ОКАТО";
        public const string CobjectTerritory = "Производственная территория";
        public const string CobjectOut = "Выпуск";
        public const string CobjectWaste = "Объект размещения отходов";
        public const string CobjectShop = "Участок/цех";
        public const string Poo = "Источник выбросов, подлежащий государственному учету и нормированию";
        public const string Pon = "Источник выбросов, не подлежащий государственному учету и нормированию";
        public const string DocumentCtrlEjection = "Разрешение на выброс";
        public const string DocumentCtrlThrow = "Разрешение на сброс";
        public const string DocumentCtrlLimit = "Лимит на размещение";
        public const string DocumentCtrlLicWaste = "Лицензия на деятельность с отходами";
        public const string DocumentCtrlAgrWaste = "Договор о передаче отходов";
        public const string DocumentCtrlActWaste = "Акт приема-передачи отходов";
        public const string DocumentCtrlActUtil = "Акт самостоятельной утилизации";
        public const string DocumentCtrlGee = "Заключение ГЭЭ на технологию утилизации";
        public const string Organization = "Плательщик";

        public const string CobjectAll = "Объекты негативного воздействия";
        public const string CobjectTerritoryAll = "Производственные территории";
        public const string CobjectShopAll = "Участки, цеха и источники выбросов";
        public const string CobjectOutAll = "Выпуски";
        public const string CobjectWasteAll = "Объекты размещения отходов";
        public const string PooPonAll = "Источники выбросов";
        public const string PooAll = "Источники выбросов, подлежащие государственному учету и нормированию";
        public const string PonAll = "Источники выбросов, не подлежащие государственному учету и нормированию";
        public const string DocumentCtrlAll = "Документы";
        public const string DocumentCtrlEjectionAll = "Разрешения на выброс";
        public const string DocumentCtrlThrowAll = "Разрешения на сброс";
        public const string DocumentCtrlLimitAll = "Лимиты на размещение";
        public const string DocumentCtrlLicWasteAll = "Лицензии на деятельность с отходами";
        public const string DocumentCtrlAgrWasteAll = "Договоры о передаче отходов";
        public const string DocumentCtrlActWasteAll = "Акты приема-передачи отходов";
        public const string DocumentCtrlActUtilAll = "Акты самостоятельной утилизации";
        public const string DocumentCtrlGeeAll = "Заключения ГЭЭ на технологию утилизации";

        public const string ReportTechWasteAll = "Технические отчеты по отходам";
        public const string ReportTechWaste = "Технический отчет по отходам";
        public const string Report2TPAll = "2-ТП (отходы)";
        public const string Report2TP = "2-ТП (отходы)";
        public const string Report2TPRecultAll = "2-ТП (рекультивация)";
        public const string Report2TPRecult = "2-ТП (рекультивация)";
        public const string ReportMSPAll = "Отчетность МСП по отходам";
        public const string ReportMSP = "Отчет МСП по отходам";
        public const string ReportGoodsAll = "Декларации о количестве товаров";
        public const string ReportGoods = "Декларация о количестве товаров";
        public const string ReportGoodsUtilAll = "Отчеты о выполнении нормативов утилизации";
        public const string ReportGoodsUtil = "Отчет о выполнении нормативов утилизации отходов от использования товаров";
        public const string ReportCalcUtilAll = "Расчеты экологического сбора";
        public const string ReportCalcUtil = "Расчет экологического сбора";

        public const string RPNUrl = "https://lk.fsrpn.ru";
        #endregion
        #region Переменные и методы общего использования
        public static System.Windows.Media.SolidColorBrush NotValidBrush = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Pink);
        public static string AppPath = Path.GetDirectoryName(System.Windows.Application.ResourceAssembly.CodeBase.Remove(0, 8));
        /// <summary>
        /// Удаление объекта (невозможно удалить объект по которому есть ссылки в других модулях)
        /// </summary>
        public static void GetInvalidMessageBox() {
            DevExpress.Xpf.Core.DXMessageBox.Show("Невозможно удалить объект, т.к. на этот объект есть ссылки", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// Сообщение о невозможности удаления с примечанием
        /// </summary>
        /// <param name="note">Примечание при удалении объекта</param>
        /// <param name="innerException">подробности</param>
        public static void GetInvalidDeleteWithNoteMessageBox(string note, string innerException) {
            // The detail block, introduced by a line break, is added only when innerException is
            // non-empty. Otherwise the message ends right after the note.
            DevExpress.Xpf.Core.DXMessageBox.Show("Невозможно удалить " + note + "." + (!String.IsNullOrEmpty(innerException) ? "\nПодробнее:\n" + innerException : String.Empty), "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
        }

        /// <summary>
        /// Сообщение о невозможности удаления с примечанием
        /// </summary>
        /// <param name="note">Примечание при удалении объекта</param>
        public static void GetInvalidDeleteWithNoteMessageBox(string note) {
            DevExpress.Xpf.Core.DXMessageBox.Show("Невозможно удалить " + note + ", так как на данный объект есть ссылки.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// Запрос на удаление с примечанием
        /// </summary>
        /// <param name="note">Примечание при удалении объекта</param>
        public static MessageBoxResult GetQuestionDeleteWithNoteMessageBox(string note) {
            return DevExpress.Xpf.Core.DXMessageBox.Show("Удалить " + note + "?", "Подтверждение", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }
        public static MessageBoxResult GetQuestionSaveFactMessageBox() {
            return DevExpress.Xpf.Core.DXMessageBox.Show("Данные были изменены. Сохранить изменения?", "Подтверждение", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        public static MessageBoxResult GetQuestionSelectNodeMessageBox() {
            return DevExpress.Xpf.Core.DXMessageBox.Show("Есть несохраненные данные. Перейти с текущей записи?", "Подтверждение", MessageBoxButton.YesNo, MessageBoxImage.Question);
        }

        public static void ContinueRefreshMessageBox() {
            DevExpress.Xpf.Core.DXMessageBox.Show("Есть несохраненные изменения. Сохраните или отмените их перед обновлением.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
        }
        /// <summary>
        /// Проверка ОГРН
        /// </summary>
        /// <param name="str">Строка с ОГРН</param>
        public static bool CheckOGRN(string str) {
            // Only 13- or 15-digit strings pass, and a null string throws here rather than
            // returning false.
            if (str.Length != 13 && str.Length != 15) return false;
            long num;
            if (!long.TryParse(str, out num)) return false;
            // A value that parses to zero, such as all zeros, is rejected before the checksum.
            if (num == 0) return false;
            // All digits except the last are taken as a number and divided by 11 (for 13 digits)
            // or 13 (for 15 digits). The last digit of the remainder must equal the final
            // character. A remainder of 10 yields '0', so the check digit must then be 0.
            return (long.Parse(str.Substring(0, str.Length - 1)) % (str.Length - 2)).ToString().Last() == str.Last();
        }

        /// <summary>
        /// Проверка ОКПО
        /// </summary>
        /// <param name="str">Строка с ОКПО</param>
        public static bool CheckOKPO(string str) {
            // Only 8- or 10-digit numeric, non-zero strings reach the checksum. The last digit is
            // the check digit compared at the end.
            if (str.Length != 8 && str.Length != 10) return false;
            long num;
            if (!long.TryParse(str, out num)) return false;
            if (num == 0) return false;
            byte last = byte.Parse(str.Substring(str.Length - 1, 1));
            num = 0;
            // For example, "12345678" gives 1·1+2·2+3·3+4·4+5·5+6·6+7·7 = 140, and 140 mod 11 = 8,
            // which matches the final digit 8, so the code is accepted.
            for (int i = 0; i < str.Length - 1; i++) num += int.Parse(str.Substring(i, 1)) * (i + 1);
            num %= 11;
            // A remainder of 10 triggers a second pass with weights starting at 3. After weight 10
            // they wrap back to 1 (i - 7 for i >= 8).
            if (num == 10) {
                num = 0;
                for (int i = 0; i < str.Length - 1; i++) num += int.Parse(str.Substring(i, 1)) * ((i + 3) < 11 ? i + 3 : i - 7);
                num %= 11;
            }
            // If the second pass still leaves 10, the expected check digit is 0.
            if (num == 10) num = 0;
            return num == last;
        }

		/// <summary>
		/// Перевод в двоичную систему
		/// </summary>
		/// <param name="value">В десятичной системе</param>
		/// <returns>Массив 0-1, начиная с младшего разряда</returns>
		public static int[] GetBits(int value) {
			// The array length is the number of binary digits. For 6 ("110") the result is
			// [0,1,1], lowest bit first, and 0 gives [0]. A negative value gives 32 entries,
			// because its binary string is the full two's-complement form.
			var length = Convert.ToString(value, 2).Length;
			var binary = new int[length];
			for (var j = 0; j < length; j++) {
				binary[j] = value & 1;
				value = value >> 1;
			}
			return binary;
		}

        /// <summary>
        /// Only the Inserted, Modified and Deleted codes change ActionType. Any other value leaves
        /// the model's current action as it is.
        /// </summary>
        public static void SetActionType(int type, TreeViewBaseModel model) {
            switch (type) {
                case (int)enRowState.Inserted:
                    model.ActionType = Action.Insert;
                    break;
                case (int)enRowState.Modified:
                    model.ActionType = Action.Update;
                    break;
                case (int)enRowState.Deleted:
                    model.ActionType = Action.Delete;
                    break;
            }
        }

        /// <summary>
        /// The index picks the tree to search: 0 for the register, 1 for calculations, 2 for
        /// reports. The Id must match an existing tree item, or First throws.
        /// </summary>
        public static void goToPage(int index, string Id) {
            TreeViewBaseModel model = null;
            TreeViewItemBaseModel itemModel = null;
            PelveRel.ViewModel.ViewModelFrmMain vm = (PelveRel.ViewModel.ViewModelFrmMain)System.Windows.Application.Current.MainWindow.DataContext;
            switch (index) {
                case 0:
                    ReestrModel mreestr = vm.InnerReestrFrame.ViewModel.Model;
                    model = mreestr;
                    itemModel = mreestr.ReestrTreeView.First(p => p.Id == Id); 
                    break;
                case 1:
                    CalculateModel mcalc = vm.InnerCalculateFrame.ViewModel.Model;
                    model = mcalc;
                    itemModel = mcalc.CalculateTreeView.First(p => p.Id == Id);
                    break;
                case 2:
                    ReportModel mreport = vm.InnerReportFrame.ViewModel.Model;
                    model = mreport;
                    itemModel = mreport.ReportTreeView.First(p => p.Id == Id);
                    break;
            }
            // IgnoreSelect is raised only while the tab changes and is cleared before the target
            // item is selected. The item's own selection is therefore set after the flag is back
            // to false.
            model.IgnoreSelect = true;
            vm.SelectedTabIndex = index;
            model.IgnoreSelect = false;
            itemModel.IsSelected = true;
            itemModel.IsExpanded = true;
        }

        public static WebProxy GetProxy() {
            try {
                // Null comes back both when the proxy is disabled and when building it fails, so
                // callers cannot tell the two cases apart.
                if (!Properties.Settings.Default.ProxyEnabled) return null;
                // If either the user name or the password is empty, the current Windows
                // credentials are used. Otherwise the stored password is decrypted with UnProtect,
                // which fails for a value protected under another user account.
                WebProxy proxy = new WebProxy(Properties.Settings.Default.ProxyServer, Properties.Settings.Default.ProxyPort) {
                    Credentials = (String.IsNullOrEmpty(Properties.Settings.Default.ProxyUser) || String.IsNullOrEmpty(Properties.Settings.Default.ProxyPass))
                                    ? CredentialCache.DefaultCredentials
                                    : new NetworkCredential(Properties.Settings.Default.ProxyUser, UnProtect(Properties.Settings.Default.ProxyPass))
                };
                return proxy;
            } catch (Exception ex) {
                // Any failure, such as bad Base64 in the stored password or a decryption error, is
                // shown to the user instead of being thrown.
                DevExpress.Xpf.Core.DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return null;
            }
        }

        /// <summary>
        /// Encrypts with DPAPI for the current Windows user, so only the same user account can
        /// decrypt the result. The cipher bytes are carried in a string as Base64.
        /// Null or empty input is returned unchanged.
        /// </summary>
        public static string Protect(string str) {
            if (String.IsNullOrEmpty(str)) return str;
            // Encoding.Default is the system ANSI code page. UnProtect uses the same encoding, so
            // text that code page cannot represent does not survive the round trip.
            return Convert.ToBase64String(ProtectedData.Protect(System.Text.Encoding.Default.GetBytes(str), null, DataProtectionScope.CurrentUser));
        }

        /// <summary>
        /// Reverses Protect: the string is turned back into bytes from Base64 and decrypted under
        /// the current user's DPAPI scope. Null or empty input is returned unchanged.
        /// </summary>
        public static string UnProtect(string str) {
            if (String.IsNullOrEmpty(str)) return str;
            return System.Text.Encoding.Default.GetString(ProtectedData.Unprotect(Convert.FromBase64String(str), null, DataProtectionScope.CurrentUser));
        }
        /// <summary>
        /// A single shared page instance, created once when AppHelper is first used.
        /// </summary>
        public static PageOrganization viewOrganization = new PageOrganization();

        #endregion
    }
}
