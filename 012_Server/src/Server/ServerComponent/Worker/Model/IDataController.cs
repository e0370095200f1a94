using ServerComponent.Worker.Model;

namespace ServerComponent.Worker.Model
{
    /// <summary>
    /// This interface defines how model connectors should look like.
    /// </summary>
    /// <typeparam name="TIn">Data to be processed</typeparam>
    /// <typeparam name="TOut">Resulting data after the process</typeparam>
    public interface IDataController<in TIn, out TOut>
    { 
        /// <summary>
        /// Gets the data for the request.
        /// </summary>
        /// <param name="request">The request.</param>
        TOut GetData(TIn request);
    }
}
