/*
 * Holds an open object that adds a tracking code to the OpenObjectBase fields. The filled
 * constructor assigns every inherited value plus TrackingCode, while the parameterless one leaves
 * defaults.
 */
using Common.Interfaces.Model;
using System;
using System.ComponentModel;

namespace Common.Model
{
    public class OpenObject : OpenObjectBase
    {
        public OpenObject()
        {
        }

        public OpenObject(ObjectType type, int primaryKey, int number, DateTime date, DateTime dueDate, double amount, string currency, string description, string responsible,
            string status, string trackingCode)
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
            TrackingCode = trackingCode;
        }

        public string TrackingCode { get; set; }
    }
}
