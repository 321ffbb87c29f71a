// Namespaces that files of this assembly name in a using but take no type from. An empty
// namespace exists only inside the compilation that declares it, so they are declared here.
namespace LuaFramework { }
namespace Z9.Util { }
namespace UnityEngine.Serialization { }
