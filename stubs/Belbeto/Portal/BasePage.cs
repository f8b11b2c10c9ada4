// Stand-in for the Belbeto platform's Belbeto.Portal.BasePage, the base of the portal's pages. The business classes
// only create one and never use it, so it is a plain class here (a System.Web.UI.Page made outside a web host
// switches Mono's configuration to the web one, which loses the config file's connection strings).
namespace Belbeto.Portal
{
    public class BasePage
    {
    }
}
