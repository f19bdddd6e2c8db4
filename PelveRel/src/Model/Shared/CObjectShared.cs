/*
 * Loads object rows from the business layer into the public collections on this class, for callers
 * to read or bind after each call. Each loader asks CObjectLogic or WasteObjectLogic for records
 * and passes in a query that maps each one to a CObjectSharedRowModel. It then replaces one of the
 * four collections with a new instance. Five methods write DataByOrg, so whichever ran last
 * decides its contents. The loaders that fill TypeName need EntypesModel.DataAll loaded first,
 * with an entry for every object type code.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Collections.Generic;
using CaltaVia;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using System.Windows;
using DevExpress.Xpf.Grid;

namespace PelveRel.Model.Shared
{
    /// <summary>
    /// Holds the row collections for objects. Nothing is loaded on construction, so each collection
    /// stays null until its loader has run.
    /// </summary>
    public class CObjectShared
    {
        /// <summary>
        /// Filled only by GetData, with every object and no filter.
        /// </summary>
        public List<CObjectSharedRowModel> DataAll { get; set; }
        /// <summary>
        /// Filled only by GetDataFilterByOrgId.
        /// </summary>
        public ObservableCollection<CObjectSharedRowModel> DataFilterByOrgId { get; set; }
        /// <summary>
        /// Written by the three waste loaders, whose rows come from WasteObjectLogic rather than
        /// CObjectLogic.
        /// </summary>
        public ObservableCollection<CObjectSharedRowModel> DataWasteByOrg { get; set; }
        /// <summary>
        /// Shared by the territory, shop and not-waste loaders. The fields set on each row differ
        /// between those methods.
        /// </summary>
        public ObservableCollection<CObjectSharedRowModel> DataByOrg { get; set; }
        
        /// <summary>
        /// Loads every object unfiltered into DataAll, then sets TypeName on each row in a second
        /// in-memory pass.
        /// </summary>
        public void GetData()
        {
            DataAll = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObjects(
                    t => from a in t
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            Type = a.Type,
                            OrgId = a.Organization.Id,
                            OrgName = a.Organization.Sname
                        });
            // The lookup matches entries whose Kind is the object type kind and whose Code equals
            // the row's Type. First throws InvalidOperationException if no such entry exists,
            // which aborts the rest of the pass.
            DataAll.ForEach(data =>
                {
                    data.TypeName = EntypesModel.DataAll.First(t=>t.Kind == (int)EntypesConst.CObjectType && t.Code==data.Type).Name;
                });
        }

        /// <summary>
        /// Returns "Name - Location", plus " - ParentName" when the object has a parent. For
        /// example, Name "A", Location "B" and parent "C" give "A - B - C"; with no parent the
        /// result is "A - B".
        /// </summary>
        public string GetNoteTree(string id)
        {
            return ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(
                id,
                a => a.Name +" - " + a.Location + (a.Parent != null ? " - " + a.Parent.Name : ""));
        }
        
        /// <summary>
        /// Maps one object by id to a row with the same fields as GetData. TypeName is not filled
        /// here.
        /// </summary>
        public CObjectSharedRowModel GetDataById(string id)
        {
            return ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(
                id,
                a => new CObjectSharedRowModel
                {
                    Id = a.Id,
                    Name = a.Name,
                    Location = a.Location,
                    Type = a.Type,
                    OrgId = a.Organization.Id,
                    OrgName = a.Organization.Sname
                });
        }
        
        /// <summary>
        /// orgId and type go to the business layer unchanged, so how a null type is treated is
        /// decided there. TypeName is then filled the same way as in GetData.
        /// </summary>
        public void GetDataFilterByOrgId(string orgId, int? type)
        {
            DataFilterByOrgId = new ObservableCollection<CObjectSharedRowModel>(ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObjectsFilterByOrgIdByType(orgId, type,
                    t => from a in t
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            Type = a.Type,
                            OrgId = a.Organization.Id,
                            OrgName = a.Organization.Sname
                        }));
            foreach(var o in this.DataFilterByOrgId)
            {
                o.TypeName = EntypesModel.DataAll.First(t=>t.Kind== (int)EntypesConst.CObjectType && t.Code==o.Type).Name;
            }
        }


        public void GetDataTerritoryByOrg(string organizationId, string okatoId, bool isCpTotalOkato)
        {
			// Only when both ids are empty is the result reset to an empty collection. If either
			// one is present, the query runs.
			if(string.IsNullOrEmpty(organizationId) && string.IsNullOrEmpty(okatoId))
			{
				this.DataByOrg = new ObservableCollection<CObjectSharedRowModel>();
				return;
			}
			// With the flag set, the incoming id names a CpTotalOkato record, and the OkatoId read
			// from that record replaces it before the territory query.
			if (isCpTotalOkato) okatoId = ApplicationFacade.TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(okatoId, t => t.OkatoId);
			// These rows carry the area and zone flags but no Type or OrgId, so TypeName is left
			// unset.
			this.DataByOrg =  new ObservableCollection<CObjectSharedRowModel>(ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObjectTerritoryByOrg<CObjectSharedRowModel>(
                organizationId, okatoId,
                t => from a in t
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            UrbanAir = a.UrbanAir,
                            ProtectArea = a.ProtectArea,
                            MedArea = a.MedArea,
                            NorthArea = a.NorthArea,
                            BaikalArea = a.BaikalArea,
                            EcoDisZone = a.EcoDisZone
                        }));
        }

        /// <summary>
        /// Same shape as the territory loader above, but the okato id goes through unchanged, with
        /// no CpTotalOkato lookup.
        /// </summary>
        public void GetDataTerritoryAndShopByOrg(string organizationId, string cpOkatoId)
        {
            if (string.IsNullOrEmpty(organizationId) && string.IsNullOrEmpty(cpOkatoId))
            {
                this.DataByOrg = new ObservableCollection<CObjectSharedRowModel>();
                return;
            }
            this.DataByOrg = new ObservableCollection<CObjectSharedRowModel>(ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObjectTerritoryAndShopByOrg<CObjectSharedRowModel>(organizationId, cpOkatoId, 
                t => from a in t
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            UrbanAir = a.UrbanAir,
                            ProtectArea = a.ProtectArea,
                            MedArea = a.MedArea,
                            NorthArea = a.NorthArea,
                            BaikalArea = a.BaikalArea,
                            EcoDisZone = a.EcoDisZone
                        }));
        }

        /// <summary>
        /// Fetches every object and applies the Where afterwards to the returned rows. Because
        /// &amp;&amp; binds tighter than ||, a row passes when it belongs to the organization and
        /// is either a Territory, or a Shop while withShop is true. For example, with withShop
        /// false a Shop row is dropped and a Territory row is kept.
        /// </summary>
        public void GetDataTerritoryByOrg(string organizationId, bool withShop = false)
        {
            this.DataByOrg = new ObservableCollection<CObjectSharedRowModel>(ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObjects(t =>
                    from a in t
                    select new CObjectSharedRowModel
                    {
                        Id = a.Id,
                        Name = a.Name,
                        Location = a.Location,
                        Type = a.Type,
                        OrgId = a.Organization.Id,
                        OrgName = a.Organization.Sname
                    }).
                    Where(e=>e.OrgId==organizationId && (e.Type==(int)CObjectConst.Territory || e.Type==(int)CObjectConst.Shop &&withShop)));
            // Each kept row needs a matching type entry, or First throws as in GetData.
            foreach (var o in this.DataByOrg)
            {
                o.TypeName = EntypesModel.DataAll.First(t=>t.Kind== (int)EntypesConst.CObjectType && t.Code==o.Type).Name;
            }
        }

		/// <summary>
		/// Rows here carry Type and MgFon in place of the medical, northern and zone flags. OrgId
		/// is not set.
		/// </summary>
		public void GetDataNotWasteByOrg(string organizationId, string cpOkatoId)
		{
            if (string.IsNullOrEmpty(organizationId) && string.IsNullOrEmpty(cpOkatoId))
			{
				this.DataByOrg = new ObservableCollection<CObjectSharedRowModel>();
				return;
			}
            this.DataByOrg =  new ObservableCollection<CObjectSharedRowModel>(ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObjectNotWasteByOrg<CObjectSharedRowModel>(
                organizationId, cpOkatoId,
                t => from a in t
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            UrbanAir = a.UrbanAir,
                            ProtectArea = a.ProtectArea,
                            BaikalArea = a.BaikalArea,
                            Type = a.Type,
                            MgFon = a.MGFon
                        }));
		}

		/// <summary>
		/// An empty organization id returns at once without touching DataByOrg, so the rows from
		/// the previous load stay. The query keeps only this organization's objects whose Type is
		/// not WasteSite.
		/// </summary>
		public void GetDataNotWasteByOrg(string organizationId)
		{
			if (string.IsNullOrEmpty(organizationId)) return;
			this.DataByOrg = new ObservableCollection<CObjectSharedRowModel>(ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObjects(
                t1 => from a in t1
                        where a.Organization.Id == organizationId && a.Type != ((byte)CObjectConst.WasteSite)
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            UrbanAir = a.UrbanAir,
                            ProtectArea = a.ProtectArea,
                            BaikalArea = a.BaikalArea,
                            Type = a.Type,
                            MgFon = a.MGFon
                        }));
        }

		/// <summary>
		/// Reads from WasteObjectLogic and writes DataWasteByOrg, leaving DataByOrg untouched. The
		/// empty-input reset follows the same both-empty rule as the territory loaders.
		/// </summary>
		public void GetDataWasteByOrg(string organizationId, string cpOkatoId)
		{
            if (string.IsNullOrEmpty(organizationId) && string.IsNullOrEmpty(cpOkatoId))
			{
				this.DataWasteByOrg = new ObservableCollection<CObjectSharedRowModel>();
				return;
			}
            this.DataWasteByOrg =  new ObservableCollection<CObjectSharedRowModel>(ApplicationFacade.TheBusinessLayer.WasteObjectLogic.GetWasteObjectsByOrgOkatoFilter<CObjectSharedRowModel>(
                organizationId, cpOkatoId,
                t => from a in t
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            UrbanAir = a.UrbanAir,
                            IndSpec = a.IndSpec,
                            IndZone = a.IndZone,
                            ProtectArea = a.ProtectArea,
                            BaikalArea = a.BaikalArea,
                            RegNumWSO = a.RegNumWSO,
                            OrgId = a.Organization.Id
                        }));
        }
		
		/// <summary>
		/// An empty organization id gives an empty collection through the conditional expression.
		/// Unlike the okato overload, these rows do not set UrbanAir.
		/// </summary>
		public void GetDataWasteByOrg(string organizationId)
		{
			this.DataWasteByOrg =  string.IsNullOrEmpty(organizationId) ? new ObservableCollection<CObjectSharedRowModel>() : new ObservableCollection<CObjectSharedRowModel>(ApplicationFacade.TheBusinessLayer.WasteObjectLogic.GetWasteObjectsByOrg<CObjectSharedRowModel>(
                organizationId,
                t => from a in t
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            IndSpec = a.IndSpec,
                            IndZone = a.IndZone,
                            ProtectArea = a.ProtectArea,
                            BaikalArea = a.BaikalArea,
                            RegNumWSO = a.RegNumWSO,
                            OrgId = a.Organization.Id
						}));
        }

        /// <summary>
        /// Passes null as the organization, so only the okato id filters the waste objects. An
        /// empty okato id returns early and keeps the previous DataWasteByOrg.
        /// </summary>
        public void GetDataWasteByOkato(string cpOkatoId)
        {
            if (string.IsNullOrEmpty(cpOkatoId)) return;
            this.DataWasteByOrg = 
                new ObservableCollection<CObjectSharedRowModel>(
                    ApplicationFacade.TheBusinessLayer.WasteObjectLogic.GetWasteObjectsByOrgOkatoFilter<CObjectSharedRowModel>(
                    null, cpOkatoId,
                    t => from a in t
                        select new CObjectSharedRowModel
                        {
                            Id = a.Id,
                            Name = a.Name,
                            Location = a.Location,
                            IndSpec = a.IndSpec,
                            IndZone = a.IndZone,
                            ProtectArea = a.ProtectArea,
                            BaikalArea = a.BaikalArea,
                            RegNumWSO = a.RegNumWSO,
                            OrgId = a.Organization.Id
                        }));
        }
    }
}
