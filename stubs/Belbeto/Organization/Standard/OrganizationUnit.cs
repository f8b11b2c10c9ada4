// Stand-in for the Belbeto platform's organization service: Belbeto.Organization.Standard.OrganizationUnit, a unit of
// the organization (a row of OrganizationUnit), which business units such as projects extend.
namespace Belbeto.Organization.Standard
{
    public class OrganizationUnit
    {
        public OrganizationUnit()
        {
        }

        public OrganizationUnit(string organizationId)
        {
            OrganizationId = organizationId;
        }

        public string OrganizationId { get; set; }
    }
}
