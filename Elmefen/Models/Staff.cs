/*
 * SQLite table row for a staff account, holding login credentials, a signature and permission
 * flags.
 */
using SQLite;
using System;

namespace Elmefen.Models
{
	public class Staff
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		public string Name { get; set; }
		public string Signature { get; set; }
		public string Username { get; set; }
		public string Password { get; set; }
		/// <summary>
		/// A new account may add and is active by default, while every other permission starts off.
		/// </summary>
		public bool AllowAdd { get; set; } = true;
		public bool AllowDelete { get; set; }
		public bool AllowEdit { get; set; }
		public bool Active { get; set; } = true;
		public bool AllowSettings { get; set; }
		public bool AllowUserManagement { get; set; }
		public DateTime CreatedOn { get; set; } = DateTime.Now;
	}
}
