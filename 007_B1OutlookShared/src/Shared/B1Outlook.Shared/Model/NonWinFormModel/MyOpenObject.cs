/*
 * Holds an open object that adds, on top of OpenObjectBase, the business partner's code and name
 * and three role flags: sales person, owner and user. The filled constructor sets every inherited
 * field as well as these. The parameterless one leaves strings null, numbers zero and dates at
 * DateTime.MinValue.
 */
using Common.Interfaces.Model;
using System;
using System.ComponentModel;

namespace Common.Model
{
    public class MyOpenObject : OpenObjectBase
    {
        public string CardCode { get; set; }

        public string CardName { get; set; }

        public bool YouAreSalesPerson { get; set; }

        public bool YouAreOwner { get; set; }

        public bool YouAreUser { get; set; }

        public MyOpenObject(ObjectType type, int primaryKey, int number, DateTime date, DateTime dueDate, double amount, string currency,
            string description, string responsible, string status, string cardCode, string cardName, bool youAreSalesPerson,
            bool youAreOwner, bool youAreUser)
        {
            Type = type;
            PrimaryKey = primaryKey;
            Number = number;
            Date = date;
            DueDate = dueDate;
            Amount = amount;
            Currency = currency;
            Description = description;
            Responsible = responsible;
            Status = status;
            CardCode = cardCode;

            CardName = cardName;
            YouAreSalesPerson = youAreSalesPerson;
            YouAreOwner = youAreOwner;
            YouAreUser = youAreUser;
        }

        public MyOpenObject()
        {
        }
    }
}
