/*
 * Enumerates sub-type codes for user defined fields, passed alongside FieldTypes to
 * IDiConnection.UserDefinedFieldsAdd.
 */
using System;

namespace B1Connector.Interface.Model
{
    [Serializable]
    public enum FieldSubTypes
    {
        /// <summary>
        /// Has no initializer and comes first, so its value is 0.
        /// </summary>
        st_None,
        st_Phone = 35,
        st_Percentage = 37,
        st_Address = 63,
        st_Link = 66,
        st_Image = 73,
        st_Measurement = 77,
        st_Price = 80,
        st_Quantity = 81,
        st_Rate = 82,
        st_Sum = 83,
        st_Time = 84
    }
}
