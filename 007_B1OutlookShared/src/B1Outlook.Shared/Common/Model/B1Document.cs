/*
 * Holds a short summary of one business document: its object type, key, number, dates, description
 * and business partner. It can be filled all at once through the full constructor, or field by
 * field after the empty one.
 */
using System;

namespace Common.Model
{
    public class B1Document
    {
        public ObjectType ObjectType { get; set; }
        public int PrimaryKey { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public DateTime DueDate { get; set; }
        public string Description { get; set; }
        public string CardCode { get; set; }
        public string CardName { get; set; }

        public B1Document(ObjectType objectType, int primaryKey, int number, DateTime date, DateTime dueDate, string description, string cardCode, string cardName)
        {
            ObjectType = objectType;
            PrimaryKey = primaryKey;
            Number = number;
            Date = date;
            DueDate = dueDate;
            Description = description;
            CardCode = cardCode;
            CardName = cardName;
        }

        public B1Document() { }

        /// <summary>
        /// Joins the number with the date in the current culture's short date form, dropping the
        /// time of day; number 1042 gives "1042 - " followed by that date.
        /// </summary>
        public string Summary => (Number + " - " + Date.ToShortDateString());
    }
}
