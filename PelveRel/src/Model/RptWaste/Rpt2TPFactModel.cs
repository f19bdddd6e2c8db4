/*
 * Holds one row of a waste report as an editable model that raises change notifications, keeps
 * derived totals current and validates itself. Most quantities come in pairs: an underscore-named
 * property that only stores and notifies, and a plain-named property that stores through it and
 * then recomputes Transf, Razm and/or AccumWaste through Rpt2TPFactLogic. Every notification
 * passes through the RaisePropertyChanged override, which sets IsChanged unless the property
 * carries CancelAttribute. Setting OrgPolId loads the waste's code, name and class, either from
 * the saved report row or from the organisation's waste entry, so RptClose, Id and FKKOType must
 * be set before it. IsValid checks for a chosen waste and a non-negative AccumWaste and, when
 * Is2017 is set, several balance rules between the quantities.
 */
using System.Linq;
using CaltaVia;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;
using CaltaVia.ApplicationFacade;

namespace PelveRel.Model.RptWaste
{
    public class Rpt2TPFactModel : ModelBase, IRpt2TPFactData
    {
        /// <summary>
        /// DebuggerBrowsable Never hides each backing field from debugger variable windows, so
        /// values are seen only through the properties; several fields back properties with quite
        /// different names, as noted below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Rpt2TPWasteId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _NoneFKKOName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _Code;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _WSType;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _WSTypeName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte _FKKOType;
        /// <summary>
        /// Backs _BpAccumWaste and, through it, BpAccumWaste.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _WBAccum;
        /// <summary>
        /// Backs _Forming and, through it, Forming.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _Form;
        /// <summary>
        /// Backs _Arrival and, through it, Arrival.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _Incom;
        /// <summary>
        /// Backs ImpArrival.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _ImportIN;
        /// <summary>
        /// Backs _ISPOTX and, through it, ISPOTX.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _UsePr;
        /// <summary>
        /// Backs _SOTX and, through it, SOTX.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _ORCont;
        /// <summary>
        /// Backs Transf, the computed transfer total; not to be confused with _Transf below.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _TTransf;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _TransfUsePr;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _TransfORCont;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _TransfRem;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _TransfUtil;
        /// <summary>
        /// Backs _TrProc and, through it, TrProc, not Transf.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _Transf;
        /// <summary>
        /// Backs Razm, the computed value from CalcRazm.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _UtLeft;
        /// <summary>
        /// Backs _RazmStor and, through it, RazmStor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _DispLeft;
        /// <summary>
        /// Backs _RazmDisp and, through it, RazmDisp.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _Left;
        /// <summary>
        /// Backs AccumWaste, the value computed by CalcAccumWaste.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _WBCount;
        /// <summary>
        /// Backs Proc.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _WBProc;
        /// <summary>
        /// Backs ISPOTXRecicl.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _UtilReapply;
        /// <summary>
        /// Backs ISPOTXProc.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _WBUtil;
        /// <summary>
        /// Backs SOTXProc.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? _WBREUTLS;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _RptClose;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _Is2017;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string _OrgPollutantId;

        /// <summary>
        /// Besides identifying the row, Id is the key OrgPolId uses to fetch the saved report row
        /// when RptClose is true.
        /// </summary>
        public string Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }

        public string Rpt2TPWasteId
        {
            get
            {
                return _Rpt2TPWasteId;
            }

            set
            {
                if (_Rpt2TPWasteId != value)
                {
                    _Rpt2TPWasteId = value;
                    RaisePropertyChanged("Rpt2TPWasteId");
                }
            }
        }

        public string NoneFKKOName
        {
            get
            {
                return _NoneFKKOName;
            }

            set
            {
                if (_NoneFKKOName != value)
                {
                    _NoneFKKOName = value;
                    RaisePropertyChanged("NoneFKKOName");
                }
            }
        }

        public string Code
        {
            get
            {
                return _Code;
            }

            set
            {
                if (_Code != value)
                {
                    _Code = value;
                    RaisePropertyChanged("Code");
                }
            }
        }

        /// <summary>
        /// Class code that OrgPolId copies from the loaded row and then matches to find WSTypeName.
        /// </summary>
        public byte WSType
        {
            get
            {
                return _WSType;
            }

            set
            {
                if (_WSType != value)
                {
                    _WSType = value;
                    RaisePropertyChanged("WSType");
                }
            }
        }

