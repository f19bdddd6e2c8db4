/*
 * Builds and maintains a three-level report tree for a WPF tree view: organizations at the root,
 * one group node under each organization for every report kind it has, and the reports below each
 * group. GetDataForTree loads rows from the eight shared data sources, turns them into
 * TreeViewItemReportModel nodes, carries over the expanded state and selection of the previous
 * tree, and puts the new roots into ReportTreeView. The remaining methods work on that built tree
 * and on SelectedObject. They refresh the selected node's note and closed state, select a node by
 * type and Id, search notes for FindText, and remove the selected report. They expect
 * GetDataForTree to have run and, where they read SelectedObject, expect it to be set.
 */
using PelveRel.Model.Shared;
using PelveRel.Utils;
using PelveRel.ViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;

namespace PelveRel.Model.ReportTree
{
    public class ReportModel : TreeViewBaseModel
    {
        /// <summary>
        /// Icon paths are picked by position. Index 0 is used for organization roots, 3 for every
        /// group node and 2 for any closed report of any kind. Indexes 1 and 4 to 9 are used for
        /// open reports, in the same order as the data-source fields below. GetDataForTree and
        /// UpdateSelectedObjectNote both hard-code these indexes, so reordering the array changes
        /// the icons.
        /// </summary>
        public readonly string[] images = new[]
        {
            "pack://application:,,,/PelveRel;component/Images/org.png",
            "pack://application:,,,/PelveRel;component/Images/tech.png",
            "pack://application:,,,/PelveRel;component/Images/closeCalcpayment.png",
            "pack://application:,,,/PelveRel;component/Images/generic_folder.png",
            "pack://application:,,,/PelveRel;component/Images/2tp.png",
            "pack://application:,,,/PelveRel;component/Images/2tprecult.png",
            "pack://application:,,,/PelveRel;component/Images/msp.png",
            "pack://application:,,,/PelveRel;component/Images/goods.png",
            "pack://application:,,,/PelveRel;component/Images/goodsutil.png",
            "pack://application:,,,/PelveRel;component/Images/calcutil.png"
        };
        /// <summary>
        /// One instance per data source, reused for every call. GetDataTree fills Data for tree
        /// building. GetNoteTree(id) fills Note and, for report sources, IsClose.
        /// UpdateSelectedObjectNote reads those values right after the lookup, so they always
        /// describe the last Id looked up.
        /// </summary>
        public OrganizationShared organizations = new OrganizationShared();
        public RptTechWasteShared rptTechWastes = new RptTechWasteShared();
        public Rpt2TPShared rpt2TPs = new Rpt2TPShared();
        public Rpt2TPRecultShared rpt2TPRecults = new Rpt2TPRecultShared();
        public RptMSPShared rptMSPs = new RptMSPShared();
        public RptGoodsShared rptGoods = new RptGoodsShared();
        public RptGoodsUtilShared rptGoodsUtil = new RptGoodsUtilShared();
        public RptCalcUtilShared rptCalcUtil = new RptCalcUtilShared();

        private TreeViewItemReportModel _selectedObject;
        /// <summary>
        /// Change is raised only when a different node reference is assigned. When the same node's
        /// fields change, UpdateSelectedObjectNote and GetDataForTree rely on other means to update
        /// the view.
        /// </summary>
        public TreeViewItemReportModel SelectedObject
        {
            get { return _selectedObject; }
            set
            {
                if (_selectedObject != value)
                {
                    _selectedObject = value;
                    RaisePropertyChanged("SelectedObject");
                }
            }
        }

        [Cancel, StopNotify]
        public TypeInReportTree NewTypeInTree { get; set; }

        private string _findText;
        /// <summary>
        /// Search text for Find, matched as a case-insensitive substring of node notes.
        /// </summary>
        public string FindText
        {
            get { return _findText; }
            set
            {
                if (_findText != value)
                {
                    _findText = value;
                    RaisePropertyChanged("FindText");
                }
            }
        }

