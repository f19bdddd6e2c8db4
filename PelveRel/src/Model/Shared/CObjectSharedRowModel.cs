/*
 * A flat row model for one object record: its identity, name and location, a type code with its
 * display name, the owning organization's id and name, boolean area flags, and an OKATO code with
 * its name.
 */
using System;

using CaltaVia;
using FenbeZa.BusinessLayer;

namespace PelveRel.Model.Shared
{
	public class CObjectSharedRowModel
	{
		public string Id { get; set; }
		public string Name { get; set; }
		public string Location { get; set; }
		public byte Type { get; set; }
		public string TypeName { get; set; }
		public string Note { get; set; }
		public string RegNumWSO { get; set; }
		public string OrgId { get; set; }
		public string OrgName { get; set; }
		public bool UrbanAir { get; set; }
		public bool ProtectArea { get; set; }
		public bool MedArea { get; set; }
		public bool NorthArea { get; set; }
		public bool EcoDisZone { get; set; }
		public bool BaikalArea { get; set; }
		/// <summary>
		/// These two flags are nullable, unlike the area flags above, so a row can carry "not set"
		/// apart from true and false.
		/// </summary>
		public bool? IndSpec { get; set; }
		public bool? IndZone { get; set; }
		public decimal? MgFon { get; set; }
		/// <summary>
		/// Exploitation is a numeric code, and ExploitationName carries its display text alongside
		/// it, in the same way as Type and TypeName.
		/// </summary>
		public int Exploitation { get; set; }
		public string ExploitationName { get; set; }
		public string OkatoName { get; set; }
		public string Okato { get; set; }
	}
}