        public string WSTypeName
        {
            get
            {
                return _WSTypeName;
            }

            set
            {
                if (_WSTypeName != value)
                {
                    _WSTypeName = value;
                    RaisePropertyChanged("WSTypeName");
                }
            }
        }

        /// <summary>
        /// Read inside the OrgPolId lookup: 0 selects the current classifier code with
        /// NoneFKKOName, any other value the 2002 code with FKKO2002Name, so it must be set before
        /// OrgPolId.
        /// </summary>
        public byte FKKOType
        {
            get
            {
                return _FKKOType;
            }

            set
            {
                if (_FKKOType != value)
                {
                    _FKKOType = value;
                    RaisePropertyChanged("FKKOType");
                }
            }
        }

        /// <summary>
        /// Store-only half of the BpAccumWaste pair: it notifies under its own underscore name and
        /// triggers no recalculation, which is why the copy constructor assigns through it.
        /// </summary>
        public decimal? _BpAccumWaste
        {
            get
            {
                return _WBAccum;
            }
            set
            {
                if (_WBAccum != value)
                {
                    _WBAccum = value;
                    RaisePropertyChanged("_BpAccumWaste");
                }
            }
        }

        /// <summary>
        /// Setting it stores through _BpAccumWaste, so two notifications fire, first
        /// "_BpAccumWaste" and then "BpAccumWaste", with AccumWaste recomputed between them.
        /// </summary>
        public decimal? BpAccumWaste
        {
            get
            {
                return _BpAccumWaste;
            }
            set
            {
                if (BpAccumWaste != value)
                {
                    decimal? v = value;
                    decimal? cur = _BpAccumWaste;

                    if (v == cur)
                    {
                        return;
                    }

                    _BpAccumWaste = value;
                    // CalcAccumWaste runs after the store so that the model passed to
                    // Rpt2TPFactLogic already holds the new value.
                    CalcAccumWaste();
                    RaisePropertyChanged("BpAccumWaste");
                }
            }
        }

        /// <summary>
        /// Store-only half of the Forming pair; no recalculation.
        /// </summary>
        public decimal? _Forming

        {
            get
            {
                return _Form;
            }
            set
            {
                if (_Form != value)
                {
                    _Form = value;
                    RaisePropertyChanged("_Forming");
                }
            }
        }

        /// <summary>
        /// Like BpAccumWaste, a change here recomputes AccumWaste.
        /// </summary>
        public decimal? Forming
        {
            get
            {
                return _Forming;
            }
            set
            {
                if (Forming != value)
                {
                    decimal? v = value;
                    decimal? cur = _Forming;

                    if (v == cur)
                    {
                        return;
                    }

                    _Forming = value;
                    CalcAccumWaste();
                    RaisePropertyChanged("Forming");
                }
            }
        }
        /// <summary>
        /// Store-only half of the Arrival pair; no recalculation.
        /// </summary>
        public decimal? _Arrival
        {
            get
            {
                return _Incom;
            }
            set
            {
                if (_Incom != value)
                {
                    _Incom = value;
                    RaisePropertyChanged("_Arrival");
                }
            }
        }

        /// <summary>
        /// A change recomputes AccumWaste; under Is2017, IsValid also requires it to be at least
        /// ImpArrival.
        /// </summary>
        public decimal? Arrival
        {
            get
            {
                return _Arrival;
            }
            set
            {
                if (Arrival != value)
                {
                    decimal? v = value;
                    decimal? cur = _Arrival;

                    if (v == cur)
                    {
                        return;
                    }

                    _Arrival = value;
                    CalcAccumWaste();
                    RaisePropertyChanged("Arrival");
                }
            }
        }

        /// <summary>
        /// Unlike its neighbours it has a single property and triggers no recalculation; it is read
        /// only by the Is2017 check against Arrival.
        /// </summary>
        public decimal? ImpArrival
        {
            get
            {
                return _ImportIN;
            }
            set
            {
                if (_ImportIN != value)
                {
                    _ImportIN = value;
                    RaisePropertyChanged("ImpArrival");
                }
            }
        }

        public decimal? _ISPOTX
        {
            get
            {
                return _UsePr;
            }
            set
            {
                if (_UsePr != value)
                {
                    _UsePr = value;
                    RaisePropertyChanged("_ISPOTX");
                }
            }
        }