        private ObservableCollection<TreeViewItemReportModel> _reportTreeView;
        /// <summary>
        /// Holds only the organization roots; groups and reports live in each node's Contents list.
        /// It must already be non-null before the first GetDataForTree call, because that method
        /// reads Count before assigning a new collection.
        /// </summary>
        public ObservableCollection<TreeViewItemReportModel> ReportTreeView
        {
            get { return _reportTreeView; }
            set
            {
                if (_reportTreeView != value)
                {
                    _reportTreeView = value;
                    RaisePropertyChanged("ReportTreeView");
                }
            }
        }

        /*Помещает в примечание тип для ветки, например: Технические отчеты по отходам*/
        public override string SetNote()
        {
            // Group nodes get a fixed label equal to the Note that GetDataForTree gives that
            // group, and any other node returns its own Note. SelectedObject must not be null
            // here.
            switch (SelectedObject.TypeInTree)
            {
                case TypeInReportTree.RptTechWasteAll:
                    return "Технические отчеты по отходам";
                case TypeInReportTree.Rpt2TPAll:
                    return "2-ТП (отходы)";
                case TypeInReportTree.Rpt2TPRecultAll:
                    return "2-ТП (рекультивация)";
                case TypeInReportTree.RptMSPAll:
                    return "Отчетность МСП по отходам";
                case TypeInReportTree.RptGoodsAll:
                    return "Декларации о количестве товаров";
                case TypeInReportTree.RptGoodsUtilAll:
                    return "Отчеты о выполнении нормативов утилизации";
                case TypeInReportTree.RptCalcUtilAll:
                    return "Расчеты экологического сбора";
                default:
                    return SelectedObject.Note;
            }
        }

