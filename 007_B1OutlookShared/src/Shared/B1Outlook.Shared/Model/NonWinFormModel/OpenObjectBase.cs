/*
 * Holds the fields shared by open object rows: type, keys, dates, amount, currency and texts. It
 * also derives a readable status text. StatusDescription parses the packed Status string, and
 * subclasses only add their own fields.
 */
using Elderix.Utilities;
using Common.Interfaces.Model;
using Common.Mappers;
using System;
using System.ComponentModel;

namespace Common.Model
{
    public abstract class OpenObjectBase
    {       
        public ObjectType Type { get; set; }

        public int PrimaryKey { get; set; }

        public int Number { get; set; }

        public DateTime Date { get; set; }

        public DateTime DueDate { get; set; }

        public double Amount { get; set; }

        public string Currency { get; set; }

        public string Description { get; set; }

        public string Responsible { get; set; }

        public string Status { get; set; }

        /// <summary>
        /// Splits Status on the literal "|BOY_SPLITTER|" marker, maps the first part through
        /// ActivityActionCodeToNameHelper and joins up to three parts with " - ". For
        /// "A|BOY_SPLITTER|B|BOY_SPLITTER|C" the result is GetName("A") + " - B - C". Without a
        /// third part it is GetName("A") + " - B", and with only one part a trailing " - " remains.
        /// Parts after the third are dropped, and a null or empty Status gives an empty string.
        /// </summary>
        public string StatusDescription
        {
            get
            {
                if (!string.IsNullOrEmpty(Status))
                {
                    // Empty entries are removed, so two adjacent markers leave no empty slot and
                    // the following part moves up one position.
                    var splittedStatus = Status.Split(new string[] { "|BOY_SPLITTER|" }, StringSplitOptions.RemoveEmptyEntries);
                    string left = string.Empty;

                    if (splittedStatus.Length >= 1)
                    {
                        left = splittedStatus[0];
                        left = ActivityActionCodeToNameHelper.GetName(left);
                    }

                    string middle = string.Empty;

                    if (splittedStatus.Length >= 2)
                    {
                        middle = splittedStatus[1];
                    }

                    string right = string.Empty;

                    if (splittedStatus.Length >= 3)
                    {
                        right = splittedStatus[2];
                    }
                    if (!string.IsNullOrEmpty(right))
                    {
                        return left + " - " + middle + " - " + right;
                    }

                    return left + " - " + middle;
                }

                return string.Empty;
            }
        }
    }
}
