using System;
using System.Collections.Generic;

namespace SBO.DataAccess
{
    /// <summary>A T-SQL (or native) statement with its @parameters.</summary>
    public interface IDataLayerCommand
    {
        string CommandText { get; set; }

        /// <summary>The parameters by name (with the @), names compared without regard to case.</summary>
        IDictionary<string, object> Parameters { get; }

        /// <summary>DECLARE statements giving each parameter its value, then the command text.</summary>
        string CommandTextWithParameterDeclaration { get; }

        /// <summary>The command text with each @parameter replaced by its value as a T-SQL literal.</summary>
        string CommandTextWithPreparedParameters { get; }

        /// <summary>The command text converted to HANA SQL, each @parameter replaced by its value as a literal.</summary>
        string CommandTextAsHanaSql { get; }

        void AddParameter(string name, object value);

        void AddParameter(string name, DateTime value, DateTimeParameterOptions options);
    }
}
