/*
 * Maps table USER_LIST with its key column only. A user's organizations are reached through the
 * Organizations navigation collection.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
	/// <summary>
	/// Пользователи; USER_RIGHTS связывает их с организациями
	/// </summary>
	[Table("USER_LIST")]
	public class UserListEntity
	{
		[Key]
		[StringLength(32)]
		[Column("USR_ID")]
		public string Id { get; set; }

		/// <summary>
		/// The property is virtual, so Entity Framework can load it lazily through a proxy.
		/// </summary>
		public virtual ICollection<OrganizationEntity> Organizations { get; set; }
	}
}
