// Stand-in for the GallaTor framework, which no registry serves: the migrations import these
// namespaces but use nothing in them, so they are only declared here.
namespace GallaTor.Core.Extensions.DataStructures
{
}

namespace GallaTor.Data.Comparison
{
}