        /// <summary>
        /// Besides direct assignment, CalcISPOTX writes it from ISPOTXRecicl and ISPOTXProc, and
        /// that path also recomputes AccumWaste through this setter.
        /// </summary>
        public decimal? ISPOTX
        {
            get
            {
                return _ISPOTX;
            }
            set
            {
                if (ISPOTX != value)
                {
                    decimal? v = value;
                    decimal? cur = _ISPOTX;

                    if (v == cur)
                    {
                        return;
                    }
                    _ISPOTX = value;
                    CalcAccumWaste();
                    RaisePropertyChanged("ISPOTX");
                }
            }
        }

        public decimal? _SOTX
        {
            get
            {
                return _ORCont;
            }
            set
            {
                if (_ORCont != value)
                {
                    _ORCont = value;
                    RaisePropertyChanged("_SOTX");
                }
            }
        }

        /// <summary>
        /// Besides direct assignment, CalcSOTX writes it from SOTXProc, recomputing AccumWaste
        /// through this setter.
        /// </summary>
        public decimal? SOTX
        {
            get
            {
                return _SOTX;
            }
            set
            {
                if (SOTX != value)
                {
                    decimal? v = value;
                    decimal? cur = _SOTX;

                    if (v == cur)
                    {
                        return;
                    }
                    _SOTX = value;
                    CalcAccumWaste();
                    RaisePropertyChanged("SOTX");
                }
            }
        }

        /// <summary>
        /// Holds the result of CalcTransf; assigning it directly recomputes nothing, and the next
        /// change to any Tr* input overwrites it.
        /// </summary>
        public decimal? Transf
        {
            get
            {
                return _TTransf;
            }
            set
            {
                if (_TTransf != value)
                {
                    _TTransf = value;
                    RaisePropertyChanged("Transf");
                }
            }
        }

        public decimal? _TrISPOTX
        {
            get
            {
                return _TransfUsePr;
            }
            set
            {
                if (_TransfUsePr != value)
                {
                    _TransfUsePr = value;
                    RaisePropertyChanged("_TrISPOTX");
                }
            }
        }

        public decimal? TrISPOTX
        {
            get
            {
                return _TrISPOTX;
            }
            set
            {
                if (TrISPOTX != value)
                {
                    decimal? v = value;
                    decimal? cur = _TrISPOTX;

                    if (v == cur)
                    {
                        return;
                    }
                    _TrISPOTX = value;
                    // Each Tr* setter refreshes Transf before AccumWaste, so CalcAccumWaste, which
                    // receives this whole model, sees the new transfer total if it uses it.
                    CalcTransf();
                    CalcAccumWaste();
                    RaisePropertyChanged("TrISPOTX");
                }
            }
        }

        public decimal? _TrSOTX
        {
            get
            {
                return _TransfORCont;
            }
            set
            {
                if (_TransfORCont != value)
                {
                    _TransfORCont = value;
                    RaisePropertyChanged("_TrSOTX");
                }
            }
        }

        public decimal? TrSOTX
        {
            get
            {
                return _TrSOTX;
            }
            set
            {
                if (TrSOTX != value)
                {
                    decimal? v = value;
                    decimal? cur = _TrSOTX;

                    if (v == cur)
                    {
                        return;
                    }
                    // Same order as TrISPOTX: Transf first, then AccumWaste.
                    _TrSOTX = value;
                    CalcTransf();
                    CalcAccumWaste();
                    RaisePropertyChanged("TrSOTX");
                }
            }
        }
        public decimal? _TrStor
        {
            get
            {
                return _TransfRem;
            }
            set
            {
                if (_TransfRem != value)
                {
                    _TransfRem = value;
                    RaisePropertyChanged("_TrStor");
                }
            }
        }

        public decimal? TrStor
        {
            get
            {
                return _TrStor;
            }
            set
            {
                if (TrStor != value)
                {
                    decimal? v = value;
                    decimal? cur = _TrStor;

                    if (v == cur)
                    {
                        return;
                    }
                    // Same order as TrISPOTX: Transf first, then AccumWaste.
                    _TrStor = value;
                    CalcTransf();
                    CalcAccumWaste();
                    RaisePropertyChanged("TrStor");
                }
            }
        }

        public decimal? _TrDisp
        {
            get
            {
                return _TransfUtil;
            }
            set
            {
                if (_TransfUtil != value)
                {
                    _TransfUtil = value;
                    RaisePropertyChanged("_TrDisp");
                }
            }
        }

