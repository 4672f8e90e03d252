// The studio's own namespace: some scenes import it but use nothing from it.
namespace Classplash
{
}
