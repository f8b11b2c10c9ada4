// Stand-in for the Belbeto platform's Belbeto.Framework.IBizObj: the marker of a business object whose data the workflow
// engine loads; each class names its own business-object method.
namespace Belbeto.Framework
{
    public interface IBizObj
    {
    }
}