        public decimal? TrDisp
        {
            get
            {
                return _TrDisp;
            }
            set
            {
                if (TrDisp != value)
                {
                    decimal? v = value;
                    decimal? cur = _TrDisp;

                    if (v == cur)
                    {
                        return;
                    }
                    // Same order as TrISPOTX: Transf first, then AccumWaste.
                    _TrDisp = value;
                    CalcTransf();
                    CalcAccumWaste();
                    RaisePropertyChanged("TrDisp");
                }
            }
        }

        /// <summary>
        /// Store-only half of the TrProc pair, kept in field _Transf, which is separate from the
        /// _TTransf field behind Transf.
        /// </summary>
        public decimal? _TrProc
        {
            get
            {
                return _Transf;
            }
            set
            {
                if (_Transf != value)
                {
                    _Transf = value;
                    RaisePropertyChanged("_TrProc");
                }
            }
        }

        public decimal? TrProc
        {
            get
            {
                return _TrProc;
            }
            set
            {
                if (TrProc != value)
                {
                    decimal? v = value;
                    decimal? cur = _TrProc;

                    if (v == cur)
                    {
                        return;
                    }
                    // Same order as TrISPOTX: Transf first, then AccumWaste.
                    _TrProc = value;
                    CalcTransf();
                    CalcAccumWaste();
                    RaisePropertyChanged("TrProc");
                }
            }
        }

        /// <summary>
        /// Result of CalcRazm from _RazmStor and _RazmDisp; assigning it recomputes nothing.
        /// </summary>
        public decimal? Razm
        {
            get
            {
                return _UtLeft;
            }
            set
            {
                if (_UtLeft != value)
                {
                    _UtLeft = value;
                    RaisePropertyChanged("Razm");
                }
            }
        }

        public decimal? _RazmStor
        {
            get
            {
                return _DispLeft;
            }
            set
            {
                if (_DispLeft != value)
                {
                    _DispLeft = value;
                    RaisePropertyChanged("_RazmStor");
                }
            }
        }

        public decimal? RazmStor
        {
            get
            {
                return _RazmStor;
            }
            set
            {
                if (RazmStor != value)
                {
                    decimal? v = value;
                    decimal? cur = _RazmStor;

                    if (v == cur)
                    {
                        return;
                    }
                    _RazmStor = value;
                    // Only Razm is refreshed on this path; AccumWaste is not recomputed here,
                    // unlike in the RazmDisp setter.
                    CalcRazm();
                    RaisePropertyChanged("RazmStor");
                }
            }
        }

        public decimal? _RazmDisp
        {
            get
            {
                return _Left;
            }
            set
            {
                if (_Left != value)
                {
                    _Left = value;
                    RaisePropertyChanged("_RazmDisp");
                }
            }
        }

        public decimal? RazmDisp
        {
            get
            {
                return _RazmDisp;
            }
            set
            {
                if (RazmDisp != value)
                {
                    decimal? v = value;
                    decimal? cur = _RazmDisp;

                    if (v == cur)
                    {
                        return;
                    }
                    // Razm is refreshed first, then AccumWaste.
                    _RazmDisp = value;
                    CalcRazm();
                    CalcAccumWaste();
                    RaisePropertyChanged("RazmDisp");
                }
            }
        }
        /// <summary>
        /// Normally written by CalcAccumWaste; IsValid rejects a negative value, while null passes
        /// because the lifted comparison null &lt; 0 is false.
        /// </summary>
        public decimal? AccumWaste
        {
            get
            {
                return _WBCount;
            }
            set
            {
                if (_WBCount != value)
                {
                    _WBCount = value;
                    RaisePropertyChanged("AccumWaste");
                }
            }
        }

        public decimal? Proc
        {
            get
            {
                return _WBProc;
            }
            set
            {
                if (_WBProc != value)
                {
                    _WBProc = value;
                    RaisePropertyChanged("Proc");
                }
            }
        }

        /// <summary>
        /// Changing ISPOTXRecicl or ISPOTXProc does not recompute ISPOTX by itself; CalcISPOTX has
        /// to be called afterwards.
        /// </summary>
        public decimal? ISPOTXRecicl
        {
            get
            {
                return _UtilReapply;
            }
            set
            {
                if (_UtilReapply != value)
                {
                    _UtilReapply = value;
                    RaisePropertyChanged("ISPOTXRecicl");
                }
            }
        }

