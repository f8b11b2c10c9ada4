// Stand-in for the Belbeto platform's Belbeto.SOA.IModule: the marker of a business module that the platform hosts.
namespace Belbeto.SOA
{
    public interface IModule
    {
    }
}
