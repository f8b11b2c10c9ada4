// Stand-in for the Belbeto platform's Belbeto.SqlDialect.IBizObj: marks a business object handed to the workflow engine
// (the engine finds its business-data method by name).
namespace Belbeto.SqlDialect
{
    public interface IBizObj
    {
    }
}
