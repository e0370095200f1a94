// Own code: the worker's ServiceCallController (001) types its UdfController as IUdfController, which no file
// of the tree holds. Only the member it calls.
using System.Collections.Generic;
using Common.Interfaces.Model;
using SAPbobsCOM;

namespace ServerComponent.Worker.DiApi.Control
{
    public interface IUdfController
    {
        void UpdateUdfs(IFields fields, List<IUdfUpdateRequest> udfs);
    }
}
