using System.Collections.Generic;

namespace B1Outlook.Shared.Model.Response.Objects
{
    /// <summary>
    /// Represents the response containing a collection of B1 Users.
    /// </summary>
    public class B1UsersResponse
    {
        /// <summary>
        /// Gets the users.
        /// </summary>
        public List<B1User> Users { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="B1UsersResponse"/> class.
        /// </summary>
        /// <param name="users">The users.</param>
        public B1UsersResponse(List<B1User> users)
        {
            // Stores the list reference without copying it. Null stays null, and the parameterless
            // constructor also leaves Users null, so check Users before iterating.
            Users = users;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="B1UsersResponse"/> class.
        /// </summary>
        public B1UsersResponse()
        {
        }

        #endregion
    }

    /// <summary>
    /// Represents a B1 user.
    /// </summary>
    public class B1User : B1Data
    {
        /// <summary>
        /// Gets the user code.
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets the user's name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets the unique user identifier.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets the source database.
        /// </summary>
        public string DataBase { get; set; }

        #region Constructor/Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="B1User"/> class.
        /// </summary>
        /// <param name="code">The user's code.</param>
        /// <param name="name">The user's name.</param>
        /// <param name="id">The unique user identifier.</param>
        /// <param name="dataBase">The source database.</param>
        public B1User(string code, string name, int id, string dataBase)
        {
            // Each argument is assigned unchanged with no trimming or validation. An empty code or
            // name, or an Id of zero, is accepted as is.
            Code = code;
            Name = name;
            Id = id;
            DataBase = dataBase;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="B1User"/> class.
        /// </summary>
        public B1User()
        {
        }

        #endregion
    }
}