        /*Обновляет примечание в дереве в зависимости от выбранного элемента*/
        public override void UpdateSelectedObjectNote()
        {
            // Re-reads the note of the selected node from its data source by Id. For reports it
            // also syncs the closed flag and the icon. Group nodes fall through to the default
            // branch and are left unchanged.
            switch (SelectedObject.TypeInTree)
            {
                // Organizations have no closed state, so only the note is copied.
                case TypeInReportTree.Organization:
                    organizations.GetNoteTree(SelectedObject.Id);
                    SelectedObject.Note = organizations.Note;
                    break;
                case TypeInReportTree.RptTechWaste:
                    rptTechWastes.GetNoteTree(SelectedObject.Id);
                    // The icon is swapped only when the closed state changed. For example, an open
                    // technical report that becomes closed goes from images[1] to images[2], and
                    // it goes back to images[1] when reopened. The change event is raised by hand
                    // because SelectedObject still holds the same reference, so its setter would
                    // not fire.
                    if (SelectedObject.IsClose != rptTechWastes.IsClose)
                    {
                        SelectedObject.IsClose = rptTechWastes.IsClose;
                        SelectedObject.Image = SelectedObject.IsClose ? images[2] : images[1];
                        RaisePropertyChanged("SelectedObject");
                    }
                    // The note is copied after the closed check, whether or not the state changed.
                    SelectedObject.Note = rptTechWastes.Note;
                    break;
                case TypeInReportTree.Rpt2TP:
                    rpt2TPs.GetNoteTree(SelectedObject.Id);
                    if (SelectedObject.IsClose != rpt2TPs.IsClose)
                    {
                        SelectedObject.IsClose = rpt2TPs.IsClose;
                        SelectedObject.Image = SelectedObject.IsClose ? images[2] : images[4];
                        RaisePropertyChanged("SelectedObject");
                    }
                    SelectedObject.Note = rpt2TPs.Note;
                    break;
                case TypeInReportTree.Rpt2TPRecult:
                    rpt2TPRecults.GetNoteTree(SelectedObject.Id);
                    if (SelectedObject.IsClose != rpt2TPRecults.IsClose)
                    {
                        SelectedObject.IsClose = rpt2TPRecults.IsClose;
                        SelectedObject.Image = SelectedObject.IsClose ? images[2] : images[5];
                        RaisePropertyChanged("SelectedObject");
                    }
                    SelectedObject.Note = rpt2TPRecults.Note;
                    break;
                case TypeInReportTree.RptMSP:
                    rptMSPs.GetNoteTree(SelectedObject.Id);
                    if (SelectedObject.IsClose != rptMSPs.IsClose)
                    {
                        SelectedObject.IsClose = rptMSPs.IsClose;
                        SelectedObject.Image = SelectedObject.IsClose ? images[2] : images[6];
                        RaisePropertyChanged("SelectedObject");
                    }
                    SelectedObject.Note = rptMSPs.Note;
                    break;
                case TypeInReportTree.RptGoods:
                    rptGoods.GetNoteTree(SelectedObject.Id);
                    if (SelectedObject.IsClose != rptGoods.IsClose)
                    {
                        SelectedObject.IsClose = rptGoods.IsClose;
                        SelectedObject.Image = SelectedObject.IsClose ? images[2] : images[7];
                        RaisePropertyChanged("SelectedObject");
                    }
                    SelectedObject.Note = rptGoods.Note;
                    break;
                case TypeInReportTree.RptGoodsUtil:
                    rptGoodsUtil.GetNoteTree(SelectedObject.Id);
                    if (SelectedObject.IsClose != rptGoodsUtil.IsClose)
                    {
                        SelectedObject.IsClose = rptGoodsUtil.IsClose;
                        SelectedObject.Image = SelectedObject.IsClose ? images[2] : images[8];
                        RaisePropertyChanged("SelectedObject");
                    }
                    SelectedObject.Note = rptGoodsUtil.Note;
                    break;
                case TypeInReportTree.RptCalcUtil:
                    rptCalcUtil.GetNoteTree(SelectedObject.Id);
                    if (SelectedObject.IsClose != rptCalcUtil.IsClose)
                    {
                        SelectedObject.IsClose = rptCalcUtil.IsClose;
                        SelectedObject.Image = SelectedObject.IsClose ? images[2] : images[9];
                        RaisePropertyChanged("SelectedObject");
                    }
                    SelectedObject.Note = rptCalcUtil.Note;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Rebuilds the whole tree from fresh data. It loads every source, projects rows to nodes,
        /// groups reports under their organization, then replaces ReportTreeView while keeping
        /// expansion and selection from the previous tree where nodes match.
        /// </summary>
        public override void GetDataForTree()
        {
            organizations.GetDataTree();
            // Organization roots have ParentId null and RootOrg set to their own Id. This lets
            // FindNode compare RootOrg for roots too and lets SelectNode find a root from any
            // node's RootOrg.
            List<TreeViewItemReportModel> listOrganization = (from x in organizations.Data
                                                              select new TreeViewItemReportModel
                                                              {
                                                                  Id = x.Id,
                                                                  Note = x.Note,
                                                                  ParentId = null,
                                                                  TypeInTree = TypeInReportTree.Organization,
                                                                  RootOrg = x.Id,
                                                                  Image = images[0]
                                                              }).ToList();
            rptTechWastes.GetDataTree();
            // The report projections stay deferred IEnumerable queries, not lists. Each
            // per-organization filter in the loop below re-runs the projection and creates new
            // node objects, and only those kept by that organization's ToList end up in the tree.
            // Report nodes get RootOrg from the row's OrganizationId and leave ParentId unset.
            IEnumerable<TreeViewItemReportModel> listTech = from r in rptTechWastes.Data
                                                            select new TreeViewItemReportModel
                                                            {
                                                                Id = r.Id,
                                                                Note = r.Note,
                                                                TypeInTree = TypeInReportTree.RptTechWaste,
                                                                RootOrg = r.OrganizationId,
                                                                IsClose = r.RptClose,
                                                                Image = r.RptClose ? images[2] : images[1]
                                                            };
            rpt2TPs.GetDataTree();
            IEnumerable<TreeViewItemReportModel> list2TP = from r in rpt2TPs.Data
                                                           select new TreeViewItemReportModel
                                                           {
                                                               Id = r.Id,
                                                               Note = r.Note,
                                                               TypeInTree = TypeInReportTree.Rpt2TP,
                                                               RootOrg = r.OrganizationId,
                                                               IsClose = r.RptClose,
                                                               Image = r.RptClose ? images[2] : images[4]
                                                           };
            rpt2TPRecults.GetDataTree();
            IEnumerable<TreeViewItemReportModel> list2TPRecult = from r in rpt2TPRecults.Data
                                                                 select new TreeViewItemReportModel
                                                                 {
                                                                     Id = r.Id,
                                                                     Note = r.Note,
                                                                     TypeInTree = TypeInReportTree.Rpt2TPRecult,
                                                                     RootOrg = r.OrganizationId,
                                                                     IsClose = r.RptClose,
                                                                     Image = r.RptClose ? images[2] : images[5]
                                                                 };
            rptMSPs.GetDataTree();
            IEnumerable<TreeViewItemReportModel> listMSP = from r in rptMSPs.Data
                                                           select new TreeViewItemReportModel
                                                           {
                                                               Id = r.Id,
                                                               Note = r.Note,
                                                               TypeInTree = TypeInReportTree.RptMSP,
                                                               RootOrg = r.OrganizationId,
                                                               IsClose = r.RptClose,
                                                               Image = r.RptClose ? images[2] : images[6]
                                                           };
            rptGoods.GetDataTree();
            IEnumerable<TreeViewItemReportModel> listGoods = from r in rptGoods.Data
                                                             select new TreeViewItemReportModel
                                                             {
                                                                 Id = r.Id,
                                                                 Note = r.Note,
                                                                 TypeInTree = TypeInReportTree.RptGoods,
                                                                 RootOrg = r.OrganizationId,
                                                                 IsClose = r.RptClose,
                                                                 Image = r.RptClose ? images[2] : images[7]
                                                             };
            rptGoodsUtil.GetDataTree();
            IEnumerable<TreeViewItemReportModel> listGoodsUtil = from r in rptGoodsUtil.Data
                                                                 select new TreeViewItemReportModel
                                                                 {
                                                                     Id = r.Id,
                                                                     Note = r.Note,
                                                                     TypeInTree = TypeInReportTree.RptGoodsUtil,
                                                                     RootOrg = r.OrganizationId,
                                                                     IsClose = r.RptClose,
                                                                     Image = r.RptClose ? images[2] : images[8]
                                                                 };
            rptCalcUtil.GetDataTree();
            IEnumerable<TreeViewItemReportModel> listCalcUtil = from r in rptCalcUtil.Data
                                                                select new TreeViewItemReportModel
                                                                {
                                                                    Id = r.Id,
                                                                    Note = r.Note,
                                                                    TypeInTree = TypeInReportTree.RptCalcUtil,
                                                                    RootOrg = r.OrganizationId,
                                                                    IsClose = r.RptClose,
                                                                    Image = r.RptClose ? images[2] : images[9]
                                                                };
            // For each organization, group nodes are added in a fixed order and only when at least
            // one report of that kind belongs to it. Reports whose OrganizationId matches no
            // loaded organization are not placed anywhere. Group nodes get no Id, so later
            // matching uses their type and RootOrg.
            listOrganization.ForEach((org) =>
            {
                var content = new List<TreeViewItemReportModel>();

                var rptTechWasteList = (from r in listTech
                                        where r.RootOrg == org.Id
                                        select r).ToList();
                // The group label here must stay equal to the text SetNote returns for
                // RptTechWasteAll. The same pairing holds for each of the other six groups below.
                if (rptTechWasteList.Any()) content.Add(new TreeViewItemReportModel
                {
                    Note = "Технические отчеты по отходам",
                    ParentId = org.Id,
                    TypeInTree = TypeInReportTree.RptTechWasteAll,
                    Contents = rptTechWasteList,
                    RootOrg = org.Id,
                    Image = images[3]
                });

                var rpt2TPList = (from r in list2TP
                                  where r.RootOrg == org.Id
                                  select r).ToList();
                if (rpt2TPList.Any()) content.Add(new TreeViewItemReportModel
                {
                    Note = "2-ТП (отходы)",
                    ParentId = org.Id,
                    TypeInTree = TypeInReportTree.Rpt2TPAll,
                    Contents = rpt2TPList,
                    RootOrg = org.Id,
                    Image = images[3]
                });

                var rpt2TPRecultList = (from r in list2TPRecult
                                        where r.RootOrg == org.Id
                                        select r).ToList();
                if (rpt2TPRecultList.Any()) content.Add(new TreeViewItemReportModel
                {
                    Note = "2-ТП (рекультивация)",
                    ParentId = org.Id,
                    TypeInTree = TypeInReportTree.Rpt2TPRecultAll,
                    Contents = rpt2TPRecultList,
                    RootOrg = org.Id,
                    Image = images[3]
                });

                var rptMSPList = (from r in listMSP
                                  where r.RootOrg == org.Id
                                  select r).ToList();
                if (rptMSPList.Any()) content.Add(new TreeViewItemReportModel
                {
                    Note = "Отчетность МСП по отходам",
                    ParentId = org.Id,
                    TypeInTree = TypeInReportTree.RptMSPAll,
                    Contents = rptMSPList,
                    RootOrg = org.Id,
                    Image = images[3]
                });

                var rptGoodsList = (from r in listGoods
                                    where r.RootOrg == org.Id
                                    select r).ToList();
                if (rptGoodsList.Any()) content.Add(new TreeViewItemReportModel
                {
                    Note = "Декларации о количестве товаров",
                    ParentId = org.Id,
                    TypeInTree = TypeInReportTree.RptGoodsAll,
                    Contents = rptGoodsList,
                    RootOrg = org.Id,
                    Image = images[3]
                });

                var rptGoodsUtilList = (from r in listGoodsUtil
                                        where r.RootOrg == org.Id
                                        select r).ToList();
                if (rptGoodsUtilList.Any()) content.Add(new TreeViewItemReportModel
                {
                    Note = "Отчеты о выполнении нормативов утилизации",
                    ParentId = org.Id,
                    TypeInTree = TypeInReportTree.RptGoodsUtilAll,
                    Contents = rptGoodsUtilList,
                    RootOrg = org.Id,
                    Image = images[3]
                });

                var rptCalcUtilList = (from r in listCalcUtil
                                       where r.RootOrg == org.Id
                                       select r).ToList();
                if (rptCalcUtilList.Any()) content.Add(new TreeViewItemReportModel
                {
                    Note = "Расчеты экологического сбора",
                    ParentId = org.Id,
                    TypeInTree = TypeInReportTree.RptCalcUtilAll,
                    Contents = rptCalcUtilList,
                    RootOrg = org.Id,
                    Image = images[3]
                });

                // Every organization gets a list, possibly empty, so Find and DeleteSelected can
                // loop over t.Contents without a null check.
                org.Contents = content;
            });
            IgnoreSelect = true; //Если не прописать это, то при очистки дерева у него сбросится выделение и строка с деревом
            // The old roots are copied to a list before Clear, so SetExpanded can still read their
            // IsExpanded values. On the first load the collection is empty and this step is
            // skipped.
            if (ReportTreeView.Count > 0)
            {
                SetExpanded(listOrganization, ReportTreeView.ToList());
                ReportTreeView.Clear();
            }
            // A new collection is assigned rather than refilled. The setter raises ReportTreeView
            // change because the reference differs.
            ReportTreeView = new ObservableCollection<TreeViewItemReportModel>(listOrganization);
            IgnoreSelect = false;
            // The first organization is selected only when nothing is selected yet. After a
            // reload, the node in the new tree that matches the existing SelectedObject is selected.
            var reselected = SelectedObject == null ? null : FindNode(ReportTreeView, SelectedObject);
            // When a match is found, both the node's IsSelected flag and SelectedObject are moved
            // to the new node object. If the old selection no longer exists, SelectedObject keeps
            // pointing at the old node and nothing in the new tree is marked selected.
            if (reselected != null)
            {
                reselected.IsSelected = true;
                SelectedObject = reselected;
            }
            if (SelectedObject == null && ReportTreeView.Any()) ReportTreeView.First().IsSelected = true;
        }

        /// <summary>
        /// Copies IsExpanded from old nodes to new ones, level by level, matching on Id and
        /// TypeInTree within the same parent list. Group nodes have no Id, so they match by type,
        /// which is unique inside one organization's Contents. The method recurses only when both
        /// matched nodes have children. New nodes keep their default expansion.
        /// </summary>
        private void SetExpanded(IEnumerable<TreeViewItemReportModel> newList, IEnumerable<TreeViewItemReportModel> oldList)
        {
            foreach (var nList in newList)
            {
                var old = oldList.Where((l) => l.Id == nList.Id && l.TypeInTree == nList.TypeInTree).FirstOrDefault();
                if (old == null) continue;
                nList.IsExpanded = old.IsExpanded;
                if (old.Contents != null && old.Contents.Count != 0 && nList.Contents != null && nList.Contents.Any()) SetExpanded(nList.Contents, old.Contents);
            }
        }

        /// <summary>
        /// Depth-first search in tree order that returns the first node equal to target on Id,
        /// TypeInTree and RootOrg. RootOrg is part of the key so that group nodes, which have no
        /// Id, are told apart across organizations. It returns null when nothing matches.
        /// </summary>
        private TreeViewItemReportModel FindNode(IEnumerable<TreeViewItemReportModel> list, TreeViewItemReportModel target)
        {
            foreach (var n in list)
            {
                if (n.Id == target.Id && n.TypeInTree == target.TypeInTree && n.RootOrg == target.RootOrg) return n;
                if (n.Contents == null) continue;
                var found = FindNode(n.Contents, target);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>
        /// Selects a node by type and Id. For non-organization types, the search covers only the
        /// organization of the current selection, so SelectedObject must be set and belong to that
        /// organization.
        /// </summary>
        public void SelectNode(TypeInReportTree type, string id)
        {
            if (type == TypeInReportTree.Organization)
            {
                // First throws InvalidOperationException when no root has this Id.
                ReportTreeView.Where((o) => o.Id == id).First().IsSelected = true;
                return;
            }
            // The organization comes from the current selection, not from id. For reports and
            // groups that is RootOrg, and for a node without RootOrg it is its own Id. For
            // example, with a report of organization A selected,
            // SelectNode(TypeInReportTree.RptMSP, id) looks only under A. If A is not found, the
            // next line throws NullReferenceException.
            TreeViewItemReportModel organization = ReportTreeView.Where((o) => o.Id == (SelectedObject.RootOrg ?? SelectedObject.Id)).FirstOrDefault();
            TreeViewItemReportModel all = null, obj;
            // The organization is expanded even when the requested report is not found later.
            organization.IsExpanded = true;
            switch (type)
            {
                case TypeInReportTree.RptTechWaste:
                    all = organization.Contents.Where((o) => o.TypeInTree == TypeInReportTree.RptTechWasteAll).FirstOrDefault();
                    break;
                case TypeInReportTree.Rpt2TP:
                    all = organization.Contents.Where((o) => o.TypeInTree == TypeInReportTree.Rpt2TPAll).FirstOrDefault();
                    break;
                case TypeInReportTree.Rpt2TPRecult:
                    all = organization.Contents.Where((o) => o.TypeInTree == TypeInReportTree.Rpt2TPRecultAll).FirstOrDefault();
                    break;
                case TypeInReportTree.RptMSP:
                    all = organization.Contents.Where((o) => o.TypeInTree == TypeInReportTree.RptMSPAll).FirstOrDefault();
                    break;
                case TypeInReportTree.RptGoods:
                    all = organization.Contents.Where((o) => o.TypeInTree == TypeInReportTree.RptGoodsAll).FirstOrDefault();
                    break;
                case TypeInReportTree.RptGoodsUtil:
                    all = organization.Contents.Where((o) => o.TypeInTree == TypeInReportTree.RptGoodsUtilAll).FirstOrDefault();
                    break;
                case TypeInReportTree.RptCalcUtil:
                    all = organization.Contents.Where((o) => o.TypeInTree == TypeInReportTree.RptCalcUtilAll).FirstOrDefault();
                    break;
                default:
                    break;
            }
            // The report lookup runs only inside the matching group. If type has no group case
            // (the default branch), or the group or report is not present, nothing is selected.
            obj = all?.Contents.Where((o) => o.Id == id && o.TypeInTree == type).FirstOrDefault();
            if (obj == null) return;
            // Both the group and its organization are left expanded so the selected report is
            // visible.
            all.IsExpanded = true;
            obj.IsSelected = true;
        }

        /// <summary>
        /// Searches notes for FindText in two passes. First it checks organization notes; if one
        /// matches, it is selected without expanding anything. Otherwise it checks report notes
        /// organization by organization and group by group, and the first match is selected with
        /// its group and organization expanded. Group notes are never checked. An empty FindText
        /// matches the first organization, because IndexOf returns 0 for an empty string.
        /// </summary>
        public void Find()
        {
            var org = ReportTreeView.Where((t) => t.Note.IndexOf(FindText, StringComparison.OrdinalIgnoreCase) >= 0).FirstOrDefault();
            if (org == null)
            {
                foreach (var t in ReportTreeView)
                {
                    // Contents here is the report-group level, and c.Contents holds the reports
                    // themselves.
                    foreach (var c in t.Contents)
                    {
                        org = c.Contents.Where((o) => o.Note.IndexOf(FindText, StringComparison.OrdinalIgnoreCase) >= 0).FirstOrDefault();
                        if (org != null)
                        {
                            // The parent group and organization are expanded before selection so
                            // the found report is visible in the tree view.
                            c.IsExpanded = true;
                            t.IsExpanded = true;
                            org.IsSelected = true;
                            org.IsExpanded = true;
                            return;
                        }
                    }
                }
                return;
            }
            org.IsSelected = true;
        }

        /// <summary>
        /// Removes the selected report from the built tree without reloading data, and selects a
        /// neighboring node. IgnoreSelect stays true during the removal and is reset before
        /// returning from the branch that finds the report.
        /// </summary>
        public void DeleteSelected()
        {
            IgnoreSelect = true;
            foreach (var t in ReportTreeView)
            {
                foreach (var c in t.Contents)
                {
                    // A group is matched by report Id only, not by type. The first group in tree
                    // order that holds a report with this Id is the one changed.
                    if (c.Contents.Find((o) => o.Id == SelectedObject.Id) != null)
                    {
                        // If the report is the last one in its group, the whole group node is
                        // removed and the organization is selected. The loops are left right after
                        // this removal, so the enumerators are not advanced again after the list
                        // changes.
                        if (c.Contents.Count == 1)
                        {
                            t.Contents.Remove(c);
                            t.IsSelected = true;
                        }
                        else
                        {
                            // Otherwise the report is removed from the group and the first
                            // remaining report in it is selected.
                            c.Contents.Remove(SelectedObject);
                            // Contents are plain lists, which raise no change notifications. The
                            // next statement therefore refreshes the tree view's Items through the
                            // main window's DataContext so the removal shows on screen.
                            c.Contents.First().IsSelected = true;
                        }
                        ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerReportFrame.treeViewReport.Items.Refresh();
                        IgnoreSelect = false;
                        return;
                    }
                }
            }
        }
    }
}