        public decimal? ISPOTXProc
        {
            get
            {
                return _WBUtil;
            }
            set
            {
                if (_WBUtil != value)
                {
                    _WBUtil = value;
                    RaisePropertyChanged("ISPOTXProc");
                }
            }
        }

        /// <summary>
        /// Changing it does not update SOTX by itself; CalcSOTX has to be called afterwards.
        /// </summary>
        public decimal? SOTXProc
        {
            get
            {
                return _WBREUTLS;
            }
            set
            {
                if (_WBREUTLS != value)
                {
                    _WBREUTLS = value;
                    RaisePropertyChanged("SOTXProc");
                }
            }
        }

        /// <summary>
        /// Chooses the source OrgPolId reads from: the saved report row keyed by Id when true, the
        /// organisation's waste entry keyed by OrgPollutantId when false.
        /// </summary>
        public bool RptClose
        {
            get
            {
                return _RptClose;
            }

            set
            {
                if (_RptClose != value)
                {
                    _RptClose = value;
                    RaisePropertyChanged("RptClose");
                }
            }
        }

        /// <summary>
        /// Turns on the balance checks in IsValid.
        /// </summary>
        public bool Is2017
        {
            get
            {
                return _Is2017;
            }

            set
            {
                if (_Is2017 != value)
                {
                    _Is2017 = value;
                    RaisePropertyChanged("Is2017");
                }
            }
        }

        /// <summary>
        /// Set to true by RaisePropertyChanged on the first notification from a property without
        /// CancelAttribute and cleared by the copy constructor; being an auto-property, it raises
        /// no notification itself.
        /// </summary>
        [StopNotify]
        [Cancel]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Nulls become empty text in the concatenation, so Code "A", a null NoneFKKOName and
        /// WSTypeName "B" give "A -  - B".
        /// </summary>
        public string Note
        {
            get
            {
                return Code + " - " + NoneFKKOName + " - " + WSTypeName;
            }
        }

        /// <summary>
        /// Assigning it directly only stores and notifies; OrgPolId is the path that also loads the
        /// waste's description.
        /// </summary>
        public string OrgPollutantId
        {
            get
            {
                return _OrgPollutantId;
            }

            set
            {
                if (_OrgPollutantId != value)
                {
                    _OrgPollutantId = value;
                    RaisePropertyChanged("OrgPollutantId");
                }
            }
        }

        /// <summary>
        /// Carries CancelAttribute, yet assigning a new value still marks the model changed,
        /// because it writes OrgPollutantId and the description properties, which lack that
        /// attribute.
        /// </summary>
        [StopNotify]
        [Cancel]
        public string OrgPolId
        {
            get
            {
                return OrgPollutantId;
            }
            set
            {
                if (value == OrgPollutantId)
                {
                    return;
                }

                // The id is stored before the lookup, so it keeps the new value even if the lookup
                // below throws.
                OrgPollutantId = value;

                // Clearing the id leaves Code, NoneFKKOName, WSType and WSTypeName as they were.
                if (OrgPollutantId == null)
                {
                    return;
                }

                // With RptClose the row is fetched by Id, not OrgPollutantId, and its stored code,
                // name and class are used as they are; otherwise FKKOType picks the classifier
                // columns, the code is null when the matching waste reference is null, and for
                // non-zero FKKOType a null FKKO2002Name falls back to NoneFKKOName.
                var orgPol = RptClose ? ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.GetRpt2TPFact<OrgWastePollutantRowModel>(Id,
                    w => new OrgWastePollutantRowModel()
                    {
                        OrgPolId = w.Id,
                        PolCode = w.Code,
                        PolName = w.NoneFKKOName,
                        Class = w.WSType,

                    }) : ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrgWastePol<OrgWastePollutantRowModel>(OrgPollutantId,
                    w => new OrgWastePollutantRowModel()
                    {
                        OrgPolId = w.Id,
                        PolCode = FKKOType == (byte)0 ? w.WasteId == null ? null : w.Waste.Code : w.WasteId2002 == null ? null : w.Waste2002.Code,
                        PolName = FKKOType == (byte)0 ? w.NoneFKKOName : w.FKKO2002Name ?? w.NoneFKKOName,
                        Class = w.WSType
                    });

                NoneFKKOName = orgPol.PolName;
                Code = orgPol.PolCode;
                // Class.Value needs a class on the loaded row; a row without one fails here.
                WSType = orgPol.Class.Value;
                // WSType must already be set because the lookup matches on it; the result of Find
                // is read without a null check, so the class code has to exist among the
                // WasteClass entries.
                WSTypeName = EntypesModel.GetData((byte)Entype.WasteClass).Find(t => t.Code == WSType).Name;
                Raise();
            }
        }

