// Namespaces that first-commit files left out of the build name in a using and that no file of the tree holds
// (B1Connector.Shared.*, Connector.Web.Shared.Constants): to compile beside such a file, should it be built, so that
// its usings resolve. No project compiles this file now.
namespace B1Connector.Shared.Control { class TmpX {} }
namespace B1Connector.Shared.Interface { class TmpX {} }
namespace B1Connector.Shared.Model { class TmpX {} }
namespace Connector.Web.Shared.Constants { class TmpX {} }
