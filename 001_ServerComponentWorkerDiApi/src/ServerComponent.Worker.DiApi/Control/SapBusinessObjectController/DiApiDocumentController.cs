/*
 * Declares Add and Update mode flags that can be combined, and two contravariant interfaces that
 * create or update a DI API object from a transport object and return a DiApiCallResult.
 */
using System;
using Common.Model;
using SAPbobsCOM;

namespace ServerComponent.Worker.DiApi.Control.SapBusinessObjectController
{
    [Flags]
    internal enum DiApiDocumentControllerMode
    {
        Add = 0x1,
        Update = 0x2
    }

    public interface IDiApiAddController<in TTransportObjectType>
    {
        DiApiCallResult Create(TTransportObjectType transportObject);
    }

    public interface IDiApiUpdateController<in TTransportObjectType>
    {
        DiApiCallResult Update(TTransportObjectType transportObject);
    }
}
