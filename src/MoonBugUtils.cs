// The MoonBug helpers' namespace: FFAdverts and FFAdMob import it and use nothing from it.
namespace MoonBugUtils
{
}