        public Rpt2TPFactModel()
        {
        }

        /// <summary>
        /// Copies every stored value through store-only properties so none of the Calc methods
        /// runs, and assigns OrgPollutantId rather than OrgPolId so no data lookup happens.
        /// </summary>
        public Rpt2TPFactModel(Rpt2TPFactModel f)
        {
            Id = f.Id;
            RptClose = f.RptClose;
            FKKOType = f.FKKOType;
            OrgPollutantId = f.OrgPollutantId;
            NoneFKKOName = f.NoneFKKOName;
            Code = f.Code;
            WSType = f.WSType;
            WSTypeName = f.WSTypeName;
            _BpAccumWaste = f._BpAccumWaste;
            _Forming = f._Forming;
            _Arrival = f._Arrival;
            ImpArrival = f.ImpArrival;
            _ISPOTX = f._ISPOTX;
            _SOTX = f._SOTX;
            Transf = f.Transf;
            _TrISPOTX = f._TrISPOTX;
            _TrSOTX = f._TrSOTX;
            _TrStor = f._TrStor;
            _TrDisp = f._TrDisp;
            _TrProc = f._TrProc;
            Razm = f.Razm;
            _RazmStor = f._RazmStor;
            _RazmDisp = f._RazmDisp;
            AccumWaste = f.AccumWaste;
            Proc = f.Proc;
            ISPOTXRecicl = f.ISPOTXRecicl;
            ISPOTXProc = f.ISPOTXProc;
            SOTXProc = f.SOTXProc;
            Is2017 = f.Is2017;
            Rpt2TPWasteId = f.Rpt2TPWasteId;
            // Must stay last: each assignment above may have set IsChanged through
            // RaisePropertyChanged.
            IsChanged = false;
        }

        public void CalcISPOTX()
        {
            // Goes through the ISPOTX setter, so AccumWaste is also recomputed when the result
            // differs from the current value.
            ISPOTX = ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.CalcISPOTX(ISPOTXRecicl, ISPOTXProc);
        }

        public void CalcSOTX()
        {
            // A null SOTXProc gives 0: SOTXProc 5 makes SOTX 5, SOTXProc null makes SOTX 0;
            // through the SOTX setter this also recomputes AccumWaste when the value changes.
            SOTX = SOTXProc ?? 0;
        }

        public void CalcTransf()
        {
            // Reads the five Tr* quantities through their plain getters; writing Transf triggers
            // no further recalculation.
            Transf = ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.CalcTransf(TrProc, TrISPOTX, TrSOTX, TrStor, TrDisp);
        }

        public void CalcRazm()
        {
            // The underscore properties return the same stored values as RazmStor and RazmDisp.
            Razm = ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.CalcRazm(_RazmStor, _RazmDisp);
        }

        private void CalcAccumWaste()
        {
            // Hands the whole model to the logic layer, so every quantity must already be stored
            // when this runs; writing AccumWaste triggers no further recalculation.
            AccumWaste = ApplicationFacade.TheBusinessLayer.Rpt2TPFactLogic.CalcAccumWaste(this);
        }

        /// <summary>
        /// Every setter in this class ends here. Type.GetProperty looks the name up on the runtime
        /// type, so each name passed must match a public property exactly, or it returns null and
        /// the attribute read throws; the underscore names work because those properties are
        /// public. Once IsChanged is true, the reflection step is skipped.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            if (!IsChanged && !GetType().GetProperty(fieldName).GetCustomAttributes(typeof(CancelAttribute), true).Any())
            {
                IsChanged = true;
            }

