/*
 * Holds one waste report's header values and its fact rows as a model that raises PropertyChanged
 * on each real change. GetData builds an instance from the entity returned by Rpt2TPLogic, then
 * calls Refresh and clears IsChanged. Refresh runs the base refresh and SetRptOkatoById,
 * recomputes the year flags and reloads Facts. The order matters because each fact row copies
 * Is2017 and RptClose at load time. The one-argument constructor starts a new report for an
 * organization instead of loading one.
 */
namespace PelveRel.Model.RptWaste
{
    using CaltaVia;
    using FenbeZa.BusinessLayer.ApplicationFacade;
    using global::PelveRel.Model;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    public class Rpt2TPModel : RptModelBase, IRpt2TP {

        /// <summary>
        /// Is2017 and IsNot2017 are kept opposite only by Refresh; each setter is independent, so
        /// assigning one directly leaves the other unchanged.
        /// </summary>
        private bool is2017;
        private bool isNot2017;
        private short? nExpDispFasil;
        private short? nExpBadDispFasil;
        private decimal? sExpDispFasil;
        private ObservableCollection<Rpt2TPFactModel> facts;

        public bool Is2017 {
            get => this.is2017;
            set {
                if (this.is2017 != value) {
                    this.is2017 = value;
                    this.RaisePropertyChanged(nameof(Is2017));
                }
            }
        }

        public bool IsNot2017 {
            get => this.isNot2017;
            set {
                if (this.isNot2017 != value) {
                    this.isNot2017 = value;
                    this.RaisePropertyChanged(nameof(IsNot2017));
                }
            }
        }

        public short? NExpDispFasil {
            get => this.nExpDispFasil;
            set {
                short? nullable = this.nExpDispFasil;
                short? nullable2 = value;
                // Comparing GetValueOrDefault alone would treat null and 0 as equal, so the
                // HasValue test is what makes a change from null to 0, or 0 to null, raise
                // PropertyChanged.
                if ((nullable.GetValueOrDefault() != nullable2.GetValueOrDefault()) || (nullable.HasValue != nullable2.HasValue)) {
                    this.nExpDispFasil = value;
                    this.RaisePropertyChanged(nameof(NExpDispFasil));
                }
            }
        }

        public short? NExpBadDispFasil {
            get => this.nExpBadDispFasil;
            set {
                short? nullable = this.nExpBadDispFasil;
                short? nullable2 = value;
                if ((nullable.GetValueOrDefault() != nullable2.GetValueOrDefault()) || (nullable.HasValue != nullable2.HasValue)) {
                    this.nExpBadDispFasil = value;
                    this.RaisePropertyChanged(nameof(NExpBadDispFasil));
                }
            }
        }

        public decimal? SExpDispFasil {
            get => this.sExpDispFasil;
            set {
                decimal? nullable = this.sExpDispFasil;
                decimal? nullable2 = value;
                // Same rule as the short setters in a different order: a change in HasValue always
                // counts, and the values are compared only when the old one is present.
                if ((nullable.HasValue != nullable2.HasValue) || (nullable.HasValue && (nullable.GetValueOrDefault() != nullable2.GetValueOrDefault()))) {
                    this.sExpDispFasil = value;
                    this.RaisePropertyChanged(nameof(SExpDispFasil));
                }
            }
        }

        public ObservableCollection<Rpt2TPFactModel> Facts {
            get => this.facts;
            set {
                // Only a different instance counts as a change, so refilling the same collection
                // raises nothing here; RefreshFacts always assigns a new collection to get a
                // notification.
                if (!ReferenceEquals(this.facts, value)) {
                    this.facts = value;
                    this.RaisePropertyChanged(nameof(Facts));
                }
            }
        }

        public Rpt2TPModel()
        {
        }

        public Rpt2TPModel(string orgId)
        {
            this.Type = 3;
            this.OrganizationId = orgId;
            // The year is taken from the date 31 days back, so a report started during January
            // gets the previous year, while from February on it gets the current one.
            DateTime now = DateTime.Now;
            now = now.AddDays(-31.0);
            this._DocYear = ((short)now.Year);
            this.CopyParentAttr();
        }

        public static Rpt2TPModel GetData(string Id)
        {
            // For a closed report the names, codes and Rosprir come from the values stored on the
            // report; for an open one they are read from the linked Organization and RPN records,
            // so an open report shows their current data.
            Rpt2TPModel model = TheBusinessLayer.Rpt2TPLogic.GetRpt2TP<Rpt2TPModel>(Id, delegate (Rpt2TPWasteEntity rpt) {
                return new Rpt2TPModel {
                    Id = rpt.Id,
                    FName = rpt.RptClose ? rpt.FName : rpt.Organization.Fname,
                    SName = rpt.RptClose ? rpt.SName : rpt.Organization.Sname,
                    Rosprir = rpt.RptClose ? rpt.Rosprir : rpt.RPN.FName,
                    AddrStr = rpt.AddrStr,
                    AppStr = rpt.AppStr,
                    _DocYear = rpt.DocYear,
                    DocPeriod = rpt.DocPeriod,
                    DocDate = rpt.DocDate,
                    Inn = rpt.RptClose ? rpt.Inn : rpt.Organization.Inn,
                    Kpp = rpt.RptClose ? rpt.Kpp : rpt.Organization.Kpp,
                    Ogrn = rpt.RptClose ? rpt.Ogrn : rpt.Organization.Ogrn,
                    Okpo = rpt.RptClose ? rpt.Okpo : rpt.Organization.Okpo,
                    Phone = rpt.Phone,
                    Official = rpt.Official,
                    FioOfficial = rpt.FioOfficial,
                    CreateDate = rpt.CreateDate,
                    RpnId = rpt.RPNId,
                    RptClose = rpt.RptClose,
                    EDocId = rpt.EDocId,
                    RptPages = rpt.RptPages,
                    RptRegNum = rpt.RptRegNum,
                    OrganizationId = rpt.OrganizationId,
                    OkatoId = rpt.OkatoId,
                    _RptOkatoId = rpt.RptOkatoId,
                    Type = rpt.Type,
                    NExpDispFasil = rpt.NExpDispFasil,
                    NExpBadDispFasil = rpt.NExpBadDispFasil,
                    SExpDispFasil = rpt.SExpDispFasil,
                    CObjectId = rpt.CObjectId,
                    MergeRpt = rpt.MergeRpt
                };
            });
            // IsChanged is cleared after Refresh so a freshly loaded report starts unchanged
            // whatever Refresh assigned.
            model.Refresh();
            model.IsChanged = false;
            return model;
        }

        protected override void Refresh()
        {
            base.Refresh();
            this.SetRptOkatoById();
            // Any year after 2016 counts, so a DocYear of 2018 gives Is2017 true and IsNot2017
            // false.
            this.Is2017 = this.DocYear > 2016;
            this.IsNot2017 = !this.Is2017;
            // Facts are loaded last because every row copies Is2017, RptClose and FKKOType from
            // this report as they stand now.
            this.RefreshFacts();
        }

        public void RefreshFacts()
        {
            if (this.Facts != null)
            {
                // The old list is emptied first, so with no Id the bound collection stays the same
                // instance but empty; with an Id it is then replaced by a new one.
                this.Facts.Clear();
            }
            if (string.IsNullOrEmpty(this.Id))
            {
                return;
            }
            // Only facts of this report are fetched; each row is projected with IsChanged false,
            // and the finished rows are ordered by NoneFKKOName.
            this.Facts = new ObservableCollection<Rpt2TPFactModel>(from t in TheBusinessLayer.Rpt2TPFactLogic.GetRpt2TPFacts<Rpt2TPFactModel>(this.Id, delegate (IQueryable<Rpt2TPWasteFactEntity> t) {
                return from f in t
                    select new Rpt2TPFactModel {
                        Id = f.Id,
                        Rpt2TPWasteId = f.Rpt2TPWasteId,
                        RptClose = this.RptClose,
                        FKKOType = this.FKKOType,
                        OrgPolId = f.OrgPollutantId,
                        _BpAccumWaste = f.BpAccumWaste,
                        _Forming = f.Forming,
                        _Arrival = f.Arrival,
                        ImpArrival = f.ImpArrival,
                        _ISPOTX = f.ISPOTX,
                        _SOTX = f.SOTX,
                        Transf = f.Transf,
                        _TrISPOTX = f.TrISPOTX,
                        _TrSOTX = f.TrSOTX,
                        _TrStor = f.TrStor,
                        _TrDisp = f.TrDisp,
                        _TrProc = f.TrProc,
                        Razm = f.Razm,
                        _RazmStor = f.RazmStor,
                        _RazmDisp = f.RazmDisp,
                        AccumWaste = f.AccumWaste,
                        Proc = f.Proc,
                        ISPOTXRecicl = f.ISPOTXRecicl,
                        ISPOTXProc = f.ISPOTXProc,
                        SOTXProc = f.SOTXProc,
                        Is2017 = this.Is2017,
                        IsChanged = false
                    };
            })
                    orderby t.NoneFKKOName
                    select t);
        }

    }
}
