// Namespaces that scripts import but that hold no types of their own.
namespace AssemblyCSharp
{
}

namespace NorvitiaGameSocial
{
}