            // The base notification fires whether or not the property is marked with
            // CancelAttribute.
            base.RaisePropertyChanged(fieldName);
        }

        /// <summary>
        /// Runs every check without stopping at the first failure, so all broken rules are written
        /// into info in one pass; the result is false if any check failed.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool isValid = true;

            // A null propertyName becomes the empty string, which appears in every key array
            // passed to ErrorInfoBuilder.IsNeedToWriteInfo below.
            if (propertyName == null)
            {
                propertyName = string.Empty;
            }

            // A waste must be chosen; this is checked whatever Is2017 holds.
            if (OrgPollutantId == null)
            {
                isValid = false;

                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OrgPollutantId" }, propertyName))
                {
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Наименование отхода - обязательное поле." }, null);
                }
            }

            if (AccumWaste < 0)
            {
                isValid = false;

                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "AccumWaste" }, propertyName))
                {
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Наличие на предприятии на конец отчетного года не может быть отрицательным." }, null);
                }
            }

            // The rules below apply only when Is2017 is set, and each one treats a null quantity
            // as 0.
            if (Is2017)
            {
                // Example: Arrival 3 with ImpArrival 5 fails; both null compare 0 with 0 and pass.
                if ((Arrival ?? 0) < (ImpArrival ?? 0))
                {
                    isValid = false;

                    if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, string.Empty }, propertyName))
                    {
                        ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "\'Поступление отходов из других организаций\' не может быть меньше " +
                            "\'Поступление отходов из других организаций, в т.ч. по импорту\'." }, null);
                    }
                }

                // Opening stock plus inflows must cover outflows, counting the portions already
                // processed only once. Example: BpAccumWaste 10, Forming 5, Arrival null give 15;
                // Proc 8, ISPOTX 6, ISPOTXProc 2, SOTX 4, SOTXProc 1 give 8 + 6 - 2 + 4 - 1 = 15,
                // which passes, while Proc 9 gives 16 and fails.
                if ((BpAccumWaste ?? 0) + (Forming ?? 0) + (Arrival ?? 0) <
                      (Proc ?? 0) + (ISPOTX ?? 0) - (ISPOTXProc ?? 0) + (SOTX ?? 0) - (SOTXProc ?? 0))
                {
                    isValid = false;

                    if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, string.Empty }, propertyName))
                    {
                        ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "\'Наличие отходов на начало отчетного года\' + \'Образовано отходов\' + \'Поступление отходов из других организаций\' " +
                            "не может быть меньше \'Обработано отходов\' + \'Утилизировано отходов всего\' - \'Утилизировано отходов, предварительно прошедших обработку\' + " +
                            "\'Обезврежено отходов, всего\' - \'Обезврежено отходов, предварительно прошедших обработку\'." }, null);
                    }
                }

                // Example: Proc 4 with ISPOTXProc 2 and SOTXProc 3 gives 4 < 5 and fails.
                if ((Proc ?? 0) < (ISPOTXProc ?? 0) + (SOTXProc ?? 0))
                {
                    isValid = false;

                    if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, string.Empty }, propertyName))
                    {
                        ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "\'Обработано отходов\' не может быть меньше " +
                            "\'Утилизировано отходов, предварительно прошедших обработку\' + \'Обезврежено отходов, предварительно прошедших обработку\'." }, null);
                    }
                }

                // ISPOTX must be at least its ISPOTXRecicl part; ISPOTX 2 with ISPOTXRecicl 3
                // fails.
                if ((ISPOTX ?? 0) < (ISPOTXRecicl ?? 0))
                {
                    isValid = false;

                    if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, string.Empty }, propertyName))
                    {
                        ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "\'Утилизировано отходов всего\' не может быть меньше " +
                            "\'Утилизировано отходов для повторного применения\'." }, null);
                    }
                }

                // ISPOTX must also be at least its ISPOTXProc part, checked separately from
                // ISPOTXRecicl, so the two parts are not summed.
                if ((ISPOTX ?? 0) < (ISPOTXProc ?? 0))
                {
                    isValid = false;

                    if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, string.Empty }, propertyName))
                    {
                        ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "\'Утилизировано отходов всего\' не может быть меньше " +
                            "\'Утилизировано отходов, предварительно прошедших обработку\'." }, null);
                    }
                }

                // SOTX must be at least SOTXProc; CalcSOTX makes them equal, so this can fail only
                // after a direct assignment to SOTX or a change to SOTXProc without calling
                // CalcSOTX.
                if ((SOTX ?? 0) < (SOTXProc ?? 0))
                {
                    isValid = false;

                    if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, string.Empty }, propertyName))
                    {
                        ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "\'Обезврежено отходов, всего\' не может быть меньше " +
                            "\'Обезврежено отходов, предварительно прошедших обработку\'." }, null);
                    }
                }
            }

            return isValid;
        }
    }
}
