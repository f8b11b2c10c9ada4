// Stand-in for the Belbeto platform's Belbeto.Framework.PortalDataFlag: the values of the FLAG column of every portal record
// (0 applying, 1 normal, 2 deleted, 3 saved draft), under the names the project uses.
namespace Belbeto.Framework
{
    public enum PortalDataFlag
    {
        Normal = 1,
        Enabled = 1,
        Available = 1,
        Valid = 1,
        FLAG_NORMAL = 1,
        Deleted = 2,
        Invalid = 2,
        FLAG_DELETE = 2,
        Save = 3,
    }
}
