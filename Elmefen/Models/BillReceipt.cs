/*
 * SQLite-Net tables for a payment receipt and its payment lines. Each BillPayment points back to
 * its receipt through the indexed BillReceiptId. The cascading one-to-many relation lets
 * SQLiteNetExtensions save and load both together. The printing and SMS code in DeviceService
 * reads these fields and sums the payment amounts.
 */
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Collections.Generic;

namespace Elmefen.Models
{
	public class BillReceipt
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }

		public string BillNumber { get; set; }

		public string PayerName { get; set; }

		public string Party { get; set; }

		public string Ref { get; set; }

		public string ContactNumber { get; set; }

		public string Signature { get; set; }

		public string StaffSignature { get; set; }

		/// <summary>
		/// All three timestamps take the time the object was constructed, not the time it was
		/// saved.
		/// </summary>
		public DateTime BillDate { get; set; } = DateTime.Now;

		public DateTime CreatedOn { get; set; } = DateTime.Now;

		public DateTime UpdatedOn { get; set; } = DateTime.Now;

		public string CreatedBy { get; set; }

		public string UpdatedBy { get; set; }

		public bool SmsSent { get; set; }

		public bool IsExported { get; set; }

		public bool IsRevised { get; set; }

		public string NewBillNumber { get; set; }

		/// <summary>
		/// CascadeOperation.All makes inserts, reads and deletes through the extension methods
		/// carry the payment rows along with the receipt.
		/// </summary>
		[OneToMany(CascadeOperations = CascadeOperation.All)]
		public List<BillPayment> Payments { get; set; }

		public string BillNumberCustom { get; set; }
		public string GatePassNumber { get; set; }

		public BillReceipt()
		{
			// Starting with an empty list lets callers enumerate and Sum over Payments without a
			// null check.
			Payments = new List<BillPayment>();
		}
	}

	public class BillPayment
	{
		[PrimaryKey, AutoIncrement]
		public int Id { set; get; }

		[Indexed]
		public int BillReceiptId { get; set; }

		public string PaymentType { set; get; }

		public string Ref { set; get; }

		public decimal Amount { set; get; }

		[ManyToOne]
		public BillReceipt Bill { set; get; }
	}
}
