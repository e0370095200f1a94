/*
 * Gives an implementer a settable list of IUdfEx entries.
 */
using System.Collections.Generic;

namespace Common.Interfaces.Model
{
    public interface ILineUdfs
    {
        List<IUdfEx> Udfs { get; set; }
    }

}
