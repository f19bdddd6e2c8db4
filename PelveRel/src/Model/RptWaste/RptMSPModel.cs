/*
 * Holds one report header (firm name, licence) together with its list of wastes (facts) and
 * receiving organizations, all read through the business layer by report Id. GetData loads a saved
 * report: it fills the base fields, calls Refresh to load OKATO data and the facts, then clears
 * IsChanged. The constructor that takes an organization Id prepares a new report with a default
 * year and copied parent attributes. Facts are rebuilt as a whole by RefreshFacts, while TrOrgs is
 * read only on first access and then kept.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.RptWaste
{
    /// <summary>
    /// Отчет МСП по отходам: заголовок и отходы (факты) с итогами передачи.
    /// </summary>
    public class RptMSPModel : RptModelBase, IRptMSP
    {
        private string _FirmName;
        private string _DocId;
        private ObservableCollection<RptMSPFactModel> _Facts;

        public RptMSPModel()
        {
        }

        /// <summary>
        /// A new, not yet saved report: Type 4 marks its kind, and the year field is set directly,
        /// bypassing any property notification.
        /// </summary>
        public RptMSPModel(string orgId)
        {
            Type = 4;
            OrganizationId = orgId;
            // Год по умолчанию - год даты 31 день назад: в январе это прошлый год.
            _DocYear = (short)DateTime.Now.AddDays(-31.0).Year;
            CopyParentAttr();
            // FirmName starts as SName, read after CopyParentAttr has run.
            FirmName = SName;
        }

        /// <summary>Краткое наименование юридического лица</summary>
        public string FirmName { get { return _FirmName; } set { if (_FirmName != value) { _FirmName = value; RaisePropertyChanged("FirmName"); } } }

        /// <summary>Разрешение (лицензия), включенное в отчет</summary>
        public string DocId { get { return _DocId; } set { if (_DocId != value) { _DocId = value; RaisePropertyChanged("DocId"); } } }

        [Cancel]
        public ObservableCollection<RptMSPFactModel> Facts
        {
            get { return _Facts; }
            set
            {
                if (_Facts != value)
                {
                    _Facts = value;
                    RaisePropertyChanged("Facts");
                }
            }
        }

        private ObservableCollection<RptMSPTrOrgModel> _TrOrgs;

        /// <summary>Принимающие организации отчета (читаются при первом обращении)</summary>
        [Cancel]
        public ObservableCollection<RptMSPTrOrgModel> TrOrgs
        {
            get
            {
                // With no Id (a report not saved yet) the list starts empty, and nothing in this
                // class clears it, so the list read first is kept for the object's lifetime.
                if (_TrOrgs == null)
                    _TrOrgs = new ObservableCollection<RptMSPTrOrgModel>(string.IsNullOrEmpty(Id) ? Enumerable.Empty<RptMSPTrOrgModel>()
                        : TheBusinessLayer.RptMSPTrOrgLogic.GetRptMSPTrOrgs(Id, q => q.Select(o => new RptMSPTrOrgModel
                        {
                            Id = o.Id, RptMSPWasteId = o.RptMspWasteId, FName = o.FName, Inn = o.Inn, Location = o.Location,
                            OkatoId = o.OkatoId, OrgId = o.OrganizationId, DocId = o.DocId
                        })));
                return _TrOrgs;
            }
        }

        public static RptMSPModel GetData(string Id)
        {
            // The business-layer call maps the stored row into a new model through FillBase plus
            // the two header fields of this report.
            var model = TheBusinessLayer.RptMSPLogic.GetRptMSP(Id, rpt =>
            {
                var m = FillBase(new RptMSPModel(), rpt);
                m.FirmName = rpt.FirmName;
                m.DocId = rpt.DocId;
                return m;
            });
            model.Refresh();
            // Cleared last, after all loading steps, so the freshly loaded report starts as
            // unchanged.
            model.IsChanged = false;
            return model;
        }

        protected override void Refresh()
        {
            base.Refresh();
            SetRptOkatoById();
            RefreshFacts();
        }

        /// <summary>
        /// Перечитывает отходы отчета; итоги передачи каждого отхода берутся из его перемещений.
        /// </summary>
        public void RefreshFacts()
        {
            // Without an Id there is nothing to read, so an empty list is set and still raises the
            // change.
            if (string.IsNullOrEmpty(Id))
            {
                Facts = new ObservableCollection<RptMSPFactModel>();
                return;
            }
            // Each fact copies RptClose and FKKOType from this report, so facts read afterwards
            // carry the report's values at load time.
            var facts = TheBusinessLayer.RptMSPFactLogic.GetRptMSPFacts(Id, q => q.Select(f => new RptMSPFactModel
            {
                Id = f.Id,
                RptMSPWasteId = f.RptMspWasteId,
                RptClose = this.RptClose,
                FKKOType = this.FKKOType,
                OrgPolId = f.OrgPollutantId,
                Waste = f.Waste,
                WRec = f.WRec,
                WRecUse = f.WRecUse,
                WRecRh = f.WRecRh,
                WRecSt = f.WRecSt,
                WRecBu = f.WRecBu,
                WUse = f.WUse,
                Wrh = f.Wrh,
                Oobu = f.Oobu,
                OobuOw = f.OobuOw,
                OobuTw = f.OobuTw,
                Oost = f.Oost,
                OostOw = f.OostOw,
                OostTw = f.OostTw,
                AccumWaste = f.AccumWaste,
                BpAccumWaste = f.BpAccumWaste
            }));
            // Transfer totals are filled per fact from its own movements before sorting.
            foreach (var f in facts)
                f.GetTrFactsData();
            // Facts are sorted by NoneFKKOName, and the whole collection is replaced, which
            // notifies the view.
            Facts = new ObservableCollection<RptMSPFactModel>(facts.OrderBy(t => t.NoneFKKOName));
        }
    }

    /// <summary>
    /// Принимающая организация отчета МСП (строка таблицы передачи отходов).
    /// </summary>
    public class RptMSPTrOrgModel : ModelBase, IRptMSPTrOrgData
    {
        public string Id { get; set; }
        /// <summary>
        /// The same waste key is carried by each fact's RptMSPWasteId.
        /// </summary>
        public string RptMSPWasteId { get; set; }
        public string FName { get; set; }
        public string Inn { get; set; }
        public string Location { get; set; }
        public string OkatoId { get; set; }
        public string OrgId { get; set; }
        public string DocId { get; set; }
    }
}
