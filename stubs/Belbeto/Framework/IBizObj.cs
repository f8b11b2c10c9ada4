// Stand-in for the Belbeto platform's Belbeto.Framework.IBizObj: the marker of a business object that the workflow engine
// loads through its GetBusinessObjectData.
namespace Belbeto.Framework
{
    public interface IBizObj
    {
    }
}
