/*
 * Declares a request type with no members, so an instance carries no data.
 */
namespace B1Outlook.Shared.Model.Request.Objects {
    public class ServerSetupRequest {}
}
