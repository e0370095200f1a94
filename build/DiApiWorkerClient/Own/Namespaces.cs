// Namespaces that the worker's first-commit files name in a using but of which they call nothing, and that no
// file of the tree holds: declared here so that those usings resolve.
namespace Elderix.Utilities.Logging { internal class NamespaceHolder { } }
namespace Elderix.Utilities.Misc { internal class NamespaceHolder { } }
namespace ServerComponent.Worker.DiApi.Utilities { internal class NamespaceHolder { } }
