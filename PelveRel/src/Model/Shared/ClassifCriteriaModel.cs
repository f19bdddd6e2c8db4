/*
 * Loads every classification criterion once into a static observable collection that all callers
 * share. Each criterion keeps its ParentId, so callers can rebuild the hierarchy from it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

// Справочники
namespace PelveRel.Model.Shared
{
  public class ClassifCriteriaModel
  {
    // Данные, список ClassifCriteriaRowModel
    private static ObservableCollection<ClassifCriteriaRowModel> _Data { get; set; }

    /// <summary>
    /// The collection is created on the first read and returned unchanged afterwards. OldId is set
    /// to null so that no criterion starts with a recorded previous Id.
    /// </summary>
    public static ObservableCollection<ClassifCriteriaRowModel> Data
      => _Data ?? (_Data = new ObservableCollection<ClassifCriteriaRowModel>(ApplicationFacade.TheBusinessLayer.GeneralLogic.GetAllClassifCriteria(po => po.Select(a => new ClassifCriteriaRowModel()
      {
        Id = a.Id,
        OldId = null,
        Category = a.Category,
        Descr = a.Descr,
        ParentId = a.ParentId,
      }))));
  }

  public class ClassifCriteriaRowModel
  {
    public string Id { get; set; }
    public string OldId { get; set; }
    public byte Category { get; set; }
    public string Descr { get; set; }
    public string ParentId { get; set;}
  }
}
