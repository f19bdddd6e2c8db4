/*
 * Holds one control document under edit: its header fields and, depending on the type code in
 * IcType, the sites, pollutants and limits attached to it. GetData either starts a document
 * through CreateNew or loads a stored one into a temporary instance, which ChangeExisting copies
 * over; both paths end in Refresh, which calls only the loaders that the type needs. Each list
 * property loads itself on first read through its Refresh method, using Id and OrganizationId, so
 * those must be set before any list is read. The overridden RaisePropertyChanged sets IsChanged
 * for every notified property that lacks [Cancel], and each date setter recomputes IsWrk through
 * ChangeIsWrk. CopyData loads a document and clears its identity so it saves as a new one, and
 * ShiftYears can then move its limit years by the gap between the old and new dates.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using PelveRel.Model.Shared;
using PelveRel.ViewModel;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.Data;
using DevExpress.Data.Filtering;
using System.IO;
using DalsaZo;
using DevExpress.Xpf.Grid;
using PelveRel.View;
using DevExpress.Xpf.Core;

namespace PelveRel.Model.DocumentCtrlEdit
{
    /// <summary>
    /// Its ISave side is IsValid plus three edit overrides that do nothing. Changes are written
    /// straight into the properties, and IsChanged tracks them.
    /// </summary>
    public class DocumentCtrlModel : ModelBase, IDocumentCtrlData, ISave
    {
        /// <summary>
        /// Candidate objects that can be attached to the document as sites. Which object types it
        /// holds is decided by IcType in RefreshCobjectFull. For types other than 20074, 20075 and
        /// 20107, the holder is created but no query is made.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<PelveRel.Model.Shared.CObjectSharedRowModel> ListCobjectFull
        {
            get
            {
                // The check is on the CObjectShared holder, not on the list itself; the list is
                // set only inside RefreshCobjectFull.
                if (_CobjectFull == null)
                    RefreshCobjectFull();
                return _listCobjectFull;
            }
        }


        /// <summary>
        /// Once loaded, it changes only when RefreshEmissPollutant is called explicitly. That
        /// method builds a new collection and announces it, so bound grids rebind to the new
        /// instance.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<EmissPollutantModel> ListEmissPollutant
        {
            get
            {
                if (_listEmissPollutant == null)
                    RefreshEmissPollutant();
                return _listEmissPollutant;
            }
        }

        /// <summary>
        /// RefreshEmissPdvYear keeps one collection instance and refills it, raising no property
        /// notification. Bound views see the reload only through the collection's own Add and Clear
        /// events.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<EmissPdvYearModel> ListEmissPdvYear
        {
            get
            {
                if (_listEmissPdvYear == null)
                    RefreshEmissPdvYear();
                return _listEmissPdvYear;
            }
        }

        /// <summary>
        /// The organisation's air pollutants, loaded with GetDataInEmiss for the current
        /// OrganizationId. The same holder object is reused on every later refresh.
        /// </summary>
        public OrgAeroPollutantShared ListOrgAeroPollutant
        {
            get
            {
                if (_listOrgAeroPollutant == null)
                    RefreshOrgAeroPollutant();
                return _listOrgAeroPollutant;
            }
        }

        /// <summary>
        /// The sites attached to the document. Reading it triggers the load, but
        /// IsEnabledRadioButtons and ChangeIsWrk20075 read the backing field directly and treat a
        /// list that is not loaded yet differently from a loaded one.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<DocumentCObjectModel> ListDocumentCobject
        {
            get
            {
                if (_listDocumentCobject == null)
                    RefreshDocumentCobject();
                return _listDocumentCobject;
            }
        }

        /// <summary>
        /// Water limits used by type 20075. RefreshWaterLimit empties and refills this same
        /// collection, so bindings to it stay attached across reloads.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<WaterLimitModel> ListWaterLimit
        {
            get
            {
                if (_listWaterLimit == null)
                    RefreshWaterLimit();
                return _listWaterLimit;
            }
        }

        /// <summary>
        /// Private auto-property that serves as the storage for ListOrgAquaPollutant. The getter
        /// below loads it when it is still null.
        /// </summary>
        private OrgAquaPollutantShared _listOrgAquaPollutant { get; set; }
        public OrgAquaPollutantShared ListOrgAquaPollutant
        {
            get
            {
                if (_listOrgAquaPollutant == null)
                    RefreshOrgAquaPollutant();
                return _listOrgAquaPollutant;
            }
        }

        private ObservableCollection<WastePollutantModel> _listWastePollutant;
        /// <summary>
        /// [Cancel] means a notification for this name leaves IsChanged alone. Other list names,
        /// such as ListEmissPollutant, lack it, so their reloads mark the document changed.
        /// </summary>
        [Cancel]
        public System.Collections.ObjectModel.ObservableCollection<WastePollutantModel> ListWastePollutant
        {
            get
            {
                if (_listWastePollutant == null)
                    RefreshWastePollutant();
                return _listWastePollutant;
            }
        }

        /// <summary>
        /// Rebuilt on every read, it holds the waste rows whose DocObjId equals the selected site's
        /// Id. With no site selected, the comparison is against null, so only rows with a null
        /// DocObjId match.
        /// </summary>
        [Cancel]
        public ObservableCollection<WastePollutantModel> ListWastePollutantByObj
        {
            get
            {
                // Adding or removing items in the returned collection does not change
                // ListWastePollutant, because a new collection is built from a filtered
                // enumeration on each read.
                return new ObservableCollection<WastePollutantModel>(ListWastePollutant.Where(t => t.DocObjId == CurrentDocCobject?.Id));
            }
        }

        private ObservableCollection<WasteLimitYearModel> _listWasteLimitYear;
        /// <summary>
        /// Yearly limits per waste row. SetLimitFilter filters their grid by DocObjId or
        /// WastePollutantId, both of which RefreshWasteLimitYear fills.
        /// </summary>
        [Cancel]
        public ObservableCollection<WasteLimitYearModel> ListWasteLimitYear
        {
            get
            {
                if (_listWasteLimitYear == null)
                    RefreshWasteLimitYear();

                return _listWasteLimitYear;
            }
        }
                
        private ObservableCollection<WasteTrLimitYearModel> _listWasteTrLimitYear;
        /// <summary>
        /// Transfer limits per year. RefreshWasteTrLimitYear hooks rows added later to
        /// wasteListItemChanged, so that choosing a receiving object fills in that row's
        /// OrganizationId.
        /// </summary>
        [Cancel]
        public ObservableCollection<WasteTrLimitYearModel> ListWasteTrLimitYear
        {
            get
            {
                if (_listWasteTrLimitYear == null)
                    RefreshWasteTrLimitYear();
                return _listWasteTrLimitYear;
            }
        }

        /// <summary>
        /// Uses its own holder, so loading transfer receivers never replaces the site candidates
        /// that _CobjectFull holds. The filtered result is a new List on every call, and the
        /// notification below makes views rebind to it.
        /// </summary>
        private void RefreshWasteTrLimitCobjectFull()
        {
            if (_CobjectWasteTrLimitFull == null)
                _CobjectWasteTrLimitFull = new CObjectShared();
            // The holder is reloaded on every call. The filtered list is then built from its
            // DataFilterByOrgId, so it reflects only this latest query.
            _CobjectWasteTrLimitFull.GetDataFilterByOrgId(null, 3);
            // Lists objects of type 3 from all organisations except this one, as candidate
            // receivers for waste transfer limits.
            _listWasteLimYearCObjectFull = _CobjectWasteTrLimitFull.DataFilterByOrgId.Where(cobj => cobj.OrgId != OrganizationId).ToList();
            // ListWasteLimYearCObjectFull has no [Cancel], so this notification also sets
            // IsChanged on the document.
            RaisePropertyChanged("ListWasteLimYearCObjectFull");
        }

        private OrgWastePollutantShared _listOrgWastePollutant;
        /// <summary>
        /// The organisation's waste pollutants. The holder is created once and reloaded by
        /// RefreshOrgWastePollutant for the current OrganizationId.
        /// </summary>
        public OrgWastePollutantShared ListOrgWastePollutant
        {
            get
            {
                if (_listOrgWastePollutant == null)
                    RefreshOrgWastePollutant();
                return _listOrgWastePollutant;
            }
        }

        /// <summary>
        /// Holder for all organisations, reloaded on each RefreshOrganizationFull. Only its
        /// filtered copy is exposed.
        /// </summary>
        private OrganizationShared _listOrganization { get; set; }
        private List<OrganizationRowModel> _listOrganizationFull;
        /// <summary>
        /// Organisations other than the document's own. Types 20084, 20085 and 20107 load it in
        /// Refresh, and other types load it on first read.
        /// </summary>
        public List<OrganizationRowModel> ListOrganizationFull
        {
            get
            {
                if (_listOrganizationFull == null)
                    RefreshOrganizationFull();
                return _listOrganizationFull;
            }
        }

        /// <summary>
        /// type matters only for 20075; the other cases ignore it. Example: IcType 20075 with type
        /// 0 and one type-2 site attached makes IsCObjectTerr20075 false, so objects of type 2 are
        /// loaded. Passing type 3 loads type 3 whatever the sites are.
        /// </summary>
        public void RefreshCobjectFull(int type = 0)
        {
            if (_CobjectFull == null)
                _CobjectFull = new CObjectShared();
            switch (IcType)
            {
                case "20074":
                    // Emission documents offer the organisation's objects of types 1 and 4 as one
                    // merged list.
                    _CobjectFull.GetDataFilterByOrgId(OrganizationId, 1);
                    // A second holder queries the type 4 objects, so the type 1 result in
                    // _CobjectFull is not overwritten. Its rows are then appended one by one to
                    // the first holder's collection.
                    CObjectShared listCobjectFull20074_4 = new CObjectShared();
                    listCobjectFull20074_4.GetDataFilterByOrgId(OrganizationId, 4);
                    // Each Add raises a collection event on the merged collection, so the rows are
                    // merged in place rather than by building a new list.
                    foreach (CObjectSharedRowModel data in listCobjectFull20074_4.DataFilterByOrgId)
                        _CobjectFull.DataFilterByOrgId.Add(data);
                    break;
                case "20075":
                    // An explicit type overrides the default. With type 0, the choice between type
                    // 1 and type 2 follows whether the attached sites make this an outlet or a
                    // territory document.
                    _CobjectFull.GetDataFilterByOrgId(OrganizationId, type == 0 ? (IsCObjectTerr20075 ? 1 : 2) : type);
                    break;
                // Waste documents offer only the organisation's objects of type 3.
                case "20107": _CobjectFull.GetDataFilterByOrgId(OrganizationId, 3);
                    break;
            }

            // The exposed list is re-read from the holder after every load, so ListCobjectFull
            // returns the collection from the latest query rather than an older one.
            _listCobjectFull = _CobjectFull.DataFilterByOrgId;
            RaisePropertyChanged("ListCobjectFull");
        }

        /// <summary>
        /// Entities come back mapped to EmissPollutantModel and ordered by LineNum, so grids show
        /// the rows in line order. A new collection replaces the previous one on each call,
        /// including the empty one used when Id is missing.
        /// </summary>
        public void RefreshEmissPollutant()
        {
            // A document without an Id gets an empty list instead of a query.
            _listEmissPollutant = string.IsNullOrEmpty(Id) ? new ObservableCollection<EmissPollutantModel>() :
                new ObservableCollection<EmissPollutantModel>(
                    TheBusinessLayer.DocumentCtrlLogic.GetEmissPollution<EmissPollutantModel>(
                        Id, null,
                        t => t.Select(a => new EmissPollutantModel
                        {
                            Id = a.Id,
                            LineNum = a.LineNum,
                            EpdvGs = a.EPDV_GS,
                            EpdvTy = a.EPDV_TY,
                            Evsv1 = a.EVSV1,
                            Evsv2 = a.EVSV2,
                            Evsv3 = a.EVSV3,
                            Evsv4 = a.EVSV4,
                            EvsvGs = a.EVSV_GS,
                            EvsvTy = a.EVSV_TY,
                            OrgPolId = a.OrgPollutant.Id,
                            DocObjId = a.DocObj.Id,
                            DocId = a.Doc.Id
                        }).OrderBy(d => d.LineNum)));
            // ListEmissPollutant has no [Cancel], so this reload marks the document changed.
            // ChangeExisting clears IsChanged again after its Refresh.
            RaisePropertyChanged("ListEmissPollutant");
        }


        /// <summary>
        /// Keeps one collection instance and refills it, raising no property notification. Year is
        /// narrowed to short? while mapping, which ShiftYears later adjusts for type 20107.
        /// </summary>
        public void RefreshWasteNormy()
        {
            if (_listWasteNormy == null)
                _listWasteNormy = new ObservableCollection<WasteNormyModel>();
            _listWasteNormy.Clear();
            // With no Id the list stays empty; a new document has nothing stored yet.
            if (string.IsNullOrEmpty(Id)) return;
            // Only rows for this document Id are requested. The projection copies the year, the
            // waste row link and the norm value.
            var value = TheBusinessLayer.DocumentCtrlLogic.GetWasteNormies<WasteNormyModel>(Id,
                t => t.Select(a => new WasteNormyModel
                {
                    Id = a.Id,
                    Year = (short?)a.Year,
                    WastePollutantId = a.WastePollutantId,
                    WsNormy = a.WsNormy
                }));
            // Rows are added one at a time into the existing collection, so views bound to
            // ListWasteNormy stay attached and receive one Add event per row.
            value.ForEach(d => _listWasteNormy.Add(d));
        }


        /// <summary>
        /// Same in-place refill pattern as RefreshWasteNormy. The emission rows these years belong
        /// to are linked through EmissPollutantId.
        /// </summary>
        public void RefreshEmissPdvYear()
        {
            if (_listEmissPdvYear == null)
                _listEmissPdvYear = new ObservableCollection<EmissPdvYearModel>();
            _listEmissPdvYear.Clear();
            if (string.IsNullOrEmpty(Id)) return;
            // PDVYear is cast to int?, so ShiftYears adds to it without the short conversion that
            // the waste years need.
            var value = TheBusinessLayer.DocumentCtrlLogic.GetEmissPdvYear<EmissPdvYearModel>(Id,
                    t => t.Select(a => new EmissPdvYearModel
                        {
                            Id = a.Id,
                            EmissPollutantId = a.EmissPollutantId,
                            EPDV1 = a.EPDV1,
                            EPDV2 = a.EPDV2,
                            EPDV3 = a.EPDV3,
                            EPDV4 = a.EPDV4,
                            PDVYear = (int?)a.PDVYear,
                            EPDVTy = a.EPDVTy
                        }));
            value.ForEach(d => _listEmissPdvYear.Add(d));
        }

        /// <summary>
        /// Asks DocumentCObjectLogic for links whose Doc.Id equals this Id. Each link is copied
        /// with the name, location and type of its CObject, and the type is what IsCObjectOut20075
        /// checks.
        /// </summary>
        public void RefreshDocumentCobject()
        {
            _listDocumentCobject = string.IsNullOrEmpty(Id) ? new ObservableCollection<DocumentCObjectModel>() :
                new ObservableCollection<DocumentCObjectModel>(
                TheBusinessLayer.DocumentCObjectLogic.GetDocObjs<DocumentCObjectModel>(
                t => t.Where(b => b.Doc.Id == Id).Select(a => new DocumentCObjectModel
                {
                    Id = a.Id,
                    DocId = a.DocId,
                    ObjId = a.CObjectId,
                    Location = a.CObject.Location,
                    Name = a.CObject.Name,
                    DateBeginWO = a.DateBeginWO,
                    DateEndWO = a.DateEndWO,
                    NameWB = a.NameWB,
                    ApprWWM3H = a.ApprWWM3H,
                    ApprWWM3Y = a.ApprWWM3Y,
                    Type = (byte)a.CObject.Type,
                    ExtBDate = a.ExtBDate,
                    ExtEDate = a.ExtEDate
                })));
            // For type 20075 the in-force flag depends on the sites, so it must be recomputed each
            // time the site list is reloaded.
            ChangeIsWrk();
            // ListDocumentCobject lacks [Cancel], so this notification sets IsChanged. Callers
            // that are only loading, such as ChangeExisting, reset it afterwards.
            RaisePropertyChanged("ListDocumentCobject");
        }

        /// <summary>
        /// Type 20075 only. Like the norm and PDV lists, the collection is cleared and refilled in
        /// place and no property notification is raised.
        /// </summary>
        public void RefreshWaterLimit()
        {
            if (_listWaterLimit == null)
                _listWaterLimit = new ObservableCollection<WaterLimitModel>();
            _listWaterLimit.Clear();
            if (string.IsNullOrEmpty(Id)) return;
            // DocId is read through the row's linked site record, while DocObjId and OrgPolId come
            // from the limit row itself.
            List<WaterLimitModel> value = TheBusinessLayer.DocumentCtrlLogic.GetWaterLimit(Id,
                t => t.Select(a => new WaterLimitModel
                {
                    Id = a.Id,
                    LineNum = a.LineNum,
                    CPDS = a.CPDS,
                    CVSS = a.CVSS,
                    PermPDS1Q = a.PermPDS1Q,
                    PermPDS3Q = a.PermPDS3Q,
                    PermPDS2Q = a.PermPDS2Q,
                    PermPDS4Q = a.PermPDS4Q,
                    PermPDSY = a.PermPDSY,
                    PermVSSY = a.PermVSSY,
                    PermVSS1Q = a.PermVSS1Q,
                    PermVSS2Q = a.PermVSS2Q,
                    PermVSS3Q = a.PermVSS3Q,
                    PermVSS4Q = a.PermVSS4Q,
                    OrgPolId = a.OrgPollutantId,
                    DocObjId = a.DocObjId,
                    DocId = a.DocObj.DocId
                }));
            value.ForEach(d => _listWaterLimit.Add(d));
        }

        /// <summary>
        /// Loads the organisation's water pollutants through GetDataInEmiss. It is called from
        /// Refresh for type 20075 and from the getter on first read.
        /// </summary>
        private void RefreshOrgAquaPollutant()
        {
            if (_listOrgAquaPollutant == null)
                _listOrgAquaPollutant = new OrgAquaPollutantShared();
            _listOrgAquaPollutant.GetDataInEmiss(OrganizationId);
            RaisePropertyChanged("ListOrgAquaPollutant");
        }

        /// <summary>
        /// With no Id, the earlier collection is kept but emptied and no notification is raised.
        /// With an Id, a new collection is built and announced.
        /// </summary>
        public void RefreshWastePollutant()
        {
            // The clear here only matters when Id is empty. Otherwise the instance is replaced a
            // few lines below.
            if (_listWastePollutant == null)
                _listWastePollutant = new ObservableCollection<WastePollutantModel>();
            else
                _listWastePollutant.Clear();
            if (string.IsNullOrEmpty(Id)) return;
            // Replaces the collection instance rather than filling the cleared one, so views
            // rebind through the notification below.
            _listWastePollutant = new ObservableCollection<WastePollutantModel>(TheBusinessLayer.DocumentCtrlLogic.GetWastePollution<WastePollutantModel>(Id,
                            waste => waste.Select(a => new WastePollutantModel
                            {
                                LineNum = a.LineNum,
                                WastePollutantId = a.Id,
                                DocId = a.DocId,
                                OrgPolId = a.OrgPollutantId,
                                WsNormY = (decimal?)a.WsNormY,
                                DocObjId = a.DocObjId,
                                WasteId = a.OrgPollutant.WasteId,
                                PolCode = a.OrgPollutant.Waste.Code,
                                PolName = a.OrgPollutant.NoneFKKOName,
                                _WSType = (byte?)a.OrgPollutant.WSType
                            })));
            // The WastePollutantId set in the projection is the waste row's own key.
            // IsEnabledLimit and the waste filter depend on it.
            RaisePropertyChanged("ListWastePollutant");
        }

        /// <summary>
        /// RegNumWSO takes the name of the linked object. DocObjId is read through the row's waste
        /// pollutant, which is what lets SetLimitFilter filter these rows by site.
        /// </summary>
        public void RefreshWasteLimitYear()
        {
            if (_listWasteLimitYear == null)
                _listWasteLimitYear = new ObservableCollection<WasteLimitYearModel>();
            else
                _listWasteLimitYear.Clear();

            // With no Id the list is the cleared collection, so a new document starts with no
            // limit years.
            if (!string.IsNullOrEmpty(Id))
                _listWasteLimitYear = new ObservableCollection<WasteLimitYearModel>(TheBusinessLayer.DocumentCtrlLogic.GetWasteLimitYear<WasteLimitYearModel>(Id, t => t.Select(a => new WasteLimitYearModel
                {
                    Id = a.Id,
                    WastePollutantId = a.WastePollutantId,
                    ObjId = a.CObjectId,
                    RegNumWSO = a.CObject.Name,
                    LimYear = (short?)a.LimYear,
                    LimitSY = (decimal?)a.LimitSY,
                    _LimitSE = a.LimitSE,
                    _LimitTP = a.LimitTP,
                    DocObjId = a.WastePollutant.DocObjId
                })));

            // Raised even when Id is empty. In that case views keep the cleared instance, which is
            // the same one they were bound to.
            RaisePropertyChanged("ListWasteLimitYear");
        }

        /// <summary>
        /// In these rows, WId holds the row's own key and Id holds the receiving object's key.
        /// wasteListItemChanged watches that Id to fill in OrganizationId.
        /// </summary>
        public void RefreshWasteTrLimitYear()
        {
            if (_listWasteTrLimitYear == null)
                _listWasteTrLimitYear = new ObservableCollection<WasteTrLimitYearModel>();
            else
                _listWasteTrLimitYear.Clear();
            if (!string.IsNullOrEmpty(Id))
            {
                // Only with an Id is the collection replaced. Otherwise the cleared instance stays
                // and receives the handler below.
                _listWasteTrLimitYear = new ObservableCollection<WasteTrLimitYearModel>(TheBusinessLayer.DocumentCtrlLogic.GetWasteTrLimitYear(Id, t => t.Select(a => new WasteTrLimitYearModel
                {
                    WId = a.Id,
                    WastePollutantId = a.WastePollutantId,
                    TrLimYear = (short?)a.TrLimYear,
                    LimitTr = a.LimitTr,
                    OrganizationId = a.OrganizationId,
                    Id = a.CObjectId,
                    DocObjId = a.WastePollutant.DocObjId
                })));
            }

            // Each refresh subscribes a new handler to the new collection. Items passed to the
            // constructor raise no CollectionChanged, so only rows added or removed later get
            // wasteListItemChanged attached or detached.
            ListWasteTrLimitYear.CollectionChanged += (s, e) =>
            {
                // Removed rows are detached, so later edits to them no longer look up an
                // organisation.
                if (e.OldItems != null)
                {
                    foreach (WasteTrLimitYearModel item in e.OldItems)
                    {
                        item.PropertyChanged -= wasteListItemChanged;
                    }
                }
                // Added rows are attached, so changing their Id sets their OrganizationId from
                // ListWasteLimYearCObjectFull.
                if (e.NewItems != null)
                {
                    foreach (WasteTrLimitYearModel item in e.NewItems)
                    {
                        item.PropertyChanged += wasteListItemChanged;
                    }
                }
            };
            RaisePropertyChanged("ListWasteTrLimitYear");
        }

        /// <summary>
        /// The cast assumes a WasteTrLimitYearModel sender. The handler is attached only to such
        /// rows, in RefreshWasteTrLimitYear.
        /// </summary>
        void wasteListItemChanged(object sender, PropertyChangedEventArgs e)
        {
            WasteTrLimitYearModel wasteTr = sender as WasteTrLimitYearModel;
            // When the row's object Id changes, its organisation is taken from that object. First
            // throws if the Id is not in ListWasteLimYearCObjectFull.
            if (e.PropertyName == "Id")
                wasteTr.OrganizationId = ListWasteLimYearCObjectFull.First(t => t.Id == wasteTr.Id).OrgId;
        }

        /// <summary>
        /// Same pattern as the water variant: the holder is created once and reloaded for
        /// OrganizationId on each call, and the notification marks the document changed.
        /// </summary>
        private void RefreshOrgAeroPollutant()
        {
            if (_listOrgAeroPollutant == null)
                _listOrgAeroPollutant = new OrgAeroPollutantShared();
            _listOrgAeroPollutant.GetDataInEmiss(OrganizationId);
            RaisePropertyChanged("ListOrgAeroPollutant");
        }


        /// <summary>
        /// Reloads the organisation's waste pollutants into the same holder. It runs from Refresh
        /// for type 20107 and from the getter otherwise.
        /// </summary>
        private void RefreshOrgWastePollutant()
        {
            if (_listOrgWastePollutant == null)
                _listOrgWastePollutant = new OrgWastePollutantShared();
            _listOrgWastePollutant.GetDataInEmiss(OrganizationId, 0);
            RaisePropertyChanged("ListOrgWastePollutant");
        }

        private List<CObjectSharedRowModel> _listWasteLimYearCObjectFull;
        /// <summary>
        /// Receiving objects for transfer limits. wasteListItemChanged takes a row's organisation
        /// from here, so a row's object Id must be one listed here.
        /// </summary>
        public List<CObjectSharedRowModel> ListWasteLimYearCObjectFull
        {
            get
            {
                if (_listWasteLimYearCObjectFull == null)
                    RefreshWasteTrLimitCobjectFull();
                return _listWasteLimYearCObjectFull;
            }
        }

        private ObservableCollection<WasteNormyModel> _listWasteNormy;
        /// <summary>
        /// Norm values per year for waste rows. ShiftYears moves their years for type 20107 copies.
        /// </summary>
        public ObservableCollection<WasteNormyModel> ListWasteNormy
        {
            get
            {
                if (_listWasteNormy == null)
                    RefreshWasteNormy();
                return _listWasteNormy;
            }
        }

        private CObjectShared _listCobjectTerritoryForWaste;
        /// <summary>
        /// Territory objects of the organisation for waste documents, loaded with
        /// GetDataTerritoryByOrg and reused across refreshes.
        /// </summary>
        public CObjectShared ListCobjectTerritoryForWaste
        {
            get
            {
                if (_listCobjectTerritoryForWaste == null)
                    RefreshCobjectTerritoryForWaste();
                return _listCobjectTerritoryForWaste;
            }
        }

        /// <summary>
        /// Public storage behind IsAttachSet. Setting it raises its own notification, and [Cancel]
        /// keeps that notification from marking the document changed.
        /// </summary>
        [Cancel]
        public bool _isAttachSet
        {
            get
            {
                return _isAttachSetValue;
            }
            set
            {
                if (_isAttachSetValue != value)
                {
                    _isAttachSetValue = value;
                    RaisePropertyChanged("_isAttachSet");
                }
            }
        }

        /// <summary>
        /// Returns RPNAgencyModel.Data on every read, with no caching or lazy load in this class.
        /// </summary>
        public List<RPNAgencyRowModel> ListRPN
        {
            get
            {
                return RPNAgencyModel.Data;
            }
        }

        private DocumentCtrlShared _ListLnkDoc { get; set; }
        /// <summary>
        /// Documents of type 20084 for the same organisation. Refresh loads this list for type
        /// 20085, for which IsValid requires LnkDocId.
        /// </summary>
        public DocumentCtrlShared ListLnkDoc
        {
            get
            {
                if (_ListLnkDoc == null)
                    RefreshListLnkDoc();
                return _ListLnkDoc;
            }
        }

        /// <summary>
        /// Reuses one holder and reloads it with OrganizationId and the fixed type code 20084 on
        /// each call.
        /// </summary>
        private void RefreshListLnkDoc()
        {
            if (_ListLnkDoc == null)
                _ListLnkDoc = new DocumentCtrlShared();
            _ListLnkDoc.GetData(OrganizationId, "20084");
            RaisePropertyChanged("ListLnkDoc");
        }

        /// <summary>
        /// Has no setter, so the view re-reads it only when its name is notified, as Refresh does
        /// after loading sites.
        /// </summary>
        [Cancel]
        public bool IsEnabledRadioButtons
        {
            // The site-or-organisation choice can be changed only while no sites are attached.
            get { return !IsReadOnly && (_listDocumentCobject == null || !_listDocumentCobject.Any()); }
        }

        /// <summary>
        /// Changing it renotifies both enabling flags, so the view re-reads them.
        /// RefreshIsCobjectIsOrg sets it for loaded documents.
        /// </summary>
        [Cancel]
        public bool IsCobjectTerr
        {
            get
            {
                return _IsCobjectTerr;
            }
            set
            {
                if (_IsCobjectTerr != value)
                {
                    _IsCobjectTerr = value;
                    RaisePropertyChanged("IsCobjectTerr");
                    RaisePropertyChanged("IsEnabledPollutant");
                    RaisePropertyChanged("IsEnabledLimit");
                }
            }
        }

        /// <summary>
        /// IsEnabledPollutant reads this flag. While it is true, pollutants can be edited even with
        /// no site selected.
        /// </summary>
        [Cancel]
        public bool IsOrg
        {
            get
            {
                return _IsOrg;
            }
            set
            {
                if (_IsOrg != value)
                {
                    _IsOrg = value;
                    RaisePropertyChanged("IsOrg");
                    RaisePropertyChanged("IsEnabledPollutant");
                    RaisePropertyChanged("IsEnabledLimit");
                }
            }
        }

        /// <summary>
        /// The plain negation of IsCObjectOut20075. RefreshCobjectFull uses it for type 20075 when
        /// no explicit object type is given.
        /// </summary>
        [Cancel]
        public bool IsCObjectTerr20075
        {
            get { return !IsCObjectOut20075; }
        }

        /// <summary>
        /// Example: sites of types 1 and 2 give true, sites of type 1 only give false, and no sites
        /// give true.
        /// </summary>
        [Cancel]
        public bool IsCObjectOut20075
        {
            get
            {
                // True when no sites are attached yet or any site has type 2. IsCObjectTerr20075
                // is simply its negation, and RefreshCobjectFull uses it to pick the object type.
                return ListDocumentCobject == null || !_listDocumentCobject.Any() ||
                       _listDocumentCobject.Any(data => data.Type == 2);
            }
        }

        /// <summary>
        /// Not marked [Cancel], so changing it marks the document changed. Refresh sets it for type
        /// 20107 before ChangeExisting clears IsChanged.
        /// </summary>
        public bool IsFilterOwnCobject
        {
            get { return _IsFilterOwnCobject; }
            set
            {
                if (_IsFilterOwnCobject != value)
                {
                    _IsFilterOwnCobject = value;
                    RaisePropertyChanged("IsFilterOwnCobject");
                }
            }
        }

        /// <summary>
        /// Each change refreshes the type-specific enabling flags through
        /// RefreshCurrentDocCobjectParams. The grid filter is reapplied only while filtering by
        /// site.
        /// </summary>
        [Cancel]
        public DocumentCObjectModel CurrentDocCobject
        {
            get
            {
                return _CurrentDocCobject;
            }
            set
            {
                if (_CurrentDocCobject != value)
                {
                    _CurrentDocCobject = value;
                    RaisePropertyChanged("CurrentDocCobject");
                    // Runs before the filter below, so the enabling flags are renotified even when
                    // the filter lookup fails inside SetLimitFilter.
                    RefreshCurrentDocCobjectParams();
                    // When filtering by site, switching sites re-applies the grid filter and
                    // rebuilds the per-site pollutant list.
                    if (IsNotWasteFiltered)
                    {
                        SetLimitFilter();
                        RaisePropertyChanged("ListWastePollutantByObj");
                    }
                }
            }
        }

        /// <summary>
        /// Used by type 20075: water limits can be edited only while a site is selected and the
        /// document is not read-only.
        /// </summary>
        [Cancel, StopNotify]
        public bool IsEnabledWaterLimit
        {
            get
            {
                return !IsReadOnly && CurrentDocCobject != null;
            }
        }

        [Cancel, StopNotify]
        public bool IsEnabledPollutant
        {
            get
            {
                // Pollutants can be added either for a selected site or for the organisation as a
                // whole.
                return !IsReadOnly && (CurrentDocCobject != null || IsOrg);
            }
        }

        /// <summary>
        /// For type 20074, IsEnabledLimit depends on this row's Id, so the flag is renotified on
        /// each change.
        /// </summary>
        [Cancel]
        public EmissPollutantModel CurrentEmissPollutant
        {
            get
            {
                return _CurrentEmissPollutant;
            }
            set
            {
                if (_CurrentEmissPollutant != value)
                {
                    _CurrentEmissPollutant = value;
                    RaisePropertyChanged("CurrentEmissPollutant");
                    RaisePropertyChanged("IsEnabledLimit");
                }
            }
        }

        /// <summary>
        /// For types other than 20074, IsEnabledLimit depends on this row's WastePollutantId, so
        /// the flag is renotified here.
        /// </summary>
        [Cancel]
        public WastePollutantModel CurrentDocWastePollutant
        {
            get
            {
                return _CurrentDocWastePollutant;
            }
            set
            {
                if (_CurrentDocWastePollutant != value)
                {
                    _CurrentDocWastePollutant = value;
                    RaisePropertyChanged("CurrentDocWastePollutant");
                    RaisePropertyChanged("IsEnabledLimit");
                    // When filtering by waste, the filter follows the selected waste row instead
                    // of the site.
                    if (!IsNotWasteFiltered)
                        SetLimitFilter();
                }
            }
        }

        /// <summary>
        /// Filters both waste limit grids by one field. By site it uses DocObjId; otherwise it uses
        /// the selected waste's WastePollutantId. An empty string is used when nothing is selected,
        /// so the filter then matches no row.
        /// </summary>
        public void SetLimitFilter()
        {
            // Site filtering uses DocObjId, the field that RefreshWasteLimitYear and
            // RefreshWasteTrLimitYear copy from the waste row.
            string byFieldName = IsNotWasteFiltered ? "DocObjId" : "WastePollutantId";
            // ?? binds tighter than ?:, so the trailing ?? String.Empty applies only to the waste
            // branch. A selected waste row with a null WastePollutantId also gives the empty
            // string there.
            string byFieldValue = IsNotWasteFiltered ? (CurrentDocCobject == null ? string.Empty : CurrentDocCobject.Id ?? string.Empty) : (CurrentDocWastePollutant == null ? string.Empty : CurrentDocWastePollutant.WastePollutantId) ?? String.Empty;
            // Reaches the grids through the selected tab of the main window. Any failure is
            // swallowed, which happens whenever the active page is not PageDocumentCtrl20107.
            try
            {
                PageDocumentCtrl20107 view = ((((System.Windows.Application.Current.MainWindow as FrmMain).tcMain as DXTabControl).SelectedContainer).Content as PageReestr).ViewModel.InnerFrame as PageDocumentCtrl20107;
                // Both limit grids sit on that page. dgWasteLimitYear and dgWasteTrLimitYear
                // receive the same filter.
                GridControl gridWaster = view.dgWasteLimitYear;
                GridControl selectedGridControl = view.dgWasteTrLimitYear;
                // An equality criterion on one field, such as DocObjId equal to the selected
                // site's Id, which replaces any earlier filter on both grids.
                CriteriaOperator filter1 = new BinaryOperator(byFieldName, byFieldValue, BinaryOperatorType.Equal);
                selectedGridControl.FilterCriteria = gridWaster.FilterCriteria = filter1;
            }
            catch { }
        }

        /// <summary>
        /// Any type other than 20074, type 20075 included, takes the waste branch. There the flag
        /// stays false until a saved waste row is selected.
        /// </summary>
        [Cancel, StopNotify]
        public bool IsEnabledLimit
        {
            get
            {
                // Limits can be edited only when the selected pollutant row has been saved,
                // meaning it has an Id. For emissions that is the emission pollutant; for other
                // types it is the waste pollutant. Pollutant editing must also be enabled.
                return !IsReadOnly && (IcType == "20074" ? CurrentEmissPollutant != null && CurrentEmissPollutant.Id != null :
                        CurrentDocWastePollutant != null && CurrentDocWastePollutant.WastePollutantId != null) && IsEnabledPollutant;
            }
        }

        /// <summary>
        /// IsOrg is set after IsCobjectTerr and is always its opposite here. Each setter renotifies
        /// the enabling flags when its value changes.
        /// </summary>
        public void RefreshIsCobjectIsOrg()
        {
            if (_IsNew) return;
            // A loaded document counts as site-based if it has any sites, and as
            // organisation-based otherwise. New documents keep their defaults.
            IsCobjectTerr = ListDocumentCobject != null && ListDocumentCobject.Any();
            IsOrg = !IsCobjectTerr;
        }

        /// <summary>
        /// Runs for types 20084, 20085 and 20107. FindAll returns a new list each time, so the
        /// notification makes views rebind.
        /// </summary>
        private void RefreshOrganizationFull()
        {
            if (_listOrganization == null)
                _listOrganization = new OrganizationShared();
            _listOrganization.GetData();
            // The document's own organisation is excluded from the choice of other organisations.
            _listOrganizationFull = _listOrganization.Data.FindAll(t => !t.Id.Equals(OrganizationId));
            RaisePropertyChanged("ListOrganizationFull");
        }

        /// <summary>
        /// Reloads territory objects for OrganizationId into the same holder and announces the
        /// list, which marks the document changed.
        /// </summary>
        private void RefreshCobjectTerritoryForWaste()
        {
            if (_listCobjectTerritoryForWaste == null)
                _listCobjectTerritoryForWaste = new CObjectShared();
            _listCobjectTerritoryForWaste.GetDataTerritoryByOrg(OrganizationId, false);
            RaisePropertyChanged("ListCobjectTerritoryForWaste");
        }

        /// <summary>
        /// Decides the field SetLimitFilter filters on and which selection reapplies the filter:
        /// true follows CurrentDocCobject, false follows CurrentDocWastePollutant. Changing it does
        /// not reapply the filter by itself.
        /// </summary>
        [Cancel]
        public bool IsNotWasteFiltered
        {
            get { return _IsNotWasteFiltered; }
            set
            {
                if (_IsNotWasteFiltered != value)
                {
                    _IsNotWasteFiltered = value;
                    RaisePropertyChanged("IsNotWasteFiltered");
                }
            }
        }

        /// <summary>
        /// This override only ever sets IsChanged to true. Clearing it is left to ChangeExisting,
        /// which does so after loading.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            base.RaisePropertyChanged(fieldName);
            // Every call marks the document as changed unless the named property carries [Cancel].
            // So each name passed here must be a real public property of this type. An unknown
            // name makes GetProperty return null, and the attribute lookup then throws.
            if (!IsChanged && !GetType().GetProperty(fieldName).GetCustomAttributes(typeof(CancelAttribute), true).Any())
                IsChanged = true;
        }

        /// <summary>
        /// Set by CopyData. [Cancel] keeps this flag from marking the document changed on its own.
        /// </summary>
        [Cancel]
        public bool IsCopy
        {
            get { return _isCopyValue; }
            set
            {
                if (_isCopyValue != value)
                {
                    _isCopyValue = value;
                    RaisePropertyChanged("IsCopy");
                }
            }
        }

        #region Logic

        /// <summary>
        /// A null Id starts a new document for the given type and organisation. Otherwise the
        /// stored document is loaded, and its values are copied into this instance.
        /// </summary>
        public void GetData(string Id, string icType, string orgId)
        {
            // orgId is used only for a new document. A loaded one takes OrganizationId from the
            // stored record.
            if (Id == null)
                CreateNew(icType, orgId);
            else
            {
                // The object initializer runs the property setters on a temporary model. Its
                // values are then copied over by ChangeExisting.
                DocumentCtrlModel data = TheBusinessLayer.DocumentCtrlLogic.GetDocumentCtrl(Id, document => new DocumentCtrlModel
                {
                    Id = document.Id,
                    IcType = document.IcType,
                    Number = document.Number,
                    AttachFileName = DalsaZo.CommonHelper.AttachPath + document.Id + ".zip",
                    Date = document.Date,
                    BeginDate = document.BeginDate,
                    EndDate = document.EndDate,
                    IsWrk = document.IsWrk,
                    ExtBDate = document.ExtBDate,
                    ExtEDate = document.ExtEDate,
                    StopDate = document.StopDate,
                    IssuedName = document.IssuedName,
                    Permanent = document.Permanent,
                    IsReCalc = document.IsReCalc,
                    RecOrgId = document.RecOrgId,
                    LnkDocId = document.LnkDocId,
                    OrganizationId = document.OrganizationId,
                    OrganizationName = document.Organization.Sname
                });
                // Copies every header field, reloads the lists for the stored type, and clears
                // IsChanged.
                ChangeExisting(data);
                // Set after the copy, so RefreshIsCobjectIsOrg inside ChangeExisting sees the
                // earlier value. An instance that was new therefore skips that recomputation
                // during this load.
                _IsNew = false;
            }
        }

        public void ShiftYears()
        {
            // Needs both Date and OldDate set, which CopyData does, or .Value throws. Example: a
            // copy dated 2024 from a 2021 original gives difference 3, so a 2022 limit year
            // becomes 2025.
            int difference = Convert.ToInt32(Date.Value.Year - OldDate.Value.Year);
            // Only types 20074 and 20107 shift anything. Every other type returns without change.
            switch (IcType)
            {
                case "20074":
                    foreach (var data in ListEmissPdvYear)
                    {
                        // PDVYear is int?, so a null year stays null after the shift.
                        data.PDVYear = data.PDVYear + difference;
                    }
                    // Emission documents shift only their PDV years. The return skips the waste
                    // lists below, which type 20074 does not load.
                    return;
                case "20107":
                    foreach (var data in ListWasteLimitYear)
                    {
                        // Convert.ToInt16 throws OverflowException if the shifted year leaves the
                        // short range.
                        data.LimYear = Convert.ToInt16(data.LimYear + difference);
                    }
                    // Waste documents fall through to also shift transfer-limit years and norm
                    // years.
                    break;
                default: return;
            }
            // Reached only for type 20107. A null year reaches Convert.ToInt16 as a boxed null,
            // which converts to 0.
            foreach (var data in ListWasteTrLimitYear)
            {
                data.TrLimYear = Convert.ToInt16(data.TrLimYear + difference);
            }
            foreach (var data in ListWasteNormy)
            {
                data.Year = Convert.ToInt16(data.Year + difference);
            }
        }

        /// <summary>
        /// With a non-null Id, GetData takes the type and organisation from the stored document, so
        /// the null organisation passed here is not used.
        /// </summary>
        public void CopyData(string Id, string icType)
        {
            GetData(Id, IcType, null);

            // A null Id makes the loaded document and its lists behave as a new, unsaved one.
            this.Id = null;

            // Number and Date are both cleared, so IsValid fails until the user enters them for
            // the copy.
            Number = null;

            // OldDate must be captured before Date is cleared, because ShiftYears later measures
            // the shift from it.
            OldDate = Date;
            this.Date = null;
            // _IsNew true makes RefreshIsCobjectIsOrg return early, so the site-or-organisation
            // flags keep the values loaded from the original.
            _IsNew = true;
            IsCopy = true;
        }

        /// <summary>
        /// Each setter below raises notifications. The date setters also recompute IsWrk from the
        /// values copied so far, so a flag computed mid-copy may be replaced later.
        /// </summary>
        private void ChangeExisting(DocumentCtrlModel data)
        {
            Id = data.Id;
            IcType = data.IcType;
            Permanent = data.Permanent;
            Number = data.Number;
            AttachFileName = data.AttachFileName;
            // The attachment flag reflects whether the zip named after the document Id exists on
            // disk right now.
            IsAttachSet = File.Exists(data.AttachFileName);
            Date = data.Date;
            ExtBDate = data.ExtBDate;
            ExtEDate = data.ExtEDate;
            StopDate = data.StopDate;
            BeginDate = data.BeginDate;
            EndDate = data.EndDate;
            IssuedName = data.IssuedName;
            // The stored flag is copied after the dates. For 20074, 20075 and 20107, Refresh
            // reloads the sites and ChangeIsWrk runs again, so the final value is the recomputed
            // one. For other types the stored value stands unless a later setter changes it.
            IsWrk = data.IsWrk;
            IsReCalc = data.IsReCalc;
            OrganizationId = data.OrganizationId;
            RecOrgId = data.RecOrgId;
            LnkDocId = data.LnkDocId;
            OrganizationName = data.OrganizationName;
            // The setters above mark the model changed, so IsChanged is reset only after the lists
            // are loaded.
            Refresh();
            IsChanged = false;
        }

        /// <summary>
        /// With Id null, the following Refresh loads empty per-document lists. Organisation-wide
        /// lists still load for orgId.
        /// </summary>
        private void CreateNew(string IcType, string orgId)
        {
            Id = null;
            this.IcType = IcType;
            Number = null;
            IsAttachSet = false;
            BeginDate = null;
            EndDate = null;
            IsWrk = false;
            // A new document is dated today. Its begin and end dates start empty, so IsValid
            // requires them where its rules ask for them.
            Date = DateTime.Now.Date;
            ExtBDate = null;
            ExtEDate = null;
            StopDate = null;
            RecOrgId = null;
            LnkDocId = null;
            OrganizationId = orgId;
            OrganizationName = null;
            IssuedName = null;
            Permanent = false;
            // New documents start with IsReCalc on, while a loaded document keeps its stored
            // value.
            IsReCalc = true;
            IsReadOnly = false;
            Refresh();
            // A new document counts as changed from the start, so it is offered for saving.
            IsChanged = true;
            _IsNew = true;
        }

        /// <summary>
        /// Loads only the lists that the document type uses. Unknown types load nothing.
        /// </summary>
        private void Refresh()
        {
            switch (IcType)
            {
                case "20074":
                    RefreshCobjectFull();
                    RefreshEmissPdvYear();
                    RefreshEmissPollutant();
                    RefreshDocumentCobject();
                    RefreshOrgAeroPollutant();
                    // Must follow RefreshDocumentCobject, because the site-or-organisation choice
                    // is derived from the loaded sites.
                    RefreshIsCobjectIsOrg();
                    // The flags computed on read do not track the lists, so they are renotified by
                    // name once loading ends.
                    RaisePropertyChanged("IsEnabledRadioButtons");
                    RaisePropertyChanged("IsCobjectTerr");
                    RaisePropertyChanged("IsOrg");
                    RaisePropertyChanged("IsEnabledPollutant");
                    RaisePropertyChanged("IsEnabledLimit");
                    break;
                case "20075":
                    RefreshDocumentCobject();
                    RefreshWaterLimit();
                    RefreshOrgAquaPollutant();
                    RaisePropertyChanged("IsEnabledRadioButtons");
                    RaisePropertyChanged("IsCObjectOut20075");
                    RaisePropertyChanged("IsCObjectTerr20075");
                    RaisePropertyChanged("IsEnabledWaterLimit");
                    // Runs after the sites are loaded, because the object type it filters on
                    // depends on them.
                    RefreshCobjectFull();
                    break;
                case "20107":
                    RefreshDocumentCobject();
                    RefreshCobjectFull();
                    RefreshWastePollutant();
                    RefreshWasteLimitYear();
                    RefreshWasteTrLimitYear();
                    RefreshOrgWastePollutant();
                    RefreshOrganizationFull();
                    RefreshWasteTrLimitCobjectFull();
                    RefreshCobjectTerritoryForWaste();
                    // Must follow RefreshDocumentCobject; the waste lists are loaded earlier and
                    // do not depend on it.
                    RefreshIsCobjectIsOrg();
                    RefreshWasteNormy();
                    RaisePropertyChanged("IsCobjectTerr");
                    RaisePropertyChanged("IsOrg");
                    RaisePropertyChanged("IsEnabledRadioButtons");
                    RaisePropertyChanged("IsEnabledPollutant");
                    RaisePropertyChanged("IsEnabledLimit");
                    // The setter notifies only when the value changes. The explicit call below
                    // also covers the case where it was already true.
                    IsFilterOwnCobject = true;
                    RaisePropertyChanged("IsFilterOwnCobject");
                    // Waste documents start filtered by waste row, not by site.
                    IsNotWasteFiltered = false;
                    break;
                // Types 20084 and 20085 load only the organisation list, and for 20085 also the
                // linked documents.
                case "20084":
                    RefreshOrganizationFull();
                    break;
                case "20085":
                    RefreshOrganizationFull();
                    RefreshListLnkDoc();
                    break;
            }
        }

        /// <summary>
        /// Used for every type other than 20075, including types that load no sites.
        /// </summary>
        private void ChangeIsWrk2007420107()
        {
            // Types other than 20075 take the in-force flag from the business layer, using the
            // document dates and today's date. The backing fields are passed, not the properties.
            this.IsWrk = TheBusinessLayer.DocumentCtrlLogic.IsWrk(_beginDate, _endDate, _extBDate, _extEDate, _stopDate, DateTime.Now.Date);
        }

        private void ChangeIsWrk20075()
        {
            // With no stop date the document counts as in force. Otherwise it counts only strictly
            // before the stop date.
            bool isDocWrk = StopDate != null ? DateTime.Now.Date < StopDate.GetValueOrDefault() : true;

            // IsWrk is not [Cancel], so this reset, and each change that follows, can mark the
            // document changed.
            IsWrk = false;
            // A loaded but empty site list leaves IsWrk false whatever the stop date is. A list
            // not loaded yet leaves only the stop date to decide.
            if (_listDocumentCobject != null)
            {
                // The document is in force if at least one site is in force today and the stop
                // date has not passed. A site is in force if today lies inside its work window or
                // its extension window, bounds inclusive. Example: a site with a work window of
                // 01.01 to 31.12 makes the document in force on 31.12, unless StopDate is that
                // same day or earlier.
                foreach (DocumentCObjectModel doc in _listDocumentCobject)
                {
                    // && binds tighter than ||, so the test reads as (work window covers today) or
                    // (extension window covers today). A window with either bound missing never
                    // matches.
                    if (doc.DateBeginWO != null && doc.DateBeginWO.GetValueOrDefault() <= DateTime.Now.Date &&
                        doc.DateEndWO != null && doc.DateEndWO.GetValueOrDefault() >= DateTime.Now.Date ||
                        doc.ExtBDate != null && doc.ExtBDate.GetValueOrDefault() <= DateTime.Now.Date &&
                        doc.ExtEDate != null && doc.ExtEDate.GetValueOrDefault() >= DateTime.Now.Date)
                        IsWrk = true && isDocWrk;
                    else
                        IsWrk = false;
                    // Stop at the first site that makes the document in force. Otherwise a later
                    // site would reset IsWrk to false.
                    if (IsWrk)
                        break;
                }
            }
            else
                IsWrk = isDocWrk;
        }

        /// <summary>
        /// Called from every date setter and from RefreshDocumentCobject, so IsWrk follows both
        /// date edits and site reloads.
        /// </summary>
        public void ChangeIsWrk()
        {
            switch (IcType)
            {
                case "20075":
                    ChangeIsWrk20075();
                    break;
                default: 
                    ChangeIsWrk2007420107();
                    break;
            }
        }

        /// <summary>
        /// Only sends notifications: the flags compute their values when read, so switching sites
        /// just prompts the view to re-read them.
        /// </summary>
        private void RefreshCurrentDocCobjectParams()
        {
            switch (IcType)
            {
                case "20074":
                    RaisePropertyChanged("IsEnabledPollutant");
                    RaisePropertyChanged("IsEnabledLimit");
                    break;
                case "20075":
                    RaisePropertyChanged("IsEnabledWaterLimit");
                    break;
                case "20107":
                    RaisePropertyChanged("IsEnabledPollutant");
                    RaisePropertyChanged("IsEnabledLimit");
                    break;
            }
        }
        #endregion Logic

        #region ISave members
        /// <summary>
        /// With no propertyName every failed rule writes its message to info. With a propertyName,
        /// only the rule for that field writes. The result always covers all rules.
        /// </summary>
        public override bool IsValid(DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info = null, string propertyName = null)
        {
            bool isValid = true;
            // Every rule lists string.Empty among its field names. Turning a missing name into an
            // empty string lets a call without a field name report all rules.
            if (propertyName == null)
                propertyName = string.Empty;
            if (string.IsNullOrEmpty(Number))
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Number" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Номер документа - обязательное поле."
                    });
            }
            if (!Date.HasValue)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Date" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Дата документа - обязательное поле."
                    });
            }
            // A begin date is required unless the document is permanent or of type 20075 or 20192.
            if (!BeginDate.HasValue && IcType != "20075" && IcType != "20192" && !Permanent)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "BeginDate" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Дата начала действия документа - обязательное поле."
                    });
            }
            // An end date is required only for types 20074, 20107, 20170 and 20191, and never for
            // permanent documents.
            if (!EndDate.HasValue && (IcType == "20074" || IcType == "20107" || IcType == "20170" || IcType == "20191") && !Permanent)
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "EndDate" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Дата окончания действия документа - обязательное поле."
                    });
            }
            // Checked only when the end, begin and document dates are all filled in. Equal dates
            // pass, because the comparison is strict.
            if (((IcType == "20107") || (IcType == "20074")) && EndDate != null && BeginDate != null && Date != null && (EndDate < BeginDate || EndDate < Date))
            {
                // Example: Date 01.03, BeginDate 10.03 and EndDate 05.03 fail, because the end
                // precedes the begin date. An EndDate equal to both passes.
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "EndDate" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Дата окончания действия документа должна быть больше, чем Дата начала действия документа и Дата документа."
                    });
            }
            // Same rule for the extension period: its end may not precede its start or the
            // document date.
            if (((IcType == "20107") || (IcType == "20074")) && ExtEDate != null && ExtBDate != null && Date != null && (ExtEDate < ExtBDate || ExtEDate < Date))
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "ExtEDate" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Дата Продлено по должна быть больше, чем Дата Продлено с и Дата документа."
                    });
            }
            if ((IcType == "20170" || IcType == "20192") && string.IsNullOrEmpty(IssuedName))
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "IssuedName" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Выдана - обязательное поле."
                    });
            }
            // Type 20084 needs a recipient, and type 20085 needs both a recipient and a linked
            // document, checked by the next rule.
            if ((IcType == "20084" || IcType == "20085") && string.IsNullOrEmpty(RecOrgId))
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "RecOrgId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Получатель - обязательное поле."
                    });
            }
            if (IcType == "20085" && string.IsNullOrEmpty(LnkDocId))
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "LnkDocId" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "№ договора - обязательное поле."
                    });
            }
            // The stop date may equal the document date but not precede it.
            if (StopDate != null && Date != null && (StopDate < Date))
            {
                isValid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "StopDate" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
                    {
                        ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
                        ErrorText = "Дата завершения действия документа должна быть больше, чем Дата документа."
                    }); 
            }
            return isValid;
        }

        /// <summary>
        /// Empty overrides: edits go straight into the properties, and there is no snapshot to
        /// restore on cancel.
        /// </summary>
        public override void BeginEdit()
        {
        }

        public override void CancelEdit()
        {
        }

        public override void EndEdit()
        {
        }

        #endregion ISave members

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _idValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _numberValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _dateValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private List<EntypesRowModel> _listWasteClassFull;
        /// <summary>
        /// ListCobjectFull's getter tests this holder, not the list, to decide whether
        /// RefreshCobjectFull must run.
        /// </summary>
        private CObjectShared _CobjectFull;
        /// <summary>
        /// A separate holder for transfer receivers, so loading them never replaces the site
        /// candidates held in _CobjectFull.
        /// </summary>
        private CObjectShared _CobjectWasteTrLimitFull;
        public ObservableCollection<CObjectSharedRowModel> _listCobjectFull;
        private ObservableCollection<EmissPollutantModel> _listEmissPollutant;
        private ObservableCollection<EmissPdvYearModel> _listEmissPdvYear;
        private OrgAeroPollutantShared _listOrgAeroPollutant;
        private ObservableCollection<DocumentCObjectModel> _listDocumentCobject;
        private ObservableCollection<WaterLimitModel> _listWaterLimit;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isAttachSetValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _attachFileNameValue;
        /// <summary>
        /// The date fields are private auto-properties. ChangeIsWrk2007420107 reads them directly,
        /// and the Permanent setter writes _endDate without running the EndDate setter.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _beginDate { get; set; }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _endDate { get; set; }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isWrkValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _extBDate { get; set; }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _extEDate { get; set; }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private DateTime? _stopDate { get; set; }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _issuedNameValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _Permanent { get; set; }
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _recOrgIdValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private string _lnkDocIdValue;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isReCalcValue;
        /// <summary>
        /// Id lacks [Cancel], so any change, including CopyData clearing it, marks the document
        /// changed.
        /// </summary>
        public string Id
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _idValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if ((_idValue != value))
                {
                    _idValue = value;
                    RaisePropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// A plain auto-property with no notification of its own. RaisePropertyChanged sets it, and
        /// ChangeExisting and CreateNew set it explicitly.
        /// </summary>
        [StopNotify, Cancel]
        public bool IsChanged { get; set; }
        /// <summary>
        /// No notification is raised. Refresh, the lazy lists and the type checks read it, so it
        /// must be set before any of them run.
        /// </summary>
        [Cancel, StopNotify]
        public string IcType { get; set; }
        public string Number
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _numberValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if ((_numberValue != value))
                {
                    _numberValue = value;
                    RaisePropertyChanged("Number");
                }
            }
        }
        public DateTime? Date
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _dateValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (_dateValue != value)
                {
                    _dateValue = value;
                    RaisePropertyChanged("Date");
                }
            }
        }

        /// <summary>
        /// Captured by CopyData before Date is cleared and read by ShiftYears. It stays null for
        /// documents that were not copied.
        /// </summary>
        [Cancel, StopNotify]
        public DateTime? OldDate { get; set; }

        /// <summary>
        /// Changes are detected by reference, so assigning a new list instance notifies even if its
        /// items are the same.
        /// </summary>
        public System.Collections.Generic.List<PelveRel.Model.Shared.EntypesRowModel> ListWasteClassFull
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _listWasteClassFull;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if ((object.ReferenceEquals(_listWasteClassFull, value) != true))
                {
                    _listWasteClassFull = value;
                    RaisePropertyChanged("ListWasteClassFull");
                }
            }
        }

        /// <summary>
        /// ListWasteClassFull lacks [Cancel], so when GetData returns a non-null list, a fresh
        /// instance already has IsChanged set.
        /// </summary>
        public DocumentCtrlModel()
        {
            // Every instance loads the waste class reference list on construction, including the
            // temporary one built in GetData.
            ListWasteClassFull = EntypesModel.GetData((int)Entype.WasteClass);
        }

        [Cancel]
        public bool IsAttachSet
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _isAttachSet;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                // Stored through the _isAttachSet property, which raises its own notification as
                // well. AttachDescr is notified because its text follows this flag.
                if (((IsAttachSet == value) != true))
                {
                    if ((value == _isAttachSet))
                    {
                        return;
                    }
                    _isAttachSet = value;
                    RaisePropertyChanged("AttachDescr");
                    RaisePropertyChanged("IsAttachSet");
                }
            }
        }
        [Cancel]
        public string AttachDescr
        {
            get
            {
                return IsAttachSet ? "Вложение" : "Вложение отсутствует";
            }
        }
        /// <summary>
        /// The full path of the document's zip attachment. GetData builds it, and ChangeExisting
        /// checks it with File.Exists to set IsAttachSet.
        /// </summary>
        public string AttachFileName
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _attachFileNameValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if ((_attachFileNameValue != value))
                {
                    _attachFileNameValue = value;
                    RaisePropertyChanged("AttachFileName");
                }
            }
        }
        /// <summary>
        /// The field is written before ChangeIsWrk, so the computation uses the new begin date.
        /// </summary>
        public System.DateTime? BeginDate
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _beginDate;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (_beginDate != value)
                {
                    _beginDate = value;
                    // Each date change recomputes the in-force flag before notifying the view.
                    ChangeIsWrk();
                    RaisePropertyChanged("BeginDate");
                }
            }
        }
        public System.DateTime? EndDate
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _endDate;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (_endDate != value)
                {
                    _endDate = value;
                    ChangeIsWrk();
                    RaisePropertyChanged("EndDate");
                }
            }
        }
        /// <summary>
        /// Derived by ChangeIsWrk but also settable. Because it is not [Cancel], a recomputation
        /// that changes it marks the document changed.
        /// </summary>
        public bool IsWrk
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _isWrkValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (((_isWrkValue == value) != true))
                {
                    _isWrkValue = value;
                    RaisePropertyChanged("IsWrk");
                }
            }
        }
        public System.DateTime? ExtBDate
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _extBDate;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (_extBDate != value)
                {
                    _extBDate = value;
                    ChangeIsWrk();
                    RaisePropertyChanged("ExtBDate");
                }
            }
        }
        public System.DateTime? ExtEDate
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _extEDate;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (_extEDate != value)
                {
                    _extEDate = value;
                    ChangeIsWrk();
                    RaisePropertyChanged("ExtEDate");
                }
            }
        }
        /// <summary>
        /// For type 20075 the stop date alone can end the in-force state: on that day or any later
        /// day the flag is false.
        /// </summary>
        public System.DateTime? StopDate
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _stopDate;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (_stopDate != value)
                {
                    _stopDate = value;
                    ChangeIsWrk();
                    RaisePropertyChanged("StopDate");
                }
            }
        }
        public string IssuedName
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _issuedNameValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if ((_issuedNameValue != value))
                {
                    _issuedNameValue = value;
                    RaisePropertyChanged("IssuedName");
                }
            }
        }
        /// <summary>
        /// Any change, to true or to false, clears EndDate. IsValid skips the end-date requirement
        /// only while Permanent is true.
        /// </summary>
        public bool Permanent
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _Permanent;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (((Permanent == value) != true))
                {
                    _Permanent = value;
                    // Writes the backing field directly, so ChangeIsWrk is not re-run and the
                    // "EndDate" setter logic is skipped. Only the notification below tells the
                    // view that the end date was cleared.
                    _endDate = null;
                    RaisePropertyChanged("EndDate");
                    RaisePropertyChanged("Permanent");
                }
            }
        }
        public string RecOrgId
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _recOrgIdValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if ((_recOrgIdValue != value))
                {
                    _recOrgIdValue = value;
                    RaisePropertyChanged("RecOrgId");
                }
            }
        }
        /// <summary>
        /// Organisation-scoped lists are loaded with the value it has at that time and are not
        /// reloaded when it changes, because the setter raises nothing.
        /// </summary>
        [Cancel, StopNotify]
        public string OrganizationId { get; set; }
        [Cancel, StopNotify]
        public string OrganizationName { get; set; }
        [Cancel, StopNotify]
        public string CpId { get; set; }
        public string LnkDocId
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _lnkDocIdValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if ((_lnkDocIdValue != value))
                {
                    _lnkDocIdValue = value;
                    RaisePropertyChanged("LnkDocId");
                }
            }
        }
        public bool IsReCalc
        {
            [System.Diagnostics.DebuggerHidden()]
            get
            {
                return _isReCalcValue;
            }
            [System.Diagnostics.DebuggerHidden()]
            set
            {
                if (((_isReCalcValue == value) != true))
                {
                    _isReCalcValue = value;
                    RaisePropertyChanged("IsReCalc");
                }
            }
        }

        private bool _IsCobjectTerr;
        private bool _IsOrg;
        private bool _IsFilterOwnCobject;
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _IsNotWasteFiltered;
        /// <summary>
        /// False until CreateNew or CopyData sets it, and GetData's load path sets it back to
        /// false. RefreshIsCobjectIsOrg returns early while it is true.
        /// </summary>
        private bool _IsNew = false;
        private DocumentCObjectModel _CurrentDocCobject;
        private EmissPollutantModel _CurrentEmissPollutant;
        private WastePollutantModel _CurrentDocWastePollutant;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _isCopyValue;
    }
}
