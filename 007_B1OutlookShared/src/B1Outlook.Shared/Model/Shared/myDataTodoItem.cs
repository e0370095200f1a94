/*
 * Holds one to-do entry tied to an object: due date, description, key, number, object type,
 * amount, and business partner code and name.
 */
using System;

namespace Common.Model
{
	public class MyDataTodoItem
    {
		public DateTime DueDate { get; set; }
        public string Description { get; set; }
        public string PrimaryKey { get; set; }
        public string Number { get; set; }
        public ObjectType ObjectType { get; set; }
        public decimal Amount { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }

		/// <summary>
		/// PrimaryKey and Number are strings here. The arguments come in a different order from the
		/// properties, with key and number first, so positional calls must follow this signature.
		/// </summary>
		public MyDataTodoItem(string primaryKey, string number, ObjectType objectType, DateTime dueDate, string description, decimal amount, string cardCode, string cardName)
		{
			DueDate = dueDate;
			Description = description;
			PrimaryKey = primaryKey;
			Number = number;
			ObjectType = objectType;
			Amount = amount;
			CardCode = cardCode;
			CardName = cardName;
		}
		
		public MyDataTodoItem()
		{
		}
    }
}
