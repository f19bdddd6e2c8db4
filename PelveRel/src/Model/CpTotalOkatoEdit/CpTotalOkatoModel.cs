/*
 * Edits one per-OKATO total of a calculation. GetData loads a stored total with its reduction acts
 * and advance payments, then builds the sum table. CreateNew instead prepares an unsaved total
 * with the next line number and the default budget code. Changes go through Set and the overridden
 * RaisePropertyChanged, which marks IsChanged for properties without [Cancel]. Picking OkatoId in
 * an open calculation recomputes CfEsEm and CfEsWs through RefreshCoeff, and IsValid reports a
 * missing OKATO or budget code through the ErrorInfo mechanism.
 */
namespace PelveRel.Model.CpTotalOkatoEdit
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using DevExpress.XtraEditors.DXErrorProvider;

    using FenbeZa.BusinessLayer;
    using FenbeZa.BusinessLayer.ApplicationFacade;

    using PelveRel.Model.Shared;

    /// <summary>
    /// Итог расчета по ОКАТО (суммарная декларация): КБК, коэффициенты, суммы по видам воздействия, акты снижения и авансы.
    /// </summary>
    public class CpTotalOkatoModel : ModelBase, ICpTotalOkatoData
    {
        /// <summary>
        /// КБК платы, который получает итог при создании (как при автоматическом создании расчета).
        /// </summary>
        const string BccPlata = "04811201000010000120";

        /// <summary>
        /// Every stored field is assigned through Set, so a notification, and with it IsChanged,
        /// follows only a real change.
        /// </summary>
        string id; public string Id { get { return id; } set { Set(ref id, value); } }
        short lineNum; public short LineNum { get { return lineNum; } set { Set(ref lineNum, value); } }
        decimal cfEsEm; public decimal CfEsEm { get { return cfEsEm; } set { Set(ref cfEsEm, value); } }
        decimal cfEsWs; public decimal CfEsWs { get { return cfEsWs; } set { Set(ref cfEsWs, value); } }
        decimal? sAction; public decimal? SAction { get { return sAction; } set { Set(ref sAction, value); } }
        decimal? sSocial; public decimal? SSocial { get { return sSocial; } set { Set(ref sSocial, value); } }
        decimal? sSewage; public decimal? SSewage { get { return sSewage; } set { Set(ref sSewage, value); } }
        string calcPaymentId; public string CalcPaymentId { get { return calcPaymentId; } set { Set(ref calcPaymentId, value); } }
        string okatoId;
        /// <summary>
        /// ОКАТО; в открытом расчете его выбор пересчитывает коэффициенты территории.
        /// </summary>
        public string OkatoId
        {
            get { return okatoId; }
            // The closed check reads IsCalcPaymentClose, so that flag must already be set. GetData
            // and CreateNew both bypass this setter by writing okatoId directly.
            set { if (Set(ref okatoId, value) && !IsCalcPaymentClose) RefreshCoeff(); }
        }
        string budgetClassCodeId; public string BudgetClassCodeId { get { return budgetClassCodeId; } set { Set(ref budgetClassCodeId, value); } }

        /// <summary>
        /// IsChanged is a plain [Cancel] auto-property, so assigning it does not feed back into
        /// change tracking.
        /// </summary>
        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Отчетный год расчета.
        /// </summary>
        [Cancel]
        public short Year { get; set; }

        [Cancel]
        public bool IsCalcPaymentClose { get; set; }

        [Cancel]
        public ObservableCollection<CpDecreaseActModel> CpDecreaseActList { get; private set; }

        [Cancel]
        public ObservableCollection<CpAdvPaymentModel> CpAdvPaymentList { get; private set; }

        /// <summary>
        /// Суммы платы по КБК видов воздействия (CpTotalOkatoLogic.GetCpSum).
        /// </summary>
        [Cancel]
        public List<CpSumModel> CpSumList { get; private set; }

        public void GetData(string id)
        {
            // A single query reads the total together with its parent calculation's year and
            // closed flag.
            var data = TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(id, a => new
            {
                a.LineNum, a.CfEsEm, a.CfEsWs, a.SAction, a.SSocial, a.SSewage, a.CalcPaymentId, a.OkatoId, a.BudgetClassCodeId,
                a.CalcPayment.RptYear, a.CalcPayment.CpmClose
            });
            // Year and the closed flag are set first because RefreshCpSum uses Year and the OKATO
            // setter reads the flag.
            Year = data.RptYear;
            IsCalcPaymentClose = data.CpmClose;
            Id = id;
            LineNum = data.LineNum;
            CalcPaymentId = data.CalcPaymentId;
            // Writing the field directly means loading a stored OKATO does not recompute the
            // stored coefficients, but the view is still notified.
            okatoId = data.OkatoId;
            RaisePropertyChanged("OkatoId");
            CfEsEm = data.CfEsEm;
            CfEsWs = data.CfEsWs;
            SAction = data.SAction;
            SSocial = data.SSocial;
            SSewage = data.SSewage;
            BudgetClassCodeId = data.BudgetClassCodeId;
            // The collections are replaced rather than cleared. They have private setters and no
            // Set call, so the explicit notifications below are what tell bindings about the new
            // instances.
            CpDecreaseActList = new ObservableCollection<CpDecreaseActModel>(TheBusinessLayer.CpTotalOkatoLogic.GetCpDecreaseActs(id, t => t.Select(a => new CpDecreaseActModel
            {
                Id = a.Id, Sum = a.Sum, CpTotalOkatoId = a.CpTotalOkatoId, BudgetClassCodeId = a.BudgetClassCodeId
            })));
            CpAdvPaymentList = new ObservableCollection<CpAdvPaymentModel>(TheBusinessLayer.CpTotalOkatoLogic.GetCpAdvPayments(id, t => t.Select(a => new CpAdvPaymentModel
            {
                Id = a.Id, Q1 = a.Q1, Q2 = a.Q2, Q3 = a.Q3, CpTotalOkatoId = a.CpTotalOkatoId, BudgetClassCodeId = a.BudgetClassCodeId
            })));
            RaisePropertyChanged("CpDecreaseActList");
            RaisePropertyChanged("CpAdvPaymentList");
            RefreshCpSum();
            // This reset comes after all the assignments above, which have already marked the
            // total changed.
            IsChanged = false;
        }

        /// <summary>
        /// Новый итог расчета calcPaymentId: следующий номер строки, КБК платы, ОКАТО выбирается пользователем.
        /// </summary>
        public void CreateNew(string calcPaymentId)
        {
            var cp = TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(calcPaymentId, a => new { a.RptYear, a.CpmClose });
            Year = cp.RptYear;
            IsCalcPaymentClose = cp.CpmClose;
            Id = null;
            CalcPaymentId = calcPaymentId;
            LineNum = TheBusinessLayer.CpTotalOkatoLogic.GetNextLineNumber(calcPaymentId);
            // OKATO starts empty and is written to the field, so RefreshCoeff does not run; CfEsEm
            // and CfEsWs stay 0 until an OKATO is chosen.
            okatoId = null;
            RaisePropertyChanged("OkatoId");
            CfEsEm = 0;
            CfEsWs = 0;
            SAction = null;
            SSocial = null;
            SSewage = null;
            // If BudgetClassCodeModel.Data has no entry with the BccPlata code, BudgetClassCodeId
            // stays null and IsValid later reports the missing code.
            var bcc = BudgetClassCodeModel.Data.FirstOrDefault(t => t.Code == BccPlata);
            BudgetClassCodeId = bcc == null ? null : bcc.Id;
            CpDecreaseActList = new ObservableCollection<CpDecreaseActModel>();
            CpAdvPaymentList = new ObservableCollection<CpAdvPaymentModel>();
            RaisePropertyChanged("CpDecreaseActList");
            RaisePropertyChanged("CpAdvPaymentList");
            // The sum table starts empty instead of being computed from a null Id.
            CpSumList = new List<CpSumModel>();
            RaisePropertyChanged("CpSumList");
            // A new total counts as changed even before any edit.
            IsChanged = true;
        }

        /// <summary>
        /// Пересчитывает суммы по КБК: строки - выбросы, ПНГ, сбросы, отходы и с 2017 года ТКО.
        /// </summary>
        public void RefreshCpSum()
        {
            // GetCpSum gets true for years after 2015, while the newer code list is used only
            // after 2016. For example, 2015 gives false with BccForCp2016, 2016 gives true with
            // BccForCp2016, and 2017 gives true with BccForCp.
            var sum = TheBusinessLayer.CpTotalOkatoLogic.GetCpSum(Id, Year > 2015);
            var bccs = Year > 2016 ? BudgetClassCodeModel.BccForCp : BudgetClassCodeModel.BccForCp2016;
            // Row i of sum is paired with position i of the chosen code list; a null code entry
            // still yields a row, with null code and name but its sums filled in.
            CpSumList = bccs.Select((bcc, i) => new CpSumModel
            {
                BccCode = bcc == null ? null : bcc.Code,
                BccName = bcc == null ? null : bcc.Name,
                Pdv = sum[i, 0],
                Vsv = sum[i, 1],
                SLim = sum[i, 2],
                WoCorr = sum[i, 4],
                Decrease = sum[i, 5],
                Corr = sum[i, 6],
                Pay = sum[i, 7],
                Back = sum[i, 8]
            }).ToList();
            RaisePropertyChanged("CpSumList");
        }

        /// <summary>
        /// Коэффициенты территории (выбросы и отходы) на начало отчетного периода, как при закрытии расчета.
        /// </summary>
        void RefreshCoeff()
        {
            // Both an OKATO and a parent calculation are required; otherwise the coefficients keep
            // their current values.
            if (string.IsNullOrEmpty(OkatoId) || string.IsNullOrEmpty(CalcPaymentId)) return;
            TheBusinessLayer.GeneralLogic.CLLoadOkato(OkatoId);
            var calc = Common.CLMain.GetMainCalc();
            // Here GetCpBeginDate takes the calculation id with true, whereas the section model
            // passes a total id with false.
            var begin = TheBusinessLayer.CalculateLogic.GetCpBeginDate(CalcPaymentId, true);
            CfEsEm = Convert.ToDecimal(calc.GetCfEsEm(begin, OkatoId));
            CfEsWs = Convert.ToDecimal(calc.GetCfEsWs(begin, OkatoId));
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            // A null propertyName is turned into an empty string before the checks.
            propertyName = propertyName ?? string.Empty;
            // check sets result to false on any failure, even when no message is written. A
            // critical message is added only when IsNeedToWriteInfo accepts the empty name or the
            // field for the requested propertyName.
            Action<bool, string, string> check = (ok, field, text) =>
            {
                if (ok) return;
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, field }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = text });
            };
            check(!string.IsNullOrEmpty(OkatoId), "OkatoId", "ОКАТО - обязательное поле.");
            check(!string.IsNullOrEmpty(BudgetClassCodeId), "BudgetClassCodeId", "КБК - обязательное поле.");
            return result;
        }

        /// <summary>
        /// Любое изменение свойства без [Cancel] помечает итог измененным.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            base.RaisePropertyChanged(fieldName);
            // For example, SAction going from null to 10 marks the total changed, but recomputing
            // CpSumList does not, because it carries [Cancel].
            var property = GetType().GetProperty(fieldName);
            if (!IsChanged && property != null && !property.IsDefined(typeof(CancelAttribute), true))
                IsChanged = true;
        }

        bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // Nullable decimals compare by value, so null to null, or 5 to 5.0, returns false
            // without notifying.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(name);
            return true;
        }
    }
}
