/*
 * Builds and maintains the tree for the payment calculation view, with five levels: organisations,
 * their payment calculations, okato totals, group folders by kind of impact, and the individual
 * emission, discharge or waste records. GetDataForTree loads each level from its shared data
 * object and joins the levels by parent Id. It then fills the nested Contents lists and swaps the
 * bound CalculateTreeView, carrying expanded state over from the old tree. The other methods all
 * work from SelectedObject: UpdateSelectedObjectNote refreshes its note after editing, SelectNode
 * and Find expand and select nodes, and DeleteSelected removes the node and moves the selection.
 * Nodes point to their ancestors through the RootOrg, RootCalcPayment and RootCpTotalOkato ids
 * rather than by reference, and every lookup walks those fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Collections;

using PelveRel.Model.Shared;
using PelveRel.View;
using PelveRel.ViewModel;

namespace PelveRel.Model.CalculateTree
{
    /// <summary>
    /// Supplies the SetNote, UpdateSelectedObjectNote and GetDataForTree overrides of
    /// TreeViewBaseModel; SelectedNote and IgnoreSelect, used below, belong to that base.
    /// </summary>
    public class CalculateModel : TreeViewBaseModel
    {
        #region наборы

        /// <summary>
        /// карта изображений
        /// </summary>
        public readonly string[] images = new string[]
          {
            "pack://application:,,,/PelveRel;component/Images/org.png",               // 0  организация 
            "pack://application:,,,/PelveRel;component/Images/calcpayment.png",       // 1  расчет платы открытый
            "pack://application:,,,/PelveRel;component/Images/closeCalcpayment.png",  // 2  расчет платы закрытый
            "pack://application:,,,/PelveRel;component/Images/globe.png",             // 3  итоги по окато
            "pack://application:,,,/PelveRel;component/Images/objterr.png",           // 4  негативное воздействие - стационарный объект
            "pack://application:,,,/PelveRel;component/Images/vehicle.png",           // 5  негативное воздействие - передвижной объект
            "pack://application:,,,/PelveRel;component/Images/objout.png",            // 6  негативное воздействие - использование вод
            "pack://application:,,,/PelveRel;component/Images/objwaste.png",          // 7  негативное воздействие - размещение отходов
            "pack://application:,,,/PelveRel;component/Images/generic_folder.png",    // 8  общая группа - стационарные объекты, передвижные, отходы, сбросы
            "pack://application:,,,/PelveRel;component/Images/png1.png",              // 9  выбросы при сжигании ПНГ
            "pack://application:,,,/PelveRel;component/Images/png2.png"               // 10 выбросы, кроме ПНГ
          };


        /// <summary>
        /// все организаций основные данные
        /// </summary>
        public OrganizationShared organizations = new OrganizationShared();

        /// <summary>
        /// источники выбросов основные данные
        /// </summary>
        private CObjectShared cobjects = new CObjectShared();

        /// <summary>
        /// находящиеся в ЭБ источники выбросов
        /// </summary>
        private DocumentCtrlShared documents = new DocumentCtrlShared();

        /// <summary>
        /// расчет платы основные данные
        /// </summary>
        private CalcPaymentShared calcPayments = new CalcPaymentShared();

        /// <summary>
        /// итоги по расчету платы с разбивкой по ОКАТО основные данные
        /// </summary>
        private CpTotalOkatoShared cpTotalOkato = new CpTotalOkatoShared();

        /// <summary>
        /// выбросы стационарные основные данные
        /// </summary>
        private CpStatObjEmissShared cpStatObjEmiss = new CpStatObjEmissShared();

        /// <summary>
        /// выбросы передвижные
        /// </summary>
        private CpVehiclesEmissShared cpVehiclesEmiss = new CpVehiclesEmissShared();

        /// <summary>
        /// сбросы в водные объекты
        /// </summary>
        private CpWaterPaymentShared cpWaterPayment = new CpWaterPaymentShared();

        /// <summary>
        /// размещение отходов
        /// </summary>
        private CpWastePaymentShared cpWastePayment = new CpWastePaymentShared();
       
        #endregion

        #region поля, свойства

          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          private TreeViewItemCalcModel selectedObject;

          /// <summary>
          /// Central state for SetNote, UpdateSelectedObjectNote, SelectNode and DeleteSelected,
          /// which dereference it directly, so it must be non-null before any of them is called.
          /// </summary>
          public TreeViewItemCalcModel SelectedObject
          {
            get { return selectedObject; }
            set
              {
              // Notification fires only when a different node is assigned, so changes to fields of
              // the same node are not announced here; UpdateSelectedObjectNote raises it
              // explicitly for that case.
              if (this.selectedObject != value)
                {
                  this.selectedObject = value;
                  RaisePropertyChanged("SelectedObject");
                }
              }
          }


          [Cancel]
          [StopNotify]
          public Utils.TypeInCalculateTree ParentType { private get; set; }


          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          private string findText;
          /// <summary>
          /// Search text read by Find, which passes it to IndexOf for every compared note, so it
          /// has to hold a value before Find runs.
          /// </summary>
          public string FindText
          {
            get { return findText; }
            set
              {
              if (findText != value)
                {
                  findText = value;
                  RaisePropertyChanged("FindText");
                }
              }
          }


          [DebuggerBrowsable(DebuggerBrowsableState.Never)]
          private ObservableCollection<TreeViewItemCalcModel> calculateTreeView;

          /// <summary>
          /// GetDataForTree replaces this collection as a whole instead of editing it, so the
          /// setter's notification is what makes the view rebind; the nested Contents lists are
          /// plain lists and raise no notifications.
          /// </summary>
          public ObservableCollection<TreeViewItemCalcModel> CalculateTreeView
          {
            get { return calculateTreeView; }
            set
              {
              if (calculateTreeView != value)
                {
                  calculateTreeView = value;
                  RaisePropertyChanged("CalculateTreeView");
                }
              }
          }

          #endregion
    

        /// <summary>
        /// установка примечания выбранного объекта
        /// </summary>
        public override string SetNote()
          {
          // Group folder nodes get a fixed label here. Every other type falls to the default and
          // returns the Note stored on the node, and this includes the CpApgAll folder, whose Note
          // is the label assigned to it in GetDataForTree.
          switch (SelectedObject.TypeInTree)
            {
            case Utils.TypeInCalculateTree.CpStatAll:
              return "Выбросы стационарными объектами";
            case Utils.TypeInCalculateTree.CpVehiclesAll:
              return "Выбросы передвижными объектами";
            case Utils.TypeInCalculateTree.CpWasteAll:
              return "Размещение отходов";
            case Utils.TypeInCalculateTree.CpWaterAll:
              return "Сбросы в водные объекты";
            default:
              return SelectedObject.Note;
            }
        }
          
        /// <summary>
        /// Актуализация примечаний для данных при редактировании
        /// </summary>
        public override void UpdateSelectedObjectNote()
          {
          // Re-reads the note of the selected record after it is edited. Organisations,
          // calculations and okato totals are looked up by the node Id. The four record kinds take
          // their note from the model of the page currently hosted in the calculate frame.
          switch (SelectedObject.TypeInTree)
            {
            case Utils.TypeInCalculateTree.Organization: // организации
              organizations.GetNoteTree(SelectedObject.Id);
              SelectedObject.Note = organizations.Note;
              break;
            case Utils.TypeInCalculateTree.CalcPayment: // расчет платы
              calcPayments.GetNoteTree(SelectedObject.Id);
        
              // если расчет платы изменился на закрытый или обратно, то нужно изменить у всех дочерних данных иконку
              if (SelectedObject.IsCloseCalcPayment != calcPayments.IsCloseCalcPayment)
                {
                // A closed calculation shows images[2] and an open one images[1]. For example,
                // closing it sets IsCloseCalcPayment to true, swaps the icon to index 2 and pushes
                // the flag down to every descendant through SetIsCloseCalcPayment.
                SelectedObject.IsCloseCalcPayment = calcPayments.IsCloseCalcPayment;
                SelectedObject.Image = SelectedObject.IsCloseCalcPayment ? images[2] : images[1];
              
                SetIsCloseCalcPayment(SelectedObject.Contents);
                // Raised by hand because the SelectedObject setter notifies only on a new
                // reference, and here the same node changed its own fields.
                RaisePropertyChanged("SelectedObject");
                }
              
              SelectedObject.Note = calcPayments.Note;
              break;
            case Utils.TypeInCalculateTree.CpOkato: // итоги по окато
              cpTotalOkato.GetNoteTree(SelectedObject.Id);
              SelectedObject.Note = cpTotalOkato.Note;
              break;
            case Utils.TypeInCalculateTree.CpStat: // выбросы стационарные
            case Utils.TypeInCalculateTree.CpApg: // выбросы стационарные при сжигании ПНГ
              // The cast with as yields null unless the inner frame is a PageCpStatObjEmiss, so
              // this branch relies on that page being shown whenever a CpStat or CpApg node is
              // selected; the three branches below follow the same pattern for their own pages.
              SelectedObject.Note = cpStatObjEmiss.GetNoteTree((((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerCalculateFrame.ViewModel.InnerFrame as PageCpStatObjEmiss
              ).ViewModel.Model);
            break;
            case Utils.TypeInCalculateTree.CpVehicles: // выбросы передвижные
              // Unlike the other record kinds, the vehicles note is looked up by the page model's
              // CObjectId instead of by passing the whole model.
              SelectedObject.Note = cpVehiclesEmiss.GetNoteForTree((((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerCalculateFrame.ViewModel.InnerFrame as PageCpVehiclesEmiss
              ).ViewModel.Model.CObjectId);
            break;
            case Utils.TypeInCalculateTree.CpWater: // сбросы в водные объекты
              SelectedObject.Note = cpWaterPayment.GetNoteTree((((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerCalculateFrame.ViewModel.InnerFrame as PageCpWaterPayment
              ).ViewModel.Model);
            break;
            case Utils.TypeInCalculateTree.CpWaste: // размещение отходов
              SelectedObject.Note = cpWastePayment.GetNoteTree((((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerCalculateFrame.ViewModel.InnerFrame as PageCpWastePayment
                ).ViewModel.Model);
              break;
            }

          // SelectedNote is computed last so that it reflects the note stored just above; for
          // group folders it is the fixed label from SetNote.
          SelectedNote = SetNote();
          }

        /// <summary>
        /// подгрузка доп информации
        /// </summary>
        public override void GetDataForTree()
          {
          // Loads the levels parent-first and builds node lists that point upward by Id. For
          // example, a calculation joined to organisation 7 gets ParentId and RootOrg 7. Its okato
          // totals then get RootOrg 7 through the calculation's ParentId, and RootCalcPayment
          // equal to the calculation's Id.
          organizations.GetDataTree();
          var orgs = organizations.Data.Select(o => new TreeViewItemCalcModel { Id = o.Id, Note = o.Note, ParentId = null, TypeInTree = Utils.TypeInCalculateTree.Organization, RootOrg = o.Id, Image = images[0]}).ToList();

          calcPayments.GetDataTree();
          // listCalcPayment is a deferred Join with no ToList, as is listCpTotalOkato below, so
          // every later Join or Where re-runs it and yields new node objects. The levels are
          // therefore tied together only through Id fields, never by reference.
          var listCalcPayment = orgs.Join(calcPayments.Data, o => o.Id, calcP => calcP.OrgId, (o, calcP) => new TreeViewItemCalcModel { Id = calcP.Id, Note = calcP.Note, ParentId = o.Id, TypeInTree = Utils.TypeInCalculateTree.CalcPayment, RootOrg = o.Id, IsCloseCalcPayment = calcP.CpmClose, Image = calcP.CpmClose ? images[2] : images[1]});

          cpTotalOkato.GetDataTree();
          // Okato totals are ordered by LineNum here, and that order survives the Where that fills
          // each calculation's Contents; each total inherits its calculation's closed flag.
          var listCpTotalOkato = listCalcPayment.Join(cpTotalOkato.Data, o => o.Id, cpOkato => cpOkato.CalcPaymentId, (o, cpOkato) => new
            {
            o,
            cpOkato
            }).OrderBy(a => a.cpOkato.LineNum)
                      .Select(a => new TreeViewItemCalcModel { Id = a.cpOkato.Id, Note = a.cpOkato.Note, ParentId = a.o.Id, TypeInTree = Utils.TypeInCalculateTree.CpOkato, RootOrg = a.o.ParentId, RootCalcPayment = a.o.Id, IsCloseCalcPayment = a.o.IsCloseCalcPayment, Image = images[3] });

          // cobjects and documents must be loaded before the stationary, water and waste
          // GetDataTree calls, because those calls receive DataAll and DataInEmiss.
          cobjects.GetData();
          documents.GetDocumentsInEmiss();
          cpStatObjEmiss.GetDataTree(cobjects.DataAll, documents.DataInEmiss);
          // ApgEmiss selects both type and icon: 0 gives CpStat with images[4], 1 gives CpApg with
          // images[9], and any other value also gives CpApg but with images[10]. Record nodes take
          // RootOrg from the okato node, RootCalcPayment from its ParentId and RootCpTotalOkato
          // from its Id, and they get no ParentId.
          var listCpStatObjEmiss = listCpTotalOkato.Join(cpStatObjEmiss.Data, o => o.Id, cpEmiss => cpEmiss.CpTotalOkatoId, (o, cpEmiss) => new TreeViewItemCalcModel { Id = cpEmiss.Id, Note = cpEmiss.Note, TypeInTree = cpEmiss.ApgEmiss == 0 ? Utils.TypeInCalculateTree.CpStat : Utils.TypeInCalculateTree.CpApg, RootOrg = o.RootOrg, RootCalcPayment = o.ParentId, RootCpTotalOkato = o.Id, IsCloseCalcPayment = o.IsCloseCalcPayment, Image = cpEmiss.ApgEmiss == 0 ? images[4] : cpEmiss.ApgEmiss == 1 ? images[9] : images[10] });

          cpVehiclesEmiss.GetDataTree();
          var listCpVehiclesEmiss = listCpTotalOkato.Join(cpVehiclesEmiss.Data, o => o.Id, cpEmiss => cpEmiss.CpTotalOkatoId, (o, cpEmiss) => new TreeViewItemCalcModel { Id = cpEmiss.Id, Note = cpEmiss.Note, TypeInTree = Utils.TypeInCalculateTree.CpVehicles, RootOrg = o.RootOrg, RootCalcPayment = o.ParentId, RootCpTotalOkato = o.Id, IsCloseCalcPayment = o.IsCloseCalcPayment, Image = images[5] });

          cpWaterPayment.GetDataTree(cobjects.DataAll, documents.DataInEmiss);
          var listCpWaterPayment = listCpTotalOkato.Join(cpWaterPayment.Data, o => o.Id, cpEmiss => cpEmiss.CpTotalOkatoId, (o, cpEmiss) => new TreeViewItemCalcModel { Id = cpEmiss.Id, Note = cpEmiss.Note, TypeInTree = Utils.TypeInCalculateTree.CpWater, RootOrg = o.RootOrg, RootCalcPayment = o.ParentId, RootCpTotalOkato = o.Id, IsCloseCalcPayment = o.IsCloseCalcPayment, Image = images[6] });

          cpWastePayment.GetDataTree(cobjects.DataAll, documents.DataInEmiss);
          var listCpWastePayment = listCpTotalOkato.Join(cpWastePayment.Data, o => o.Id, cpEmiss => cpEmiss.CpTotalOkatoId, (o, cpEmiss) => new TreeViewItemCalcModel { Id = cpEmiss.Id, Note = cpEmiss.Note, TypeInTree = Utils.TypeInCalculateTree.CpWaste, RootOrg = o.RootOrg, RootCalcPayment = o.ParentId, RootCpTotalOkato = o.Id, IsCloseCalcPayment = o.IsCloseCalcPayment, Image = images[7] });

          // Walks organisations, then their calculations, then their okato totals. Each okato node
          // receives up to five folder nodes in a fixed order: CpStatAll, CpApgAll, CpVehiclesAll,
          // CpWaterAll, CpWasteAll. A folder is added only when it holds at least one record, so
          // an okato node with no records has empty Contents.
          orgs.ForEach(org =>
            {
            org.Contents = listCalcPayment.Where(o => o.RootOrg == org.Id).ToList();

            org.Contents.ForEach(calcPayment =>
              {
              calcPayment.Contents = listCpTotalOkato.Where(cpOkato => cpOkato.RootCalcPayment == calcPayment.Id).ToList();

              calcPayment.Contents.ForEach(cpOkato =>
                {
                cpOkato.Contents = new List<TreeViewItemCalcModel>();

                // если есть выбросы стационарные
                var resList = listCpStatObjEmiss.Where(cp => cpOkato.Id == cp.RootCpTotalOkato && cp.TypeInTree == Utils.TypeInCalculateTree.CpStat).ToList();
                // Folder nodes get no Id, so within an okato node they are told apart only by
                // TypeInTree; SetExpanded and SelectNode both depend on this. The folder's
                // ParentId is the okato Id.
                if (resList.Any())
                  cpOkato.Contents.Add(new TreeViewItemCalcModel { Note = "Выбросы стационарными объектами", TypeInTree = Utils.TypeInCalculateTree.CpStatAll, RootOrg = org.Id, RootCalcPayment = calcPayment.Id, RootCpTotalOkato = cpOkato.Id, ParentId = cpOkato.Id, Contents = resList, IsCloseCalcPayment = calcPayment.IsCloseCalcPayment, Image = images[8]});
                
                // если есть выбросы стационарные при сжигании ПНГ
                resList = listCpStatObjEmiss.Where(cp => cpOkato.Id == cp.RootCpTotalOkato && cp.TypeInTree == Utils.TypeInCalculateTree.CpApg).ToList();
                if (resList.Any())
                  cpOkato.Contents.Add(new TreeViewItemCalcModel { Note = "Выбросы при сжигании ПНГ", TypeInTree = Utils.TypeInCalculateTree.CpApgAll, RootOrg = org.Id, RootCalcPayment = calcPayment.Id, RootCpTotalOkato = cpOkato.Id, ParentId = cpOkato.Id, Contents = resList, IsCloseCalcPayment = calcPayment.IsCloseCalcPayment, Image = images[8] });
                  
                // если есть выбросы передвижные
                resList = listCpVehiclesEmiss.Where(cp => cpOkato.Id == cp.RootCpTotalOkato).ToList();
                if (resList.Any())
                  cpOkato.Contents.Add(new TreeViewItemCalcModel { Note = "Выбросы передвижными объектами", TypeInTree = Utils.TypeInCalculateTree.CpVehiclesAll, RootOrg = org.Id, RootCalcPayment = calcPayment.Id, RootCpTotalOkato = cpOkato.Id, ParentId = cpOkato.Id, Contents = resList, IsCloseCalcPayment = calcPayment.IsCloseCalcPayment, Image = images[8]});
                  
                // если есть сбросы в водные объекты
                resList = listCpWaterPayment.Where(cp => cpOkato.Id == cp.RootCpTotalOkato).ToList();
                if (resList.Any())
                  cpOkato.Contents.Add(new TreeViewItemCalcModel {Note = "Сбросы в водные объекты", TypeInTree = Utils.TypeInCalculateTree.CpWaterAll, RootOrg = org.Id, RootCalcPayment = calcPayment.Id, RootCpTotalOkato = cpOkato.Id, ParentId = cpOkato.Id, Contents = resList, IsCloseCalcPayment = calcPayment.IsCloseCalcPayment, Image = images[8]});

                // если есть размещение отходов
                resList = listCpWastePayment.Where(cp => cpOkato.Id == cp.RootCpTotalOkato).ToList();
                if (resList.Any())
                  cpOkato.Contents.Add(new TreeViewItemCalcModel {Note = "Размещение отходов", TypeInTree = Utils.TypeInCalculateTree.CpWasteAll, RootOrg = org.Id, RootCalcPayment = calcPayment.Id, RootCpTotalOkato = cpOkato.Id, ParentId = cpOkato.Id, Contents = resList, IsCloseCalcPayment = calcPayment.IsCloseCalcPayment, Image = images[8]});
                });
              });

            // Calculations are sorted by Note only after their subtrees are built; okato totals
            // inside them keep the LineNum order.
            org.Contents = org.Contents.OrderBy(o => o.Note).ToList();
            });

          // IgnoreSelect stays set while the old tree is read for expanded state and the new
          // collection is assigned. It is cleared before the first organisation may be selected.
          IgnoreSelect = true;

          // On the first load the collection is empty and nothing is copied. After that, expanded
          // state from matching old nodes is copied onto the new nodes before they are bound.
          if (CalculateTreeView.Count > 0)
            SetExpanded(orgs, CalculateTreeView.ToList());
            
            CalculateTreeView = new ObservableCollection<TreeViewItemCalcModel>(orgs);
            IgnoreSelect = false;

            // An existing selection is left alone; only when nothing is selected does the first
            // organisation become selected.
            if (SelectedObject == null && CalculateTreeView.Any())
                CalculateTreeView.First().IsSelected = true;
          }

        /// <summary>
        /// Pairs each new node with the first old sibling that has the same Id and TypeInTree and
        /// copies its IsExpanded. It recurses only when both children lists are non-empty. For
        /// example, if organisation 7 and its calculation 12 were open, both new nodes open again,
        /// while a node with no old match keeps its default state.
        /// </summary>
        private void SetExpanded(List<TreeViewItemCalcModel> newList, IEnumerable<TreeViewItemCalcModel> oldList)
          {
          newList.ForEach(nList =>
            {
            var find = oldList.Where(l => l.Id == nList.Id && l.TypeInTree == nList.TypeInTree).FirstOrDefault();
            if (find != null)
              {
              nList.IsExpanded = find.IsExpanded;
              if ((find.Contents != null && find.Contents.Count != 0) && (nList.Contents != null && nList.Contents.Count != 0))
                SetExpanded(nList.Contents, find.Contents);
              }
            });
          }
        
        /// <summary>
        /// Copies the selected calculation's closed flag to every descendant, depth first; only the
        /// flag is set, and descendant icons are not touched.
        /// </summary>
        private void SetIsCloseCalcPayment(List<TreeViewItemCalcModel> contents)
          {
          contents.ForEach(data =>
            {
            data.IsCloseCalcPayment = SelectedObject.IsCloseCalcPayment;
            if (data.Contents != null && data.Contents.Any())
              SetIsCloseCalcPayment(data.Contents);
            });
          }

        /// <summary>
        /// Поиск и выделение конкретного объекта
        /// </summary>
        /// <param name="parentType">тип родительского узла</param>
        /// <param name="id">объекта</param>
        public void SelectNode(Utils.TypeInCalculateTree parentType, string id)
          {
          // найдем в списке организацию
          var org = CalculateTreeView.Where(o => o.Id == SelectedObject.RootOrg).FirstOrDefault();

          // поищем выбранный расчет в списке
          var item = org.Contents.Where(o => o.Id == id).FirstOrDefault();

          // если это расчет платы, то в организации и выделим его, иначе нужно еще поискать во вложенных данных
          if (item != null)
            {
            // A hit here means id is a calculation directly under the organisation, so opening the
            // organisation is enough to show it.
            org.IsExpanded = true;
            item.IsSelected = true;
            }
          else
          if (parentType != Utils.TypeInCalculateTree.None)
            {
            // parentType names the kind of node that holds id. Organisation children are all
            // CalcPayment nodes, so this branch matches only when parentType is CalcPayment. The
            // holder is then the selected calculation itself or the one above the selected node,
            // because a calculation node has no RootCalcPayment and the ?? falls back to its own
            // Id.
            var resCalcPayment = org.Contents.Where(o => o.TypeInTree == parentType && o.Id == (SelectedObject.RootCalcPayment ?? SelectedObject.Id)).FirstOrDefault();
            if (resCalcPayment != null)
              {
              var company = resCalcPayment.Contents.Where(o => o.Id == id).FirstOrDefault();

              resCalcPayment.IsExpanded = true;
              company.IsSelected = true;
              }
            else
              {
              // Otherwise the holder is a folder under an okato node. For example, with okato node
              // 30 under calculation 12 selected and parentType CpStatAll, the okato node has no
              // RootCpTotalOkato. The lookup then falls back to Id 30, and the record id is
              // selected inside that okato node's CpStatAll folder.
              var calcPayment = org.Contents.Where(o => o.Id == SelectedObject.RootCalcPayment).FirstOrDefault();

              var resCpOkato = calcPayment.Contents.Where(o => o.Id == SelectedObject.RootCpTotalOkato).FirstOrDefault();

              if (resCpOkato == null)
                resCpOkato = calcPayment.Contents.Where(o => o.Id == SelectedObject.Id).FirstOrDefault();

              var company = resCpOkato.Contents.Where(o => o.TypeInTree == parentType).FirstOrDefault();

              resCpOkato.IsExpanded = true;
            
              // If the folder is not yet in the current tree, only the okato node is opened and
              // nothing is selected.
              if (company != null)
                {
                company.IsExpanded = true;
                company.Contents.Where(o => o.Id == id).First().IsSelected = true;
                }
              }
            }
          }

        /// <summary>
        /// Поиск записи в таблице
        /// </summary>
        public void Find()
          {
          // Each call searches from the top and stops at the first case-insensitive match. It
          // checks organisations first. Then, for each calculation, it checks that calculation's
          // okato totals, and if none matches, the records inside that calculation's folders.
          // Notes of calculations and folders are never compared.
          var res = CalculateTreeView.FirstOrDefault(t => t.Note.IndexOf(FindText, StringComparison.OrdinalIgnoreCase) >= 0);
          if (res == null)
            {
            foreach (var org in CalculateTreeView)
              foreach (var calc in org.Contents)
                {
                res = calc.Contents.FirstOrDefault(t => t.Note.IndexOf(FindText, StringComparison.OrdinalIgnoreCase) >= 0);
                if (res != null)
                  {
                  calc.IsExpanded = true;
                  org.IsExpanded = true;
                  res.IsSelected = true;
                  res.IsExpanded = true;
                  return;
                  }
                else
                  {
                  foreach (var cpOkato in calc.Contents)
                    foreach (var company in cpOkato.Contents)
                      {
                      res = company.Contents.FirstOrDefault(t => t.Note.IndexOf(FindText, StringComparison.OrdinalIgnoreCase) >= 0);
                      if (res != null)
                        {
                        // Every ancestor on the path is expanded so that the selected record
                        // becomes visible in the view.
                        company.IsExpanded = true;
                        cpOkato.IsExpanded = true;
                        calc.IsExpanded = true;
                        org.IsExpanded = true;
                        res.IsSelected = true;
                        res.IsExpanded = true;
                        return;
                        }
                      }
                  }
                }
            }
            else
              res.IsSelected = true;
          }

        /// <summary>
        /// удаление выбранного значения
        /// </summary>
        public void DeleteSelected()
          {
          // Works only on the in-memory tree. It finds the list holding a node with the selected
          // Id, removes the selected node and moves the selection to the first remaining sibling
          // or to the parent. Matches are sought among calculations, okato totals and folder
          // records; the root organisation list itself is not searched.
          IgnoreSelect = true;
          var deleted = false;
          foreach (var rootItems in CalculateTreeView)
            {
            if (rootItems.Contents.Find(t => t.Id == SelectedObject.Id) != null)
              {
              rootItems.Contents.Remove(SelectedObject);

              if (rootItems.Contents.Any())
                rootItems.Contents.First().IsSelected = true;
              else
                rootItems.IsSelected = true;

              // This break leaves the outer loop directly, so deleted is not needed here; the
              // deeper levels set it so that each enclosing loop can stop in turn.
              break;
              }

            foreach (var rootItems2 in rootItems.Contents)
              {
              if (rootItems2.Contents.Find(t => t.Id == SelectedObject.Id) != null)
                {
                rootItems2.Contents.Remove(SelectedObject);

                if (rootItems2.Contents.Any())
                  rootItems2.Contents.First().IsSelected = true;
                else
                  rootItems2.IsSelected = true;

                deleted = true;
                break;
                }

              foreach (var rootItems3 in rootItems2.Contents)
                {
                foreach (var rootItems4 in rootItems3.Contents)
                  {
                  if (rootItems4.Contents.Find(t => t.Id == SelectedObject.Id) != null)
                    {
                    // A record that is the last one in its folder takes the folder with it, which
                    // matches GetDataForTree never building empty folders. For example, deleting
                    // the only waste record removes the CpWasteAll folder and selects the okato
                    // node.
                    if (rootItems4.Contents.Count == 1)
                      {
                      rootItems3.Contents.Remove(rootItems4);
                      rootItems3.IsSelected = true;
                      }
                    else
                      {
                      rootItems4.Contents.Remove(SelectedObject);
                      rootItems4.Contents.First().IsSelected = true;
                      }

                    deleted = true;
                    break;
                    }
                  }

                if (deleted)
                  break;
                }

              if (deleted)
                break;
              }

            if (deleted)
              break;
            }

          ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerCalculateFrame.treeViewCalculate.Items.Refresh();
          // Contents are plain lists that raise no change notifications, so the removal shows only
          // through the tree view's Items.Refresh call above; IgnoreSelect is cleared after that
          // refresh.
          IgnoreSelect = false;
          }
    }
}
