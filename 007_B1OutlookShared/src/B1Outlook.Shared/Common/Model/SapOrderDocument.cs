/*
 * Describes a document header with partner, numbering series, dates, contact person, owner, header
 * discount, lines and its DocEntry key. It is filled field by field after the empty constructor.
 * CardCode has an explicit backing field but reads and writes the value unchanged.
 */
using System;
using System.Collections.Generic;

namespace Common.Model
{
    public class SApOrderDocument
    {

        private string _cardCode;
        public string CardCode
        {
            get { return _cardCode; }
            set { _cardCode = value; }
        }
        public string CardName { get; set; }
        public int NumberingSeries { get; set; }
        public DateTime DocDate { get; set; }
        public DateTime DocDueDate { get; set; }
        public DateTime TaxDate { get; set; }
        public int ContactPersonCode { get; set; }
        public int EmployeeOwnerId { get; set; }
        public decimal HeaderLevelDiscountPercentage { get; set; }
        public ObjectType ObjectType { get; set; }

        /// <summary>
        /// Stays null until a caller assigns a list.
        /// </summary>
        public List<SapDocumentLine> Lines { get; set; }
        public int DocEntry { get; set; }

        public SApOrderDocument() { }
    }
}
