/*
 * Builds and maintains a registry tree for the view: each organization node holds three fixed
 * group branches (objects, Poo and Pon, control documents), and under them the items read through
 * the business layer. GetDataForTree rebuilds the whole tree and carries over which nodes were
 * expanded, while AddItem, DeleteSelected, SelectNode and Find change the tree or move through it
 * in place. The static tables cobjectGroups and documentGroups, together with GroupOf, decide
 * which group each item type belongs in, and FindGroup walks that chain down from an organization.
 * Most operations work relative to SelectedObject, and selection changes are wrapped in
 * IgnoreSelect.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using PelveRel.ViewModel;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;

namespace PelveRel.Model.ReestrTree
{
    /// <summary>
    /// Модель дерева реестра: организация - группы объектов, источников выбросов и документов - их элементы.
    /// </summary>
    public class ReestrModel : TreeViewBaseModel
    {
        /// <summary>
        /// Shared loaders: organizations and documents fill their own Data and Note properties,
        /// which are read after each call, while cobjects returns the note directly.
        /// </summary>
        public OrganizationShared organizations = new OrganizationShared();
        /// <summary>
        /// Each object's Type picks its group in GetDataForTree.
        /// </summary>
        public CObjectShared cobjects = new CObjectShared();
        public DocumentCtrlShared documents = new DocumentCtrlShared();

        /// <summary>
        /// Группы объектов по типу объекта (OBJ_TYPE 1..4), в порядке показа.
        /// </summary>
        static readonly TypeInReestrTree[][] cobjectGroups = new[]
        {
            new[] { TypeInReestrTree.CobjectTerritory, TypeInReestrTree.Cobject1 },
            new[] { TypeInReestrTree.CobjectShop, TypeInReestrTree.Cobject4 },
            new[] { TypeInReestrTree.CobjectOut, TypeInReestrTree.Cobject2 },
            new[] { TypeInReestrTree.CobjectWaste, TypeInReestrTree.Cobject3 }
        };

        /// <summary>
        /// Группы документов по типу документа (IC_TYPE), в порядке показа.
        /// </summary>
        static readonly Tuple<TypeInReestrTree, TypeInReestrTree, string>[] documentGroups = new[]
        {
            Tuple.Create(TypeInReestrTree.DocumentCtrlEjection, TypeInReestrTree.DocumentCtrl20074, "20074"),
            Tuple.Create(TypeInReestrTree.DocumentCtrlThrow, TypeInReestrTree.DocumentCtrl20075, "20075"),
            Tuple.Create(TypeInReestrTree.DocumentCtrlLimit, TypeInReestrTree.DocumentCtrl20107, "20107"),
            Tuple.Create(TypeInReestrTree.DocumentCtrlLicWaste, TypeInReestrTree.DocumentCtrl20170, "20170"),
            Tuple.Create(TypeInReestrTree.DocumentCtrlAgrWaste, TypeInReestrTree.DocumentCtrl20084, "20084"),
            Tuple.Create(TypeInReestrTree.DocumentCtrlActWaste, TypeInReestrTree.DocumentCtrl20085, "20085"),
            Tuple.Create(TypeInReestrTree.DocumentCtrlActUtil, TypeInReestrTree.DocumentCtrl20191, "20191"),
            Tuple.Create(TypeInReestrTree.DocumentCtrlGee, TypeInReestrTree.DocumentCtrl20192, "20192")
        };

        private TreeViewItemModel _selectedObject;
        /// <summary>
        /// Raises a change only when a different node is assigned, so assigning the same node again
        /// does not notify the view.
        /// </summary>
        public TreeViewItemModel SelectedObject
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

        private string _findText;
        /// <summary>
        /// Find uses this text as a case-insensitive substring and does not check it for null.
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

        private ObservableCollection<TreeViewItemModel> _reestrTreeView = new ObservableCollection<TreeViewItemModel>();
        public ObservableCollection<TreeViewItemModel> ReestrTreeView
        {
            get { return _reestrTreeView; }
            set
            {
                if (_reestrTreeView != value)
                {
                    _reestrTreeView = value;
                    RaisePropertyChanged("ReestrTreeView");
                }
            }
        }

        /// <summary>
        /// Наименование группы дерева.
        /// </summary>
        static string GroupNote(TypeInReestrTree type)
        {
            // Only group node types have a name here; item and organization types return null,
            // which lets SetNote fall back to the node's own note.
            switch (type)
            {
                case TypeInReestrTree.CobjectAll: return AppHelper.CobjectAll;
                case TypeInReestrTree.CobjectTerritory: return AppHelper.CobjectTerritoryAll;
                case TypeInReestrTree.CobjectShop: return AppHelper.CobjectShopAll;
                case TypeInReestrTree.CobjectOut: return AppHelper.CobjectOutAll;
                case TypeInReestrTree.CobjectWaste: return AppHelper.CobjectWasteAll;
                case TypeInReestrTree.PooPonAll: return AppHelper.PooPonAll;
                case TypeInReestrTree.PooAll: return AppHelper.PooAll;
                case TypeInReestrTree.PonAll: return AppHelper.PonAll;
                case TypeInReestrTree.DocumentCtrlAll: return AppHelper.DocumentCtrlAll;
                case TypeInReestrTree.DocumentCtrlEjection: return AppHelper.DocumentCtrlEjectionAll;
                case TypeInReestrTree.DocumentCtrlThrow: return AppHelper.DocumentCtrlThrowAll;
                case TypeInReestrTree.DocumentCtrlLimit: return AppHelper.DocumentCtrlLimitAll;
                case TypeInReestrTree.DocumentCtrlLicWaste: return AppHelper.DocumentCtrlLicWasteAll;
                case TypeInReestrTree.DocumentCtrlAgrWaste: return AppHelper.DocumentCtrlAgrWasteAll;
                case TypeInReestrTree.DocumentCtrlActWaste: return AppHelper.DocumentCtrlActWasteAll;
                case TypeInReestrTree.DocumentCtrlActUtil: return AppHelper.DocumentCtrlActUtilAll;
                case TypeInReestrTree.DocumentCtrlGee: return AppHelper.DocumentCtrlGeeAll;
                default: return null;
            }
        }

        /// <summary>
        /// Группа, в которой лежит элемент данного типа (None - элемент верхнего уровня или сама группа).
        /// </summary>
        static TypeInReestrTree GroupOf(TypeInReestrTree type)
        {
            // An item type maps to its group through the tables: for example, Cobject1 returns
            // CobjectTerritory and DocumentCtrl20075 returns DocumentCtrlThrow.
            foreach (var g in cobjectGroups)
                if (g[1] == type) return g[0];
            foreach (var g in documentGroups)
                if (g.Item2 == type) return g.Item1;
            // Group types map to their parent branch; the branch roots (CobjectAll, PooPonAll,
            // DocumentCtrlAll) and Organization fall to None, which FindGroup treats as the
            // organization itself.
            switch (type)
            {
                case TypeInReestrTree.Poo: return TypeInReestrTree.PooAll;
                case TypeInReestrTree.Pon: return TypeInReestrTree.PonAll;
                case TypeInReestrTree.CobjectTerritory:
                case TypeInReestrTree.CobjectShop:
                case TypeInReestrTree.CobjectOut:
                case TypeInReestrTree.CobjectWaste: return TypeInReestrTree.CobjectAll;
                case TypeInReestrTree.PooAll:
                case TypeInReestrTree.PonAll: return TypeInReestrTree.PooPonAll;
                case TypeInReestrTree.DocumentCtrlEjection:
                case TypeInReestrTree.DocumentCtrlThrow:
                case TypeInReestrTree.DocumentCtrlLimit:
                case TypeInReestrTree.DocumentCtrlLicWaste:
                case TypeInReestrTree.DocumentCtrlAgrWaste:
                case TypeInReestrTree.DocumentCtrlActWaste:
                case TypeInReestrTree.DocumentCtrlActUtil:
                case TypeInReestrTree.DocumentCtrlGee: return TypeInReestrTree.DocumentCtrlAll;
                default: return TypeInReestrTree.None;
            }
        }

        /*Помещает в примечание тип для ветки, например: Производственные территории*/
        public override string SetNote()
        {
            // For a group node this gives the group name; for an item or organization GroupNote
            // returns null, so the node's own note is used.
            return GroupNote(SelectedObject.TypeInTree) ?? SelectedObject.Note;
        }

        /*Обновляет примечание в дереве в зависимости от выбранного элемента*/
        public override void UpdateSelectedObjectNote()
        {
            // The note is re-read by Id from the data source for the matching kind of item; group
            // nodes keep the name they were given when built.
            switch (SelectedObject.TypeInTree)
            {
                case TypeInReestrTree.Organization:
                    organizations.GetNoteTree(SelectedObject.Id);
                    SelectedObject.Note = organizations.Note;
                    break;
                case TypeInReestrTree.Cobject1:
                case TypeInReestrTree.Cobject2:
                case TypeInReestrTree.Cobject3:
                case TypeInReestrTree.Cobject4:
                    SelectedObject.Note = cobjects.GetNoteTree(SelectedObject.Id);
                    break;
                case TypeInReestrTree.Poo:
                    SelectedObject.Note = TheBusinessLayer.PooLogic.GetPoo(SelectedObject.Id, a => a.Note);
                    break;
                case TypeInReestrTree.Pon:
                    SelectedObject.Note = TheBusinessLayer.PonLogic.GetPon(SelectedObject.Id, a => a.Note);
                    break;
                default:
                    // Only document item types (the second values in documentGroups) load a note
                    // here; any other type leaves the note unchanged.
                    if (documentGroups.Any(g => g.Item2 == SelectedObject.TypeInTree))
                    {
                        documents.GetNoteTree(SelectedObject.Id);
                        SelectedObject.Note = documents.Note;
                    }
                    break;
            }
            SelectedNote = SetNote();
        }

        /// <summary>
        /// Строит дерево заново: организации, в каждой - группы объектов, источников выбросов и документов
        /// (группы показываются и пустыми, т.к. из них добавляются новые элементы).
        /// </summary>
        public override void GetDataForTree()
        {
            // All organizations, objects, Poo, Pon and documents are loaded once, then filtered
            // per organization in memory below.
            organizations.GetDataTree();
            var cobjectList = TheBusinessLayer.CObjectLogic.GetCObjects(t => t.Select(a => new { a.Id, a.Name, a.Location, a.Type, OrgId = a.Organization.Id, ParentName = a.Parent.Name }));
            var pooList = TheBusinessLayer.PooLogic.GetPoos(t => t.Select(a => new { a.Id, a.Note, a.OrganizationId }));
            var ponList = TheBusinessLayer.PonLogic.GetPons(t => t.Select(a => new { a.Id, a.Note, a.OrganizationId }));
            documents.GetDataTreeWithoutFilter();

            var listOrganization = organizations.Data.Select(o => new TreeViewItemModel
            {
                Id = o.Id,
                Note = o.Note,
                ParentId = null,
                TypeInTree = TypeInReestrTree.Organization,
                RootOrg = o.Id
            }).ToList();

            listOrganization.ForEach(org =>
            {
                // The object type maps to an item type by offset from Cobject1: an object with
                // Type 1 gives Cobject1 and lands in the territory group; an object whose computed
                // type matches no group's second value is left out. The item text is name and
                // location, plus the parent's name when there is one.
                var cobjectAll = Group(TypeInReestrTree.CobjectAll, org.Id, cobjectGroups.Select(g => Group(g[0], org.Id,
                    cobjectList.Where(c => c.OrgId == org.Id && g[1] == (TypeInReestrTree)((int)TypeInReestrTree.Cobject1 - 1 + c.Type))
                        .OrderBy(c => c.Name)
                        .Select(c => Item(c.Id, c.Name + " - " + c.Location + (c.ParentName != null ? " - " + c.ParentName : ""), g[1], org.Id, c.Type)))));
                // Poo and Pon items are sorted by note and get object type 0.
                var pooPonAll = Group(TypeInReestrTree.PooPonAll, org.Id, new[]
                {
                    Group(TypeInReestrTree.PooAll, org.Id, pooList.Where(p => p.OrganizationId == org.Id).OrderBy(p => p.Note).Select(p => Item(p.Id, p.Note, TypeInReestrTree.Poo, org.Id, 0))),
                    Group(TypeInReestrTree.PonAll, org.Id, ponList.Where(p => p.OrganizationId == org.Id).OrderBy(p => p.Note).Select(p => Item(p.Id, p.Note, TypeInReestrTree.Pon, org.Id, 0)))
                });
                var documentCtrlAll = Group(TypeInReestrTree.DocumentCtrlAll, org.Id, documentGroups.Select(g => Group(g.Item1, org.Id,
                    documents.Data.Where(d => d.OrganizationId == org.Id && d.Type == g.Item3).Select(d => Item(d.Id, d.Note, g.Item2, org.Id, 0)))));
                // Every organization gets all three branches and all their subgroups, even empty
                // ones.
                org.Contents = new List<TreeViewItemModel> { cobjectAll, pooPonAll, documentCtrlAll };
            });

            // Как и в дереве отчетов: без IgnoreSelect очистка дерева сбросит выделение.
            IgnoreSelect = true;
            // Expansion is copied from the old tree before it is cleared, because the old nodes
            // are the only record of what the user had opened.
            if (ReestrTreeView.Count > 0)
            {
                SetExpanded(listOrganization, ReestrTreeView.ToList());
                ReestrTreeView.Clear();
            }
            // A new collection is assigned so the property setter notifies the view of the
            // replacement.
            ReestrTreeView = new ObservableCollection<TreeViewItemModel>(listOrganization);
            IgnoreSelect = false;
            // With nothing selected, the first organization becomes selected; an empty tree leaves
            // the selection empty.
            if (SelectedObject == null && ReestrTreeView.Any()) ReestrTreeView.First().IsSelected = true;
        }

        static TreeViewItemModel Group(TypeInReestrTree type, string orgId, IEnumerable<TreeViewItemModel> contents)
        {
            // Group nodes have no Id, so Find skips them, and SetExpanded matches them by type
            // alone.
            return new TreeViewItemModel { Note = GroupNote(type), ParentId = orgId, RootOrg = orgId, TypeInTree = type, Contents = contents.ToList() };
        }

        static TreeViewItemModel Item(string id, string note, TypeInReestrTree type, string orgId, int objType)
        {
            // Contents starts as an empty list so that adding to a group, searching and expansion
            // copying can step into any item without null checks.
            return new TreeViewItemModel { Id = id, Note = note, TypeInTree = type, ParentId = orgId, RootOrg = orgId, Type = objType, Contents = new List<TreeViewItemModel>() };
        }

        /// <summary>
        /// Переносит раскрытие узлов из старого дерева в новое (по Id и типу узла).
        /// </summary>
        private void SetExpanded(IEnumerable<TreeViewItemModel> newList, IEnumerable<TreeViewItemModel> oldList)
        {
            // Nodes are matched level by level: organizations by Id, and groups (Id null on both
            // sides) by type within the same parent, so a group keeps its expansion from one
            // rebuild to the next. Nodes that are new have no match and keep the default
            // expansion.
            foreach (var nList in newList)
            {
                var old = oldList.FirstOrDefault(l => l.Id == nList.Id && l.TypeInTree == nList.TypeInTree);
                if (old == null) continue;
                nList.IsExpanded = old.IsExpanded;
                // Recursion runs only when both the old and the new node have children.
                if (old.Contents != null && old.Contents.Any() && nList.Contents != null && nList.Contents.Any()) SetExpanded(nList.Contents, old.Contents);
            }
        }

        /// <summary>
        /// Организация выбранного элемента.
        /// </summary>
        TreeViewItemModel SelectedOrganization()
        {
            // An organization node has no RootOrg set, so its own Id is used; this throws if
            // nothing is selected.
            return ReestrTreeView.FirstOrDefault(o => o.Id == (SelectedObject.RootOrg ?? SelectedObject.Id));
        }

        /// <summary>
        /// Группа данного типа в организации (группы верхнего уровня и вложенные).
        /// </summary>
        static TreeViewItemModel FindGroup(TreeViewItemModel organization, TypeInReestrTree groupType)
        {
            // The parent group is found first, by recursion up to the organization, and each
            // ancestor is expanded on the way back down; for example, CobjectShop goes through
            // CobjectAll, expanding the organization and then CobjectAll.
            var parentType = GroupOf(groupType);
            var parent = parentType == TypeInReestrTree.None ? organization : FindGroup(organization, parentType);
            parent.IsExpanded = true;
            // Throws if the organization has no group of this type.
            return parent.Contents.First(o => o.TypeInTree == groupType);
        }

        /// <summary>
        /// Выбирает элемент дерева в организации выбранного элемента; organization - по своему Id.
        /// </summary>
        public void SelectNode(TypeInReestrTree type, string id)
        {
            // Organizations are found among the top-level nodes; First throws if the Id is absent.
            if (type == TypeInReestrTree.Organization)
            {
                ReestrTreeView.First(o => o.Id == id).IsSelected = true;
                return;
            }
            // Other items are looked up in the organization of the current selection, not of the
            // item given, so a node of another organization is not found and First throws.
            var organization = SelectedOrganization();
            organization.IsExpanded = true;
            var group = FindGroup(organization, GroupOf(type));
            group.IsExpanded = true;
            group.Contents.First(o => o.Id == id && o.TypeInTree == type).IsSelected = true;
        }

        /// <summary>
        /// Добавляет сохраненный элемент в его группу организации выбранного элемента и выбирает его.
        /// </summary>
        public void AddItem(string id, TypeInReestrTree type, int objType)
        {
            // The new item joins the organization of the current selection.
            var organization = SelectedOrganization();
            var group = FindGroup(organization, GroupOf(type));
            group.IsExpanded = true;
            // The note is left null here and is read from the data source by
            // UpdateSelectedObjectNote once the item becomes SelectedObject.
            var item = Item(id, null, type, organization.Id, objType);
            group.Contents.Add(item);
            // Selection handling is muted while the old node is deselected and the new one is
            // selected, so no extra handling runs for the intermediate states.
            IgnoreSelect = true;
            SelectedObject.IsSelected = false;
            SelectedObject = item;
            UpdateSelectedObjectNote();
            item.IsSelected = true;
            IgnoreSelect = false;
            ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerReestrFrame.treeViewReestr.Items.Refresh();
        }

        /// <summary>
        /// Поиск: сначала по организациям, затем по элементам групп; найденный элемент выбирается и раскрывается.
        /// </summary>
        public void Find()
        {
            // Organizations are checked first, so a name match among organizations wins over any
            // item inside them.
            var org = ReestrTreeView.FirstOrDefault(t => t.Note.IndexOf(FindText, StringComparison.OrdinalIgnoreCase) >= 0);
            if (org != null)
            {
                org.IsSelected = true;
                return;
            }
            // Items are then searched depth first, organization by organization, and the search
            // stops at the first match.
            foreach (var t in ReestrTreeView)
                if (FindIn(t)) return;
        }

        bool FindIn(TreeViewItemModel parent)
        {
            foreach (var c in parent.Contents)
            {
                // Only nodes with an Id (items) can match, so group names never satisfy a search.
                if (c.Id != null && c.Note != null && c.Note.IndexOf(FindText, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    parent.IsExpanded = true;
                    c.IsSelected = true;
                    return true;
                }
                if (c.Contents != null && FindIn(c))
                {
                    // The parent of each level on the path back up is expanded, so the match is
                    // visible.
                    parent.IsExpanded = true;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Удаляет выбранный элемент из дерева и выбирает соседний элемент или группу (для организации - первую организацию).
        /// </summary>
        public void DeleteSelected()
        {
            // Selection handling stays muted for the whole removal, so changing the selection by
            // hand does not trigger it.
            IgnoreSelect = true;
            if (SelectedObject.TypeInTree == TypeInReestrTree.Organization)
            {
                // Deleting an organization drops its whole branch; the first remaining
                // organization, if any, is selected.
                ReestrTreeView.Remove(SelectedObject);
                SelectedObject = null;
                if (ReestrTreeView.Any()) ReestrTreeView.First().IsSelected = true;
            }
            else
            {
                // An item is removed from its group in the selected organization; the first
                // remaining item takes the selection, or the group itself once it is empty.
                var group = FindGroup(SelectedOrganization(), GroupOf(SelectedObject.TypeInTree));
                group.Contents.Remove(SelectedObject);
                if (group.Contents.Any()) group.Contents.First().IsSelected = true;
                else group.IsSelected = true;
            }
            ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerReestrFrame.treeViewReestr.Items.Refresh();
            IgnoreSelect = false;
        }
    }
}
