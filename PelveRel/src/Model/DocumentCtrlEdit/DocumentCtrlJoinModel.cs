/*
 * Loads and presents the control documents of one organization for one document type code, with
 * each document's type name and whether it is in force today. The constructor stores the type code
 * and organization and sets one of two visibility flags from the type code, and DocVisible is true
 * only when neither flag is set. ListDocuments loads on first read through DataDocument, which
 * queries the business layer and then looks up each row's type name in ListTypes, which is also
 * cached. Both lists are fetched once and kept for the model's lifetime.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;

namespace PelveRel.Model.DocumentCtrlEdit
{
    public class DocumentCtrlJoinModel : ModelBase
    {
        /// <summary>
        /// Only the type codes "20170" and "20084" set a flag; any other code leaves both false, so
        /// DocVisible is true.
        /// </summary>
        public DocumentCtrlJoinModel(string type, string organizationId)
        {
            this.type = type;
            this.organizationId = organizationId;

            IssuedVisible = false;
            RecVisible = false;
            switch (type)
            {
                case "20170":
                    IssuedVisible = true;
                    break;
                case "20084":
                    RecVisible = true;
                    break;
            }
        }

        [Cancel]
        [StopNotify]
        private string organizationId { get; set; }

        [Cancel]
        [StopNotify]
        private string type { get; set; }

        private IEnumerable<RowModelBase> _ListTypes;
        public IEnumerable<RowModelBase> ListTypes
        {
            get
            {
                // The null-coalescing assignment caches the type list on first read, so later
                // reads reuse it, including an empty result.
                return _ListTypes ?? (_ListTypes = TheBusinessLayer.GeneralLogic.GetDocumentCtrlType<RowModelBase>(t => t.Select(a => new RowModelBase { Id = a.Id, Name = a.Name })));
            }
        }

        public bool DocVisible
        {
            get
            {
                // For example, a model built with a type code other than the two handled in the
                // constructor has both flags false, so this returns true.
                return (!IssuedVisible && !RecVisible);
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _IssuedVisible;

        public bool IssuedVisible
        {
            get
            {
                return _IssuedVisible;
            }
            set
            {
                if (_IssuedVisible != value)
                {
                    _IssuedVisible = value;
                    RaisePropertyChanged("IssuedVisible");
                }
            }
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private bool _RecVisible;

        public bool RecVisible
        {
            get
            {
                return _RecVisible;
            }
            set
            {
                if (_RecVisible != value)
                {
                    _RecVisible = value;
                    RaisePropertyChanged("RecVisible");
                }
            }
        }

        private List<DocumentCtrlSharedRowModel> _ListDocuments { get; set; }

        public IEnumerable<DocumentCtrlSharedRowModel> ListDocuments
        {
            get
            {
                // Null means not loaded yet; once loaded, the list is reused even when empty.
                if (_ListDocuments == null)
                    DataDocument();

                return _ListDocuments;
            }
        }

        private void DataDocument()
        {
            _ListDocuments =
                TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrgIdByType<DocumentCtrlSharedRowModel>(organizationId, type,
                    t => t.Select(a => new DocumentCtrlSharedRowModel
                    {
                        Id = a.Id,
                        Type = a.IcType,
                        Number = a.Number,
                        Date = a.Date,
                        BeginDate = a.BeginDate,
                        EndDate = a.EndDate,
                        StopDate = a.StopDate,
                        ExtBDate = a.ExtBDate,
                        ExtEDate = a.ExtEDate,
                        IssuedName = a.IssuedName,
                        RecOrg = a.RecOrg.Sname
                    }));

            _ListDocuments.ForEach(doc =>
            {
                // Every document's Type must match an Id in ListTypes, because First throws
                // InvalidOperationException when nothing matches.
                doc.TypeName = ListTypes.Where(t => t.Id == doc.Type).First().Name;

                // These four type codes are checked against their begin, end, extension and stop
                // dates; every other code is checked by document id and stop date.
                if (doc.Type.Equals("20074") || doc.Type.Equals("20107") ||
                    doc.Type.Equals("20170") || doc.Type.Equals("20084"))
                {
                    // Today's date is read only at load time, so IsWrk is not recomputed if the
                    // cached list outlives the day.
                    doc.IsWrk = TheBusinessLayer.DocumentCtrlLogic.IsWrk(doc.BeginDate, doc.EndDate, doc.ExtBDate, doc.ExtEDate, doc.StopDate, DateTime.Now.Date);
                }
                else
                {
                    doc.IsWrk = TheBusinessLayer.DocumentCtrlLogic.IsWrkDocCobject(doc.Id, doc.StopDate, DateTime.Now.Date);
                }
            });
        }

        #region IEditableObject Members

        /// <summary>
        /// Editing keeps no snapshot: BeginEdit, CancelEdit and EndEdit are all empty.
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

        #endregion
    }
}
